/*
 * On state entry, converts an offset from the animator's local space to world space, snaps it onto
 * the agent's navigation mesh, and passes the result to every MatchTargetAnimState on the
 * animator.
 */
using UnityEngine;
using VelveZo.Navigation2D;

public class SetMatchTargetPosition:StateMachineBehaviour{
	public Vector3 offset = Vector3.zero;
	public NavMeshSurfaceType viableSurface = NavMeshSurfaceType.Any;

	public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex){
		MatchTargetAnimState[] behaviors = animator.GetBehaviours<MatchTargetAnimState>();

		foreach(MatchTargetAnimState b in behaviors){
			NavMesh2DAgent agentRef = animator.transform.GetComponent<NavMesh2DAgent>();
			b.SetTargetPos(agentRef.navMesh.SamplePositionFromOldPosition(agentRef.currentPosData, animator.transform.TransformPoint(offset), viableSurface, Vector3.zero, true, true).position);
		}
	}
}
