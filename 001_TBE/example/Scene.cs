// Unity's part for the app's scene: the objects the scene holds with their fields wired, the
// animator controllers' transitions, the thumbnail row's layout, and the host's input and screen.
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;

/// <summary>The scene's settings, from name=value arguments.</summary>
public class Settings
{
    /// <summary>
    /// Each field's name is the argument name that overrides it; all are strings, since parse sets
    /// them to the raw value text.
    /// </summary>
    public string categoriesUrl = "http://127.0.0.1:8642/categories.json";
    public string videosUrl = "http://127.0.0.1:8642/videos.json";
    public string backgroundUrl = "http://127.0.0.1:8642/background.mp4";
    public string categoryId = "5c0000000000000000000001";
    /// <summary>
    /// The default keeps data under the system temp folder; build passes it to
    /// Host.persistentDataPath before adding any component.
    /// </summary>
    public string dataPath = Path.Combine(Path.GetTempPath(), "tbe-example");
    /// <summary>
    /// Must match an OVRPlugin.SystemHeadset member name, since build parses it with Enum.Parse,
    /// which throws on an unknown name.
    /// </summary>
    public string headset = "None";

    public static Settings parse(string[] args)
    {
        var settings = new Settings();
        foreach (var pair in args.Select(a => a.Split(new[] { '=' }, 2)))
            typeof(Settings).GetField(pair[0]).SetValue(settings, pair[1]);
        return settings;
    }
}

/// <summary>
/// Builds the scene's object tree in code, wires each component's fields, then drives the scene
/// with text commands and reports it as text lines.
/// </summary>
public class Scene
{
    /// <summary>
    /// The screen reads app for the state and sphere for its active children; the warning triggers
    /// show and hide warning.
    /// </summary>
    public GameObject app, warning, sphere;
    public Loader loader;
    public Logic logic;
    public Root root;
    public Preview preview;
    public ScrollRect scroll;
    public ThumbnailScroller scroller;
    /// <summary>
    /// The thumbnail row; its child count sets both its width in layout and the scroll range in
    /// scrollBy.
    /// </summary>
    public RectTransform row;
    public OculusControllers controllers;
    /// <summary>
    /// Every parentless object, in creation order; screen walks these, so it reports only what
    /// descends from them.
    /// </summary>
    readonly List<GameObject> roots = new List<GameObject>();
    /// <summary>
    /// Static so that a later build can unsubscribe the previous scene's layout from the static
    /// willRenderCanvases event before adding its own.
    /// </summary>
    static Canvas.WillRenderCanvases sLayout;

    /// <summary>
    /// Parents without moving the child in local space (worldPositionStays false), and records
    /// parentless objects in roots. An object made inactive stays out of GameObject.Find and
    /// describe.
    /// </summary>
    GameObject make(GameObject parent, string name, bool active = true)
    {
        var o = new GameObject(name);
        if (parent != null) o.transform.SetParent(parent.transform, false);
        else roots.Add(o);
        o.SetActive(active);
        return o;
    }

    /// <summary>
    /// The text defaults to empty, which describe leaves out, so only texts given a value appear on
    /// the screen.
    /// </summary>
    Text text(GameObject parent, string name, string value = "", bool active = true)
    {
        var t = make(parent, name, active).AddComponent<Text>();
        t.text = value;
        return t;
    }

    Image image(GameObject parent, string name, bool active = true) { return make(parent, name, active).AddComponent<Image>(); }

    /// <summary>
    /// A null onClick gives a button with no listener.
    /// </summary>
    Button button(GameObject parent, string name, UnityAction onClick, bool active = true)
    {
        var b = make(parent, name, active).AddComponent<Button>();
        if (onClick != null) b.onClick.AddListener(onClick);
        return b;
    }

    /// <summary>
    /// The name matters: describe marks a button selected when its Animator's controller name ends
    /// in Active.
    /// </summary>
    static RuntimeAnimatorController controller(string name) { return new RuntimeAnimatorController { name = name }; }

    /// <summary>
    /// The host's data path, headset and controller state are set first, the objects and their
    /// fields next, and the layout hook last.
    /// </summary>
    public void build(Settings s)
    {
        Host.persistentDataPath = s.dataPath;
        OVRPlugin.systemHeadset = (OVRPlugin.SystemHeadset)Enum.Parse(typeof(OVRPlugin.SystemHeadset), s.headset);
        // No controller is connected at start; the connect command changes this later.
        OVRInput.connectedControllers = OVRInput.Controller.None;
        // This object holds the store, Loader, TextureManager and DownloadManager; it is later
        // given to Preview as its download manager and to Logic as its loader.
        var loaderObj = make(null, "Loader");
        var store = loaderObj.AddComponent<OculusStore>();
        loader = loaderObj.AddComponent<Loader>();
        loaderObj.AddComponent<TextureManager>();
        loaderObj.AddComponent<DownloadManager>();
        loader.mCategoriesUrl = s.categoriesUrl;
        loader.mVideosUrl = s.videosUrl;
        loader.m_LanteZoCategoryId = s.categoryId;
        loader.mStore = store;
        var loading = make(null, "Loading");
        // Startup also gets this slider and sets its value from the loader's progress each frame.
        var progress = make(loading, "Progress").AddComponent<Slider>();
        loader.mProgressSlider = progress.gameObject;
        loader.mNoInternetText = text(loading, "NoInternet", "NO INTERNET CONNECTION", false).gameObject;

        var cam = make(null, "Camera");
        // The tag lets Camera.main find it.
        cam.tag = "MainCamera";
        cam.AddComponent<Camera>();
        var rig = cam.AddComponent<OVRCameraRig>();
        cam.AddComponent<TBE.TBEngineInitialise>();
        cam.AddComponent<TBE.TBEngineListener>();
        cam.AddComponent<TBE.TBEngineDestroy>();
        controllers = make(null, "Controllers").AddComponent<OculusControllers>();
        // The input module and gaze pointer sit on their own root objects; screen reads the
        // pointer's rayTransform to report where pointing comes from.
        controllers.m_OVRInputModule = make(null, "EventSystem").AddComponent<OVRInputModule>();
        controllers.m_GazePointer = make(null, "GazePointer").AddComponent<OVRGazePointer>();
        controllers.m_GazeTransform = cam.transform;
        var left = make(controllers.gameObject, "Left");
        var right = make(controllers.gameObject, "Right");
        controllers.m_LeftControllerTransform = left.transform;
        controllers.m_RightControllerTransform = right.transform;
        // Each hand gets a Laser and a LaserGo renderer; describe reports a laser only while its
        // start alpha is above zero.
        controllers.m_LineRendererL = make(left, "Laser").AddComponent<LineRenderer>();
        controllers.m_LineRendererGoL = make(left, "LaserGo").AddComponent<LineRenderer>();
        controllers.m_LineRendererR = make(right, "Laser").AddComponent<LineRenderer>();
        controllers.m_LineRendererGoR = make(right, "LaserGo").AddComponent<LineRenderer>();
        // A laser not drawn yet is clear.
        foreach (var l in new[] { controllers.m_LineRendererL, controllers.m_LineRendererGoL, controllers.m_LineRendererR, controllers.m_LineRendererGoR }) l.startColor = new Color(1, 1, 1, 0);
        make(null, "LoaderTemp").AddComponent<LoaderTemp>();

        // Prefabs are assets, not in the scene: kept under an inactive holder.
        var prefabs = make(null, "Prefabs", false);
        // Prefabs are active themselves but inactive in the hierarchy, so the inactive holder
        // alone keeps them out of GameObject.Find and screen.
        var category = make(prefabs, "Category");
        category.AddComponent<Button>();
        category.AddComponent<Animator>();
        text(category, "Caption");
        var categoryEmpty = make(prefabs, "CategoryEmpty");
        var thumb = make(prefabs, "Thumbnail");
        // The thumbnail's title, image and premium markers are child objects wired into its
        // fields; the two premium markers start hidden.
        var thumbnail = thumb.AddComponent<Thumbnail>();
        thumb.AddComponent<CanvasGroup>();
        thumbnail.mTitle = text(thumb, "Title");
        thumbnail.mImage = image(thumb, "Image");
        thumbnail.mPremiumTag = make(thumb, "PremiumTag", false);
        thumbnail.mPremiumText = make(thumb, "PremiumText", false);
        var thumbButton = make(thumb, "Button");
        thumbButton.AddComponent<Button>();
        thumbButton.AddComponent<Animator>();
        var thumbEmpty = make(prefabs, "EmptyThumbnail");
        thumbEmpty.AddComponent<Thumbnail>();
        thumbEmpty.AddComponent<CanvasGroup>();

        // The menu's object: inactive until Startup activates it.
        app = make(null, "App", false);
        // The sphere holds the background player, the spatial decoder and three projection
        // children, of which only Mono starts active; screen lists whichever are active.
        sphere = make(app, "Sphere");
        var player = sphere.AddComponent<MediaPlayerCtrl>();
        sphere.AddComponent<SphereAnimatorState>();
        var decoder = sphere.AddComponent<TBE.TBSpatDecoder>();
        // The player's autoplay: the menu's background clip.
        player.Load(s.backgroundUrl);
        // Play must follow Load, because Load clears playing; the position only advances after the
        // load reports its first frame on a later frame.
        player.Play();
        var mono = make(sphere, "Mono");
        var stereoV = make(sphere, "StereoV", false);
        var stereoH = make(sphere, "StereoH", false);
        var rootObj = make(app, "Root");
        root = rootObj.AddComponent<Root>();
        // Root's animator: its trigger handlers are attached near the end of build, after root's
        // fields are wired.
        var animator = rootObj.AddComponent<Animator>();
        var canvas = make(app, "Canvas");
        canvas.AddComponent<Canvas>();
        canvas.AddComponent<CanvasGroup>();
        var menu = make(canvas, "MainMenu");
        menu.AddComponent<RectTransform>();
        menu.AddComponent<MainMenuMove>().m_PositionText = text(menu, "Position");
        var categories = make(menu, "Categories");

        var pv = make(menu, "Preview");
        preview = pv.AddComponent<Preview>();
        var mainImage = image(pv, "MainImage");
        var imageAnimator = mainImage.gameObject.AddComponent<Animator>();
        imageAnimator.runtimeAnimatorController = controller("MainImage");
        // The image controller's three triggers toggle the Image's enabled flag, which describe
        // checks before listing the image.
        imageAnimator.runtimeAnimatorController.on("hide", a => mainImage.enabled = false);
        imageAnimator.runtimeAnimatorController.on("show", a => mainImage.enabled = true);
        imageAnimator.runtimeAnimatorController.on("showImmediately", a => mainImage.enabled = true);
        // Preview gets the image's object, while the triggers above reach the Image component
        // through their closures.
        preview.mMainImage = mainImage.gameObject;
        preview.mPremiumText = make(pv, "PremiumText", false);
        var scrollerObj = make(pv, "Scroller");
        preview.mScroller = scrollerObj.AddComponent<ScrollRect>();
        preview.mScrollerContent = make(scrollerObj, "Content");
        preview.mScrollerScrollbar = make(scrollerObj, "Scrollbar").AddComponent<Scrollbar>();
        preview.mScrollerDarken = image(scrollerObj, "Darken");
        preview.mScrollerDarkenBottom = image(scrollerObj, "DarkenBottom");
        // PreviewScroller shares Preview's lower darkened image.
        scrollerObj.AddComponent<PreviewScroller>().m_LowerDarkenedArea = preview.mScrollerDarkenBottom;
        preview.mTitle = text(pv, "Title");
        preview.mLengthAndSize = text(pv, "LengthAndSize");
        preview.mDescription = text(pv, "Description");
        preview.mDownloadManager = loaderObj;
        // Download and Stream start visible, while Cancel, Play, Delete and Buy start hidden.
        preview.mDownloadButton = button(pv, "Download", preview.downloadStart);
        preview.mDownloadCancelButton = button(pv, "Cancel", preview.downloadCancel, false);
        // The progress image is a child of the Cancel button, so it shows only while Cancel is
        // active; describe reports its fill while below 1.
        preview.mDownloadButtonProgress = image(preview.mDownloadCancelButton.gameObject, "Progress");
        preview.mDownloadButtonText = text(preview.mDownloadCancelButton.gameObject, "Text");
        preview.mDownloadPlayButton = button(pv, "Play", preview.downloadPlay, false);
        preview.mStreamButton = button(pv, "Stream", preview.streamStream);
        preview.mDeleteButton = button(pv, "Delete", preview.streamDelete, false);
        preview.mBuyButton = button(pv, "Buy", preview.buyVideo, false);
        preview.mBuyButtonText = text(preview.mBuyButton.gameObject, "Text");
        preview.mInternetRequiredText = text(pv, "InternetRequired", "INTERNET CONNECTION REQUIRED", false).gameObject;
        preview.mPreviewPlane = make(pv, "PreviewPlane");
        // A second player, separate from the sphere's background player.
        preview.mPreviewPlane.AddComponent<MediaPlayerCtrl>();
        preview.mPreviewProgress = image(pv, "PreviewProgress", false);
        preview.mPreviewSpinner = image(pv, "Spinner", false);
        preview.mPreviewSpinner.gameObject.AddComponent<Rotate>();
        preview.mPreviewText = text(pv, "PreviewText", "HOVER TO PREVIEW", false);
        // A 1x1 sprite with a centred pivot and 100 pixels per unit; describe reports it as 1x1.
        preview.mDefaultPreviewImage = Sprite.Create(new Texture2D(1, 1), new Rect(0, 0, 1, 1), new Vector2(0.5f, 0.5f), 100);

        var thumbs = make(menu, "Thumbnails");
        var scrollObj = make(thumbs, "Scroll");
        // This scroll rect's horizontal normalized position drives both layout and scrollBy.
        scroll = scrollObj.AddComponent<ScrollRect>();
        scroller = scrollObj.AddComponent<ThumbnailScroller>();
        scrollObj.AddComponent<ScrollSnap>();
        row = make(scrollObj, "Row").AddComponent<RectTransform>();
        // The scroller and Logic get the same row object and the same arrow buttons.
        scroller.mThumbnailParent = row.gameObject;
        // The arrows start hidden and move the row one child either way through scrollBy.
        scroller.mButtonLeft = button(thumbs, "Left", () => scrollBy(-1), false).gameObject;
        scroller.mButtonRight = button(thumbs, "Right", () => scrollBy(1), false).gameObject;
        var passCode = make(menu, "PassCode", false);
        make(passCode, "Input").AddComponent<InputField>();
        // These lambdas read the logic field when clicked, so they work even though logic is
        // assigned further down.
        button(passCode, "Enter", () => logic.showKeyboard(true));
        var noPurchases = text(menu, "NoPurchases", "NO PURCHASES YET", false).gameObject;
        var keyboard = make(menu, "Keyboard", false);
        // Besides Delete and OK, the keyboard has one letter key, A.
        button(keyboard, "A", () => logic.codeAddCharacter("A"));
        button(keyboard, "Delete", () => logic.codeRemoveCharacter());
        button(keyboard, "OK", () => logic.codeConfirm());
        var loginRegister = make(menu, "LoginRegister", false);
        text(loginRegister, "Text", "LOGIN OR REGISTER");
        button(menu, "Login", () => logic.toggleLoginRegisterPanel());
        button(menu, "Purchased", () => logic.setPurchasedCategory());
        // ToggleImage's target is a sibling icon, and a separate button calls its toggle.
        var user = make(menu, "User").AddComponent<ToggleImage>();
        user.img = image(menu, "UserIcon").gameObject;
        button(menu, "UserToggle", user.toggleImage);

        var vc = make(canvas, "VideoControls", false);
        var videoControls = vc.AddComponent<VideoControls>();
        videoControls.mCameraTransform = cam.transform;
        // VideoControls is placed relative to the camera, at a distance of 2.
        videoControls.mDistance = 2f;
        root.mSlider = make(vc, "Slider").AddComponent<Slider>();
        root.mCurrentTimeText = text(vc, "CurrentTime");
        root.mTotalTimeText = text(vc, "TotalTime");
        root.mVideoTitle = text(vc, "Title");
        // These buttons bind root's methods directly; root is already assigned above, so the
        // delegates capture that instance.
        button(vc, "Resume", root.hideVideoControls);
        button(vc, "Rewind", root.hideVideoControlsRewind);
        button(vc, "Back", root.goToMainMenuFromControls);
        // The seating warning starts hidden; the showWarning and hideWarning triggers below switch
        // it.
        warning = make(canvas, "Warning", false);
        text(warning, "Text", "WARNING: PLEASE STAY SEATED");
        button(warning, "OK", root.hideWarning);

        var logicObj = make(app, "Logic");
        logic = logicObj.AddComponent<Logic>();
        logicObj.AddComponent<OVRPlatformMenu>();
        logic.mCategoryParent = categories;
        logic.mCategoryPrefab = category;
        logic.mCategoryEmptyPrefab = categoryEmpty;
        // Categories and thumbnails each get a plain controller and an Active one; describe tells
        // them apart only by the Active suffix.
        logic.mCategoryButtonController = controller("Category");
        logic.mCategoryButtonActiveController = controller("CategoryActive");
        logic.mPreview = pv;
        logic.mPassCodeContainer = passCode;
        logic.mNoPurchasesContainer = noPurchases;
        logic.mKeyboard = keyboard;
        logic.mThumbnailContainer = thumbs;
        logic.mThumbnailScroll = scrollObj;
        logic.mThumbnailParent = row.gameObject;
        logic.mThumbnailPrefab = thumb;
        logic.mThumbnailEmptyPrefab = thumbEmpty;
        logic.mThumbnailButtonController = controller("Thumbnail");
        logic.mThumbnailButtonActiveController = controller("ThumbnailActive");
        // The same arrow objects as the scroller's.
        logic.mButtonLeft = scroller.mButtonLeft;
        logic.mButtonRight = scroller.mButtonRight;
        logic.mLoginRegisterPanel = loginRegister;
        logic.mRoot = rootObj;
        logic.mCanvas = canvas;
        logic.mSphere = sphere;
        logic.mMainMenu = menu;
        logic.mVideoControls = vc;
        logic.mLoader = loaderObj;
        // The same background address that the sphere's player loads above.
        logic.mBackgroundVideo = s.backgroundUrl;
        logic.m_BufferingCanvasLeft = text(app, "BufferingLeft", "BUFFERING", false).gameObject;
        logic.m_BufferingCanvasRight = text(app, "BufferingRight", "BUFFERING", false).gameObject;
        make(app, "TextureTest").AddComponent<SetTexturesTest>().m_Material = new Material();

        // root.mPlayerControls is the sphere's background player, not the preview plane's.
        root.mCamera = rig;
        root.mCanvas = canvas;
        root.mMainMenu = menu;
        root.mVideoControls = vc;
        root.mPlayerControls = player;
        root.m_SpatialDecoder = decoder;
        root.mMono = mono;
        root.mStereoV = stereoV;
        root.mStereoH = stereoH;
        root.mLogic = logicObj;
        // The animator controller: what each of Root's triggers leads to.
        var c = animator.runtimeAnimatorController = controller("Root");
        // Shared by three triggers: each enters the transition state, hides the controls and shows
        // the main menu.
        Action<Animator> toMenu = a => { root.setStateToTransition(); root.hideControls(); root.showMainMenu(); };
        c.on("mainHide", a => { root.setStateToTransition(); root.hideMainMenu(); });
        c.on("videoShow", a => root.setStateToVideo());
        c.on("controlsShow", a => root.setStateToControls());
        c.on("controlsHide", a => root.setStateToVideo());
        c.on("videoHide", toMenu);
        c.on("controlsHideVideo", toMenu);
        c.on("cancelTransition", toMenu);
        c.on("mainShow", a => root.setStateToMainMenu());
        c.on("mainShowFromEntry", a => root.setStateToMainMenu());
        c.on("showWarning", a => warning.SetActive(true));
        // Hiding the warning also returns Root to the main menu state.
        c.on("hideWarning", a => { warning.SetActive(false); root.setStateToMainMenu(); });

        // Startup waits on the loader, then activates app; until then the whole menu stays
        // inactive and the screen shows LOADING.
        var startup = make(null, "Startup").AddComponent<Startup>();
        startup.mLoader = loader;
        startup.mProgressSlider = progress;
        startup.mMenu = app;

        // Removing the previous handler first keeps at most one scene's layout hooked, even when
        // build runs more than once.
        if (sLayout != null) Canvas.willRenderCanvases -= sLayout;
        Canvas.willRenderCanvases += sLayout = layout;
    }

    /// <summary>The row's layout: 176 per child; at the left end the scroller's window starts at child 0.</summary>
    void layout()
    {
        // before holds the row's old width, so a thumbnail added or removed shows up as a width
        // change below; e.g. 8 children give a width of 1408.
        float width = 176 * row.childCount, before = row.rect.width;
        row.rect = new Rect(0, 0, width, 0);
        // x is the width minus 528, minus the scrolled share of the children beyond six; with 8
        // children x is 1408-528=880 at position 0 and 880-352=528 at position 1. With six or
        // fewer children the last term is 0, so the position has no effect.
        row.localPosition = new Vector3(width - 528 - 176 * Math.Max(0, row.childCount - 6) * scroll.horizontalNormalizedPosition, 0, 0);
        // As Unity's scroll view does, a change of its content's size reports a scroll.
        if (width != before) scroller.scrollOnValueChanged(new Vector2(scroll.horizontalNormalizedPosition, 0));
    }

    /// <summary>Scrolls the row by whole children, as dragging or an arrow does.</summary>
    public void scrollBy(int children)
    {
        // range counts the children beyond six; with six or fewer, nothing can scroll and the call
        // returns at once.
        int range = row.childCount - 6;
        if (range <= 0) return;
        // One child is 1/range of the normalized position; with 10 children, range is 4, so
        // scrollBy(1) from 0.5 gives 0.75. Results are clamped to 0..1.
        scroll.horizontalNormalizedPosition = Math.Max(0f, Math.Min(1f, scroll.horizontalNormalizedPosition + (float)children / range));
        // Forcing the update runs the willRenderCanvases handlers, layout among them, so the row
        // is moved before the scroller hears the new position.
        Canvas.ForceUpdateCanvases();
        // Reported here because layout reports only when the width changes.
        scroller.scrollOnValueChanged(new Vector2(scroll.horizontalNormalizedPosition, 0));
    }

    /// <summary>Runs frames, pausing sleepMs after each so downloads can go on.</summary>
    public void step(int frames, int sleepMs = 15)
    {
        for (int i = 0; i < frames; i++)
        {
            Host.step();
            Thread.Sleep(sleepMs);
        }
    }

    /// <summary>
    /// Walks from the object up through its ancestors; any CanvasGroup on the way that is not
    /// interactable or does not block raycasts makes it unclickable. Such a button is shown as
    /// faded and refused by click.
    /// </summary>
    static bool clickable(Transform t)
    {
        for (; t != null; t = t.parent)
        {
            var group = t.GetComponent<CanvasGroup>();
            if (group != null && (!group.interactable || !group.blocksRaycasts)) return false;
        }
        return true;
    }

    /// <summary>
    /// step [N] | click PATH | key NAME | mouse | pause true|false (the app's) | connect CONTROLLERS
    /// (LTrackedRemote,RTrackedRemote or None) | call PATH TYPE.METHOD [ARG]; a path is the
    /// object's, from its root ("App/Canvas/MainMenu/Preview/Download").
    /// </summary>
    public void command(string line)
    {
        // Splits into at most four words, so the fourth holds the rest of the line; e.g. call
        // App/Logic Logic.codeAddCharacter B gives the path App/Logic, the name
        // Logic.codeAddCharacter and the argument B.
        var w = line.Trim().Split(new[] { ' ' }, 4, StringSplitOptions.RemoveEmptyEntries);
        // The leading slash makes Find match a full path from a root object, and Find returns
        // active objects only, so a hidden button cannot be clicked.
        var target = w.Length > 1 ? GameObject.Find("/" + w[1]) : null;
        // Only click and call need a target; the other commands read w[1] as their own argument.
        if (target == null && (w[0] == "click" || w[0] == "call")) throw new Exception("no active object " + w[1]);
        switch (w[0])
        {
            case "step":
                step(w.Length > 1 ? int.Parse(w[1]) : 1);
                break;
            case "click":
                var b = target.GetComponent<Button>();
                // Refuses a button that is not interactable or that sits under a blocking
                // CanvasGroup.
                if (b == null || !b.interactable || !clickable(target.transform)) throw new Exception("not clickable: " + w[1]);
                b.onClick.Invoke();
                // One frame runs after the click, so its effects have an Update before the screen
                // is printed.
                step(1);
                break;
            case "key":
            case "mouse":
                var key = w[0] == "key" ? (KeyCode)Enum.Parse(typeof(KeyCode), w[1]) : (KeyCode?)null;
                // The press is held for one frame and released on the next, so code that polls
                // each frame sees both the down and the up.
                if (key != null) Host.setKey(key.Value, true); else Host.setMouseButton(0, true);
                step(1);
                if (key != null) Host.setKey(key.Value, false); else Host.setMouseButton(0, false);
                step(1);
                break;
            case "pause":
                Host.pause(bool.Parse(w[1]));
                step(1);
                break;
            case "connect":
                // Enum.Parse combines a comma-separated list into one value, so
                // LTrackedRemote,RTrackedRemote connects both.
                OVRInput.connectedControllers = (OVRInput.Controller)Enum.Parse(typeof(OVRInput.Controller), w[1]);
                step(1);
                break;
            case "call":
                // Everything before the last dot is the type name, so TBE.TBSpatDecoder.X resolves
                // the type TBE.TBSpatDecoder and the method X.
                int dot = w[2].LastIndexOf('.');
                // Looks first in the assembly that holds Loader, then in Unity's; First throws if
                // neither knows the type.
                var type = new[] { typeof(Loader).Assembly, typeof(GameObject).Assembly }.Select(a => a.GetType(w[2].Substring(0, dot))).First(t => t != null);
                // GetComponent<T> is closed over the found type by reflection, because the type is
                // known only at run time.
                var component = typeof(GameObject).GetMethod("GetComponent").MakeGenericMethod(type).Invoke(target, null);
                var method = type.GetMethod(w[2].Substring(dot + 1));
                // Each parameter is converted from the same argument text, so a method without
                // parameters ignores it and a one-parameter method gets it as, e.g., an int or a
                // bool.
                method.Invoke(component, method.GetParameters().Select(p => Convert.ChangeType(w[3], p.ParameterType)).ToArray());
                step(1);
                break;
            default:
                throw new Exception("unknown command " + w[0]);
        }
    }

    /// <summary>What the screen shows: the app's state, the active texts, buttons and images, and each player.</summary>
    public string screen()
    {
        var sb = new StringBuilder();
        // Shows LOADING while app is inactive, as it is until Startup activates it.
        sb.AppendLine("frame " + Time.frameCount + ", state " + (app.activeSelf ? logic.mApplicationState.ToString() : "LOADING"));
        var ray = controllers.m_GazePointer.rayTransform;
        sb.AppendLine("pointer from " + (ray != null ? ray.name : "nowhere") + (TBE.PInvAudioEngine.running ? ", spatial audio on" : ""));
        // Describes the roots in creation order, each subtree depth first.
        foreach (var r in roots) describe(r.transform, "", sb);
        foreach (Transform t in sphere.transform)
            if (t.gameObject.activeInHierarchy) sb.AppendLine("sphere " + t.name);
        return sb.ToString();
    }

    static void describe(Transform t, string path, StringBuilder sb)
    {
        // Checks activeSelf, so an inactive object hides its whole subtree, including any active
        // children.
        if (!t.gameObject.activeSelf) return;
        path += t.name;
        var text = t.GetComponent<Text>();
        if (text != null && text.text != "") sb.AppendLine("text " + path + ": " + text.text);
        var input = t.GetComponent<InputField>();
        if (input != null) sb.AppendLine("input " + path + ": " + input.text);
        var line = t.GetComponent<LineRenderer>();
        if (line != null && line.startColor.a > 0) sb.AppendLine("laser " + path + " alpha " + line.startColor.a.ToString("0.00"));
        var animator = t.GetComponent<Animator>();
        // Selected means the Animator's controller name ends in Active, as with the CategoryActive
        // and ThumbnailActive controllers.
        bool selected = animator != null && animator.runtimeAnimatorController != null && animator.runtimeAnimatorController.name.EndsWith("Active");
        if (t.GetComponent<Button>() != null) sb.AppendLine("button " + path + (selected ? " (selected)" : "") + (clickable(t) ? "" : " (faded)"));
        var image = t.GetComponent<Image>();
        // The size comes from the sprite's texture; fill is listed only while below 1, e.g. 0.40
        // for a partly filled progress image.
        if (image != null && image.enabled) sb.AppendLine("image " + path + (image.sprite != null ? " " + image.sprite.texture.width + "x" + image.sprite.texture.height : "") + (image.fillAmount < 1 ? " fill " + image.fillAmount.ToString("0.00") : ""));
        var player = t.GetComponent<MediaPlayerCtrl>();
        if (player != null) sb.AppendLine("player " + path + ": " + (player.url ?? "nothing") + (player.playing ? " playing" : " stopped") + " at " + player.GetSeekPosition() + " ms");
        // Each child's path adds a slash, e.g. App, then App/Canvas, then App/Canvas/MainMenu.
        foreach (Transform child in t) describe(child, path + "/", sb);
    }
}
