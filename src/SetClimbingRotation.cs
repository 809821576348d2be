/*
 * On every update of the state, turns the animated object to face world forward (+Z), replacing
 * any other rotation.
 */
using UnityEngine;

public class SetClimbingRotation : StateMachineBehaviour {

	public override void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex){

		animator.transform.rotation = Quaternion.LookRotation(Vector3.forward);
	}

}
