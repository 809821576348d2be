/*
 * Component exposing three message events, for enter, stay and exit, which fires the enter event
 * once when it starts.
 */
using VelveZo.ZoneManagement;
using UnityEngine;
using System.Collections.Generic;

namespace VelveZo.Triggers
{

	public class BoxTrigger : EventSender
	{
		[HideInInspector]
		[SerializeField]
		MessageEvent OnEnter;
		[HideInInspector]
		[SerializeField]
		MessageEvent OnStay;
		[HideInInspector]
		[SerializeField]
		MessageEvent OnExit;

		public override List<VelveZoBaseEvent> senders
		{
			get
			{
				List<VelveZoBaseEvent> ret = new List<VelveZoBaseEvent>();
				ret.Add(OnEnter);
				ret.Add(OnStay);
				ret.Add(OnExit);
				return ret;
			}
		}

		/// <summary>
		/// Gives each event its name, this component as owner, and a display offset stepping down
		/// by 25 units; Reset calls this so a newly added component is set up too.
		/// </summary>
		private void OnValidate() {
			OnEnter.SetOwnerInfo("OnEnter", this, new Vector3(25f, 0f, 0f));
			OnStay.SetOwnerInfo("OnStay", this, new Vector3(25, -25f, 0f));
			OnExit.SetOwnerInfo("OnExit", this, new Vector3(25, -50f, 0f));
		}

		private void Reset()
		{
			OnValidate();
		}


		void Start()
		{
			OnEnter.Trigger();
		}
	}
}
