/*
 * Base for components exposing input receivers, which subclasses create with CreateInputs and bind
 * handlers to with BindInputs.
 */
using System.Collections.Generic;
using UnityEngine;

namespace VelveZo.Triggers
{
	public abstract class EventReceiver : MonoBehaviour
	{
		public abstract List<VelveZoBaseEventReceiver> receivers { get; }

		public abstract void BindInputs();

		public abstract void CreateInputs();
	}
}
