using UnityEngine;

/// <summary>
/// DynamicBody of an object moved by Unity physics (PhysicController in UNITY mode). Its forces
/// are world vectors, whatever the Space given.
/// </summary>
public class PhysicBody : DynamicBody
{
    Rigidbody2D body;

    Rigidbody2D Body
    {
        get
        {
            if (body == null)
                body = GetComponent<Rigidbody2D>();
            return body;
        }
    }

    protected override Vector2 Velocity { get { return Body.velocity; } }

    protected override void Apply(Vector2 force, ForceMode2D mode, Space space)
    {
        Body.AddForce(force, mode);
    }

    protected override void AddVelocity(Vector2 worldDelta)
    {
        Body.velocity += worldDelta;
    }

    protected override void SetVelocity(Vector2 velocity, Space space)
    {
        Body.velocity = velocity;
    }

    protected override void StopVelocity(bool horizontal, bool vertical)
    {
        Vector2 v = Body.velocity;
        Body.velocity = new Vector2(horizontal ? 0 : v.x, vertical ? 0 : v.y);
    }
}
