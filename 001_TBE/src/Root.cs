/*
 * Coordinates the menu, video playback and playback controls by setting Animator triggers and
 * reacting to MediaPlayerCtrl callbacks. Logic holds the app state and the active video; this
 * class reads both and updates the state through the setStateTo methods. mVideoEnded, mExiting,
 * mSeekPosition and mPausePosition are shared by the show and hide methods, and they decide
 * whether resuming seeks, reloads the video or does nothing. For ambisonic videos that have a
 * spatial sound URL, a TBSpatDecoder is played, paused and stopped alongside the video and is
 * clocked every frame from the video position.
 */
using UnityEngine;
using UnityEngine.UI;

public class Root : MonoBehaviour
{
    public OVRCameraRig mCamera;
    public GameObject mCanvas;
    public GameObject mMainMenu;
    public GameObject mVideoControls;
    public MediaPlayerCtrl mPlayerControls;
    public TBE.TBSpatDecoder m_SpatialDecoder;
    public GameObject mMono;
    public GameObject mStereoV;
    public GameObject mStereoH;
    public GameObject mLogic;
    public Slider mSlider;
    public Text mCurrentTimeText;
    public Text mTotalTimeText;
    public Text mVideoTitle;
    public bool mDebug;

    private Animator mAnimator;
    private int mSeekPosition;
    private int mPausePosition;
    private bool mVideoEnded;
    private int mVideoEndedCount;
    /// <summary>
    /// True from goToMainMenuFromVideo or goToMainMenuFromControls until setStateToMainMenu; while
    /// it is set, showVideoControls returns at once.
    /// </summary>
    private bool mExiting;
    /// <summary>
    /// Makes LateUpdate re-read the player position and duration once, after showVideoControls has
    /// paused.
    /// </summary>
    private bool mForceLateUpdate;
    private Logic mLogicRef;
    private CanvasGroup mCanvasGroupRef;
    private VideoControls mVideoControlsRef;

    /// <summary>
    /// Installs onFrameReady as the first-frame handler; videoLoad replaces that handler on every
    /// later load.
    /// </summary>
    public void setListeners()
    {
        mPlayerControls.OnVideoError = onError;
        mPlayerControls.OnVideoFirstFrameReady = onFrameReady;
    }

    private void onError(MediaPlayerCtrl.MEDIAPLAYER_ERROR errorCode, MediaPlayerCtrl.MEDIAPLAYER_ERROR errorExtra)
    {
    }

    /// <summary>
    /// Returns the player's seek bar value, not the millisecond position that the rest of this
    /// class uses.
    /// </summary>
    public float getCurrentTime()
    {
        return videoGetSeekBarValue();
    }

    private void Start()
    {
        mAnimator = GetComponent<Animator>();
        mLogicRef = mLogic.GetComponent<Logic>();
        mCanvasGroupRef = mCanvas.GetComponent<CanvasGroup>();
        mVideoControlsRef = mVideoControls.GetComponent<VideoControls>();
        // In external sync mode the decoder is driven by the clock that Update sets every frame.
        m_SpatialDecoder.freewheelTimeMs = 200f;
        m_SpatialDecoder.syncMode = TBE.TBSyncMode.TB_SYNC_EXTERNAL;
        setListeners();
    }

    private void Update()
    {
        // Both labels are formatted from the slider, so while the controls are open they show the
        // scrubbed position.
        mCurrentTimeText.text = getFormattedTime((int)mSlider.value);
        mTotalTimeText.text = getFormattedTime((int)mSlider.maxValue);
        updateVideoEnded();
        if (mLogicRef.mActiveVideoObj != null && mLogicRef.mActiveVideoObj.mIsAmbisonic && !string.IsNullOrEmpty(mLogicRef.mActiveVideoObj.mSpatialSoundFileUrl))
        {
            // The clock is the video position plus the per-video offset, so position 12000 with
            // offset -150 gives 11850 ms.
            m_SpatialDecoder.setExternalClockInMs(mPlayerControls.GetSeekPosition() + mLogicRef.mActiveVideoObj.mSpatialSoundOffsetMS);
        }
    }

    private void updateVideoEnded()
    {
        if (videoInitialized())
        {
            int seekPosition = videoGetSeekPosition();
            int duration = videoGetDuration();
            // The end is detected within 500 ms of the duration: with duration 60000, position
            // 59600 passes because 59600 >= 59500. The check is skipped in the main state and once
            // mVideoEnded is set, so the controls open only once.
            if (seekPosition > 0 && duration > 0 && seekPosition >= duration - 500 && mLogicRef.mApplicationState != Logic.AppState.STATE_MAIN && !mVideoEnded)
            {
                mVideoEnded = true;
                showVideoControls();
            }
        }
    }

    public void playVideo()
    {
        // Clearing every trigger first stops a stale one from firing after mainHide; the same step
        // comes before each SetTrigger in this class.
        clearPreviousTriggers();
        mAnimator.SetTrigger("mainHide");
    }

    public void hideMainMenu()
    {
        mMainMenu.gameObject.SetActive(false);
        mVideoControls.gameObject.SetActive(true);
        disableInteraction();
        // Type 1 switches from the mono object to mStereoV and type 2 to mStereoH; any other value
        // leaves mono active.
        switch (mLogicRef.mCurrentVideoType)
        {
            case 1:
                mMono.gameObject.SetActive(false);
                mStereoV.gameObject.SetActive(true);
                break;
            case 2:
                mMono.gameObject.SetActive(false);
                mStereoH.gameObject.SetActive(true);
                break;
        }
        mPlayerControls.SetVolume(1f);
        if (mLogicRef.mActiveVideoObj != null && mLogicRef.mActiveVideoObj.mIsAmbisonic && !string.IsNullOrEmpty(mLogicRef.mActiveVideoObj.mSpatialSoundFileUrl))
        {
            string spatialPath = mLogicRef.mCurrentVideo.Replace(".mp4", ".tbe");
            spatialPath = spatialPath.Replace("file://", string.Empty);
            m_SpatialDecoder.loadAssetFromPath(spatialPath);
            m_SpatialDecoder.play();
            // Video audio is muted so only the decoder is heard; the SetVolume(1f) above restores
            // it for the other videos.
            mPlayerControls.SetVolume(0f);
        }
        // The video is loaded as non-default, so its first frame calls onVideoReady.
        videoLoad(mLogicRef.mCurrentVideo, false);
        videoPlay();
    }

    public void showMainMenu()
    {
        switch (mLogicRef.mCurrentVideoType)
        {
            case 1:
                mStereoV.gameObject.SetActive(false);
                mMono.gameObject.SetActive(true);
                break;
            case 2:
                mStereoH.gameObject.SetActive(false);
                mMono.gameObject.SetActive(true);
                break;
        }
        // The video is loaded as default, so its first frame calls resetMainMenuVideo and fires
        // mainShow.
        videoLoad(mLogicRef.mBackgroundVideo, true);
        videoPlay();
        mSeekPosition = 0;
        mPausePosition = 0;
        mSlider.value = 0f;
    }

    public void hideControls()
    {
        mMainMenu.gameObject.SetActive(true);
        mVideoControls.gameObject.SetActive(false);
        disableInteraction();
    }

    public void enableInteraction()
    {
        // interactable and blocksRaycasts change together, so the canvas either takes pointer
        // input fully or not at all.
        mCanvasGroupRef.interactable = true;
        mCanvasGroupRef.blocksRaycasts = true;
    }

    public void disableInteraction()
    {
        mCanvasGroupRef.interactable = false;
        mCanvasGroupRef.blocksRaycasts = false;
    }

    public void goToMainMenuFromVideo()
    {
        clearPreviousTriggers();
        mAnimator.SetTrigger("videoHide");
        // This blocks showVideoControls, including the call from the end-of-video check, until
        // setStateToMainMenu clears it.
        mExiting = true;
        mSeekPosition = 0;
        mPausePosition = 0;
        mSlider.value = 0f;
        if (mLogicRef.mActiveVideoObj != null && mLogicRef.mActiveVideoObj.mIsAmbisonic && !string.IsNullOrEmpty(mLogicRef.mActiveVideoObj.mSpatialSoundFileUrl))
        {
            m_SpatialDecoder.stop();
        }
    }

    /// <summary>
    /// Does the same as goToMainMenuFromVideo but fires the controlsHideVideo trigger.
    /// </summary>
    public void goToMainMenuFromControls()
    {
        clearPreviousTriggers();
        mAnimator.SetTrigger("controlsHideVideo");
        mExiting = true;
        mSeekPosition = 0;
        mPausePosition = 0;
        mSlider.value = 0f;
        if (mLogicRef.mActiveVideoObj != null && mLogicRef.mActiveVideoObj.mIsAmbisonic && !string.IsNullOrEmpty(mLogicRef.mActiveVideoObj.mSpatialSoundFileUrl))
        {
            m_SpatialDecoder.stop();
        }
    }

    public void showVideoControls()
    {
        if (mExiting)
        {
            return;
        }
        // When paused mid-video, the slider shows the current position and mPausePosition keeps it
        // for the later comparison in hideVideoControls. After the end, everything resets to 0
        // because resuming will reload the video.
        if (!mVideoEnded)
        {
            mSeekPosition = videoGetSeekPosition();
            mPausePosition = mSeekPosition;
            mSlider.value = mSeekPosition;
            mSlider.maxValue = videoGetDuration();
            // LateUpdate reads the position and duration again later this frame, after the pause
            // below.
            mForceLateUpdate = true;
        }
        else
        {
            mSeekPosition = 0;
            mPausePosition = 0;
            mSlider.value = 0f;
            mSlider.maxValue = videoGetDuration();
        }
        videoPause();
        if (mLogicRef.mActiveVideoObj != null && mLogicRef.mActiveVideoObj.mIsAmbisonic && !string.IsNullOrEmpty(mLogicRef.mActiveVideoObj.mSpatialSoundFileUrl))
        {
            m_SpatialDecoder.pause();
        }
        clearPreviousTriggers();
        mAnimator.SetTrigger("controlsShow");
        mVideoControlsRef.LookAtCamera();
    }

    public void hideVideoControls()
    {
        // A finished video is reloaded, and onVideoReady then clears the end flag and the end
        // counter again.
        if (mVideoEnded)
        {
            videoLoad(mLogicRef.mCurrentVideo, false);
            mVideoEnded = false;
        }
        else
        {
            mSeekPosition = (int)mSlider.value;
            // Seeks only if the slider moved: paused at 30000 and dragged to 45000, it seeks to
            // 45000; left at 30000, it just resumes.
            if (mSeekPosition != mPausePosition)
            {
                videoSeekTo(mSeekPosition);
            }
        }
        videoPlay();
        if (mLogicRef.mActiveVideoObj != null && mLogicRef.mActiveVideoObj.mIsAmbisonic && !string.IsNullOrEmpty(mLogicRef.mActiveVideoObj.mSpatialSoundFileUrl))
        {
            m_SpatialDecoder.play();
        }
        clearPreviousTriggers();
        mAnimator.SetTrigger("controlsHide");
    }

    public void hideVideoControlsRewind()
    {
        mSeekPosition = 0;
        mPausePosition = 0;
        // Before the end a seek to 0 is enough; after the end the video is reloaded, as in
        // hideVideoControls.
        if (!mVideoEnded)
        {
            videoSeekTo(0);
            videoPlay();
        }
        else
        {
            videoLoad(mLogicRef.mCurrentVideo, false);
            videoPlay();
        }
        if (mLogicRef.mActiveVideoObj != null && mLogicRef.mActiveVideoObj.mIsAmbisonic && !string.IsNullOrEmpty(mLogicRef.mActiveVideoObj.mSpatialSoundFileUrl))
        {
            // The decoder is stopped and played again so it runs alongside the rewound video.
            m_SpatialDecoder.stop();
            m_SpatialDecoder.play();
        }
        clearPreviousTriggers();
        mAnimator.SetTrigger("controlsHide");
    }

    public void setStateToMainMenu()
    {
        mLogicRef.setAppState(Logic.AppState.STATE_MAIN);
        mLogicRef.showPreviewPlane();
        enableInteraction();
        // Clearing mExiting ends the period in which showVideoControls is ignored.
        mExiting = false;
    }

    public void setStateToVideo()
    {
        mLogicRef.setAppState(Logic.AppState.STATE_VIDEO);
    }

    public void setStateToControls()
    {
        mLogicRef.setAppState(Logic.AppState.STATE_CONTROLS);
        enableInteraction();
    }

    public void setStateToTransition()
    {
        mLogicRef.setAppState(Logic.AppState.STATE_TRANSITION);
        disableInteraction();
    }

    public void clearPreviousTriggers()
    {
        // Resets all twelve triggers named here, so only the next SetTrigger is pending.
        mAnimator.ResetTrigger("mainHide");
        mAnimator.ResetTrigger("mainShow");
        mAnimator.ResetTrigger("mainShowFromEntry");
        mAnimator.ResetTrigger("controlsHideVideo");
        mAnimator.ResetTrigger("controlsHide");
        mAnimator.ResetTrigger("controlsShow");
        mAnimator.ResetTrigger("videoHide");
        mAnimator.ResetTrigger("videoShow");
        mAnimator.ResetTrigger("videoStop");
        mAnimator.ResetTrigger("cancelTransition");
        mAnimator.ResetTrigger("showWarning");
        mAnimator.ResetTrigger("hideWarning");
    }

    public void cancelTransition()
    {
        clearPreviousTriggers();
        mAnimator.SetTrigger("cancelTransition");
    }

    private bool hasHours()
    {
        // The threshold uses the total duration, so the time format is chosen once per video, not
        // per value.
        return videoGetDuration() >= 3600000;
    }

    private bool hasMinutes()
    {
        return videoGetDuration() >= 60000;
    }

    /// <summary>
    /// Splits milliseconds into whole hours, minutes and seconds and drops the rest. For example,
    /// 3725400 gives 1 h with 125400 left, then 2 min with 5400 left, then 5 s, shown as "01:02:05"
    /// for videos an hour or longer. Shorter videos show only minutes and seconds, so 75000 gives
    /// "01:15".
    /// </summary>
    private string getFormattedTime(int ms)
    {
        int remaining = ms;
        int hours = 0;
        int minutes = 0;
        int seconds = 0;
        if (remaining >= 3600000)
        {
            hours = remaining / 3600000;
            remaining -= hours * 3600000;
        }
        if (remaining >= 60000)
        {
            minutes = remaining / 60000;
            remaining -= minutes * 60000;
        }
        if (remaining >= 1000)
        {
            seconds = remaining / 1000;
        }
        string hoursText = string.Format("{0:00}", hours);
        string minutesText = string.Format("{0:00}", minutes);
        string secondsText = string.Format("{0:00}", seconds);
        if (hasHours())
        {
            return hoursText + ":" + minutesText + ":" + secondsText;
        }
        return minutesText + ":" + secondsText;
    }

    public void videoEnded()
    {
        // Ignored for looping clips. mVideoEndedCount is set here and cleared when a video is
        // ready, so this path shows controls once a video.
        if (!mVideoEnded && !videoLoop() && mVideoEndedCount == 0)
        {
            mVideoEndedCount = 1;
            showVideoControls();
        }
    }

    public void hideWarning()
    {
        // Because the flag is saved, onFrameReady skips the warning on later runs.
        PlayerPrefs.SetInt("WARNING_SHOWN", 1);
        PlayerPrefs.Save();
        clearPreviousTriggers();
        mAnimator.SetTrigger("hideWarning");
    }

    /// <summary>
    /// First-frame handler for content videos: it plays the videoShow transition and clears the end
    /// state so end detection works again.
    /// </summary>
    public void onVideoReady()
    {
        clearPreviousTriggers();
        mAnimator.SetTrigger("videoShow");
        mSeekPosition = 0;
        mVideoEnded = false;
        mVideoEndedCount = 0;
    }

    private void resetMainMenuVideo()
    {
        clearPreviousTriggers();
        mAnimator.SetTrigger("mainShow");
    }

    /// <summary>
    /// Startup first-frame handler: it chooses the entry with or without the warning by whether the
    /// WARNING_SHOWN key exists, whatever its value.
    /// </summary>
    public void onFrameReady()
    {
        clearPreviousTriggers();
        if (PlayerPrefs.HasKey("WARNING_SHOWN"))
        {
            mAnimator.SetTrigger("mainShowFromEntry");
        }
        else
        {
            mAnimator.SetTrigger("showWarning");
        }
        OVRGazePointer.instance.RequestShow();
    }

    private void LateUpdate()
    {
        // Runs after Update in the frame in which showVideoControls set the flag, then clears it
        // so it runs only once.
        if (mForceLateUpdate)
        {
            mSeekPosition = videoGetSeekPosition();
            mPausePosition = mSeekPosition;
            mSlider.value = mSeekPosition;
            mSlider.maxValue = videoGetDuration();
            mForceLateUpdate = false;
        }
    }

    private void videoLoad(string video, bool isDefault = false)
    {
        // The handler is replaced before Load, so this load's first frame goes to
        // resetMainMenuVideo for the background video or to onVideoReady for a content video.
        if (isDefault)
        {
            mPlayerControls.OnVideoFirstFrameReady = resetMainMenuVideo;
        }
        else
        {
            mPlayerControls.OnVideoFirstFrameReady = onVideoReady;
        }
        mPlayerControls.Load(video);
    }

    private void videoPlay()
    {
        mPlayerControls.Play();
    }

    private void videoPause()
    {
        mPlayerControls.Pause();
    }

    private void videoSeekTo(int seekPosition)
    {
        mPlayerControls.SeekTo(seekPosition);
    }

    private float videoGetSeekBarValue()
    {
        return mPlayerControls.GetSeekBarValue();
    }

    private bool videoLoop()
    {
        return mPlayerControls.m_bLoop;
    }

    private bool videoInitialized()
    {
        return mPlayerControls.m_bInit;
    }

    private int videoGetSeekPosition()
    {
        return mPlayerControls.GetSeekPosition();
    }

    private int videoGetDuration()
    {
        return mPlayerControls.GetDuration();
    }
}
