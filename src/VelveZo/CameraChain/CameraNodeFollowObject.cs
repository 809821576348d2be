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
			// Axes that are not followed keep this node's previous output, not the incoming
			// position. With no target, followed axes take the input.
			Vector3 pos = recordedPosition;
			Vector3 target;

			if(this.target != null)
			{
				target = this.target.transform.position;
			}
			else
			{
				target = inputPosition;
			}

			if(followX) pos.x = target.x;
			if(followY) pos.y = target.y;
			if(followZ) pos.z = target.z;
			return pos;
		}
	}
}
