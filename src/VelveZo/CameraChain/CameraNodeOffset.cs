/*
 * Adds a fixed offset to the incoming position.
 */
using UnityEngine;

namespace VelveZo.CameraChain
{
	public class CameraNodeOffset : CameraNode
	{
		/// <summary>
		/// Kept as three public floats because only public fields are saved by the node
		/// serialization; the offset property just groups them.
		/// </summary>
		public float offsetX;
		public float offsetY;
		public float offsetZ;

		public Vector3 offset
		{
			get
			{
				return new Vector3(offsetX, offsetY, offsetZ);
			}
			set
			{
				offsetX = value.x;
				offsetY = value.y;
				offsetZ = value.z;
			}
		}

		override protected Vector3 UpdatePosition(Vector3 inputPosition, Vector3 recordedPosition, float delta)
		{
			return inputPosition + offset;
		}
	}
}
