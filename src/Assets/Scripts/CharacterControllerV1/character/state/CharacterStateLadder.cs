/*
 * Ladder climbing state: entering turns gravity and shooting off, each update zeroes horizontal
 * force and sets vertical force from vertical input, and exiting restores both and starts
 * LockState, which makes CanEnter refuse re-entry for cooldownTime seconds.
 */
using CharacterControl.Renvevo;
using MoreMountains.CorgiEngine;
using MoreMountains.Tools;
using System.Collections;
using UnityEngine;

namespace Assets.Scripts.CharacterControllerV1.character.state
{
	public class CharacterStateLadder : CharacterControllerState
	{
		#region state
		/*
		 * LadderSpeed : is a behaviorParameter
		 * Vertical threshold : behavior parameter
		 */
		#endregion
		#region var

		protected bool stateCooldown;
		public float stickSpeed = 15f;
		/// <summary>
		/// Seconds after exit during which CanEnter returns false.
		/// </summary>
		public float cooldownTime = 0.5f;
		private bool centeredOnLadder;
		private bool attachedToLadder;
		#endregion
		#region Event

		private void Awake()
        {
			_identifier = STATE.Climb;
			stateCooldown = true;
		}

		public override bool CanEnter()
        {
			return stateCooldown;
        }

		public override void onInit()
		{
			base.onInit();
		}
		#endregion

		#region behavioure
		public override void onEnter(ICharacterControllerState fromState)
		{
			if (character.BehaviorState.Firing)
				character.GetComponent<CharacterShoot>().ShootStop();
			character.controller.ActivateGravity(false);
			character.BehaviorState.Initialize();
			character.BehaviorState.CanShoot = false;
			StopAllCoroutines();
		}


        public override void onUpdate()
        {
			character.controller.SetHorizontalForce(0);
			if (currentCollider != null)
			{
				if (!attachedToLadder)
                {
					attachedToLadder = true;
				}
				// Until centered, the character copies the ladder's rotation each frame; centering
				// counts as done once its x is within 0.1 of the ladder's x, and x itself is not
				// moved here.
				if(!centeredOnLadder)
                {
					character.transform.rotation = currentCollider.transform.rotation;
					if (Mathf.Abs(character.transform.position.x - currentCollider.transform.position.x) > 0.1f)
					{
					}
					else
                    {
						centeredOnLadder = true;
					}
                }
			}
			// For example, verticalMove -1 with LadderSpeed 4 gives -4, and zero input holds the
			// character still because gravity is off.
			character.controller.SetVerticalForce(character.verticalMove * character.BehaviorParameters.LadderSpeed);
		}

		public override void onFixedUpdate()
        {

        }

		public override void onExit(ICharacterControllerState toState)
		{
			character.BehaviorState.CanShoot = true;
			character.controller.ActivateGravity(true);
			character.SwitchState(toState);
			centeredOnLadder = false;
			StartCoroutine(LockState());
			attachedToLadder = false;
		}
		#endregion

		IEnumerator LockState()
        {
			stateCooldown = false;
			yield return new WaitForSeconds(cooldownTime);
			stateCooldown = true;
		}

		public override void onClear()
		{

		}

		public override bool canGoTo(int id)
		{
			// Id 1 is allowed only once no ladder collider is current; 4, the jump state's
			// identifier, and 6 and 3 are always allowed.
			return (id == 1 && currentCollider == null) 
				|| id == 4
				|| id == 6
				|| id == 3;
		}
	} 
} 
