/*
 * Copies the selected axes of a target transform, or of the incoming position when no target is
 * set.
 */
using UnityEngine;

namespace VelveZo.CameraChain
{
	public class CameraNodeFollowObject : CameraNode
	{
		public Transform target;
		
		public bool followX = true;
		public bool followY = true;
		public bool followZ = false;
		
		override protected Vector3 UpdatePosition(Vector3 inputPosition, Vector3 recordedPosition, float delta)
		{
			// Starts from this node's previous output, so axes that are not followed hold their
			// last value instead of passing the input through.
			Vector3 pos = recordedPosition;
			Vector3 targetPosition;

			if(target != null)
			{
				targetPosition = target.transform.position;
			}
			else
			{
				targetPosition = inputPosition;
			}

			if(followX) pos.x = targetPosition.x;
			if(followY) pos.y = targetPosition.y;
			if(followZ) pos.z = targetPosition.z;
			return pos;
		}
	}
}
