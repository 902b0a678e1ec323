/*
 * Unity component that drives collection every frame. Update measures the frame rate and drains
 * pending Logger entries. While collection is active, it also picks a camera and sends head pose,
 * camera pose, gaze depth, context and time to the native heatmap call. Unity lifecycle callbacks
 * pass pausing, resuming and disabling to the Controller and hook Unity's log stream.
 */
using UnityEngine;
using System;
using System.Runtime.InteropServices;
using Zendeto.Metric;

internal class UnityGateway : MonoBehaviour
{
	private int frameCounter = 0;
	private float timeCounter = 0.0f;
	private float averageFramerate = 0;
	private float refreshTime = 0.5f;
    private Camera trackedCamera = null;
    private float _timeInSeconds = 0.0f;

    public string ContextOverride = null;
    public bool TimeOverride = false;
    private Camera cameraOverride = null;
    /// <summary>
    /// Starts true so the first Update drops any tracked camera and searches afresh; it is set
    /// again whenever CameraOverride changes.
    /// </summary>
    private bool cameraOverrideChanged = true;
    public bool ActiveOverride = true;

    private const string dllLocation = "Zendeto_Native_DataCollector";


    public Camera CameraOverride {
        set {
            this.cameraOverride = value;
            this.cameraOverrideChanged = true;
        }
        get {
            return this.cameraOverride;
        }
    }


    [DllImport(dllLocation, CharSet = CharSet.Ansi)]
    private static extern int zendetoSetFramerate(int framerate);

    [DllImport(dllLocation, CharSet = CharSet.Ansi)]
    private static extern int zendetoSetHeatmapData(
        string context,
        float localPosX, float localPosY, float localPosZ,
        float localRotX, float localRotY, float localRotZ, float localRotW,
        float globalPosX, float globalPosY, float globalPosZ,
        float globalRotX, float globalRotY, float globalRotZ, float globalRotW,
        float depth, float fovH, float fovV, float currentTimeInSeconds);

    public event ValueContainer.UpdateMetricHandler FrameRateUpdated;

    string logFilePpath = "C:\\Users\\user\\Desktop\\Log.txt";


    void OnEnable()
    {
        // Paired with the removal in OnDisable, so re-enabling does not attach the handler twice.
        Application.logMessageReceived += new Application.LogCallback(HandleLog);
    }

	void OnApplicationPause( bool pauseStatus)
	{
		logInFile ("OnApplicationPause called() with pauseStatus="+pauseStatus);

		// Pausing maps to Controller.OnPause. Unpausing calls OnResume, which does nothing unless
		// collection is active and currently paused.
		if (pauseStatus) {
			Zendeto.Controller.Instance.OnPause ();
		} else {
			Zendeto.Controller.Instance.OnResume ();
		}
	}

    void OnDisable()
    {
		logInFile ("OnDisable called()");

        Application.logMessageReceived -= HandleLog;
		Zendeto.Controller.Instance.OnDisable ();
    }

    void HandleLog(string logString, string stackTrace, LogType type)
    {
        logInFile(logString);
    }

    void Start()
    {
        // Keeps the gateway's GameObject across scene loads, so collection continues through level
        // changes.
        DontDestroyOnLoad(this);
    }


	void Update(){

        // Calculate framerate
        CalculateFramerate();
        // Calculate audio volume
        GetAudioVolume();
        // Drained every frame, whether or not collection is active.
        GetLastLog();

        try {
        if (this.ActiveOverride) {
            // Dropping the old camera when the override changes lets a null or disabled override
            // fall back to automatic selection instead of keeping the previous camera.
            if (cameraOverrideChanged) {
                this.cameraOverrideChanged = false;

                this.trackedCamera = null;
            }

            // An enabled override always wins; a disabled one is skipped for this frame.
            if (this.CameraOverride != null && this.CameraOverride.isActiveAndEnabled) {
                this.trackedCamera = CameraOverride;
            }

            //fetch the currently tracked camera, may be invalid if an overridden
            //camera was set to null or different from a changed stereo camera
            if (this.trackedCamera == null) {
                this.trackedCamera = findTrackableCamera();
            }
            //if the trackedCamera is valid, but has been disabled, find another trackable camera
            else if (this.trackedCamera.isActiveAndEnabled == false) {
                this.trackedCamera = findTrackableCamera();
            }

            if (this.trackedCamera != null) {
                // The head pose is the centre eye in XR tracking space; the play pose is the
                // camera's world transform.
                Vector3 positionHead = UnityEngine.XR.InputTracking.GetLocalPosition(UnityEngine.XR.XRNode.CenterEye);
                Quaternion rotationHead = UnityEngine.XR.InputTracking.GetLocalRotation(UnityEngine.XR.XRNode.CenterEye);
                Vector3 positionPlay = this.trackedCamera.transform.position;
                Quaternion rotationPlay = this.trackedCamera.transform.rotation;

                float fieldOfView = this.trackedCamera.fieldOfView;
                float depth = 0.0f;


                 Vector3 fwd = rotationPlay*Vector3.forward;
                RaycastHit hit;
                // Depth is the distance to the first collider straight ahead, and stays 0 when
                // nothing is hit.
                if (Physics.Raycast(positionPlay, fwd, out hit)) {
                    depth = hit.distance;
                }

                String context;
                if (this.ContextOverride != null) {
                    context = this.ContextOverride;
                } else {
                    // Without an override, the context is the loaded scene's name.
                    context = Application.loadedLevelName;
                }

                
                float currentTimeInSeconds = 0.0f;
                if (!TimeOverride)
                {
                    currentTimeInSeconds = Time.timeSinceLevelLoad;
                }
                else
                {
                    currentTimeInSeconds = _timeInSeconds;
                }

                // Vector indices 0 to 2 are x, y, z, and quaternion indices 0 to 3 are x, y, z, w.
                // Unity's fieldOfView is the vertical angle in degrees, and it fills both
                // field-of-view arguments.
                zendetoSetHeatmapData(
                    context, positionHead[0], positionHead[1], positionHead[2],
                    rotationHead[0], rotationHead[1], rotationHead[2], rotationHead[3],
                    positionPlay[0], positionPlay[1], positionPlay[2],
                    rotationPlay[0], rotationPlay[1], rotationPlay[2], rotationPlay[3],
                    depth, fieldOfView, fieldOfView, currentTimeInSeconds);
            }
            else {
                Debug.LogWarning("There is no enabled camera in the scene.");
            }
        }
        } catch (Exception e)
        {
            // Any exception is logged and ends this frame's heatmap step; the next Update tries
            // again.
            Debug.Log("Heatmap problem: " + e);
        }
	}


    /// <summary>
    /// Prefers an enabled main camera, then the first enabled camera in allCameras, and returns
    /// null when none is enabled.
    /// </summary>
    private Camera findTrackableCamera() {
        if (Camera.main != null && Camera.main.isActiveAndEnabled)
        {
            return Camera.main;
        }
        foreach (Camera cam in Camera.allCameras)
        {
            if (cam.isActiveAndEnabled)
            {
                return cam;
            }
        }
        return null;
    }

    private void CalculateFramerate()
    {
        // Frames are counted until refreshTime has passed, and the frame that crosses it reports
        // instead of counting. With 0.125 s frames, four frames reach 0.5 s and the fifth sends 4
        // / 0.5 = 8. The int cast truncates, so 59.9 would be sent as 59.
        if (timeCounter < refreshTime)
        {
            timeCounter += Time.deltaTime;
            frameCounter++;
        }
        else
        {
            averageFramerate = frameCounter / timeCounter;
            frameCounter = 0;
            timeCounter = 0.0f;
			zendetoSetFramerate((int)averageFramerate);
        }
    }

	private void GetLastLog()
	{
		// Locks the same list object that Logger.Log locks, so timer-thread entries cannot be
		// added during the loop or lost between the loop and the clear.
		lock (Zendeto.Log.Logger.Instance.getLogToSend())
		{
			foreach (Zendeto.Log.Log log in Zendeto.Log.Logger.Instance.getLogToSend())
			{
				// Each entry becomes timestamp, level name and message joined by "_@_", for
				// example "..._@_Error_@_message".
				String logString = log.Timestamp.ToString()+"_@_"+log.Type.ToString()+"_@_"+log.Message;
				logInFile (logString);
			}
			Zendeto.Log.Logger.Instance.clearLogToSend ();
		}
	}

    private float GetAudioVolume()
    {
        return AudioListener.volume;
    }
		

	public void logInFile(string log)
	{
	}


    public Camera GetCurrentlyTrackedCamera() {
        return this.trackedCamera;
    }

    /// <summary>
    /// Only stored here; Update reads it while TimeOverride is set.
    /// </summary>
    public void SetCurrentTime(float currentTime) {
         _timeInSeconds = currentTime;
    }
}
