/*
 * Each toggleImage call flips whether the img object is active.
 */
using UnityEngine;

public class ToggleImage : MonoBehaviour {
    public GameObject img;

    public void toggleImage()
    {
        img.gameObject.SetActive(!img.gameObject.activeSelf);
    }
    

    
}
