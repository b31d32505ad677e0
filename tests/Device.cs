// Test helper: a new device (storage and PlayerPrefs in a folder of its own) with the console captured, and
// a patch folder that the launcher reads through file:// URLs.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using UnityEngine;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

public sealed class Device
{
    public readonly string storage, server;
    public readonly StringWriter console = new StringWriter();

    public Device()
    {
        string dir = Directory.CreateTempSubdirectory().FullName;
        server = dir + "/server";
        Directory.CreateDirectory(server);
        Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", dir + "/data");
        storage = Application.persistentDataPath;
        Engine.Reset();
        ResourceManager.Instance = null;
        Console.SetOut(console);
    }

    public static string GameCode
    {
        get { return File.ReadAllText(AppContext.BaseDirectory + "Resources/Code/Game.txt"); }
    }

    public static InitFrame Frame
    {
        get { return UnityEngine.Object.FindObjectOfType<InitFrame>(); }
    }

    // Patch<N>.data for each "name=text" given, a zip of that one file, and the Patch.txt listing them.
    public void Serve(int minPatch, params string[] files)
    {
        var sizes = new Dictionary<string, long>();
        for (int i = 1; i <= files.Length; i++)
        {
            string zip = server + "/Patch" + i + ".data", name = files[i - 1].Split('=')[0];
            using (ZipArchive z = ZipFile.Open(zip, ZipArchiveMode.Create))
            using (var w = new StreamWriter(z.CreateEntry(name).Open()))
            {
                w.Write(files[i - 1].Substring(name.Length + 1));
            }
            sizes["Patch" + i] = new FileInfo(zip).Length;
        }
        File.WriteAllText(server + "/Patch.txt", JsonSerializer.Serialize(new Dictionary<string, object>
        {
            ["CurPatch"] = files.Length, ["MinPatch"] = minPatch, ["PatchSize"] = sizes, ["Channel_1_Url"] = "http://127.0.0.1/client"
        }));
    }

    // Starts the launcher as the example does, with the shipped settings but for webUrl (the patch folder)
    // and the changes given, until it quits or shows its message box; returns what it printed.
    public string Launch(params (string key, JsonNode value)[] changes)
    {
        Engine.Reset();
        JsonNode settings = JsonNode.Parse(File.ReadAllText(AppContext.BaseDirectory + "Resources/PackageCofig/PackageDefine.txt"));
        settings["webUrl"] = new Uri(server).AbsoluteUri;
        foreach ((string key, JsonNode value) in changes)
        {
            settings[key] = value;
        }
        Resources.Register("PackageCofig/PackageDefine", new TextAsset(Encoding.UTF8.GetBytes(settings.ToJsonString())));
        StartScene.Load();
        int start = console.ToString().Length;
        Engine.Run(10, () => Frame != null && Frame.mGo.activeInHierarchy);
        return console.ToString().Substring(start);
    }

    public void ClickOk()
    {
        Frame.btn_ok.onClick(Frame.btn_ok.gameObject);
    }
}
