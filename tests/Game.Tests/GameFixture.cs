// Shared test setup: the in-process server stand-in, the settings, the start's boot, device commands and sign-in.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Host;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
	public abstract class GameTest : IDisposable
	{
		protected readonly GameServer.Server server = new GameServer.Server();
		protected readonly string data = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));

		// Every job must run without an exception in the game's code.
		readonly List<string> exceptions = new List<string>();
		readonly Action<LogType, string> onLog;

		protected GameTest()
		{
			onLog = (type, text) => { if (type == LogType.Exception) exceptions.Add(text); };
			Debug.logged += onLog;
			server.Start(0);
			Environment.SetEnvironmentVariable("GAME_SERVER_URL", server.BaseUrl);
			Environment.SetEnvironmentVariable("GAME_DATA_PATH", data);
			Environment.SetEnvironmentVariable("MOBILE_PLAYER_ID", null);
			Environment.SetEnvironmentVariable("GAME_URL", null);
		}

		public virtual void Dispose()
		{
			Debug.logged -= onLog;
			EngineLoop.Reset();
			Environment.SetEnvironmentVariable("MOBILE_PLAYER_ID", null);
			server.Stop();
			try { Directory.Delete(data, true); } catch (IOException) { }
			Assert.True(exceptions.Count == 0, string.Join("\n", exceptions.Take(2)));
		}

		protected GameServer.User Alice => server.Store.Users.Single(u => u.Username == "alice");
		protected static bool Shown(string path) => Commands.Find(path, false) is GameObject g && g.activeInHierarchy;

		// Starts the game as the start program does, in a fresh process.
		protected static void Boot()
		{
			EngineLoop.Reset();
			FreshStatics();
			Scenes.Register();
			SceneManager.LoadScene("MainScene");
			Commands.Advance(1f);
		}

		// The game's static fields as a new process has them: defaults, then each class's initializers run again.
		static unsafe void FreshStatics()
		{
			const System.Reflection.BindingFlags all = System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.DeclaredOnly;
			foreach (var type in typeof(Renvevo.Main).Assembly.GetTypes())
			{
				if (type.ContainsGenericParameters) continue;
				foreach (var f in type.GetFields(all))
					if (!f.IsLiteral && !f.IsInitOnly) f.SetValue(null, f.FieldType.IsValueType ? Activator.CreateInstance(f.FieldType) : null);
				if (type.TypeInitializer != null) ((delegate*<void>)type.TypeInitializer.MethodHandle.GetFunctionPointer())();
			}
		}

		// Runs device commands; returns what the last one printed.
		protected static string Do(params string[] lines)
		{
			var output = new StringWriter();
			foreach (var line in lines) { output.GetStringBuilder().Clear(); Commands.Run(line, output); }
			return output.ToString();
		}

		protected static void Form(string button, string email, string password, string name = null)
		{
			Do("click GUI/MenuConnection/" + button, "type GUI/MenuConnection/Form/Email " + email, "type GUI/MenuConnection/Form/Password " + password);
			if (name != null) Do("type GUI/MenuConnection/Form/UserName " + name);
			Do("click GUI/MenuConnection/Form/BtnValidate", "wait 2");
		}

		// Boots and logs in with an existing account (e.g. alice@example.com / alice) through the connection menu.
		protected static void SignIn(string email, string password)
		{
			Boot();
			Do("click GUI/PanelStart/BtnStart", "wait 1");
			Form("BtnLogin", email, password);
			Do("wait 1");
		}
	}
}
