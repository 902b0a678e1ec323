// Stand-in for the video player component MediaPlayerCtrl. Nothing decodes video here: a load
// reports its first frame on a later frame, every clip lasts m_DurationMs (a setting of the
// stand-in), and while playing the position advances with the frame time.
using UnityEngine;

public class MediaPlayerCtrl : MonoBehaviour
{
    public enum MEDIAPLAYER_ERROR { MEDIA_ERROR_UNKNOWN = 1 }

    public delegate void VideoFirstFrameReady();
    public delegate void VideoError(MEDIAPLAYER_ERROR errorCode, MEDIAPLAYER_ERROR errorCodeExtra);

    public VideoFirstFrameReady OnVideoFirstFrameReady;
    public VideoError OnVideoError;

    public bool m_bLoop;
    public bool m_bInit;

    /// <summary>The length, in milliseconds, of every clip loaded.</summary>
    public int m_DurationMs = 60000;

    /// <summary>The file or address last loaded.</summary>
    public string url { get; private set; }

    public float volume { get; private set; } = 1f;

    public bool playing { get; private set; }

    private bool mLoading;
    private int mLoadFrame;
    private float mPositionMs;

    public void Load(string strFileName)
    {
        url = strFileName;
        m_bInit = false;
        playing = false;
        mPositionMs = 0;
        mLoading = true;
        mLoadFrame = Time.frameCount;
    }

    /// <summary>Plays now, or as soon as the loading clip is ready.</summary>
    public void Play()
    {
        playing = true;
    }

    public void Pause()
    {
        playing = false;
    }

    public void Stop()
    {
        mLoading = false;
        playing = false;
        mPositionMs = 0;
    }

    public void SeekTo(int iSeek)
    {
        mPositionMs = System.Math.Max(0, System.Math.Min(iSeek, GetDuration()));
    }

    public int GetSeekPosition()
    {
        return (int)mPositionMs;
    }

    public int GetDuration()
    {
        return m_bInit ? m_DurationMs : 0;
    }

    /// <summary>The position as a fraction of the duration.</summary>
    public float GetSeekBarValue()
    {
        return GetDuration() > 0 ? mPositionMs / GetDuration() : 0f;
    }

    public void SetVolume(float fVolume)
    {
        volume = fVolume;
    }

    void Update()
    {
        if (mLoading)
        {
            if (Time.frameCount == mLoadFrame) return;
            mLoading = false;
            m_bInit = true;
            if (OnVideoFirstFrameReady != null) OnVideoFirstFrameReady();
            return;
        }
        if (!playing || !m_bInit) return;
        mPositionMs += Time.deltaTime * 1000f;
        if (mPositionMs >= m_DurationMs)
        {
            if (m_bLoop) mPositionMs = 0;
            else
            {
                mPositionMs = m_DurationMs;
                playing = false;
            }
        }
    }
}
