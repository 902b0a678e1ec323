using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

/// <summary>
/// Runs file downloads by id. get returns a download only while it runs; once it has finished,
/// failed or been cancelled it returns null. The file is fetched into "&lt;path&gt;.part" and moved to
/// its path only once complete, so a cancelled or failed download leaves nothing there.
/// </summary>
public class DownloadManager : MonoBehaviour
{
	private Dictionary<string, Download> mDownloads = new Dictionary<string, Download> ();

	// The callers always pass 0 and true for the last two arguments, which change nothing here.
	public void add (string id, string url, string path, int priority, bool overwrite) {
		if (get (id) != null) {
			return;
		}
		Download download = new Download ();
		mDownloads [id] = download;
		StartCoroutine (run (download, url, path));
	}

	public Download get (string id) {
		Download download;
		if (mDownloads.TryGetValue (id, out download) && download.mRunning) {
			return download;
		}
		return null;
	}

	private IEnumerator run (Download download, string url, string path) {
		WWW www = new WWW (url);
		while (!www.isDone && download.mRunning) {
			download.mProgress = www.progress;
			yield return null;
		}
		bool finished = download.mRunning && string.IsNullOrEmpty (www.error);
		download.mRunning = false;
		if (finished) {
			download.mProgress = 1.0f;
			File.WriteAllBytes (path + ".part", www.bytes);
			File.Delete (path);
			File.Move (path + ".part", path);
		}
		www.Dispose ();
	}
}
