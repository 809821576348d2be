/*
 * Drives the main camera from whichever chain is active. Activating a chain parents the camera to
 * it. Each LateUpdate, the active chain feeds its position through every CameraMovement component
 * on the same object, and each one takes the previous one's output. Positions are packed: when
 * zIsOrtho is set, z carries the orthographic size rather than depth. The static current field is
 * shared by all chains, so activating one stops the previous one from updating.
 */
using UnityEngine;

namespace VelveZo.CameraChain
{
	public class CameraMovementChain : Triggerable
	{
		#region Singleton control
		static CameraMovementChain _current = null;
		public static CameraMovementChain current { get { return _current; } } 
		#endregion
		
		CameraMovement[] _movements;

		Camera _cam;

		[Tooltip("Interpret Z as orthographic size?")]
		public bool zIsOrtho = true;

		[Tooltip("Z position, if using orthographic mode.")]
		public float zIfOrtho = -100f;

		public Vector2 orthSizeVector
		{
			get
			{
				if(_cam == null) return Vector2.zero;
				// Half the view size in world units; multiplying before dividing keeps the screen
				// ratio in floating point. A size of 10 at 1920x1080 gives (17.78, 10).
				return new Vector2(_cam.orthographicSize * Screen.width / Screen.height, _cam.orthographicSize);
			}
		}

		public float orthSize
		{
			get
			{
				if(_cam == null) return 10f;
				else return _cam.orthographicSize;
			}
			set
			{
				if(_cam != null) _cam.orthographicSize = value;
			}
		}

		public Vector3 camPosition
		{
			get
			{
				Vector3 pos = transform.position;
				if(zIsOrtho)
				{
					pos.z = orthSize;
				}
				return pos;
			}
			// Unpacks z: setting (3, 4, 12) makes the orthographic size 12 and moves the transform
			// to (3, 4, zIfOrtho).
			set
			{
				Vector3 pos = value;
				if(zIsOrtho)
				{
					orthSize = pos.z;
					pos.z = zIfOrtho;
				}

				transform.position = pos;
			}
		}
		
		void Awake()
		{
			FindMovementComponents();
			_cam = Camera.main;
		}

		public void FindMovementComponents()
		{
			_movements = GetComponents<CameraMovement>();
		}

		public void TransitionTo()
		{
			if(_current != null)
			{
				// Starting from the outgoing chain's packed position lets the movements continue
				// from where the camera already was.
				ResetTo(_current.camPosition);
			}
			else
			{
				ResetTo(_cam.transform.position.xy3() + Vector3.forward * _cam.orthographicSize);
			}

			Activate();
		}

		public void CutTo()
		{
			Reset();
			Activate();
		}

		public void CutToAt(Vector3 pos)
		{
			ResetTo(pos);
			Activate();
		}

		void Activate()
		{
			_cam.transform.parent = this.transform;
			_cam.transform.localPosition = Vector3.zero;
			_cam.transform.localRotation = Quaternion.identity;

			// Requires an Animator on the camera.
			_cam.GetComponent<Animator>().CrossFade("Shake", 0.5f);

			_current = this;

			for(int i = 0; i < _movements.Length; ++i)
			{
				_movements[i].OnActivated();
			}
		}

		protected override void OnTriggered(TriggerState state)
		{
			if(state == TriggerState.Entered)
			{
				Activate();
			}
		}

		public void Reset()
		{
			FindMovementComponents();

			for(int i = 0; i < _movements.Length; ++i)
			{
				_movements[i].ResetTo(camPosition);
			}
		}

		public void ResetTo(Vector3 pos)
		{
			FindMovementComponents();
			// Movements are reset to the value read back, which reflects any part of the set that
			// had no effect, such as the size when no camera is known.
			camPosition = pos;

			for(int i = 0; i < _movements.Length; ++i)
			{
				_movements[i].ResetTo(camPosition);
			}
		}

		void LateUpdate()
		{
			if(_current == this)
			{
				UpdatePosition(Time.deltaTime);
			}
		}

		public void UpdateCameraRef()
		{
			_cam = GetComponentInChildren<Camera>();
		}

		public void UpdatePosition(float delta)
		{
			Vector3 pos = camPosition;

			for(int i = 0; i < _movements.Length; ++i)
			{
				if(!_movements[i].enabled) continue;
				// Outside play mode, only movements that opt in through simulateInEditor are run.
				if(!Application.isPlaying && !_movements[i].simulateInEditor) continue;
				pos = _movements[i].GetNewPosition(pos, delta);
			}

			camPosition = pos;
		}
	}
}
