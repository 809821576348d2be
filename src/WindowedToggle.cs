/*
 * Keeps a Toggle in step with windowed mode and stores the player's windowed choice in PlayerPrefs
 * as 1 or 0.
 */
using UnityEngine;
using UnityEngine.UI;

public class WindowedToggle : MonoBehaviour {

	// Use this for initialization
	void Start () {
		if( GetComponent<Toggle>() != null )
			GetComponent<Toggle>().isOn = !Screen.fullScreen;
	}
	
	public void SetWindowed(bool on){
		Screen.fullScreen = !on;
		PlayerPrefs.SetInt("is_windowed", on?1:0 );
	}
}
