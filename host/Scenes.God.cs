// The level designer's (God mode) scene parts: the cheat-code panel of the menus (missions by id, cheat chests),
// the mission menu of the level scene (mission fields, powers, settings, restrictions, code blocks, help arrows,
// interventions, camera) and the selected object's mission flags in the editor.
using System;
using System.Collections.Generic;
using System.Linq;
using Renvevo;
using Renvevo.Level;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Host
{
	public static partial class Scenes
	{
		static partial void God(string where)
		{
			if (where == "MainScene") GodMenus();
			else if (where == "main") GodLevel();
			else if (where == "prefabs") GodPrefabs();
		}

		// The code a superuser types on the menus ("god") shows the God panel: a level id, create or edit that mission, the cheat chests.
		static void GodMenus()
		{
			var gui = Add<MainSceneGuiManager>("GUI");
			var cheat = Add<CheatCode>("GUI/CheatCode");
			cheat.cheatCode = "god";
			var panel = Off(Obj("GUI/GodMode"));
			cheat.gameObjectToActivate = new List<GameObject> { panel };
			gui.godModeInputField = Field("GUI/GodMode/LevelId", "Mission level id");
			Btn("GUI/GodMode/BtnCreate", "Create mission", gui.Btn_GodModeCreate);
			Btn("GUI/GodMode/BtnEdit", "Edit mission", gui.Btn_GodModeEdit);
			Btn("GUI/GodMode/BtnFillInventory", "Fill inventory", cheat.FillInventory);
			Btn("GUI/GodMode/BtnCleanInventory", "Clean inventory", cheat.CleanInventory);
		}

		// The God menu (LessonsManager.canvasLeconGodMode, shown in God state) down the right edge: each button opens its panel beside it.
		static void GodLevel()
		{
			const string G = "GodMenu/";
			var lessons = s_made.Values.Select(g => g.GetComponent<LessonsManager>()).FirstOrDefault(c => c != null) ?? Add<LessonsManager>("Managers/LessonsManager");
			// What the help arrows' preview and the interventions' hand need, where the lessons' part has not set it.
			if (lessons.maskPrefab == null) lessons.maskPrefab = Resources.Load<GameObject>("Host/God/TutoMask");
			if (lessons.arrowTutoPrefab == null) lessons.arrowTutoPrefab = Resources.Load<GameObject>("Host/God/TutoArrow");
			if (lessons.helpCharacter == null)
			{
				lessons.helpCharacter = Obj("HelpCharacter", typeof(Canvas), typeof(HelpCharacter)).GetComponent<HelpCharacter>();
				lessons.helpCharacter.hand = Obj("HelpCharacter/Hand", typeof(Image));
			}
			var mm = Add<MainManager>("Managers/MainManager");
			if (mm.cameraEdit == null) mm.cameraEdit = Obj("Main Camera").GetComponent<Camera>();
			lessons.canvasLeconGodMode = Stretch(Obj("GodMenu", typeof(Canvas), typeof(GraphicRaycaster)));
			foreach (var unused in new[] { "contentLoadedLecon", "p_leconElement", "btn_LD_TILE", "btn_LD_DECO", "btn_LD_BONUS", "btn_LD_IA" }) EngineLoop.LeaveNull(lessons, unused);
			int menuRow = 0;
			GameObject Panel(string name, string label, UnityAction onOpen = null)
			{
				var p = Off(Stretch(Obj(G + name)));
				At(Btn(G + "Btn" + name, label, () => { p.SetActive(!p.activeSelf); if (p.activeSelf) onOpen?.Invoke(); }).gameObject, 1800, 860 - 60 * menuRow++, 220, 50);
				return p;
			}
			// A panel's rows: fields, toggles and buttons one under the other at the panel's column.
			GameObject Row(GameObject go, int row) => At(go, 1560, 860 - 50 * row, 240, 44);
			InputField F(string path, int row, string hint, UnityAction<string> onEnd = null)
			{
				var f = Field(G + path, hint);
				Row(f.gameObject, row);
				if (onEnd != null) f.onEndEdit.AddListener(onEnd);
				return f;
			}
			Toggle T(string path, int row, string label, UnityAction<bool> onChange = null)
			{
				var t = Add<Toggle>(G + path);
				Label(G + path + "/Label", label);
				Row(t.gameObject, row);
				if (onChange != null) t.onValueChanged.AddListener(onChange);
				return t;
			}
			Dropdown D(string path, int row, params string[] options)
			{
				var d = Add<Dropdown>(G + path);
				d.options.AddRange(options.Select(o => new Dropdown.OptionData(o)));
				d.captionText = Label(G + path + "/Label", "");
				Row(d.gameObject, row);
				return d;
			}
			void B(string path, int row, string label, UnityAction onClick) => Row(Btn(G + path, label, onClick).gameObject, row);

			// The mission's own fields, kept locally by Save.
			var drawer = Panel("Mission", "Mission");
			lessons.navDrawer = drawer.AddComponent<MaterialUI.MaterialNavDrawer>();
			lessons.t_id = F("Mission/Id", 0, "Mission id");
			lessons.t_name = F("Mission/Name", 1, "Name");
			lessons.t_objectif = F("Mission/Objective", 2, "Objective");
			lessons.t_objectif2 = F("Mission/Objective2", 3, "Top window");
			lessons.t_help1 = F("Mission/Help1", 4, "Help 1");
			lessons.t_help2 = F("Mission/Help2", 5, "Help 2");
			lessons.t_help3 = F("Mission/Help3", 6, "Help 3");
			lessons.missionType = D("Mission/Type", 7, Enum.GetNames(typeof(LevelData.Adventure.AdventureType)));
			B("Mission/BtnSave", 8, "Save", lessons.onSaveLocal);

			// The player's powers and the camera centring (sent to the server as the mission's flags); the mission's editor tools.
			Panel("Powers", "Powers");
			var powers = new (string name, MoveLimiter.ToggleType type)[] { ("Jetpack", MoveLimiter.ToggleType.Jetpack), ("Dash", MoveLimiter.ToggleType.Dash), ("Melee", MoveLimiter.ToggleType.Melee),
				("Shoot", MoveLimiter.ToggleType.Shoot), ("Move", MoveLimiter.ToggleType.Move), ("Jump", MoveLimiter.ToggleType.Jump), ("CenterCamera", MoveLimiter.ToggleType.CenterCamera),
				("Tools", MoveLimiter.ToggleType.Tools), ("Code", MoveLimiter.ToggleType.Code), ("SelectionTools", MoveLimiter.ToggleType.SelectionTools) };
			var toggles = new Toggle[powers.Length];
			for (int i = 0; i < powers.Length; i++)
			{
				var limiter = Add<MoveLimiter>(G + "Powers/" + powers[i].name);
				limiter.type = powers[i].type;
				bool flag = limiter.type <= MoveLimiter.ToggleType.CenterCamera;
				toggles[i] = T("Powers/" + powers[i].name, i, powers[i].name, v => { limiter.changeStatus(); if (flag) limiter.UpdateActionsList(); });
			}
			(lessons.pouv_jetpack, lessons.pouv_dash, lessons.pouv_melee, lessons.pouv_shoot, lessons.pouv_move, lessons.pouv_jump) = (toggles[0], toggles[1], toggles[2], toggles[3], toggles[4], toggles[5]);
			(lessons.btn_centerCam, lessons.btn_tools, lessons.btn_code, lessons.btn_selectionTools) = (toggles[6], toggles[7], toggles[8], toggles[9]);

			// Stars (blocks allowed for 3 and 2 stars), stars needed to unlock, the missions needed first, the place on the map.
			var general = Add<GeneralSettings>(G + "General");
			Panel("General", "Settings", general.RefreshInputFields);
			general.threeStarsInput = F("General/ThreeStars", 0, "Blocks for 3 stars", v => general.OnSettingsChanged());
			general.twoStarsInput = F("General/TwoStars", 1, "Blocks for 2 stars", v => general.OnSettingsChanged());
			general.oneStarInput = F("General/OneStar", 2, "Blocks for 1 star", v => general.OnSettingsChanged());
			general.nbStarsRequired = F("General/StarsRequired", 3, "Stars to unlock", v => general.OnChangeRequirement());
			general.requiredMissionIds = F("General/RequiredMissions", 4, "Missions needed (ids, commas)", v => general.OnChangeIdsRequired());
			general.mapIndex = F("General/MapIndex", 5, "Mission number");
			general.islandIndex = F("General/IslandIndex", 6, "Island");
			B("General/BtnPlace", 7, "Place on the map", general.OnChangeIndex);
			general.ldChallengeToggle = T("General/LDChallenge", 8, "Level design challenge", general.OnLDChallengeToggleChanged);

			// How many of each object the player may place: a popup of the category's objects.
			var restrictions = Add<MissionEditorRestriction>(G + "Restrictions");
			Panel("Restrictions", "Objects");
			restrictions.popupLD_Restriction = Resources.Load<GameObject>("Host/God/Restriction");
			B("Restrictions/BtnEnemies", 0, "Enemies", restrictions.OnClickLD_IA);
			B("Restrictions/BtnGround", 1, "Ground", restrictions.OnClickLD_TILE);
			B("Restrictions/BtnObjects", 2, "Objects", restrictions.OnClickLD_OBJECT);
			B("Restrictions/BtnDecorations", 3, "Decorations", restrictions.OnClickLD_DECO);

			// How many of each code block the player may use: one field a block (made when the panel first opens).
			var blocks = Add<BlocklimiterMng>(G + "Blocks");
			Panel("Blocks", "Code blocks");
			blocks.content = Obj(G + "Blocks/Content", typeof(RectTransform));

			// The tutorial's arrows: how many steps, the step shown, its target (an object's name), direction, scale and offset; preview.
			var arrows = Add<HelpArrowSettings>(G + "Arrows");
			Panel("Arrows", "Help arrows", arrows.RefreshInputFields);
			UnityAction<string> apply = v => arrows.OnSettingsChanged();
			arrows.numberStepsInput = F("Arrows/NumberSteps", 0, "Steps", apply);
			arrows.currentStepInput = F("Arrows/CurrentStep", 1, "Step", apply);
			arrows.targetInput = F("Arrows/Target", 2, "Target", apply);
			arrows.directionInput = F("Arrows/Direction", 3, "Direction (0 up, 1 down, 2 left, 3 right)", apply);
			arrows.scaleInput = F("Arrows/Scale", 4, "Scale", apply);
			arrows.xOffsetInput = F("Arrows/XOffset", 5, "X offset", apply);
			arrows.yOffsetInput = F("Arrows/YOffset", 6, "Y offset", apply);
			arrows.previewToggle = T("Arrows/Preview", 7, "Preview", arrows.OnPreviewToggleChanged);

			// The help character's interventions: when (event, value), what it says, its hand (where, moving to where), once, in the tips.
			var iv = Add<InterventionSettings>(G + "Interventions");
			Panel("Interventions", "Interventions");
			const string I = "Interventions/";
			iv.eventDropdown = D(I + "Event", 0);
			iv.eventDropdown.onValueChanged.AddListener(v => iv.OnChangeEventDropdown());
			iv.conditionDropdown = D(I + "Condition", 1, "=");
			iv.valuePanel = Stretch(Obj(G + I + "ValuePanel"));
			iv.valueField = F(I + "ValuePanel/Value", 2, "Value (deaths, seconds)");
			iv.textField = F(I + "Text", 3, "Text");
			iv.hasHand = T(I + "HasHand", 4, "Hand");
			iv.posDropdown = D(I + "Pos", 5, "BtnPlayTest", "Position");
			iv.posDropdown.onValueChanged.AddListener(v => iv.OnChangePosDropdown());
			iv.posPanel = Stretch(Obj(G + I + "PosPanel"));
			iv.xPos = F(I + "PosPanel/X", 6, "Hand x");
			iv.yPos = F(I + "PosPanel/Y", 7, "Hand y");
			iv.isMoving = T(I + "Moving", 8, "Moving hand", v => iv.OnChangeIsMoving());
			iv.targetPanel = Stretch(Obj(G + I + "TargetPanel"));
			iv.targetDropdown = D(I + "TargetPanel/Target", 9, "BtnPlayTest", "Position");
			iv.targetDropdown.onValueChanged.AddListener(v => iv.OnChangeTargetDropdown());
			iv.targetPosPanel = Stretch(Obj(G + I + "TargetPosPanel"));
			iv.xTargetPos = F(I + "TargetPosPanel/X", 10, "Target x");
			iv.yTargetPos = F(I + "TargetPosPanel/Y", 11, "Target y");
			iv.playOnce = T(I + "Once", 12, "Once");
			iv.addTips = T(I + "Tips", 13, "Add to the tips");
			B(I + "BtnAdd", 14, "Add", iv.CreateInterventionEvent);
			iv.scrollViewport = (RectTransform)Obj(G + I + "Board", typeof(RectTransform)).transform;
			iv.board = Obj(G + I + "Board/Content").transform;
			iv.itemPrefab = Resources.Load<GameObject>("Host/God/InterventionItem");

			// The mission's fixed camera: the editor's view now, or none.
			At(Btn(G + "BtnFixCamera", "Fix the camera here", lessons.registerCamPos).gameObject, 1800, 860 - 60 * menuRow++, 220, 50);
			At(Btn(G + "BtnFreeCamera", "Free the camera", lessons.DeregisterCamPos).gameObject, 1800, 860 - 60 * menuRow++, 220, 50);
			lessons.btn_activateGhost = At(Label(G + "GhostKeys", "Ground: o solid, p ghost").gameObject, 1800, 860 - 60 * menuRow++, 220, 50);
			Off(lessons.canvasLeconGodMode);

			// The selected object's mission flags (shown in God state) along the bottom; the indicator of an object the player cannot edit.
			var edit = Obj("Edit/Canvas/UI").GetComponent<GuiEditManager>();
			var flags = new[] { ("CanMove", "Can move"), ("CanFlip", "Can flip"), ("CanRotate", "Can rotate"), ("CanDelete", "Can delete"), ("CanProgram", "Can program"), ("CanSetLayer", "Can set layer"), ("CanDuplicate", "Can clone") };
			var made = new GameObject[flags.Length];
			for (int i = 0; i < flags.Length; i++)
			{
				string p = "Edit/Canvas/UI/GodTools/" + flags[i].Item1;
				made[i] = Off(At(Obj(p, typeof(Toggle), typeof(MoveLimiter)), 300 + 130 * i, 200, 120, 50));
				Label(p + "/Label", flags[i].Item2);
			}
			(edit.toggleCanMove, edit.toggleCanFlip, edit.toggleCanRotate, edit.toggleCanDelete, edit.toggleCanProgram, edit.toggleCanSetLayer, edit.toggleCanDuplicate) = (made[0], made[1], made[2], made[3], made[4], made[5], made[6]);
			Stretch(Obj("Edit/Canvas/UI/GodTools"));
			var editable = Add<MoveLimiter>("Edit/Canvas/UI/GodTools/Editable");
			editable.iconNotEditable = Off(Label("Edit/Canvas/UI/GodTools/Editable/NotEditable", "Not editable").gameObject);
			edit.editBtn = Off(At(editable.gameObject, 1240, 200, 120, 50));
		}

		// The God menu's prefabs: a code block's limit field, the object restriction popup and its rows, an intervention's row.
		static void GodPrefabs()
		{
			Label("MissionEditorField/Name", "");
			Field("MissionEditorField/Count", "");
			Resources.Register("Prefab/MissionEditor/Field", Obj("MissionEditorField", typeof(RectTransform)));

			var row = Add<MoveLimiter>("RestrictionRow");
			Obj("RestrictionRow", typeof(RectTransform));
			row.text = Label("RestrictionRow/Name", "");
			Field("RestrictionRow/Count", "");
			var popup = Add<GenericPopup>("Restriction");
			Obj("Restriction", typeof(RectTransform), typeof(Canvas));
			popup.title = Label("Restriction/Title", "");
			popup.data.title = "How many may the player place?";
			var panel = Add<MissionEditorPanel>("Restriction");
			panel.panel = Obj("Restriction/Panel", typeof(GridLayoutGroup)).transform;
			panel.elem = row.gameObject;
			// Its close button closes it (the popup's own close field, left empty, would also pop the pad's state).
			Btn("Restriction/BtnClose", "Close", null).onClick.AddPersistentListener(popup, nameof(GenericPopup.CloseFromOutside));
			Resources.Register("Host/God/Restriction", popup.gameObject);

			// The help arrows' preview: a faint mask over the editor, an arrow.
			Resources.Register("Host/God/TutoMask", Obj("TutoMask", typeof(Image)));
			Resources.Register("Host/God/TutoArrow", Obj("TutoArrow", typeof(Image)));
			var item = Add<EventInterventionItem>("InterventionItem");
			Obj("InterventionItem", typeof(RectTransform));
			foreach (var f in new[] { "ID", "text", "type", "value", "hasHand", "pos", "target", "once", "addToTips" }) Set(item, f, Label("InterventionItem/" + f, ""));
			item.deleteBtn = Btn("InterventionItem/BtnDelete", "Delete", null);
			Resources.Register("Host/God/InterventionItem", item.gameObject);
		}
	}
}
