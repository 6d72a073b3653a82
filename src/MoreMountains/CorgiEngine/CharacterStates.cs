namespace MoreMountains.CorgiEngine
{
	/// Player state ids, the keys of CharacterBehavior's state table (one id space with
	/// CharacterState, STATE and CharacterBehavior.CHAR_STATE). Push is 19.
	public static class CharacterStates
	{
		public const int Idle = 1;
		public const int Running = 2;       // CharacterStateMove; leaving it into a fall opens the jump window
		public const int Dead = 3;
		public const int Jumping = 4;
		public const int WallLanding = 5;   // CharacterStateWallClimb: the jump key on a wall grip leads here
		public const int Frozen = 6;
		public const int Walking = 7;       // no state of its own
		public const int Wall = 8;          // CharacterStateGrip
		public const int Falling = 9;
		public const int Bumped = 10;

		public static class MovementStates
		{
			public const int Climbing = WallLanding;
			public const int Jumping = CharacterStates.Jumping;
			public const int WallJump = Wall;   // shooting while gripping a wall counts as an air shot
			public const int Running = CharacterStates.Running;
		}

		public static class CharacterConditions
		{
			public const int BouncyBump = Bumped;
		}
	}

	/// The same ids under the names CharacterBehavior uses.
	public enum CharacterState
	{
		Idle = CharacterStates.Idle,
		Move = CharacterStates.Running,
		Jump = CharacterStates.Jumping,
		Fall = CharacterStates.Falling,
		Climb = CharacterStates.WallLanding,
		Ladder = CharacterControl.Renvevo.STATE.Climb,
		Death = CharacterStates.Dead,
		Frozen = CharacterStates.Frozen
	}
}
