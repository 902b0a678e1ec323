using UnityEngine;

namespace TBE
{
    /** Attach this to any object to have the audio engine initialised and started when it wakes up. */
    public class TBEngineInitialise : MonoBehaviour
    {

        void Awake()
        {
            TBError error = PInvAudioEngine.init(44100, 512u, TBEngineFlags.INIT_DEFAULT);

            // Negative TBError values mean failure; in that case the engine is never started.
            if(error < 0)
            {
                Debug.LogError("Error initialising TBAudioEngine: " + error.ToString());
            }
            else
            {
                PInvAudioEngine.start();
            }
        }

        void OnApplicationPause(bool pauseStatus)
        {
            // Pause and resume apply only after a successful init. Resuming calls start again.
            if(PInvAudioEngine.isInitialised())
            {
                if(pauseStatus)
                    PInvAudioEngine.pause();
                else
                    PInvAudioEngine.start();
            }
        }
    }
}
