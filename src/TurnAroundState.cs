/*
 * Drives a turn-around animation. On entry it lines the character up with its current path, then
 * during the state it uses MatchTarget to rotate the root to the opposite direction between
 * matchStart and matchEnd, while feeding root motion into the navigation agent.
 */
using UnityEngine;
using VelveZo.Navigation2D;

public class TurnAroundState:StateMachineBehaviour{
	public float matchStart = 0.0f;
	public float matchEnd = 1.0f;

	private Actor _actorRef;
	private Quaternion _orientation = Quaternion.identity;
	private Quaternion _reverseOrientation = Quaternion.identity;

	public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex){
		_actorRef = animator.GetComponent<Actor>();
		
		Vector3 newDir = animator.transform.forward;

		// The path direction comes from the agent's first two interpolation points. Projecting the
		// current facing onto it keeps the facing's sign, so the character faces along the path in
		// whichever direction is nearer its current facing.
		Vector3 trajectory = (_actorRef.agentRef.currentInterp[0].position - _actorRef.agentRef.currentInterp[1].position);
		Vector3 projectedNewDir = Vector3.Project(newDir, trajectory).normalized;
		
		_orientation = Quaternion.LookRotation(projectedNewDir.xz3(), Vector3.up);
		_reverseOrientation = Quaternion.LookRotation(-projectedNewDir.xz3(), Vector3.up);

		animator.transform.rotation = _orientation;
	}

	public override void OnStateMove(Animator animator, AnimatorStateInfo stateInfo, int layerIndex){
		if (!animator.IsInTransition(layerIndex)){
			if (!animator.isMatchingTarget){
				// Zero position weight with rotation weight 1 leaves position to root motion and
				// targets only rotation. matchStart and matchEnd are normalized times of the
				// state.
				animator.MatchTarget(animator.transform.position, _reverseOrientation, AvatarTarget.Root, new MatchTargetWeightMask(Vector3.zero, 1f), matchStart, matchEnd);
			}
			_actorRef.agentRef.SetPositionFromCurrent(animator.rootPosition, NavMeshSurfaceType.Normal, false, false, 1f, false);
			_actorRef.transform.rotation = animator.rootRotation;
		}else{
				// During a transition the agent is placed at the midpoint between the transform
				// position and the root position.
				_actorRef.agentRef.SetPositionFromCurrent((animator.transform.position + animator.rootPosition)/2.0f, NavMeshSurfaceType.Normal, false, false, 1f, false);
				_actorRef.transform.rotation = animator.rootRotation;
		}
	}
}
