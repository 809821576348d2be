/*
 * In packed mode, replaces z, and so the orthographic size, with a fixed value; later nodes can
 * still change it.
 */
using UnityEngine;

namespace VelveZo.CameraChain
{
	public class CameraNodeSetOrtho : CameraNode
	{
		public float orthoSize = 10;

		public override bool simulateInEditor { get { return true; } }

		protected override Vector3 UpdatePosition(Vector3 inputPosition, Vector3 recordedPosition, float delta)
		{
			Vector3 pos = inputPosition;
			if(cameraRig.zIsOrtho)
			{
				pos.z = orthoSize;
			}
			return pos;
		}
	}
}
