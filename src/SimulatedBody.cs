using MoreMountains.CorgiEngine;
using UnityEngine;

/// <summary>
/// DynamicBody of an object moved by its CorgiController (PhysicController in SIMULATED mode).
/// Like the controller's own AddForce, a force changes its speed at once; Space.Self is the
/// controller's frame (turned with the object).
/// </summary>
public class SimulatedBody : DynamicBody
{
    CorgiController controller;

    CorgiController Controller
    {
        get
        {
            if (controller == null)
                controller = GetComponent<CorgiController>();
            return controller;
        }
    }

    Quaternion ToLocal { get { return Quaternion.Euler(0f, 0f, -transform.rotation.eulerAngles.z); } }

    protected override Vector2 Velocity { get { return transform.rotation * Controller.Speed; } }

    protected override Vector2 ToWorld(Vector2 force, Space space)
    {
        return space == Space.Self ? (Vector2)(transform.rotation * force) : force;
    }

    protected override void Apply(Vector2 force, ForceMode2D mode, Space space)
    {
        Controller.AddForce(space == Space.Self ? force : (Vector2)(ToLocal * force));
    }

    protected override void AddVelocity(Vector2 worldDelta)
    {
        Controller.AddForce(ToLocal * worldDelta);
    }

    protected override void SetVelocity(Vector2 velocity, Space space)
    {
        Controller.SetForce(velocity, space);
    }

    protected override void StopVelocity(bool horizontal, bool vertical)
    {
        if (horizontal && vertical)
        {
            Controller.SetForce(Vector2.zero);
            return;
        }
        if (horizontal)
            Controller.SetHorizontalForce(0f);
        if (vertical)
            Controller.SetVerticalForce(0f);
    }
}
