/*
 * Keeps the camera inside a rectangle so the view does not show past its edges.
 */
using UnityEngine;

namespace VelveZo.CameraChain
{
	public class CameraNodeBounds : CameraNode {

		public float minX = -200;
		public float maxX = 200;

		public float minY = -200;
		public float maxY = 200;

		public Rect boundsRect
		{
			get
			{
				// With the defaults this is a 400 by 400 rect starting at (-200, -200).
				return new Rect(minX, minY, maxX-minX, maxY-minY);
			}
		}

		public override bool simulateInEditor { get { return true; } }

		override protected Vector3 UpdatePosition(Vector3 inputPosition, Vector3 recordedPosition, float delta)
		{
			// Twice the half-extents is the full view width and height, which is taken off the
			// rect before the input point is constrained to it.
			Rect bounds = boundsRect.ShrinkTowardsCenter(cameraRig.orthSizeVector * 2f);
			Vector3 pos = bounds.ConstrainPointToRect(inputPosition);
			return pos;
		}

		/// <summary>
		/// Draws the four edges at z 0 in translucent green.
		/// </summary>
		protected override void DrawGizmo ()
		{
			float alpha = 0.25f;
			Gizmos.color = new Color(0.25f, 1f, 0.25f, alpha);
			Gizmos.DrawLine(new Vector3(minX,minY,0), new Vector3(minX,maxY,0));
			Gizmos.DrawLine(new Vector3(minX,minY,0), new Vector3(maxX,minY,0));
			
			Gizmos.DrawLine(new Vector3(maxX,maxY,0), new Vector3(minX,maxY,0));
			Gizmos.DrawLine(new Vector3(maxX,maxY,0), new Vector3(maxX,minY,0));
		}
	}
}
