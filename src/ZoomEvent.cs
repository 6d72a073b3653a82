using UnityEngine.Events;

/// <summary>
/// ZoomHandler's zoom notification, carrying the zoom value.
/// </summary>
[System.Serializable]
public class ZoomEvent : UnityEvent<float>
{
}
