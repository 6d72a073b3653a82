using UnityEngine;

/// <summary>
/// Marks a time pickup; IABehaviour.GetHoldableObjects does not treat it as a holdable object.
/// </summary>
public class TimeModifier : MonoBehaviour
{
}
