using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace VelveZo.Triggers
{
	public class SequenceSplitter : EventSender
	{
		public List<MessageEvent> sequence;
		public bool repeatFinal = false;
		int _sequencePosition = 0;

		public override List<VelveZoBaseEvent> senders
		{
			get {
				List<VelveZoBaseEvent> send = new List<VelveZoBaseEvent>();
				foreach(MessageEvent e in sequence) {
					send.Add(e);
				}
				return send;
			}
		}

		//this is shorthand way to invoke Procces where you just want to set the seqPos dircetly in the event
		public void SetSequencePosition(int seqPos)
		{
			// Negative positions clamp to 0. Positions past the end are kept and behave as a
			// finished sequence.
			_sequencePosition = Mathf.Max(0, seqPos);
		}

		private void Process()
		{
			// Each call fires the next event once. After the last one, the final event fires again
			// only when repeatFinal is set. An empty sequence does nothing.
			if(_sequencePosition < sequence.Count) {
				sequence[_sequencePosition].Trigger();
				_sequencePosition++;
			} else if(repeatFinal && sequence.Count > 0) {
				sequence[sequence.Count - 1].Trigger();
			}
		}
	}
}
