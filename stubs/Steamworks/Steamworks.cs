// Stand-in for Facepunch.Steamworks: no Steam client runs here, so a Client is never valid and its microtransactions never authorize.
using System;
using UnityEngine;

namespace Facepunch.Steamworks
{
	public static class Config
	{
		public static void ForUnity(string platform) { }
	}

	public class Client : IDisposable
	{
		// Set only for a valid client, which never exists here.
		public static Client Instance { get; private set; }

		public uint AppId { get; private set; }
		public bool IsValid { get { return false; } }
		public string Username { get { return null; } }
		public string CurrentLanguage { get { return null; } }
		public Auth Auth { get; private set; }
		public MicroTransactions MicroTransactions { get; private set; }

		public Client(uint appId)
		{
			AppId = appId;
			Auth = new Auth();
			MicroTransactions = new MicroTransactions();
			Debug.Log("Steam: no Steam client is running, app " + appId + " is not available");
		}

		public void Update() { }
		public void Dispose() { }
	}

	public class Auth
	{
		public class Ticket
		{
			public byte[] Data;
			public uint Handle;
		}

		// Null, as when Steam gives no ticket.
		public Ticket GetAuthSessionTicket() { return null; }
	}

	public class MicroTransactions
	{
#pragma warning disable 67
		public event Action<bool, int, ulong> OnAuthorizationResponse;
#pragma warning restore 67
	}
}
