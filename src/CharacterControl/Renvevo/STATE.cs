namespace CharacterControl.Renvevo
{
	/// The ladder state id (CharacterStateLadder), in the id space of CharacterStates.
	public static class STATE
	{
		public const int Climb = 11;
	}

	/// Input events handed to the current player state.
	public enum CharacterEvent
	{
		JUMP,
		JUMP_END,
		KEY_JUMP
	}
}
