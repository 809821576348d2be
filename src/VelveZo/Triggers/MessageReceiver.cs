using UnityEngine;
//this is kind of a strange class because Unity's expectations for how I wanted to do this were not programmer friendly
namespace VelveZo.Triggers
{
	public class MessageReceiver : VelveZoBaseEventReceiver
	{
		UnityEngine.Events.UnityAction _action = null;

		bool _atomicLock = false;

		public void Bind(UnityEngine.Events.UnityAction action)
		{
			// Only the first Bind takes effect; later calls are logged and ignored.
			if(_action != null) {
				Debug.LogError("Trying to bind a bound receiver! Only the owner should bind its own receiver.");
				return;
			}

			_action = action;
		}

		public void Execute()
		{
			_atomicLock = true;
			// Calling Execute before Bind throws, since _action is still null.
			_action.Invoke();
			_atomicLock = false;
		}
	}
}
