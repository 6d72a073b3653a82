// The first job from the start: sign-up, log-in, sign-in again with the kept token, mobile and Steam sign-in, password reset, log-out;
// through the start's scenes, commands and the server stand-in.
using System;
using System.Collections.Generic;
using System.Linq;
using Host;
using Renvevo;
using Renvevo.Level;
using UnityEngine;
using UnityEngine.EventSystems;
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
			var sent = new List<string>();
			Action<LogType, string> log = (type, line) => { if (line.StartsWith("Analytics ") || line.StartsWith("Amplitude.")) sent.Add(line); };
			Debug.logged += log;
			Form("BtnSignUp", "zoe@example.com", "zoe-secret", "zoe");
			Debug.logged -= log;
			var user = server.Store.Users.Single(u => u.Email == "zoe@example.com");
			// The sign-up and the connection are reported to Amplitude and Unity Analytics, under the new player's id.
			Assert.Equal(new[] { "Register", "Connection", "GameOpen" }, sent.Where(l => l.StartsWith("Amplitude.logEvent ")).Take(3).Select(l => l.Split(' ')[1]));
			Assert.Contains("Amplitude.setUserId " + user.Id, sent);
			Assert.Contains("Analytics user id: " + user.Id, sent);
			Assert.Equal("zoe", Main.UserData.username);
			Assert.False(string.IsNullOrEmpty(PlayerPrefs.GetString("token")));
			// A new player is taken into the edit tutorial at once (see MissionTests); quitting it leads to the menus.
			Do("wait 3");
			Assert.Equal("MyFirstLevel", Settings.levelData.name);
			Do("key Escape", "click PopupPause/Panel/BtnMenu", "wait 1", "click Dialog/DialogAlert/Panel/Content/Buttons/DismissiveButton", "wait 4");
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
		public void GuestOpensASharedLinkPlaysTheLevelToTheFlagAndTheSharingUsersBoxGivesItsReward()
		{
			// Opened with a shared link and no account: the level is played as a guest, and its flag asks to sign in.
			Environment.SetEnvironmentVariable("GAME_URL", "https://links.example/LINK_ID?gameId=1005&userId=2");
			Boot();
			Assert.Equal((1005, LevelManager.LevelState.Play), (Settings.levelData.iD, LevelManager.State));
			Do("key RightArrow 10", "wait 3");
			Assert.Contains("Play/AskLogin/Panel/Title  \"WellDone\"", Do("screen"));
			Assert.Equal(1, Alice.Stats["sharingRewardToGet"]);
			// Its button leads to the sign-in screen, not back into the level.
			Do("click Play/AskLogin/Panel/BtnLogin", "wait 3");
			Assert.True(Shown("GUI/MenuConnection/BtnLogin"));
			Assert.Equal("MainScene", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);

			// The sharing user, signed in again on the next start, finds the play's reward in the box; a tap brings it to the HUD.
			Environment.SetEnvironmentVariable("GAME_URL", null);
			SignIn("alice@example.com", "alice");
			Boot();
			Do("wait 2");
			Assert.Equal(20, Commands.Find("GUI/SharingBox").GetComponentsInChildren<CurrencyFloatingComponent>().Length);
			Do("click GUI/SharingBox", "wait 2");
			Assert.Contains("GUI/Hud/Coins/Soft  \"810\"", Do("screen"));

			// A link whose game id is no number starts as usual: her next play from the menu is her own, not a shared one.
			Environment.SetEnvironmentVariable("GAME_URL", "https://links.example/LINK_ID?gameId=abc&userId=1");
			Boot();
			Do("wait 2", "click GUI/MainMenu/Panel/BtnPlay", "wait 2", "click GUI/MenuJeu/Tabs/BtnNew", "wait 2");
			DeviceEvents.Click(UnityEngine.Object.FindObjectsOfType<PlayMenuThumbnail>().First(c => c.levelName.text == "Coin Valley").gameObject);
			Do("wait 1", "click GUI/MenuJeu/Background/LevelInfo/playBtn", "wait 1");
			Assert.Equal(1, Alice.Stats.GetValueOrDefault("communityLevelsPlayed"));
			Assert.Equal(0, server.Store.Users.Single(u => u.Id == "1").Stats.GetValueOrDefault("sharingRewardToGet"));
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

		[Fact]
		public void SteamSignInReportsThatNoSteamClientRuns()
		{
			Boot();
			Do("click GUI/PanelStart/BtnStart", "wait 1", "click GUI/MenuConnection/BtnSteam", "wait 1");
			var screen = Do("screen");
			Assert.Contains("Toast/Text  \"Error with Steam. Is it launched\"", screen);
			Assert.Contains("GUI/MenuConnection/BtnSteam", screen);
			Assert.DoesNotContain("Loading...", screen);
			Assert.False(PlayerPrefs.HasKey("token"));
		}

		[Fact]
		public void ForgottenPasswordIsConfirmedForAKnownEmailAndRefusedForAnUnknownOne()
		{
			Boot();
			Do("click GUI/PanelStart/BtnStart", "wait 1", "click GUI/MenuConnection/BtnLogin");
			string Reset(string email)
			{
				Do("click GUI/MenuConnection/Form/BtnResetPassword", "wait 1", "type Dialog/DialogPrompt/Panel/Content/InputField " + email,
					"click Dialog/DialogPrompt/Panel/Content/Buttons/AffirmativeButton", "wait 2");
				var screen = Do("screen");
				Do("click Dialog/DialogAlert/Panel/Content/Buttons/AffirmativeButton", "wait 1");
				return screen;
			}
			Assert.Contains("Dialog/DialogAlert/Panel/Content/Body  \"Password recovery\"", Reset("alice@example.com"));
			Assert.Contains("Dialog/DialogAlert/Panel/Content/Body  \"Email unknown\"", Reset("nobody@example.com"));
		}

		[Fact]
		public void LoggingOutInTheSettingsStopsTheAutomaticMobileSignIn()
		{
			var alice = server.Store.Users.Single(u => u.Email == "alice@example.com");
			alice.MobileId = "g-alice";
			Environment.SetEnvironmentVariable("MOBILE_PLAYER_ID", "g-alice");
			Boot();
			Do("click GUI/PanelStart/BtnStart", "wait 3");
			Assert.Equal(alice.Id, Main.UserData.iD);
			Do("click GUI/MainMenu/Panel/BtnSettings", "wait 1", "click StaticAcrossScenes/PopupManager/Settings/Main/BtnLogout", "wait 1",
				"click StaticAcrossScenes/PopupManager/ConfirmLogout/BtnYes", "wait 2");
			var screen = Do("screen");
			Assert.Contains("GUI/MenuConnection/BtnLogin", screen);
			Assert.DoesNotContain("StaticAcrossScenes/PopupManager/Settings", screen);
			// After a restart the game service no longer signs in by itself; its button still does.
			Boot();
			Do("click GUI/PanelStart/BtnStart", "wait 3");
			Assert.False(PlayerPrefs.HasKey("token"));
			Assert.Contains("GUI/MenuConnection/BtnLogin", Do("screen"));
			Do("call Main Main.LoginWithMobileClicked", "wait 3");
			Assert.Equal(alice.Id, Main.UserData.iD);
		}
	}
}
