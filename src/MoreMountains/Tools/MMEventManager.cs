using System;

namespace MoreMountains.Tools
{
	/// <summary>
	/// A global event bus keyed by name: TriggerEvent tells every subscriber the event's name.
	/// </summary>
	public static class MMEventManager
	{
		public static event Action<string> OnEvent;

		public static void TriggerEvent(string eventName)
		{
			OnEvent?.Invoke(eventName);
		}
	}
}
