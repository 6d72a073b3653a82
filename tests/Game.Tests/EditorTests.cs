// Editing a level as a player does with the mouse and the palette: objects placed, turned, moved, cloned, deleted and the delete undone;
// an object dragged by a phone's finger; ground painted and erased, the theme; pipes drawn, erased and brought back; a creation saved,
// used and deleted; a play test to the flag and back to editing, the level published with its picture, and back to the menus;
// an element that runs out, a placement and a pipe the server refuses; a placement where the decimal separator is a comma; a level with no universe.
using System.Globalization;
using System.Linq;
using Host;
using Renvevo.Level;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

namespace Game.Tests
{
	public class EditorTests : GameTest
	{
		const string UI = "Edit/Canvas/UI/", Tools = UI + "Tools/", Palette = UI + "PanelThumbnail/Scroll/", Prompt = "Dialog/DialogPrompt/Panel/Content/";
		GameServer.Level ForestRun => server.Store.Levels.Single(l => l.Id == 1001);

		// Alice opens her first level, Forest Run, in the editor.
		static void EditForestRun()
		{
			SignIn("alice@example.com", "alice");
			Do("click GUI/MainMenu/Panel/BtnCreate", "wait 2", "click IlesCreate/Slot1", "wait 1", "click IlesCreate/Bubble/Bulle/Panel/Created/BtnEdit", "wait 4");
		}

		// The screen point of a point of the level, and a tap there.
		static string At(float x, float y)
		{
			var p = Camera.main.WorldToScreenPoint(new Vector3(x, y, 0f));
			return p.x.ToString("0", CultureInfo.InvariantCulture) + " " + p.y.ToString("0", CultureInfo.InvariantCulture);
		}
		static string Tap(float x, float y) => "touch " + At(x, y);
		// Where `screen` shows the object at this path.
		static string Point(string path) => Do("screen").Split('\n').Single(l => l.StartsWith(path + "  ")).Split('@')[1].Trim().Replace(',', ' ');

		[Fact]
		public void ObjectIsPlacedTurnedFlippedMovedClonedDeletedAndTheDeleteUndone()
		{
			Alice.Inventory[7001] = 2;
			EditForestRun();
			Do("click " + UI + "CategoryButtons/BtnDecorations", "click " + Palette + "Object/p_Tree", Tap(20.5f, 6.5f), "wait 1");
			var tree = ForestRun.Elements.Single(e => e.Type == 7001);
			Assert.Equal((20.0, 6.5), (tree.X, tree.Y));
			Assert.Equal(1, Alice.Inventory[7001]);
			Assert.Contains(Palette + "Object/p_Tree  [button] \"x1\"", Do("screen"));

			// Selected, turned and flipped, then moved: the server gets the new place and turn.
			Do("click " + UI + "PanelThumbnail/BtnClose", "wait 0.5", Tap(20f, 7f), "wait 0.5", "click " + Tools + "BtnExpand", "click " + Tools + "BtnRotate", "click " + Tools + "BtnFlip");
			Do("click " + Tools + "BtnMove", Tap(24.5f, 8.5f), "wait 1");
			Assert.Equal((24.0, 8.5, 45.0, -1.0), (tree.X, tree.Y, tree.RotZ, tree.RotY));
			// Cloned: the copy keeps the turn and the flip.
			Do(Tap(24f, 9f), "wait 0.5", "click " + Tools + "BtnExpand", "click " + Tools + "BtnClone", "wait 1", Tap(28.5f, 8.5f), "wait 1");
			var copy = ForestRun.Elements.Single(e => e.Type == 7001 && e != tree);
			Assert.Equal((28.0, 8.5, 45.0, -1.0), (copy.X, copy.Y, System.Math.Round(copy.RotZ, 3), copy.RotY));
			Assert.Equal(0, Alice.Inventory[7001]);

			// Deleted: back in the inventory; the delete undone: the same tree where it was.
			Do(Tap(24f, 9f), "wait 0.5", "click " + Tools + "BtnExpand", "click " + Tools + "BtnDelete", "wait 1");
			Assert.DoesNotContain(tree, ForestRun.Elements);
			Assert.Equal(1, Alice.Inventory[7001]);
			Do("click " + UI + "LateralBar/BtnUndo", "wait 1");
			var back = ForestRun.Elements.Single(e => e.Type == 7001 && e != copy);
			Assert.Equal((tree.Id, 24.0, 8.5, 45.0), (back.Id, back.X, back.Y, back.RotZ));
			Assert.Equal(0, Alice.Inventory[7001]);
			// The copy, the move and the flip undone: the level reopened has the tree where it was placed, turned and not flipped.
			for (int i = 0; i < 3; i++) Do("click " + UI + "LateralBar/BtnUndo", "wait 1");
			Do("click " + UI + "LateralBar/BtnQuit", "wait 4", "click IlesCreate/Slot1", "wait 1", "click IlesCreate/Bubble/Bulle/Panel/Created/BtnEdit", "wait 4");
			var reopened = Settings.levelData.objectInstance.SelectMany(l => l).Single(o => o.levelObject?.idBrickParent == 7001);
			Assert.Equal((20f, 6.5f, 45f, 1f), (reopened.x, reopened.y, Mathf.Round(reopened.r), reopened.f));
			// Its ground, untouched, is kept through the quit: every tile is back.
			Assert.Equal(ForestRun.Elements.Count(e => e.Type == 2001), LevelGround.Object.Instances.Count);
		}

		[Fact]
		public void PaletteItemTouchedAtItsScreenPointIsPlacedOnATouchedCell()
		{
			EditForestRun();
			// The camera as low as it goes: the box touched where the screen shows it, then a cell.
			Do("click " + UI + "CategoryButtons/BtnObjects");
			Do("touch " + Point(Palette + "Bonus/p_Box"), Tap(18.5f, 2.5f), "wait 1");
			Assert.Equal((18.5, 2.5), ForestRun.Elements.Where(e => e.Type == 5001).Select(e => (e.X, e.Y)).Single());
			Assert.Equal(2, Alice.Inventory[5001]);
		}

		[Fact]
		public void OnAPhoneAPlacedObjectIsDraggedByTouchToAnotherCell()
		{
			System.Environment.SetEnvironmentVariable("GAME_PLATFORM", "Android");
			try
			{
				EditForestRun();
				Do("click " + UI + "CategoryButtons/BtnObjects", "click " + Palette + "Bonus/p_Box", Tap(18.5f, 6.5f), "wait 0.5", "click " + UI + "PanelThumbnail/BtnClose", "wait 0.5");
				// Tapped, then a finger moving for 0.6 s: the editor's long drag takes the box, which lands in the cell under the finger (the view pans until the drag begins).
				string end = At(22.5f, 6.5f);
				Do(Tap(18.5f, 6.5f), "wait 0.5", "drag " + At(18.5f, 6.5f) + " " + end + " 0.6", "wait 1");
				var p = end.Split(' ').Select(v => float.Parse(v, CultureInfo.InvariantCulture)).ToArray();
				var under = Camera.main.ScreenToWorldPoint(new Vector3(p[0], p[1], 0f));
				Assert.Equal((Mathf.Floor(under.x) + 0.5, 6.5), ForestRun.Elements.Where(e => e.Type == 5001).Select(e => (e.X, e.Y)).Single());
			}
			finally { System.Environment.SetEnvironmentVariable("GAME_PLATFORM", null); }
		}

		[Fact]
		public void GroundIsPaintedFilledErasedAndTheThemeSwitched()
		{
			EditForestRun();
			// One tile at a time, four strokes around a square: the hole they enclose is filled; the level's ground goes to the server as outlines.
			Do("click " + UI + "CategoryButtons/BtnGround", "click " + Palette + "Tile/p_Dirt", "click " + UI + "GroundTools/BtnTile1");
			foreach (var (x1, y1, x2, y2) in new[] { (30.5f, 8.5f, 34.5f, 8.5f), (34.5f, 8.5f, 34.5f, 12.5f), (34.5f, 12.5f, 30.5f, 12.5f), (30.5f, 12.5f, 30.5f, 8.5f) })
				Do("drag " + At(x1, y1) + " " + At(x2, y2), "wait 0.5");
			var square = ForestRun.Grounds.Single(g => g.Data.StartsWith("{\"Pos\":{\"x\":32.5,\"y\":10.5}"));
			Assert.Contains("\"Points\":[{\"x\":2.5,\"y\":-2.5},{\"x\":-2.5,\"y\":-2.5},{\"x\":-2.5,\"y\":2.5},{\"x\":2.5,\"y\":2.5}]", square.Data);

			// The 3x3 eraser notches a corner (the outline is patched), then takes the rest (the outline is deleted).
			Do("click " + UI + "LateralBar/BtnEraser", Tap(30.5f, 8.5f), "wait 1");
			Assert.Contains("{\"x\":-0.5,\"y\":-0.5},{\"x\":-2.5,\"y\":-0.5}", square.Data);
			foreach (var (x, y) in new[] { (33.5f, 11.5f), (30.5f, 11.5f), (33.5f, 8.5f) }) Do(Tap(x, y), "wait 0.5");
			Assert.DoesNotContain(square, ForestRun.Grounds);
			Assert.Equal(2, ForestRun.Grounds.Count);

			// A tap on the theme button behind the pause popup (Escape opens and closes it) does not reach it.
			Do("key Escape", "touch 1660 1020", "key Escape", "click " + UI + "GroundTools/BtnTheme", "wait 1");
			Assert.Equal(1, ForestRun.Theme);
			Assert.Equal("Terrainforest1", LevelManager.GroundPrefab.name);
		}

		[Fact]
		public void PipeIsDrawnErasedOnceAndBroughtBack()
		{
			EditForestRun();
			// Three taps make its corners; closing the palette ends it.
			Do("click " + UI + "CategoryButtons/BtnGround", "click " + Palette + "Tile/p_Pipe");
			foreach (var (x, y) in new[] { (30.5f, 10.5f), (33.5f, 10.5f), (33.5f, 13.5f) }) Do(Tap(x, y), "wait 0.3");
			Do("click " + UI + "PanelThumbnail/BtnClose", "wait 1");
			var pipe = ForestRun.Elements.Single(e => e.Type == 3001);
			Assert.Equal((32.0, 12.0), (pipe.X, pipe.Y));
			Assert.Contains("\"points\":[{\"x\":-1.5,\"y\":-1.5},{\"x\":1.5,\"y\":-1.5},{\"x\":1.5,\"y\":1.5}", pipe.Complex);

			// The 3x3 eraser over a corner lies on the pipe three times: it goes once, and undo brings one pipe back.
			Do("click " + UI + "LateralBar/BtnEraser", Tap(33.5f, 10.5f), "wait 1");
			Assert.DoesNotContain(ForestRun.Elements, e => e.Type == 3001);
			Assert.Empty(LevelPipe.Instances);
			Do("click " + UI + "LateralBar/BtnUndo", "wait 1");
			Assert.Single(LevelPipe.Instances);
			Assert.Equal(pipe.Complex, ForestRun.Elements.Single(e => e.Type == 3001).Complex);

			// A pipe the server cannot create (the level is gone) does not stay.
			server.Store.Levels.Remove(ForestRun);
			Do("click " + UI + "CategoryButtons/BtnGround", "click " + Palette + "Tile/p_Pipe");
			foreach (var (x, y) in new[] { (20.5f, 10.5f), (23.5f, 10.5f) }) Do(Tap(x, y), "wait 0.3");
			Do("click " + UI + "PanelThumbnail/BtnClose", "wait 1");
			Assert.Single(LevelPipe.Instances);
		}

		[Fact]
		public void OnADeviceWhoseDecimalSeparatorIsACommaAPlacedObjectKeepsItsPlace()
		{
			var culture = CultureInfo.CurrentCulture;
			CultureInfo.CurrentCulture = new CultureInfo("fr-FR");
			try
			{
				Alice.Inventory[7001] = 1;
				EditForestRun();
				Do("click " + UI + "CategoryButtons/BtnDecorations", "click " + Palette + "Object/p_Tree", Tap(20.5f, 6.5f), "wait 1");
				var tree = ForestRun.Elements.Single(e => e.Type == 7001);
				Assert.Equal((20.0, 6.5), (tree.X, tree.Y));
			}
			finally { CultureInfo.CurrentCulture = culture; }
		}

		[Fact]
		public void ALevelWithNoUniverseOpensWithTheGroundOfTheChosenUniverse()
		{
			ForestRun.Universe = 0;
			EditForestRun();
			Assert.Equal("Terrainforest0", LevelManager.GroundPrefab.name);
		}

		[Fact]
		public void PlacedObjectIsSavedAsACreationUsedFromThePaletteAndDeleted()
		{
			EditForestRun();
			Do("click " + UI + "CategoryButtons/BtnObjects", "click " + Palette + "Bonus/p_Box", Tap(18.5f, 2.5f), "wait 0.5", "click " + UI + "PanelThumbnail/BtnClose", "wait 0.5");
			// Held, then dragged onto the palette's drop zone, and named.
			Do(Tap(18.5f, 2.5f), "wait 0.5", "drag " + At(18.5f, 2.5f) + " 360 310 0.4", "wait 0.5");
			Do("type " + Prompt + "InputField Crate", "click " + Prompt + "Buttons/AffirmativeButton", "wait 1");
			var crate = server.Store.PrefabObjects.Single();
			Assert.Equal(("Crate", 5001, Alice.Id), (crate.Name, crate.Element, crate.User));

			// Placed from the player's creations, touched where the screen shows it: the element names the creation.
			Do("click " + UI + "CategoryButtons/BtnCreations");
			Do("touch " + Point(Palette + "Creation/p_Crate"), Tap(22.5f, 6.5f), "wait 1");
			Assert.Equal(crate.Id, ForestRun.Elements.Single(e => e.X == 22.5 && e.Y == 6.5).Prefab);
			Assert.Equal(crate.Id, Settings.levelData.objectInstance[2].Single(i => i.x == 22.5f).idPrefab);
			Assert.Single(server.Store.PrefabObjects);

			// Its delete button, touched at its own point.
			Do("touch " + Point(Palette + "Creation/p_Crate/DeleteBtn"), "wait 1");
			Assert.Empty(server.Store.PrefabObjects);
			Assert.Null(Commands.Find(Palette + "Creation/p_Crate"));
		}

		[Fact]
		public void LevelIsPlayTestedToTheFlagPublishedWithItsPictureAndTheMenusShowIt()
		{
			EditForestRun();
			// The flag is brought near the start: the camera pans to it (the keypad arrows), and it is moved in two hops (points are taken after each pan).
			Do("key Keypad6 3", "wait 0.5");
			Do(Tap(46f, 5f), "wait 0.5", "click " + Tools + "BtnMove", Tap(18.5f, 5.5f), "wait 0.5", "key Keypad4 3", "wait 0.5");
			Do(Tap(18.5f, 5f), "wait 0.5", "click " + Tools + "BtnMove", Tap(12.5f, 5.5f), "wait 1");
			Assert.Equal((12.5, 5.0), ForestRun.Elements.Where(e => e.Type == 1002).Select(e => (e.X, e.Y)).Single());

			// A play test to the flag, and back to editing: the end panel closes.
			Do("click " + UI + "BtnPlayTest", "wait 1", "key RightArrow 2", "wait 3", "click Play/LevelEndPanel/Panel/BtnModify", "wait 1");
			Assert.True(Shown(UI + "BtnPlayTest"));
			Assert.False(Commands.Find("Play/LevelEndPanel/Panel").activeSelf);
			Assert.Equal(ControllerSystem.State.Edit, ControllerSystem.Instance.GetState());

			// Publishing starts a play test, with no end panel until the flag; there: publish, the picture, the name.
			Do("click " + UI + "LateralBar/BtnPublish", "wait 1");
			var test = Do("screen");
			Assert.Contains("Play/FinishLevelToPublish  \"FinishLevelToPublish\"", test);
			Assert.DoesNotContain("Level completed!", test);
			Do("key RightArrow 2", "wait 3", "click Play/LevelEndPanel/Panel/BtnPublish", "wait 1", "click " + UI + "Screenshot/BtnTake", "wait 1");
			Assert.False(Commands.Find("Play/LevelEndPanel/Panel").activeSelf);
			Do("type " + Prompt + "InputField Hop", "click " + Prompt + "Buttons/AffirmativeButton", "wait 3");
			Assert.True(ForestRun.Published);
			Assert.Equal("Hop", ForestRun.Name);
			Assert.True(server.Store.Blobs.ContainsKey("leveldata/thumbnails_dev/thumbnail_1001.png"));
			var screen = Do("screen");
			Assert.Contains(UI + "PublishPanel/Panel/Title  \"Your level is published!\"", screen);
			Assert.Contains(UI + "PublishFeedBack/Text  \"Published\"", screen);

			// Quitting reopens the create island with the level in its slot; the community list shows its picture.
			Do("click " + UI + "LateralBar/BtnQuit", "wait 4", "click IlesCreate/Slot1", "wait 1");
			Assert.Contains("IlesCreate/Bubble/Bulle/Panel/Created/Info/Name  \"Hop\"", Do("screen"));
			Do("click GUI/BtnBack", "wait 1", "click GUI/MainMenu/Panel/BtnPlay", "wait 2");
			var card = Object.FindObjectsOfType<PlayMenuThumbnail>().Single(c => c.levelName.text == "Hop");
			Assert.Equal(256, card.levelPicture.sprite.texture.width);
		}

		[Fact]
		public void ElementRunsOutTheServerRefusesOneItHasNoMoreOfAndAnEarlyUndoCountsOnce()
		{
			EditForestRun();
			// Alice's three boxes: the last one placed ends the placing and says so; the empty box only bumps the shop button.
			Do("click " + UI + "CategoryButtons/BtnObjects", "click " + Palette + "Bonus/p_Box");
			foreach (var x in new[] { 16.5f, 18.5f, 20.5f }) Do(Tap(x, 2.5f), "wait 0.5");
			Assert.Equal(3, ForestRun.Elements.Count(e => e.Type == 5001));
			Assert.Equal(0, Alice.Inventory[5001]);
			Assert.Contains("StaticAcrossScenes/Toasts/Toast/Text  \"NoMoreObject Box\"", Do("screen"));
			Do("click " + Palette + "Bonus/p_Box", Tap(22.5f, 6.5f), "wait 0.5");
			Assert.Equal(LevelEditor.stateMachine.select, LevelEditor.stateMachine.StateCur);
			Assert.True(Commands.Find(UI + "LateralBar/Shop").GetComponent<Animator>().GetBool("play"));
			Assert.Equal(3, ForestRun.Elements.Count(e => e.Type == 5001));

			// The coins were spent elsewhere: the server refuses the placement, the coin goes and the count comes back.
			Alice.Inventory[4002] = 0;
			Do("click " + Palette + "Bonus/p_Coin", Tap(22.5f, 6.5f), "wait 1");
			Assert.DoesNotContain(ForestRun.Elements, e => e.X == 22.5);
			Assert.DoesNotContain(Settings.levelData.objectInstance[2], i => i.x == 22.5f);
			Assert.Contains(Palette + "Bonus/p_Coin  [button] \"x10\"", Do("screen"));

			// A box deleted and the delete undone before the server answered: taken from the inventory once, as the server does.
			Do("click " + UI + "PanelThumbnail/BtnClose", "wait 0.5", Tap(20.5f, 2.5f), "wait 0.5", "click " + Tools + "BtnExpand");
			DeviceEvents.Click(Commands.Find(Tools + "BtnDelete"));
			DeviceEvents.Click(Commands.Find(UI + "LateralBar/BtnUndo"));
			Do("wait 2");
			Assert.Equal(3, ForestRun.Elements.Count(e => e.Type == 5001));
			Assert.Equal((0, 0), (Alice.Inventory[5001], Renvevo.Main.UserData.inventory[5001]));
		}
	}
}