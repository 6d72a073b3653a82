// The first job from the start: sign-up, log-in, sign-in again with the kept token, mobile sign-in; through the start's scenes, commands and the server stand-in.
using System;
using System.Linq;
using Renvevo;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	public class StartTests : GameTest
	{
		[Fact]
		public void NewPlayerSignsUpLogsInAndIsSignedInAgainAfterARestart()
		{
			Boot();
			Assert.Contains("GUI/PanelStart/BtnStart  [button] \"Press start\"", Do("screen"));
			Do("click GUI/PanelStart/BtnStart", "wait 1");
			Form("BtnSignUp", "zoe@example.com", "zoe-secret", "zoe");
			var user = server.Store.Users.Single(u => u.Email == "zoe@example.com");
			Assert.Equal("zoe", Main.UserData.username);
			Assert.False(string.IsNullOrEmpty(PlayerPrefs.GetString("token")));
			// A new player is taken into the edit tutorial at once (see MissionTests); quitting it leads to the menus.
			Do("wait 3");
			Assert.Equal("MyFirstLevel", Settings.levelData.name);
			Do("click Play/BtnPause", "click Play/PopupPause/BtnMenu", "wait 1", "click Dialog/DialogAlert/Panel/Content/Buttons/DismissiveButton", "wait 4");
			var screen = Do("screen");
			Assert.Contains("GUI/Hud/Name/UserName  \"zoe\"", screen);
			Assert.Contains("GUI/Hud/Coins/Soft  \"" + user.Soft + "\"", screen);
			Assert.Contains("GUI/Hud/Gems/Hard  \"" + user.Hard + "\"", screen);

			// Log out (the settings' handler), then log in: a wrong password is refused, the right one signs in.
			Do("call StaticAcrossScenes/PopupManager/Settings MenuSettings.OnLogOutSuite", "wait 1");
			Assert.False(PlayerPrefs.HasKey("token"));
			Form("BtnLogin", "zoe@example.com", "wrong-password");
			Assert.Contains("\"connect_error_wrongMailOrPwd\"", Do("screen"));
			Assert.False(PlayerPrefs.HasKey("token"));
			Do("type GUI/MenuConnection/Form/Password zoe-secret", "click GUI/MenuConnection/Form/BtnValidate", "wait 2");
			string token = PlayerPrefs.GetString("token");
			Assert.True(server.Store.Tokens.ContainsKey(token));
			Assert.Equal(user.Id, Main.UserData.iD);

			// A restart signs in by itself with the kept token.
			Boot();
			Do("wait 1");
			Assert.Equal(token, Main.UserData.token);
			Assert.Equal("zoe", Main.UserData.username);
			Assert.Contains("GUI/Hud/Name/UserName  \"zoe\"", Do("screen"));
		}

		[Fact]
		public void MobilePlayerIsSignedInByTheGameService()
		{
			Environment.SetEnvironmentVariable("MOBILE_PLAYER_ID", "g-1234");
			Boot();
			Do("click GUI/PanelStart/BtnStart", "wait 2");
			var user = server.Store.Users.Single(u => u.MobileId == "g-1234");
			Assert.Equal(user.Id, Main.UserData.iD);
			Assert.True(server.Store.Tokens.ContainsKey(PlayerPrefs.GetString("token")));
			// A new player: the edit tutorial's level (see MissionTests), the player's name in the profile.
			Do("wait 3");
			Assert.Equal("MyFirstLevel", Settings.levelData.name);
			Assert.Equal(user.Username, Main.UserData.username);
		}
	}
}
