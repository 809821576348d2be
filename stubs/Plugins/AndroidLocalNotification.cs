// Stand-in for the Android local-notification plug-in (global class AndroidLocalNotification),
// which schedules notifications through the Android OS. Own code written from the game's caller
// (FlipperGameState: SendNotification, CancelNotification, NotificationExecuteMode). No
// notification is shown: the class keeps the scheduled ones in a list, as the device's
// notification service would, and records the cancelled ids.

using System.Collections.Generic;
using UnityEngine;

public static class AndroidLocalNotification
{
	public enum NotificationExecuteMode
	{
		Inexact,
		Exact,
		ExactAndAllowWhileIdle,
	}

	/// <summary>One scheduled notification, as it was asked for.</summary>
	public class ScheduledNotification
	{
		public int id;
		/// <summary>Seconds from the call until it is due (the caller passes seconds).</summary>
		public long delay;
		public string title;
		public string message;
		public Color bgColor;
		public bool sound;
		public bool vibrate;
		public bool lights;
		public string bigIcon;
		public NotificationExecuteMode executeMode;
		/// <summary>The wall-clock time it is due.</summary>
		public System.DateTime dueTime;
	}

	/// <summary>The notifications that are scheduled and not cancelled, in the order scheduled.</summary>
	public static readonly List<ScheduledNotification> scheduled = new List<ScheduledNotification>();

	/// <summary>Every id passed to CancelNotification, oldest first.</summary>
	public static readonly List<int> cancelledIds = new List<int>();

	/// <summary>
	/// Schedules a notification delay seconds from now. A notification with the same id replaces
	/// the one scheduled before it, as on Android.
	/// </summary>
	public static void SendNotification(int id, long delay, string title, string message, Color bgColor, bool sound, bool vibrate, bool lights, string bigIcon, NotificationExecuteMode executeMode)
	{
		scheduled.RemoveAll(n => n.id == id);
		scheduled.Add(new ScheduledNotification
		{
			id = id,
			delay = delay,
			title = title,
			message = message,
			bgColor = bgColor,
			sound = sound,
			vibrate = vibrate,
			lights = lights,
			bigIcon = bigIcon,
			executeMode = executeMode,
			dueTime = System.DateTime.Now.AddSeconds(delay),
		});
	}

	/// <summary>Cancels the notification with this id; an unknown id is recorded and changes nothing else.</summary>
	public static void CancelNotification(int id)
	{
		cancelledIds.Add(id);
		scheduled.RemoveAll(n => n.id == id);
	}
}
