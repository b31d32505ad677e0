/// <summary>
/// One shared instance, made on the first read of Instance and reused after, holding a default
/// language number.
/// </summary>
public class LanguageManager
{
    private static LanguageManager mInstance;

    public int mDefaultLanguange;

    public static LanguageManager Instance
    {
        get
        {
            if (LanguageManager.mInstance == null)
            {
                LanguageManager.mInstance = new LanguageManager();
            }
            return LanguageManager.mInstance;
        }
    }
}
