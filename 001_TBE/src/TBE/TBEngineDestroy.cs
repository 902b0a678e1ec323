using UnityEngine;

namespace TBE
{
    /** Attach this to any object to have the audio engine destroyed when that object is destroyed. */
    public class TBEngineDestroy : MonoBehaviour
    {
        /// <summary>
        /// The engine is reached through static calls, so destroying any object with this component
        /// shuts it down for every user.
        /// </summary>
        void OnDestroy()
        {
            PInvAudioEngine.destroy();
        }
    }
}
