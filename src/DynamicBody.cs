using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Force bookkeeping of a physic object, shared by its two movers (PhysicBody over a Rigidbody2D,
/// SimulatedBody over a CorgiController). Each physics step PhysicEvents clears appliedForces,
/// spreads every body's initialForces (the forces it gives off) through the touching bodies in
/// contactList, clears initialForces, then calls KeepForcesGoing, which moves the body by what
/// reached it and emits its constant forces again.
/// </summary>
public abstract class DynamicBody : MonoBehaviour
{
    public static event Action<DynamicBody> OnDynamicBodyCreated;
    public static event Action<DynamicBody> OnDynamicBodyDestroyed;

    /// <summary>
    /// World force acting on the body this step: what the propagation brought it, plus its own
    /// constant forces. PhysicController reads it to judge crushing.
    /// </summary>
    [HideInInspector] public Vector2 appliedForces;
    /// <summary>
    /// World forces the body gave off since the last step, to be passed on to its neighbours.
    /// </summary>
    [HideInInspector] public Vector2 initialForces;
    [HideInInspector] public bool recurciveCheck;
    /// <summary>
    /// Touching bodies, keyed by their instance id.
    /// </summary>
    public Dictionary<int, Neighbour> contactList = new Dictionary<int, Neighbour>();

    public PhysicController dynamicController { get { return GetComponent<PhysicController>(); } }

    /// <summary>
    /// True while a constant force pushes the body, or during the time given with the last added
    /// or set force: PhysicController then leaves its speed undamped.
    /// </summary>
    public bool IsConstantForceApplied { get { return constantForces.Count > 0 || drivenTime > 0; } }

    struct ConstantForce
    {
        public Vector2 force;
        public bool transmit;
        public float maxSpeed;
    }

    readonly List<ConstantForce> constantForces = new List<ConstantForce>();
    float drivenTime;
    bool announced;

    /// <summary>World velocity of the body.</summary>
    protected abstract Vector2 Velocity { get; }
    /// <summary>Pushes the body; a Space.Self force is in the body's own frame.</summary>
    protected abstract void Apply(Vector2 force, ForceMode2D mode, Space space);
    protected abstract void AddVelocity(Vector2 worldDelta);
    protected abstract void SetVelocity(Vector2 velocity, Space space);
    /// <summary>Stops the motion along the body's own x and/or y axis.</summary>
    protected abstract void StopVelocity(bool horizontal, bool vertical);
    protected virtual Vector2 ToWorld(Vector2 force, Space space) { return force; }

    /// <summary>
    /// Announced on the first physics step, once every Start has run, so that PhysicEvents (which
    /// subscribes in its Start) hears it.
    /// </summary>
    protected virtual void FixedUpdate()
    {
        if (announced)
            return;
        announced = true;
        if (OnDynamicBodyCreated != null)
            OnDynamicBodyCreated(this);
    }

    protected virtual void OnDestroy()
    {
        foreach (Neighbour neighbour in contactList.Values)
        {
            if (neighbour.body != null)
                neighbour.body.contactList.Remove(GetInstanceID());
        }
        contactList.Clear();
        if (announced && OnDynamicBodyDestroyed != null)
            OnDynamicBodyDestroyed(this);
    }

    /// <summary>
    /// A force given once. With transmit it is given off instead (initialForces) and reaches this
    /// body and the ones it touches at the next propagation. The body counts as driven for
    /// drivenDuration seconds.
    /// </summary>
    public void AddForce(Vector2 force, ForceMode2D mode, bool transmit, float drivenDuration, Space space)
    {
        if (transmit)
            initialForces += ToWorld(force, space);
        else
            Apply(force, mode, space);
        drivenTime = Mathf.Max(drivenTime, drivenDuration);
    }

    /// <summary>
    /// A force kept going every step until stopped: it speeds the body up along its direction up
    /// to maxSpeed (whatever the mode). With transmit it is given off to the touching bodies instead.
    /// </summary>
    public void AddConstantForce(Vector2 force, ForceMode2D mode, bool transmit, float maxSpeed)
    {
        constantForces.Add(new ConstantForce { force = ToWorld(force, Space.Self), transmit = transmit, maxSpeed = maxSpeed });
    }

    /// <summary>
    /// Drops every force and sets the body's velocity to force; it counts as driven for
    /// drivenDuration seconds.
    /// </summary>
    public void SetForce(Vector2 force, float drivenDuration, Space space = Space.Self)
    {
        StopAllForces();
        SetVelocity(force, space);
        drivenTime = drivenDuration;
    }

    public void StopAllForces()
    {
        constantForces.Clear();
        initialForces = appliedForces = Vector2.zero;
        drivenTime = 0;
        StopVelocity(true, true);
    }

    public void StopAllHorizontalForces()
    {
        StopAxis(true);
    }

    public void StopAllVerticalForces()
    {
        StopAxis(false);
    }

    void StopAxis(bool horizontal)
    {
        Vector2 axis = ToWorld(horizontal ? Vector2.right : Vector2.up, Space.Self);
        for (int i = constantForces.Count - 1; i >= 0; i--)
        {
            ConstantForce c = constantForces[i];
            c.force -= axis * Vector2.Dot(c.force, axis);
            if (c.force.sqrMagnitude < 1e-6f)
                constantForces.RemoveAt(i);
            else
                constantForces[i] = c;
        }
        StopVelocity(horizontal, !horizontal);
    }

    /// <summary>
    /// Called by PhysicEvents after the propagation: moves the body by the forces that reached it
    /// and keeps its constant forces going.
    /// </summary>
    public void KeepForcesGoing()
    {
        if (appliedForces != Vector2.zero)
            Apply(appliedForces, ForceMode2D.Force, Space.World);

        foreach (ConstantForce c in constantForces)
        {
            if (c.transmit)
            {
                initialForces += c.force;
                continue;
            }
            Vector2 direction = c.force.normalized;
            float along = Vector2.Dot(Velocity, direction);
            if (along < c.maxSpeed)
                AddVelocity(direction * (c.maxSpeed - along));
            appliedForces += c.force;
        }

        drivenTime = Mathf.Max(0, drivenTime - Time.fixedDeltaTime);
    }

    /// <summary>
    /// The part of force that goes through a contact whose point lies along normalContact from
    /// the body's centre: its component pushing inward, none if it pushes outward or slides along.
    /// A body's own force comes with normalContact = -force and goes through whole.
    /// </summary>
    public Vector2 MitigateForceTransmission(Vector2 force, Vector2 normalContact)
    {
        if (normalContact == Vector2.zero)
            return force;
        Vector2 inward = -normalContact.normalized;
        float push = Vector2.Dot(force, inward);
        return push > 0 ? inward * push : Vector2.zero;
    }

    protected virtual void OnCollisionEnter2D(Collision2D collision)
    {
        UpdateContact(collision);
    }

    protected virtual void OnCollisionStay2D(Collision2D collision)
    {
        UpdateContact(collision);
    }

    protected virtual void OnCollisionExit2D(Collision2D collision)
    {
        DynamicBody other = collision.collider.GetComponentInParent<DynamicBody>();
        if (other != null)
            contactList.Remove(other.GetInstanceID());
    }

    /// <summary>
    /// The contact is taken as the point of the other collider nearest to this collider's centre
    /// (the middle of the shared side for two boxes side by side), kept relative to the other
    /// collider's centre.
    /// </summary>
    void UpdateContact(Collision2D collision)
    {
        DynamicBody other = collision.collider.GetComponentInParent<DynamicBody>();
        if (other == null || other == this)
            return;
        Bounds bounds = collision.collider.bounds;
        Vector2 point = bounds.ClosestPoint(collision.otherCollider.bounds.center);
        contactList[other.GetInstanceID()] = new Neighbour { body = other, contactMedianePoint = point - (Vector2)bounds.center };
    }
}

/// <summary>
/// A touching body, and where it is touched: contactMedianePoint runs from the centre of body's
/// collider to the contact.
/// </summary>
public class Neighbour
{
    public DynamicBody body;
    public Vector2 contactMedianePoint;
}
