// The level designer's (God) mode: the cheat code's panel, a mission created and edited by id, its settings, restrictions,
// help arrows and interventions, the placed objects' mission flags, the cheat chests.
using System;
using System.Globalization;
using System.Linq;
using Host;
using Renvevo.Level;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests
{
	public class GodTests : GameTest
	{
		GameServer.Level Level(int id) => server.Store.Levels.Single(l => l.Id == id);
		GameServer.User Designer => server.Store.Users.Single(u => u.Username == "designer");
		// The screen point of a level cell.
		static string Cell(float x, float y)
		{
			var p = Camera.main.WorldToScreenPoint(new Vector3(x, y, 0f));
			return p.x.ToString("0", CultureInfo.InvariantCulture) + " " + p.y.ToString("0", CultureInfo.InvariantCulture);
		}

		// Signed in as the designer (a superuser), who types the cheat code on the main menu.
		static void GodPanel()
		{
			SignIn("designer@example.com", "designer");
			Do("key G", "key O", "key D");
		}

		// The mission opened in the God editor by its level id.
		static void EditMission(int id)
		{
			GodPanel();
			Do("type GUI/GodMode/LevelId " + id, "click GUI/GodMode/BtnEdit", "wait 4");
		}

		[Fact]
		public void CheatCodeShowsTheGodPanelWhereANewMissionIsCreatedOnAFreeIdAndEditedInGodState()
		{
			GodPanel();
			Assert.Contains("GUI/GodMode/BtnCreate  [button] \"Create mission\"", Do("screen"));
			// An id a level already has is refused: the designer stays on the menus.
			Do("type GUI/GodMode/LevelId 2", "click GUI/GodMode/BtnCreate", "wait 2");
			Assert.Equal("MainScene", SceneManager.GetActiveScene().name);
			Do("type GUI/GodMode/LevelId 60", "click GUI/GodMode/BtnCreate", "wait 5");
			Assert.Equal(LevelManager.LevelState.God, LevelManager.State);
			Assert.True(Shown("GodMenu/BtnGeneral"));
			// The start and the flag, placed by the level designer, with the player's rights on them.
			var mission = Level(60);
			Assert.NotNull(mission.Mission);
			// Its powers are stored as its powers panel shows them: Move and Jump off.
			Assert.Equal((0, 0), (mission.Mission.Move, mission.Mission.Jump));
			foreach (var type in new[] { 1001, 1002 })
			{
				var e = mission.Elements.Single(x => x.Type == type);
				Assert.Equal(1, e.Flags["wasPlacedByLD"]);
				Assert.Equal(1, e.Flags["canMove"]);
			}
			// The new mission's settings and code blocks reach the stored mission (its id is the level's).
			Do("click GodMenu/BtnGeneral", "type GodMenu/General/ThreeStars 4", "type GodMenu/General/StarsRequired 2", "wait 1");
			Assert.Equal(4, mission.Mission.Limits[2]);
			Assert.Equal(2, mission.Mission.NbStar);
			Do("click GodMenu/BtnGeneral", "click GodMenu/BtnBlocks", "type GodMenu/Blocks/Content/Loop/Count 2", "wait 1");
			Assert.Equal(2, mission.Mission.Blocks[(int)BlockName.Loop]);
			// Back on the menus, out of God state.
			Do("click Edit/Canvas/UI/LateralBar/BtnQuit", "wait 3");
			Assert.Equal(("MainScene", Settings.State.None), (SceneManager.GetActiveScene().name, Settings.state));
		}

		[Fact]
		public void MissionPowersStarsRequirementsPlaceAndCameraAreSavedOnTheStoredMission()
		{
			var m = Level(2).Mission;
			// Opening the mission sends its powers: none of the requests leaves Jump out.
			bool lost = false;
			server.Log = r => lost |= r.Contains("patchMission") && m.Jump == 0;
			EditMission(2);
			Assert.False(lost);
			Do("click GodMenu/BtnPowers");
			Assert.Contains("GodMenu/Powers/Move  [toggle on] \"Move\"", Do("screen"));
			// Shoot is added: the other powers are sent as they are.
			Do("click GodMenu/Powers/Shoot", "wait 1");
			Assert.Equal((1, 1, 1, 0), (m.Shoot, m.Move, m.Jump, m.Dash));
			Do("click GodMenu/BtnPowers", "click GodMenu/BtnGeneral");
			Assert.Contains("GodMenu/General/ThreeStars  [input] \"6\"", Do("screen"));
			Do("type GodMenu/General/ThreeStars 5", "type GodMenu/General/TwoStars 7", "type GodMenu/General/RequiredMissions 1,3", "wait 1");
			Assert.Equal(new[] { 10, 7, 5 }, m.Limits);
			Assert.Contains("\"previousMissionIds\":[1,3]", m.Data);
			// Mission 6 of the first island; then the camera fixed where the editor shows the level.
			Do("type GodMenu/General/MapIndex 6", "type GodMenu/General/IslandIndex 0", "click GodMenu/General/BtnPlace", "wait 1");
			Assert.Equal(6, Level(2).MapIndex);
			Do("click GodMenu/BtnFixCamera", "wait 1");
			var data = Newtonsoft.Json.Linq.JArray.Parse(m.Data)[0];
			Assert.Equal(Camera.main.orthographicSize, (float)data["cameraSize"], 3);
			Assert.Equal(Camera.main.transform.position.x, (float)data["cameraPosX"], 3);
			Assert.Equal("[1,3]", data["previousMissionIds"].ToString(Newtonsoft.Json.Formatting.None));
			Do("click GodMenu/BtnFreeCamera", "wait 1");
			Assert.Null(m.Data);
		}

		[Fact]
		public void APlaceAnotherMissionHoldsIsRefused()
		{
			EditMission(2);
			// Mission 1 is the first of island 0: nothing is sent.
			Do("click GodMenu/BtnGeneral", "type GodMenu/General/MapIndex 1", "type GodMenu/General/IslandIndex 0", "click GodMenu/General/BtnPlace", "wait 1");
			Assert.Equal(2, Level(2).MapIndex);
			Assert.Equal(0, Level(2).Mission.Island);
		}

		[Fact]
		public void ABlankIslandFieldKeepsTheMissionsIsland()
		{
			EditMission(2);
			Do("click GodMenu/BtnGeneral", "type GodMenu/General/MapIndex 6", "click GodMenu/General/BtnPlace", "wait 1");
			Assert.Equal((6, 0), (Level(2).MapIndex, Level(2).Mission.Island));
		}

		[Fact]
		public void TheObjectsThePlayerMayPlaceAreCountedInAPopup()
		{
			EditMission(2);
			const string P = "StaticAcrossScenes/PopupManager/Restriction(Clone)/";
			Do("click GodMenu/BtnRestrictions", "click GodMenu/Restrictions/BtnObjects", "wait 1");
			Assert.Contains(P + "Panel/RestrictionRow(Clone)/Name  \"Box\"", Do("screen"));
			Do("type " + P + "Panel/RestrictionRow(Clone)/Count 3", "wait 1");
			Assert.Equal(3, Level(2).Mission.Inventory[5001]);
			Assert.Equal(1, Level(2).Mission.Inventory[4001]);
			Do("click " + P + "BtnClose", "wait 1");
			Assert.False(Shown(P + "BtnClose"));
		}

		[Fact]
		public void TheCodeBlocksThePlayerMayUseAreCounted()
		{
			EditMission(8);
			const string B = "GodMenu/Blocks/Content/";
			Do("click GodMenu/BtnBlocks", "wait 0.5");
			var screen = Do("screen");
			Assert.Contains(B + "MoveForward/Count  [input] \"5\"", screen);
			Assert.Contains(B + "Fireball/Name  \"Fireball\"", screen);
			Do("type " + B + "Fireball/Count 2", "type " + B + "Jump/Count 0", "wait 1");
			var blocks = Level(8).Mission.Blocks;
			Assert.Equal((2, 0, 5), (blocks[(int)BlockName.Fireball], blocks[(int)BlockName.Jump], blocks[(int)BlockName.MoveForward]));
		}

		[Fact]
		public void APlacedObjectCarriesTheFlagsTheDesignerSetsAndTheNextSelectionKeepsItsOwn()
		{
			EditMission(2);
			// Two coins placed from the palette.
			Do("click Edit/Canvas/UI/CategoryButtons/BtnObjects", "click Edit/Canvas/UI/PanelThumbnail/Scroll/Bonus/p_Coin", "wait 0.5");
			Do("touch " + Cell(16.5f, 5.5f), "wait 1", "touch " + Cell(18.5f, 5.5f), "wait 1", "click Edit/Canvas/UI/PanelThumbnail/BtnClose", "wait 0.5");
			var coins = Level(2).Elements.Where(e => e.Type == 4002 && e.Y > 5).OrderBy(e => e.X).ToList();
			Assert.Equal(2, coins.Count);
			Assert.All(coins, c => Assert.Equal(1, c.Flags["wasPlacedByLD"]));
			// The first: it may not be moved, and it is a ghost.
			Do("touch " + Cell(16.5f, 5.5f), "wait 1", "click Edit/Canvas/UI/GodTools/CanMove", "click Edit/Canvas/UI/Tools/BtnGhost", "wait 0.5");
			Do("touch " + Cell(25.5f, 12.5f), "wait 1", "touch " + Cell(18.5f, 5.5f), "wait 1");
			Assert.Contains("Edit/Canvas/UI/GodTools/CanMove  [toggle on]", Do("screen"));
			Do("touch " + Cell(25.5f, 12.5f), "wait 1");
			Assert.Equal((0, 1), (coins[0].Flags["canMove"], coins[0].Flags["ghost"]));
			Assert.Equal((1, 0), (coins[1].Flags["canMove"], coins[1].Flags["ghost"]));
		}

		[Fact]
		public void AnObjectsSetLayerFlagIsReadBackWhenTheMissionIsOpened()
		{
			// The mission's coin may be put on another layer by the player.
			Level(2).Elements.Single(e => e.Type == 4002).Flags["canSetLayer"] = 1;
			EditMission(2);
			Do("touch " + Cell(12f, 4f), "wait 1");
			Assert.Contains("Edit/Canvas/UI/GodTools/CanSetLayer  [toggle on]", Do("screen"));
		}

		[Fact]
		public void GroundDrawnAfterKeyPIsAGhost()
		{
			EditMission(2);
			Do("key P", "click Edit/Canvas/UI/CategoryButtons/BtnGround", "click Edit/Canvas/UI/PanelThumbnail/Scroll/Tile/p_Dirt", "wait 0.5", "touch " + Cell(20.5f, 8.5f), "wait 1");
			var ghost = Level(2).Grounds.Single(g => g.Ghost == 1);
			Assert.Contains("\"Pos\":{\"x\":20.5,\"y\":8.5}", ghost.Data);
			Do("key O");
			Assert.Equal(0, LevelGround.GhostActive);
			// Solid ground drawn beside it is a polygon of its own; the ghost one keeps its id and shape.
			Do("touch " + Cell(21.5f, 8.5f), "wait 1");
			Assert.Equal(ghost, Level(2).Grounds.Single(g => g.Ghost == 1));
			Assert.Contains("\"Pos\":{\"x\":20.5,\"y\":8.5}", ghost.Data);
			Assert.Contains("\"Pos\":{\"x\":21.5,\"y\":8.5}", Level(2).Grounds.Single(g => g.Ghost == 0 && g.Data.Contains("\"y\":8.5}")).Data);
		}

		[Fact]
		public void HelpArrowsArePreviewedOverTheirTargetAndInterventionsListedOnTheBoard()
		{
			EditMission(2);
			// No step yet: the panel shows 0; one step pointing down at the play button, previewed.
			Do("click GodMenu/BtnArrows");
			Assert.Contains("GodMenu/Arrows/NumberSteps  [input] \"0\"", Do("screen"));
			// A direction typed while there is no step has no step to go to: nothing happens.
			Assert.Equal("", Do("type GodMenu/Arrows/Direction 1"));
			Do("type GodMenu/Arrows/NumberSteps 1", "type GodMenu/Arrows/Target BtnPlayTest", "type GodMenu/Arrows/Direction 1", "type GodMenu/Arrows/Scale 2", "click GodMenu/Arrows/Preview", "wait 0.5");
			var step = Settings.levelData.tutoSteps.Single();
			Assert.Equal(("BtnPlayTest", e_directions.DOWN, 2f), (step.targetObject, step.direction, step.scale));
			Assert.Contains("Edit/Canvas/TutoMask(Clone)/BtnPlayTest(Clone)  [button] \"Play\"", Do("screen"));
			// After 5 seconds the help character says a line: listed on the board, then removed.
			const string I = "GodMenu/Interventions/";
			Do("click GodMenu/BtnArrows", "click GodMenu/BtnInterventions", "call " + I + "Event Dropdown.set_value 7");
			Do("type " + I + "ValuePanel/Value 5", "type " + I + "Text Try the jump", "click " + I + "BtnAdd");
			var evt = Settings.levelData.adventure.eventsIntervention.Single();
			Assert.Equal((EventIntervention.eEventIntervention.TIME, 5f, "Try the jump"), (evt.type, evt.value, evt.text));
			Assert.Contains(I + "Board/Content/InterventionItem(Clone)/type  \"TIME\"", Do("screen"));
			Do("click " + I + "Board/Content/InterventionItem(Clone)/BtnDelete");
			Assert.Empty(Settings.levelData.adventure.eventsIntervention);
		}

		[Fact]
		public void AnInterventionWithTheDefaultValueIsAddedWhereTheDecimalSeparatorIsAComma()
		{
			var culture = CultureInfo.CurrentCulture;
			CultureInfo.CurrentCulture = new CultureInfo("fr-FR");
			try
			{
				EditMission(2);
				const string I = "GodMenu/Interventions/";
				Do("click GodMenu/BtnInterventions", "type " + I + "Text Hello", "click " + I + "BtnAdd");
				var evt = Settings.levelData.adventure.eventsIntervention.Single();
				Assert.Equal((0f, "Hello"), (evt.value, evt.text));
			}
			finally { CultureInfo.CurrentCulture = culture; }
		}

		[Fact]
		public void CheatChestsGiveCurrencyAndOnlyASuperuserGetsThePanel()
		{
			GodPanel();
			int soft = Designer.Soft, hard = Designer.Hard;
			Do("click GUI/GodMode/BtnFillInventory", "wait 1", "click GUI/GodMode/BtnCleanInventory", "wait 1");
			Assert.Equal((soft + 10000, hard + 1000), (Designer.Soft, Designer.Hard));

			// Another player on this device (the kept sign-in forgotten).
			System.IO.Directory.Delete(data, true);
			SignIn("alice@example.com", "alice");
			Do("key G", "key O", "key D");
			Assert.Equal("alice", Renvevo.Main.UserData.username);
			Assert.False(Shown("GUI/GodMode"));
		}
	}
}
