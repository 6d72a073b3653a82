/// Game-wide states compared with Settings.state.
public static class GameState
{
	// No Settings.State has this value: the game never reports itself offline this way.
	public const Settings.State Offline = (Settings.State)(-1);
}

/// The menu-scene screen to open when coming back from a level.
public enum ScreenMainScene
{
	NONE,
	StartScreen,
	CreateScreen,
	GameScreen,
	LessonScreen
}

/// The screen MenuManagerGlobal last opened.
public enum ScreenName
{
	NONE
}

/// Daily-mission progress as kept in MenuManager.stateOnDailyMission.
public enum eStateOnDailyMission
{
	NONE = (int)PopupDailyMissions.eState.endOfMissions  // all missions done: nothing to offer
}

/// Values of UserData.userType (the server's ApiUserRole.isSuperUser).
public static class UserType
{
	public const int DEGEN = 2;
}

/// Arrow directions of a tutorial step (typed in as ints).
public enum e_directions
{
	UP,
	DOWN,
	LEFT,
	RIGHT
}

/// Skin categories, as the server's customization type ints (1 fur, 2 hat, 3 clothes, 4 stick).
public enum CustomizationType
{
	EAR = 1,
	ACCESSORIES = 2,
	CLOTHES = 3,
	EYE = 4
}
