/*
 * Chooses the transform that casts the UI pointer ray and applies it to both the input module and
 * the gaze pointer. The ray comes from the right or left tracked remote as their connections
 * change, or from the head gaze when neither is connected. Update settles the ray and the laser
 * colour's alpha. LateUpdate then updates the left and right line renderers, using the Go pair or
 * the other pair according to the headset type read in Start.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class OculusControllers : MonoBehaviour
{
    [Header("Raycasting")]
    public OVRInputModule m_OVRInputModule;
    public OVRGazePointer m_GazePointer;

    [Header("Controllers")]
    public Transform m_GazeTransform;
    public Transform m_LeftControllerTransform;
    public Transform m_RightControllerTransform;

    [Header("Line Renderers")]
    public LineRenderer m_LineRendererL;
    public LineRenderer m_LineRendererGoL;
    public LineRenderer m_LineRendererR;
    public LineRenderer m_LineRendererGoR;

    private bool m_IsOculusGo;
    private bool m_PrevControllerConnectedL;
    private bool m_PrevControllerConnectedR;
    /// <summary>
    /// These stay false until the first Update, which forces each side's ray assignment once even
    /// when its connection matches the default false.
    /// </summary>
    private bool m_PrevControllerConnectedCachedL;
    private bool m_PrevControllerConnectedCachedR;

    /// <summary>
    /// Serialized, but Start overwrites it with opaque white and only its alpha changes afterwards.
    /// </summary>
    [SerializeField]
    private Color m_LaserColorStart;

    // Start is called before the first frame update
    void Start()
    {
        // Read once; it decides which pair of line renderers LateUpdate drives.
        m_IsOculusGo = OVRPlugin.GetSystemHeadsetType() == OVRPlugin.SystemHeadset.Oculus_Go;
        m_LaserColorStart = new Color(1.0f, 1.0f, 1.0f, 1.0f);
    }

    // Update is called once per frame
    void Update()
    {
        bool isConnectedL = OVRInput.IsControllerConnected(OVRInput.Controller.LTrackedRemote);
        bool isConnectedR = OVRInput.IsControllerConnected(OVRInput.Controller.RTrackedRemote);

        // The cached flags make the first frame assign the ray even when nothing changed; a side
        // that changes to disconnected hands the ray to the other side; when both change
        // together, the right controller wins if connected because it is checked last.
        if (isConnectedL != m_PrevControllerConnectedL || !m_PrevControllerConnectedCachedL)
        {
            m_PrevControllerConnectedL = isConnectedL;
            m_PrevControllerConnectedCachedL = true;
            m_OVRInputModule.rayTransform = isConnectedL ? m_LeftControllerTransform : m_RightControllerTransform;
            m_GazePointer.rayTransform = isConnectedL ? m_LeftControllerTransform : m_RightControllerTransform;
        }

        if (isConnectedR != m_PrevControllerConnectedR || !m_PrevControllerConnectedCachedR)
        {
            m_PrevControllerConnectedR = isConnectedR;
            m_PrevControllerConnectedCachedR = true;
            m_OVRInputModule.rayTransform = isConnectedR ? m_RightControllerTransform : m_LeftControllerTransform;
            m_GazePointer.rayTransform = isConnectedR ? m_RightControllerTransform : m_LeftControllerTransform;
        }

        // The gaze fallback runs after both checks so it overrides whatever they assigned.
        if (!isConnectedL && !isConnectedR)
        {
            m_OVRInputModule.rayTransform = m_GazeTransform;
            m_GazePointer.rayTransform = m_GazeTransform;
        }

        // The laser's start alpha follows the gaze pointer's visibility so the line fades with the
        // pointer.
        m_LaserColorStart.a = m_GazePointer.visibilityStrength;
    }


    /// <summary>
    /// Both cached flags become true in the first Update and stay true, so from then on both sides'
    /// lasers are updated every frame, whether or not that controller is connected. The end point
    /// is this object's forward vector scaled by 0.5.
    /// </summary>
    void LateUpdate()
    {
        if (m_PrevControllerConnectedCachedL)
        {
            if (m_IsOculusGo)
            {
                m_LineRendererGoL.SetPosition(1, transform.forward * 0.5f);
                m_LineRendererGoL.startColor = m_LaserColorStart;
            }
            else
            {
                m_LineRendererL.SetPosition(1, transform.forward * 0.5f);
                m_LineRendererL.startColor = m_LaserColorStart;
            }
        }

        if (m_PrevControllerConnectedCachedR)
        {
            if (m_IsOculusGo)
            {
                m_LineRendererGoR.SetPosition(1, transform.forward * 0.5f);
                m_LineRendererGoR.startColor = m_LaserColorStart;
            }
            else
            {
                m_LineRendererR.SetPosition(1, transform.forward * 0.5f);
                m_LineRendererR.startColor = m_LaserColorStart;
            }
        }
    }
}
