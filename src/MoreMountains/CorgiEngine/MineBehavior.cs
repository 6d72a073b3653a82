/*
 * A mine enemy that arms on Attack and explodes after a countdown. OneShotState's Attack calls
 * StartTiming, which loads explodeTimeRest from explodeTime and, if the mine is alive, starts an
 * activation sound and a looping hum. Update counts down, pulses the red flash and calls Explode
 * at zero. Explode kills the mine through its own Health, spawns a damage circle and replaces the
 * hum with the disabled sound. ResetBehavior disarms it by restoring -1.
 */
using UnityEngine;
using Renvevo;

namespace MoreMountains.CorgiEngine
{
	public class MineBehavior : EnemyBehavior
    {
        [SerializeField]
        private GameObject prefab_particle_explosion;

		[SerializeField]
		private float damageRadius = 2.7f;

		[SerializeField]
		private float damageToGive = 5;

		[SerializeField]
		private float explodeTime = 3.0f;

		AudioSource sfxUpdatedSource;

		/// <summary>
		/// -1 means unarmed, above zero means counting down, and anything in between means the mine
		/// has already gone off.
		/// </summary>
		private float explodeTimeRest = -1f;

        private Health h;

        protected override void Awake()
        {
            base.Awake();
            h = GetComponent<Health>();
        }

        public override bool selfExplosionEnable {
            // True while unarmed or counting down, and false once the countdown has reached zero.
            get { return explodeTimeRest <= -1f || explodeTimeRest > 0f; }
        }

		// Material flow ---------------

		/// effects
		protected override void Update () {
			base.Update ();

			if (explodeTimeRest > 0f) {
                // A mine whose health is already zero gets its timer forced to zero, so it
                // explodes on this frame.
                if(h != null && h.CurrentHealth <= 0)
                {
                    explodeTimeRest = 0f;
                }

				explodeTimeRest -= Time.deltaTime;
				if (explodeTimeRest <= 0f) {
					Explode ();
				} else {
					// Sawtooth from 1 down to 0 every 0.3 s. For example, 1.45 s left gives (1.45
					// mod 0.3)/0.3 = 0.25/0.3 ≈ 0.83.
					hitHurtRedFlashFactor = (explodeTimeRest % (0.3f)) / (0.3f);
				}
			}
		}

        void OnExtraTriggerTriggerEnter2D(Collider2D collider)
        {
        }

		public void OnTriggerEnter2D(Collider2D collider)
		{
		}

		void StartTiming () {
			// start
			if (explodeTimeRest <= -1f) {
				explodeTimeRest = explodeTime;

                // A dead mine still arms but plays no sounds, leaving sfxUpdatedSource null.
                if (h != null && h.CurrentHealth > 0)
                {
                    // play start
                    SoundManager.Instance.PlaySpatializedSound(sfxObject.sfxActivated, transform.position, sfxObject.minDist, sfxObject.maxDist);
                    // playstay
                    sfxUpdatedSource = SoundManager.Instance.PlaySpatializedSound(sfxObject.sfxUpdated, transform.position, sfxObject.minDist, sfxObject.maxDist, true);
                }
			}
		}

		/// Destroy oneself
		void Explode () {
			// Deal damage to oneself to simulate death
			GetComponent<Health>().TakeDamage(100, gameObject);

			// Create direct injury
			CreateDamagaArea(transform, damageRadius, transform.position, (int)damageToGive, 10, 0.05f);

			// Stop hum sound
			if (sfxUpdatedSource != null)
				Destroy(sfxUpdatedSource.gameObject);

			// Play explosion sound
			SoundManager.Instance.PlaySpatializedSound(sfxObject.sfxDisabled, transform.position, sfxObject.minDist, sfxObject.maxDist);
		}

		public override void ResetBehavior () {
			base.ResetBehavior ();
			// Restoring -1 lets StartTiming arm the mine again.
			explodeTimeRest = -1f;

			// erase sound
			if (sfxUpdatedSource != null)
				Destroy(sfxUpdatedSource.gameObject);
		}


		public override bool OneShotState (State state)
		{
			if (currentState == State.Die && deadBlockOtherAnimation) {
				return false;
			}

			switch (state) {
			case State.Attack:
				// Attack is the only one-shot, and it arms the timer instead of playing an
				// animation.
				StartTiming ();
				return true;
			default:
				return false;
			}
		}

		protected override void EnterState (State state)
		{
			switch (state) {
			case State.Die:
				break;
			case State.Special1:
				break;
			case State.Special2:
				break;
			default:
				return;
			}
		}

		protected override bool CanEnterState (State state)
		{
			bool canEnter = false;

			switch (state) {
			// Only Attack is admitted; every other state is refused.
			case State.Attack:
				canEnter = true;
				break;
			default:
				break;
			}
			return canEnter;
		}
	}
}
