/*
 * Event-system handler interface that receives a parameterless HasChanged notification.
 */
using UnityEngine.EventSystems;

public interface IHasChanged : IEventSystemHandler
{
	void HasChanged();
}
