/*
 * Sample receiver with one input, In, that logs a message when executed. OnValidate creates the
 * receiver asset if it is missing, and Awake binds Process to it, so Execute on In logs.
 */
using System.Collections.Generic;
using UnityEngine;

namespace VelveZo.Triggers
{
	public class TestReceiver : EventReceiver
	{
		[HideInInspector]
		[SerializeField]
		MessageReceiver In;

		public override List<VelveZoBaseEventReceiver> receivers
		{
			get
			{
				List<VelveZoBaseEventReceiver> ret = new List<VelveZoBaseEventReceiver>();
				ret.Add(In);

				return ret;
			}
		}

		void Awake()
		{
			BindInputs();
		}

		void OnValidate()
		{
			CreateInputs();
		}

		public override void BindInputs()
		{
			In.Bind(Process);
		}

		/// <summary>
		/// Creates only when missing, so repeated validation keeps the same receiver and whatever
		/// events point at it.
		/// </summary>
		public override void CreateInputs()
		{
			//I really don't like this - but no other real way to get this done?
			if(In == null) {
				In = ScriptableObject.CreateInstance<MessageReceiver>();
				In.name = "In";
				In.SetOwnerMetadata(this, new Vector3(-26, 0, 0));
			}
		}

		private void Process()
		{
			Debug.Log("Trigger called!");
		}
	}
}
