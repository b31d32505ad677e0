/*
 * On start, loads the main asset of a scene bundle from the storage directory, or from Resources
 * if that file is absent, instantiates it, then destroys its own GameObject.
 */
using UnityEngine;
using System.IO;

public class Begin : MonoBehaviour
{
    public string path = "scene/Update_Scene.assetbundle";
	// Use this for initialization
	void Start ()
    {
        LoadSceneUpdate();
	}
    /// <summary>
    /// 加载场景
    /// </summary>
    void LoadSceneUpdate()
    {
        var asset = GetWWWByPath(path);
        if (null == asset)
        {
            // Drops the extension for Resources.Load, so "scene/Update_Scene.assetbundle" becomes
            // "scene/Update_Scene"; path must contain a '.'.
            string resPath = path.Remove(path.LastIndexOf('.'));
            asset = Resources.Load(resPath);
        }

        UnityEngine.GameObject.Instantiate(asset);

        GameObject.Destroy(this.gameObject);//删除Begin节点
    }

    string GetPersistPath(string path)
    {
        // Keeps only the file name, giving the storage directory plus "/Update_Scene.assetbundle".
        return FileUtlis.GetStoragePath() + "/"+Path.GetFileName(path);
    }

    public UnityEngine.Object GetWWWByPath(string path)
    {
        string pathPersist = GetPersistPath(path);
        if (File.Exists(pathPersist))
        {   
            UnityEngine.Object asset = null;
            byte[] buffValue = File.ReadAllBytes(pathPersist);
            AssetBundle bundle = AssetBundle.LoadFromMemory(buffValue);//加载资源
            asset = bundle.mainAsset;
            // Passing false frees the bundle but keeps the already loaded main asset usable.
            bundle.Unload(false);
            return asset;
        }
        return null;
    }
}
