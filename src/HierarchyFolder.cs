/*
 * A component implementing ITransformOverride with an empty transform GUI callback.
 */
using UnityEngine;

public class HierarchyFolder : MonoBehaviour, ITransformOverride{

	public void OnTransformGUI (Transform t) {
	}
}
