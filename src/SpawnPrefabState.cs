/*
 * Spawns the prefab at the chosen humanoid bone delay seconds after state entry, facing
 * relativeDir converted from the animator's local space to world space.
 */
using UnityEngine;
using System.Collections;

public class SpawnPrefabState:StateMachineBehaviour{
	public GameObject prefab;
	public float delay = 0.5f;

	public HumanBodyBones bone = HumanBodyBones.RightHand;
	public Vector3 relativeDir = Vector3.forward;

	public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex){
		YieldHelper.StartCoroutine(SpawnDelayed(animator));
	}

	IEnumerator SpawnDelayed(Animator animator){
		yield return new WaitForSeconds(delay);

		Transform t = animator.GetBoneTransform(bone);
		// Non-humanoid rigs and unmapped bones give null, and then nothing spawns.
		if(t != null){
			Instantiate(prefab, t.position, Quaternion.LookRotation(animator.transform.TransformDirection(relativeDir)));
		}
	}
}
