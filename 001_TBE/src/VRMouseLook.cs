/*
 * An empty component with only a public parameterless constructor.
 */
using UnityEngine;

public class VRMouseLook : MonoBehaviour
{
    public VRMouseLook() { }
}
