/*
 * Drives the launcher end to end through Device. Serve writes the patch folder and Patch.txt.
 * Launch overrides settings, then runs frames until the game starts, the app quits or the message
 * box opens. The assertions read the printed output, the frame's labels, PlayerPrefs and storage.
 * Within one test, storage and PlayerPrefs carry over between launches, so a later Launch sees
 * what an earlier one downloaded or recorded, while the engine is reset each time.
 */
using System.IO;
using UnityEngine;
using Xunit;

// The launcher from its start scene, as the example loads it.
public class LauncherTests
{
    /// <summary>
    /// xUnit builds a new instance for each test, so each test gets its own storage folder,
    /// PlayerPrefs, reset engine and console capture.
    /// </summary>
    readonly Device device = new Device();

    [Fact]
    public void BeginInstantiatesTheUpdateSceneFromResourcesElseTheDownloadedBundleAndGoes()
    {
        StartScene.Load();
        // Two frames are stepped before the checks, by which point Begin is expected to have
        // removed itself and put main in its place.
        Engine.Step();
        Engine.Step();
        Assert.Null(Object.FindObjectOfType<Begin>());
        Assert.NotNull(Object.FindObjectOfType<main>());

        // With Update_Scene.assetbundle in storage, the launcher is expected to take that way
        // instead: its text holds no scene, so no main appears, yet Begin still goes.
        Engine.Reset();
        File.WriteAllText(device.storage + "/Update_Scene.assetbundle", "bundle");
        StartScene.Load();
        Engine.Step();
        Engine.Step();
        Assert.Null(Object.FindObjectOfType<Begin>());
        Assert.Null(Object.FindObjectOfType<main>());
    }

    [Fact]
    public void SettingsReachLanguageManagerPayColTheUpdateTipAndTheGame()
    {
        // With no files, Patch.txt says CurPatch 0, so nothing is downloaded and the launch runs
        // on to the game.
        device.Serve(0);
        string output = device.Launch(("mLaguange", 3), ("PayCol", "2"), ("TempIP", "127.0.0.9"), ("mChannel", 5));
        Assert.Equal(3, LanguageManager.Instance.mDefaultLanguange);
        Assert.Equal(2, main.PayCol);
        Assert.Contains("[lb_Update] Checking for updates...", output);
        Assert.Contains("Game.StartGame: 5, 0, False, SceneRoot, 127.0.0.9, {CurPatch=0", output);
    }

    [Fact]
    public void MoviePlaysOnceOnChannels11And12And17Only()
    {
        device.Serve(0);
        // The second channel 17 launch reuses this device's PlayerPrefs, which remember the first
        // play, so the movie is expected not to repeat.
        Assert.DoesNotContain("yx_init.mp4", device.Launch(("mChannel", 1)));
        Assert.Contains("Handheld.PlayFullScreenMovie: yx_init.mp4", device.Launch(("mChannel", 17)));
        Assert.DoesNotContain("yx_init.mp4", device.Launch(("mChannel", 17)));
    }

    [Fact]
    public void PatchListFailuresShowTheNetErrorOrTheText()
    {
        // Changes are applied after Launch sets webUrl, so this replaces the patch folder; port 1
        // on loopback is expected to refuse, giving the network error.
        device.Launch(("webUrl", "http://127.0.0.1:1"));
        Assert.Equal("NetError,Please check network", Device.Frame.lb_content.text);

        // A Patch.txt that is not JSON: its text is expected after "obtain:", and OK is expected
        // to quit without opening any URL.
        File.WriteAllText(device.server + "/Patch.txt", "<html>not found</html>");
        device.Launch();
        Assert.Equal("obtain:<html>not found</html>", Device.Frame.lb_content.text);
        device.ClickOk();
        Assert.True(Engine.quit);
        Assert.DoesNotContain("OpenURL", device.console.ToString());
    }

    [Fact]
    public void ClientBelowMinPatchShowsVersionTipAndOkOpensTheChannelUrl()
    {
        // MinPatch 1 while no patch is served, so the client counts as too old and is told to
        // reinstall.
        device.Serve(1);
        device.Launch(("mChannel", 1));
        Assert.Equal("A new version is out: please install it", Device.Frame.lb_content.text);
        device.ClickOk();
        Assert.Contains("Application.OpenURL: http://127.0.0.1/client", device.console.ToString());
        Assert.True(Engine.quit);

        device.Launch(("mChannel", 2));
        device.ClickOk();
        // Index 1 is the text between the first launch's Application.Quit and the next one, where
        // an OpenURL from the channel 2 launch would appear.
        Assert.DoesNotContain("OpenURL", device.console.ToString().Split("Application.Quit")[1]);
        Assert.True(Engine.quit);
    }

    [Fact]
    public void MissingPatchesDownloadAndUnpackInOrderOnce()
    {
        // Both patches write a.txt, so ending with "second" shows that Patch1 and then Patch2 were
        // unpacked in that order, and downPatch records 2.
        device.Serve(0, "a.txt=first", "a.txt=second");
        string output = device.Launch();
        Assert.Equal("second", File.ReadAllText(device.storage + "/a.txt"));
        Assert.Equal(2, PlayerPrefs.GetInt("downPatch"));
        Assert.Contains("[lb_progress] 100%", output);
        // Each zip is a few hundred bytes, so both sizes round to 0.00MB.
        Assert.Contains("[lb_FileName] 0.00MB/0.00MB", output);
        Assert.Contains("Game.StartGame", output);

        // Without Patch1 a fresh download would fail, so reaching the game with no progress shows
        // that downPatch 2 stops any refetch.
        File.Delete(device.server + "/Patch1.data");
        output = device.Launch();
        Assert.DoesNotContain("lb_progress", output);
        Assert.Contains("Game.StartGame", output);
    }

    [Fact]
    public void PatchThatWillNotUnpackOrDownloadShowsAnError()
    {
        device.Serve(0, "a.txt=first", "b.txt=second");
        // Patch2 is replaced by text that is not a zip, so unpacking fails after Patch1 has gone
        // in, leaving downPatch at 1.
        File.WriteAllText(device.server + "/Patch2.data", "no zip");
        device.Launch();
        Assert.Equal("PatchUnPackError", Device.Frame.lb_content.text);
        Assert.Equal(1, PlayerPrefs.GetInt("downPatch"));

        // Now the download itself fails, and the error is expected to name the missing file, while
        // Patch1 is skipped since downPatch is 1.
        File.Delete(device.server + "/Patch2.data");
        device.Launch();
        Assert.Contains("Patch2.data", Device.Frame.lb_content.text);
    }

    [Fact]
    public void OldDownloadsGoOnlyWhenThePackageIsNotBehindDownPatch()
    {
        device.Serve(0);
        string[] old = { "/a.assetbundle", "/b.data", "/c.zip" };
        foreach (string f in old)
        {
            File.WriteAllText(device.storage + f, "old");
        }
        File.WriteAllText(device.storage + "/keep.txt", "kept");
        // While downPatch is 1, ahead of the package, the old downloads stay; at 0 they go, but
        // keep.txt, whose extension is not among theirs, stays.
        PlayerPrefs.SetInt("downPatch", 1);
        device.Launch();
        Assert.All(old, f => Assert.True(File.Exists(device.storage + f)));

        PlayerPrefs.SetInt("downPatch", 0);
        device.Launch();
        Assert.All(old, f => Assert.False(File.Exists(device.storage + f)));
        Assert.True(File.Exists(device.storage + "/keep.txt"));
    }

    [Fact]
    public void GameCodeLoadsFromTheDownloadedBundleFirst()
    {
        device.Serve(0, "Game.assetbundle=" + Device.GameCode);
        Assert.Contains("Game.StartGame: 1, 1, False, SceneRoot, 127.0.0.1, {CurPatch=1, MinPatch=0, Channel_1_Url=http://127.0.0.1/client, WebUrl=file://", device.Launch());
        Assert.True(Engine.quit);

        // Content that the code loader is expected to reject, so the message box reports a format
        // error instead of starting the game.
        File.WriteAllText(device.storage + "/Game.assetbundle", "bm90IGNvZGU=");
        device.Launch();
        Assert.Contains("format", Device.Frame.lb_content.text);
    }

    [Fact]
    public void FrameShowsTheProgressWithTheTip()
    {
        // The GameTip saved in PlayerPrefs is expected as the frame's tip, and after one patch the
        // progress slider stays shown, full at 1.
        PlayerPrefs.SetString("GameTip", "Tip of the day");
        device.Serve(0, "a.txt=first");
        device.Launch();
        Assert.True(Device.Frame.sd_progress.gameObject.activeSelf);
        Assert.Equal(1f, Device.Frame.sd_progress.value);
        Assert.Equal("Tip of the day", Device.Frame.lb_Tip.text);
    }
}
