/*
 * Loads a category list and a video list from JSON, either downloaded from two URLs or read back
 * from encrypted cache files under persistentDataPath/data. Awake must run first, because it
 * builds the cache paths that every load and cache check uses. CheckConnectionCoroutine probes the
 * videos URL and sets mInternetConnection, which loadData and LoadData then use to choose between
 * wwwDownloadData and localDownloadData. The download path fetches categories, parses them, caches
 * them, and only then chains the video download. Parsing keeps only entries tied to
 * m_LanteZoCategoryId. Callers poll getDownloadProgress and isReady, and any failure hides the
 * progress slider and shows the no-internet text.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Text;

using SimpleJSON;

public class Loader : MonoBehaviour
{
	/// <summary>
	/// Both URLs are fetched with WWW, and mVideosUrl doubles as the connectivity probe in
	/// CheckConnectionCoroutine.
	/// </summary>
	[Header ("JSON data source")]
	public string mCategoriesUrl;
	public string mVideosUrl;

	/// <summary>
	/// These are bare names that Awake joins into full paths, so changing them after Awake has no
	/// effect on loading.
	/// </summary>
	[Header ("Cached data")]
	public string mCategoryDataFilename = "data.000";
	public string mVideoDataFilename = "data.001";

	/// <summary>
	/// Both lists are filled by the parse methods: loadData replaces them with empty lists first,
	/// while LoadData does not, so its parses append to whatever the lists already hold.
	/// </summary>
	public List<Category> mCategories;
	public List<Video> mVideos;

	/// <summary>
	/// Only a category whose _id equals this value is kept, and a video is kept only if one of its
	/// categoryIds equals it.
	/// </summary>
	[Header ("Parsed data")]
    public string m_LanteZoCategoryId = string.Empty;

	// old files, delete these
	string mCategoryDataFilenameOld = "categories.dat";
	string mVideoDataFilenameOld = "videos.dat";
	
	/// <summary>
	/// Full paths built in Awake so the older cache files can be removed at start-up.
	/// </summary>
	string mCategoryDataPathOld = string.Empty;
	string mVideoDataPathOld = string.Empty;
	
	/// <summary>
	/// Full cache paths set in Awake; both the encrypted writes and the decrypted reads go through
	/// them.
	/// </summary>
	string mCategoryDataPath = string.Empty;
	string mVideoDataPath = string.Empty;

	/// <summary>
	/// Shown or hidden on every download, parse or cache-read failure.
	/// </summary>
	[Header ("Toggable Objects")]
	public GameObject mNoInternetText;
	public GameObject mProgressSlider;

	/// <summary>
	/// mUseStore gates the debug premium category, mStore.init after video parsing and store
	/// polling in isReady, so mStore must be assigned whenever it is true.
	/// </summary>
	[Header ("IAP")]
    public bool mUseStore = true;
	public OculusStore mStore;

	/// <summary>
	/// Each flag turns true only after its data parsed without an exception; isReady combines the
	/// category and video flags.
	/// </summary>
	private bool mIsDoneLoadingCategoryData = false;
	private bool mIsDoneLoadingVideoData = false;
	private bool mIsDoneLoadingStoreData = false;


	private float mCategoryDataDownloadProgress = 0.0f;
	private float mVideoDownloadDataProgress = 0.0f;

	/// <summary>
	/// Written by CheckConnectionCoroutine or setInternetConnection and read by both load entry
	/// points and by isReady.
	/// </summary>
	[SerializeField]
	private bool mInternetConnection;

	/// <summary>
	/// Creates the cache folder, deletes older cache files and builds the paths: with the default
	/// name, mCategoryDataPath becomes persistentDataPath/data/data.000, since the folder and file
	/// are combined first and then prefixed with persistentDataPath.
	/// </summary>
	void Awake()
	{
		// create data cache dir
		if (!Directory.Exists (Path.Combine (Application.persistentDataPath, "data")))
			Directory.CreateDirectory (Path.Combine (Application.persistentDataPath, "data"));
		
		// delete old data
		mCategoryDataPathOld = Path.Combine ("data", mCategoryDataFilenameOld);
		mCategoryDataPathOld = Path.Combine (Application.persistentDataPath, mCategoryDataPathOld);
		if (File.Exists (mCategoryDataPathOld))
			File.Delete (mCategoryDataPathOld);
		
		mVideoDataPathOld = Path.Combine ("data", mVideoDataFilenameOld);
		mVideoDataPathOld = Path.Combine (Application.persistentDataPath, mVideoDataPathOld);
		if (File.Exists (mVideoDataPathOld))
			File.Delete (mVideoDataPathOld);

		mCategoryDataPath = Path.Combine ("data", mCategoryDataFilename);
		mCategoryDataPath = Path.Combine (Application.persistentDataPath, mCategoryDataPath);
		
		mVideoDataPath = Path.Combine ("data", mVideoDataFilename);
		mVideoDataPath = Path.Combine (Application.persistentDataPath, mVideoDataPath);
	}

	/// <summary>
	/// The callback runs only after mInternetConnection has been updated, so it is the place to
	/// decide how to load.
	/// </summary>
	public void CheckConnection (Action a) {
		this.StartCoroutine (CheckConnectionCoroutine (a));
	}

	/// <summary>
	/// Example: downloadData false while offline reads the local cache, and any failure there shows
	/// the no-internet text.
	/// </summary>
	public void loadData (bool downloadData = false) {
		
		mCategories = new List<Category>();
		mVideos = new List<Video>();
		
		// we redownload the data ignoring local cache
		if (downloadData || mInternetConnection) {
			StartCoroutine (wwwDownloadData());
		} else {
			localDownloadData ();
		}
	}

	/// <summary>
	/// Downloads when the video cache file is missing even while offline, so a first run without a
	/// connection ends in the no-internet text instead of a cache read.
	/// </summary>
	public void LoadData () {

		if (!LocalDataExists () || mInternetConnection) {
			// we redownload the data ignoring local cache, or when there is no cache
			StartCoroutine (wwwDownloadData());

		} else {
			// we use local cache
			localDownloadData ();
		}
	}

	public void setInternetConnection (bool enabled) {
		mInternetConnection = enabled;
	}

	public bool LocalDataExists () {
		// Only the video file is checked; a missing category file surfaces later as an exception
		// caught in localDownloadData.
		return File.Exists (mVideoDataPath);
	}

	public bool internetConnection() {
		return mInternetConnection;
	}

	/// <summary>
	/// Expects a JSON array of objects with _id and name, adding a Category only for the id
	/// matching m_LanteZoCategoryId; an empty array just logs and adds nothing.
	/// </summary>
	public void parseCategoryData (string jsonData) {
		JSONNode categoryNode = JSON.Parse (jsonData);
		
		int categoryCount = categoryNode.AsArray.Count;
		if (categoryCount > 0) {
			
			for (int i = 0; i < categoryCount; i++) {
				string categoryId = categoryNode[i]["_id"].Value;
				string categoryName = categoryNode[i]["name"].Value;
				if(categoryId.Equals(m_LanteZoCategoryId))
				{
                    Category cat = new Category (categoryId, categoryName);
                    mCategories.Add (cat);
                }
			}

			// The premium category is appended after the matched one, only when the store is in
			// use and in debug mode.
			if (mUseStore && mStore.m_Debug) {
				// add premium category button manually
				Category premiumCategory = new Category ("premium-category", "Premium");
				mCategories.Add (premiumCategory);
			}

		} else {
			Debug.Log ("No categories found!");
		}
	}
	
	/// <summary>
	/// Turns each array element into a Video, replacing spaces in URLs with %20 (e.g. "a b.mp4"
	/// becomes "a%20b.mp4"), and adds it only if it carries the chosen category; mStore.init runs
	/// once after all videos, and only for a non-empty array.
	/// </summary>
	public void parseVideoData (string jsonData)
	{
		JSONNode videoNode = JSON.Parse (jsonData);
		
		int videoCount = videoNode.AsArray.Count;
		if (videoCount > 0) {
			
			for (int i = 0; i < videoCount; i++) {
				string videoId = videoNode[i]["_id"].Value;
				string videoTitle = videoNode[i]["title"].Value;
				string videoFilename = videoNode[i]["filename"].Value;
				string videoFileurl = videoNode[i]["fileUrl"].Value;
				string videoType = videoNode[i]["videoType"].Value;
				string videoDescription = videoNode[i]["description"].Value;
				
				string videoDuration = videoNode[i]["duration"].Value;
				
				string videoSize = videoNode[i]["size"].Value;
				
				bool videoPublished = videoNode[i]["published"].AsBool;
				
				string videoThumbnailUrl = videoNode[i]["thumbnailUrl"].Value;
				
				string videoAdded = videoNode[i]["added"].Value;
				string videoUpdated = videoNode[i]["updated"].Value;

				string videoFileDirectUrl = videoNode[i]["directFileUrl"].Value;
				string videoPreviewFileUrl = videoNode[i]["previewFileUrl"].Value;
				string videoDirectPreviewFileUrl = videoNode[i]["directPreviewFileUrl"].Value;

				Video video = new Video ();
				video.mId = videoId;
				video.mTitle = videoTitle;
				video.mFilename = videoFilename;
				video.mFileUrl = videoFileurl.Replace (" ", "%20");
				video.mVideoType = videoType;
				video.mDescription = videoDescription;
				video.mDuration = videoDuration;
				video.mSize = videoSize;
				video.mPublished = videoPublished;
				video.mThumbnailUrl = videoThumbnailUrl.Replace (" ", "%20");
				video.mAdded = videoAdded;
				video.mUpdated = videoUpdated;
				
				// can have more than 1 category
				int catCount = videoNode[i]["categories"].AsArray.Count;
				bool assignVideoToCategory = false;
				if (catCount > 0) {
					for (int j = 0; j < catCount; j++) {
						string catName = videoNode [i] ["categories"] [j].Value;
						string catId = videoNode [i] ["categoryIds"] [j].Value;

						if (catId.Equals (m_LanteZoCategoryId)) {
							Category cat = new Category (catId, catName);
							video.m_Categories.Add (cat);
							assignVideoToCategory = true;
						}
					}
				}

				// modify url to download
				if (!string.IsNullOrEmpty (videoFileDirectUrl)) {
					// download directly
					video.mDirectFileUrl = videoFileDirectUrl.Replace ("http://203.0.113.10/remote.php/webdav/", "http://203.0.113.10/dl/");
				}

				//preview
				video.mPreviewFileUrl = videoPreviewFileUrl;
				
				// The preview URL is rewritten the same way, while mPreviewFileUrl keeps the raw
				// value.
				if (!string.IsNullOrEmpty (videoDirectPreviewFileUrl)) {
					// download directly
					video.mDirectPreviewFileUrl = videoDirectPreviewFileUrl.Replace("http://203.0.113.10/remote.php/webdav/", "http://203.0.113.10/dl/");
				}

				// Every video starts as not premium and not purchased; mStore.init runs only after
				// the whole list is built.
				video.mPremium = false;
				video.mPurchased = false;

				video.mImageUrl = videoThumbnailUrl.Replace (" ", "%20");
				
				video.generateSlugs ();
				
				if (assignVideoToCategory) {
					mVideos.Add (video);
				}
			}

			if (mUseStore) {
				mStore.init ();
			}

		} else {
			Debug.Log ("No videos found!");
		}
	}

	private string escape (string url) {
		return string.Empty;
	}

	/// <summary>
	/// Reads and parses the category cache, then the video cache, setting each done flag and
	/// progress to 1. Any exception, such as a missing file, a failed decrypt or bad JSON, stops
	/// the rest and shows the no-internet text. If categories parse but videos fail, the category
	/// flag stays true and isReady stays false.
	/// </summary>
	private void localDownloadData () {

		Debug.Log ("Loading local data");

		try {
			parseCategoryData (DecryptFileToString (mCategoryDataPath));
			mIsDoneLoadingCategoryData = true;
			mCategoryDataDownloadProgress = 1.0f;
				
			parseVideoData (DecryptFileToString (mVideoDataPath));
			mIsDoneLoadingVideoData = true;
			mVideoDownloadDataProgress = 1.0f;

			mIsDoneLoadingStoreData = true;
		} catch (Exception e) {
			Debug.Log ("Error reading cached data: " + e.ToString ());
			mProgressSlider.gameObject.SetActive (false);
			mNoInternetText.gameObject.SetActive (true);
		}
	}

	/// <summary>
	/// Polls once per frame until the request finishes. The cache file is written only after
	/// parsing succeeds, so a response that fails to parse does not replace the cached copy. The
	/// video download starts only after the categories succeed.
	/// </summary>
	private IEnumerator wwwDownloadData () {
		WWW categoryDataDownload = new WWW (mCategoriesUrl);
		while (!categoryDataDownload.isDone) {
			mCategoryDataDownloadProgress = categoryDataDownload.progress;
			yield return null;
		}
		mCategoryDataDownloadProgress = 1.0f;
		
		if (!string.IsNullOrEmpty (categoryDataDownload.error)) {
			mProgressSlider.gameObject.SetActive (false);
			mNoInternetText.gameObject.SetActive (true);
		} else {
			try {
				parseCategoryData (categoryDataDownload.text);
				mIsDoneLoadingCategoryData = true;
				EncryptTextToFile (mCategoryDataPath, categoryDataDownload.text);
				StartCoroutine (wwwDownloadVideoData ());
			} catch (Exception e) {
				Debug.Log ("Error parsing JSON category data: " + e.ToString ());
				mProgressSlider.gameObject.SetActive (false);
				mNoInternetText.gameObject.SetActive (true);
			}
		}
	}

	/// <summary>
	/// The catch shows the error text only when the video flag is still false, so a failed cache
	/// write after a good parse leaves the loaded data usable without an error screen.
	/// </summary>
	private IEnumerator wwwDownloadVideoData () {
		
		WWW videoDataDownload = new WWW (mVideosUrl);
		while (!videoDataDownload.isDone) {
			mVideoDownloadDataProgress = videoDataDownload.progress;
			yield return null;
		}
		mVideoDownloadDataProgress = 1.0f;
		
		if (!string.IsNullOrEmpty (videoDataDownload.error)) {
			mProgressSlider.gameObject.SetActive (false);
			mNoInternetText.gameObject.SetActive (true);
		} else {
			try {
				parseVideoData (videoDataDownload.text);
				mIsDoneLoadingVideoData = true;
				EncryptTextToFile (mVideoDataPath, videoDataDownload.text);
			} catch (Exception e) {
				Debug.Log ("Error parsing JSON video data: " + e.ToString ());
				if (!mIsDoneLoadingVideoData) {
					mProgressSlider.gameObject.SetActive (false);
					mNoInternetText.gameObject.SetActive (true);
				}
			}
		}
	}
	
	public float getDownloadProgress () {
		// Averages the two progress values and scales the result to 0–0.1: 1.0 and 0.5 give 0.75 ×
		// 0.1 = 0.075.
		return ((mCategoryDataDownloadProgress + mVideoDownloadDataProgress) / 2.0f) * (1.0f/ 10.0f);
	}
	
	/// <summary>
	/// The store flag is refreshed only when online with the store in use; the result depends only
	/// on the category and video flags.
	/// </summary>
	public bool isReady () {
		if (mInternetConnection && mUseStore) {
			mIsDoneLoadingStoreData = mStore.isReady();
		}

		return mIsDoneLoadingCategoryData && mIsDoneLoadingVideoData;
	}

	public bool categoryHasVideos (string categorySlug) {
		// Returns at the first matching video; an empty list gives false.
		foreach (Video video in mVideos) {
			if (video.isInCategory (categorySlug))
				return true;
		}
		
		return false;
	}

	public bool cachedDataExists () {
		// Both cache files must exist, unlike LocalDataExists, which checks only the video file.
		return (File.Exists (mCategoryDataPath) && File.Exists (mVideoDataPath));
	}
	
	public string decrypt(string encrypted) {
		// Base64-decodes first, so invalid Base64 throws from Convert.FromBase64String before any
		// decryption.
		return decryptRJ256(decode(encrypted));
	}
	
	public byte[] decode(string str) {
		return System.Convert.FromBase64String(str);
	}
	
	/// <summary>
	/// Decrypts with Rijndael in CBC mode with zero padding and 256-bit key and block sizes, so
	/// both byte arrays come from 32-character strings as 32 UTF-8 bytes. Only the first line of
	/// plaintext is returned.
	/// </summary>
	public static string decryptRJ256(byte[] cypher) {
		string Key = "CHANGEME_KEY_PLACEHOLDER_32CHARS";
		string IV = "CHANGEME_IV_PLACEHOLDER_32_CHARS";
		string plainText = string.Empty;
		
		UTF8Encoding encoding = new UTF8Encoding();
		byte[] keyB = encoding.GetBytes(IV);
		byte[] ivB = encoding.GetBytes(Key);
		
		using (RijndaelManaged myRijndael = new RijndaelManaged())
		{
			try
			{
				myRijndael.Padding = PaddingMode.Zeros;
				myRijndael.Mode = CipherMode.CBC;
				myRijndael.KeySize = 256;
				myRijndael.BlockSize = 256;
				
				myRijndael.Key = keyB;
				myRijndael.IV = ivB;
				
				MemoryStream msDecrypt = new MemoryStream(cypher);
				using (CryptoStream csDecrypt = new CryptoStream(msDecrypt, myRijndael.CreateDecryptor(keyB, ivB), CryptoStreamMode.Read))
				{
					using (StreamReader srDecrypt = new StreamReader(csDecrypt))
					{
						plainText = srDecrypt.ReadLine();
					}
				}
			}
			finally
			{
				// Runs even when decryption throws, clearing the algorithm's key material before
				// the exception leaves.
				myRijndael.Clear();
			}
		}
		return plainText;
	}
	
	// Encrypt text into a file using a Rijndael algorithm.
	// - outputFile: Complete path to the file were the encrypted data will be stored.
	// - text: Text to encrypt.
	void EncryptTextToFile(string outputFile, string text)
	{		
		try 
		{
			// UTF-16 gives two bytes per character, so these eight characters yield 16 bytes,
			// which serve as both key and IV with the default Rijndael settings.
			// DecryptFileToString must use the same bytes. The text is written as UTF-8,
			// FileMode.Create truncates any existing file, and only CryptographicException is
			// caught, so I/O errors reach the caller.
			string key = "CHANGEME";
			
			UnicodeEncoding UE = new UnicodeEncoding();
			byte[] Key = UE.GetBytes(key);			
			byte[] buffer = System.Text.Encoding.UTF8.GetBytes(text);

			// Create or open the specified file.			
			using FileStream fsEncrypted = new FileStream(outputFile, FileMode.Create);
			
			// Create a RijndaelManaged object
			RijndaelManaged RMCrypto = new RijndaelManaged();
			
			// Create a CryptoStream using the FileStream 
			// and the passed key and initialization vector (IV).
			using CryptoStream csEncrypt = new CryptoStream(fsEncrypted,
			                                          RMCrypto.CreateEncryptor(Key, Key),
			                                          CryptoStreamMode.Write);
			
			// Write the encrypted contents into a file
			csEncrypt.Write (buffer, 0, buffer.Length);
			
			// Close the streams.
			csEncrypt.Close();
			fsEncrypted.Close();
		} 
		catch(CryptographicException ex)
		{
			Debug.Log("Error encrypting file: " + ex.ToString());
		}
	}

		// Decrypt a file into a string using a Rijndael algorithm.
		// - inputFile: Complete path to the file that has to be decrypted.
		private string DecryptFileToString (string inputFile) {	

		// Mirrors EncryptTextToFile with the same key bytes. A missing file throws from
		// FileMode.Open, which localDownloadData catches.
		string decryptedMsg = string.Empty;

		string key = "CHANGEME";
		
		UnicodeEncoding UE = new UnicodeEncoding();
		byte[] Key = UE.GetBytes(key);	
		
		// Create a file stream to read the encrypted file back.
		using FileStream fsCrypt = new FileStream(inputFile, FileMode.Open);
		
		// Create a RijndaelManaged object
		RijndaelManaged RMCrypto = new RijndaelManaged();
		
		// Create a CryptoStream using the FileStream and the passed key and initialization vector (IV).
		using CryptoStream csDecrypt = new CryptoStream(fsCrypt,
		                                          RMCrypto.CreateDecryptor(Key, Key), 
		                                          CryptoStreamMode.Read);	
		// Read the decrypted bytes from the decrypting stream and place them in a StreamReader.
		using StreamReader sReader = new StreamReader(csDecrypt, System.Text.Encoding.UTF8, true);
		// Reads the whole text, unlike decryptRJ256, which stops at the first line.
		decryptedMsg = sReader.ReadToEnd();
		
		//close streams
		sReader.Close ();
		csDecrypt.Close();
		fsCrypt.Close();

		return decryptedMsg;
	}

	/// <summary>
	/// Counts as connected only when the request has no error and more than 10 bytes arrive, so an
	/// empty or near-empty response is treated as offline; the callback is optional.
	/// </summary>
	IEnumerator CheckConnectionCoroutine(Action a = null) {

		WWW download = new WWW (mVideosUrl);
		while (!download.isDone) {
			yield return null;
		}

		mInternetConnection = string.IsNullOrEmpty(download.error) && download.bytesDownloaded > 10;
		
		if (a != null) {
			a ();
		}
	}
}
