/*
 * Caches loaded assets by request path and passes them to callbacks. AddRequest either loads at
 * once and calls back, or stores the callback in mCache and queues the path. Update moves new
 * requests into mBuff and loads one or all queued paths, depending on mLoadType. It then calls
 * back and drops each buffered request whose path is now in mAssets. This class is not a
 * MonoBehaviour, so Update runs only when its owner calls it. loadRes looks for a bundle in
 * persistent storage first and falls back to Resources.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;
using System.IO;

public class ResourceManager
{
    /// <summary>
    /// Enum default is One, so only one queued path is loaded per Update unless this is set to All.
    /// </summary>
    public ResourceManager.LoadType mLoadType;
    private static ResourceManager mInstance;

    public void Start()
    {
    }

    /// <summary>
    /// Logs every cached key, each prefixed with ':', for example ":ui/a.prefab:ui/b.png".
    /// </summary>
    public void DebugRes()
    {
        StringBuilder stringBuilder = new StringBuilder();
        foreach (KeyValuePair<string, UnityEngine.Object> keyValuePair in this.mAssets)
        {
            stringBuilder.Append(':');
            stringBuilder.Append(keyValuePair.Key);
        }
        UnityEngine.Debug.LogWarning(stringBuilder.ToString());
    }

    public void Clear()
    {
        this.mBuff.Clear();
        this.mAssets.Clear();
        this.mCache.Clear();
        this.mResLoadQue.Clear();
        this.mTemp.Clear();
    }

    private void AllLoad()
    {
        foreach (string path in this.mResLoadQue)
        {
            this.loadRes(path);
        }
        this.mResLoadQue.Clear();
    }

    private void OneLoad()
    {
        if (this.mResLoadQue.Count <= 0)
        {
            return;
        }
        string path = this.mResLoadQue.Dequeue();
        this.loadRes(path);
    }

    public void Update()
    {

        // New requests move from mCache into mBuff first, so a callback below that calls
        // AddRequest adds to mCache rather than to the list being enumerated.
        foreach (ResourceManager.CallBackParam item in this.mCache)
        {
            this.mBuff.Add(item);
        }
        this.mCache.Clear();
        switch (this.mLoadType)
        {
            case ResourceManager.LoadType.All:
                this.AllLoad();
                break;
            case ResourceManager.LoadType.One:
                this.OneLoad();
                break;
            default:
                break;
        }
        this.mTemp.Clear();

        //一次回调多个资源请求
        foreach (ResourceManager.CallBackParam i in this.mBuff)
        {
            UnityEngine.Object asset = null;
            if (this.mAssets.TryGetValue(i.mPath, out asset))
            {
               
                // Handled requests are collected here and removed after the loop, because mBuff
                // cannot change while it is enumerated. A request whose path never reaches mAssets
                // stays buffered and is checked again on every Update.
                this.mTemp.Add(i);
                if (i.mCallBack != null)
                {
                    i.mCallBack(asset, null, i.param);
                }
            }
        }
        foreach (ResourceManager.CallBackParam i in this.mTemp)
        {
            this.mBuff.Remove(i);
        }
        this.mTemp.Clear();
    }

    public static ResourceManager Instance
    {
        get
        {
            if (ResourceManager.mInstance == null)
            {
                ResourceManager.mInstance = new ResourceManager();
            }
            return ResourceManager.mInstance;
        }
        // The assigned value is ignored and the instance is dropped; the next get builds a new,
        // empty manager.
        set
        {
            ResourceManager.mInstance = null;
        }
    }

    private static string GetPersistPath(string path)
    {
        // Only the file name is kept, so "ui/icon.png" maps to <persistent>/icon.png, and files
        // with the same name in different folders share one slot.
        return FileUtlis.GetStoragePath()+"/"+Path.GetFileName(path);
    }

    public UnityEngine.Object GetWWWByPath(string path)
    {
        string persistPath = GetPersistPath(path);
        if (File.Exists(persistPath))
        {
            UnityEngine.Object result = null;
            byte[] data = File.ReadAllBytes(persistPath);
            // The file is read as an AssetBundle and its mainAsset is kept. Unload(false) frees
            // the bundle but leaves that loaded object alive.
            AssetBundle bundle = AssetBundle.LoadFromMemory(data);
            result = bundle.mainAsset;
            bundle.Unload(false);
            return result;
        }
        return null;
    }
    public UnityEngine.Object loadRes(string path)
	{
        int ticks = Environment.TickCount;
        UnityEngine.Object asset = GetWWWByPath(path);
        if (null != asset)
        {
            mAssets[path] = asset;
        }
        else
        {
            try
            {
                // Resources paths have no extension, so "ui/btn.prefab" becomes "ui/btn". A path
                // without a dot makes Remove(-1) throw; the catch logs it and no key is stored.
                string resPath = path.Remove(path.LastIndexOf('.'));
                asset = Resources.Load(resPath);
                // The key is stored even when the load returns null, so queued callbacks still
                // fire, with a null asset.
                this.mAssets[path] = asset;
                if (null == asset)
                {
                    UnityEngine.Debug.LogError(resPath + "does not exsit");
                }
            }
            catch (Exception ex)
            {
                UnityEngine.Debug.LogWarning(ex);
                UnityEngine.Debug.LogWarning(path);
            }
        }
        ticks = Environment.TickCount - ticks;
        UnityEngine.Debug.Log("load res:" + path + "time:" + ticks);
		return asset;
	}

    private Dictionary<string, UnityEngine.Object> mAssets = new Dictionary<string, UnityEngine.Object>();

	private List<ResourceManager.CallBackParam> mBuff = new List<ResourceManager.CallBackParam>();

	private List<ResourceManager.CallBackParam> mCache = new List<ResourceManager.CallBackParam>();

    private Queue<string> mResLoadQue = new Queue<string>();

    private List<ResourceManager.CallBackParam> mTemp = new List<ResourceManager.CallBackParam>();

	private class CallBackParam
	{
		public string mPath;

		public ResourceManager.ResCallBack mCallBack;
		public object[] param;
	}
	public enum LoadType
	{
		One,
		All
	}

	public delegate void ResCallBack(UnityEngine.Object asset, string error, params object[] param);

    /// <summary>
    /// With loadNow the asset loads synchronously and the callback runs at once with an empty error
    /// string. Otherwise the callback runs in a later Update with a null error. A path is queued
    /// only when it is neither cached nor already queued, but every callback is kept.
    /// </summary>
    public void AddRequest(string path, ResourceManager.ResCallBack callBack, bool loadNow, params object[] param)
    {
        if (string.IsNullOrEmpty(path))
        {
            NGUIDebug.Log(" resource can not empty");
            UnityEngine.Debug.LogError(" resource can not empty");
            return;
        }
        if (loadNow)
        {
            UnityEngine.Object asset = this.loadRes(path);
            if (callBack != null)
            {
                callBack(asset, string.Empty, param);
            }
        }
        else
        {
            ResourceManager.CallBackParam callBackParam = new ResourceManager.CallBackParam();
            callBackParam.mCallBack = callBack;
            callBackParam.mPath = path;
            callBackParam.param = param;
            this.mCache.Add(callBackParam);
            if (!this.mAssets.ContainsKey(path) && !this.mResLoadQue.Contains(path))
            {
                this.mResLoadQue.Enqueue(path);
            }
        }
    }
}
