/*
 * While the state runs, fires the PersistentAction trigger with a random AnimIndex at random
 * intervals between minTime and maxTime, and can postpone while an attached Speaker is playing.
 */
using UnityEngine;

public class OcassionallyTriggerState:StateMachineBehaviour{

	public float minTime = 10.0f;
	public float maxTime = 20.0f;
	public int maxVariation;
	public bool avoidWhileSpeaking = true;

	private float _nextTime;
	private Speaker _speaker;

	public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex){
		_nextTime = Time.time + Random.Range(minTime, maxTime);
		_speaker = animator.GetComponent<Speaker>();
	}

	public override void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex){
		if (Time.time >= _nextTime){
			if (_speaker != null && _speaker.isPlaying && avoidWhileSpeaking) {
				// Postpones by half of minTime from the due time, for example 5 s when minTime is
				// 10, and then checks again.
				_nextTime += minTime / 2.0f;
				return;
			}

			// Integer Random.Range excludes its upper bound, so AnimIndex runs from 0 to
			// maxVariation - 1.
			animator.SetInteger("AnimIndex", Random.Range(0, maxVariation));
			animator.SetTrigger("PersistentAction");
			_nextTime = Time.time + Random.Range(minTime, maxTime);
		}
	}
}
