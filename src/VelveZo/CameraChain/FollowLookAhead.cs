/*
 * A camera movement that shifts the view along the last horizontal direction input, scaled per
 * axis by lookFactor.
 */
using UnityEngine;

namespace VelveZo.CameraChain
{
	public class FollowLookAhead : CameraMovement
	{
		public Vector3 lookFactor = Vector3.zero;

		private Vector3 _currentDirection = Vector3.zero;
		
		private void Start()
		{
			
		}

		protected override Vector3 UpdatePosition(Vector3 inputPosition, Vector3 recordedPosition, float delta)
		{
			return inputPosition + Vector3.Scale(_currentDirection, lookFactor);
		}
		
		protected override void OnReset()
		{
			_currentDirection = Vector3.zero;
		}

		private void OnDirectionInput(Vector2 dir)
		{
			if(dir != Vector2.zero)
			{
				dir.y = 0f;
				// Only x survives, so (3, 4) and (0.5, 9) both become (1, 0); a zero input keeps
				// the previous direction.
				_currentDirection = dir.normalized;
			}
		}
	}
}
