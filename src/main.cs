/*
 * Boots the game. It reads a bundled config, fetches a patch list from the server and downloads
 * and unpacks the missing patches. It can load the game assembly from a text asset, then starts
 * the game through reflection. Start reads the config and sets mStatus to INIT_GAME, and each
 * frame Update runs the step that matches mStatus. Each step sets the next status, so the usual
 * order is INIT_GAME, WAIT_PATACH_DATA, GetConfig, Patch, PatchFinish, START_GAME and END.
 * Failures move to EXCEPTION, which Update does not handle, so the flow stops on the message box.
 * The PlayerPrefs key downPatch holds the highest patch applied.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using System.Collections;
using UnityEngine;
using System.Reflection;
using MiniJSON;
public class main : MonoBehaviour
{
    private bool mSelfPay;
    public InitFrame mInitFrame;
    public GameObject sceneRoot;

    public string codePath;

    /// <summary>
    /// Patch number shipped with this client, read from PackageDefine. Downloads start after the
    /// larger of this and downPatch.
    /// </summary>
    private int mPatch;

    private int mChannel;

    private int mLaguange;

    private string TempIP;
    /// <summary>
    /// True on Android or in the Windows editor; only then is GameAssembly replaced by the assembly
    /// decoded from codePath.
    /// </summary>
    private bool IsWebAssembly;
    private main.Status mStatus = main.Status.NONE;

    /// <summary>
    /// CurPatch from Patch.txt, the newest patch on the server.
    /// </summary>
    private int mWebPatch;

    /// <summary>
    /// MinPatch from Patch.txt; a client whose mPatch is lower gets the new-client message.
    /// </summary>
    private int mMinPatch;

    private string mPatchText;

    private WWW www;
    /// <summary>
    /// Stays the assembly that holds this class unless UpdatePatchFinish loads another;
    /// UpdateStartGame looks up the type Game in it.
    /// </summary>
    private Assembly GameAssembly = typeof(main).Assembly;
    private string webUrl = "http://192.168.1.94/Android";
    private string mError;
    private string str_btn_ok = "Ok";

    private string str_Title = "tip";

    private string versionTip = "new version";

    private int mHeadSize = 1024;

    private string mNetErrorStr = "NetError,Please check network";

    /// <summary>
    /// Pending downloads in order; UpdatPatch takes the first entry whenever no download is
    /// running.
    /// </summary>
    private List<main.Path> mPathWWWs = new List<main.Path>();

    private string mCurFileName = "temp";

    /// <summary>
    /// Divisor for progress. It starts at 1 and is reset to the sum of the listed patch sizes when
    /// patches are needed.
    /// </summary>
    private int TotalPatchSize = 1;

    /// <summary>
    /// Every Patch.txt entry except PatchSize, stored as strings, plus WebUrl; it is passed to the
    /// game at start.
    /// </summary>
    private Dictionary<string, string> mPatchDic = new Dictionary<string, string>();

    private Dictionary<string, object> mPatchSize = new Dictionary<string, object>();

    private WWW mWWW;

    private WWW mPatchWww;

    /// <summary>
    /// Bytes of finished patches, added as each download completes.
    /// </summary>
    private int downloadPatchSize;

    private int mCurPatchSize;

    private int mPathCount;

    public static int PayCol = 0;
    private void StartReadCofig()
    {
        Screen.sleepTimeout = SleepTimeout.NeverSleep;
        this.mStatus = main.Status.WAIT_START;
        this.mInitFrame.Init();
        // Every key read below must be present, or the indexer throws. MiniJSON returns whole
        // numbers as long, hence the cast through long.
        TextAsset textAsset = (TextAsset)Resources.Load("PackageCofig/PackageDefine");
        UnityEngine.Debug.Log(textAsset.text);
        Dictionary<string, object> dictionary = (Dictionary<string, object>)Json.Deserialize(textAsset.text);
        webUrl = (string)dictionary["webUrl"];       
        mPatch = (int)((long)dictionary["mPatch"]);
        mChannel = (int)((long)dictionary["mChannel"]);
        mLaguange = (int)((long)dictionary["mLaguange"]);
        str_btn_ok = (string)dictionary["str_btn_ok"];
        str_Title = (string)dictionary["str_Title"];
        versionTip = (string)dictionary["versionTip"];
        TempIP = (string)dictionary["TempIP"];
        mNetErrorStr = (string)dictionary["mNetErrorStr"];
        this.mInitFrame.lb_Update.text = (string)dictionary["mUpdateTipStr"];
        if (dictionary.ContainsKey("PayCol"))
        {
            // PayCol is optional and stored as a string; it stays 0 when absent.
            PayCol = Convert.ToInt32((string)dictionary["PayCol"]);
        }
        

        PlayVideo();
    }
    private void PlayVideo()
    {
        // Channels 11, 12 and 17 play the intro movie once; the PlayVideo flag in PlayerPrefs
        // prevents replays.
        switch (mChannel)
        {
            case 11:
            case 12:
            case 17:
                int playCount = PlayerPrefs.GetInt("PlayVideo", 0);
                if (playCount == 0)
                {
                    Handheld.PlayFullScreenMovie("yx_init.mp4", Color.black, FullScreenMovieControlMode.CancelOnInput);
                    PlayerPrefs.SetInt("PlayVideo", 1);
                }
                break;
        }
    }
    private void InitGame()
    {
        this.mStatus = main.Status.WAIT_PATACH_DATA;
        LanguageManager.Instance.mDefaultLanguange = this.mLaguange;
        IsWebAssembly = (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.WindowsEditor);
        StartCoroutine(ObtainPatchConfig());
       
    }

    /// <summary>
    /// 获取配置信息
    /// </summary>
    /// <returns></returns>
    IEnumerator ObtainPatchConfig()
    {
        // Until this request finishes the status stays WAIT_PATACH_DATA, which Update ignores, so
        // no other step runs meanwhile.
        www = new WWW(webUrl+"/Patch.txt");
        yield return www;
        if (www.isDone)
        {
            if (www.error == null)
            {
                mStatus = Status.GetConfig;
                mPatchText = www.text;
            }
            else
            {
                // The error text is shown by the next Update through ERROR_SHOW.
                mError = mNetErrorStr;
                mStatus = Status.ERROR_SHOW;
            }
            www = null;
        }
    }
    private void Start()
    {
        this.StartReadCofig();
        // Overrides the WAIT_START set inside StartReadCofig, so the first Update calls InitGame.
        this.mStatus = main.Status.INIT_GAME;
        GC.Collect();
    }

    private void UpdateInitGame()
    {
        this.InitGame();
    }

    private void OnQuit(GameObject go)
    {
        Application.Quit();
    }

    private void Update()
    {
        try
        {
            // Statuses not listed, such as WAIT_PATACH_DATA, MAX_VERSION, EXCEPTION and END, do
            // nothing; this is how waiting and stopping work.
            switch (mStatus)
            {
                case Status.GetConfig:
                    UpdateGetConfig();
                    break;
                case Status.Patch:
                    UpdatPatch();
                    break;
                case Status.START_GAME:
                    UpdateStartGame();
                    break;
                case Status.PatchFinish:
                    UpdatePatchFinish();
                    break;
                case Status.INIT_GAME:
                    UpdateInitGame();
                    break;
                case Status.ERROR_SHOW:
                    UpdateErorShow();
                    break;
            }
        }
        catch (Exception exception)
        {
            // Any exception from a step is shown in the message box and halts the flow through
            // EXCEPTION.
            GoToError(exception.Message);
        }
    }
    private void UpdateErorShow()
    {
        GoToError(mError);
    }
    private void UpdatePatchFinish()
    {
        this.mStatus = main.Status.END;
        if (IsWebAssembly)
        {
            if (www != null)
            {
                www.Dispose();
            }

           // The text asset at codePath holds the assembly as Base64; the decoded bytes are loaded
           // as the game assembly.
           TextAsset textAsset = (TextAsset)ResourceManager.Instance.loadRes(codePath);

            byte[] data = System.Convert.FromBase64String(textAsset.text);
            GameAssembly = Assembly.Load(data);
            
        }
        this.mStatus = main.Status.START_GAME;
    }
    private void UpdatPatch()
    {  
        if (mPatchWww == null) {
            if (this.mPathWWWs.Count > 0) {
                Dictionary<string, string> headers = new Dictionary<string, string>();
                // Asks the server not to compress the transfer (HTTP identity encoding).
                headers["Accept-Encoding"] = "identity";
                this.mPatchWww = new WWW(this.mPathWWWs[0].FullPath, null, headers);
                string fileName = this.mPathWWWs[0].FileName;
                mCurPatchSize = this.mPathWWWs[0].mSize;
                this.mPathWWWs.RemoveAt(0);
                this.mCurFileName = fileName;
            } else {
                //当下完所以Patch,已经解压了所有Patch
                this.Progress = 1f;
                this.mStatus = main.Status.PatchFinish;
            }      
        }
        if (this.mPatchWww != null) {
            if (this.mPatchWww.isDone){
                this.downloadPatchSize += this.mPatchWww.size;
                if (this.mPatchWww.error == null) {
                    if (FileUtlis.UnZipBytes(this.mPatchWww.bytes, this.mCurFileName)) {
                        // Each unpacked patch raises downPatch by one, starting from mPatch if the
                        // key is missing; for example, a stored 5 becomes 6 after Patch6.
                        int downPatch = PlayerPrefs.GetInt("downPatch", this.mPatch);
                        PlayerPrefs.SetInt("downPatch", downPatch + 1);
                    } else {
                        // On failure the request is disposed and the status becomes EXCEPTION, so
                        // UpdatPatch is not called again.
                        this.GoToError("PatchUnPackError");
                        mPatchWww.Dispose();
                        return;
                    }
                } else {
                        this.GoToError(this.mPatchWww.error);
                        mPatchWww.Dispose();
                        return;
                }
                      this.Progress = (float)this.downloadPatchSize / this.TotalPatchSize;
                float downloadedMB = this.downloadPatchSize / 1048576f;
                float totalMB = this.TotalPatchSize / 1048576f;
                        this.mInitFrame.lb_FileName.text = downloadedMB.ToString("0.00") + "MB/" + totalMB.ToString("0.00") + "MB";
                mPatchWww.Dispose();
                mPatchWww = null;
            }else{
                //当前Patch进度
                float downloadedMB = (this.mPatchWww.progress * this.mCurPatchSize + this.downloadPatchSize) / 1048576f;
                float totalMB = this.TotalPatchSize / 1048576f;
                this.mInitFrame.lb_FileName.text = downloadedMB.ToString("0.00") + "MB/" + totalMB.ToString("0.00") + "MB";
                // 所有Patch进度
                this.Progress = (this.mPatchWww.progress * this.mCurPatchSize + this.downloadPatchSize) / this.TotalPatchSize;
            }
        }
    }

  
  
    private void GoToUnZipError(string text)
    {
        // Sets EXCEPTION and only logs the text, without showing the message box.
        this.mStatus = main.Status.EXCEPTION;
        UnityEngine.Debug.LogError(text);
    }

    private void GoToError(string text)
    {
        this.mStatus = main.Status.EXCEPTION;
        this.mInitFrame.ShowMessage(this.str_Title, text, InitFrame.EventType.ERROR, string.Empty);
    }
    private void GoToNewClient()
    {
        this.mStatus = main.Status.MAX_VERSION;
        // For channel 11 the key is "Channel_11_Url"; when it is present, its value becomes the
        // URL the OK button opens before quitting.
        string key = "Channel_" + this.mChannel.ToString() + "_Url";
        if (this.mPatchDic.ContainsKey(key))
        {
            this.mInitFrame.ShowMessage(this.str_Title, this.versionTip, InitFrame.EventType.VERSION, this.mPatchDic[key]);
        }
        else
        {
            this.mInitFrame.ShowMessage(this.str_Title, this.versionTip, InitFrame.EventType.VERSION, string.Empty);
        }
    }
    private void UpdateStartGame()
    {
        this.mStatus = main.Status.END;
        int downPatch = PlayerPrefs.GetInt("downPatch", this.mPatch);
        // The stored patch never stays below the shipped mPatch.
        downPatch = Mathf.Max(downPatch, this.mPatch);
        PlayerPrefs.SetInt("downPatch", downPatch);

        Type type = GameAssembly.GetType("Game");
        MethodInfo startMethod = type.GetMethod("StartGame");
        // StartGame is invoked as a static method with one argument. That argument is an object[]
        // holding the channel, server patch, mSelfPay, sceneRoot, TempIP and the patch dictionary,
        // in that order.
        startMethod.Invoke(null, new object[] { new object[] { mChannel, mWebPatch, this.mSelfPay, this.sceneRoot, this.TempIP, this.mPatchDic } });

        if (www != null)
        {
            www = null;
        }
        mPathWWWs.Clear();
    }

    private float Progress
    {
        get
        {
            return this.mInitFrame.Progress;
        }
        set
        {
            this.mInitFrame.Progress = value;
        }
    }

    private void UpdateGetConfig()
    {
        UnityEngine.Debug.Log(mPatchText);
        try
        {
            Dictionary<string, object> dictionary = Json.Deserialize(mPatchText) as Dictionary<string, object>;
            foreach (KeyValuePair<string, object> keyValuePair in dictionary)
            {
                if (keyValuePair.Key == "PatchSize")
                {
                    // PatchSize is kept as its own map from names like "Patch6" to byte sizes; all
                    // other entries are stored as strings.
                    mPatchSize = (keyValuePair.Value as Dictionary<string, object>);
                }
                else
                {
                    mPatchDic[keyValuePair.Key] = keyValuePair.Value.ToString();
                }
            }
            mPatchDic["WebUrl"] = webUrl;
            this.mWebPatch = Convert.ToInt32(this.mPatchDic["CurPatch"]);
            // Missing CurPatch or MinPatch, or text that is not a JSON object, lands in the catch,
            // which shows the raw text.
            this.mMinPatch = Convert.ToInt32(this.mPatchDic["MinPatch"]);
        }
        catch (Exception)
        {
            this.GoToError("obtain:" + mPatchText);
            return;
        }
        // Defaults to 0 when no patch has been recorded.
        int downPatch = PlayerPrefs.GetInt("downPatch");
        // This branch runs when the shipped patch is at least the recorded one, for example a
        // fresh install with mPatch 5 and a stored 0. It deletes .assetbundle, .data and .zip
        // files in persistent storage and resets the record to mPatch.
        if (mPatch >= downPatch)
        {
            if (Directory.Exists(FileUtlis.GetStoragePath()))
            {
                DirectoryInfo directoryInfo = new DirectoryInfo(FileUtlis.GetStoragePath());
                FileInfo[] files = directoryInfo.GetFiles();
                foreach (FileInfo fileInfo in files)
                {
                    if (fileInfo.Extension == ".assetbundle" || fileInfo.Extension == ".data" || fileInfo.Extension == ".zip")
                    {
                        fileInfo.Delete();
                    }
                }
                
            }
            PlayerPrefs.SetInt("downPatch", mPatch);
            downPatch = mPatch;
        }
       
        // A server MinPatch above the shipped mPatch means patches cannot bring this client up to
        // date, so the new-client message is shown instead.
        if (this.mMinPatch > mPatch)
        {
            this.GoToNewClient();
            return;
        }
        this.mStatus = main.Status.Patch;
        downPatch = Mathf.Max(downPatch, this.mPatch);
        if (this.mWebPatch > downPatch)
        {
            this.TotalPatchSize = 0;
            this.downloadPatchSize = 0;
            // With downPatch 5 and CurPatch 8 this lists Patch6, Patch7 and Patch8 from
            // webUrl/PatchN.data. Each needs a PatchSize entry, or the lookup throws.
            for (int i = downPatch + 1; i <= this.mWebPatch; i++)
            {
                Path path = new Path();
                path.FullPath = webUrl + "/Patch" + i.ToString() + ".data";
                path.FileName = "Patch" + i.ToString();
                int patchSize = Convert.ToInt32(this.mPatchSize["Patch" + i.ToString()]);
                this.TotalPatchSize += patchSize;
                path.mSize = patchSize;
                this.mPathWWWs.Add(path);
            }
            this.Progress = 0f;
            // This first label prints the MB value without the 0.00 format that is used during
            // download.
            this.mInitFrame.lb_FileName.text = "0MB/" + this.TotalPatchSize / 1048576f + "MB";
        }
        this.mPathCount = this.mPathWWWs.Count;
        if (this.mPathCount > 0)
        {
            this.mStatus = main.Status.Patch;
            return;
        }
        // There are no pending patches, so the flow goes straight to PatchFinish.
        this.mStatus = main.Status.PatchFinish;
    }

    private enum Status
    {
        NONE,
        WAIT_START,
        INIT_GAME,
        WAIT_PATACH_DATA,
        GetConfig,
        MAX_VERSION,
        Patch,
        PatchFinish,
        LOAD_DLL,
        START_GAME,
        EXCEPTION,
        ERROR_SHOW,
        END
    }

    public class Path
    {
        /// <summary>
        /// URL of the patch file.
        /// </summary>
        public string FullPath;
        /// <summary>
        /// Base name such as "Patch6", used to name the saved .zip.
        /// </summary>
        public string FileName;
        /// <summary>
        /// Expected size in bytes from PatchSize, used for progress while the file downloads.
        /// </summary>
        public int mSize;
    }
}
