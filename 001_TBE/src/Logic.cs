/*
 * Runs a VR video browser menu. It builds one button per category that has videos, rebuilds the
 * thumbnail strip for the chosen category, feeds the selected video to the preview and drives a
 * passcode keyboard. Each frame it also handles Escape, clicks and the buffering indicators
 * according to mApplicationState. Start calls loadCategories, which selects the first category
 * through setCategory; that calls loadThumbnails and then setPreviewData, and raises a flag that
 * makes LateUpdate reset the thumbnail scroll. In the video, controls and transition states, press
 * flags let a held Escape or button act once until another state clears the flag.
 */
using UnityEngine;
using UnityEngine.UI.Extensions;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class Logic : MonoBehaviour
{
    /// <summary>
    /// Picks which branch of Update handles input; STATE_MAIN is the initial state and the one
    /// showKeyboard(false) returns to.
    /// </summary>
    public enum AppState
    {
        STATE_MAIN = 0,
        STATE_KEYBOARD,
        STATE_VIDEO,
        STATE_CONTROLS,
        STATE_TRANSITION
    }

    [Header("Categories")]
    public GameObject mCategoryParent;
    public GameObject mCategoryPrefab;
    public GameObject mCategoryEmptyPrefab;
    public RuntimeAnimatorController mCategoryButtonController;
    public RuntimeAnimatorController mCategoryButtonActiveController;

    [Header("Preview")]
    public GameObject mPreview;

    [Header("Passcode")]
    public GameObject mPassCodeContainer;
    public GameObject mNoPurchasesContainer;
    public GameObject mKeyboard;

    [Header("Thumbnails")]
    public GameObject mThumbnailContainer;
    public GameObject mThumbnailScroll;
    public GameObject mThumbnailParent;
    public GameObject mThumbnailPrefab;
    public GameObject mThumbnailEmptyPrefab;
    public RuntimeAnimatorController mThumbnailButtonController;
    public RuntimeAnimatorController mThumbnailButtonActiveController;
    public GameObject mButtonLeft;
    public GameObject mButtonRight;

    [Header("User Panels")]
    public GameObject mLoginRegisterPanel;

    [Header("Startup?")]
    public GameObject mRoot;
    public GameObject mCanvas;
    public GameObject mSphere;
    public GameObject mMainMenu;
    public GameObject mVideoControls;

    [Header("Loader")]
    public GameObject mLoader;

    [Header("Temp")]
    public string mBackgroundVideo = string.Empty;
    public string mCurrentVideo = string.Empty;
    /// <summary>
    /// Video last shown by setPreviewData for a new slug or a category load; mActiveVideo holds its
    /// slug.
    /// </summary>
    public Video mActiveVideoObj;
    public int mCurrentVideoType;

    [Header("Buffering")]
    public GameObject m_BufferingCanvasLeft;
    public GameObject m_BufferingCanvasRight;

    /// <summary>
    /// Fetched in Start, and fetched again whenever it is null in STATE_MAIN or in setAppState.
    /// </summary>
    private OVRPlatformMenu mOVRPlatform;
	private Root mRootRef;
	private InputField mCodeInputField;
    /// <summary>
    /// Slug of the selected category, matched against category button names; it starts empty, so a
    /// first setCategory with an empty slug counts as no change.
    /// </summary>
    private string mActiveCategory = string.Empty;
    /// <summary>
    /// Title slug of the previewed video, matched against thumbnail GameObject names to swap their
    /// animator controllers.
    /// </summary>
    private string mActiveVideo = string.Empty;
    /// <summary>
    /// Set after a category's thumbnails are rebuilt; LateUpdate acts on it through
    /// resetScrollPosition, which clears it.
    /// </summary>
    private bool mForceThumbnailRefresh = false;
    public AppState mApplicationState = AppState.STATE_MAIN;
    /// <summary>
    /// Each flag is set when its action fires and cleared by the states listed in Update, so the
    /// action runs once until the state changes.
    /// </summary>
    private bool mVideoEscapePressed = false;
    private bool mVideoButton0Pressed = false;
    private bool mControlsEscapePressed = false;
    public bool mTransitionEscapePressed = false;
    private Preview mPreviewRef;

    //Video
    float m_PreviousTime;
    /// <summary>
    /// Together with m_PreviousTime, holds Root's playback time for this frame and the previous one
    /// in STATE_VIDEO; equal values mean playback did not advance.
    /// </summary>
    float m_CurrentTime;

    // Start is called before the first frame update
    void Start()
    {
        // The loader is looked up first because loadCategories reads its category and video lists.
        mLoader = GameObject.Find("Loader");
        mCodeInputField = mPassCodeContainer.transform.Find("Input").gameObject.GetComponent<InputField>();
        // loadCategories runs before mPreviewRef is assigned below, so setPreviewData fetches the
        // Preview component itself while it is still null.
        loadCategories();
        mOVRPlatform = this.GetComponent<OVRPlatformMenu>();
        mRootRef = mRoot.GetComponent<Root>();
        mPreviewRef = mPreview.GetComponent<Preview>();
        mPreviewRef.setLogic(this);
        mPreviewRef.setRoot(mRootRef);
    }

    // Update is called once per frame
    void Update()
    {
        switch(mApplicationState)
        {
            // Main menu: hides buffering, Escape opens the platform quit confirmation, every press
            // flag is cleared so the next video, controls or transition visit reacts to its first
            // press, and the sphere's audio is muted.
            case AppState.STATE_MAIN:
                showBuffering(false);
                if (mOVRPlatform == null)
                {
                    mOVRPlatform = this.GetComponent<OVRPlatformMenu>();
                }

                if (Input.GetKeyUp(KeyCode.Escape))
                {
                   OVRPlugin.ShowUI(OVRPlugin.PlatformUI.ConfirmQuit);
                }

                //Reset Input Flags
                mVideoEscapePressed = false;
                mVideoButton0Pressed = false;
                mControlsEscapePressed = false;
                mTransitionEscapePressed = false;

                if (mSphere.GetComponent<AudioSource>())
                {
                    mSphere.GetComponent<AudioSource>().volume = 0f;
                }
                
                break;

            // Escape closes the keyboard; showKeyboard(false) also returns the state to
            // STATE_MAIN.
            case AppState.STATE_KEYBOARD:
                if (Input.GetKeyUp(KeyCode.Escape))
                {
                    showKeyboard(false);
                }
                break;

            case AppState.STATE_VIDEO:
                // Buffering shows whenever Root reports the same time on two consecutive frames:
                // 12.5 then 12.5 shows it, 12.5 then 12.53 hides it, so a paused video shows it
                // too.
                m_PreviousTime = m_CurrentTime;
                m_CurrentTime = mRootRef.getCurrentTime();
                showBuffering(m_CurrentTime == m_PreviousTime);

                // Clearing these lets a later controls or transition visit react to a fresh Escape
                // press.
                mControlsEscapePressed = false;
                mTransitionEscapePressed = false;

                // mVideoEscapePressed stays set until STATE_MAIN or STATE_CONTROLS clears it, so
                // one key release leaves the video only once.
                if (Input.GetKeyUp(KeyCode.Escape) && !mVideoEscapePressed)
                {
                    mRootRef.goToMainMenuFromVideo();
                    showBuffering(false);
                    mVideoEscapePressed = true;
                }

                // The flag keeps a held button from calling showVideoControls every frame.
                if (Input.GetMouseButton(0) && !mVideoButton0Pressed)
                {
                    mRootRef.showVideoControls();
                    mVideoButton0Pressed = true;
                }
                break;

            case AppState.STATE_CONTROLS:
                showBuffering(false);
                mVideoEscapePressed = false;
                mVideoButton0Pressed = false;
                mTransitionEscapePressed = false;

                // GetKey is true on every frame the key is held, so the flag alone limits
                // hideVideoControls to one call until STATE_MAIN or STATE_VIDEO clears it.
                if (Input.GetKey(KeyCode.Escape) && !mControlsEscapePressed)
                {
                    mRootRef.hideVideoControls();
                    mControlsEscapePressed = true;
                }
                break;

            case AppState.STATE_TRANSITION:
                // Buffering stays visible for the whole transition; Escape cancels it once, until
                // STATE_MAIN, STATE_VIDEO or STATE_CONTROLS clears the flag.
                showBuffering(true);

                if (Input.GetKey(KeyCode.Escape) && !mTransitionEscapePressed)
                {
                    mRootRef.cancelTransition();
                    mTransitionEscapePressed = true;
                }
                break;

        }
    }

    /// <summary>
    /// Shows or hides both buffering canvases, calling SetActive only when a canvas differs from
    /// the wanted state, since Update calls this every frame.
    /// </summary>
    void showBuffering(bool show)
    {
        if(m_BufferingCanvasLeft.gameObject.activeSelf != show)
        {
            m_BufferingCanvasLeft.gameObject.SetActive(show);
        }

        if(m_BufferingCanvasRight.gameObject.activeSelf != show)
        {
            m_BufferingCanvasRight.gameObject.SetActive(show);
        }
    }

    /// <summary>
    /// The scroll reset waits for LateUpdate after a category change so it runs after this frame's
    /// Update work, once the new thumbnails have been parented.
    /// </summary>
    void LateUpdate()
    {
        if(mForceThumbnailRefresh)
        {
            resetScrollPosition();
        }
    }

    public void showPreviewPlane()
    {
        mPreviewRef.showPreviewPlane();
    }

    /// <summary>
    /// Selects a category by slug. Leaving the purchased category restores the preview and
    /// thumbnails. A different slug moves the button highlight by GameObject name, rebuilds the
    /// thumbnails and previews the first one. Reselecting the current slug only hides the keyboard.
    /// </summary>
    public void setCategory(string categoryName)
    {
        string priorCategoryName = mActiveCategory;
        mActiveCategory = categoryName;
        if(priorCategoryName.Equals("category-purchased"))
        {
            mPassCodeContainer.gameObject.SetActive(false);
            mNoPurchasesContainer.gameObject.SetActive(false);
            mPreview.gameObject.SetActive(true);
            mThumbnailContainer.gameObject.SetActive(true);
        }
        if (!mActiveCategory.Equals(priorCategoryName))
        {
            foreach (Transform childCategory in mCategoryParent.transform)
            {
                if(childCategory.name.Equals(priorCategoryName))
                {
                    childCategory.gameObject.GetComponent<Animator>().runtimeAnimatorController = mCategoryButtonController;
                }
                if(childCategory.name.Equals(mActiveCategory))
                {
                    childCategory.gameObject.GetComponent<Animator>().runtimeAnimatorController = mCategoryButtonActiveController;
                }
            }

            // categoryLoad is true so the preview and highlight refresh even when the first
            // thumbnail's slug equals the video previewed before.
            GameObject firstThumb = loadThumbnails(categoryName);
            setPreviewData(firstThumb, firstThumb.GetComponent<Thumbnail>().getVideoData(), true);
            mForceThumbnailRefresh = true;
        }

        if(mKeyboard.gameObject.activeSelf)
        {
            mKeyboard.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Forces a canvas layout pass so the ScrollRect measures the rebuilt content, moves it to the
    /// left end, then calls ThumbnailScroller's change handler directly with (0,0).
    /// </summary>
    public void resetScrollPosition()
    {
        Canvas.ForceUpdateCanvases();
        mThumbnailScroll.GetComponent<ScrollRect>().horizontalNormalizedPosition = 0f;
        mThumbnailScroll.GetComponent<ThumbnailScroller>().scrollOnValueChanged(new Vector2(0f,0f));
		mForceThumbnailRefresh = false;
    }

    /// <summary>
    /// Switches to the purchased view: it hides the preview and thumbnails, shows the passcode and
    /// no-purchases panels and moves the button highlight. Calling it while already there does
    /// nothing. setCategory restores the panels when a normal category is chosen later.
    /// </summary>
    public void setPurchasedCategory()
    {
        if(!mActiveCategory.Equals("category-purchased"))
        {
            string priorCategoryName = mActiveCategory;
            mActiveCategory = "category-purchased";
            mPassCodeContainer.gameObject.SetActive(true);
            mNoPurchasesContainer.gameObject.SetActive(true);
            mPreview.gameObject.SetActive(false);
            mThumbnailContainer.SetActive(false);
            foreach (Transform childCategory in mCategoryParent.transform)
            {
                if(childCategory.name.Equals(priorCategoryName))
                {
                    childCategory.gameObject.GetComponent<Animator>().runtimeAnimatorController = mCategoryButtonController;
                }
                if(childCategory.name.Equals(mActiveCategory))
                {
                    childCategory.gameObject.GetComponent<Animator>().runtimeAnimatorController = mCategoryButtonActiveController;
                }
            }
        }
    }

    /// <summary>
    /// Rebuilds the category buttons from the Loader, skipping categories with no videos, then
    /// appends an empty delimiter entry and selects the first button's slug. Each button is named
    /// after its slug so setCategory and setPurchasedCategory can find it. If no category has
    /// videos, setCategory receives an empty slug, which matches the initial empty mActiveCategory,
    /// so nothing is loaded.
    /// </summary>
    void loadCategories()
    {
        int newCategoryCount = 0;
        string firstCategory = string.Empty;

        //preload categories
        //clear current children to allow for refresh
        foreach (Transform child in mCategoryParent.transform)
        {
            // Destroy takes effect at the end of the frame, so the old buttons are still children
            // while the new ones are added.
            Destroy(child.gameObject);
        }
        if(mLoader == null)
        {
            mLoader = GameObject.Find("Loader").gameObject;
        }
        foreach (Category c in mLoader.GetComponent<Loader>().mCategories)
        {
            if(mLoader.GetComponent<Loader>().categoryHasVideos(c.mSlug))
            {
                // Copying the slug gives each click listener its own value to pass to setCategory.
                string catSlug = c.mSlug;
                GameObject newCategory = Instantiate(mCategoryPrefab);
                Button newCategoryButton = newCategory.GetComponent<Button>();
                newCategory.name = c.mSlug;
                newCategoryButton.onClick.AddListener(delegate { this.setCategory(catSlug); });
                Text newCaption = newCategory.transform.Find("Caption").GetComponent<Text>();
                newCaption.text = c.mTitle.ToUpper();
                newCategory.transform.SetParent(mCategoryParent.transform, false);
                if(newCategoryCount == 0)
                {
                    firstCategory = catSlug;
                }
                newCategoryCount++;
            }
        }

        //delimeter
        GameObject newEmptyCategory = Instantiate(mCategoryEmptyPrefab);
        newEmptyCategory.name = "category-delimeter";
        newEmptyCategory.transform.SetParent(mCategoryParent.transform, false);

        setCategory(firstCategory);
    }

    /// <summary>
    /// Rebuilds the thumbnail strip for a category and returns the first published matching video's
    /// thumbnail, or null if there is none. The strip holds a leading empty slot, then the videos,
    /// then padding up to four when there are fewer, then a closing empty slot: 2 videos give
    /// empty, v1, v2, empty, empty, empty. More than four enables ScrollSnap and the right arrow;
    /// four or fewer hide both arrows and disable snapping.
    /// </summary>
    GameObject loadThumbnails(string categoryName)
    {
        int newThumbCount = 0;
        GameObject firstThumb = null;

        //clear current children to allow for refresh
        foreach (Transform child in mThumbnailParent.transform)
        {
            Destroy(child.gameObject);
        }

        addEmptyThumbnail();

        //preload thumbnails
        foreach (Video v in mLoader.GetComponent<Loader>().mVideos)
        {
            if(v.mPublished == true && v.isInCategory(categoryName))
            {
                // Each click listener captures its own video and thumbnail, and passes
                // categoryLoad false so that clicking the video already previewed plays it.
                Video cacheVideo = v;
                GameObject newThumb = Instantiate(mThumbnailPrefab);
                newThumb.name = v.mTitleSlug;
                newThumb.GetComponent<Thumbnail>().setVideoData(cacheVideo, mLoader.gameObject);
                newThumb.GetComponentInChildren<Button>().onClick.AddListener(() =>
                {
                    setPreviewData(newThumb, cacheVideo, false);
                });
                newThumb.transform.SetParent(mThumbnailParent.transform, false);
                if (newThumbCount == 0)
                {
                    firstThumb = newThumb;
                }
                newThumbCount++;
            }
        }

        if (newThumbCount > 4)
        {
            if (mButtonLeft.gameObject.activeSelf)
            {
                mButtonLeft.gameObject.SetActive(false);
            }
            if (!mButtonRight.gameObject.activeSelf)
            {
                mButtonRight.gameObject.SetActive(true);
            }
            mThumbnailScroll.GetComponent<ScrollSnap>().enabled = true;
        }
        else if (newThumbCount == 4)
        {
			if (mButtonLeft.gameObject.activeSelf)
            {
                mButtonLeft.gameObject.SetActive(false);
            }
            if (mButtonRight.gameObject.activeSelf)
            {
                mButtonRight.gameObject.SetActive(false);
            }
            mThumbnailScroll.GetComponent<ScrollSnap>().enabled = false;
        }
        else if(newThumbCount < 4)
        {
            if (mButtonLeft.gameObject.activeSelf)
            {
                mButtonLeft.gameObject.SetActive(false);
            }
            if (mButtonRight.gameObject.activeSelf)
            {
                mButtonRight.gameObject.SetActive(false);
            }
            for (int i = 0; i < 4 - newThumbCount; i++)
            {
                addEmptyThumbnail();
            }
            mThumbnailScroll.GetComponent<ScrollSnap>().enabled = false;
        }

        addEmptyThumbnail();
        return firstThumb;
    }

    /// <summary>
    /// Every empty slot is named emptyThumbnail, so it never matches a video slug in
    /// setPreviewData.
    /// </summary>
    void addEmptyThumbnail()
    {
        GameObject newEmptyThumbnail = Instantiate(mThumbnailEmptyPrefab);
        newEmptyThumbnail.name = "emptyThumbnail";
        newEmptyThumbnail.transform.SetParent(mThumbnailParent.transform, false);
    }

    /// <summary>
    /// A new slug, or any category load, updates mActiveVideoObj, mActiveVideo and the Preview,
    /// activates the matching thumbnail and reverts the previous one by name. Clicking the
    /// thumbnail already previewed calls playOrStream instead. With a null invoker, the child at
    /// index 1 is highlighted; that is the first slot after the leading empty one that
    /// loadThumbnails adds.
    /// </summary>
    void setPreviewData(GameObject invoker, Video v, bool categoryLoad)
    {
        string priorVideo = mActiveVideo;
        int indexCount = 0;

        if (!v.mTitleSlug.Equals(priorVideo) || categoryLoad == true)
        {
            if(mPreviewRef == null)
            {
                mPreviewRef = mPreview.GetComponent<Preview>();
            }

            mActiveVideoObj = v;
            mActiveVideo = v.mTitleSlug;
            mPreviewRef.setVideoData(v, mLoader.gameObject);

            foreach (Transform childCategory in mThumbnailParent.transform)
            {
                if(invoker == null && indexCount == 1)
                {
                    childCategory.Find("Button").gameObject.GetComponent<Animator>().runtimeAnimatorController = mThumbnailButtonActiveController;
                }
                else if (childCategory.name.Equals(mActiveVideo))
                {
                    childCategory.Find("Button").gameObject.GetComponent<Animator>().runtimeAnimatorController = mThumbnailButtonActiveController;
                }
                else if (childCategory.name.Equals(priorVideo))
                {
                    childCategory.Find("Button").gameObject.GetComponent<Animator>().runtimeAnimatorController = mThumbnailButtonController;
                }
                indexCount++;
            }
        }
        else if (v.mTitleSlug.Equals(priorVideo))
        {
            mPreviewRef.playOrStream();
        }
    }

    //Password Code
    public void showKeyboard(bool show)
    {
        // The keyboard and the no-purchases panel are shown in turn, and the state flips between
        // STATE_KEYBOARD and STATE_MAIN so Update routes Escape to closing the keyboard.
        if (show)
        {
            if (!mKeyboard.gameObject.activeSelf)
            {
                mKeyboard.gameObject.SetActive(true);
            }

            if(mNoPurchasesContainer.gameObject.activeSelf)
            {
                mNoPurchasesContainer.gameObject.SetActive(false);
            }
            mApplicationState = AppState.STATE_KEYBOARD;
        }
        else
        {
            if (mKeyboard.gameObject.activeSelf)
            {
                mKeyboard.gameObject.SetActive(false);
            }

            if(!mNoPurchasesContainer.gameObject.activeSelf)
            {
                mNoPurchasesContainer.gameObject.SetActive(true);
            }
            mApplicationState = AppState.STATE_MAIN;
        }
    }

    /// <summary>
    /// Appends to the InputField that Start finds under the passcode container's "Input" child.
    /// </summary>
    public void codeAddCharacter(string character)
    {
        string current = mCodeInputField.text;
        current += character;
        mCodeInputField.text = current;
    }

    /// <summary>
    /// Drops the last character; an empty code stays empty.
    /// </summary>
    public void codeRemoveCharacter()
    {
        string current = mCodeInputField.text;
        current = current.Length > 0 ? current.Substring(0,current.Length - 1): string.Empty;
        mCodeInputField.text = current;
    }

    /// <summary>
    /// Confirming only closes the keyboard; the entered text stays in the input field.
    /// </summary>
    public void codeConfirm()
    {
        showKeyboard(false);
    }

    /// <summary>
    /// Lets other components change mode; Update's switch uses the new state on its next run.
    /// </summary>
    public void setAppState(AppState state)
    {
		if(mOVRPlatform == null)
        {
            mOVRPlatform = this.GetComponent<OVRPlatformMenu>();
        }
        mApplicationState = state;
    }

    public void toggleLoginRegisterPanel()
    {
        // Flips the panel's active state on each call.
        mLoginRegisterPanel.gameObject.SetActive(!mLoginRegisterPanel.gameObject.activeSelf);
    }
}
