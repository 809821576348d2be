/*
 * Keeps an Actor's navigation agent following root motion. Each animator move step passes the root
 * position to the agent for the chosen surface type and copies the root rotation.
 */
using UnityEngine;
using VelveZo.Navigation2D;

public class SimpleKeepOnNavMeshState:StateMachineBehaviour{
	private Actor _actorRef;

	public NavMeshSurfaceType viableSurface;

	public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex){
		_actorRef = animator.GetComponent<Actor>();

		if(_actorRef == null){ return; }
	}

	public override void OnStateMove(Animator animator, AnimatorStateInfo stateInfo, int layerIndex){
		// Does nothing when no Actor was found on entry.
		if (_actorRef != null){
			_actorRef.agentRef.SetPositionFromCurrent(animator.rootPosition, viableSurface, false, true, 1f, true);
			_actorRef.agentRef.transform.rotation = animator.rootRotation;
		}
	}
}
