// Stand-in for the Unity engine's WWW: fetches an http(s) or file URL for real, on a background
// thread.
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;

namespace UnityEngine
{
    public class WWW : IDisposable
    {
        private volatile bool mDone;
        private volatile int mLoaded;
        private long mLength = -1;
        private byte[] mBytes = new byte[0];
        private string mError;
        private volatile WebRequest mRequest;

        public WWW(string url)
        {
            new Thread(() => fetch(url)) { IsBackground = true }.Start();
        }

        private void fetch(string url)
        {
            try
            {
                if (url.StartsWith("file://"))
                {
                    mBytes = File.ReadAllBytes(url.Substring("file://".Length));
                    mLoaded = mBytes.Length;
                }
                else
                {
                    mRequest = WebRequest.Create(url);
                    using (var response = mRequest.GetResponse())
                    using (var stream = response.GetResponseStream())
                    {
                        mLength = response.ContentLength;
                        var buffer = new MemoryStream();
                        var chunk = new byte[16384];
                        int n;
                        while ((n = stream.Read(chunk, 0, chunk.Length)) > 0)
                        {
                            buffer.Write(chunk, 0, n);
                            mLoaded += n;
                        }
                        mBytes = buffer.ToArray();
                    }
                }
            }
            catch (WebException e) when (e.Response is HttpWebResponse response)
            {
                // As the engine does, an HTTP error keeps the body the server sent with it.
                mError = (int)response.StatusCode + " " + response.StatusDescription;
                using (var stream = response.GetResponseStream())
                using (var buffer = new MemoryStream())
                {
                    stream.CopyTo(buffer);
                    mBytes = buffer.ToArray();
                    mLoaded = mBytes.Length;
                }
            }
            catch (Exception e)
            {
                mError = e.Message;
            }
            mDone = true;
        }

        public bool isDone { get { return mDone; } }

        public float progress { get { return mDone ? 1f : mLength > 0 ? (float)mLoaded / mLength : 0f; } }

        /// <summary>Null unless the fetch failed (for HTTP, "404 Not Found" and the like, with the body in bytes).</summary>
        public string error { get { return mDone ? mError : null; } }

        public byte[] bytes { get { return mDone ? mBytes : new byte[0]; } }

        public string text { get { return Encoding.UTF8.GetString(bytes).TrimStart('\uFEFF'); } }

        public int bytesDownloaded { get { return mLoaded; } }

        public void LoadImageIntoTexture(Texture2D texture) { texture.LoadImage(bytes); }

        /// <summary>Stops a fetch still running.</summary>
        public void Dispose() { mRequest?.Abort(); }

        /// <summary>Escapes for a URL's query: spaces as '+', the rest as %XX.</summary>
        public static string EscapeURL(string s) { return Uri.EscapeDataString(s).Replace("%20", "+"); }
    }
}

// Unity's networking namespace: SetTexturesTest imports it and uses nothing from it; a namespace
// exists only with a type in it.
namespace UnityEngine.Networking
{
    internal static class Networking { }
}
