/*
 * Sets a named animator layer to a fixed weight, either when this state is entered or, with
 * isMachine set, when the state machine it is attached to is entered.
 */
using UnityEngine;
using System.Collections;

public class SetLayerInfluenceState:StateMachineBehaviour{
	public string layer = string.Empty;
	public float influence = 1.0f;
	public bool isMachine = false;
	private int _layerIndex;

	public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex){
		// Acts only when this behaviour's own layer has a weight above 0.1, so a faded-out layer
		// leaves other layers alone.
		if (!isMachine && animator.GetLayerWeight(layerIndex) > 0.1f){
			_layerIndex = animator.GetLayerIndex(layer);
			animator.SetLayerWeight(_layerIndex, influence);
		}
	}

	public override void OnStateMachineEnter(Animator animator, int stateMachinePathHash){
		if (isMachine){
			_layerIndex = animator.GetLayerIndex(layer);
			animator.SetLayerWeight(_layerIndex, influence);
		}
	}

#region COROUTINES & HELPERS
	/// <summary>
	/// Moves a layer weight from one value to another over time seconds, one step per frame, and
	/// sets the target at once when time is 0. For example, time 0.5 at 60 fps reaches the target
	/// in 30 frames.
	/// </summary>
	IEnumerator FadeWeight(Animator animator, int layerIndex, float from, float to, float time){
		float t = 0;

		while (t < 1) {
			if (time == 0) {
				t = 1;
			} else {
				t = Mathf.MoveTowards(t, 1, Time.deltaTime / time);
			}

			animator.SetLayerWeight(layerIndex, Mathf.Lerp(from, to, t));

			yield return null;
		}
	}
#endregion
}
