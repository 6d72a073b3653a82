// Stand-in for Unity Ads (UnityEngine.Advertisements): nothing is shown; every ad reports it did not finish.
using System;

namespace UnityEngine.Advertisements
{
	public enum ShowResult { Failed, Skipped, Finished }

	public class ShowOptions
	{
		public Action<ShowResult> resultCallback;
	}

	public static class Advertisement
	{
		public static bool isInitialized { get; private set; }

		public static void Initialize(string gameId, bool testMode = false)
		{
			isInitialized = true;
		}

		public static bool IsReady(string placementId = null) => isInitialized;

		public static void Show(string placementId = null, ShowOptions showOptions = null)
		{
			showOptions?.resultCallback?.Invoke(ShowResult.Failed);
		}
	}
}
