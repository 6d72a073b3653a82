// The level scene: a published level played from the menu to the flag (where the decimal separator is a comma) and graded; an enemy shot, coins, a death in a pit
// and the respawn at the checkpoint, pause; a game's end counted for the ads; levels deleted, the editor opened on a new one (kept with its ground when reopened),
// its play test and back; the level objects at play (a sign's dialog, a checkpoint, a teleporter pair, a box pushed, a spring), an enemy's code that
// jumps when touched, a box flipped in the editor; on a phone, the touch controls' arrow and jump.
using System;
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
	public class PlayTests : GameTest
	{
		GameServer.Level ForestRun => server.Store.Levels.Single(l => l.Name == "Forest Run");
		static CharacterBehavior Player => GameManager.Player;
		static LevelObjectInstance Placed(int type) => Settings.levelData.objectInstance.SelectMany(l => l).Single(i => i.BrickParent_idBrickParent == type);
		static string Tap(float x, float y) { var p = Camera.main.WorldToScreenPoint(new Vector3(x, y, 0f)); return "touch " + (int)p.x + " " + (int)p.y; }
		// A code block's condition: the first object (0 the player, -2 the object itself) touches the second.
		static CodeTests.B Touching(int a, int b) => new CodeTests.B(BlockName.IsTouching, 0, x => { x.argGoId = a; x.argGoIdTwo = b; }) { type = Block.BlockType.tVariable };
		// The highest the object gets over that time.
		static float Top(Transform t, float seconds) { float top = t.position.y; for (float s = 0; s < seconds; s += 0.05f) { Do("wait 0.05"); top = Mathf.Max(top, t.position.y); } return top; }

		// Forest Run laid out anew: flat ground (tiles only) with a pit at x 13-16, and these objects (element, x, y) as the editor places them.
		void Relay(params (int type, double x, double y)[] objects)
		{
			var level = ForestRun;
			level.Elements.Clear();
			level.Grounds.Clear();
			foreach (var (t, x, y) in objects)
				level.Elements.Add(new GameServer.Elem { Id = ++level.LastElementId, Type = t, X = x, Y = y, Gravity = server.Store.ElemInt(t, "gravity"), Health = server.Store.ElemInt(t, "health") });
			for (int x = 0; x < 50; x++)
				for (int y = 0; y < 2 && (x < 13 || x > 16); y++) level.Elements.Add(new GameServer.Elem { Id = ++level.LastElementId, Type = 2001, X = x, Y = y });
		}

		// From the community list: the level's card, its info, Play.
		static void PlayFromTheMenu(string level)
		{
			Do("click GUI/MainMenu/Panel/BtnPlay", "wait 2");
			DeviceEvents.Click(UnityEngine.Object.FindObjectsOfType<PlayMenuThumbnail>().First(c => c.levelName.text == level).gameObject);
			Do("wait 1", "click GUI/MenuJeu/Background/LevelInfo/playBtn", "wait 3");
		}

		// Runs right, holding the arrow, until the player passes x (holding Space from half a tile before each given place to 2.5 past it).
		static void RunTo(float x, params float[] jumps)
		{
			Input.SetKey(KeyCode.RightArrow, true);
			for (int i = 0; i < 1200 && Player.transform.position.x < x; i++)
			{
				bool jump = jumps.Any(j => Player.transform.position.x > j - 0.5f && Player.transform.position.x < j + 2.5f);
				Input.SetKey(KeyCode.Space, jump);
				Do("wait 0.016");
			}
			Input.SetKey(KeyCode.Space, false);
			Input.SetKey(KeyCode.RightArrow, false);
		}

		[Fact]
		public void PublishedLevelIsPlayedToTheFlagThenGraded()
		{
			SignIn("designer@example.com", "designer");
			var designer = server.Store.Users.Single(u => u.Username == "designer");
			int soft = designer.Soft;
			PlayFromTheMenu("Forest Run");
			Assert.Equal(LevelManager.LevelState.Play, LevelManager.State);
			Do("wait 1");
			// The player fell from the start onto the ground: its top is y = 2, the body 1.4 high.
			Assert.Equal(2.7f, Player.transform.position.y, 1);
			Assert.Equal(3, Player.CurrentHealth);

			// Over the hedge blob (x 15) and the pit (x 33-36), to the flag (x 46), on a device whose decimal separator is a comma.
			var culture = System.Globalization.CultureInfo.CurrentCulture;
			System.Globalization.CultureInfo.CurrentCulture = new System.Globalization.CultureInfo("fr-FR");
			try { RunTo(45.5f, 12.5f, 32.7f); Do("wait 4"); }
			finally { System.Globalization.CultureInfo.CurrentCulture = culture; }
			Assert.Equal(1, ForestRun.Successes);
			Assert.Equal(soft + 20, designer.Soft);
			// A touch where nothing shows leaves the panel as it is (its hidden row of buttons holds no point).
			Do("touch 1700 900", "wait 1");
			var screen = Do("screen");
			Assert.Contains("Play/GradePanel/Title  \"Level completed!\"", screen);
			Assert.DoesNotContain("Play/GradePanel/Panel/Reward", screen);
			Assert.DoesNotContain("Play/BtnPause", screen);
			// Honor shows the reward and the honor (120 + 10 is 30 of 50 towards the next level) counted up, and Send.
			Do("click Play/GradePanel/Panel/Stars/Star4", "wait 1", "click Play/GradePanel/Panel/BtnHonor", "wait 5");
			screen = Do("screen");
			Assert.Contains("Play/GradePanel/Panel/Reward/Value  \"20 x\"", screen);
			Assert.Contains("Play/GradePanel/Panel/Honor/Honor  \"30 / 50\"", screen);
			Assert.Contains("Play/GradePanel/Panel/Buttons/BtnSend  [button] \"Send\"", screen);

			Do("click Play/GradePanel/Panel/Buttons/BtnSend", "wait 3");
			Assert.Equal(4, ForestRun.Grades[designer.Id]);
			Assert.Equal("MainScene", SceneManager.GetActiveScene().name);
		}

		[Fact]
		public void PlayerShootsAnEnemyTakesCoinsDiesInThePitRespawnsAtTheCheckpointAndPausesToTheMenu()
		{
			SignIn("designer@example.com", "designer");
			var designer = server.Store.Users.Single(u => u.Username == "designer");
			PlayFromTheMenu("Forest Run");
			Do("wait 1");
			// Bonuses (the coins, the platform) are drawn in front, on the PreForground sorting layer.
			Assert.All(Settings.levelData.objectInstance.SelectMany(l => l).Where(i => i.levelObject.type == BrickType.BONUS),
				i => Assert.Equal("PreForground", i.obj.GetComponentInChildren<SpriteRenderer>().sortingLayerName));
			// S shoots (the shot leaves the gun at the animation's event): the hedge blob at x 15 falls after 10 hits.
			var blob = UnityEngine.Object.FindObjectOfType<HedgeBlobBehavior>();
			Do("key RightArrow 0.5");
			for (int i = 0; i < 20 && blob.gameObject.activeSelf; i++) Do("key S 0.05", "wait 0.4");
			Assert.False(blob.gameObject.activeSelf);
			Assert.Equal(1, designer.Stats["enemiesKilled"]);
			// The two coins over x 10-11 are taken on a jump, the checkpoint at x 24 is passed, then the player drops into the pit.
			RunTo(30f, 9.5f);
			Assert.Equal("2", ProfilManagement.instance.score.text);
			Assert.Equal(2, designer.Stats["collectiblesCollected"]);
			RunTo(33.5f);
			Do("wait 3");
			Assert.Equal(1, ForestRun.Deaths);
			Assert.Equal(24f, Player.transform.position.x, 1);
			Assert.True(Player.IsGrounded());
			Assert.Equal(3, Player.CurrentHealth);

			Do("key Escape");
			Assert.Equal(0f, Time.timeScale);
			Assert.Contains("PopupPause/Panel/BtnResume  [button] \"Resume\"", Do("screen"));
			// Escape resumes (the popup's Restart goes with it), and pauses again.
			Do("key Escape");
			Assert.Equal(1f, Time.timeScale);
			Assert.DoesNotContain("\"Restart\"", Do("screen"));
			Do("key Escape");
			Assert.Equal(0f, Time.timeScale);
			Do("click PopupPause/Panel/BtnRestart", "wait 1");
			Assert.Equal(1f, Time.timeScale);
			Assert.Equal(3.5f, Player.transform.position.x, 1);
			Do("key Escape", "click PopupPause/Panel/BtnMenu", "wait 3");
			Assert.Equal("MainScene", SceneManager.GetActiveScene().name);
		}

		[Fact]
		public void AGameLeftFromThePauseMenuIsCountedForTheAds()
		{
			SignIn("alice@example.com", "alice");
			PlayFromTheMenu("Forest Run");
			Do("key Escape", "click PopupPause/Panel/BtnMenu", "wait 3");
			var played = typeof(AdsManager).GetField("amountOfGamePlayed", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);
			Assert.Equal(1, played.GetValue(Renvevo.Singleton<AdsManager>.Instance));
		}

		[Fact]
		public void LevelIsDeletedAndTheEditorOpensOnANewOneWhosePlayTestGoesBackToEditing()
		{
			Boot();
			Do("click GUI/PanelStart/BtnStart", "wait 1");
			Form("BtnSignUp", "zoe@example.com", "zoe-secret", "zoe");
			var zoe = server.Store.Users.Single(u => u.Username == "zoe");
			// The edit tutorial opens on the starter level (see MissionTests); it is quit from the pause popup's menu.
			Do("wait 3", "key Escape", "click PopupPause/Panel/BtnMenu", "wait 1", "click Dialog/DialogAlert/Panel/Content/Buttons/DismissiveButton", "wait 4");
			// The first slot holds the starter level, the second another of hers: both are deleted, then a new level is made in the first.
			server.Store.Levels.Add(new GameServer.Level { Id = server.Store.NextLevelId(), Owner = zoe.Id, MapIndex = 2, Created = DateTime.UtcNow });
			Do("wait 1", "click GUI/MainMenu/Panel/BtnCreate", "wait 2");
			foreach (var slot in new[] { "Slot1", "Slot2" })
				Do("click IlesCreate/" + slot, "wait 1", "click IlesCreate/Bubble/Bulle/Panel/Created/BtnDelete", "wait 1", "click StaticAcrossScenes/PopupManager/popupDeleteLevel/BtnYes", "wait 2");
			Assert.DoesNotContain(server.Store.Levels, l => l.Owner == zoe.Id);
			// The confirmation's close animation ends it once, however often it was opened.
			Assert.Single(PopupManager.instance.enumToAnimator[Assets.Scripts.GUI.Popup.PopinAnimType.CLASSIC].animationClips[1].events);
			Do("click IlesCreate/Slot1", "wait 1", "click IlesCreate/Bubble/Bulle/Panel/Empty/BtnNew", "wait 4");
			// The new level's grid replaced the one the editor opened with.
			Assert.Equal(2, GridManager.Instance.transform.childCount);
			var level = server.Store.Levels.Single(l => l.Owner == zoe.Id && l.MapIndex == 1);
			// The start, the flag and the starter ground (as tiles, or as outlines once the terrain is traced).
			var types = level.Elements.Select(e => e.Type).ToList();
			Assert.Equal(1, types.Count(t => t == 1001));
			Assert.Equal(1, types.Count(t => t == 1002));
			Assert.True(types.Contains(2001) || level.Grounds.Count > 0);
			Assert.Equal(LevelManager.LevelState.Edit, LevelManager.State);
			Assert.Contains("Edit/Canvas/UI/BtnPlayTest  [button] \"Play\"", Do("screen"));

			Do("click Edit/Canvas/UI/BtnPlayTest", "wait 1");
			Assert.Equal(LevelManager.LevelState.PlayTest, LevelManager.State);
			Assert.True(Player.IsGrounded());
			Do("key RightArrow 1");
			Assert.True(Player.transform.position.x > 8f);
			Do("click Play/BtnGoToEdit", "wait 1");
			Assert.Equal(LevelManager.LevelState.Edit, LevelManager.State);
			Assert.True(Player == null);
			Assert.True(Shown("Edit/Canvas/UI/BtnPlayTest"));

			// Quit, then opened again in a new start: its ground is back (its polygons kept on the server), and the play test stands on it.
			Do("click Edit/Canvas/UI/LateralBar/BtnQuit", "wait 4");
			SignIn("zoe@example.com", "zoe-secret");
			Do("click GUI/MainMenu/Panel/BtnCreate", "wait 2", "click IlesCreate/Slot1", "wait 1", "click IlesCreate/Bubble/Bulle/Panel/Created/BtnEdit", "wait 4");
			Assert.Contains(level.Grounds, g => g.Data != null && g.Data.Contains("Points"));
			Do("click Edit/Canvas/UI/BtnPlayTest", "wait 1");
			Assert.True(Player.IsGrounded());
		}

		[Fact]
		public void SignCheckpointBoxAndSpringDoTheirPartsInALevelPlayedThrough()
		{
			Relay((1001, 1.5, 4), (1002, 48, 5), (5901, 4, 3), (1003, 6, 3), (5001, 34.5, 2.5), (5045, 44.5, 2.5));
			ForestRun.Elements.Single(e => e.Type == 5901).Code = CodeTests.Code(CodeTests.Frame(BlockName.Loop, null,
				CodeTests.Frame(BlockName.If, Touching(0, -2), new CodeTests.B(BlockName.DrawText, 0, b => { b.argTextB = true; b.argText = "Mind the gap!"; }))));
			SignIn("designer@example.com", "designer");
			PlayFromTheMenu("Forest Run");
			Do("wait 1");
			// The sign's code (each block takes a second) speaks while the player touches it.
			RunTo(4f);
			Do("wait 2.5");
			Assert.Contains("GeneralCanvasIngame/Dialog/Text  \"Mind the gap!\"", Do("screen"));
			// Past the checkpoint into the pit: the player is back at the checkpoint.
			RunTo(13.5f);
			Do("wait 3");
			Assert.Equal(6f, Player.transform.position.x, 1);
			// The box is pushed ahead onto the spring, which throws it up; then the player.
			var box = Placed(5001).obj.transform;
			RunTo(40f, 12.2f);
			Assert.True(box.position.x > 40f);
			Input.SetKey(KeyCode.RightArrow, true);
			Assert.True(Top(box, 3f) > 4f);
			Assert.True(Top(Player.transform, 3f) > 6f);
			Input.SetKey(KeyCode.RightArrow, false);
		}

		[Fact]
		public void EnemysCodeMakesItJumpWhenThePlayerTouchesIt()
		{
			ForestRun.Elements.Single(e => e.Type == 6001).Code = CodeTests.Code(CodeTests.Frame(BlockName.Loop, null, CodeTests.Frame(BlockName.If, Touching(0, -2), new CodeTests.B(BlockName.Jump))));
			SignIn("designer@example.com", "designer");
			PlayFromTheMenu("Forest Run");
			var blob = UnityEngine.Object.FindObjectOfType<HedgeBlobBehavior>().transform;
			// Untouched, it stands on the ground (its top at y 2); once the player runs into it, it jumps (its code checks each other second).
			Assert.Equal(2.5f, Top(blob, 1f), 1);
			Input.SetKey(KeyCode.RightArrow, true);
			Assert.True(Top(blob, 4f) > 4.5f);
			Input.SetKey(KeyCode.RightArrow, false);
		}

		[Fact]
		public void BoxIsFlippedInTheEditor()
		{
			SignIn("alice@example.com", "alice");
			Do("click GUI/MainMenu/Panel/BtnCreate", "wait 2", "click IlesCreate/Slot1", "wait 1", "click IlesCreate/Bubble/Bulle/Panel/Created/BtnEdit", "wait 4");
			const string UI = "Edit/Canvas/UI/";
			Do("click " + UI + "CategoryButtons/BtnObjects", "click " + UI + "PanelThumbnail/Scroll/Bonus/p_Box", Tap(18.5f, 2.5f), "wait 0.5", "click " + UI + "PanelThumbnail/BtnClose", "wait 0.5");
			Do(Tap(18.5f, 2.5f), "wait 0.5", "click " + UI + "Tools/BtnExpand", "click " + UI + "Tools/BtnFlip", "wait 0.5");
			Do(Tap(25.5f, 12.5f), "wait 1");
			Assert.Equal(-1.0, ForestRun.Elements.Single(e => e.Type == 5001).RotY);
			Assert.True(Placed(5001).obj.GetComponent<IABehaviour>().isStartingFliped);
		}

		[Fact]
		public void OnAPhoneTheTouchControlsMoveAndJumpThePlayer()
		{
			Environment.SetEnvironmentVariable("GAME_PLATFORM", "Android");
			try
			{
				SignIn("designer@example.com", "designer");
				PlayFromTheMenu("Forest Run");
				Do("wait 1");
				// A touch held on the right arrow (bottom left), then on jump (bottom right).
				float x = Player.transform.position.x;
				Do("touch 370 150 1");
				Assert.True(Player.transform.position.x > x + 2f);
				float y = Player.transform.position.y;
				Do("touch 1780 140 0.2");
				Assert.True(Player.transform.position.y > y + 1f);
			}
			finally { Environment.SetEnvironmentVariable("GAME_PLATFORM", null); }
		}
	}
}
