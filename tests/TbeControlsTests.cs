/*
 * Drives the example app's scene with text commands (click, key, mouse, connect, call, pause) and
 * frame steps. The tests then check the app state, the lines the scene reports and values recorded
 * on static types such as Host, OVRInput, IAP and PInvAudioEngine. Most tests start from
 * start(tempDir()), so each gets its own data folder. Tests that change static state put it back
 * in a finally block, so later tests see the defaults. playing() and logged() are shared by the
 * tests below.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using Oculus.Platform;
using TBE;
using UnityEngine;
using Xunit;

// The app's jobs T7-T13 through the example's scene, then the rules they rest on.
public partial class TbeTests
{
    /// <summary>
    /// Path prefix for the video controls under the canvas; a control's name such as "CurrentTime"
    /// is appended to it.
    /// </summary>
    const string Controls = "App/Canvas/VideoControls/";

    /// <summary>
    /// Starts a fresh scene, clicks the preview's Stream button and waits until the app reaches
    /// STATE_VIDEO.
    /// </summary>
    static Scene playing()
    {
        var scene = start(tempDir());
        scene.command("click " + Menu + "Preview/Stream");
        until(scene, () => scene.logic.mApplicationState == Logic.AppState.STATE_VIDEO);
        return scene;
    }

    /// <summary>
    /// Collects each message passed to Application.logMessageReceived while the action runs. The
    /// handler is removed in finally, so a throwing action does not leave it attached to the static
    /// event.
    /// </summary>
    static List<string> logged(Action action)
    {
        var log = new List<string>();
        Application.LogCallback add = (message, stack, type) => log.Add(message);
        Application.logMessageReceived += add;
        try { action(); }
        finally { Application.logMessageReceived -= add; }
        return log;
    }

    [Fact]
    public void videoControlsOpenOnAHeldClickCloseWithEscapeAndLeadBackToTheMenu()
    {
        var scene = start(tempDir());
        var player = scene.root.mPlayerControls;
        // Escape during the first stream's buffering must return to STATE_MAIN with background.mp4
        // playing again; only then is the stream opened a second time.
        scene.command("click " + Menu + "Preview/Stream");
        scene.command("key Escape");
        until(scene, () => scene.logic.mApplicationState == Logic.AppState.STATE_MAIN && player.url.EndsWith("background.mp4"));
        scene.step(61, 0);
        scene.command("click " + Menu + "Preview/Stream");
        scene.step(1, 0);
        hasLine(scene, "text App/BufferingLeft: BUFFERING");
        until(scene, () => scene.logic.mApplicationState == Logic.AppState.STATE_VIDEO);
        scene.step(60, 0);
        // Holding the mouse button across three steps is the held click; releasing it must leave
        // the controls open with the player paused.
        Host.setMouseButton(0, true);
        scene.step(3, 0);
        Host.setMouseButton(0, false);
        Assert.Equal(Logic.AppState.STATE_CONTROLS, scene.logic.mApplicationState);
        Assert.False(player.playing);
        hasLine(scene, "text " + Controls + "CurrentTime: 00:01");
        hasLine(scene, "text " + Controls + "TotalTime: 01:00");
        // The paused position in ms; the first Escape must resume within 100 ms of it, not
        // restart, and the second leads back to the menu.
        int paused = player.GetSeekPosition();
        scene.command("key Escape");
        Assert.True(player.playing && player.GetSeekPosition() - paused < 100);
        scene.command("key Escape");
        until(scene, () => scene.logic.mApplicationState == Logic.AppState.STATE_MAIN);
        Assert.EndsWith("background.mp4", player.url);
    }

    [Fact]
    public void timeLabelsShowHoursForAVideoOfAnHourOrMore()
    {
        var scene = playing();
        // 7,200,000 ms is 2 h and 3,725,000 ms is 1 h 2 min 5 s. The mouse command brings up the
        // controls, whose labels must then use the hours form, 01:02:05 and 02:00:00.
        scene.root.mPlayerControls.m_DurationMs = 7200000;
        scene.root.mPlayerControls.SeekTo(3725000);
        scene.command("mouse");
        hasLine(scene, "text " + Controls + "CurrentTime: 01:02:05");
        hasLine(scene, "text " + Controls + "TotalTime: 02:00:00");
    }

    [Fact]
    public void theVideosEndOpensTheControlsOnceAndResumingReloadsIt()
    {
        var scene = playing();
        var player = scene.root.mPlayerControls;
        // Seeking to 600 ms before the end lets playback reach the end, which must open the
        // controls.
        player.SeekTo(player.m_DurationMs - 600);
        until(scene, () => scene.logic.mApplicationState == Logic.AppState.STATE_CONTROLS);
        // The slider keeps a value moved after the end for five steps, but Resume still reloads
        // the video from the start, under 1000 ms, not from 30,000.
        scene.root.mSlider.value = 30000;
        scene.step(5, 0);
        Assert.Equal(30000f, scene.root.mSlider.value);
        scene.command("click " + Controls + "Resume");
        until(scene, () => scene.logic.mApplicationState == Logic.AppState.STATE_VIDEO);
        Assert.True(player.playing && player.GetSeekPosition() < 1000);
    }

    [Fact]
    public void closingTheControlsSeeksWhereTheSliderWasMoved()
    {
        var scene = playing();
        scene.command("mouse");
        scene.root.mSlider.value = 30000;
        scene.command("key Escape");
        // The range allows up to 100 ms of playback after the seek to the slider's 30,000 ms.
        Assert.InRange(scene.root.mPlayerControls.GetSeekPosition(), 30000, 30100);
    }

    [Fact]
    public void theWarningShowsUntilDismissedAndIsRememberedAcrossStarts()
    {
        string data = tempDir();
        // dismiss: false leaves the warning up. Clicking OK hides it and enters STATE_MAIN, and a
        // second start in the same data folder finds it already hidden because PlayerPrefs.txt
        // holds WARNING_SHOWN set to 1.
        var scene = start(data, dismiss: false);
        hasLine(scene, "text App/Canvas/Warning/Text: WARNING: PLEASE STAY SEATED");
        scene.command("click App/Canvas/Warning/OK");
        Assert.False(scene.warning.activeSelf);
        Assert.Equal(Logic.AppState.STATE_MAIN, scene.logic.mApplicationState);
        scene = start(data, dismiss: false);
        Assert.False(scene.warning.activeSelf);
        Assert.Contains("WARNING_SHOWN\t1", File.ReadAllText(Path.Combine(data, "PlayerPrefs.txt")));
    }

    [Fact]
    public void thePurchasedCategoryTakesAPasscodeFromTheKeyboard()
    {
        var scene = start(tempDir());
        scene.command("click " + Menu + "Purchased");
        hasLine(scene, "text " + Menu + "NoPurchases: NO PURCHASES YET");
        hasLine(scene, "button " + Menu + "Preview/Stream", false);
        // Trace: A, A, Delete leaves "A" in the input. Escape closes the keyboard and the
        // empty-purchases text returns. Reopened, two Deletes (the second on an empty input) and
        // OK leave the input empty and the app back in STATE_MAIN.
        scene.command("click " + Menu + "PassCode/Enter");
        Assert.Equal(Logic.AppState.STATE_KEYBOARD, scene.logic.mApplicationState);
        hasLine(scene, "text " + Menu + "NoPurchases: NO PURCHASES YET", false);
        foreach (var key in new[] { "A", "A", "Delete" }) scene.command("click " + Menu + "Keyboard/" + key);
        hasLine(scene, "input " + Menu + "PassCode/Input: A");
        scene.command("key Escape");
        hasLine(scene, "button " + Menu + "Keyboard/OK", false);
        hasLine(scene, "text " + Menu + "NoPurchases: NO PURCHASES YET");
        scene.command("click " + Menu + "PassCode/Enter");
        foreach (var key in new[] { "Delete", "Delete", "OK" }) scene.command("click " + Menu + "Keyboard/" + key);
        hasLine(scene, "input " + Menu + "PassCode/Input: ");
        Assert.Equal(Logic.AppState.STATE_MAIN, scene.logic.mApplicationState);
        // Choosing another category brings back the Stream button and the rows that the empty
        // Purchased category had hidden.
        scene.command("click " + Menu + "Categories/travel");
        scene.step(1, 0);
        hasLine(scene, "button " + Menu + "Preview/Stream");
        hasLine(scene, "button " + Row + "ocean-dive/Button");
        scene.command("click " + Menu + "Login");
        hasLine(scene, "text " + Menu + "LoginRegister/Text: LOGIN OR REGISTER");
    }

    [Fact]
    public void theStoreRefusesTheEntitlementAndReportsEachCheckoutOnce()
    {
        Scene scene = null;
        // Starting the scene must log the refused entitlement, and the store must then report not
        // ready and an empty price.
        Assert.Contains("User is not entitled: the licence check refuses every user", logged(() => scene = start(tempDir())));
        var store = scene.loader.mStore;
        Assert.False(store.isReady());
        Assert.Equal("", store.getProductPrice("premium-1"));
        try
        {
            foreach (bool paid in new[] { false, true })
            {
                IAP.CheckoutPaid = paid;
                store.buyProduct("premium-1");
                Assert.Equal(OculusStore.PurchaseState.PURCHASE_STATE_INITIATED, store.getPurchaseState());
                scene.step(2, 0);
                // The second read must give PURCHASE_STATE_DEFAULT, so each result is reported
                // once and then reset. The loop checks an unpaid and then a paid checkout.
                Assert.Equal(paid ? OculusStore.PurchaseState.PURCHASE_STATE_SUCCESS : OculusStore.PurchaseState.PURCHASE_STATE_ERROR, store.getPurchaseState());
                Assert.Equal(OculusStore.PurchaseState.PURCHASE_STATE_DEFAULT, store.getPurchaseState());
            }
        }
        finally
        {
            // Puts back the static checkout flag and purchase list, which would otherwise carry
            // into other tests.
            IAP.CheckoutPaid = false;
            IAP.Purchases.Clear();
        }
    }

    [Fact]
    public void theAudioEngineRunsWithTheAppFollowsTheCameraAndEndsWithIt()
    {
        var scene = start(tempDir());
        hasLine(scene, "pointer from Camera, spatial audio on");
        scene.command("pause true");
        Assert.False(PInvAudioEngine.running);
        scene.command("pause false");
        Assert.True(PInvAudioEngine.running);
        var camera = GameObject.Find("/Camera");
        // Euler(0, 90, 0) turns forward (0, 0, 1) to (1, 0, 0), so after a step the listener's
        // forward x must be 1.
        camera.transform.rotation = Quaternion.Euler(0, 90, 0);
        scene.step(1, 0);
        Assert.Equal(1f, PInvAudioEngine.listenerForward.x, 3);
        // Destroy acts at the end of the frame, so only after the next step must the engine no
        // longer be initialised.
        UnityEngine.Object.Destroy(camera);
        scene.step(1, 0);
        Assert.False(PInvAudioEngine.isInitialised());
    }

    [Fact]
    public void aFailedAudioEngineInitIsLogged()
    {
        Host.reset();
        // Building the scene already initialises the audio engine, so a second TBEngineInitialise
        // must log the already-initialised error.
        new Scene().build(new Settings { dataPath = tempDir() });
        Assert.Contains("Error initialising TBAudioEngine: TB_ERR_ALREADY_INITIALISED",
            logged(() => new GameObject("Second").AddComponent<TBEngineInitialise>()));
    }

    [Fact]
    public void theRayAndLasersFollowTheConnectedControllerElseTheHead()
    {
        Host.reset();
        var first = new Scene();
        first.build(new Settings { dataPath = tempDir() });
        // In a scene built without start, a left remote connected before the first step must give
        // the pointer to Left. The started scene then checks that Right and None switch it at
        // once.
        OVRInput.connectedControllers = OVRInput.Controller.LTrackedRemote;
        first.step(1, 0);
        hasLine(first, "pointer from Left, spatial audio on");
        var scene = start(tempDir());
        scene.command("connect RTrackedRemote");
        hasLine(scene, "pointer from Right, spatial audio on");
        // The gaze pointer's visibility strength carries to the laser's alpha after one step.
        scene.controllers.m_GazePointer.visibilityStrength = 0.25f;
        scene.step(1, 0);
        hasLine(scene, "laser Controllers/Right/Laser alpha 0.25");
        scene.command("connect None");
        hasLine(scene, "pointer from Camera, spatial audio on");
    }

    [Fact]
    public void theSmallComponentsDoTheirPart()
    {
        var scene = start(tempDir());
        // move 1 must show position 5 and move 0 position 0.
        scene.command("call App/Canvas/MainMenu MainMenuMove.move 1");
        hasLine(scene, "text " + Menu + "Position: 5");
        scene.command("call App/Canvas/MainMenu MainMenuMove.move 0");
        hasLine(scene, "text " + Menu + "Position: 0");
        scene.command("click " + Menu + "UserToggle");
        hasLine(scene, "image " + Menu + "UserIcon", false);
        var spinner = scene.preview.mPreviewSpinner.gameObject;
        spinner.SetActive(true);
        scene.step(30, 0);
        // A positive turn of θ about z maps up (0, 1, 0) to (-sin θ, cos θ, 0). Thirty steps of
        // the spinner must therefore end at 5 degrees about z, counted modulo 360.
        Assert.Equal(-Math.Sin(5 * Math.PI / 180), spinner.transform.up.x, 3);
        var material = GameObject.Find("/App/TextureTest").GetComponent<SetTexturesTest>().m_Material;
        material.SetTexture("_BaseTexture", new Texture2D(1, 1));
        scene.command("call App/TextureTest SetTexturesTest.clicketyClick");
        Assert.Null(material.GetTexture("_BaseTexture"));
        scene.command("click " + Menu + "Purchased");
        Assert.Equal(0f, scene.preview.mScrollerDarkenBottom.color.a);
        var camera = GameObject.Find("/Camera").transform;
        // With the camera turned to face +x, the controls must move to x = 2 and face +x as well.
        camera.rotation = Quaternion.Euler(0, 90, 0);
        var controls = scene.logic.mVideoControls.transform;
        controls.GetComponent<VideoControls>().LookAtCamera();
        Assert.Equal(2f, controls.position.x, 3);
        Assert.Equal(1f, controls.forward.x, 3);
        var sample = GameObject.Find("/LoaderTemp").GetComponent<LoaderTemp>().getVideo(14);
        Assert.True(sample.mSlug == "the-hitchikers-guide-to-the-galaxy" && sample.mSize == 210 && !sample.mIsPremium);
        // hasPreview gives an int here: 2 for the first loaded video and 0 for the second.
        Assert.Equal(new[] { 2, 0 }, new[] { scene.loader.mVideos[0].hasPreview(), scene.loader.mVideos[1].hasPreview() });
    }

    [Fact]
    public void decryptReadsARijndael256CipherInBase64()
    {
        // As decryptRJ256 does: the IV string is the key and the key string the IV.
        using (var rijndael = new RijndaelManaged { Padding = PaddingMode.Zeros, Mode = CipherMode.CBC, KeySize = 256, BlockSize = 256 })
        {
            var encryptor = rijndael.CreateEncryptor(Encoding.UTF8.GetBytes("CHANGEME_IV_PLACEHOLDER_32_CHARS"), Encoding.UTF8.GetBytes("CHANGEME_KEY_PLACEHOLDER_32CHARS"));
            // The plain text ends in a newline and is padded with zero bytes to a 32-byte block,
            // so decrypt must strip both to return the bare URL.
            byte[] plain = Encoding.UTF8.GetBytes("http://127.0.0.1:8642/videos.json\n");
            string cipher = Convert.ToBase64String(encryptor.TransformFinalBlock(plain, 0, plain.Length));
            Assert.Equal("http://127.0.0.1:8642/videos.json", new GameObject("Loader").AddComponent<Loader>().decrypt(cipher));
        }
    }
}
