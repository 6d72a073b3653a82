using UnityEngine;

namespace MoreMountains.CorgiEngine
{
	/// <summary>
	/// A projectile flying straight along its direction, destroyed after TimeToLive seconds.
	/// </summary>
	public class SimpleProjectile : Projectile
	{
		public float TimeToLive = 3f;

		protected virtual void Start()
		{
		}

		protected virtual void Update()
		{
			// A stuck cookie waits for its own fuse.
			if (stuck)
			{
				return;
			}
			TimeToLive -= Time.deltaTime;
			if (TimeToLive <= 0)
			{
				DestroyProjectile();
				return;
			}
			transform.Translate(Direction * ((Mathf.Abs(InitialVelocity.x) + Speed) * Time.deltaTime), Space.World);
		}
	}
}
