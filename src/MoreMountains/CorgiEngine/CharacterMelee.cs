using UnityEngine;
using System.Collections;

namespace MoreMountains.CorgiEngine
{	
	/// <summary>
	/// Add this ability to a character and it'll be able to punch/boot.
	/// Holding the attack button longer performs a medium or big attack with a modified damage.
	/// </summary>	
	public class CharacterMelee: MonoBehaviour
	{
		/// a GameObject containing a MeleeWeapon component
		public GameObject MeleeWeapon;
		
		/// the character behavior
		CharacterBehavior characterBehavior;

		/// the duration of the "light" melee attack, in seconds
		public float MeleeAttackDuration = 0.3f;
        public float MediumMeleeAttackDuration = 0.6f;
		public float BigMeleeAttackDuration = 1.2f;
		
		//the duration the player needs to keep the attack button pressed to perform a big attack
        public float BigMeleeTimeNeeded = 0.75f;
		public float BigMeleeDamageModifier = 2.0f;
		
		//the duration the player needs to keep the attack button pressed to perform a medium attack
		public float MediumMeleeTimeNeeded = 0.25f;
		public float MediumMeleeDamageModifier = 1.5f;

        /// <summary>
        /// -1 means no charge has been started yet.
        /// </summary>
        private float meleeChargeStartTime = -1.0f;
        private float meleeChargeDuration = -1.0f;

		protected virtual void Start () 
		{
			// we get the CharacterBehavior component
			characterBehavior = GetComponent<CharacterBehavior>();
			
			if (MeleeWeapon != null)
			{
				// we disable the gameObject on start
				MeleeWeapon.SetActive(false);
			}
		}

		/// <summary>
		/// Called when the attack button is pressed to start an attack
		/// </summary>
		public virtual void StartInstantMelee()
		{
			// The same gate guards instant, charged and released attacks, so a dead or locked
			// character can neither start nor finish one.
			if (!characterBehavior.Permissions.MeleeAttackEnabled || characterBehavior.BehaviorState.IsDead || !characterBehavior.BehaviorState.CanMoveFreely)
			{
				return;
			}

			if (characterBehavior.BehaviorState.CanMelee)
			{
				LaunchMeleeAttack(1.0f);
			}
		}

		public virtual void StartChargedMelee()
		{
			if (!characterBehavior.Permissions.MeleeAttackEnabled || characterBehavior.BehaviorState.IsDead || !characterBehavior.BehaviorState.CanMoveFreely)
			{
				return;
			}

			if (characterBehavior.BehaviorState.CanMelee)
			{
                characterBehavior.BehaviorState.MeleeCharging = true;
			    meleeChargeStartTime = Time.time;
			}
		}
		
        public virtual void ReleaseMeleeAttack()
        {
            if (!characterBehavior.Permissions.MeleeAttackEnabled || characterBehavior.BehaviorState.IsDead || !characterBehavior.BehaviorState.CanMoveFreely)
            {
                return;
            }

            if (characterBehavior.BehaviorState.CanMelee && characterBehavior.BehaviorState.MeleeCharging)
            {
                // Example with defaults: pressed at 2.0 s and released at 2.9 s gives 0.9 s, past
                // BigMeleeTimeNeeded (0.75), so the big modifier is used. 0.4 s gives the medium
                // one, and under 0.25 s keeps the current modifier.
                meleeChargeDuration = Time.time - meleeChargeStartTime;           
               
               
				// MeleeWeapon must be assigned and carry a MeleeWeapon component for a charged
				// release to complete.
				MeleeWeapon MeleeWeaponComponent = MeleeWeapon.GetComponent<MeleeWeapon>();
				if (MeleeWeaponComponent)
				{
					if(meleeChargeDuration >= BigMeleeTimeNeeded)
					{
						MeleeWeaponComponent.DamageModifier = BigMeleeDamageModifier;
					}
					else if(meleeChargeDuration >= MediumMeleeTimeNeeded)
					{
						MeleeWeaponComponent.DamageModifier = MediumMeleeDamageModifier;
					}
				}
                LaunchMeleeAttack(MeleeWeaponComponent.DamageModifier);
           }
		}
		
		/// <summary>
		/// Launches the melee attack.
		/// </summary>
		/// <param name="damageModifier">the modifier the damage dealt by the melee hit will be multiplied by </param>
		private void LaunchMeleeAttack(float damageModifier)
		{
			// we start our attack coroutine
			float attackLength = -1.0f;
			// Checked by exact value in this order, so a modifier of 1.0 always picks the light
			// duration, even if the medium or big modifier is also 1.0.
			if(damageModifier == 1.0f)
			{			
			    characterBehavior.BehaviorState.MeleeAttacking = true;
			    attackLength = MeleeAttackDuration;
			}
			else if(damageModifier == MediumMeleeDamageModifier)
			{
				characterBehavior.BehaviorState.MeleeAttacking = true;
				attackLength = MediumMeleeAttackDuration;
			}
			else if(damageModifier == BigMeleeDamageModifier)
			{
				characterBehavior.BehaviorState.MeleeAttacking = true;
				attackLength = BigMeleeAttackDuration;
			}

			MeleeWeapon.SetActive(true);
			StartCoroutine(MeleeEnd(attackLength));
		}

		/// <summary>
		/// An internal coroutine used to stop the attack and make the punching/booting meleeWeapon disappear
		/// </summary>
		/// <returns>The end.</returns>
		protected virtual IEnumerator MeleeEnd(float attackDuration)
		{
			yield return new WaitForSeconds(attackDuration);

			//We reset to regular damage 
			MeleeWeapon MeleeWeaponComponent = MeleeWeapon.GetComponent<MeleeWeapon>();
			if (MeleeWeaponComponent)
			{
				MeleeWeaponComponent.DamageModifier = 1.0f;
			}
			
            MeleeWeapon.SetActive(false);
            characterBehavior.BehaviorState.MeleeAttacking = false;
			characterBehavior.BehaviorState.MeleeCharging = false;
		}
	}
}
