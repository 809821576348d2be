/*
 * Pins the selected axes to the rig's packed position, captured when the rig woke.
 */
using UnityEngine;

namespace VelveZo.CameraChain
{
	public class CameraNodeInitialPos : CameraNode
	{
		private Vector3 _initPos = Vector3.zero;

		public bool x = true;
		public bool y = true;
		public bool z = false;
		
		public override void OnAwake()
		{
			// Runs from CameraRig.Awake after the rig's camera is found, so in packed mode z holds
			// the orthographic size.
			_initPos = cameraRig.camPosition;
		}

		override protected Vector3 UpdatePosition(Vector3 inputPosition, Vector3 recordedPosition, float delta)
		{
			Vector3 pos = inputPosition;
			
			if(x) pos.x = _initPos.x;
			if(y) pos.y = _initPos.y;
			if(z) pos.z = _initPos.z;
			return pos;
		}
	}
}
