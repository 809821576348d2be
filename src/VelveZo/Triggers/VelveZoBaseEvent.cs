/*
 * Shared base for outgoing events, holding the owning sender, a display offset and a name, all set
 * by SetOwnerInfo. An event counts as valid only once it has an owner, and subclasses supply
 * receiver listing and connection.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace VelveZo.Triggers
{
	[Serializable]
	public abstract class VelveZoBaseEvent
	{
		[HideInInspector]
		[SerializeField]
		EventSender _owner = null;

		[SerializeField]
		[HideInInspector]
		Vector3 _offset = Vector3.zero;
		[SerializeField]
		[HideInInspector]
		string _name = "unnamed";

		public EventSender owner { get { return _owner; } }

		/// <summary>
		/// Converts the stored Vector3, dropping z.
		/// </summary>
		public Vector2 offset { get { return _offset; } }
		public string name { get { return _name; } }

		public bool valid { get { return _owner != null; } }

		public void SetOwnerInfo(string nam, EventSender own, Vector3 off)
		{
			_name = nam;
			_owner = own;
			_offset = off;
		}


		public abstract List<VelveZoBaseEventReceiver> GetAllReceivers();

		//I really don't see a way to do this better
		public abstract void Connect(VelveZoBaseEventReceiver receiver);
	}
}
