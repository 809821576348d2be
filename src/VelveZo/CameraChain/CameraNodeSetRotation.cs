/*
 * Leaves the position alone and, as a side effect of each update, rolls the rig about the view
 * axis by a fixed angle in degrees.
 */
using UnityEngine;

namespace VelveZo.CameraChain
{
	public class CameraNodeSetRotation : CameraNode
	{
		public float rotation = 0f;

		public override bool simulateInEditor { get { return true; } }

		protected override Vector3 UpdatePosition(Vector3 inputPosition, Vector3 recordedPosition, float delta)
		{
			Vector3 pos = inputPosition;
			cameraRig.transform.localRotation = Quaternion.AngleAxis(rotation, Vector3.forward);
			return pos;
		}
	}
}
