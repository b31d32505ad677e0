/*
 * Checks ResourceManager's direct loadRes, its request queue answered through callbacks from
 * Update, and its Clear, then FileUtlis.UnZipBytes unpacking into storage. Answer records each
 * callback as its first parameter and the loaded text's length, so order and results compare as
 * strings.
 */
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using UnityEngine;
using Xunit;

// ResourceManager as the game's code uses it; and FileUtlis.UnZipBytes.
public class ResourceTests
{
    readonly Device device = new Device();
    /// <summary>
    /// Initialised after device, so Instance is read only once Device has set it to null, giving
    /// each test a manager of its own.
    /// </summary>
    readonly ResourceManager manager = ResourceManager.Instance;
    readonly List<string> answered = new List<string>();

    void Answer(Object asset, string error, params object[] param)
    {
        // The part after the colon is empty when the asset is null or not a TextAsset.
        answered.Add(param[0] + ":" + (asset as TextAsset)?.text.Length);
    }

    [Fact]
    public void LoadResTakesTheDownloadedBundleElseResourcesAndLogsAMissingOne()
    {
        File.WriteAllText(device.storage + "/Game.txt", "downloaded");
        // A Game.txt in storage is expected to win over the one shipped under Resources/Code.
        Assert.Equal("downloaded", ((TextAsset)manager.loadRes("Code/Game.txt")).text);
        Assert.Contains("\"mChannel\"", ((TextAsset)manager.loadRes("PackageCofig/PackageDefine.txt")).text);
        Assert.Null(manager.loadRes("Code/Missing.txt"));
        // The expected message is matched exactly, spacing and spelling included.
        Assert.Contains("Error: Code/Missingdoes not exsit", device.console.ToString());
    }

    [Fact]
    public void AddRequestAnswersAtOnceOrFromUpdateOnePathAFrameOrAll()
    {
        // True answers at once; the length equals Game.txt's although the path ends in .bytes, so
        // the extension is expected to be dropped before loading.
        manager.AddRequest("Code/Game.bytes", Answer, true, "now");
        Assert.Equal(new[] { "now:" + Device.GameCode.Length }, answered);

        manager.AddRequest("Code/Game.txt", Answer, false, "a");
        manager.AddRequest("PackageCofig/PackageDefine.txt", Answer, false, "b");
        // One path a frame: the first Update answers a and c together since both name
        // Code/Game.txt, and the next answers b; the empty path is refused at once and never
        // answered.
        manager.AddRequest("Code/Game.txt", Answer, false, "c");
        manager.AddRequest("", Answer, false, "empty");
        Assert.Single(answered);
        Assert.Contains("Error:  resource can not empty", device.console.ToString());
        manager.Update();
        Assert.Equal(new[] { "a", "c" }, answered.GetRange(1, 2).ConvertAll(s => s.Split(':')[0]));
        manager.Update();
        Assert.Equal("b", answered[3].Split(':')[0]);

        // With All, one Update answers every queued path; neither file exists, so both lengths are
        // empty.
        manager.mLoadType = ResourceManager.LoadType.All;
        manager.AddRequest("Code/Other.txt", Answer, false, "d");
        manager.AddRequest("Code/Third.txt", Answer, false, "e");
        manager.Update();
        Assert.Equal(new[] { "d:", "e:" }, answered.GetRange(4, 2));
    }

    [Fact]
    public void ClearForgetsWhatWasLoadedAndQueued()
    {
        manager.loadRes("Code/Game.txt");
        manager.AddRequest("PackageCofig/PackageDefine.txt", Answer, false, "a");
        manager.DebugRes();
        Assert.Contains("Warning: :Code/Game.txt", device.console.ToString());
        // Clear is expected to drop the loaded asset and the queued request, so Update answers
        // nothing and DebugRes prints only its prefix.
        manager.Clear();
        manager.Update();
        manager.DebugRes();
        Assert.Empty(answered);
        Assert.EndsWith("Warning: \n", device.console.ToString());
    }

    [Fact]
    public void UnZipBytesUnpacksIntoStorageOrFails()
    {
        var zip = new MemoryStream();
        using (var archive = new ZipArchive(zip, ZipArchiveMode.Create, true))
        using (var w = new StreamWriter(archive.CreateEntry("dir/a.txt").Open()))
        {
            w.Write("unpacked");
        }
        Assert.True(FileUtlis.UnZipBytes(zip.ToArray(), "Patch1"));
        Assert.Equal("unpacked", File.ReadAllText(device.storage + "/dir/a.txt"));
        // Three bytes are no zip, so unpacking fails and returns false.
        Assert.False(FileUtlis.UnZipBytes(new byte[] { 1, 2, 3 }, "Patch2"));
    }
}
