/*
 * On entering the state, immediately plays the named animation state on the layer found by name,
 * FullBody by default.
 */
using UnityEngine;

public class PlayStateOnEnter:StateMachineBehaviour{
	public string anim = string.Empty;
	public string layer = "FullBody";

	public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex){
		int index = animator.GetLayerIndex(layer);

		animator.Play(anim, index);
	}
}
