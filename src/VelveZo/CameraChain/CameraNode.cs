/*
 * Base for one step of a CameraRig's position pipeline. The rig passes a packed position in and
 * takes the returned one out, and each node keeps its own last output as recordedPosition. Nodes
 * are plain serializable objects rather than components. Only public fields such as enabled are
 * persisted; the rig reference and the recorded position are set again after loading.
 */
using System;
using UnityEngine;

namespace VelveZo.CameraChain
{
	public class CameraNode : SoftSerializableObject
	{
		private CameraRig _cameraRig;

		public bool enabled = true;

		private Vector3 _recordedPosition = Vector3.zero;
		private string _name = string.Empty;
		
		public CameraNode()
		{
			// Strips the namespace, so "VelveZo.CameraChain.CameraNodeBounds" becomes
			// "CameraNodeBounds".
			_name = base.GetType().ToString();
			if(_name.Contains("."))
			{
				_name = _name.Substring(_name.LastIndexOf(".")+1);
			}
		}

		public virtual bool simulateInEditor { get { return false; } }

		public Vector3 recordedPosition { get { return _recordedPosition; } }
		/// <summary>
		/// Null until SetCameraController is called, and subclasses that read it depend on that
		/// call.
		/// </summary>
		protected CameraRig cameraRig { get { return _cameraRig; } }
		public string name { get { return _name; } }

		public virtual void OnAwake() { }

		#region Setters

		public void SetCameraController(CameraRig rig)
		{
			_cameraRig = rig;
		}

		public void ResetTo(Vector3 pos)
		{
			_recordedPosition = pos;
			OnReset();
		}

		public Vector3 GetNewPosition(Vector3 inputPosition, float delta)
		{
			// Storing the result makes it the recordedPosition argument on the next call.
			_recordedPosition = UpdatePosition(inputPosition, _recordedPosition, delta);
			return _recordedPosition;
		}

		public Vector3 GetNewImmediatePosition(Vector3 inputPosition)
		{
			_recordedPosition = UpdatePositionImmediate(inputPosition, _recordedPosition);
			return _recordedPosition;
		}

		protected virtual Vector3 UpdatePosition(Vector3 inputPosition, Vector3 recordedPosition, float delta)
		{
			return inputPosition;
		}

		protected virtual Vector3 UpdatePositionImmediate(Vector3 inputPosition, Vector3 recordedPosition)
		{
			// By default, an instant update is a normal update with zero elapsed time.
			return UpdatePosition(inputPosition, recordedPosition, 0);
		}
		#endregion

		public virtual void OnActivated() { }

		protected virtual void OnReset() { }

		protected virtual void DrawGizmo() { }
	}
}
