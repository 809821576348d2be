/*
 * Plays a clip through a temporary AudioSource after a delay on state entry. When loop is set, it
 * plays again each time the state's normalized time wraps into a new cycle.
 */
using UnityEngine;
using UnityEngine.Audio;
using System.Collections;

public class PlaySoundOnState:StateMachineBehaviour{
	public AudioClip clip;
	public AudioMixerGroup mixerGroup;
	public float volume = 1.0f;
	public float delay = 0.0f;
	public bool loop = false;
	private float _lastTime;

	public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex){
		// A StateMachineBehaviour cannot run coroutines itself, so the delay runs through
		// YieldHelper.
		YieldHelper.StartCoroutine(FireSound(delay));
	}

	public override void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex){
		if(loop) {
			// The fractional part drops when a cycle ends, for example from 0.95 to 0.03, and that
			// marks a new loop.
			if(stateInfo.normalizedTime % 1.0f < _lastTime) {
				YieldHelper.StartCoroutine(FireSound(delay));
			}
			_lastTime = stateInfo.normalizedTime % 1.0f; 
		}
	}

	IEnumerator FireSound(float time){
		yield return new WaitForSeconds(time);
		// Each play gets its own object, destroyed 0.1 s after the clip's length, so overlapping
		// plays do not cut each other off. ignoreListenerPause keeps it audible while the listener
		// is paused.
		GameObject go = new GameObject("temp_audio");
		AudioSource src = go.AddComponent<AudioSource>();
		src.outputAudioMixerGroup=mixerGroup;
		src.ignoreListenerPause = true;
		if(src!=null){
		src.PlayOneShot(clip, volume);
			GameObject.Destroy(go, clip.length + 0.1f);
		}
	}
}
