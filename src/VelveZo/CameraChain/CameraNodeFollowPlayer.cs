/*
 * Copies the selected axes of the main player character's position onto the incoming position.
 * When there is no player, the input passes through unchanged.
 */
using UnityEngine;

namespace VelveZo.CameraChain
{
	public class CameraNodeFollowPlayer : CameraNode
	{
		public bool followX = true;
		public bool followY = true;
		public bool followZ = false;
		
		override protected Vector3 UpdatePosition(Vector3 inputPosition, Vector3 recordedPosition, float delta)
		{
			// Axes that are not followed keep the incoming value.
			Vector3 pos = inputPosition;
			Vector3 target;
			
			if(PlayerCharacter.main != null)
			{
				target = PlayerCharacter.main.transform.position;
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
