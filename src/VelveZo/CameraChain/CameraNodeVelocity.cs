/*
 * Moves toward the input with a velocity that eases in and is capped, rather than jumping straight
 * to it.
 */
using UnityEngine;

namespace VelveZo.CameraChain
{
	public class CameraNodeVelocity : CameraNode
	{
		public float maxSpeed = 10f;
		public float acceleration = 10f;

		public float decelerationFactor = 1f;
		
		public bool lerpVelocity = true;

		Vector3 _currentVelocity = Vector3.zero;

		override protected Vector3 UpdatePosition(Vector3 inputPosition, Vector3 recordedPosition, float delta)
		{
			Vector3 distance = inputPosition - recordedPosition;

			// The target velocity is the remaining distance times decelerationFactor, so it
			// shrinks as the camera closes in.
			Vector3 distToTarget = distance * decelerationFactor;

			Vector3 newVelocity;

			if(lerpVelocity)
			{
				newVelocity = Vector3.Lerp(_currentVelocity, distToTarget, delta * acceleration);
			}
			else
			{
				newVelocity = Vector3.MoveTowards(_currentVelocity, distToTarget, delta * acceleration);
			}
			// Worked example: recorded 0, input 10, velocity 0, acceleration 10, delta 0.02. The
			// lerp gives 2, which is under both caps, so the node moves 0.04.
			Vector3 clampedVelocity = newVelocity.normalized * Mathf.Min(newVelocity.magnitude, maxSpeed, distToTarget.magnitude);

			_currentVelocity = clampedVelocity;
			// Stored on the rig so that TransitionTo can hand it to the next rig, whose velocity
			// nodes pick it up in OnReset.
			cameraRig.velocity = _currentVelocity;
			
			Vector3 pos = recordedPosition + _currentVelocity * delta;
			return pos;
		}
		
		protected override Vector3 UpdatePositionImmediate(Vector3 inputPosition, Vector3 recordedPosition)
		{
			return inputPosition;
		}

		protected override void OnReset()
		{
			_currentVelocity = cameraRig.velocity;
		}
	}
}
