// Stand-in for Stan's Assets Ultimate Mobile (UM_GameServiceManager, UM_ShareUtility): the game service connects only when MOBILE_PLAYER_ID names a player; sharing only logs.
using System;
using StandInSupport;
using UnityEngine;

public class UM_PlayerTemplate
{
	public string PlayerId { get; private set; }
	public string Name { get; private set; }

	public UM_PlayerTemplate(string id, string name)
	{
		PlayerId = id;
		Name = name;
	}
}

public class UM_GameServiceManager
{
	public static event Action OnPlayerConnected = delegate { };
	public static event Action OnPlayerDisconnected = delegate { };

	static UM_GameServiceManager instance;

	static UM_GameServiceManager()
	{
		EngineLoop.ResetHooks += () => { OnPlayerConnected = delegate { }; OnPlayerDisconnected = delegate { }; instance = null; };
	}
	public static UM_GameServiceManager Instance { get { return instance ??= new UM_GameServiceManager(); } }

	public UM_PlayerTemplate player { get; private set; }

	// The answer comes on the next frame: the player named by MOBILE_PLAYER_ID (id and name), or a
	// failed connection without it.
	public void Connect()
	{
		FrameQueue.Poster()(() =>
		{
			string id = Environment.GetEnvironmentVariable("MOBILE_PLAYER_ID");
			if (string.IsNullOrEmpty(id))
			{
				player = null;
				OnPlayerDisconnected();
				return;
			}
			player = new UM_PlayerTemplate(id, id);
			OnPlayerConnected();
		});
	}
}

public static class UM_ShareUtility
{
	public static void ShareMedia(string caption, string message) { Debug.Log("Share: " + caption + " " + message); }
	public static void TwitterShare(string status) { Debug.Log("Share on Twitter: " + status); }
	public static void FacebookShare(string message) { Debug.Log("Share on Facebook: " + message); }
}
