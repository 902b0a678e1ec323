// Stand-in for the spatial audio engine (TBE.PInvAudioEngine, TBE.TBSpatDecoder and their types):
// it plays nothing, but keeps the state the scripts set (engine running, listener orientation,
// the decoder's asset, play state and clock).
using UnityEngine;

namespace TBE
{
    /// <summary>Negative values are failures.</summary>
    public enum TBError
    {
        TB_ERR_NOT_INITIALISED = -2,
        TB_ERR_ALREADY_INITIALISED = -1,
        TB_SUCCESS = 0
    }

    public enum TBEngineFlags { INIT_DEFAULT = 0 }

    public enum TBSyncMode { TB_SYNC_INTERNAL, TB_SYNC_EXTERNAL }

    public struct TBVector3
    {
        public float x, y, z;

        public void set(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }
    }

    public static class PInvAudioEngine
    {
        private static bool sInitialised;

        public static bool running { get; private set; }
        public static TBVector3 listenerForward { get; private set; }
        public static TBVector3 listenerUp { get; private set; }

        /// <summary>A second init before destroy fails.</summary>
        public static TBError init(int sampleRate, uint bufferSize, TBEngineFlags flags)
        {
            if (sInitialised) return TBError.TB_ERR_ALREADY_INITIALISED;
            sInitialised = true;
            return TBError.TB_SUCCESS;
        }

        public static bool isInitialised() { return sInitialised; }

        public static TBError start()
        {
            if (!sInitialised) return TBError.TB_ERR_NOT_INITIALISED;
            running = true;
            return TBError.TB_SUCCESS;
        }

        public static void pause() { running = false; }

        public static void destroy()
        {
            sInitialised = false;
            running = false;
        }

        public static void setListenerOrientation(TBVector3 forward, TBVector3 up)
        {
            listenerForward = forward;
            listenerUp = up;
        }
    }

    /// <summary>Plays an ambisonic (.tbe) asset; with external sync it follows the clock it is given.</summary>
    public class TBSpatDecoder : MonoBehaviour
    {
        public float freewheelTimeMs;
        public TBSyncMode syncMode = TBSyncMode.TB_SYNC_INTERNAL;

        public string assetPath { get; private set; }
        public bool playing { get; private set; }
        public double externalClockMs { get; private set; }

        public void loadAssetFromPath(string path)
        {
            assetPath = path;
            playing = false;
        }

        public void setExternalClockInMs(double clockMs) { externalClockMs = clockMs; }

        public void play() { playing = true; }

        public void pause() { playing = false; }

        /// <summary>Where it plays from follows the external clock, so stopping is pausing here.</summary>
        public void stop() { playing = false; }
    }
}
