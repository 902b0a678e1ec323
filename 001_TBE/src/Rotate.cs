/*
 * Spins the object about its local z axis at mSpeed degrees per second, independent of frame rate.
 */
using UnityEngine;

public class Rotate : MonoBehaviour
{
    public float mSpeed = 10f;

    private void Start()
    {
    }

    private void OnEnable()
    {
    }

    private void Update()
    {
        transform.Rotate(0f, 0f, mSpeed * Time.deltaTime);
    }

    public void reset()
    {
    }
}
