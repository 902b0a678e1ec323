/*
 * Drives one video's detail panel. setVideoData fills the title, description, length, size and
 * price from a Video. refreshStatus, called from every LateUpdate, keeps the download, cancel,
 * play, delete and buy controls in step with two sources: DownloadManager entries keyed by the
 * title slug (plus the slug with "_TBE" for the spatial sound file) and the files under
 * persistentDataPath/videos. Update runs a hover preview: a progress ring fills for about one
 * second, then the preview clip loads, and onVideoReady hides the main image. Button actions are
 * throttled to one per second, and setVideoData, setLogic and setRoot must run before Update and
 * any play action.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using System.IO;

public class Preview : MonoBehaviour
{
	/// <summary>
	/// Content y position at which the top darken becomes fully opaque; onScrollerValueChange
	/// scales alpha linearly up to this value.
	/// </summary>
	[Tooltip("Maximum scroller y position change before showing the full Darken area")]
	public float mMaxScrollDelta = 40f;
	[Header("Info")]
	public GameObject mMainImage;
	public GameObject mPremiumText;
	[Header("Scroller")]
	public ScrollRect mScroller;
	public GameObject mScrollerContent;
	public Scrollbar mScrollerScrollbar;
	public Image mScrollerDarken;
	public Image mScrollerDarkenBottom;
	public Text mTitle;
	public Text mLengthAndSize;
	public Text mDescription;
	[Header ("Downloads")]
	public GameObject mDownloadManager;
	public Button mDownloadButton;
	public Button mDownloadCancelButton;
	public Button mDownloadPlayButton;
	public Image mDownloadButtonProgress;
	public Text mDownloadButtonText;
	public Button mStreamButton;
	public Button mDeleteButton;
	public Button mBuyButton;
	public Text mBuyButtonText;
	public GameObject mInternetRequiredText;
	[Header ("Preview")]
	public GameObject mPreviewPlane;
	public Image mPreviewProgress;
	public Image mPreviewSpinner;
	public Text mPreviewText;
	public Sprite mDefaultPreviewImage;

	private TextureManager mTextureManager;
	private Loader mLoaderRef;
	private OculusStore mStore;
	private DownloadManager mDownloadManagerRef;
	private Animator mMainImageAnimator;
	private MediaPlayerCtrl mPreviewControls;
	/// <summary>
	/// Local folder for downloaded files, built and created in Start; every path helper combines it
	/// with the video's filename.
	/// </summary>
	private string mVideoFolder = string.Empty;
	/// <summary>
	/// Set by setVideoData and consumed once in LateUpdate to jump the scroller back to the top for
	/// the newly shown video.
	/// </summary>
	private Boolean mForceScrollReset = false;
	private Video mVideo;
	private Download mDownload;
	private Download mDownloadSound;
	private Logic mLogic;
	private Root mRoot;
	/// <summary>
	/// False until Update finds the thumbnail sprite for the current video; setVideoData resets it
	/// so the default image shows meanwhile.
	/// </summary>
	public bool mSpriteSet;
	// Download state flags
	public enum VideoState
    {
		STATE_DOWNLOADING,
		STATE_DOWNLOADED,
		STATE_STREAM
    }

	/// <summary>
	/// Written only by refreshStatus; the button handlers compare against it before acting.
	/// </summary>
	private VideoState mVideoState;
	/// <summary>
	/// True when the current video has a preview clip and the device is online; gates every pointer
	/// handler and the preview logic in Update.
	/// </summary>
	private bool mHasPreview = false;
	/// <summary>
	/// True from the moment the preview clip is loaded until the pointer leaves; blocks
	/// onPointerEnter from restarting the countdown.
	/// </summary>
	private bool mPreviewInProgress = false;
	/// <summary>
	/// Enter countdown, grows by 2 per second up to 2, so the preview starts after one second of
	/// hovering.
	/// </summary>
	private float mPreviewEnterTime = 0;
	/// <summary>
	/// Exit countdown, grows by 2 per second up to 1; onVideoReady reads a nonzero value as "the
	/// pointer has already left".
	/// </summary>
	private float mPreviewExitTime = 0;
	private bool mPreviewEnterCountdown = false;
	private bool mPreviewExitCountdown = false;
	private bool mPreviewEntered = false;
	private bool mPreviewExited = false;
	/// <summary>
	/// Set while the preview is playing over the hidden main image; stops Update from running the
	/// enter countdown again.
	/// </summary>
	private bool mResetNeeded = false;
	private bool mMainImageHidden = false;
	/// <summary>
	/// One-second lock shared by all throttled button actions; Update clears it once mActionTimer
	/// reaches 1.
	/// </summary>
	private bool mCanStartAnotherAction = false;
	private float mActionTimer = 0;
	/// <summary>
	/// Set by buyVideo so Update polls the store until the purchase succeeds or fails.
	/// </summary>
	private bool mPurchaseInitiated = false;

	void Start ()
	{
		mDownloadManagerRef = mDownloadManager.GetComponent<DownloadManager> ();
		mMainImageAnimator = mMainImage.GetComponent<Animator> ();
		mPreviewControls = mPreviewPlane.GetComponent<MediaPlayerCtrl> ();

		// Downloads are written here and videoExists looks here, so both must agree on this
		// folder.
		mVideoFolder = System.IO.Path.Combine (Application.persistentDataPath, "videos");
		if (!System.IO.Directory.Exists (mVideoFolder)) {
			System.IO.Directory.CreateDirectory (mVideoFolder);
		}

		// Starting value only; the first refreshStatus replaces it from the download entries and
		// files on disk.
		mVideoState = VideoState.STATE_STREAM;
	}

	public void onScrollerValueChange(){
		// If the delta is lower than the max allowed, then
		// show the full darken element
		float desiredPosition = mScrollerContent.transform.localPosition.y > mMaxScrollDelta ?  mMaxScrollDelta : mScrollerContent.transform.localPosition.y;
		// Example with mMaxScrollDelta 40: y 20 gives 0.5, so top and bottom darken alphas are
		// both 0.5; y 100 is clamped to 40, giving top 1 and bottom 0.
		float normalized = 1.0f / mMaxScrollDelta * desiredPosition;
		Color color = new Color (1, 1, 1, normalized);

		Color colorBottom = new Color (1, 1, 1, 1.0f - normalized);

		mScrollerDarken.color = color;
		// The bottom darken is only shown while the scrollbar is visible, meaning the content is
		// taller than the view.
		if (mScrollerScrollbar.gameObject.activeSelf) {
			mScrollerDarkenBottom.color = colorBottom;
		} else {
			mScrollerDarkenBottom.color = new Color (1, 1, 1, 0);
		}
		// Handle size is forced to a fixed 0.12; Update reapplies it every frame the scrollbar is
		// visible.
		mScrollerScrollbar.size = 0.12f;
	}

	public void showPremiumText(bool show) {
		// Only toggles when the state differs, so repeated calls with the same value do nothing.
		if (mPremiumText.gameObject.activeSelf != show) {
			mPremiumText.gameObject.SetActive (show);
		}
	}

	public void setLengthAndSize(string length, string size) {
		// Length and size share one Text, separated by four spaces.
		mLengthAndSize.text = length + "    " + size;
	}
	public void setVideoData(Video video, GameObject loader) {
		// A new video unlocks actions at once, even if the previous video's one-second lock was
		// still running.
		mCanStartAnotherAction = true;
		mActionTimer = 0;

		mVideo = video;
		mTitle.text = video.mTitle;
		mDescription.text = video.mDescription;
		setLengthAndSize (video.mDuration, video.mSize);
		showPremiumText (video.mPremium);

		if (mTextureManager == null) {
			mTextureManager = loader.GetComponent<TextureManager> ();
		}
		// The default image stays until Update finds the thumbnail in the TextureManager.
		mMainImage.GetComponent<Image> ().sprite = mDefaultPreviewImage;
		mSpriteSet = false;

		if (mLoaderRef == null) {
			mLoaderRef = loader.GetComponent<Loader> ();
		}
		if (mStore == null) {
			mStore = loader.GetComponent<OculusStore> ();
		}

		// The placeholder remains when the video is free or the device is offline, because the
		// price is only fetched for premium videos online.
		mBuyButtonText.text = "...";
		mPurchaseInitiated = false;
		if (mVideo.mPremium && mLoaderRef.internetConnection()) {
			mBuyButtonText.text = mStore.getProductPrice (mVideo.mSKU);
			if (!mVideo.mPurchased) {
				// The store is asked only while the video is not yet marked purchased, so a true
				// flag is never turned back to false here.
				mVideo.mPurchased = mStore.isProductPurchased (mVideo.mSKU);
			}
		}

		// Buttons are refreshed right away for the new video instead of waiting for the next
		// LateUpdate.
		refreshStatus ();

		mForceScrollReset = true;

		if (mLoaderRef.internetConnection()) {
			// Values 0 and 2 count as having a preview; any other value hides the preview hint and
			// disables hovering.
			int previewState = mVideo.hasPreview ();
			mHasPreview = previewState == 0 || previewState == 2;
			if (mHasPreview && !mPreviewText.gameObject.activeSelf) {
				mPreviewText.gameObject.SetActive (true);
			}
			if (!mHasPreview && mPreviewText.gameObject.activeSelf) {
				mPreviewText.gameObject.SetActive (false);
			}
		} else {
			if (mPreviewText.gameObject.activeSelf) {
				mPreviewText.gameObject.SetActive (false);
			}
		}

		// Clears all hover state so a countdown or preview from the previous video does not carry
		// over.
		mPreviewEntered = false;
		mPreviewExited = false;
		mPreviewEnterTime = 0;
		mPreviewExitTime = 0;
		mResetNeeded = false;
		mPreviewInProgress = false;
		if (mPreviewSpinner.gameObject.activeSelf) {
			mPreviewSpinner.gameObject.SetActive (false);
		}
		// Stops any preview still playing for the previous video before the main image is shown
		// again.
		mPreviewControls.Stop ();
		resetPreviewAnimations ();
		showMainImageImmediately ();
	}

	/// <summary>
	/// Clears every pending trigger so that only the trigger set next is acted on by the Animator.
	/// </summary>
	private void resetPreviewAnimations() {
		mMainImageAnimator.ResetTrigger ("hide");
		mMainImageAnimator.ResetTrigger ("show");
		mMainImageAnimator.ResetTrigger ("showImmediately");
	}

	/// <summary>
	/// Starts the enter countdown in Update; ignored while a preview is loading or playing, or
	/// while a countdown is already running.
	/// </summary>
	public void onPointerEnter() {
		if (mHasPreview && !mPreviewEntered && !mPreviewInProgress) {
			mPreviewEntered = true;
			mPreviewExited = false;
			mPreviewEnterTime = 0;
			mPreviewExitTime = 0;
			if (!mPreviewProgress.gameObject.activeSelf) {
				mPreviewProgress.gameObject.SetActive (true);
			}
		}
	}

	/// <summary>
	/// Unlike onPointerExit, this is ignored while the spinner shows (clip loading) or the main
	/// image is hidden (preview playing), so leaving the image area alone does not stop a preview
	/// that has already begun.
	/// </summary>
	public void onPointerExitImage() {
		if (!mPreviewSpinner.gameObject.activeSelf && !mMainImageHidden && mHasPreview && !mPreviewExited) {
			mPreviewEntered = false;
			mPreviewExited = true;
			mPreviewEnterTime = 0;
			mPreviewExitTime = 0;
			mPreviewInProgress = false;
		}
	}

	/// <summary>
	/// Starts the exit countdown in Update and allows a later onPointerEnter to start over.
	/// </summary>
	public void onPointerExit() {
		if (mHasPreview && !mPreviewExited) {
			mPreviewEntered = false;
			mPreviewExited = true;
			mPreviewEnterTime = 0;
			mPreviewExitTime = 0;

			mPreviewInProgress = false;
		}
	}

	/// <summary>
	/// First-frame callback registered in Update. A zero exit time means the pointer is still over
	/// the panel, so the image is hidden to reveal the preview; otherwise the pointer left during
	/// loading, and the preview is stopped and the image restored.
	/// </summary>
	private void onVideoReady() {
		if (mPreviewExitTime == 0) {
			if (mPreviewSpinner.gameObject.activeSelf) {
				mPreviewSpinner.gameObject.SetActive (false);
			}
			// Blocks the enter countdown in Update while this preview is on screen.
			mResetNeeded = true;
			hideMainImage ();
		}
		else {
			mPreviewExitTime = 1;
			mPreviewEntered = false;
			mPreviewEnterTime = 0;
			mPreviewExited = false;
			mPreviewControls.Stop ();
			showMainImage ();
			mResetNeeded = false;
		}
	}

	/// <summary>
	/// An ambisonic video counts as present only when both the .mp4 and its sibling .tbe file
	/// exist, for example clip.mp4 and clip.tbe.
	/// </summary>
	private bool videoExists(){
		if (mVideo.mIsAmbisonic) {
			return System.IO.File.Exists (System.IO.Path.Combine (mVideoFolder, mVideo.mFilename)) &&
					System.IO.File.Exists (System.IO.Path.Combine (mVideoFolder, mVideo.mFilename.Replace (".mp4", ".tbe")));
		} else {
			return System.IO.File.Exists (System.IO.Path.Combine (mVideoFolder, mVideo.mFilename));
		}
	}
	
	private string getVideoPath(bool addFilePrefix = false){
		return (addFilePrefix ? "file://" : "") + System.IO.Path.Combine (mVideoFolder, mVideo.mFilename);
	}
	private string getSoundPath(bool addFilePrefix = false){
		// The sound path swaps every ".mp4" in the filename for ".tbe".
		return (addFilePrefix ? "file://" : "") + Path.Combine (mVideoFolder, mVideo.mFilename.Replace(".mp4", ".tbe"));
	}

	/// <summary>
	/// Chooses the action by whichever button refreshStatus has made visible; does nothing if
	/// neither is shown.
	/// </summary>
	public void playOrStream(){
		if (mDownloadPlayButton.gameObject.activeSelf){
			downloadPlay ();
		}
		else if (mStreamButton.gameObject.activeSelf){
			streamStream ();
		}
	}

	// No IO access - STATE_STREAM
	public void downloadStart(){
		// Only acts when nothing is downloaded or downloading and the lock is open; ambisonic
		// videos add a second entry for the sound file.
		if (mVideoState == VideoState.STATE_STREAM && mCanStartAnotherAction) {
			mDownloadManagerRef.add (mVideo.mTitleSlug, getVideoUrl (), getVideoPath (), 0, true);
			mDownload = mDownloadManagerRef.get (mVideo.mTitleSlug);

			if (mVideo.mIsAmbisonic) {
				mDownloadManagerRef.add (mVideo.mTitleSlug + "_TBE", getSoundUrl (), getSoundPath (), 0, true);
				mDownloadSound = mDownloadManagerRef.get (mVideo.mTitleSlug + "_TBE");
			}

			// Locks all throttled actions for one second; Update counts the time and unlocks them.
			mCanStartAnotherAction = false;
			mActionTimer = 0;
		}
    }

    // No IO access - STATE_DOWNLOADING
    public void downloadCancel(){
		if (mVideoState == VideoState.STATE_DOWNLOADING && mCanStartAnotherAction) {
			// This is looked up again rather than using the cached field, because refreshStatus
			// rewrites it every frame. The video part may be done while the sound part runs.
			mDownload = mDownloadManagerRef.get (mVideo.mTitleSlug);
			if (mDownload != null) {
				mDownload.cancel ();
			}

			if (mVideo.mIsAmbisonic) {
				mDownloadSound = mDownloadManagerRef.get (mVideo.mTitleSlug + "_TBE");
				if (mDownloadSound != null) {
					mDownloadSound.cancel ();
				}
			}

			mCanStartAnotherAction = false;
			mActionTimer = 0;
		}
    }


	// IO access - STATE_DOWNLOADED
    public void downloadPlay(){
		// Plays the local file, stops the hover preview and hides its plane before handing over to
		// Root.
		if (mVideoState == VideoState.STATE_DOWNLOADED && mCanStartAnotherAction) {
			// Show the video name above the Video Player
			mRoot.mVideoTitle.text = mVideo.mTitle;

			mLogic.mCurrentVideo = getVideoPath (true);
			mLogic.mCurrentVideoType = getVideoType ();
			mPreviewControls.Stop ();
			mPreviewPlane.gameObject.SetActive (false);
			mRoot.playVideo ();

			mCanStartAnotherAction = false;
			mActionTimer = 0;
		}
    }

	/// <summary>
	/// Case-sensitive match on the video's type text; any unrecognised value falls back to 0, the
	/// same as "Mono".
	/// </summary>
	private int getVideoType() {
		if (mVideo.mVideoType.Equals("Mono")) {
			return 0;
		} else if (mVideo.mVideoType.Equals("Stereo")) {
			return 1;
		} else if (mVideo.mVideoType.Equals("Horizontal stereo")) {
			return 2;
		} else {
			return 0;
		}
	}

    // No IO access - STATE_STREAM or STATE_DOWNLOADING
	public void downloadOrPlay() {
		// Start downloading if we aren't downloading yet
		if (mVideoState == VideoState.STATE_STREAM) {
			// Unlike downloadStart, this path neither checks nor sets the one-second lock and
			// registers only the video file.
			mDownloadManagerRef.add (mVideo.mTitleSlug, getVideoUrl (), getVideoPath (), 0, true);
			mDownload = mDownloadManagerRef.get (mVideo.mTitleSlug);
		}
		// If downloaded, play the file
		else if (mVideoState == VideoState.STATE_DOWNLOADED) {
			// Show the video name above the Video Player
			mRoot.mVideoTitle.text = mVideo.mTitle;

			mLogic.mCurrentVideo = getVideoPath (true);
			mLogic.mCurrentVideoType = getVideoType ();
			mPreviewControls.Stop ();
			mPreviewPlane.gameObject.SetActive (false);
			mRoot.playVideo ();
		}
		// Cancel download
		else if (mVideoState == VideoState.STATE_DOWNLOADING) {
			// Both keys are looked up no matter whether the video is ambisonic; an entry that is
			// absent is skipped by the null checks.
			mDownload = mDownloadManagerRef.get (mVideo.mTitleSlug);
			if (mDownload != null) {
				mDownload.cancel ();
			}
			mDownloadSound = mDownloadManagerRef.get (mVideo.mTitleSlug + "_TBE");
			if (mDownloadSound != null) {
				mDownloadSound.cancel ();
			}
		}
	}

	// Stream video
	public void streamStream(){
		// Streaming while downloading skips the lock check; streaming from STATE_STREAM needs the
		// lock to be open.
		if (mVideoState == VideoState.STATE_DOWNLOADING || 
			(mVideoState == VideoState.STATE_STREAM && mCanStartAnotherAction)) {
			
			// Show the video name above the Video Player
			mRoot.mVideoTitle.text = mVideo.mTitle;
			
			// Streams from the remote direct URL rather than a local file.
			mLogic.mCurrentVideo = getStreamableVideoUrl();
			mLogic.mCurrentVideoType = getVideoType();
			mPreviewControls.Stop ();
			mPreviewPlane.gameObject.SetActive (false);
			mRoot.playVideo ();

			mCanStartAnotherAction = false;
			mActionTimer = 0;
		}
	}

	public void buyVideo() {
		// Check if premium video is not purchased
		// Then start purchasing
		if (mVideo.mPremium && !mStore.isProductPurchased(mVideo.mSKU)) {
			// Update polls the store's purchase state while this flag is set.
			mPurchaseInitiated = true;
			mStore.buyProduct (mVideo.mSKU);
		}
	}

	// IO access - STATE_DOWNLOADED
	public void streamDelete(){
		// After deletion, the next refreshStatus finds no file and switches the state back to
		// STATE_STREAM.
		if (mVideoState == VideoState.STATE_DOWNLOADED && mCanStartAnotherAction) {
			File.Delete (getVideoPath ());
			if (mVideo.mIsAmbisonic) {
				File.Delete (getSoundPath ());
			}
			mCanStartAnotherAction = false;
			mActionTimer = 0;
		}
	}

	// No IO access - STATE_STREAM or STATE_DOWNLOADING
	public void streamOrDelete(){
		// Play
		if (mVideoState == VideoState.STATE_STREAM || mVideoState == VideoState.STATE_DOWNLOADING) {
			// Show the video name above the Video Player
			mRoot.mVideoTitle.text = mVideo.mTitle;

			mLogic.mCurrentVideo = getStreamableVideoUrl();
			mLogic.mCurrentVideoType = getVideoType();
			mPreviewControls.Stop ();
			mPreviewPlane.gameObject.SetActive (false);
			mRoot.playVideo ();
		}
		// Delete
		else if (mVideoState == VideoState.STATE_DOWNLOADED) {
			// Only the video file is removed here; videoExists then fails, so refreshStatus
			// switches to STATE_STREAM.
			File.Delete (getVideoPath ());
		}
	}

	public void showPreviewPlane() {
		mPreviewPlane.gameObject.SetActive (true);
	}

	// Update is called once per frame
	void Update ()
	{
		// Polls the texture manager each frame until the thumbnail is available, then stops.
		if (!mSpriteSet) {
			if (mTextureManager.getSprite (mVideo.mTitleSlug) != null) {
				mMainImage.GetComponent<Image> ().sprite = mTextureManager.getSprite (mVideo.mTitleSlug);
				mSpriteSet = true;
			}
		}

		// While the store reports any other state the flag stays set and polling continues.
		if (mPurchaseInitiated) {
			if (mStore.getPurchaseState () == OculusStore.PurchaseState.PURCHASE_STATE_SUCCESS) {
				mPurchaseInitiated = false;
				mVideo.mPurchased = true;
			} else if (mStore.getPurchaseState () == OculusStore.PurchaseState.PURCHASE_STATE_ERROR) {
				mPurchaseInitiated = false;
				mVideo.mPurchased = false;
			}
		}

		// Example: after an action at 60 frames per second, about 60 frames pass before the timer
		// reaches 1 and unlocks actions.
		if (!mCanStartAnotherAction) {
			mActionTimer += Time.deltaTime;
			if (mActionTimer >= 1.0f) {
				mActionTimer = 0;
				mCanStartAnotherAction = true;
			}
		}

		// Keeps the handle at the fixed 0.12 whenever the scrollbar is visible.
		if (mScrollerScrollbar.size != 0.12f && mScrollerScrollbar.gameObject.activeSelf) {
			mScrollerScrollbar.size = 0.12f;
		}

		// Preview countdowns only run online; offline, hover flags are left untouched.
		if (mHasPreview && mLoaderRef.internetConnection()) {
			if (mPreviewEntered && !mResetNeeded) {
				// Start preview
				float spinnerEnterValue = 2.0f;
				// Example with deltaTime 0.016: each frame adds 0.032, so the time reaches 2 after
				// about one second, and the fill (half the time) goes from 0 to 1.
				mPreviewEnterTime += spinnerEnterValue * Time.deltaTime;
				mPreviewProgress.fillAmount = mPreviewEnterTime * 0.5f;
				if (mPreviewEnterTime >= 2) {
					if (!mPreviewSpinner.gameObject.activeSelf) {
						mPreviewSpinner.gameObject.SetActive (true);
					}
					if (mPreviewProgress.gameObject.activeSelf) {
						mPreviewProgress.gameObject.SetActive (false);
					}
					mPreviewEnterTime = 2;
					// The callback is assigned before Load so that onVideoReady runs on the clip's
					// first frame.
					mPreviewControls.OnVideoFirstFrameReady = onVideoReady;
					mPreviewControls.Load (mVideo.mDirectPreviewFileUrl);
					mPreviewInProgress = true;
					// Clearing mPreviewEntered stops this branch from loading again;
					// mPreviewInProgress blocks onPointerEnter until the pointer leaves.
					mPreviewEntered = false;
				}
			}
			else if (mPreviewExited) {
				// End preview
				float spinnerExitValue = 2.0f;
				// Reaches 1 after about half a second, then the preview is stopped and the main
				// image restored.
				mPreviewExitTime += spinnerExitValue * Time.deltaTime;
				if (mPreviewExitTime >= 1) {
					mPreviewProgress.fillAmount = 0;
					if (mPreviewProgress.gameObject.activeSelf) {
						mPreviewProgress.gameObject.SetActive (false);
					}
					if (mPreviewSpinner.gameObject.activeSelf) {
						mPreviewSpinner.gameObject.SetActive (false);
					}
					mPreviewExitTime = 1;
					mPreviewEntered = false;
					mPreviewEnterTime = 0;
					mPreviewExited = false;
					mPreviewControls.Stop ();
					showMainImage ();
					// Allows the enter countdown to run again on the next hover.
					mResetNeeded = false;
				}
			}
		}
	}

	// 0 - download
	// 1 - cancel / play
	// 2 - stream
	// 3 - play / delete
	// 4 - internet required to stream
	// 5 - premium video
	private void showDownloadButton(int button) {
		// Download - STATE_DOWNLOADING
		if (button == 0) {

			// Hide Download button
			if (this.mDownloadButton.gameObject.activeSelf) {
				// Each case sets every control; a control is only toggled when its active state
				// differs from the target, so calling this every frame does no extra work.
				this.mDownloadButton.gameObject.SetActive (false);
				this.mDownloadButton.interactable = false;
			}

			// Show Cancel download button
			if (!this.mDownloadCancelButton.gameObject.activeSelf) {
				this.mDownloadCancelButton.gameObject.SetActive (true);
				this.mDownloadCancelButton.interactable = true;
			}

			// Hide Play button
			if (this.mDownloadPlayButton.gameObject.activeSelf) {
				this.mDownloadPlayButton.gameObject.SetActive (false);
				this.mDownloadPlayButton.interactable = false;
			}

			// Hide Delete button
			if (this.mDeleteButton.gameObject.activeSelf) {
				this.mDeleteButton.gameObject.SetActive (false);
				this.mDeleteButton.interactable = false;
			}

			// The buy button stays hidden in every case except 5.
			if (this.mBuyButton.gameObject.activeSelf) {
				this.mBuyButton.gameObject.SetActive (false);
				this.mBuyButton.interactable = false;
			}

			if (mInternetRequiredText.gameObject.activeSelf) {
				this.mInternetRequiredText.gameObject.SetActive (false);
			}
		}
		// Play Image
		else if (button == 1) {

			// Hide Download button
			if (this.mDownloadButton.gameObject.activeSelf) {
				this.mDownloadButton.gameObject.SetActive (false);
				this.mDownloadButton.interactable = false;
			}

			// Hide Cancel download button
			if (this.mDownloadCancelButton.gameObject.activeSelf) {
				this.mDownloadCancelButton.gameObject.SetActive (false);
				this.mDownloadCancelButton.interactable = false;
			}
			
			// Show Play button
			if (!this.mDownloadPlayButton.gameObject.activeSelf) {
				this.mDownloadPlayButton.gameObject.SetActive (true);
				this.mDownloadPlayButton.interactable = true;
			}

			// Show Delete button
			if (!this.mDeleteButton.gameObject.activeSelf) {
				this.mDeleteButton.gameObject.SetActive (true);
				this.mDeleteButton.interactable = true;
			}

			if (this.mBuyButton.gameObject.activeSelf) {
				this.mBuyButton.gameObject.SetActive (false);
				this.mBuyButton.interactable = false;
			}

			if (mInternetRequiredText.gameObject.activeSelf) {
				this.mInternetRequiredText.gameObject.SetActive (false);
			}
		}
		// Stream Image
		else if (button == 2) {

			// Show Download button
			if (!this.mDownloadButton.gameObject.activeSelf) {
				this.mDownloadButton.gameObject.SetActive (true);
				this.mDownloadButton.interactable = true;
			}
			
			// Hide Cancel download button
			if (this.mDownloadCancelButton.gameObject.activeSelf) {
				this.mDownloadCancelButton.gameObject.SetActive (false);
				this.mDownloadCancelButton.interactable = false;
			}
			
			// Hide Play button
			if (this.mDownloadPlayButton.gameObject.activeSelf) {
				this.mDownloadPlayButton.gameObject.SetActive (false);
				this.mDownloadPlayButton.interactable = false;
			}
			
			// Hide Delete button
			if (this.mDeleteButton.gameObject.activeSelf) {
				this.mDeleteButton.gameObject.SetActive (false);
				this.mDeleteButton.interactable = false;
			}

			if (this.mBuyButton.gameObject.activeSelf) {
				this.mBuyButton.gameObject.SetActive (false);
				this.mBuyButton.interactable = false;
			}

			if (mInternetRequiredText.gameObject.activeSelf) {
				this.mInternetRequiredText.gameObject.SetActive (false);
			}
		}
		// Play/No internet required to stream - device only
		else if (button == 3) {

			// Hide Download button
			if (this.mDownloadButton.gameObject.activeSelf) {
				this.mDownloadButton.gameObject.SetActive (false);
				this.mDownloadButton.interactable = false;
			}

			// Hide Cancel download button
			if (this.mDownloadCancelButton.gameObject.activeSelf) {
				this.mDownloadCancelButton.gameObject.SetActive (false);
				this.mDownloadCancelButton.interactable = false;
			}
			
			// Show Play button
			if (!this.mDownloadPlayButton.gameObject.activeSelf) {
				this.mDownloadPlayButton.gameObject.SetActive (true);
				this.mDownloadPlayButton.interactable = true;
			}

			// Show Delete button
			if (!this.mDeleteButton.gameObject.activeSelf) {
				this.mDeleteButton.gameObject.SetActive (true);
				this.mDeleteButton.interactable = true;
			}

			if (this.mBuyButton.gameObject.activeSelf) {
				this.mBuyButton.gameObject.SetActive (false);
				this.mBuyButton.interactable = false;
			}

			if (mInternetRequiredText.gameObject.activeSelf) {
				this.mInternetRequiredText.gameObject.SetActive (false);
			}
		}
		// Internet required to stream - no internet
		else if (button == 4) {

			// Hide Download button
			if (this.mDownloadButton.gameObject.activeSelf) {
				this.mDownloadButton.gameObject.SetActive (false);
				this.mDownloadButton.interactable = false;
			}

			// Hide Cancel download button
			if (this.mDownloadCancelButton.gameObject.activeSelf) {
				this.mDownloadCancelButton.gameObject.SetActive (false);
				this.mDownloadCancelButton.interactable = false;
			}
			
			// Hide Play button
			if (this.mDownloadPlayButton.gameObject.activeSelf) {
				this.mDownloadPlayButton.gameObject.SetActive (false);
				this.mDownloadPlayButton.interactable = false;
			}
			
			// Hide Delete button
			if (this.mDeleteButton.gameObject.activeSelf) {
				this.mDeleteButton.gameObject.SetActive (false);
				this.mDeleteButton.interactable = false;
			}
			
			// Hide Buy button
			if (this.mBuyButton.gameObject.activeSelf) {
				this.mBuyButton.gameObject.SetActive (false);
				this.mBuyButton.interactable = false;
			}

			// Case 4 is the only one that shows the internet-required notice.
			if (!this.mInternetRequiredText.gameObject.activeSelf) {
				this.mInternetRequiredText.gameObject.SetActive (true);
			}
		}
		// Premium video
		else if (button == 5) {

			// Hide Download button
			if (this.mDownloadButton.gameObject.activeSelf) {
				this.mDownloadButton.gameObject.SetActive (false);
				this.mDownloadButton.interactable = false;
			}

			// Hide Cancel download button
			if (this.mDownloadCancelButton.gameObject.activeSelf) {
				this.mDownloadCancelButton.gameObject.SetActive (false);
				this.mDownloadCancelButton.interactable = false;
			}
			
			// Hide Play button
			if (this.mDownloadPlayButton.gameObject.activeSelf) {
				this.mDownloadPlayButton.gameObject.SetActive (false);
				this.mDownloadPlayButton.interactable = false;
			}
			
			// Hide Delete button
			if (this.mDeleteButton.gameObject.activeSelf) {
				this.mDeleteButton.gameObject.SetActive (false);
				this.mDeleteButton.interactable = false;
			}

			// Show buy button
			if (!this.mBuyButton.gameObject.activeSelf) {
				// Case 5 hides all the download and playback controls, leaving buying as the only
				// action.
				this.mBuyButton.gameObject.SetActive (true);
				this.mBuyButton.interactable = true;
			}

			if (mInternetRequiredText.gameObject.activeSelf) {
				this.mInternetRequiredText.gameObject.SetActive (false);
			}
		}
	}

	/// <summary>
	/// Runs every LateUpdate. Online, an active download entry means STATE_DOWNLOADING; otherwise
	/// file presence picks STATE_DOWNLOADED or STATE_STREAM. Offline, only local files count and no
	/// premium check is made.
	/// </summary>
	public void refreshStatus() {
		if (mLoaderRef.internetConnection()) {
			// First create the managers if not created
			if (mDownloadManagerRef == null) {
				mDownloadManagerRef = mDownloadManager.GetComponent<DownloadManager> ();
			}
			
			// Get the Download for this preview
			mDownload = mDownloadManagerRef.get (mVideo.mTitleSlug);
			mDownloadSound = mDownloadManagerRef.get (mVideo.mTitleSlug + "_TBE");

			// Either entry still present counts as downloading, so the video part may be finished
			// while the sound part still runs.
			bool downloading = mDownload != null || mDownloadSound != null;

			if (downloading) {
				// Update state and UI
				if (mVideoState != VideoState.STATE_DOWNLOADING) {
					mVideoState = VideoState.STATE_DOWNLOADING;
				}

				showDownloadButton (0);

				// Update the progress bar
				float progress = mDownload == null ? 1.0f : mDownload.mProgress;
				float soundProgress = 1.0f;
				if (mDownloadSound != null) {
					soundProgress = mDownloadSound.mProgress;
				}
				if (mVideo.mIsAmbisonic) {
					progress = (progress + soundProgress) * 0.5f;
				}
				string progressText = ((int)Mathf.Round (progress * 100)) + "%";
				mDownloadButtonText.text = progressText;
				mDownloadButtonProgress.fillAmount = progress;
			}
			else {
				// Update state and UI based on file existence
				if (this.videoExists ()) {
					if (mVideoState != VideoState.STATE_DOWNLOADED) {
						mVideoState = VideoState.STATE_DOWNLOADED;
						// The fill is cleared only on the transition, not on every frame.
						mDownloadButtonProgress.fillAmount = 0;
					}
					
					// An unpurchased premium video shows the buy button even when its file is
					// already on disk.
					if (mVideo.mPremium && !mVideo.mPurchased && !mStore.isProductPurchased(mVideo.mSKU)) {
						this.showDownloadButton (5);
					} else {
						this.showDownloadButton (1);
					}
				}
				else {
					if (mVideoState != VideoState.STATE_STREAM) {
						mVideoState = VideoState.STATE_STREAM;
						mDownloadButtonProgress.fillAmount = 0;
					}
					
					if (mVideo.mPremium && !mVideo.mPurchased && !mStore.isProductPurchased(mVideo.mSKU)) {
						this.showDownloadButton (5);
					} else {
						this.showDownloadButton (2);
					}
				}
			}
		}
		else {
			if (this.videoExists ()) {
				
				if (mVideoState != VideoState.STATE_DOWNLOADED) {
					mVideoState = VideoState.STATE_DOWNLOADED;
					mDownloadButtonProgress.fillAmount = 0;
				}
				
				this.showDownloadButton (3);
			}
			else {
				// With no file and no connection the state is left as it was; only the notice is
				// shown.
				this.showDownloadButton (4);
			}
		}
	}

	// LateUpdate is called once per frame
	void LateUpdate ()
	{
		// Scrolls to the top once per new video and calls onScrollerValueChange directly so the
		// darken alphas match the reset position.
		if (mForceScrollReset) {
			mScroller.verticalNormalizedPosition = 1;
			this.onScrollerValueChange ();
			mForceScrollReset = false;
		}
		
		// Refreshes buttons and download progress every frame, after Update has run.
		this.refreshStatus ();
	}

	public string getVideoUrl() {
		return mVideo.mFileUrl;
	}

	public string getSoundUrl() {
		return mVideo.mSpatialSoundFileUrl;
	}

	public string getStreamableVideoUrl() {
		return mVideo.mDirectFileUrl;
	}

	/// <summary>
	/// Each of the three show and hide helpers clears pending triggers first; mMainImageHidden is
	/// read by onPointerExitImage.
	/// </summary>
	public void showMainImageImmediately() {
		mMainImageHidden = false;
		resetPreviewAnimations ();
		mMainImageAnimator.SetTrigger ("showImmediately");
	}

	public void showMainImage() {
		mMainImageHidden = false;
		resetPreviewAnimations ();
		mMainImageAnimator.SetTrigger ("show");
	}

	public void hideMainImage() {
		mMainImageHidden = true;
		resetPreviewAnimations ();
		mMainImageAnimator.SetTrigger ("hide");
	}

	/// <summary>
	/// Equivalent to "not premium, or purchased"; the cached flag is used, without asking the
	/// store.
	/// </summary>
	public bool isVideoAvailable() {
		return (!mVideo.mPremium) || (mVideo.mPremium && mVideo.mPurchased);
	}

	/// <summary>
	/// Must be set before any play or stream action, which writes the video path and type into it.
	/// </summary>
	public void setLogic(Logic l) {
		mLogic = l;
	}

	/// <summary>
	/// Must be set before any play or stream action, which sets its title and calls playVideo.
	/// </summary>
	public void setRoot(Root r) {
		mRoot = r;
	}
}
