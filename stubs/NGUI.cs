// Stand-in for NGUI's widgets: a label prints its new text when it changes, so the console shows the screen.
using UnityEngine;

public class UILabel : MonoBehaviour
{
    string mText = string.Empty;

    public string text
    {
        get { return mText; }
        set
        {
            if (mText != value)
            {
                System.Console.WriteLine("[" + name + "] " + value);
            }
            mText = value;
        }
    }
}

public class UISlider : MonoBehaviour
{
    public float value;
}

public class UIEventListener : MonoBehaviour
{
    public delegate void VoidDelegate(GameObject go);

    public VoidDelegate onClick;
}

public static class NGUIDebug
{
    public static void Log(params object[] objs)
    {
        Debug.Log(string.Join(" ", objs));
    }
}
