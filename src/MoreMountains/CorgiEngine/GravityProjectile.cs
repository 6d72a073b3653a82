using UnityEngine;
using MoreMountains.CorgiEngine;

namespace MoreMountains.CorgiEngine
{
	/// <summary>
	/// A class used to control projectiles affected by gravity
	/// </summary>
	public class GravityProjectile : SimpleProjectile
	{
        float speedDrop = 0;
		[SerializeField] protected float gravity = 5f;

		/// <summary>
		/// Gives the projectile a random initial rotation
		/// </summary>
		protected override void Start() 
		{
            // Movement uses world space, so this rotation changes only the look, not the path.
            this.transform.localEulerAngles = new Vector3(0, 0, Random.Range(0, 360));
        }

        protected override void Update () 
		{
            // we decrease its time to live
            TimeToLive -= Time.deltaTime;
			// if it reaches zero, it gets destroyed
			if (TimeToLive <= 0)
			{
				DestroyProjectile();
				return;
			}
            // we move the projectile forward
            transform.Translate(Direction * ((Mathf.Abs(InitialVelocity.x) + Speed) * Time.deltaTime), Space.World);
            // Fall speed grows every frame, so the drop accelerates regardless of Direction.
            speedDrop += gravity * Time.deltaTime;
            this.transform.position += Vector3.down * speedDrop * Time.deltaTime;

            // Spins 120 degrees per second, clockwise when heading right.
            this.transform.localEulerAngles += new Vector3(0, 0, (Direction.x > 0 ? -120 : 120) * Time.deltaTime);
        }
	}
}
