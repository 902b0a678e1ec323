/// <summary>
/// One file download that DownloadManager runs; mProgress goes from 0 to 1.
/// </summary>
public class Download
{
	public float mProgress = 0.0f;

	// Cleared when the download finishes, fails or is cancelled.
	internal bool mRunning = true;

	public void cancel () {
		mRunning = false;
	}
}
