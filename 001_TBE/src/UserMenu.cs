using UnityEngine;
using UnityEngine.UI;

public class UserMenu : MonoBehaviour {

    public bool mShiftOn = false;

    void Start () {
    }
	
	// Update is called once per frame
	void Update () {
		
	}

    public void characterAdd ( string character )
    {
    }
}
