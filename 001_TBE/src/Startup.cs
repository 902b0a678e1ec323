using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Checks the connection, then loads the catalogue (downloaded when online or with no cache, else
/// from the cache), shows the progress and activates the menu once the data is ready.
/// </summary>
public class Startup : MonoBehaviour
{
	public Loader mLoader;
	public Slider mProgressSlider;
	public GameObject mMenu;

	void Start ()
	{
		mLoader.CheckConnection (() => mLoader.loadData (!mLoader.cachedDataExists ()));
	}

	void Update ()
	{
		mProgressSlider.value = mLoader.getDownloadProgress ();
		if (mLoader.isReady ()) {
			mMenu.SetActive (true);
			enabled = false;
		}
	}
}
