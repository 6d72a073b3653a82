/*
 * Static game-wide settings: current mode, loading and play flags, level data, scroll speed, grid
 * selection, universe and layer count. HOME, Normal, level and StateAccueil.INTRO are all aliases
 * of State.None.
 */
using UnityEngine;

public class Settings
{
	public enum State { None, Edit, Play, God, Adventure, Tutorial, HOME = None, Normal = None, level = None }
	public static class StateAccueil { public const State INTRO = State.None; }
	// The tutorial type an abort reports (3 = adventure, as FinishLessonManager steps it).
	public enum CompleteReason { AWAY = 3 }
	public static State state;
	public static bool isLoading = false;

	public static bool forcePlay = false;
	public static bool hasPlayedSharedGame = false;

	public static Renvevo.Level.LevelData levelData;
	public static float speedScroll = 30f;
	public static int gridElemSelected = -1;
	public static Universe universe = Universe.forest;
	public static int layerCount = 4;

	public static bool activateSurvey = false;
}
