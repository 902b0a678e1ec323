// Stand-in for the Oculus utilities (OVRPlugin, OVRInput, OVRInputModule, OVRGazePointer,
// OVRCameraRig, OVRPlatformMenu): plain components and device state; the host sets which headset
// this is and which controllers are connected.
using System;
using UnityEngine;

public static class OVRPlugin
{
    public enum SystemHeadset { None, Oculus_Go, Oculus_Quest }

    public enum PlatformUI { ConfirmQuit }

    /// <summary>The headset the app runs on; set by the host.</summary>
    public static SystemHeadset systemHeadset = SystemHeadset.None;

    /// <summary>The system UI last asked for, null while none has been.</summary>
    public static PlatformUI? shownUI;

    public static SystemHeadset GetSystemHeadsetType() { return systemHeadset; }

    public static bool ShowUI(PlatformUI ui)
    {
        shownUI = ui;
        return true;
    }
}

public static class OVRInput
{
    [Flags]
    public enum Controller { None = 0, LTrackedRemote = 1, RTrackedRemote = 2 }

    /// <summary>The controllers connected now; set by the host.</summary>
    public static Controller connectedControllers = Controller.None;

    public static bool IsControllerConnected(Controller controller)
    {
        return (connectedControllers & controller) != 0;
    }
}

/// <summary>The UI input module: rayTransform is where its pointing ray starts.</summary>
public class OVRInputModule : MonoBehaviour
{
    public Transform rayTransform;
}

/// <summary>The gaze pointer: the last one woken is the instance; RequestShow makes it fully visible.</summary>
public class OVRGazePointer : MonoBehaviour
{
    public Transform rayTransform;

    /// <summary>How visible the pointer is, 0 to 1; the host may fade it.</summary>
    public float visibilityStrength;

    public static OVRGazePointer instance { get; private set; }

    void Awake()
    {
        instance = this;
    }

    public void RequestShow()
    {
        visibilityStrength = 1f;
    }
}

public class OVRCameraRig : MonoBehaviour
{
}

public class OVRPlatformMenu : MonoBehaviour
{
}
