using UnityEngine;

/// <summary>
/// Phycic Controller for rigidbody with Unity Physics.
/// </summary>
[RequireComponent(typeof(Rigidbody2D))]
public class UnityPhysicController : PhysicController
{

}
