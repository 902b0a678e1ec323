/*
 * Drives the example app's scene end to end: each test makes a fresh data directory, starts the
 * scene against the local catalogue server or an unreachable port, steps frames until a condition
 * holds, then checks the screen dump, files on disk and loader or logic fields. Every test goes
 * through start, which makes sure the Python server is up, resets Host, builds the scene with both
 * catalogue URLs and the data path, and waits for either the menu or the no-internet text. The
 * server process is kept in a static field, so one test process starts it at most once. Screen
 * checks compare whole dump lines, so paths and wording must match exactly.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The app's jobs T1-T6 through the example's scene (001_TBE/example), with the catalogue's
// replacement on 127.0.0.1:8642 (started here unless it already runs).
public partial class TbeTests
{
    /// <summary>
    /// Online is the catalogue server; Offline targets loopback port 1, which the tests treat as
    /// unreachable, so every request fails and the no-connection paths run.
    /// </summary>
    const string Online = "http://127.0.0.1:8642/", Offline = "http://127.0.0.1:1/";
    /// <summary>
    /// Prefixes shared by dump lines and click targets; a thumbnail's button is Row + slug +
    /// "/Button".
    /// </summary>
    const string Menu = "App/Canvas/MainMenu/", Row = Menu + "Thumbnails/Scroll/Row/";
    /// <summary>
    /// Non-null once this process has started the server; it then lives until the test process
    /// ends.
    /// </summary>
    static Process sCatalogue;

    /// <summary>
    /// Walks up from the test binary's directory to the folder holding Main.slnx, so the server's
    /// relative directory 'stubs/catalogue' resolves. It then starts python3 and polls the port up
    /// to 100 times at 50 ms, about five seconds, without failing; if the server never comes up,
    /// later assertions fail instead.
    /// </summary>
    static void catalogue()
    {
        // An earlier start, or a server already answering on 8642, makes a second launch
        // unnecessary and avoids a bind conflict on the port.
        if (sCatalogue != null || listening()) return;
        string dir = AppDomain.CurrentDomain.BaseDirectory;
        while (!File.Exists(Path.Combine(dir, "Main.slnx"))) dir = Path.GetDirectoryName(dir);
        // The server ends when this process does and its standard input closes.
        sCatalogue = Process.Start(new ProcessStartInfo("python3", "-c \"import functools, http.server as h, sys, threading; "
            + "s = h.ThreadingHTTPServer(('127.0.0.1', 8642), functools.partial(h.SimpleHTTPRequestHandler, directory='stubs/catalogue')); "
            + "threading.Thread(target=s.serve_forever, daemon=True).start(); sys.stdin.read()\"")
        { WorkingDirectory = dir, UseShellExecute = false, RedirectStandardInput = true, RedirectStandardError = true });
        // Standard error is read asynchronously and every line discarded, so the pipe holding the
        // server's request log is drained and never fills up to block the server.
        sCatalogue.ErrorDataReceived += (s, e) => { };
        sCatalogue.BeginErrorReadLine();
        for (int i = 0; i < 100 && !listening(); i++) System.Threading.Thread.Sleep(50);
    }

    /// <summary>
    /// A TCP connect succeeds only if something accepts on 8642; a refused connection raises
    /// SocketException and gives false.
    /// </summary>
    static bool listening()
    {
        try { new TcpClient("127.0.0.1", 8642).Close(); return true; }
        catch (SocketException) { return false; }
    }

    static string tempDir()
    {
        // The "N" format gives 32 hex digits with no hyphens, so each test gets a directory name
        // unused by any other run.
        string dir = Path.Combine(Path.GetTempPath(), "tbe-test-" + Guid.NewGuid().ToString("N"));
        // The videos subfolder exists from the start because tests write clips into it before the
        // scene loads.
        Directory.CreateDirectory(Path.Combine(dir, "videos"));
        return dir;
    }

    /// <summary>The example's scene, started and stepped until its menu shows (or loading gave up).</summary>
    static Scene start(string data, string url = Online, bool menu = true, bool dismiss = true)
    {
        // The server must answer before the scene requests categories.json and videos.json.
        catalogue();
        Host.reset();
        var scene = new Scene();
        scene.build(new Settings { categoriesUrl = url + "categories.json", videosUrl = url + "videos.json", dataPath = data });
        // With menu true it waits for the active app and initialised player controls; with menu
        // false it waits for the loader's no-internet text, for tests where loading must fail.
        until(scene, () => menu ? scene.app.activeSelf && scene.root.mPlayerControls.m_bInit : scene.loader.mNoInternetText.activeSelf);
        scene.step(2, 0);
        // Closes the warning dialog when it is up, unless dismiss is false, so later clicks and
        // screen checks start from the plain menu.
        if (dismiss && scene.warning.activeSelf) scene.command("click App/Canvas/Warning/OK");
        return scene;
    }

    static void until(Scene scene, Func<bool> done)
    {
        // At most 1000 calls to step(1, 2), stopping once done holds; the assert re-evaluates
        // done, so a timeout fails the test here instead of letting it go on.
        for (int i = 0; i < 1000 && !done(); i++) scene.step(1, 2);
        Assert.True(done());
    }

    static void hasLine(Scene scene, string line, bool shown = true)
    {
        // Lines are split at \n and trailing \r removed, then compared whole: "button X" does not
        // match "button X (selected)". With shown false the line must be absent.
        Assert.Equal(shown, scene.screen().Split('\n').Select(l => l.TrimEnd('\r')).Contains(line));
    }

    [Fact]
    public void loadingDownloadsTheCatalogueCachesItAndStartsTheMenu()
    {
        string data = tempDir();
        Directory.CreateDirectory(Path.Combine(data, "data"));
        // A stale file is planted; the later check lists exactly data.000 and data.001, so loading
        // must leave the cache as just those two files.
        File.WriteAllText(Path.Combine(data, "data/videos.dat"), "old");
        var scene = start(data);
        Assert.True(GameObject.Find("/Loading/Progress").GetComponent<Slider>().value > 0);
        Assert.Equal(new[] { "data.000", "data.001" }, Directory.GetFiles(Path.Combine(data, "data")).Select(Path.GetFileName).OrderBy(f => f));
        Assert.Equal("travel", scene.loader.mCategories.Single().mSlug);
        // The state line carries the current frame count, so it proves the dump is from this
        // frame.
        hasLine(scene, "frame " + Time.frameCount + ", state STATE_MAIN");
    }

    [Fact]
    public void aStartWithoutConnectionReadsTheCacheAndOffersOnlyDownloadedVideos()
    {
        string data = tempDir();
        // This first, online start fills the cache that the offline start must read back.
        start(data);
        // Only mountain-sunrise has a clip on disk, so it alone offers Play and Delete;
        // ocean-dive, not downloaded, shows the internet-required text and no Download button.
        File.WriteAllText(Path.Combine(data, "videos/mountain-sunrise.mp4"), "clip");
        var scene = start(data, Offline);
        Assert.False(scene.loader.internetConnection());
        hasLine(scene, "button " + Menu + "Preview/Play");
        hasLine(scene, "button " + Menu + "Preview/Delete");
        scene.command("click " + Row + "ocean-dive/Button");
        hasLine(scene, "text " + Menu + "Preview/InternetRequired: INTERNET CONNECTION REQUIRED");
        hasLine(scene, "button " + Menu + "Preview/Download", false);
    }

    [Fact]
    public void aFailedDownloadWithNoCacheShowsTheNoInternetText()
    {
        var scene = start(tempDir(), Offline, false);
        // The progress slider is gone once loading has given up.
        Assert.Null(GameObject.Find("/Loading/Progress"));
        hasLine(scene, "text Loading/NoInternet: NO INTERNET CONNECTION");
        Assert.False(scene.app.activeSelf);
        // Hiding the text and calling LoadData again checks that a retry also ends on the
        // no-internet text.
        scene.loader.mNoInternetText.SetActive(false);
        scene.loader.LoadData();
        until(scene, () => scene.loader.mNoInternetText.activeSelf);
    }

    [Fact]
    public void anUnreadableCacheOfflineShowsTheNoInternetText()
    {
        string data = tempDir();
        Directory.CreateDirectory(Path.Combine(data, "data"));
        // Both cache files hold short plain text the loader cannot read, so an offline start must
        // not reach the app.
        foreach (string file in new[] { "data/data.000", "data/data.001" }) File.WriteAllText(Path.Combine(data, file), "cut short");
        var scene = start(data, Offline, false);
        Assert.False(scene.app.activeSelf);
    }

    [Fact]
    public void parsingKeepsTheConfiguredCategoryAndRewritesTheDirectUrl()
    {
        var scene = start(tempDir());
        var loader = scene.loader;
        loader.mCategories.Clear();
        loader.mVideos.Clear();
        // Only the category whose _id equals the configured id is kept; its name "Kept One"
        // becomes slug "kept-one".
        loader.m_LanteZoCategoryId = "a";
        loader.parseCategoryData("[{\"_id\":\"a\",\"name\":\"Kept One\"},{\"_id\":\"b\",\"name\":\"Other\"}]");
        // The first video lists the kept category and stays; the second lists only "b" and is
        // dropped. The space in its fileUrl becomes %20, and in directFileUrl "remote.php/webdav"
        // becomes "dl".
        loader.parseVideoData("[{\"title\":\"In A\",\"fileUrl\":\"http://h/x y.mp4\",\"categories\":[\"Other\",\"Kept One\"],\"categoryIds\":[\"b\",\"a\"],"
            + "\"directFileUrl\":\"http://203.0.113.10/remote.php/webdav/x.mp4\"},{\"title\":\"In B\",\"categories\":[\"Other\"],\"categoryIds\":[\"b\"]}]");
        Assert.Equal("kept-one", loader.mCategories.Single().mSlug);
        var video = loader.mVideos.Single();
        Assert.Equal("http://h/x%20y.mp4", video.mFileUrl);
        Assert.Equal("http://203.0.113.10/dl/x.mp4", video.mDirectFileUrl);
        // The video also lists "Other", but isInCategory only answers for the kept category's
        // slug.
        Assert.True(video.isInCategory("kept-one") && !video.isInCategory("other"));
    }

    [Fact]
    public void categoriesListTheButtonsAndThePublishedThumbnailsThatScroll()
    {
        var scene = start(tempDir());
        hasLine(scene, "button " + Menu + "Categories/travel (selected)");
        hasLine(scene, "text " + Menu + "Categories/travel/Caption: TRAVEL");
        // One button per category, followed by a "category-delimeter" object.
        Assert.Equal(new[] { "travel", "category-delimeter" }, scene.logic.mCategoryParent.transform.Cast<Transform>().Select(t => t.name));
        // The six published videos, in catalogue order, with an "emptyThumbnail" at each end.
        Assert.Equal(new[] { "emptyThumbnail", "mountain-sunrise", "ocean-dive", "cafe-rooftop", "desert-road", "forest-walk", "city-lights", "emptyThumbnail" },
            scene.row.Cast<Transform>().Select(t => t.name));
        hasLine(scene, "button " + Row + "mountain-sunrise/Button (selected)");
        // Before scrolling, forest-walk is faded and there is no Left button; clicking Right fades
        // the first thumbnail instead, unfades forest-walk and shows Left.
        hasLine(scene, "button " + Row + "forest-walk/Button (faded)");
        hasLine(scene, "button " + Menu + "Thumbnails/Left", false);
        scene.command("click " + Menu + "Thumbnails/Right");
        hasLine(scene, "button " + Row + "mountain-sunrise/Button (selected) (faded)");
        hasLine(scene, "button " + Row + "forest-walk/Button");
        hasLine(scene, "button " + Menu + "Thumbnails/Left");
    }

    [Fact]
    public void thumbnailImagesAreDownloadedLoadedAndShown()
    {
        string data = tempDir();
        var scene = start(data);
        // Once desert-road has its sprite, mountain-sunrise's image is cached but city-lights has
        // none yet.
        until(scene, () => scene.row.Find("desert-road").GetComponent<Thumbnail>().mSpriteSet);
        Assert.True(File.Exists(Path.Combine(data, "images/mountain-sunrise.png")));
        Assert.False(File.Exists(Path.Combine(data, "images/city-lights.png")));
        // The dump gives each loaded image's pixel size, 4x4 here.
        hasLine(scene, "image " + Row + "ocean-dive/Image 4x4");
        hasLine(scene, "image " + Menu + "Preview/MainImage 4x4");
    }

    [Fact]
    public void aFailedThumbnailDownloadIsDroppedAndTheNextOneServed()
    {
        string data = tempDir();
        var scene = start(data);
        var textures = scene.loader.GetComponent<TextureManager>();
        var city = scene.row.Find("city-lights").gameObject;
        // Three requests for one thumbnail: a file the server lacks, an unreachable host, then a
        // good one. The sprite is set only if both failures are dropped and the third is served,
        // and the missing image must leave no file.
        textures.requestSprite(Online + "images/missing.png", "missing", city);
        textures.requestSprite(Offline + "images/city-lights.png", "unreachable", city);
        textures.requestSprite(Online + "images/city-lights.png", "city-lights", city);
        until(scene, () => city.GetComponent<Thumbnail>().mSpriteSet);
        Assert.False(File.Exists(Path.Combine(data, "images/missing.png")));
    }

    [Fact]
    public void thePreviewShowsTheVideoAndPlaysItsClipWhileHovered()
    {
        var scene = start(tempDir());
        hasLine(scene, "text " + Menu + "Preview/Title: Mountain Sunrise");
        hasLine(scene, "text " + Menu + "Preview/LengthAndSize: 03:25    120MB");
        hasLine(scene, "button " + Menu + "Preview/Download");
        hasLine(scene, "button " + Menu + "Preview/Stream");
        // "call" invokes the named handler directly; after 30 steps the preview progress fill must
        // read 0.52.
        scene.command("call " + Menu + "Preview Preview.onPointerEnter");
        scene.step(30, 0);
        hasLine(scene, "image " + Menu + "Preview/PreviewProgress fill 0.52");
        // The main image hides once the preview clip is loaded, and the player shows the preview
        // URL.
        until(scene, () => !scene.preview.mMainImage.GetComponent<Image>().enabled);
        hasLine(scene, "player " + Menu + "Preview/PreviewPlane: " + Online + "previews/mountain-sunrise.mp4 stopped at 0 ms");
        scene.command("call " + Menu + "Preview Preview.onPointerExit");
        // After the pointer leaves and 40 steps pass, the main image is enabled again.
        scene.step(40, 0);
        Assert.True(scene.preview.mMainImage.GetComponent<Image>().enabled);
    }

    [Fact]
    public void aDownloadLandsUnderVideosThenPlaysAndIsDeleted()
    {
        string data = tempDir(), file = Path.Combine(data, "videos/mountain-sunrise.mp4");
        var scene = start(data);
        scene.command("click " + Menu + "Preview/Download");
        until(scene, () => File.Exists(file));
        // One more step after the file appears lets the preview switch from Download to Play.
        scene.step(1, 0);
        hasLine(scene, "button " + Menu + "Preview/Play");
        scene.step(60, 0);
        scene.command("click " + Menu + "Preview/Delete");
        Assert.False(File.Exists(file));
        hasLine(scene, "button " + Menu + "Preview/Download");
    }

    [Fact]
    public void aCancelledDownloadLeavesNoFile()
    {
        // Port 0 lets the OS choose a free port; the listener takes connections but never answers,
        // so the download stays at 0%.
        var silent = new TcpListener(IPAddress.Loopback, 0);
        silent.Start();
        string data = tempDir();
        var scene = start(data);
        scene.logic.mActiveVideoObj.mFileUrl = "http://127.0.0.1:" + ((IPEndPoint)silent.LocalEndpoint).Port + "/never.mp4";
        scene.command("click " + Menu + "Preview/Download");
        hasLine(scene, "text " + Menu + "Preview/Cancel/Text: 0%");
        // Still nothing after 61 steps; Cancel must restore Download and leave videos empty.
        scene.step(61, 0);
        scene.command("click " + Menu + "Preview/Cancel");
        hasLine(scene, "button " + Menu + "Preview/Download");
        Assert.Empty(Directory.GetFiles(Path.Combine(data, "videos")));
        silent.Stop();
    }

    [Fact]
    public void cancellingAnAmbisonicDownloadWhoseVideoIsDoneCancelsItsSound()
    {
        var silent = new TcpListener(IPAddress.Loopback, 0);
        silent.Start();
        string data = tempDir(), file = Path.Combine(data, "videos/mountain-sunrise.mp4");
        var scene = start(data);
        // The clip downloads from the catalogue but the sound file points at the silent listener,
        // so progress stops at 50%, with the video done and the sound pending.
        scene.logic.mActiveVideoObj.mIsAmbisonic = true;
        scene.logic.mActiveVideoObj.mSpatialSoundFileUrl = "http://127.0.0.1:" + ((IPEndPoint)silent.LocalEndpoint).Port + "/never.tbe";
        // Cancels two ways in turn: the Cancel button, and calling downloadOrPlay again while the
        // download runs.
        foreach (string cancel in new[] { "click " + Menu + "Preview/Cancel", "call " + Menu + "Preview Preview.downloadOrPlay" })
        {
            // Removes the clip left by the previous round; File.Delete does not throw when the
            // file is absent.
            File.Delete(file);
            scene.command("click " + Menu + "Preview/Download");
            until(scene, () => File.Exists(file));
            scene.step(61, 0);
            hasLine(scene, "text " + Menu + "Preview/Cancel/Text: 50%");
            scene.command(cancel);
            hasLine(scene, "button " + Menu + "Preview/Download");
            // Extra steps after cancelling, so a late sound write would show before the next
            // round.
            scene.step(61, 0);
        }
        silent.Stop();
    }

    [Fact]
    public void streamingPlaysTheDirectUrlOnTheStereoSphere()
    {
        var scene = start(tempDir());
        scene.command("click " + Row + "ocean-dive/Button");
        scene.command("click " + Menu + "Preview/Stream");
        // Streaming plays the Online videos URL on App/Sphere with the StereoV sphere.
        until(scene, () => scene.logic.mApplicationState == Logic.AppState.STATE_VIDEO);
        var screen = scene.screen();
        Assert.Contains("player App/Sphere: " + Online + "videos/ocean-dive.mp4 playing", screen);
        Assert.Contains("text App/Canvas/VideoControls/Title: Ocean Dive", screen);
        Assert.Contains("sphere StereoV", screen);
    }

    [Fact]
    public void clickingTheSelectedDownloadedThumbnailPlaysTheFileWithItsSpatialSound()
    {
        string data = tempDir();
        // Both clip and sound file are on disk before start, so the video counts as downloaded.
        File.WriteAllText(Path.Combine(data, "videos/cafe-rooftop.mp4"), "clip");
        File.WriteAllText(Path.Combine(data, "videos/cafe-rooftop.tbe"), "sound");
        var scene = start(data);
        // The first click selects cafe-rooftop; it is then made ambisonic with a -120 ms offset,
        // and the second click on the selected thumbnail plays it.
        scene.command("click " + Row + "cafe-rooftop/Button");
        var video = scene.logic.mActiveVideoObj;
        video.mIsAmbisonic = true;
        video.mSpatialSoundFileUrl = Online + "videos/cafe-rooftop.tbe";
        video.mSpatialSoundOffsetMS = -120;
        scene.command("click " + Row + "cafe-rooftop/Button");
        until(scene, () => scene.logic.mApplicationState == Logic.AppState.STATE_VIDEO);
        scene.step(30, 0);
        var player = scene.root.mPlayerControls;
        var decoder = scene.root.m_SpatialDecoder;
        Assert.Equal("file://" + Path.Combine(data, "videos/cafe-rooftop.mp4"), player.url);
        Assert.Contains("sphere StereoH", scene.screen());
        Assert.Equal(Path.Combine(data, "videos/cafe-rooftop.tbe"), decoder.assetPath);
        // The player is muted while the decoder plays the sound file.
        Assert.True(decoder.playing && player.volume == 0f);
        // The decoder's clock follows the player's seek position plus the offset: position minus
        // 120 ms.
        Assert.Equal(player.GetSeekPosition() - 120, decoder.externalClockMs);
    }
}
