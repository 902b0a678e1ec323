/*
 * Each time this is enabled, it moves to mDistance along the camera's forward direction and turns
 * so its forward axis points away from the camera.
 */
using UnityEngine;

public class VideoControls : MonoBehaviour
{
    public Transform mCameraTransform;
    public float mDistance;

    private void OnEnable()
    {
        LookAtCamera();
    }

    void Update()
    {

    }

    public void LookAtCamera()
    {
        transform.position = mCameraTransform.transform.position + mCameraTransform.transform.forward * mDistance;
        transform.LookAt(2 * transform.position - mCameraTransform.transform.position);
    }
}
