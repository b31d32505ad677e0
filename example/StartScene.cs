// The host's part of the start scene, as Unity would load it: the Begin object, and the Update_Scene prefab
// (main and InitFrame with its widgets) registered as Resources "scene/Update_Scene".
using UnityEngine;

public static class StartScene
{
    public const string codePath = "Code/Game.assetbundle";

    /// <summary>
    /// Builds the tree. Update_Scene holds the main launcher, an empty SceneRoot and InitFrame.
    /// InitFrame holds the slider and the progress, file, update and tip labels, and mGo holds the
    /// title, content and OK. Hiding mGo therefore hides only the message box.
    /// </summary>
    public static void Load()
    {
        GameObject root = new GameObject("Update_Scene");
        main launcher = root.AddComponent<main>();
        launcher.codePath = codePath;
        launcher.sceneRoot = Child(root, "SceneRoot");
        InitFrame frame = launcher.mInitFrame = Child(root, "InitFrame").AddComponent<InitFrame>();
        frame.mGo = Child(frame.gameObject, "mGo");
        frame.lb_Title = Widget<UILabel>(frame.mGo, "lb_Title");
        frame.lb_content = Widget<UILabel>(frame.mGo, "lb_content");
        frame.btn_ok = Widget<UIEventListener>(frame.mGo, "btn_ok");
        frame.sd_progress = Widget<UISlider>(frame.gameObject, "sd_progress");
        frame.lb_progress = Widget<UILabel>(frame.gameObject, "lb_progress");
        frame.lb_FileName = Widget<UILabel>(frame.gameObject, "lb_FileName");
        frame.lb_Update = Widget<UILabel>(frame.gameObject, "lb_Update");
        frame.lb_Tip = Widget<UILabel>(frame.gameObject, "lb_Tip");
        // The message box starts hidden, and Program clicks OK only while mGo is active in the
        // hierarchy.
        frame.mGo.SetActive(false);
        Resources.Register("scene/Update_Scene", root);
        // Begin comes last, so whatever it does on waking inside AddComponent runs with the prefab
        // already registered.
        new GameObject("Begin").AddComponent<Begin>();
    }

    static T Widget<T>(GameObject parent, string name) where T : Component, new()
    {
        return Child(parent, name).AddComponent<T>();
    }

    /// <summary>
    /// Parents through transform.parent, so the child follows its parent's active state.
    /// </summary>
    static GameObject Child(GameObject parent, string name)
    {
        GameObject go = new GameObject(name);
        go.transform.parent = parent.transform;
        return go;
    }
}
