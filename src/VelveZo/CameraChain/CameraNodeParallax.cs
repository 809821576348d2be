/*
 * Scales the input's distance from a center transform per axis, so the camera moves faster or
 * slower than its input around that point.
 */
using UnityEngine;

namespace VelveZo.CameraChain
{
	public class CameraNodeParallax : CameraNode
	{
		public Transform centerPoint;
		public float scaleX = 1;
		public float scaleY = 1;
		public float scaleZ = 1;

		public Vector3 scaleFromCenter
		{
			get
			{
				return new Vector3(scaleX, scaleY, scaleZ);
			}
		}

		protected override Vector3 UpdatePosition(Vector3 inputPosition, Vector3 recordedPosition, float delta)
		{
			if(centerPoint != null)
			{
				// With center (0, 0, 0), input (10, 4, 0) and scale (0.5, 1, 1), the result is (5,
				// 4, 0).
				return centerPoint.transform.position + Vector3.Scale(inputPosition - centerPoint.transform.position, scaleFromCenter);
			}
			else
			{
				return inputPosition;
			}
		}
	}
}
