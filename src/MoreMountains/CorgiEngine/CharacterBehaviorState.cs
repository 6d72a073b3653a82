/*
 * Holds the player's flags for the character's behaviours. Each property setter does nothing but
 * call Set, which passes the backing field by ref, the stored animator and the parameter name to
 * CharacterBehavior.UpdateAnimPropertyIfNeeded. So the field changes only if that helper writes
 * through the ref. Initialize puts the default stance back through the same setters.
 */
using UnityEngine;

namespace MoreMountains.CorgiEngine
{
	/// The player's behaviour flags. The flags written as properties also set the animator
	/// parameter of the same name (once SetAnimator has run), like CorgiControllerStateV1.
	public class CharacterBehaviorState
	{
		/// <summary>
		/// These public fields are plain data: writing them never goes through Set, so no animator
		/// parameter follows them.
		/// </summary>
		public bool CanJump;
		public bool CanMelee;
		public bool CanMoveFreely;
		public bool CanShoot;
		public bool StopCombo;
		public bool JustFeltFromWallCimb;
		public bool JustStartedJumping;
		public bool NeedsSpeedReset;
		public int NumberOfJumpsLeft;
		public int LastWallClimDirection;

		public bool Jumping { get => jumping; set => Set("Jumping", ref jumping, value); }
		public bool DoubleJumping { get => doubleJumping; set => Set("DoubleJumping", ref doubleJumping, value); }
		public bool WallClimb { get => wallClimb; set => Set("WallClimb", ref wallClimb, value); }
		public bool WallClinging { get => wallClinging; set => Set("WallClinging", ref wallClinging, value); }
		public bool Gripping { get => gripping; set => Set("Gripping", ref gripping, value); }
		public float WallWalk { get => wallWalk; set => Set("WallWalk", ref wallWalk, value); }
		public bool Firing { get => firing; set => Set("Firing", ref firing, value); }
		public bool FiringStop { get => firingStop; set => Set("FiringStop", ref firingStop, value); }
		public int FiringDirection { get => firingDirection; set => Set("FiringDirection", ref firingDirection, value); }
		public bool Combo2 { get => combo2; set => Set("Combo2", ref combo2, value); }
		public bool Combo3 { get => combo3; set => Set("Combo3", ref combo3, value); }
		public bool MeleeAttacking { get => meleeAttacking; set => Set("MeleeAttacking", ref meleeAttacking, value); }
		public bool MeleeCharging { get => meleeCharging; set => Set("MeleeCharging", ref meleeCharging, value); }
		public bool IsHit { get => isHit; set => Set("IsHit", ref isHit, value); }
		public bool IsDead { get => isDead; set => Set("IsDead", ref isDead, value); }
		public bool Win { get => win; set => Set("Win", ref win, value); }
		public int RandIdle { get => randIdle; set => Set("RandIdle", ref randIdle, value); }

		/// <summary>
		/// Backing fields for the properties above; code should write through the properties and
		/// not these fields.
		/// </summary>
		bool jumping, doubleJumping, wallClimb, wallClinging, gripping, firing, firingStop, combo2, combo3, meleeAttacking, meleeCharging, isHit, isDead, win;
		float wallWalk;
		/// <summary>
		/// firingDirection starts at 3, the same value Initialize restores.
		/// </summary>
		int firingDirection = 3, randIdle;
		Animator animator;

		public void SetAnimator(Animator animator)
		{
			this.animator = animator;
		}

		/// Back to a free, grounded, unarmed stance; death, win, jumps left and the last wall side are kept.
		public void Initialize()
		{
			// In each chained assignment every property still runs its own setter, so each listed
			// parameter goes through Set.
			CanMoveFreely = CanShoot = CanMelee = true;
			Jumping = DoubleJumping = JustStartedJumping = JustFeltFromWallCimb = false;
			WallClimb = WallClinging = Gripping = false;
			WallWalk = 0;
			Firing = FiringStop = false;
			FiringDirection = 3;
			Combo2 = Combo3 = StopCombo = false;
			// NeedsSpeedReset is a plain field mixed into the chain; it alone skips Set here.
			MeleeAttacking = MeleeCharging = IsHit = NeedsSpeedReset = false;
		}

		void Set<T>(string parameter, ref T field, T value)
		{
			// One generic path serves the bool, float and int parameters alike.
			CharacterBehavior.UpdateAnimPropertyIfNeeded(animator, parameter, ref field, value);
		}
	}
}
