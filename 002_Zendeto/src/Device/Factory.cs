/*
 * Picks the headset implementation once, at construction, from the SDK name reported by the native
 * data collector library. The constructor asks the native call for the name and maps it through a
 * switch to one HMD object. It stores that object both in Hmd and as the only entry of the device
 * list. An empty or unrecognised name falls to the default case: on Android it probes a Cardboard
 * headset, and elsewhere, or when that probe fails, it ends with DummyHMD.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Runtime.InteropServices;
using System.Text;

namespace Zendeto.Device
{
    internal class Factory
    {
        /// <summary>
        /// Native library name that DllImport resolves through the platform loader.
        /// </summary>
        private const string dllLocation = "Zendeto_Native_DataCollector";

        /// <summary>
        /// Fills the buffer with an ANSI SDK name and returns zero on success.
        /// </summary>
        [DllImport(dllLocation, EntryPoint = "zendetoGetVrSdkType", CharSet = CharSet.Ansi)]
        private static extern int zendetoGetVrSdkType(StringBuilder SdkType);

        List<Device> devices;
        HMD hmd;

        public Factory()
        {
            devices = new List<Device>();

            string sdkDetected = GetSdkType();
            DetectAllDevices(sdkDetected);
        }

        private string GetSdkType()
        {
            // The capacity of 1024 bounds how many characters the native call may write.
            StringBuilder sdkType = new StringBuilder(1024);
            int resultCode = zendetoGetVrSdkType(sdkType);
            if (resultCode != 0)
            {
                // A failure code becomes an empty name, which matches no case and reaches the
                // default branch.
                return "";
            }
            return sdkType.ToString();
        }

        private void DetectAllDevices(string sdkDetected)
        {
            Log.Logger.Instance.Log(Log.Logger.Type.Debug, "SDK detected = " + sdkDetected);

            //Return the hmd connected
            switch (sdkDetected)
            {
                case "OculusDk1":
                    // The number passed here picks the kind label in OculusHMD.CreateMetrics,
                    // which reads 1, 2 or 3.
                    hmd = new OculusHMD(1);
                    Log.Logger.Instance.Log(Log.Logger.Type.Log, "Oculus DK1 detected!");
                    break;
                case "OculusDk2":
                    hmd = new OculusHMD(2);
                    Log.Logger.Instance.Log(Log.Logger.Type.Log, "Oculus DK2 detected!");
                    break;
                case "OculusVc1":
                    // "OculusVc1" maps to 3, which OculusHMD reports as kind "CV1".
                    hmd = new OculusHMD(3);
                    Log.Logger.Instance.Log(Log.Logger.Type.Log, "Oculus CV1 detected!");
                    break;
                case "Vive":
                    hmd = new ViveHMD();
                    Log.Logger.Instance.Log(Log.Logger.Type.Log, "HTC Vive detected!");
                    break;
                case "GearVR":
                    hmd = new GearVRHMD();
                    Log.Logger.Instance.Log(Log.Logger.Type.Log, "GearVR SDK detected");
                    setAndroidActivity();
                    break;
                case "Cardboard":
                    hmd = new CardboardHMD();
                    Log.Logger.Instance.Log(Log.Logger.Type.Log, "Cardboard SDK detected");
                    setAndroidActivity();
                    break;
                default:
                    Log.Logger.Instance.Log(Log.Logger.Type.Error, "Application.platform ==" + Application.platform);
                    // On Android, Cardboard support can be present without the native library
                    // naming it, so it is probed directly.
                    if(Application.platform==RuntimePlatform.Android)
                    {
                        try
                        {
                            hmd = new CardboardHMD();
                            if (hmd.IsPresent)
                            {
                                Log.Logger.Instance.Log(Log.Logger.Type.Log, "Cardboard SDK detected without lib");
                                setAndroidActivity();
                            }
                            else
                            {
                                // Thrown so an absent Cardboard shares the catch below with any
                                // failure from constructing or probing CardboardHMD.
                                throw new System.Exception("Cardboad is not present");
                            }
                        }
                        catch (System.Exception)
                        {
                            Log.Logger.Instance.Log(Log.Logger.Type.Error, "No VR HMD SDK detected, please import one in your project");
                            // Any exception in the probe ends here, so hmd is not left null on
                            // Android.
                            hmd = new DummyHMD();
                        }
                        break;
                    }
                    else
                    {
                        Log.Logger.Instance.Log(Log.Logger.Type.Error, "No VR HMD SDK detected, please import one in your project");
                        // Reached off Android when the name matches no case.
                        hmd = new DummyHMD();
                    }
                break;
            }
            // Every branch assigns hmd before this point, and this method runs once from the
            // constructor, so the list holds exactly one device.
            devices.Add(hmd);
        }

        /// <summary>
        /// Only writes a debug log line; it is called after a mobile headset is chosen.
        /// </summary>
        public void setAndroidActivity()
        {
            Log.Logger.Instance.Log(Log.Logger.Type.Debug, "setAndroidActivity() called");
        }

        /// <summary>
        /// Gets all device.
        /// </summary>
        /// <returns>The all device.</returns>
        public List<Device> GetAllDevice()
        {
            // Returns the stored list itself, so changes a caller makes are seen by later calls.
            return devices;
        }

        public HMD Hmd
        {
            get
            {
                // Same instance as the single entry in the device list.
                return hmd;
            }
        }
    }
}
