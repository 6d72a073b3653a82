/*
 * Defines the conditions an achievement can count, the two currencies it can reward, and a
 * constant for the empty condition.
 */
namespace Renvevo.Achievement
{
	/// What an achievement counts.
	public enum _CONDITIONS
	{
		none,
		killEnemy,
		unlockLevel,
		publishLevel,
		collectObjects,
		fourToFiveStarsLevels,
		myLevelsPlayed,
		reprogramObjects,
		winCommunityLevel,
		winDailyMission,
		collectCollectibles,
		markLevels,
		winBuildMission,
		winCodeMission
	}

	public enum _REWARDS
	{
		softCurrency,
		hardCurrency
	}

	public static class _ACHIEVEMENTS
	{
		public const _CONDITIONS NONE = _CONDITIONS.none;
	}
}
