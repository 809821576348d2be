/*
 * Base for one step in a camera movement chain. GetNewPosition passes the input position and the
 * step's previous output to UpdatePosition and stores the result as the new recorded position.
 * ResetTo overwrites that state and calls OnReset. The base step returns the input unchanged, and
 * the chain controller on the same object is cached for subclasses.
 */
using UnityEngine;

namespace VelveZo.CameraChain {
	[RequireComponent(typeof(CameraMovementChain))]
	public class CameraMovement:MonoBehaviour {
		private CameraMovementChain _cameraChainController;

		private Vector3 _recordedPosition = Vector3.zero;

		public virtual bool simulateInEditor { get { return false; } }

		public Vector3 recordedPosition { get { return _recordedPosition; } }

		protected CameraMovementChain cameraChainController { get { return _cameraChainController; } }
 
		void Awake(){ 
			_cameraChainController = GetComponent<CameraMovementChain>();
		}

		/// <summary>
		/// Rebinding in OnValidate and Reset keeps the reference set in the editor, where Awake may
		/// not have run.
		/// </summary>
		void OnValidate(){
			_cameraChainController = GetComponent<CameraMovementChain>();
		}

		void Reset(){ 
			_cameraChainController = GetComponent<CameraMovementChain>();
		}

		void Update() {
		}

		public void ResetTo(Vector3 pos) {
			_recordedPosition = pos;
			OnReset();
		}

		public Vector3 GetNewPosition(Vector3 inputPosition, float delta) {
			_recordedPosition = UpdatePosition(inputPosition, _recordedPosition, delta);
			return _recordedPosition;
		}

		protected virtual Vector3 UpdatePosition(Vector3 inputPosition, Vector3 recordedPosition, float delta) {
			return inputPosition;
		}

		public virtual void OnActivated() {
		}

		protected virtual void OnReset() {
		}

		protected virtual void DrawGizmo() {
		}
	}
}
