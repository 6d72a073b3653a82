// Stand-in for Unity's 2D physics value types and small classes: RaycastHit2D, ColliderDistance2D, Collision2D, ContactPoint2D, PhysicsMaterial2D, PointEffector2D, and the 3D Collision one script names.
namespace UnityEngine
{
	public struct RaycastHit2D
	{
		public Collider2D collider { get; set; }
		public Vector2 point { get; set; }
		public Vector2 normal { get; set; }
		public float distance { get; set; }
		public float fraction { get; set; }
		public Transform transform => collider != null ? collider.transform : null;
		public Rigidbody2D rigidbody => collider != null ? collider.attachedRigidbody : null;
		public static implicit operator bool(RaycastHit2D hit) => hit.collider != null;
	}

	public struct ColliderDistance2D
	{
		public float distance { get; set; }
		public Vector2 normal { get; set; }
		public Vector2 pointA { get; set; }
		public Vector2 pointB { get; set; }
		public bool isValid { get; set; }
		public bool isOverlapped => distance < 0;
	}

	public struct ContactPoint2D
	{
		public Vector2 point { get; internal set; }
		public Vector2 normal { get; internal set; }
		public Vector2 relativeVelocity { get; internal set; }
		public Collider2D collider { get; internal set; }
		public Collider2D otherCollider { get; internal set; }
	}

	public class Collision2D
	{
		internal ContactPoint2D[] points = new ContactPoint2D[0];
		public Collider2D collider { get; internal set; }
		public Collider2D otherCollider { get; internal set; }
		public Rigidbody2D rigidbody => collider != null ? collider.attachedRigidbody : null;
		public Rigidbody2D otherRigidbody => otherCollider != null ? otherCollider.attachedRigidbody : null;
		public GameObject gameObject => rigidbody != null ? rigidbody.gameObject : collider != null ? collider.gameObject : null;
		public Transform transform => gameObject != null ? gameObject.transform : null;
		public Vector2 relativeVelocity { get; internal set; }
		public ContactPoint2D[] contacts => (ContactPoint2D[])points.Clone();
		public int contactCount => points.Length;
		public int GetContacts(ContactPoint2D[] contacts) { int n = System.Math.Min(contacts.Length, points.Length); System.Array.Copy(points, contacts, n); return n; }
	}

	public class PhysicsMaterial2D : Object
	{
		public float friction { get; set; } = 0.4f;
		public float bounciness { get; set; }
		public PhysicsMaterial2D() { }
		public PhysicsMaterial2D(string name) { this.name = name; }
	}

	public enum EffectorForceMode2D { Constant = 0, InverseLinear = 1, InverseSquared = 2 }

	public class Effector2D : Behaviour
	{
		public bool useColliderMask { get; set; } = true;
		public int colliderMask { get; set; } = -1;
	}

	public class PointEffector2D : Effector2D
	{
		public PointEffector2D() { Physics2D.Register(this); }
		public float forceMagnitude { get; set; }
		public float forceVariation { get; set; }
		public float distanceScale { get; set; } = 1;
		public EffectorForceMode2D forceMode { get; set; }
	}

	// The 3D collision types: Unity's 2D physics never sends them; one script declares an OnCollisionEnter(Collision) handler.
	public class Collider : Component { }

	public class Collision
	{
		public Collider collider { get; internal set; }
		/// <summary>
		/// This stub takes the GameObject and the transform below from the collider alone. Unity's
		/// Collision gives those of the attached Rigidbody when there is one, as Collision2D above
		/// does.
		/// </summary>
		public GameObject gameObject => collider != null ? collider.gameObject : null;
		public Transform transform => collider != null ? collider.transform : null;
		public Vector3 relativeVelocity { get; internal set; }
	}
}
