/*
 * Zooms in while the letterbox is shown by lowering the packed orthographic size, easing in and
 * out at speed units per second.
 */
using UnityEngine;

namespace VelveZo.CameraChain
{
	public class CameraNodeLetterboxZoom : CameraNode
	{
		private float _current = 0f;

		public float amount = 1f;
		public float speed = 1f;

		override protected Vector3 UpdatePosition(Vector3 inputPosition, Vector3 recordedPosition, float delta)
		{
			if(Letterbox.main.isEnabled)
			{
				// Steps by Time.deltaTime rather than delta, so with amount 1 and speed 1 the full
				// zoom is reached after one second.
				_current = Mathf.MoveTowards(_current, amount, Time.deltaTime*speed);
			}
			else
			{
				_current = Mathf.MoveTowards(_current, 0, Time.deltaTime*speed);
			}

			Vector3 pos = inputPosition;
			if(cameraRig.zIsOrtho)
			{
				pos.z -= _current;
			}
			return pos;
		}
	}
}
