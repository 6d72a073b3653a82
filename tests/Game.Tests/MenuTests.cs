// The menus of the main scene, clicked through as a player does: sections and keys, profile, community list, level info,
// achievements, daily missions, customization, settings; then the rules they rest on.
using System;
using System.Linq;
using Host;
using Renvevo;
using Renvevo.Achievement;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests
{
	public class MenuTests : GameTest
	{
		const string Play = "GUI/MenuJeu/", Info = "GUI/MenuJeu/Background/LevelInfo/", Profile = "StaticAcrossScenes/PopupManager/Profil/";

		// The level cards on screen, by level name.
		static PlayMenuThumbnail Card(string name) => UnityEngine.Object.FindObjectsOfType<PlayMenuThumbnail>().Single(c => c.levelName.text == name);
		static string[] Cards() => UnityEngine.Object.FindObjectsOfType<PlayMenuThumbnail>().Where(c => c.gameObject.activeInHierarchy).Select(c => c.levelName.text).ToArray();

		[Fact]
		public void SectionsOpenFromTheMainMenuAndCloseWithBackOrEscape()
		{
			SignIn("alice@example.com", "alice");
			Do("click GUI/MainMenu/Panel/BtnPlay", "wait 2");
			Assert.True(Shown("GUI/MenuJeu") && !Shown("GUI/MainMenu/Panel/BtnPlay"));
			Do("click GUI/BtnBack", "wait 1");
			Assert.True(Shown("GUI/MainMenu/Panel/BtnPlay") && !Shown("GUI/MenuJeu"));
			Do("click GUI/MainMenu/Panel/BtnSettings", "wait 1");
			Assert.Contains("Settings/Main/BtnLogout  [button] \"Log out\"", Do("screen"));
			// Escape on the keyboard closes the popup on top (the menus' input manager reads the keys).
			Do("key Escape", "wait 1");
			Assert.False(Shown("StaticAcrossScenes/PopupManager/Settings"));
			Do("click GUI/MainMenu/Panel/BtnPlay", "wait 2", "click " + Play + "Tabs/BtnNew", "wait 2");
			DeviceEvents.Click(Card("Forest Run").gameObject);
			Do("wait 1");
			Assert.Contains(Info + "levelName  \"Forest Run\"", Do("screen"));
			Do("key Escape", "wait 1");
			Assert.False(Shown(Info + "playBtn"));
			Assert.True(Shown(Play + "Tabs/BtnNew"));
		}

		[Fact]
		public void ProfileShowsThePlayersDataRankAndDivision()
		{
			Alice.Stats["nbLevelSucceed"] = 4;
			server.Store.Levels.RemoveAll(l => l.Mission != null);
			SignIn("alice@example.com", "alice");
			Do("click GUI/Hud/BtnProfil", "wait 2");
			var screen = Do("screen");
			Assert.Contains(Profile + "Username  \"alice\"", screen);
			Assert.Contains(Profile + "SoftCurrency  \"800\"", screen);
			Assert.Contains(Profile + "NbLevelSucceed  \"4\"", screen);
			// No mission on the server: none done.
			Assert.Contains(Profile + "NbTutoSucceed  \"0.00%\"", screen);
			// Honor 60 is the threshold of level 4 of division 0 (thresholds 0 20 40 60 80); a level is reached only above its threshold, as the end-of-level panel counts: shown as level 3, 20 of 20 towards level 4.
			Assert.Contains(Profile + "Rank/Level  \"3\"", screen);
			Assert.Contains(Profile + "Rank/Honor  \"20 / 20\"", screen);
			Do("click " + Profile + "BtnRanking", "wait 2");
			Assert.Contains("Ranking/Panel/Content/PlayerDetail(Clone)/Name  \"alice\"", Do("screen"));
			Do("click StaticAcrossScenes/PopupManager/Ranking/Panel/BtnClose", "wait 1");
			// The collection: 9 kinds of collectible objects, each listed once (an object of every universe is in each universe's list).
			Assert.Contains(Profile + "NbObjectCollectionText  \"5/9\"", screen);
			Do("click " + Profile + "BtnCollection", "wait 1");
			var blob = UnityEngine.Object.FindObjectsOfType<ItemCollection>().Single();
			Assert.Equal(("HedgeBlob", "x2"), (blob.itemName.text, blob.nbItemText.text));
			DeviceEvents.Click(blob.gameObject);
			Do("wait 1");
			Assert.Contains("ItemDetail/categoryText  \"Characters\"", Do("screen"));
			Do("click StaticAcrossScenes/PopupManager/ItemDetail/BtnClose", "click StaticAcrossScenes/PopupManager/Collection/BtnClose", "click " + Profile + "BtnClose", "wait 1");
			Assert.False(Shown(Profile + "Username"));
		}

		[Fact]
		public void CommunityListsPublishedLevelsOfTheUniverseBySortingAndSearch()
		{
			SignIn("alice@example.com", "alice");
			Do("click GUI/MainMenu/Panel/BtnPlay", "wait 2", "click " + Play + "Tabs/BtnFeatured", "wait 2");
			Assert.Equal(new[] { "Forest Run" }, Cards());
			// Newest first, forest levels of the month only, with their stored thumbnail; a missing one leaves the default picture.
			server.Store.Blobs["leveldata/thumbnails_dev/thumbnail_1005.png"] = new Texture2D(3, 2).EncodeToPNG();
			Do("click " + Play + "Tabs/BtnNew", "wait 2");
			Assert.Equal(new[] { "Coin Valley", "Forest Run", "Sky Bridge" }, Cards());
			Assert.Equal(Card("Sky Bridge").defaultThumbnail, Card("Sky Bridge").levelPicture.sprite);
			Assert.Equal(3, Card("Coin Valley").levelPicture.sprite.texture.width);
			Do("type " + Play + "Search sky", "click " + Play + "BtnSearch", "wait 2");
			Assert.Equal(new[] { "Sky Bridge" }, Cards());
		}

		[Fact]
		public void LevelInfoSharesCopiesReportsAndPlaysTheLevel()
		{
			SignIn("alice@example.com", "alice");
			Do("click GUI/MainMenu/Panel/BtnPlay", "wait 2", "click " + Play + "Tabs/BtnNew", "wait 2");
			DeviceEvents.Click(Card("Coin Valley").gameObject);
			Do("wait 1", "click " + Info + "shareBtn", "wait 1", "click StaticAcrossScenes/PopupManager/ShareLevel/Panel/BtnCopy");
			Assert.Equal("https://links.example/LINK_ID?gameId=1005&userId=2", GUIUtility.systemCopyBuffer);
			Do("click StaticAcrossScenes/PopupManager/ShareLevel/Panel/BtnClose");

			// Alice's three unlocked slots hold her levels: the copy is refused and the shop offered, until a fourth is unlocked.
			Do("click " + Info + "downloadBtn", "wait 2");
			Assert.Contains("\"Go to shop\"", Do("screen"));
			Do("click StaticAcrossScenes/PopupManager/CopyResult/BtnOk", "wait 1");
			Alice.Unlocked = 4;
			Do("click " + Info + "downloadBtn", "wait 2");
			var copy = server.Store.Levels.Single(l => l.Owner == "2" && l.From == 1005);
			Assert.Equal(4, copy.MapIndex);
			Assert.Contains("\"This level has been downloaded to your map\"", Do("screen"));
			Do("click StaticAcrossScenes/PopupManager/CopyResult/BtnOk", "wait 1");

			// A report needs a reason and a comment.
			Do("click " + Info + "reportBtn", "wait 1", "click " + Play + "Report/Bg/toggleName");
			Assert.False(Commands.Find(Play + "Report/Bg/BtnConfirm").GetComponent<UnityEngine.UI.Button>().interactable);
			Do("type " + Play + "Report/Bg/Comment rude name", "click " + Play + "Report/Bg/BtnConfirm", "wait 1");
			var report = server.Store.Reports.Single();
			Assert.Equal(1005, (int)report["idLevelData"]);
			Assert.Equal((int)PopupReport.eReportReason.NAME, (int)report["reason"]);

			int plays = server.Store.Levels.Single(l => l.Id == 1005).Plays;
			Do("click " + Info + "playBtn", "wait 3");
			Assert.Equal(plays + 1, server.Store.Levels.Single(l => l.Id == 1005).Plays);
			Assert.Equal("main", SceneManager.GetActiveScene().name);
			Assert.Equal(1005, Settings.levelData.iD);
		}

		[Fact]
		public void ClaimingAnAchievementLevelAddsItsChestToTheCurrencies()
		{
			Alice.Stats["enemiesKilled"] = 6;
			SignIn("alice@example.com", "alice");
			Do("click GUI/Hud/BtnProfil", "wait 2", "click " + Profile + "BtnAchievements", "wait 1");
			var row = UnityEngine.Object.FindObjectsOfType<AchievementDetails>().Single(r => r.title.text == "Kill5");
			Assert.Equal("6/5", row.progression.text);
			DeviceEvents.Click(row.rewardCollectButton.gameObject);
			Do("wait 2");
			Assert.Equal(900, Alice.Soft);
			Assert.Equal(900, Main.UserData.profile.softCurrency);
			Assert.Contains(Profile + "SoftCurrency  \"900\"", Do("screen"));
			Assert.Contains("GUI/Hud/Coins/Soft  \"900\"", Do("screen"));
			// The row moves on to the next level, not yet reached.
			Assert.Equal("6/50", row.progression.text);
			Assert.False(row.rewardCollectButton.gameObject.activeSelf);
			Assert.Equal(1, Alice.Achievements[3]);
		}

		[Fact]
		public void DailyMissionsGiveTheirRewardOnceAllThreeAreWon()
		{
			SignIn("alice@example.com", "alice");
			Do("click GUI/MainMenu/Panel/BtnPlay", "wait 2", "click " + Play + "BtnDailyMissions", "wait 2");
			Assert.Contains("Main/BtnValidate  [button] \"Begin\"", Do("screen"));
			// The three levels of the day are won elsewhere (the level scene).
			foreach (var t in UnityEngine.Object.FindObjectsOfType<DailyThumbnail>())
				server.Store.Score(Alice, server.Store.Levels.Single(l => l.Id == t.LevelData.iD), true).LastReward = DateTime.UtcNow;
			Do("click " + Play + "DailyMissions/Main/BtnClose", "wait 1");
			Do("click " + Play + "BtnDailyMissions", "wait 2");
			Assert.Contains("Main/BtnValidate  [button] \"GetReward\"", Do("screen"));
			int honor = Alice.Honor;
			Do("click " + Play + "DailyMissions/Main/BtnValidate", "wait 2");
			Assert.Equal(honor + 50, Alice.Honor);
			Assert.Equal(Alice.Honor, Main.UserData.profile.honor);
			Assert.Contains("GUI/Hud/Coins/Soft  \"" + Alice.Soft + "\"", Do("screen"));
			Assert.Contains("Main/BtnValidate  [button] \"Quit\"", Do("screen"));
		}

		[Fact]
		public void CustomizationEquipsAnOwnedPartWhenTheScreenIsLeft()
		{
			Alice.Customs[5] = 0;
			server.Store.Customizations.Add(Newtonsoft.Json.Linq.JObject.FromObject(new { idCustomization = 7, name = "hat/hat_lost", type = "hat", quality = 1, cost = 10 }));
			Alice.Customs[7] = 1;
			SignIn("alice@example.com", "alice");
			Do("click GUI/Hud/BtnProfil", "wait 2", "click " + Profile + "BtnCustomize", "wait 1");
			var scarf = UnityEngine.Object.FindObjectsOfType<SkinPartUI>().Single(t => t.customizationObject.id == 5);
			Assert.True(scarf.possessed && scarf.gameObject.activeInHierarchy);
			DeviceEvents.Click(scarf.gameObject);
			Do("click StaticAcrossScenes/PopupManager/MenuCharacter/BtnBack", "wait 2");
			Assert.Equal(1, Alice.Customs[5]);
			Assert.Contains(Main.UserData.equippedCustomizationObjects, c => c.id == 5);
			Assert.True(Shown(Profile + "Username"));
			// A part whose art is missing is worn as the default one.
			Assert.NotNull(Commands.Find(Profile + "Character/Rig/Hat_Default"));
			// A part not owned leads to the shop instead.
			Do("click " + Profile + "BtnCustomize", "wait 1", "click StaticAcrossScenes/PopupManager/MenuCharacter/Categories/Hat", "wait 1");
			DeviceEvents.Click(UnityEngine.Object.FindObjectsOfType<SkinPartUI>().Single(t => t.customizationObject.id == 3).gameObject);
			Do("wait 1");
			Assert.True(Shown("StaticAcrossScenes/PopupManager/MenuCharacter/ToShop/Panel/BtnShop"));
		}

		[Fact]
		public void SettingsKeepTheSoundLevelsAndLogOutOnlyOnceConfirmed()
		{
			SignIn("alice@example.com", "alice");
			const string s = "StaticAcrossScenes/PopupManager/Settings/";
			Do("click GUI/MainMenu/Panel/BtnSettings", "wait 1", "click " + s + "Main/BtnSound", "wait 1");
			DeviceEvents.Slide(Commands.Find(s + "Sound/Music"), 0.25f);
			Do("click " + s + "BtnBack", "wait 1");
			Assert.Equal(0.25f, PlayerPrefs.GetFloat("soundMusic"));
			Do("click " + s + "Main/BtnLanguage", "wait 1", "click " + s + "Language/LangFr", "click " + s + "BtnBack", "wait 1");
			Assert.Equal("fr-FR", I2.Loc.LocalizationManager.CurrentLanguageCode);
			string opened = null;
			Action<LogType, string> url = (type, line) => opened = line.StartsWith("Application.OpenURL: ") ? line.Substring(21) : opened;
			Debug.logged += url;
			Do("click " + s + "Main/BtnFeedback/BtnMail");
			Debug.logged -= url;
			Assert.StartsWith("mailto:", opened);
			Do("click " + s + "Main/BtnLogout", "wait 1", "click StaticAcrossScenes/PopupManager/ConfirmLogout/BtnNo", "wait 1");
			Assert.True(PlayerPrefs.HasKey("token"));
			Assert.True(Shown(s + "Main/BtnLogout"));
			Do("click " + s + "Main/BtnLogout", "wait 1", "click StaticAcrossScenes/PopupManager/ConfirmLogout/BtnYes", "wait 2");
			Assert.False(PlayerPrefs.HasKey("token"));
			Assert.True(Shown("GUI/MenuConnection/BtnLogin"));
		}

		[Fact]
		public void WithAPadEscapeOpensTheSettingsAndBackLeadsToTheMainMenu()
		{
			Boot();
			Input.SetJoystickNames("Pad");
			// At "Press start" the pad's first push selects it, and Submit passes it to the connection screen.
			Do("wait 2.5", "key DownArrow", "key JoystickButton0", "wait 1");
			Assert.True(Shown("GUI/MenuConnection/BtnLogin"));
			// Down reaches "I already have an account"; after the typing, Down from the password reaches Validate.
			Do("key DownArrow", "key JoystickButton0", "type GUI/MenuConnection/Form/Email alice@example.com", "type GUI/MenuConnection/Form/Password alice",
				"key DownArrow", "key JoystickButton0", "wait 3");
			// The main menu selects its first button; Down then Submit opens the next one's section.
			Assert.Equal("BtnCreate", EventSystem.current.currentSelectedGameObject.name);
			Do("key DownArrow", "key JoystickButton0", "wait 2");
			Assert.True(Shown("GUI/MenuAdventure/Islands/Tuto"));
			Do("key JoystickButton1", "wait 1", "click GUI/MainMenu/Panel/BtnPlay", "wait 2");
			Assert.Equal(ControllerSystem.State.MenuPlay, ControllerSystem.Instance.GetState());
			Do("key JoystickButton1", "wait 1");
			Assert.True(Shown("GUI/MainMenu/Panel/BtnPlay") && !Shown("GUI/MenuJeu"));
			Do("key Escape", "wait 1");
			Assert.True(Shown("StaticAcrossScenes/PopupManager/Settings/Main/BtnLogout"));
			Assert.Equal(ControllerSystem.State.Settings, ControllerSystem.Instance.GetState());
			Do("key JoystickButton1", "wait 1");
			Assert.False(Shown("StaticAcrossScenes/PopupManager/Settings"));
			Assert.Equal(ControllerSystem.State.MainMenu, ControllerSystem.Instance.GetState());
			// Start on the main menu opens the settings too.
			Do("key JoystickButton7", "wait 1");
			Assert.True(Shown("StaticAcrossScenes/PopupManager/Settings/Main/BtnLogout"));
			Do("key JoystickButton1", "wait 1");
			// Y opens the shop on its Chests tab: Down reaches the first chest's Open, A opens its popup, A buys it (150 of 800 gold).
			Do("key JoystickButton3", "wait 1", "key DownArrow", "key JoystickButton0", "wait 1", "key JoystickButton0", "wait 2");
			Assert.Equal(650, Alice.Soft);
			Do("key JoystickButton0", "wait 1", "key JoystickButton1", "wait 1");
			// X opens the profile: A opens Achievements, and B closes it, back to the profile.
			Do("key JoystickButton2", "wait 1", "key JoystickButton0", "wait 1", "key JoystickButton1", "wait 1");
			Assert.Equal(("BtnAchievements", ControllerSystem.State.Profil), (EventSystem.current.currentSelectedGameObject.name, ControllerSystem.Instance.GetState()));
			// In the settings' Sound page the stick steps the music slider down a tenth.
			Do("key JoystickButton1", "wait 1", "key JoystickButton7", "wait 1", "key JoystickButton0", "wait 1", "key LeftArrow", "key JoystickButton1", "wait 1", "key JoystickButton1", "wait 1");
			Assert.Equal(0.9f, PlayerPrefs.GetFloat("soundMusic"), 3);
			// Going to a state lower in the stack drops every state above it: back then leads below it.
			var cs = ControllerSystem.Instance;
			foreach (var st in new[] { ControllerSystem.State.MenuPlay, ControllerSystem.State.MenuPlayPopinLevel, ControllerSystem.State.MenuPlayPopinReport, ControllerSystem.State.MenuPlay })
				cs.ChangeState(st, true);
			cs.ChangeState(true);
			Assert.Equal(ControllerSystem.State.MainMenu, cs.GetState());
			// In the create menu, Submit opens the highlighted slot, then presses its selected Edit: the level opens in the editor.
			Do("click GUI/MainMenu/Panel/BtnCreate", "wait 2", "key JoystickButton0", "wait 1");
			Assert.True(Shown("IlesCreate/Bubble/Bulle/Panel/Created/BtnEdit"));
			Assert.Equal("BtnEdit", EventSystem.current.currentSelectedGameObject.name);
			Do("key JoystickButton0", "wait 4");
			Assert.Equal(Renvevo.Level.LevelManager.LevelState.Edit, Renvevo.Level.LevelManager.State);
			// Start pauses; Down passes Options and Report to Menu, which leaves the level for the menus.
			Do("key JoystickButton7", "wait 1", "key DownArrow", "key DownArrow", "key DownArrow", "key JoystickButton0", "wait 4");
			Assert.Equal("MainScene", SceneManager.GetActiveScene().name);
		}
	}
}
