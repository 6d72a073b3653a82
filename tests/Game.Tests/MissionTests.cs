// Missions and tutorials, played as a player does: a mission from the adventure map to its stars and reward, quitting a mission,
// a new player's edit tutorial, the adventure tutorial's guide; then the rules they rest on (mission and island locks, stars).
using System;
using System.Collections.Generic;
using System.Linq;
using Host;
using MoreMountains.CorgiEngine;
using Renvevo.Level;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests
{
	public class MissionTests : GameTest
	{
		const string Bubble = "GUI/MenuAdventure/BulleMission/Panel/", Finish = "Play/FinishLesson/";
		// The markers of the island shown, by mission number.
		static MissionElement Mission(int number) => UnityEngine.Object.FindObjectsOfType<MissionElement>().Single(m => m.missionID == number && m.gameObject.activeInHierarchy);
		void Won(int missionLevel, int stars) => server.Store.Scores[Alice.Id + ":" + missionLevel] = new GameServer.Score { Stars = stars };

		// The screen point of a point of the level.
		static string Cell(float x, float y)
		{
			var p = Camera.main.WorldToScreenPoint(new Vector3(x, y, 0f));
			return p.x.ToString("0", System.Globalization.CultureInfo.InvariantCulture) + " " + p.y.ToString("0", System.Globalization.CultureInfo.InvariantCulture);
		}

		// The mission's marker on the map, then Play in its bubble.
		static void Launch(int number)
		{
			DeviceEvents.Click(Mission(number).gameObject);
			Do("wait 1", "click " + Bubble + "Mission/Button", "wait 5");
		}

		// Runs right, holding the arrow (and jumping from the given places), until the player passes x or the level ends.
		static void RunTo(float x, params float[] jumps)
		{
			Input.SetKey(KeyCode.RightArrow, true);
			for (int i = 0; i < 900 && GameManager.Player != null && GameManager.Player.isActiveAndEnabled && GameManager.Player.transform.position.x < x; i++)
			{
				float at = GameManager.Player.transform.position.x;
				Input.SetKey(KeyCode.Space, jumps.Any(j => at > j - 0.5f && at < j + 2.5f));
				Do("wait 0.016");
			}
			Input.SetKey(KeyCode.Space, false);
			Input.SetKey(KeyCode.RightArrow, false);
		}

		[Fact]
		public void BuildMissionIsPlayedFromTheAdventureMapToItsStarsAndReward()
		{
			// The first island done: the build island is open, its mission 1 has a pit the player is given two platforms for.
			foreach (int id in new[] { 1, 2, 3, 4, 5 }) Won(id, 3);
			Alice.Stats["nbTotalStars"] = 15;
			SignIn("alice@example.com", "alice");
			Do("click GUI/MainMenu/Panel/BtnAdventure", "wait 3", "click GUI/MenuAdventure/Islands/Build", "wait 1");
			Assert.Contains("GUI/MenuAdventure/IslandsDone/Build  \"0 / 1\"", Do("screen"));
			Launch(1);
			Assert.Equal(LevelManager.LevelState.Adventure, LevelManager.State);
			Assert.Contains("Lesson/Intro/Title  \"Mission 1\"", Do("screen"));

			// In the editor (entered once the view has settled on the player, so the palette covers no cell of row 3), a platform over each half of the pit (x 11-19); a third is refused.
			Do("wait 3", "click Play/BtnGoToEdit", "wait 1");
			foreach (var x in new[] { 13.5f, 17.5f, 8.5f })
			{
				Do("click Edit/Canvas/UI/CategoryButtons/BtnObjects", "click Edit/Canvas/UI/PanelThumbnail/Scroll/Bonus/p_Platform_Forest", "wait 0.5");
				Do("touch " + Cell(x, 3.5f), "wait 0.5", "click Edit/Canvas/UI/PanelThumbnail/BtnClose", "wait 0.5");
			}
			Assert.Equal(new[] { 13.5f, 17.5f }, Settings.levelData.objectInstance.SelectMany(l => l).Where(o => o.BrickParent_idBrickParent == 4001).Select(o => o.x));
			Assert.Equal(0, Settings.levelData.adventure.authorizedObjects[4001]);

			// Played: over the platforms to the flag at x 30; three stars (no block used), 10 coins a star.
			Do("click Edit/Canvas/UI/BtnPlayTest", "wait 1");
			RunTo(30f, 10f, 14.5f);
			Do("wait 4");
			var screen = Do("screen");
			Assert.Contains(Finish + "Reward/Value  \"30\"", screen);
			Assert.True(Shown(Finish + "Stars/Star1/Full") && Shown(Finish + "Stars/Star2/Full") && Shown(Finish + "Stars/Star3/Full"));
			Assert.False(Shown(Finish + "BtnNext"));
			Assert.Equal(3, server.Store.Scores[Alice.Id + ":7"].Stars);
			Assert.Equal((830, 1), (Alice.Soft, Alice.Stats["buildMissionsSucceeded"]));

			// Back on the map: the mission shows its stars, the island is done and the code island opens.
			Do("click " + Finish + "BtnBack", "wait 5");
			Assert.Equal("MainScene", SceneManager.GetActiveScene().name);
			screen = Do("screen");
			Assert.Contains("GUI/MenuAdventure/IslandsDone/Build  \"1 / 1\"", screen);
			Assert.DoesNotContain("IslandsDone/Code/Lock", screen);
			Assert.Contains("GUI/Hud/Coins/Soft  \"830\"", screen);
			Assert.True(Mission(1).starContainer.activeSelf && Mission(1).starImages.All(s => s.sprite == Mission(1).fullStar));
		}

		[Fact]
		public void AMissionWonWhileTheServerLosesItStillShowsItsStars()
		{
			SignIn("alice@example.com", "alice");
			Do("click GUI/MainMenu/Panel/BtnAdventure", "wait 3");
			Launch(1);
			// The server no longer has the mission: its finish is refused, and the stars are this run's.
			server.Store.Levels.RemoveAll(l => l.Id == 1);
			RunTo(21f);
			Do("wait 4");
			Assert.True(Shown(Finish + "Stars/Star1/Full") && Shown(Finish + "Stars/Star2/Full") && Shown(Finish + "Stars/Star3/Full"));
		}

		[Fact]
		public void QuittingAMissionAbortsTheAdventureTutorialAndGoesBackToTheMap()
		{
			Alice.Tuto[3] = 5;
			SignIn("alice@example.com", "alice");
			Do("click GUI/MainMenu/Panel/BtnAdventure", "wait 3");
			Launch(1);
			Do("click Lesson/BtnQuit");
			Assert.Contains("Lesson/PopupQuitTuto/BtnQuit  [button] \"Quit\"", Do("screen"));
			// Stay closes the popup; Quit reports the tutorial as aborted, then the map shows again.
			Do("click Lesson/PopupQuitTuto/BtnStay");
			Assert.False(Shown("Lesson/PopupQuitTuto"));
			Assert.Equal(LevelManager.LevelState.Adventure, LevelManager.State);
			Do("click Lesson/BtnQuit", "click Lesson/PopupQuitTuto/BtnQuit", "wait 5");
			Assert.Equal(-1, Alice.Tuto[3]);
			Assert.Equal("MainScene", SceneManager.GetActiveScene().name);
			Assert.True(Shown("GUI/MenuAdventure/Islands/Tuto") && Mission(1) != null);
			Assert.False(server.Store.Scores.ContainsKey(Alice.Id + ":1"));
		}

		[Fact]
		public void NewPlayerIsTakenIntoTheEditTutorialOnSignUp()
		{
			Boot();
			Do("click GUI/PanelStart/BtnStart", "wait 1");
			Form("BtnSignUp", "zoe@example.com", "zoe-secret", "zoe");
			Do("wait 5");
			// The tutorial's chest is opened and the starter level copied to the first slot, then played at once (no edit button yet).
			var zoe = server.Store.Users.Single(u => u.Username == "zoe");
			Assert.Equal((1, 2), (zoe.Chests, zoe.Tuto[3]));
			var level = server.Store.Levels.Single(l => l.Owner == zoe.Id);
			Assert.Equal((6, 1), (level.From, level.MapIndex));
			Assert.Equal(LevelManager.LevelState.PlayTest, LevelManager.State);
			Assert.Equal(level.Id, Settings.levelData.iD);
			Assert.False(Shown("Play/BtnGoToEdit"));

			// The player falls in the level's pit: the edit button shows, with the tutorial's popup.
			RunTo(30f);
			Do("wait 1");
			Assert.True(Shown("Play/BtnGoToEdit") && Shown("Play/TutoEditPopUp/Panel/Text"));
			Do("click Play/BtnGoToEdit", "wait 1");
			Assert.Equal(LevelManager.LevelState.Edit, LevelManager.State);
			Assert.True(Shown("StaticAcrossScenes/TutoEdit/PopupEditDesc/Panel/Text1"));
			Do("click StaticAcrossScenes/TutoEdit/PopupEditDesc/Panel/BtnOk", "wait 1");
			Assert.False(Shown("StaticAcrossScenes/TutoEdit/PopupEditDesc"));
			// The ground category: its dirt thumbnail is pointed at.
			Do("click Edit/Canvas/UI/CategoryButtons/BtnGround", "wait 1");
			Assert.Equal(4, TutoEditManager.instance.editTutoStep);
			Assert.True(Commands.Find("Edit/Canvas/UI/PanelThumbnail/Scroll/Tile/p_Dirt", false).GetComponent<Animation>().isPlaying);

			// Quitting it (the menu of the pause popup, then Quit): the edit and shop tutorials are over, the menus show.
			Do("click Edit/Canvas/UI/BtnPlayTest", "wait 1", "key Escape", "click PopupPause/Panel/BtnMenu", "wait 1");
			Assert.Contains("Dialog/DialogAlert/Panel/Content/Buttons/DismissiveButton  [button] \"QUIT\"", Do("screen"));
			Do("click Dialog/DialogAlert/Panel/Content/Buttons/DismissiveButton", "wait 5");
			Assert.Equal((-1, -1), (zoe.Tuto[3], zoe.Tuto[4]));
			Assert.Equal("MainScene", SceneManager.GetActiveScene().name);
			Assert.False(TutoEditManager.instance.tutoEditActivated);
		}

		[Fact]
		public void AdventureTutorialGuidesThePlayerToTheObjectsInMissionFour()
		{
			Alice.Stats["nbTotalStars"] = 9;
			foreach (int id in new[] { 1, 2, 3 }) Won(id, 3);
			SignIn("alice@example.com", "alice");
			Do("click GUI/MainMenu/Panel/BtnAdventure", "wait 3");
			Launch(4);
			// In the editor the guide speaks and shows the objects' button above a dimmed screen; a click on it ends the step.
			Do("click Play/BtnGoToEdit", "wait 2");
			var screen = Do("screen");
			Assert.Contains("Edit/Canvas/UI/Dialog/Text  \"TutoAdventureMission4_1\"", screen);
			Assert.Contains("Edit/Canvas/BG/tempParent/BtnObjects(Clone)  [button] \"Objects\"", screen);
			Do("click Edit/Canvas/BG/tempParent/BtnObjects(Clone)", "wait 1");
			Assert.False(Shown("Edit/Canvas/BG") || TutoAdventureManager.Instance.displayingStep);
			Assert.Equal(1, TutoAdventureManager.Instance.currentStep);
		}

		[Fact]
		public void MissionsOpenWithTheStarsWonAndAnIslandOnceTheIslandBeforeIsDone()
		{
			// Missions 1 and 2 won with a star each: mission 3 (2 stars needed) is open, 4 (3 needed) shows what it lacks; the build island is locked.
			Won(1, 1); Won(2, 1);
			Alice.Stats["nbTotalStars"] = 2;
			SignIn("alice@example.com", "alice");
			Do("click GUI/MainMenu/Panel/BtnAdventure", "wait 3");
			Assert.Equal(new[] { false, false, false, true, true }, new[] { 1, 2, 3, 4, 5 }.Select(n => Mission(n).isLocked));
			Assert.Equal(("2", " / 3"), (Mission(4).currentStarsText.text, Mission(4).starsRequiredText.text));
			var screen = Do("screen");
			Assert.Contains("GUI/MenuAdventure/IslandsDone/Build/Lock  \"Locked\"", screen);
			Assert.DoesNotContain("IslandsDone/Tuto/Lock", screen);
			Do("click GUI/MenuAdventure/Islands/Build", "wait 1");
			Assert.Equal(0, Mission(1).data.adventure.islandIndex);

			// Every mission of the first island won once: the build island opens (not the code island after it).
			foreach (int id in new[] { 3, 4, 5 }) Won(id, 1);
			Alice.Stats["nbTotalStars"] = 5;
			SignIn("alice@example.com", "alice");
			Do("click GUI/MainMenu/Panel/BtnAdventure", "wait 3");
			screen = Do("screen");
			Assert.DoesNotContain("IslandsDone/Build/Lock", screen);
			Assert.Contains("GUI/MenuAdventure/IslandsDone/Code/Lock  \"Locked\"", screen);
			Do("click GUI/MenuAdventure/Islands/Build", "wait 1");
			DeviceEvents.Click(Mission(1).gameObject);
			Do("wait 1");
			Assert.Contains(Bubble + "Mission/Name  \"Build 1\"", Do("screen"));
		}

		[Fact]
		public void ProfileOfAPlayerWhoLeftTheEditTutorialMidwayStillUpdates()
		{
			// The edit tutorial stepped the adventure counter to 2 and the player left; the profile reloads as sections open.
			(Alice.Tuto[1], Alice.Tuto[3]) = (0, 2);
			SignIn("alice@example.com", "alice");
			Alice.Soft += 100;
			Do("click GUI/MainMenu/Panel/BtnPlay", "wait 2");
			Assert.Contains("GUI/Hud/Coins/Soft  \"900\"", Do("screen"));
		}

		[Fact]
		public void StarsFallWithTheBlocksAddedAndOnlyMoreStarsAreRewarded()
		{
			// The code island's mission 1, set as a run to the flag: 3 stars for up to 4 blocks added, 2 for up to 6; its hedge blob
			// (on layer 0, the one the blocks are counted on) takes the player's code, five Wait blocks allowed.
			var mission = server.Store.Levels.Single(l => l.Id == 8);
			var blob = mission.Elements.Single(e => e.Type == 6001);
			(blob.Layer, blob.Flags["canProgram"], mission.Mission.Type) = (0, 1, 1);
			mission.Mission.Blocks = new Dictionary<int, int> { [(int)BlockName.Wait] = 5 };
			foreach (int id in new[] { 1, 2, 3, 4, 5, 7 }) Won(id, 3);
			Alice.Stats["nbTotalStars"] = 18;
			SignIn("alice@example.com", "alice");
			Do("click GUI/MainMenu/Panel/BtnAdventure", "wait 3", "click GUI/MenuAdventure/Islands/Code", "wait 1");
			Launch(1);
			// The player's code: 5 blocks put on the blob from the palette. Over the blob (x 15) to the flag at x 30.
			const string I = "Edit/Canvas/UI/Inspector/";
			Do("click Play/BtnGoToEdit", "wait 1");
			Do("touch " + Cell(15f, 2.5f), "wait 1", "click Edit/Canvas/UI/Tools/BtnCode", "wait 1");
			for (int i = 0; i < 5; i++) Do("drag " + I + "Content/Fonctions/Viewport/Content/Tag(Clone)/Content/f_Wait/BG " + I + "ZoneCodeBlock");
			Do("click " + I + "BtnClose", "wait 1", "click Edit/Canvas/UI/BtnPlayTest", "wait 1");
			RunTo(30f, 13f);
			Do("wait 4");
			Assert.Equal(new[] { true, true, false }, new[] { 1, 2, 3 }.Select(n => Shown(Finish + "Stars/Star" + n + "/Full")));
			Assert.Contains(Finish + "Reward/Value  \"20\"", Do("screen"));
			Assert.Equal((2, 820), (server.Store.Scores[Alice.Id + ":8"].Stars, Alice.Soft));

			// Again with no block: the third star is won (10 coins); a third time, three stars again win nothing.
			Do("click " + Finish + "BtnRetry", "wait 5");
			RunTo(30f, 13f);
			Do("wait 4");
			Assert.Contains(Finish + "Reward/Value  \"10\"", Do("screen"));
			Assert.Equal((3, 830), (server.Store.Scores[Alice.Id + ":8"].Stars, Alice.Soft));
			Do("click " + Finish + "BtnRetry", "wait 5");
			RunTo(30f, 13f);
			Do("wait 4");
			Assert.True(Shown(Finish + "NoReward") && !Shown(Finish + "Reward") && Shown(Finish + "Stars/Star3/Full"));
			Assert.Equal(830, Alice.Soft);
		}
	}
}
