using UnityEngine;

namespace TBE
{
    /** Attach this to the object that acts as the audio listener; its orientation is passed to the audio engine every frame. */
    public class TBEngineListener : MonoBehaviour
    {
        TBVector3   ForwardVec;
        TBVector3   UpVec;

        void Awake()
        {

        }

        // Update is called once per frame
        void Update()
        {
            // Runs every frame so the engine follows this transform. Only orientation is passed,
            // never position.
            ForwardVec.set(transform.forward.x, transform.forward.y, transform.forward.z);
            UpVec.set(transform.up.x, transform.up.y, transform.up.z);

            PInvAudioEngine.setListenerOrientation(ForwardVec, UpVec);
        }
    }
}
