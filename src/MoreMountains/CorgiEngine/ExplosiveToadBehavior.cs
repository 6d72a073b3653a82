/*
 * A self-exploding enemy. An Attack one-shot starts a countdown of explodeTime seconds, during
 * which Update pulses the inherited red flash, and at zero the toad deals itself 100 damage
 * through Health. A Special1 one-shot spawns area damage around it and destroys the attack sound's
 * object. selfExplosionEnable is true until the countdown ends, and a reset returns the countdown
 * to its -1 value.
 */
using System.Collections.Generic;
using Renvevo;
using Pathfinding;
using UnityEngine;

namespace MoreMountains.CorgiEngine
{
	public class ExplosiveToadBehavior : EnemyBehavior
	{
		
		[SerializeField] private List<ParticleSystem> dieParticleSystems;
		[SerializeField] private List<ParticleSystem> hitParticleSystems;
		[SerializeField] private List<ParticleSystem> attackParticleSystems;
		[SerializeField] private float damageRadius = 2.7f;
		[SerializeField] private float damageToGive = 5;
		[SerializeField] private float explodeTime;
		/// <summary>
		/// -1 means not started and a positive value means counting down; an explodeTime of zero or
		/// less leaves the countdown idle after StartExplode.
		/// </summary>
		private float explodeTimeRest = -1;
		private AudioSource sfxAttackSource = null;

		protected override void Start()
		{
			base.Start();
			defaultAnimationState = "ExplosiveToad_EditPose";
		}

		public override bool selfExplosionEnable
		{
			// True before the countdown starts and while it runs, and false once it has reached
			// zero.
			get { return explodeTimeRest <= -1 || explodeTimeRest > 0; }
		}

		protected override void Update()
		{
			base.Update();
			if (explodeTimeRest > 0)
			{
				explodeTimeRest -= Time.deltaTime;
				if (explodeTimeRest <= 0)
				{
					Explode();
				}
				else
				{
					// Example: with 0.45 s left, 0.45 % 0.3 = 0.15 gives a factor of 0.5; the red
					// fades from 1 to 0 and restarts every 0.3 s.
					hitHurtRedFlashFactor = (explodeTimeRest % 0.3f) / 0.3f;
				}
			}
		}
		public override void ResetBehavior()
		{
			base.ResetBehavior();
			explodeTimeRest = -1;
		}
		private void Explode()
		{
			Debug.Log("Toad is destroying");
			// Clearing the lock after the damage lets SetState and OneShotState proceed again,
			// even if the death has set it.
			GetComponent<Health>().TakeDamage(100, this.gameObject);
			deadBlockOtherAnimation = false;
		}

		private void ExplosionDamage()
		{
			// The float damage is truncated to int, so 5.7 becomes 5. The area lasts 0.05 s, harms
			// both player and enemies with hitOnceOnly set, and ignores this toad.
			CreateDamagaArea(transform, damageRadius, transform.position, (int) damageToGive, 10, 0.05f, true, true, true, true, true);
			if (sfxAttackSource != null)
			{
				// Stops the attack sound that the Attack one-shot started, by destroying the
				// source's object.
				Destroy(sfxAttackSource.gameObject);
			}
			SoundManager.Instance.PlaySpatializedSound(sfxObject.sfxDisabled, transform.position, sfxObject.minDist, sfxObject.maxDist);
		}

		private void StartExplode()
		{
			// Only the first Attack starts the countdown; later Attacks do not restart it while it
			// runs.
			if (explodeTimeRest <= -1)
			{
				explodeTimeRest = explodeTime;
			}
		}

		protected override void JustBeforeDie()
		{
		}
		
		public override bool OneShotState(State state)
		{
			// The base hurt sound for Hit plays even when the death lock then refuses the state.
			base.OneShotState(state);
			if (currentState == State.Die && deadBlockOtherAnimation)
			{
				return false;
			}

			switch (state)
			{
				case State.Special1:
					ExplosionDamage();
					return true;
				case State.Attack:
					StartExplode();
					if (sfxObject.sfxAttack.Count > 0)
					{
						// The returned source is kept so ExplosionDamage can destroy it later.
						sfxAttackSource = SoundManager.Instance.PlaySpatializedSound(sfxObject.sfxAttack[Random.Range(0, sfxObject.sfxAttack.Count)], transform.localPosition, 25f, 25.1f);
					}
					return true;
				default:
					return false;
			}
		}
		
		protected override void ExitState(State state)
		{
			switch (state)
			{
				case State.Attack:
					break;
				case State.Hit:
					break;
				case State.Jump:
					break;
				case State.Die:
					break;
				case State.Idle:
					break;
				case State.MoveBackWard:
					break;
				case State.MoveForward:
					break;
				case State.Special1:
					break;
				case State.Special2:
					break;
			}
		}
		protected override void EnterState(State state)
		{
			// Only Idle and the two move states drive animation here; Attack and Special1 act
			// through OneShotState instead.
			switch (state)
			{
				case State.Attack:
					break;
				case State.Hit:
					break;
				case State.Jump:
					break;
				case State.Die:
					break;
				case State.Idle:
					PlayAnimation_Idle();
					break;
				case State.MoveBackWard:
					PlayAnimation_Backward();
					break;
				case State.MoveForward:
					PlayAnimation_MoveForward();
					break;
				case State.Special1:
					break;
				case State.Special2:
					break;
			}
		}
		protected override bool CanEnterState(State state)
		{
			// Every state is allowed except Hit, Special2 and any state not listed.
			bool canEnter = false;
			switch (state)
			{
				case State.Attack:
					canEnter = true;
					break;
				case State.Hit:
					break;
				case State.Jump:
					canEnter = true;
					break;
				case State.Die:
					canEnter = true;
					break;
				case State.Idle:
					canEnter = true;
					break;
				case State.MoveBackWard:
					canEnter = true;
					break;
				case State.MoveForward:
					canEnter = true;
					break;
				case State.Special1:
					canEnter = true;
					break;
				case State.Special2:
					break;
			}

			return canEnter;
		}
		
		
	}
}
