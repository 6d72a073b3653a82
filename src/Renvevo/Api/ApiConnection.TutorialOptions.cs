namespace Renvevo.Api
{
	public static partial class ApiConnection
	{
		/// Tutorial types sent to UserTutorialAbort (1 edit, 2 play, 3 adventure, 4 shop, as in UserData.Profile).
		public static class TutorialOptions
		{
			public const int TutorialAdventure = 3;
			// No type of its own is known for quitting: it reports the adventure type again.
			public const int TutorialAdventureQuit = TutorialAdventure;
		}
	}
}
