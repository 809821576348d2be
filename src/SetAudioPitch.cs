/*
 * Copies pitch to the AudioSource every frame, so later changes apply at once.
 */
using UnityEngine;

[RequireComponent(typeof(AudioSource))]
public class SetAudioPitch : MonoBehaviour
{
	public float pitch = 1f;

	void Update()
	{
		GetComponent<AudioSource>().pitch = pitch;
	}
}
