using UnityEngine;

/// <summary>
/// Marks a weapon pickup; IABehaviour.GetHoldableObjects does not treat it as a holdable object.
/// </summary>
public class WeaponUpgrade : MonoBehaviour
{
}
