/*
 * Lets the attached AudioSource keep playing while the listener is paused, and makes it bypass
 * reverb zones.
 */
using UnityEngine;

[RequireComponent(typeof(AudioSource))]
public class UISound : MonoBehaviour {
	
	// Use this for initialization
	void Awake () {
		GetComponent<AudioSource>().ignoreListenerPause = true;
		GetComponent<AudioSource>().bypassReverbZones = true;
	}
}
