using System.Collections.Generic;
using UnityEngine;

namespace MoreMountains.CorgiEngine
{
	/// <summary>
	/// A shot. Its subclass moves it; this part handles hits (Physics2D trigger messages): it
	/// damages the CanTakeDamage it touches, except its owner and the ignored ones, and is
	/// destroyed on any solid hit. Triggers without health and "noShootable" objects let it pass.
	/// An explosive cookie sticks to what it hits instead and explodes by itself.
	/// </summary>
	public abstract class Projectile : MonoBehaviour
	{
		public float Speed = 10f;
		public int Damage = 1;
		/// Spawned by the shooter at the muzzle.
		public GameObject ShootEffect;
		/// Spawned where the projectile is destroyed.
		public GameObject DestroyedEffect;
		[HideInInspector] public EnemyBehavior.AttackType attackType;

		public GameObject Owner { get; protected set; }
		public Vector2 Direction { get; set; }
		public Vector2 InitialVelocity { get; protected set; }

		readonly List<CanTakeDamage> ignored = new List<CanTakeDamage>();
		protected bool stuck;

		public void Initialize(GameObject owner, Vector2 direction, Vector2 initialVelocity)
		{
			Owner = owner;
			Direction = direction;
			InitialVelocity = initialVelocity;
		}

		public void AddIgnore(CanTakeDamage target)
		{
			if (target != null)
			{
				ignored.Add(target);
			}
		}

		protected virtual void OnTriggerEnter2D(Collider2D collider)
		{
			if (stuck || collider.CompareTag("noShootable"))
			{
				return;
			}
			if (Owner != null && (collider.transform.IsChildOf(Owner.transform) || Owner.transform.IsChildOf(collider.transform)))
			{
				return;
			}
			CanTakeDamage target = collider.GetComponentInParent<CanTakeDamage>();
			if (target != null && ignored.Contains(target))
			{
				return;
			}
			if (target == null && collider.isTrigger)
			{
				return;
			}

			ExplosiveCookie cookie = GetComponent<ExplosiveCookie>();
			if (cookie != null)
			{
				Stick(cookie, collider.transform);
				return;
			}
			CharacterBehavior player = target as CharacterBehavior;
			if (target != null && (player == null || !player.IsInvicible))
			{
				target.TakeDamage(Damage, gameObject);
			}
			DestroyProjectile();
		}

		void Stick(ExplosiveCookie cookie, Transform to)
		{
			stuck = cookie.isSticked = true;
			Speed = 0f;
			Direction = InitialVelocity = Vector2.zero;
			Rigidbody2D body = GetComponent<Rigidbody2D>();
			if (body != null)
			{
				body.velocity = Vector2.zero;
				body.bodyType = RigidbodyType2D.Kinematic;
			}
			transform.SetParent(to, true);
		}

		public virtual void DestroyProjectile()
		{
			if (DestroyedEffect != null)
			{
				Instantiate(DestroyedEffect, transform.position, transform.rotation);
			}
			Destroy(gameObject);
		}
	}
}
