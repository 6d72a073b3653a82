// The code blocks: an enemy's code opened in the editor's inspector and saved, built by dragging blocks from the palette and run in
// the play test, a function block saved, named, reused and deleted, a level variable made and set by code, a published level's coded
// enemy, one object's text replacing another's still being typed; then the blocks' control flow, their saved form read back, and the values their argument slots give.
using System;
using System.Collections.Generic;
using System.Linq;
using Host;
using MoreMountains.CorgiEngine;
using Newtonsoft.Json;
using Renvevo.Level;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;
using BT = Block.BlockType;

namespace Game.Tests
{
	public class CodeTests : GameTest
	{
		const string I = "Edit/Canvas/UI/Inspector/", Zone = I + "ZoneCodeBlock/Content/next(Clone)/", Palette = I + "Content/";
		const string Actions = Palette + "Fonctions/Viewport/Content/Tag(Clone)/Content/";
		GameServer.Level ForestRun => server.Store.Levels.Single(l => l.Name == "Forest Run");
		GameServer.Elem BlobElement => ForestRun.Elements.Single(e => e.Type == 6001);
		static HedgeBlobBehavior Blob => UnityEngine.Object.FindObjectOfType<HedgeBlobBehavior>();
		static List<BlockInstance> Read(string json) => JsonConvert.DeserializeObject<List<BlockInstance>>(json);
		static BlockName[] Names(List<BlockInstance> code) => code.Select(b => (BlockName)b.blockName).ToArray();

		// A block as the editor saves it: its argument blocks and the blocks inside it (a frame) follow it in the flat list.
		internal sealed class B
		{
			public BlockName name; public BT type = BT.tFonction; public int val; public B[] args = new B[0], inner;
			public Action<BlockInstance> set;
			public B(BlockName n, int v = 0, Action<BlockInstance> s = null) { name = n; val = v; set = s; }
		}
		internal static B Frame(BlockName n, B condition, params B[] inner) => new B(n) { type = BT.tControle, args = condition == null ? new B[0] : new[] { condition }, inner = inner };
		static B Var(int id) => new B(BlockName.VariableInt, 0, b => b.prefabID = id) { type = BT.tVariable };
		static B Inc(int var, int by) => new B(BlockName.IncrementVariable, by, b => b.argValB = true) { args = new[] { Var(var) } };
		static B Is(int var, int value) => new B(BlockName.MathEgal, 0, b => { b.argValB = true; b.argValTwo = value; }) { type = BT.tVariable, args = new[] { Var(var) } };
		static B Bool(bool value) => new B(BlockName.VariableBool, 0, b => b.argBool = value) { type = BT.tVariable };
		internal static string Code(params B[] chain) { var list = new List<BlockInstance>(); Flatten(list, chain, -1, false); return JsonConvert.SerializeObject(list); }
		static int Flatten(List<BlockInstance> list, B[] chain, int parent, bool inside)
		{
			int count = 0;
			foreach (var b in chain)
			{
				var bi = new BlockInstance { idBlockInstance = list.Count + 1, blockName = (int)b.name, BlockType = (int)b.type, argValTwo = b.val, BlockNextID = inside ? -1 : parent, BlockChildID = inside ? parent : -1 };
				b.set?.Invoke(bi);
				list.Add(bi);
				bi.argBoolB |= b.type == BT.tControle && b.args.Length > 0;
				Flatten(list, b.args, bi.idBlockInstance, false);
				if (b.inner != null) bi.NbChildCadre = Flatten(list, b.inner, bi.idBlockInstance, true);
				count += 1 + bi.NbChildCadre;
				parent = bi.idBlockInstance;
				inside = false;
			}
			return count;
		}

		// Alice opens her level Forest Run in the editor, selects its hedge blob and opens its code.
		void OpenBlobCode()
		{
			SignIn("alice@example.com", "alice");
			Do("click GUI/MainMenu/Panel/BtnCreate", "wait 2", "click IlesCreate/Slot1", "wait 1", "click IlesCreate/Bubble/Bulle/Panel/Created/BtnEdit", "wait 4");
			SelectBlobCode();
		}
		static void SelectBlobCode()
		{
			var at = Camera.main.WorldToScreenPoint(Blob.transform.position);
			Do("touch " + (int)at.x + " " + (int)at.y, "wait 1", "click Edit/Canvas/UI/Tools/BtnCode", "wait 1");
		}
		// A block dragged by its row onto a place (the code zone, a slot, the palette).
		static string Drag(string block, string to) => Do("drag " + block + "/BG " + to);
		// Loop [Move forward 2, Wait 1, Turn over], built from the palette.
		static void BuildPatrol()
		{
			Do("click " + I + "Categories/Controles");
			Drag(Palette + "Controles/Viewport/Content/f_Loop", I + "ZoneCodeBlock");
			Do("click " + I + "Categories/Fonctions");
			Drag(Actions + "f_MoveForward", Zone + "f_Loop/child");
			Do("type " + Zone + "f_Loop/child/f_MoveForward/BG/Int/Slot/VariableInt(Clone)/BG/Input 2");
			Drag(Actions + "f_Wait", Zone + "f_Loop/child/f_MoveForward/next");
			Drag(Actions + "f_TurnOver", Zone + "f_Loop/child/f_MoveForward/next/f_Wait/next");
		}
		// Where the blob goes over that time: its leftmost x, and where it ends facing which way.
		static (float min, float x, bool flipped) Watch(float seconds)
		{
			float min = Blob.transform.position.x;
			for (float t = 0; t < seconds; t += 0.25f) { Do("wait 0.25"); min = Mathf.Min(min, Blob.transform.position.x); }
			return (min, Blob.transform.position.x, Blob.transform.localScale.x < 0f);
		}
		// The play test: the blob walks left (where it faces; two steps in a row make one move at its speed), waits, turns and walks back.
		static void BlobPatrolsInThePlayTest()
		{
			Do("click Edit/Canvas/UI/BtnPlayTest");
			var (min, x, flipped) = Watch(3.5f);
			Assert.InRange(min, 13.8f, 14.3f);
			Assert.True(flipped && x > min + 0.2f, min + " " + x + " " + flipped);
		}

		[Fact]
		public void InspectorShowsTheEnemysSavedCodeAndClosingSavesItsEdits()
		{
			BlobElement.Code = Code(Frame(BlockName.Loop, null, new B(BlockName.MoveForward, 2), new B(BlockName.TurnOver), new B(BlockName.PlaySound, 0, b => b.argVal = 9)));
			OpenBlobCode();
			var screen = Do("screen");
			Assert.Contains(Zone + "Loop/BG/Name  \"Loop\"", screen);
			Assert.Contains(Zone + "Loop/child/MoveForward/BG/Int/Slot/VariableInt(Clone)/BG/Input  [input] \"2\"", screen);
			Assert.Contains(Zone + "Loop/child/MoveForward/next/TurnOver/BG/Name  \"Turn over\"", screen);
			Assert.Contains(Zone + "Loop/child/MoveForward/next/TurnOver/next/PlaySound/BG/Sound/Slot/VariableSound(Clone)/BG/Name  \"Bubble\"", screen);
			Assert.Contains(I + "Values/Name  \"HedgeBlob\"", screen);

			Do("type " + Zone + "Loop/child/MoveForward/BG/Int/Slot/VariableInt(Clone)/BG/Input 4", "click " + I + "BtnClose", "wait 1");
			var saved = Read(BlobElement.Code);
			Assert.Equal(new[] { BlockName.Loop, BlockName.MoveForward, BlockName.TurnOver, BlockName.PlaySound }, Names(saved));
			Assert.Equal(4, saved[1].argValTwo);
			Assert.Equal(9, saved[3].argVal);
			Assert.Equal(saved[0].idBlockInstance, saved[1].BlockChildID);
			Assert.Equal(saved[1].idBlockInstance, saved[2].BlockNextID);
			Assert.Equal(3, saved[0].NbChildCadre);
		}

		[Fact]
		public void CodeWhoseVariableWasDeletedStillLoadsItsOtherBlocks()
		{
			// "If variable 99 = a value, move forward 2": variable 99 no longer exists, so its block is not built.
			var equal = new B(BlockName.MathEgal, 0, b => { b.argValB = true; b.argVal = 3; b.argValTwoB = true; b.argValTwo = 4; })
				{ type = BT.tVariable, args = new[] { Var(99), new B(BlockName.IntValue) { type = BT.tVariable } } };
			BlobElement.Code = Code(Frame(BlockName.If, equal, new B(BlockName.MoveForward, 2)));
			OpenBlobCode();
			var screen = Do("screen");
			Assert.Contains(Zone + "If/BG/Bool/Slot/MathEgal/Right/Slot/IntValue/BG/Input", screen);
			Assert.Contains(Zone + "If/child/MoveForward/BG/Name  \"Move forward\"", screen);
		}

		[Fact]
		public void BlocksDraggedFromThePaletteNestAndRunInThePlayTest()
		{
			OpenBlobCode();
			BuildPatrol();
			// A block taken from the palette and dropped where nothing takes it is deleted: the palette holds it once.
			Do("drag 610 228 1900 600");
			Assert.Single(UnityEngine.Object.FindObjectsOfType<DragHandler>(), d => d.name == "f_Speak");
			// A block dropped back on the palette is deleted; the loop shows no count (only a counted loop does).
			Drag(Actions + "f_Speak", I + "ZoneCodeBlock");
			Assert.Contains(Zone + "f_Speak/BG/Name", Do("screen"));
			Assert.DoesNotContain(Zone + "f_Loop/BG/Int/", Do("screen"));
			Drag(Zone + "f_Speak", Palette + "Fonctions");
			Do("click " + I + "BtnClose", "wait 1");
			Assert.DoesNotContain(Zone + "f_Speak", Do("screen"));

			var saved = Read(BlobElement.Code);
			Assert.Equal(new[] { BlockName.Loop, BlockName.MoveForward, BlockName.Wait, BlockName.TurnOver }, Names(saved));
			Assert.Equal(new[] { -1, saved[0].idBlockInstance, -1, -1 }, saved.Select(b => b.BlockChildID));
			Assert.Equal(new[] { -1, -1, saved[1].idBlockInstance, saved[2].idBlockInstance }, saved.Select(b => b.BlockNextID));
			Assert.Equal(new[] { 2, 1, 0 }, saved.Skip(1).Select(b => b.argValTwo));
			BlobPatrolsInThePlayTest();
		}

		[Fact]
		public void FunctionBlockIsSavedNamedReusedAndDeleted()
		{
			OpenBlobCode();
			BuildPatrol();
			Do("click " + I + "Categories/Prefabs");
			Drag(Zone + "f_Loop", Palette + "Prefabs/DropZone");
			Do("wait 1", "type " + Palette + "Prefabs/Viewport/Content/f_CustomFonction/BG/Info/InputField Patrol", "wait 1");
			var function = server.Store.PrefabCodes.Single();
			Assert.Equal("Patrol", function.Name);
			Assert.Equal(new[] { BlockName.Loop, BlockName.MoveForward, BlockName.Wait, BlockName.TurnOver }, Names(Read(function.Code)));
			Assert.DoesNotContain(Zone + "f_Loop", Do("screen"));

			Drag(Palette + "Prefabs/Viewport/Content/f_CustomFonction", I + "ZoneCodeBlock");
			Assert.Contains(Zone + "f_CustomFonction/BG/Info/Text  \"Patrol\"", Do("screen"));
			Do("click " + I + "BtnClose", "wait 1");
			var saved = Read(BlobElement.Code).Single();
			Assert.Equal((BlockName.CustomFonction, function.Id), ((BlockName)saved.blockName, saved.prefabID));
			BlobPatrolsInThePlayTest();

			// Back in the editor (the view centred again), the function dragged from the palette onto the zone (now a trash) is deleted.
			Do("click Play/BtnGoToEdit", "wait 1", "click Edit/Canvas/UI/LateralBar/BtnCenter", "wait 1");
			SelectBlobCode();
			Do("click " + I + "Categories/Prefabs");
			Drag(Palette + "Prefabs/Viewport/Content/f_CustomFonction", Palette + "Prefabs/DropZone");
			Do("wait 1");
			Assert.Empty(server.Store.PrefabCodes);
			Assert.DoesNotContain(Palette + "Prefabs/Viewport/Content/f_CustomFonction", Do("screen"));
		}

		[Fact]
		public void VariableIsMadeNamedAndSetByTheCode()
		{
			OpenBlobCode();
			Do("click " + I + "Categories/Variables", "click " + Palette + "Variables/BtnNewVariable");
			const string list = Palette + "Variables/Viewport/VariablesScroll/Viewport/Content/";
			Do("type " + list + "Variable(Clone)/BG/Info/InputField count", "wait 1");
			Assert.Equal("count", JsonConvert.DeserializeObject<List<Variable>>(ForestRun.Variables).Single().name);
			// A second variable named "count" is refused: it goes with its block.
			Do("click " + Palette + "Variables/BtnNewVariable", "type " + list + "Variable(Clone)/BG/Info/InputField count", "wait 1");
			Assert.Equal("count", VariableManager.Instance.variables().Single().name);

			Drag(Palette + "Variables/Viewport/Blocs/BlocsContent/f_SetVariable", I + "ZoneCodeBlock");
			Drag(list + "Variable(Clone)", Zone + "f_SetVariable/BG/Variable/Slot");
			// Its value: the distance from the player to the blob (in place of the typed int), then a sound from the palette plays.
			Drag(Zone + "f_SetVariable/BG/Int/Slot/VariableInt(Clone)", Palette + "Variables");
			Do("click " + I + "Categories/Operations");
			Drag(Palette + "Operations/Viewport/Content/f_DistanceEntre", Zone + "f_SetVariable/BG/Int/Slot");
			Do("click " + I + "Categories/Units");
			Drag(Palette + "Units/Viewport/Content/f_Player", Zone + "f_SetVariable/BG/Int/Slot/f_DistanceEntre/BG/Unit/Slot");
			Drag(Palette + "Units/Viewport/Content/f_Me", Zone + "f_SetVariable/BG/Int/Slot/f_DistanceEntre/BG/UnitTwo/Slot");
			Do("click " + I + "Categories/Fonctions");
			Drag(Actions + "f_PlaySound", Zone + "f_SetVariable/next");
			Do("click " + I + "Categories/Sounds");
			Drag(Palette + "Sounds/Viewport/Content/VariableSound(Clone)#10", Zone + "f_SetVariable/next/f_PlaySound/BG/Sound/Slot");
			Do("click " + I + "BtnClose", "wait 1");
			Assert.Equal(new[] { BlockName.SetVariable, BlockName.VariableInt, BlockName.DistanceEntre, BlockName.PlaySound }, Names(Read(BlobElement.Code)));
			Do("click Edit/Canvas/UI/BtnPlayTest", "wait 2");
			Assert.Equal((int)Vector2.Distance(GameManager.Player.transform.position, Blob.transform.position), VariableManager.Instance.variables().Single(v => v.name == "count").value);
			Assert.Contains(UnityEngine.Object.FindObjectsOfType<AudioSource>(), a => a.lastOneShot?.name == "Bubblegum_Pop");
		}

		// Plays Forest Run from the community list as the designer.
		void PlayForestRun()
		{
			SignIn("designer@example.com", "designer");
			Do("click GUI/MainMenu/Panel/BtnPlay", "wait 2");
			DeviceEvents.Click(UnityEngine.Object.FindObjectsOfType<PlayMenuThumbnail>().First(c => c.levelName.text == "Forest Run").gameObject);
			Do("wait 1", "click GUI/MenuJeu/Background/LevelInfo/playBtn", "wait 1");
		}

		[Fact]
		public void PublishedLevelsCodedEnemySpeaksThenPatrols()
		{
			BlobElement.Code = Code(new B(BlockName.Speak, 1, b => { b.argTextB = true; b.argText = "Halt!"; }),
				Frame(BlockName.Loop, null, new B(BlockName.MoveForward, 1), new B(BlockName.TurnOver)));
			PlayForestRun();
			Do("wait 0.5");
			Assert.Contains("SpeechBubble(Clone)/Text  \"Halt!\"", Do("screen"));
			Assert.Equal(15f, Watch(2f).min, 1);
			Do("wait 2");
			Assert.DoesNotContain("Halt!", Do("screen"));
			Assert.InRange(Watch(2f).min, 13.8f, 14.5f);
		}

		[Fact]
		public void SpokenTextShowsTheImageNamedBetweenStars()
		{
			BlobElement.Code = Code(new B(BlockName.Speak, 1, b => { b.argTextB = true; b.argText = "Take the *coin* now"; }));
			PlayForestRun();
			Do("wait 0.5");
			// The image takes the place of its name in the bubble's text.
			Assert.Contains("SpeechBubble(Clone)/Text  \"Take the <quad material=0 size=14 x=0.1 y=0.1 width=0.5 height=0.5 /> now\"", Do("screen"));
		}

		[Fact]
		public void AnotherObjectsTextReplacesOneStillBeingTyped()
		{
			BlobElement.Code = Code(new B(BlockName.DrawText, 0, b => { b.argTextB = true; b.argText = string.Concat(Enumerable.Repeat("This text takes a while to be typed out. ", 8)); }));
			ForestRun.Elements.Add(new GameServer.Elem { Id = ++ForestRun.LastElementId, Type = 5901, X = 8, Y = 3, Gravity = server.Store.ElemInt(5901, "gravity"), Health = server.Store.ElemInt(5901, "health"),
				Code = Code(new B(BlockName.Wait, 2), new B(BlockName.DrawText, 0, b => { b.argTextB = true; b.argText = "Hi"; })) });
			PlayForestRun();
			bool shown = false;
			for (int i = 0; i < 60 && !shown; i++) shown = Do("wait 0.1", "screen").Contains("GeneralCanvasIngame/Dialog/Text  \"Hi\"");
			Assert.True(shown);
		}

		[Fact]
		public void ControlFlowTakesOneBranchCountsLoopsLeavesOnOutLoopAndWaits()
		{
			ForestRun.Variables = JsonConvert.SerializeObject(Enumerable.Range(0, 5).Select(i => new Variable { idVariable = i, name = "v" + i }));
			BlobElement.Code = Code(
				Frame(BlockName.If, Bool(false), Inc(0, 1)), Frame(BlockName.ElseIf, Is(1, 0), Inc(0, 10)), Frame(BlockName.Else, null, Inc(0, 100)),
				Frame(BlockName.If, Is(0, 10), Inc(1, 1)), Frame(BlockName.Else, null, Inc(1, 50)),
				new B(BlockName.LoopTime, 3) { type = BT.tControle, inner = new[] { Inc(2, 1) } },
				Frame(BlockName.Loop, null, Inc(3, 1), Frame(BlockName.If, Is(3, 2), new B(BlockName.OutLoop))),
				new B(BlockName.Wait, 4), Inc(4, 1), new B(BlockName.PlaySound, 0, b => b.argVal = 9), new B(BlockName.WaitUntilInput, 100), Inc(4, 1));
			PlayForestRun();
			// The first block waits a second, the blocks after a variable's change run at once, a wait takes its seconds.
			Do("wait 2.5");
			Assert.Equal(new[] { 10, 1, 3, 2, 0 }, VariableManager.Instance.variables().Select(x => x.value));
			Do("wait 3");
			Assert.Equal(1, VariableManager.Instance.variableOfId(4).value);
			// Its sound plays, though no code screen was opened.
			Assert.Contains(UnityEngine.Object.FindObjectsOfType<AudioSource>(), a => a.lastOneShot?.name == "Bubblegum_Pop");
			// A wait for the skip key ends when the key is pressed as the block runs.
			Do("wait 2");
			Assert.Equal(1, VariableManager.Instance.variableOfId(4).value);
			var run = Blob.GetComponent<BlockManager>().ExAct[0];
			while (run.timer + Time.deltaTime < run.timeBetweenTwoExcecutions) Do("wait 0.01");
			Do("key Return", "wait 2.5");
			Assert.Equal(2, VariableManager.Instance.variableOfId(4).value);
		}

		[Fact]
		public void SavedBlocksReadBackWithEveryArgument()
		{
			var saved = new BlockInstance { blockName = (int)BlockName.MathAnd, BlockType = 0, BlockNextID = 3, argValB = true, argVal = 4, argValTwo = 5,
				argBoolB = false, argBool = false, argBoolTwoB = true, argBoolTwo = true, argDropDownB = true, argDropDown = 1, argDropDownTwoB = true, argDropDownTwo = 2,
				argGoIdB = true, argGoId = 0, argGoIdTwo = -2, argTextB = true, argText = "hi", prefabID = 7, NbChildCadre = 2, x = 1.5f };
			string json = JsonConvert.SerializeObject(new List<BlockInstance> { saved });
			// An object's code (Json.NET) and a function's (the LitJson reader) read the same fields back.
			foreach (var back in new[] { Read(json)[0], new BlockInstance().loadFromJson(LitJson.JsonMapper.ToObject(json)[0]) })
				Assert.Equal(JsonConvert.SerializeObject(saved), JsonConvert.SerializeObject(back));
		}

		[Fact]
		public void ArgumentSlotsGiveTheirOwnValues()
		{
			OpenBlobCode();
			// "And" (made as the palette makes it): the right operand is read from its own block.
			var and = ContentFonction.CreateCondition(BlockName.MathAnd).GetComponent<Block>();
			foreach (var slot in new[] { and.SlotBool, and.SlotBoolTwo }) ContentFonction.CreateCondition(BlockName.VariableBool).transform.SetParent(slot.transform);
			Assert.True(and.varBoolTwo);
			and.SlotBoolTwo.GetComponentInChildren<Dropdown>().value = 1;
			Assert.False(and.varBoolTwo);
			// Eject: a value for its second dropdown leaves the first (the force) alone.
			var eject = ContentFonction.CreateFonction(BlockName.Eject).GetComponent<Block>();
			eject.varDropDownTwo = 2;
			Assert.Equal(0, eject.SlotDropDown.GetComponentInChildren<Dropdown>().value);
			// A variable's block gives the variable's value.
			var variable = UnityEngine.Object.Instantiate(Resources.Load<GameObject>("Block/V2/Variable")).GetComponent<Block>();
			VariableManager.Instance.AddVariable(variable);
			VariableManager.Instance.variableOfId(variable.CustomId).value = 7;
			Assert.Equal(7, variable.varInt);
		}
	}
}
