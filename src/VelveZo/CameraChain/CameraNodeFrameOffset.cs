/*
 * Shifts the view so that the input point sits at a chosen fraction of the frame.
 */
using UnityEngine;

namespace VelveZo.CameraChain
{
	public class CameraNodeFrameOffset : CameraNode
	{
		[Range(0,1)]
		public float xRatio = 0.5f;
		
		[Range(0,1)]
		public float yRatio = 0.5f;

		protected override Vector3 UpdatePosition(Vector3 inputPosition, Vector3 recordedPosition, float delta)
		{
			// The offset is the half-extent times (1 - 2 × ratio). A ratio of 0.5 gives no offset,
			// 0 adds a full half-width, and 1 subtracts one; z is not shifted.
			Vector3 offset = Vector3.Scale(cameraRig.orthSizeVector, (Vector3.one - new Vector3(xRatio, yRatio)*2f));
			return inputPosition + offset;
		}
	}
}
