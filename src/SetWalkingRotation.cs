/*
 * Animator state behaviour whose enter and update callbacks have empty bodies, so attaching it has
 * no effect.
 */
using UnityEngine;

public class SetWalkingRotation:StateMachineBehaviour {

	public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex){
	}
		
	public override void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex){
	}
}
