// Stand-in for Unity's Rigidbody2D and its enums: velocity, gravity and forces, integrated by Physics2D's fixed step.
using System;

namespace UnityEngine
{
	public enum RigidbodyType2D { Dynamic = 0, Kinematic = 1, Static = 2 }
	[Flags] public enum RigidbodyConstraints2D { None = 0, FreezePositionX = 1, FreezePositionY = 2, FreezePosition = 3, FreezeRotation = 4, FreezeAll = 7 }
	public enum CollisionDetectionMode2D { None = 0, Discrete = 0, Continuous = 1 }
	public enum RigidbodyInterpolation2D { None = 0, Interpolate = 1, Extrapolate = 2 }

	public class Rigidbody2D : Component
	{
		Vector2 v;
		internal Vector2 force, preVelocity;
		internal float torque;
		internal Vector2? movePosition;
		internal float? moveRotation;
		internal bool sleeping;

		public Rigidbody2D() { Physics2D.Register(this); }

		public Vector2 velocity { get => v; set { v = value; sleeping = false; } }
		public float angularVelocity { get; set; }
		public float gravityScale { get; set; } = 1;
		public float mass { get; set; } = 1;
		public float drag { get; set; }
		public float angularDrag { get; set; } = 0.05f;
		public RigidbodyType2D bodyType { get; set; }
		public bool isKinematic { get => bodyType == RigidbodyType2D.Kinematic; set => bodyType = value ? RigidbodyType2D.Kinematic : RigidbodyType2D.Dynamic; }
		public RigidbodyConstraints2D constraints { get; set; }
		public bool freezeRotation
		{
			get => (constraints & RigidbodyConstraints2D.FreezeRotation) != 0;
			set => constraints = value ? constraints | RigidbodyConstraints2D.FreezeRotation : constraints & ~RigidbodyConstraints2D.FreezeRotation;
		}
		public bool simulated { get; set; } = true;
		public PhysicsMaterial2D sharedMaterial { get; set; }
		public CollisionDetectionMode2D collisionDetectionMode { get; set; }
		public RigidbodyInterpolation2D interpolation { get; set; }

		public Vector2 position { get => transform.position; set => transform.position = new Vector3(value.x, value.y, transform.position.z); }
		public float rotation { get => transform.eulerAngles.z; set { Vector3 e = transform.eulerAngles; transform.eulerAngles = new Vector3(e.x, e.y, value); } }

		public void AddForce(Vector2 force, ForceMode2D mode = ForceMode2D.Force)
		{
			if (bodyType != RigidbodyType2D.Dynamic) return;
			if (mode == ForceMode2D.Impulse) v += force / Mathf.Max(mass, 1e-4f); else this.force += force;
			sleeping = false;
		}

		public void AddTorque(float torque, ForceMode2D mode = ForceMode2D.Force)
		{
			if (bodyType != RigidbodyType2D.Dynamic) return;
			// An impulse torque here changes angularVelocity by torque divided by mass, whereas
			// Unity divides it by the body's rotational inertia, which also depends on the shapes
			// of its colliders.
			if (mode == ForceMode2D.Impulse) angularVelocity += torque / Mathf.Max(mass, 1e-4f); else this.torque += torque;
			sleeping = false;
		}

		public void MovePosition(Vector2 position) => movePosition = position;
		public void MoveRotation(float angle) => moveRotation = angle;
		public bool IsSleeping() => sleeping;
		public void Sleep() => sleeping = true;
		public void WakeUp() => sleeping = false;

		public bool IsTouching(Collider2D collider)
		{
			foreach (var c in GetComponentsInChildren<Collider2D>())
				if (c.attachedRigidbody == this && Physics2D.IsTouching(c, collider)) return true;
			return false;
		}

		public bool IsTouchingLayers(int layerMask = Physics2D.AllLayers)
		{
			foreach (var c in GetComponentsInChildren<Collider2D>())
				if (c.attachedRigidbody == this && Physics2D.IsTouchingLayers(c, layerMask)) return true;
			return false;
		}
	}
}
