/*
 * Base asset for an input receiver, recording the owning component and a display offset. It is
 * valid only after SetOwnerMetadata sets an owner, and offset drops the stored z.
 */
using UnityEngine;

namespace VelveZo.Triggers
{
	public abstract class VelveZoBaseEventReceiver : ScriptableObject
	{
		[HideInInspector]
		[SerializeField]
		EventReceiver _owner = null;
	
		[HideInInspector]
		[SerializeField]
		Vector3 _offset = Vector3.zero;

		public EventReceiver owner
		{
			get { return _owner;}
		}

		public Vector2 offset
		{
			get { return _offset; }
		}

		public bool valid
		{
			get { return _owner != null; }
		}

		public void SetOwnerMetadata(EventReceiver own, Vector3 off)
		{
			_owner = own;
			_offset = off;
		}
	}
}
