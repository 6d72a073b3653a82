// Stand-in for the Facebook SDK (Facebook.Unity.FB): initialises at once and logs; nothing is sent.
using UnityEngine;

namespace Facebook.Unity
{
	public delegate void InitDelegate();
	public delegate void HideUnityDelegate(bool isUnityShown);

	public static class FB
	{
		public static bool IsInitialized { get; private set; }

		public static void Init(InitDelegate onInitComplete = null, HideUnityDelegate onHideUnity = null, string authResponse = null)
		{
			IsInitialized = true;
			Debug.Log("FB.Init");
			if (onInitComplete != null) onInitComplete();
		}

		public static void ActivateApp() { Debug.Log("FB.ActivateApp"); }
	}
}
