/*
 * A serializable outgoing event whose Trigger calls Execute on each target receiver in list order.
 */
using System.Collections.Generic;
using UnityEngine;

namespace VelveZo.Triggers
{
	[System.Serializable]
	public class MessageEvent : VelveZoBaseEvent
	{
		public List<MessageReceiver> targets = new List<MessageReceiver>();
		
		public void Trigger()
		{
			foreach(MessageReceiver messageReceiver in targets) {
				messageReceiver.Execute();
			}
		}

		public override List<VelveZoBaseEventReceiver> GetAllReceivers()
		{
			List<VelveZoBaseEventReceiver> receivers = new List<VelveZoBaseEventReceiver>();
			foreach(MessageReceiver mr in targets) {
				receivers.Add(mr);
			}
			return receivers;
		}

		/// <summary>
		/// The receiver must be a MessageReceiver for the cast, and one already in the list is not
		/// added again.
		/// </summary>
		public override void Connect(VelveZoBaseEventReceiver receiver)
		{
			MessageReceiver mr = (MessageReceiver)receiver;
			if(!targets.Contains(mr)) {
				targets.Add(mr);
			}
		}
	}
}
