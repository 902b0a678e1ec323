/*
 * Stores one of three brightness states for a sphere. It starts as STATE_BRIGHT, the enum's zero
 * value, until setState is called.
 */
using UnityEngine;

public class SphereAnimatorState : MonoBehaviour
{
    public enum SphereState
    {
        STATE_BRIGHT = 0,
        STATE_DIMMED = 1,
        STATE_DARK = 2
    }

    private SphereState mState;

    public void setState(SphereState newState)
    {
        mState = newState;
    }

    public SphereState getState()
    {
        return mState;
    }
}
