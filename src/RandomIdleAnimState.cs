/*
 * On state entry, cross-fades over 0.2 s into one idle state picked at random from the list, on
 * the same layer. An empty list leaves the animator as it is.
 */
using UnityEngine;
using System.Collections.Generic;

public class RandomIdleAnimState:StateMachineBehaviour {

	public List<string> idleAnimStates = new List<string>();

	public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex){
		if(idleAnimStates.Count > 0){
			animator.CrossFade(idleAnimStates[Random.Range(0,idleAnimStates.Count)], 0.2f, layerIndex);
		}	
	}


}
