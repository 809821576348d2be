/*
 * The rig that activated last owns the main camera. In LateUpdate it runs its ordered list of
 * CameraNode objects, feeding each one the previous one's packed position (z is the orthographic
 * size when zIsOrtho is set). The nodes are not Unity-serialized directly; each is stored as a
 * JSON string, and Unity object references are kept in two parallel lists that map random ids to
 * objects. Transitions carry over the outgoing rig's position and velocity, and a static lock
 * blocks all of them.
 */
using UnityEngine;
using System.Collections.Generic;
using MiniJSON;
using System;

namespace VelveZo.CameraChain
{
	public class CameraRig : Triggerable, ISerializationCallbackReceiver, IUnityObjectReference
	{
		public PlayerSpawnPoint useAsMenuBGForSpawn;
		public bool useAsMenuBG = false;

		#region Singleton control
		private Camera _cam;

		static CameraRig _current = null;

		private const float ZPOS_IF_ORTHO = -50;

		[Tooltip("Interpret Z as orthographic size?")]
		public bool zIsOrtho = true;

		[Tooltip("Default orthographic size")]
		public float zoom = 10;

		private static bool _lockCamera = false;
		public static bool isLocked
		{
			get
			{
				return _lockCamera;
			}
		}

		public static event MessageDelegate onAfterCameraUpdate;

		// UnityObject References for flat serialization
		[SerializeField, HideInInspector]
		private List<string> _json				= new List<string>();
		
		/// <summary>
		/// Parallel to _objectRefIDs: the object at index i has the id at index i. Both are saved
		/// next to the per-node JSON strings.
		/// </summary>
		[HideInInspector, SerializeField]
		private List<UnityEngine.Object> _objectRefList = new List<UnityEngine.Object>();
		
		[HideInInspector, SerializeField]
		private List<int> _objectRefIDs			= new List<int>();
		
		private List<CameraNode> _nodes = new List<CameraNode>();
		
		public List<CameraNode> nodes { get { return _nodes; } }
		
		Vector3 _velocity = Vector3.zero;
		/// <summary>
		/// Shared across transitions and read by CameraNodeVelocity on reset.
		/// </summary>
		public Vector3 velocity { get { return _velocity; } set { _velocity = value; } }

		public static CameraRig current { get { return _current; } } 
		#endregion

		public Vector2 orthSizeVector
		{
			get
			{
				if(_cam == null) return Vector2.zero;
				// The aspect is capped at 16:9, so a size of 10 on a 21:9 view still gives a
				// half-width of 17.78 rather than 23.33.
				return new Vector2(_cam.orthographicSize * Mathf.Min(_cam.aspect, 16f/9f), _cam.orthographicSize);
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
			set
			{
				Vector3 pos = value;
				if(zIsOrtho)
				{
					orthSize = pos.z;
					pos.z = ZPOS_IF_ORTHO;
				}

				transform.position = pos;
			}
		}

		private void OnLevelWasLoaded(int level)
		{
			// Loading a new level clears any camera lock.
			_lockCamera = false;
		}
		
		void Awake()
		{
			// Must be set before the loop, because nodes such as CameraNodeInitialPos read
			// camPosition, which reads the camera's size.
			_cam = Camera.main;

			foreach(CameraNode node in _nodes)
			{
				node.OnAwake();
			}
		}

		private void Start()
		{
			
		}

		#region Serialization
		public void OnBeforeSerialize()
		{
			_json.Clear();
			
			foreach(CameraNode node in _nodes)
			{
				// The list order of these strings becomes the pipeline order after loading.
				_json.Add(node.Serialize());
			}
		}
		
		public void OnAfterDeserialize()
		{
			_nodes.Clear();
			foreach(string line in _json)
			{
				CameraNode node = (CameraNode)SoftSerializableObject.Deserialize(line, this);
				// Without this call, the rig reference stays null for nodes that use cameraRig.
				node.SetCameraController(this);
				_nodes.Add(node);
			}
		}

		public T GetNode<T>() where T : CameraNode
		{
			foreach(CameraNode node in _nodes)
			{
				// Subclasses match too; the first match in list order wins, and null means there
				// is no match.
				if(typeof(T).IsAssignableFrom(node.GetType()))
				{
					return (T)node;
				}
			}
			return null;
		}

		// IUnityObjectReference
		public UnityEngine.Object GetObjectReference(int id)
		{
			// Ids with no entry, including the -1 stored for null objects, resolve to null.
			int index = _objectRefIDs.IndexOf(id);
			
			if(index >= 0 && index < _objectRefList.Count)
			{
				return _objectRefList[index];
			}
			else
			{
				return null;
			}
		}
		
		public int AddObjectReference(UnityEngine.Object obj)
		{
			// An object that is already registered keeps its existing id.
			if(obj != null && !_objectRefList.Contains(obj))
			{
				_objectRefList.Add(obj);
				_objectRefIDs.Add(GetNewID());
			}
			if(obj == null) return -1;
			return _objectRefIDs[_objectRefList.IndexOf(obj)];
		}
		
		private int GetNewID()
		{
			// The upper bound is exclusive, so ids run from 1 to 999998 and never collide with -1.
			int randomID = UnityEngine.Random.Range(1, 999999);
			while(_objectRefIDs.Contains(randomID))
			{
				randomID = UnityEngine.Random.Range(1, 999999);
			}
			return randomID;
		}
		#endregion

		public static void LockCamera(bool on)
		{
			_lockCamera = on;
		}

		public void TransitionTo()
		{
			if(_lockCamera) return;
			if(_current != null)
			{
				// Copying the velocity before ResetTo lets velocity nodes pick it up in OnReset.
				velocity = _current.velocity;
				ResetTo(_current.camPosition);
			}
			else
			{
				// With no active rig there is nothing to continue from, so the nodes run instantly
				// instead.
				SnapToTarget();
			}

			Activate();
		}

		public void CutTo()
		{
			if(_lockCamera) return;
			velocity = Vector3.zero;
			SnapToTarget();
			Activate();
		}

		public void CutToAt(Vector3 pos)
		{
			if(_lockCamera) return;

			velocity = Vector3.zero;
			ResetTo(pos);
			Activate();
		}

		void Activate()
		{
			_cam.transform.parent = this.transform;
			_cam.transform.localPosition = Vector3.zero;
			_cam.transform.localRotation = Quaternion.identity;

			_cam.GetComponent<Animator>().CrossFade("Shake", 0.5f);

			_current = this;

			for(int i = 0; i < _nodes.Count; ++i)
			{
				_nodes[i].OnActivated();
			}
		}

		protected override void OnTriggered (TriggerState state)
		{
			if(state == TriggerState.Entered)
			{
				TransitionTo();
			}
			else if(state == TriggerState.Stayed)
			{
				// Lets a rig reclaim the camera while its trigger is still occupied after another
				// rig has taken over.
				if(_current != this)
				{
					TransitionTo();
				}
			}
		}

		void Reset()
		{
			for(int i = 0; i < _nodes.Count; ++i)
			{
				_nodes[i].ResetTo(camPosition);
			}
		}

		void ResetTo(Vector3 pos)
		{
			// Nodes are given the value read back after setting it.
			camPosition = pos;
			
			for(int i = 0; i < _nodes.Count; ++i)
			{
				_nodes[i].ResetTo(camPosition);
			}
		}

		void SnapToTarget()
		{
			UpdatePositionImmediate();

			// Fires at once so listeners see the snapped position without waiting for LateUpdate.
			if(onAfterCameraUpdate != null)
			{
				onAfterCameraUpdate();
			}
		}

		void LateUpdate()
		{
			if(_current == this)
			{
				UpdatePosition(Time.deltaTime);
				if(onAfterCameraUpdate != null)
				{
					onAfterCameraUpdate();
				}
			}
		}
		
		public void UpdateCameraRef()
		{
			_cam = GetComponentInChildren<Camera>();
		}
		
		public void UpdatePosition(float delta)
		{
			Vector3 pos = camPosition;

			if(zIsOrtho)
			{
				// Resetting z to zoom every frame makes zoom-changing nodes act on the default
				// value. With zoom 10, a letterbox offset of 1 gives 9 every frame, not 9, then 8,
				// then 7.
				pos.z = zoom;
			}

			for(int i = 0; i < _nodes.Count; ++i)
			{
				if(!_nodes[i].enabled) continue;
				if(!Application.isPlaying && !_nodes[i].simulateInEditor) continue;

				pos = _nodes[i].GetNewPosition(pos, delta);
			}

			camPosition = pos;
		}

		public void UpdatePositionImmediate()
		{
			Vector3 pos = camPosition;

			// Also sets the camera size to zoom directly before the nodes run their instant paths.
			_cam.orthographicSize = zoom;
			
			if(zIsOrtho)
			{
				pos.z = zoom;
			}

			for(int i = 0; i < _nodes.Count; ++i)
			{
				if(!_nodes[i].enabled) continue;
				if(!Application.isPlaying && !_nodes[i].simulateInEditor) continue;

				pos = _nodes[i].GetNewImmediatePosition(pos);
			}

			camPosition = pos;
		}
	}
}
