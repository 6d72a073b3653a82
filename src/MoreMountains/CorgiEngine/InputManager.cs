using CnControls;
using Renvevo;
using UnityEngine;

namespace MoreMountains.CorgiEngine
{
	/// <summary>
	/// Reads the play controls each frame and drives GameManager.Player:
	/// move: arrow keys, the gamepad axes HorizontalX/VerticalY, the CnControls axes
	/// Horizontal/Vertical (touch); jump: Space, gamepad button 0, the touch jump button;
	/// shoot: S, gamepad button 2, the touch fire button; melee: D, gamepad button 3 (held for a
	/// charged attack when the melee weapon carries a MeleeWeapon).
	/// Nothing reaches the player while GameManager.CanMove is false or the player is dead, and
	/// banned controls are dropped. (Not Renvevo.InputManager, which serves the menus.)
	/// </summary>
	public class InputManager : Singleton<InputManager>
	{
		public enum InGameControlBan { Melee, MoveDown, MoveUp, MoveRight, MoveLeft }

		/// Seconds the current horizontal direction has been held; the move ramps up with it.
		public float accelerationTime;

		readonly bool[] bans = new bool[5];
		bool touchJump, touchShoot;
		bool jumpHeld, shootHeld, meleeHeld, controlling;
		float lastHorizontal;

		public void SetInGameControlBan(InGameControlBan control, bool banned)
		{
			bans[(int)control] = banned;
		}

		// Wired to the touch buttons' press and release.
		public void JumpButtonDown() { touchJump = true; }
		public void JumpButtonUp() { touchJump = false; }
		public void ShootButtonDown() { touchShoot = true; }
		public void ShootButtonUp() { touchShoot = false; }

		protected virtual void Update()
		{
			CharacterBehavior player = GameManager.Player;
			if (player == null || !player.isActiveAndEnabled || !player.hasIinitialized || player.BehaviorState.IsDead)
			{
				Release(null);
				return;
			}
			if (!Singleton<GameManager>.Instance.CanMove)
			{
				Release(player);
				return;
			}
			controlling = true;

			float h = Mathf.Clamp(Key(KeyCode.RightArrow) - Key(KeyCode.LeftArrow) + Input.GetAxis("HorizontalX") + CnInputManager.GetAxisRaw("Horizontal"), -1f, 1f);
			float v = Mathf.Clamp(Key(KeyCode.UpArrow) - Key(KeyCode.DownArrow) + Input.GetAxis("VerticalY") + CnInputManager.GetAxisRaw("Vertical"), -1f, 1f);
			if ((h > 0 && bans[(int)InGameControlBan.MoveRight]) || (h < 0 && bans[(int)InGameControlBan.MoveLeft]))
			{
				h = 0;
			}
			if ((v > 0 && bans[(int)InGameControlBan.MoveUp]) || (v < 0 && bans[(int)InGameControlBan.MoveDown]))
			{
				v = 0;
			}
			accelerationTime = h != 0 && Mathf.Sign(h) == Mathf.Sign(lastHorizontal) ? accelerationTime + Time.deltaTime : 0f;
			lastHorizontal = h;
			player.SetHorizontalMove(h);
			player.SetVerticalMove(v);

			bool jump = Input.GetKey(KeyCode.Space) || Input.GetKey(KeyCode.JoystickButton0) || touchJump;
			if (jump && !jumpHeld)
			{
				player.JumpStart();
			}
			else if (!jump && jumpHeld)
			{
				player.StopJump();
			}
			jumpHeld = jump;

			bool fire = Input.GetKey(KeyCode.S) || Input.GetKey(KeyCode.JoystickButton2) || touchShoot;
			CharacterShoot shoot = player.shoot;
			if (shoot != null && shoot.isActiveAndEnabled)
			{
				if (fire && !shootHeld)
				{
					shoot.ShootStart();
				}
				else if (!fire && shootHeld)
				{
					shoot.ShootStop();
				}
			}
			shootHeld = fire;

			bool hit = Input.GetKey(KeyCode.D) || Input.GetKey(KeyCode.JoystickButton3);
			CharacterMelee melee = player.GetComponent<CharacterMelee>();
			if (melee != null && melee.isActiveAndEnabled)
			{
				bool charged = melee.MeleeWeapon != null && melee.MeleeWeapon.GetComponent<MeleeWeapon>() != null;
				if (hit && !meleeHeld && !bans[(int)InGameControlBan.Melee])
				{
					if (charged)
					{
						melee.StartChargedMelee();
					}
					else
					{
						melee.StartInstantMelee();
					}
				}
				else if (!hit && meleeHeld && charged)
				{
					melee.ReleaseMeleeAttack();
				}
			}
			meleeHeld = hit;
		}

		static float Key(KeyCode key)
		{
			return Input.GetKey(key) ? 1f : 0f;
		}

		/// <summary>
		/// Control is lost: a live player stops moving and lets go of jump and fire, once.
		/// </summary>
		void Release(CharacterBehavior player)
		{
			if (controlling && player != null)
			{
				player.SetHorizontalMove(0f);
				player.SetVerticalMove(0f);
				if (jumpHeld)
				{
					player.StopJump();
				}
				if (shootHeld && player.shoot != null && player.shoot.isActiveAndEnabled)
				{
					player.shoot.ShootStop();
				}
			}
			controlling = jumpHeld = shootHeld = meleeHeld = false;
			accelerationTime = lastHorizontal = 0f;
		}
	}
}
