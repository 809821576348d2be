/*
 * Base for components that expose outgoing events through senders.
 */
using System.Collections.Generic;
using UnityEngine;

namespace VelveZo.Triggers
{
	public abstract class EventSender : MonoBehaviour
	{
		public abstract List<VelveZoBaseEvent> senders { get; }
	}
}
