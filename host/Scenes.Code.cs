// The visual code blocks: the block prefabs (Block/V2/*) and, in the level scene, the editor's code inspector: its palette of
// categories and tags, the code zone, the function drop zone, the variable button, and the units the code can name.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using BT = Block.BlockType;
using RT = Block.BlockReturnType;

namespace Host
{
	public static partial class Scenes
	{
		static partial void Code(string where)
		{
			if (where == "prefabs") CodePrefabs();
			else if (where == "main") CodeMain();
		}

		// A UI object placed in its parent: centre (x, y) from the parent's top-left corner (y downwards), size w x h.
		static GameObject P(GameObject go, float x, float y, float w, float h)
		{
			var rt = (RectTransform)go.transform;
			rt.anchorMin = rt.anchorMax = new Vector2(0f, 1f);
			rt.anchoredPosition = new Vector2(x, -y);
			rt.sizeDelta = new Vector2(w, h);
			return go;
		}
		static T Lay<T>(string path, int left = 0, int bottom = 0, float spacing = 0f) where T : HorizontalOrVerticalLayoutGroup
		{
			var g = Add<T>(path);
			g.padding = new RectOffset(left, 0, 0, bottom);
			g.spacing = spacing;
			return g;
		}
		// A label the pointer passes through.
		static Text Tag(string path, string text) { var t = Label(path, text); t.raycastTarget = false; return t; }

		// A block: its root (top-left pivot) stacks its row BG (name, anchor and argument slots), then its inner and next slots.
		static Block Blk(string path, BT type, RT rtype, BlockName name, string label, float w = 300f, float h = 40f, bool stack = true)
		{
			var b = Add<Block>(path);
			Obj(path, typeof(RectTransform), typeof(DragHandler), typeof(CanvasGroup));
			if (stack) { Lay<VerticalLayoutGroup>(path); Obj(path, typeof(ContentSizeFitter)); }
			var rt = (RectTransform)b.transform;
			rt.pivot = Vector2.up;
			rt.sizeDelta = new Vector2(w, h);
			b.type = type; b.rtype = rtype; b.fName = name;
			P(Obj(path + "/BG", typeof(Image)), w / 2, h / 2, w, h);
			if (label != null) b.Name = P(Tag(path + "/BG/Name", label).gameObject, w / 2, h / 2, w, h).GetComponent<Text>();
			b.anchor = P(Obj(path + "/BG/anchor", typeof(RectTransform)), w / 2, h / 2, 1, 1);
			return b;
		}
		// A slot a block is dropped in: a frame's (its next or inner blocks, one under another) or an argument's (the value fills it).
		static GameObject SlotAt(string path, RT rtype, float w, float h, bool frame = false, int indent = 0)
		{
			var s = Add<Slot>(path);
			s.rtype = rtype;
			Obj(path, typeof(Image)).GetComponent<Image>().enabled = false;
			if (frame) { Lay<VerticalLayoutGroup>(path, indent, 8); Obj(path, typeof(ContentSizeFitter)); }
			else Lay<HorizontalLayoutGroup>(path);
			return P(s.gameObject, w / 2, h / 2, w, h);
		}
		// An argument's slot in the row, under its SlotParent (hidden until the block shows it).
		static GameObject Arg(string block, string name, RT rtype, float x, bool shown = false, string row = "/BG/")
		{
			var parent = P(Obj(block + row + name, typeof(SlotParent), typeof(Image), typeof(Outline)), x, 20, 84, 36);
			parent.GetComponent<Outline>().enabled = false;
			var s = P(SlotAt(block + row + name + "/Slot", rtype, 80, 34), 42, 18, 80, 34);
			if (!shown) Off(parent);
			return s;
		}
		static GameObject Next(string block, string name = "next", int indent = 0) => SlotAt(block + "/" + name, RT.rtNothing, 300, 8, true, indent);

		// A value block typed in an input field (an int, a text).
		static Block Value(string path, BlockName name, RT rtype, float w)
		{
			var b = Blk(path, BT.tVariable, rtype, name, null, w, 34);
			var f = Field(path + "/BG/Input", "");
			P(f.gameObject, w / 2, 17, w - 6, 30);
			Obj(path + "/BG/Input", typeof(CanvasGroup));
			f.text = name == BlockName.IntValue ? "1" : "";
			return b;
		}
		// A block holding a dropdown with these options (its value is the dropdown's).
		static Block Choice(string path, string[] options, BlockName name = BlockName.VariableDropDown)
		{
			var b = Blk(path, BT.tVariable, name == BlockName.VariableBool ? RT.rtBool : RT.rtNothing, name, null, 110, 34);
			var d = Add<Dropdown>(path + "/BG/Dropdown");
			P(d.gameObject, 55, 17, 104, 30);
			Obj(path + "/BG/Dropdown", typeof(Image), typeof(DropdownI18N)).GetComponent<DropdownI18N>().keysI18N = options;
			d.captionText = Label(path + "/BG/Dropdown/Label", "");
			d.AddOptions(new List<string>(options));
			return b;
		}
		// A name typed once (a new variable's or function's), then shown as a label; Name shows a saved one.
		static Text NameField(string block, string handler)
		{
			string info = block + "/BG/Info";
			P(Obj(info), 100, 20, 180, 36);
			var name = Add<ChangeName>(info + "/InputField");
			name.Text = Off(P(Tag(info + "/Text", "").gameObject, 90, 18, 180, 36));
			name.InputField = Off(P(Field(info + "/InputField", "Name").gameObject, 90, 18, 180, 36));
			foreach (var m in new[] { handler, "ChangeActive" }) name.InputField.GetComponent<InputField>().onEndEdit.AddPersistentListener(name, m);
			var label = Tag(info + "/Name", "");
			Off(P(label.gameObject, 90, 18, 180, 36));
			return label;
		}
		static void Reg(string path) => Resources.Register(path, Obj(path));
		// A list of blocks one under another, hanging from the top of its parent below its buttons.
		static void List(string path, float w)
		{
			var rt = (RectTransform)P(Obj(path, typeof(RectTransform), typeof(ContentSizeFitter)), w / 2, 70, w, 0).transform;
			rt.pivot = new Vector2(0.5f, 1f);
			Lay<VerticalLayoutGroup>(path, 10, 10, 10).padding.top = 10;
		}

		static void CodePrefabs()
		{
			const string V = "Block/V2/";
			// A function: its argument slots (shown by the blocks that take them) in the row, the next block below.
			var f = Blk(V + "Fonction", BT.tFonction, RT.rtNothing, BlockName.MoveForward, "");
			f.SlotText = Arg(V + "Fonction", "Text", RT.rtString, 170);
			f.SlotObject = Arg(V + "Fonction", "Object", RT.rtIdObj, 170);
			f.SlotObjectTwo = Arg(V + "Fonction", "ObjectTwo", RT.rtIdObj, 255);
			f.SlotDropDown = Arg(V + "Fonction", "DropDown", RT.rtNothing, 200);
			f.SlotDropDownTwo = Arg(V + "Fonction", "DropDownTwo", RT.rtNothing, 285);
			f.SlotSound = Arg(V + "Fonction", "Sound", RT.rtSound, 200);
			f.SlotBool = Arg(V + "Fonction", "Bool", RT.rtBool, 200);
			f.SlotIntFull = Arg(V + "Fonction", "Int", RT.rtInt, 255);
			// A first int argument's slot, never shown (no function takes one): a saved block's refill needs it before it fills the sound.
			f.SlotIntEmpty = Arg(V + "Fonction", "IntEmpty", RT.rtInt, 170);
			f.Next = Next(V + "Fonction");
			Reg(V + "Fonction");

			// An int and a text typed in.
			Value(V + "VariableInt", BlockName.IntValue, RT.rtInt, 70);
			Reg(V + "VariableInt");
			Value(V + "VariableText", BlockName.VariableString, RT.rtString, 110);
			Reg(V + "VariableText");

			// A control frame (If, Else, Loop...): its condition or count in the row, its blocks inside, the next block after it.
			var l = Blk(V + "Loop", BT.tControle, RT.rtNothing, BlockName.Loop, "", 400);
			Obj(V + "Loop", typeof(BlockCadre));
			l.SlotBool = Off(Arg(V + "Loop", "Bool", RT.rtBool, 150));
			Off(P(Tag(V + "Loop/BG/Alors", "then").gameObject, 250, 20, 60, 36));
			l.SlotIntFull = Off(Arg(V + "Loop", "Int", RT.rtInt, 340, true));
			Value(V + "Loop/BG/Int/Slot/Count", BlockName.IntValue, RT.rtInt, 70);
			l.Child = Next(V + "Loop", "child", 30);
			l.Next = Next(V + "Loop");
			Reg(V + "Loop");

			// Conditions and operations on two operands: the left slot, the operator, the right slot (children 0 to 2).
			const string D = V + "DropdownDoubleSlot";
			var two = Add<Block>(D);
			Obj(D, typeof(RectTransform), typeof(DragHandler), typeof(CanvasGroup));
			((RectTransform)two.transform).pivot = Vector2.up;
			((RectTransform)two.transform).sizeDelta = new Vector2(300, 40);
			two.type = BT.tVariable; two.rtype = RT.rtBool;
			Arg(D, "Left", 0, 45, true, "/");
			two.SlotDropDown = P(Obj(D + "/Op"), 150, 20, 110, 34);
			Arg(D, "Right", 0, 255, true, "/");
			P(Choice(D + "/Op/Operator", new[] { "=" }).gameObject, 0, 0, 110, 40);
			P(Obj(D + "/BG", typeof(Image)), 150, 20, 300, 40);
			two.Name = Tag(D + "/BG/Name", "");
			P(two.Name.gameObject, 150, 20, 300, 40);
			two.anchor = P(Obj(D + "/BG/anchor", typeof(RectTransform)), 150, 20, 1, 1);
			Reg(D);
			Choice(V + "DropdownSingle", new[] { "True", "False" }, BlockName.VariableBool);
			Reg(V + "DropdownSingle");
			// A random int between two typed ints.
			var random = Blk(V + "VariableAleat", BT.tVariable, RT.rtInt, BlockName.NbAleatoireEntre, "", 200);
			random.SlotIntEmpty = Arg(V + "VariableAleat", "Min", RT.rtInt, 55, true);
			random.SlotIntFull = Arg(V + "VariableAleat", "Max", RT.rtInt, 145, true);
			Value(V + "VariableAleat/BG/Min/Slot/Value", BlockName.IntValue, RT.rtInt, 70);
			Value(V + "VariableAleat/BG/Max/Slot/Value", BlockName.IntValue, RT.rtInt, 70);
			Reg(V + "VariableAleat");
			// The distance between two units; an attribute of a unit (picked in its dropdown, whose options the palette sets); a sound, by name.
			var dist = Blk(V + "VariableDist", BT.tVariable, RT.rtInt, BlockName.DistanceEntre, "", 260);
			dist.SlotObject = Arg(V + "VariableDist", "Unit", RT.rtIdObj, 130, true);
			dist.SlotObjectTwo = Arg(V + "VariableDist", "UnitTwo", RT.rtIdObj, 215, true);
			Reg(V + "VariableDist");
			var attrib = Blk(V + "UnitAttrib", BT.tVariable, RT.rtInt, BlockName.UnitAttribInt, null, 300);
			attrib.SlotDropDown = P(Obj(V + "UnitAttrib/BG/Attribute"), 60, 20, 110, 34);
			P(Choice(V + "UnitAttrib/BG/Attribute/Dropdown", new string[0]).gameObject, 0, 0, 110, 40);
			attrib.Text = P(Tag(V + "UnitAttrib/BG/Text", "of").gameObject, 150, 20, 40, 36).GetComponent<Text>();
			attrib.SlotObject = Arg(V + "UnitAttrib", "Unit", RT.rtIdObj, 230, true);
			Reg(V + "UnitAttrib");
			Blk(V + "VariableSound", BT.tVariable, RT.rtSound, BlockName.Sound, "", 160);
			Reg(V + "VariableSound");
			// The sounds' clips (blank), one a file the sound blocks name: the sound palette has a block for each.
			for (int i = 0; i < 32; i++) { var clip = SoundBlockContent.defaultPath + new SoundBlockContent(i).fileName; Resources.Register(clip, Resources.Load<AudioClip>(clip)); }

			// The dropdown arguments of the blocks that take one ("Block/V2/Variable" + the block's name).
			foreach (var (name, options) in new (string, string[])[] { ("Jump", new[] { "Up", "Right", "Left" }), ("Emoji", new[] { "Smile", "Angry", "Cry", "Think", "Scared" }),
				("FixTimeTo", new[] { "x1", "x0.5", "x0.25" }), ("ChangeGravityForce", new[] { "Low", "Normal", "High" }), ("Eject", new[] { "Small", "Medium", "Big" }) })
			{
				Choice(V + "Variable" + name, options);
				Reg(V + "Variable" + name);
			}

			// A level variable (its name typed once), and the blocks that set or add to one (the variable, then the value).
			var v = Blk(V + "Variable", BT.tVariable, RT.rtInt, BlockName.VariableInt, null, 200);
			v.Name = NameField(V + "Variable", "actualizeVariable");
			Reg(V + "Variable");
			var set = Blk(V + "VariableFonction", BT.tFonction, RT.rtNothing, BlockName.SetVariable, "", 400);
			P(set.Name.gameObject, 60, 20, 120, 36);
			set.Text = P(Tag(V + "VariableFonction/BG/Text", "to").gameObject, 260, 20, 40, 36).GetComponent<Text>();
			set.SlotIntEmpty = Arg(V + "VariableFonction", "Variable", RT.rtInt, 180, true);
			set.SlotIntFull = Arg(V + "VariableFonction", "Int", RT.rtInt, 340);
			set.Next = Next(V + "VariableFonction");
			Reg(V + "VariableFonction");

			// A function block: a saved block sequence under its name (the sequence kept hidden inside it).
			var fn = Blk(V + "PrefabFonction", BT.tFonction, RT.rtNothing, BlockName.CustomFonction, null);
			NameField(V + "PrefabFonction", "actualizePrefab");
			Obj(V + "PrefabFonction/Content", typeof(RectTransform), typeof(PrefabHelp), typeof(ContentSizeFitter));
			Lay<VerticalLayoutGroup>(V + "PrefabFonction/Content");
			fn.Next = Next(V + "PrefabFonction");
			Reg(V + "PrefabFonction");

			// A unit: a level object (or the player, or the block's own object) that code names.
			Blk(V + "Unit", BT.tVariable, RT.rtIdObj, BlockName.Unit, "", 76, 40, false);
			Obj(V + "Unit", typeof(UnitBlockInfo));
			P(Obj(V + "Unit/Image", typeof(Image)), 20, 20, 36, 36);
			Reg(V + "Unit");

			// A palette tag (a header that folds its blocks), the tag's marker, an adventure count.
			var tag = Add<TagElement>(V + "Tag");
			Obj(V + "Tag", typeof(ContentSizeFitter));
			Lay<VerticalLayoutGroup>(V + "Tag", 0, 0, 4);
			((RectTransform)tag.transform).sizeDelta = new Vector2(600, 40);
			tag.speedAnimMask = 2000f;
			tag.isOpen = true;
			var header = Btn(V + "Tag/Header", null, null);
			P(header.gameObject, 300, 20, 600, 40);
			header.onClick.AddPersistentListener(tag, "switchTagState", true);
			Obj(V + "Tag/Header", typeof(CanvasGroup));
			tag.tagName = Tag(V + "Tag/Header/Name", "");
			P(tag.tagName.gameObject, 300, 20, 600, 40);
			tag.arrow = Add<RectTransform>(V + "Tag/Header/Arrow");
			tag.content = Obj(V + "Tag/Content", typeof(RectTransform), typeof(ContentSizeFitter)).transform;
			((RectTransform)tag.content).sizeDelta = new Vector2(600, 0);
			Lay<VerticalLayoutGroup>(V + "Tag/Content", 20, 0, 6);
			Reg(V + "Tag");
			var limit = Add<Image>(V + "BlockLimiter");
			((RectTransform)limit.transform).sizeDelta = new Vector2(50, 30);
			Label(V + "BlockLimiter/Count", "");
			Reg(V + "BlockLimiter");
			((RectTransform)Obj("Host/TagFeedback", typeof(RectTransform)).transform).sizeDelta = new Vector2(80, 30);
			P(Obj("Host/TagFeedback/Text", typeof(RectTransform), typeof(Text), typeof(I2.Loc.Localize)), 40, 15, 80, 30);
			Reg("Host/TagFeedback");

			// The speech bubble over an object that speaks (its text, image, thumbnail and skip icon).
			foreach (var part in new[] { "Text", "Image", "Thumbnail/Image", "SkipImage" }) Obj("Host/SpeechBubble/" + part, typeof(RectTransform), part == "Text" ? typeof(Text) : typeof(Image));
			Obj("Host/SpeechBubble", typeof(CanvasGroup));
			// Its text is drawn with the font's material (blank here), which inline images copy.
			Add<MeshRenderer>("Host/SpeechBubble/Text").material = Resources.Load<Material>("Font Material");
			Reg("Host/SpeechBubble");

			// The root of an object's code in the code zone (its chains one under another): blocks dropped in the zone end there.
			var root = Obj("next", typeof(SlotConstruction));
			((RectTransform)root.transform).pivot = Vector2.up;
			Lay<VerticalLayoutGroup>("next", 20, 0, 30).padding.top = 20;
		}

		static readonly (BlockName name, ContentFonction.BlockTag tag)[] s_fonctions =
		{
			(BlockName.MoveForward, ContentFonction.BlockTag.Move), (BlockName.MoveBackward, ContentFonction.BlockTag.Move), (BlockName.Jump, ContentFonction.BlockTag.Move),
			(BlockName.Follow, ContentFonction.BlockTag.Move), (BlockName.RunAway, ContentFonction.BlockTag.Move),
			(BlockName.Wait, ContentFonction.BlockTag.Basic), (BlockName.TurnOver, ContentFonction.BlockTag.Basic), (BlockName.Speak, ContentFonction.BlockTag.Basic),
			(BlockName.DrawText, ContentFonction.BlockTag.Basic), (BlockName.Emoji, ContentFonction.BlockTag.Basic), (BlockName.OutLoop, ContentFonction.BlockTag.Basic),
			(BlockName.SelfDestruction, ContentFonction.BlockTag.Basic), (BlockName.PlaySound, ContentFonction.BlockTag.Basic),
			(BlockName.GoUp, ContentFonction.BlockTag.Fly), (BlockName.GoDown, ContentFonction.BlockTag.Fly),
			(BlockName.Attack, ContentFonction.BlockTag.Armed), (BlockName.Eject, ContentFonction.BlockTag.Bump),
			(BlockName.Activate, ContentFonction.BlockTag.Logic), (BlockName.Desactivate, ContentFonction.BlockTag.Logic),
			(BlockName.OpenDoor, ContentFonction.BlockTag.Door), (BlockName.CloseDoor, ContentFonction.BlockTag.Door),
			(BlockName.SwitchGravity, ContentFonction.BlockTag.Gravity), (BlockName.ChangeGravityForce, ContentFonction.BlockTag.Gravity),
			(BlockName.Fireball, ContentFonction.BlockTag.Wizard), (BlockName.Protego, ContentFonction.BlockTag.Wizard), (BlockName.FixTimeTo, ContentFonction.BlockTag.Wizard),
			(BlockName.CallFonction, ContentFonction.BlockTag.Test),
		};

		static List<ContentFonction.BlockStruct> Descs(params BlockName[] names) =>
			new List<ContentFonction.BlockStruct>(Array.ConvertAll(names, n => new ContentFonction.BlockStruct { name = n }));

		// The inspector (right of the screen, below the editor's top bar): the categories, the palette (the dock: a block dropped back there
		// is deleted) on its left, the code zone on its right.
		static void CodeMain()
		{
			const string I = "Edit/Canvas/UI/Inspector/", C = I + "Content/";
			var canvas = Obj("Edit/Canvas").GetComponent<Canvas>();
			canvas.renderMode = RenderMode.ScreenSpaceCamera;
			canvas.worldCamera = Obj("Main Camera").GetComponent<Camera>();
			var edit = Obj("Edit/Canvas/UI").GetComponent<GuiEditManager>();
			var code = Obj("Edit/Canvas/UI/Code").GetComponent<ContentFonction>();
			var inspector = (RectTransform)edit.inspectorPanel.transform;
			inspector.anchorMin = new Vector2(1f, 0f); inspector.anchorMax = Vector2.one;
			inspector.pivot = new Vector2(0.85f, 0.5f);
			inspector.sizeDelta = new Vector2(1500f, 0f);
			inspector.anchoredPosition = new Vector2(-225f, 0f);
			// The object's name and values in the top row: its health (for an object with Health), its move and fire speeds (shown while
			// its code uses them); the selected category's name.
			P(Obj(I + "Categories", typeof(RectTransform)), 750, 540, 1500, 1080);
			EngineLoop.LeaveNull(edit, "insp_codeField");
			edit.nameObject = Tag(I + "Values/Name", "");
			P(Obj(I + "Values", typeof(RectTransform)), 1130, 200, 740, 40);
			P(edit.nameObject.gameObject, 60, 20, 120, 40);
			edit.health = Field(I + "Values/Health/Row/Field", "Health");
			edit.health.onEndEdit.AddPersistentListener(edit, "BtnValueHealthModify");
			foreach (var (row, x) in new[] { ("Health", 180), ("MoveSpeed", 330), ("FireSpeed", 480) })
			{
				P(Obj(I + "Values/" + row, typeof(RectTransform)), x, 20, 140, 40);
				P(Obj(I + "Values/" + row + "/Row", typeof(RectTransform)), 70, 20, 140, 40);
				if (row == "Health") { P(edit.health.gameObject, 70, 20, 140, 40); continue; }
				var value = Label(I + "Values/" + row + "/Row/Value", "");
				var slider = Add<Slider>(I + "Values/" + row + "/Row/Slider");
				P(value.gameObject, 20, 20, 40, 40); P(slider.gameObject, 90, 20, 100, 40);
				slider.onValueChanged.AddPersistentListener(edit, "BtnValue" + row + "Edit", slider);
				if (row == "MoveSpeed") { edit.moveSpeed = value; edit.moveSpeedSlider = slider; } else { edit.fireSpeed = value; edit.fireSpeedSlider = slider; }
			}
			edit.categoryTextSelected = Tag(I + "Category", "");
			P(edit.categoryTextSelected.gameObject, 760, 250, 200, 40);

			// The palette, each category a list (its blocks docked at run time), and its buttons.
			var dock = P(Obj(I + "Content", typeof(Image), typeof(DockMouseHandler)), 320, 630, 620, 900);
			code.Content = dock;
			var categories = new (string name, string label)[] { ("Fonctions", "Actions"), ("Controles", "Controls"), ("Conditions", "Conditions"), ("Operations", "Operations"),
				("Variables", "Variables"), ("Sounds", "Sounds"), ("Units", "Units"), ("Prefabs", "Functions") };
			var buttons = new Dictionary<string, GameObject>();
			for (int i = 0; i < categories.Length; i++)
			{
				var (name, label) = categories[i];
				var content = Off(P(Obj(C + name, typeof(RectTransform)), 310, 450, 620, 900));
				P(Obj(C + name + "/Viewport", typeof(RectTransform)), 310, 450, 620, 900);
				if (name == "Variables")
				{
					List(C + "Variables/Viewport/Blocs/BlocsContent", 310);
					List(C + "Variables/Viewport/VariablesScroll/Viewport/Content", 310);
					P(Obj(C + "Variables/Viewport/Blocs"), 155, 450, 310, 900);
					P(Obj(C + "Variables/Viewport/VariablesScroll"), 465, 450, 310, 900);
					P(Obj(C + "Variables/Viewport/VariablesScroll/Viewport"), 155, 450, 310, 900);
				}
				else List(C + name + "/Viewport/Content", 620);
				var anim = Add<ScriptCategoryAnim>(I + "Categories/" + name);
				anim.categoryContent = content;
				anim.categoryTextKey = label;
				buttons[name] = P(Btn(I + "Categories/" + name, label, anim.onSelectElement).gameObject, 70 + 125 * i, 150, 115, 40);
			}
			edit.controlCat = buttons["Controles"]; edit.conditionCat = buttons["Conditions"]; edit.operationCat = buttons["Operations"];
			edit.soundCat = buttons["Sounds"]; edit.unitCat = buttons["Units"];
			code.categoryBtnCondition = buttons["Conditions"]; code.categoryBtnUnit = buttons["Units"]; code.categoryBtnMusic = buttons["Sounds"];
			code.categoryBtnOperation = buttons["Operations"]; code.categoryBtnPrefab = buttons["Prefabs"]; code.categoryBtnVariable = buttons["Variables"];
			code.categoryButtons = new List<GameObject>(buttons.Values);
			code.fonctionsDesc = new List<ContentFonction.BlockStruct>(Array.ConvertAll(s_fonctions, d => new ContentFonction.BlockStruct { name = d.name, tag = d.tag }));
			code.controlesDesc = Descs(BlockName.If, BlockName.ElseIf, BlockName.Else, BlockName.Loop, BlockName.LoopIf, BlockName.LoopTime);
			code.conditionDesc = Descs(BlockName.VariableBool, BlockName.IsTouching, BlockName.MathEgal, BlockName.MathAnd, BlockName.MathCondition, BlockName.UnitAttribBool);
			code.operationsDesc = Descs(BlockName.IntValue, BlockName.MathPlus, BlockName.NbAleatoireEntre, BlockName.DistanceEntre, BlockName.UnitAttribInt);
			code.soundsDesc = new List<ContentFonction.BlockStruct>();
			// The tags shown for the selected object, over its blocks.
			code.tagObjectsFeedback_parent = P(Obj(I + "TagFeedback", typeof(RectTransform)), 1180, 250, 600, 30);
			Lay<HorizontalLayoutGroup>(I + "TagFeedback", 0, 0, 6);
			code.prefab_tagObjectsFeedback = Resources.Load<GameObject>("Host/TagFeedback");
			code.HoverText = Off(P(Obj(I + "Help", typeof(Image)), 1000, 1040, 600, 60));
			code.HoverText.GetComponent<Image>().raycastTarget = false;
			Tag(I + "Help/Text", "");
			// Closing the code reads the blocks back into the object (and saves them once the object is unselected).
			edit.inspectorClose = Off(P(Btn(I + "BtnClose", "Close", Obj("Edit/LevelEditor").GetComponent<Renvevo.Level.LevelEditor>().Btn_InspectorClose).gameObject, 1440, 250, 100, 40));

			// Variables: the button that makes one (a trash while one is dragged), the set/add blocks, the level's variables.
			var create = Add<VariableCreation>(C + "Variables/BtnNewVariable");
			code.variableCreationBtn = P(Btn(C + "Variables/BtnNewVariable", "New variable", create.OnVariableCreationBtn).gameObject, 465, 30, 200, 44);
			Off(Label(C + "Variables/BtnNewVariable/Trash", "Drop here to delete").gameObject);
			create.whereToDock = Obj(C + "Variables/Viewport/VariablesScroll/Viewport/Content").transform;
			// Functions: the zone a block sequence is dropped on to make one (a trash while one is dragged), the player's functions.
			var drop = Add<SlotBlocsPrefabs>(C + "Prefabs/DropZone");
			code.prefabDropZone = P(Obj(C + "Prefabs/DropZone", typeof(Image)), 310, 30, 600, 50);
			Tag(C + "Prefabs/DropZone/Text", "Drop blocks here to make a function");
			Off(Tag(C + "Prefabs/DropZone/Trash", "Drop a function here to delete it").gameObject);
			drop.parentFonction = Obj(C + "Prefabs/Viewport/Content").transform;
			// Units: the player and the block's own object (the level's objects are added as they are placed).
			foreach (var (id, label) in new[] { (0, "Player"), (-2, "Me") })
			{
				var unit = UnityEngine.Object.Instantiate(Resources.Load<GameObject>("Block/V2/Unit"), Obj(C + "Units/Viewport/Content").transform);
				unit.name = "f_" + label;
				unit.GetComponent<UnitBlockInfo>().idBrick = id;
				unit.GetComponent<Block>().Name.text = label;
				// Its unset references stay null, as a block made at run time has them (no blank child to drag with it).
				var block = unit.GetComponent<Block>(); foreach (var field in typeof(Block).GetFields()) if (field.GetValue(block) == null) EngineLoop.LeaveNull(block, field.Name);
			}
			// Dropping a dragged block on the palette deletes it; the trash shows there while a block is dragged.
			edit.codeTrash = Off(P(Obj(C + "Trash", typeof(Image), typeof(CanvasGroup)), 310, 870, 600, 50));
			Tag(C + "Trash/Text", "Drop here to delete");

			// The code zone: the selected object's code (the code under its root in Content).
			P(Obj(I + "ZoneCodeBlock", typeof(Image), typeof(CodeManager)), 1060, 680, 840, 800);
			// A mission's locked code shows at the zone's bottom.
			P(Obj(I + "ZoneCodeBlockLocked"), 1060, 980, 840, 200);
			foreach (var z in new[] { "ZoneCodeBlock", "ZoneCodeBlockLocked" })
			{
				var rt = (RectTransform)P(Obj(I + z + "/Content"), 0, 0, 840, 200).transform;
				rt.pivot = Vector2.up;
				rt.anchoredPosition = Vector2.zero;
			}
			code.emptyBlocsObject = P(Tag(I + "ZoneCodeBlock/Empty", "Drag blocks here").gameObject, 420, 400, 400, 40);
			code.snapCodeFx = Off(Obj(I + "ZoneCodeBlock/SnapFx", typeof(ParticleSystem)));
			Obj("Managers/AdventureCodeCalls", typeof(Renvevo.Adventure.AdventureCodeCalls));
			Obj("Managers/LevelManager").GetComponent<Renvevo.Level.LevelManager>().MovableDialogBubblePrefab = Resources.Load<GameObject>("Host/SpeechBubble");
		}
	}
}
