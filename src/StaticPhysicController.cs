using UnityEngine;

/// <summary>
/// Physic Controller for all staticly.
/// </summary>
[RequireComponent(typeof(Rigidbody2D))]
public class StaticPhysicController : BasePhysicController
{

}
