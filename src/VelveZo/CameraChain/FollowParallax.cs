/*
 * Component counterpart of CameraNodeParallax for CameraMovementChain. It scales the input's
 * offset from centerPoint by scaleFromCenter, or passes the input through when there is no center.
 */
using UnityEngine;

namespace VelveZo.CameraChain
{
	public class FollowParallax : CameraMovement
	{
		public Transform centerPoint = null;
		public Vector3 scaleFromCenter = Vector3.one;
		
		protected override Vector3 UpdatePosition(Vector3 inputPosition, Vector3 recordedPosition, float delta)
		{
			if(centerPoint != null)
			{
				return centerPoint.transform.position + Vector3.Scale(inputPosition - centerPoint.transform.position, scaleFromCenter);
			}
			else
			{
				return inputPosition;
			}
		}
	}
}
