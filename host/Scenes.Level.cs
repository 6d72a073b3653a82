// The level scene "main" (its shared core, level play, the editor's opening) and the prefabs a level loads.
using System;
using MoreMountains.CorgiEngine;
using Renvevo;
using Renvevo.Level;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Host
{
	// A press trigger as the scene's inspector wires one (Unity's EventTrigger): pointer down and up call their handlers.
	public class PressTrigger : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
	{
		public UnityEvent down = new UnityEvent(), up = new UnityEvent();
		public void OnPointerDown(PointerEventData e) => down.Invoke();
		public void OnPointerUp(PointerEventData e) => up.Invoke();
	}

	public static partial class Scenes
	{
		static partial void Level(string where)
		{
			if (where == "prefabs") LevelPrefabs();
			else if (where == "main") LevelMain();
			else if (where == "MainScene") CreateMenu();
		}

		// A game type the host cannot name (internal to the game's assembly).
		static Type GameType(string name) => typeof(Main).Assembly.GetType(name, true);

		// The create section's island (IlesCreate): nine level slots and the bubble a slot opens (new, edit, delete, buy).
		static void CreateMenu()
		{
			var menu = Add<CreateMenuManager>("IlesCreate");
			for (int i = 1; i <= 9; i++)
			{
				var slot = Add<LevelElement>("IlesCreate/Slot" + i);
				slot.levelData = new LevelData { iD = -1 }; // a slot with no level (as the inspector holds it)
				Obj("IlesCreate/Slot" + i, typeof(SpriteRenderer), typeof(Animation), typeof(BoxCollider2D));
				slot.transform.position = new Vector3((i - 1) % 3 * 4f - 4f, 4f - (i - 1) / 3 * 4f, 0f);
				Off(Obj("IlesCreate/Slot" + i + "/Circle", typeof(SpriteRenderer)));
				slot.hoverParticle = Add<ParticleSystem>("IlesCreate/Slot" + i + "/Hover");
				menu.gridPoint.Add(slot.gameObject);
			}
			menu.softCurrencyPrefab = Resources.Load<GameObject>("Host/FloatingCoin");
			const string b = "IlesCreate/Bubble/Bulle/Panel/";
			Obj("IlesCreate/Bubble", typeof(Canvas), typeof(GraphicRaycaster));
			menu.bulleLevel = Obj("IlesCreate/Bubble/Bulle", typeof(RectTransform));
			Btn("IlesCreate/Bubble/Bulle/BtnClose", "Close", menu.closeBulleLevel);
			menu.bulleLevelPanel = Obj("IlesCreate/Bubble/Bulle/Panel", typeof(RectTransform));
			menu.bulleArrowRect = Add<RectTransform>(b + "Arrow");
			menu.bulleLevelEmptyPanel = Obj(b + "Empty", typeof(RectTransform));
			menu.btnEmptyNew = Btn(b + "Empty/BtnNew", "New level", menu.createGame).gameObject;
			menu.bulleLevelBlockedPanel = Obj(b + "Blocked", typeof(RectTransform));
			menu.blockedPopupText = Label(b + "Blocked/Text", "");
			menu.bulleLevelBuyablePanel = Obj(b + "Buyable", typeof(RectTransform));
			var buy = Add<BuySlot>(b + "Buyable/BuySlot");
			buy.costText = Label(b + "Buyable/BuySlot/Cost", "");
			menu.btnBuyable = Btn(b + "Buyable/BuySlot/BtnBuy", "Buy", buy.ClickBuySlot).gameObject;
			menu.bulleLevelCreatedPanel = Obj(b + "Created", typeof(BubbleLevelCreated));
			menu.levelName = Label(b + "Created/Info/Name", "");
			menu.date = Label(b + "Created/Info/Date", "");
			menu.publishedPanel = Obj(b + "Created/Info/Published", typeof(RectTransform));
			menu.numberPlays = Obj(b + "Created/Info/Published/Plays", typeof(RectTransform));
			menu.nbView = Label(b + "Created/Info/Published/Plays/Count", "");
			menu.grade = Add<GradeViewer>(b + "Created/Info/Published/Grade");
			for (int i = 1; i <= 5; i++) Add<Image>(b + "Created/Info/Published/Grade/Star" + i);
			menu.btnNew = Btn(b + "Created/BtnNew", "New level", menu.askForNewGame).gameObject;
			menu.btnEdit = Btn(b + "Created/BtnEdit", "Edit", menu.editGame).gameObject;
			menu.btnDelete = Btn(b + "Created/BtnDelete", "Delete", menu.OnClickDeleteLevel).gameObject;
			menu.btnShare = Btn(b + "Created/BtnShare", "Share", menu.OnClickShare).gameObject;
			// Delete on top, Share under it (a published level's), New level and Edit side by side below: the links the game does not set (SetEditPublished).
			Links(Add<Button>(b + "Created/BtnDelete"), Add<Button>(b + "Created/BtnShare"), Add<Button>(b + "Created/BtnEdit"));
			Row(Add<Button>(b + "Created/BtnNew"), Add<Button>(b + "Created/BtnEdit"));
			Off(menu.bulleLevel);
			// Confirmations: a new level in place of this one, deleting this one (Yes wired persistently: the popup clears its runtime listeners on closing).
			foreach (var (field, title, action) in new[] { ("popupCreateNewLevel", "Replace this level with a new one?", nameof(menu.createGame)), ("popupDeleteLevel", "Delete this level?", nameof(menu.OnConfirmDelete)) })
			{
				var popup = Popup<Assets.Scripts.GUI.PopupChoice>("IlesCreate/" + field);
				popup.title = Label("IlesCreate/" + field + "/Title", title);
				popup.data.title = title;
				popup.close = Btn("IlesCreate/" + field + "/BtnNo", "No", null);
				popup.onComfirm = Btn("IlesCreate/" + field + "/BtnYes", "Yes", null);
				popup.onComfirm.onClick.AddPersistentListener(menu, action);
				Set(menu, field, popup);
			}
		}

		// A button that also counts one finished game (MobileAdsHelper, wired as the scene's inspector does).
		static Button AdCount(Button b)
		{
			b.onClick.AddPersistentListener(b.gameObject.AddComponent<MobileAdsHelper>(), nameof(MobileAdsHelper.CallAdIncrement));
			return b;
		}

		// "main": the managers, the play HUD (rootPlay "Play"), the editor (rootEdit "Edit"), in the order their Awake and Start need each other.
		static void LevelMain()
		{
			Obj("Managers/GeneralLayerManager", typeof(GeneralLayerManager));
			var camera = Obj("Main Camera", typeof(AudioListener), typeof(CameraBehaviour), typeof(MoreMountains.CorgiEngine.CameraController), typeof(CameraModeSwitcher));
			camera.GetComponent<Camera>().orthographicSize = 8f;
			camera.transform.position = new Vector3(10f, 8f, -10f);
			Obj("Managers/GeneralLayerManager").GetComponent<GeneralLayerManager>().cameraEdit = camera.GetComponent<Camera>();
			Obj("Managers/InputManager", typeof(Renvevo.InputManager), typeof(MoreMountains.CorgiEngine.InputManager));
			Obj("Managers/GameManager", typeof(GameManager));
			Add<PlayerManager>("Managers/PlayerManager").PlayerPrefab = Resources.Load<CharacterBehavior>("Host/Player");
			Obj("Managers/PhysicEvents", typeof(PhysicEvents));
			Obj("Managers/ProjectileManager", typeof(ProjectileManager));
			var grid = Add<GridManager>("Managers/GridManager");
			Set(grid, "tileSize", 1u);
			grid.cameraBehaviour = camera.GetComponent<CameraBehaviour>();
			Obj("Managers/MainManager", typeof(MainManager));
			// The level's menu manager: the loader over a death's reset, the way back to the menus.
			var menus = Add<MenuManager>("Managers/MenuManager");
			menus.loader = Off(Label("Managers/MenuManager/Loader", "Loading...").gameObject);
			EngineLoop.LeaveNull(menus, "connectionPanel");
			var general = Obj("GeneralCanvasIngame", typeof(Canvas));

			// The play HUD: hearts, score, pause, back to the editor; the grade panel; the pause popup.
			Obj("Play", typeof(Canvas), typeof(GraphicRaycaster));
			var gui = Add<GUIManager>("Play");
			gui.Play = gui.gameObject;
			gui.panelHurt = Off(Obj("Play/PanelHurt", typeof(Image), typeof(CanvasGroup)));
			gui.finishLessonMgr = Popup<FinishLessonManager>("Play/FinishLesson");
			// A guest's end of level: the title, and the button to the sign-in screen.
			var ask = gui.askLoginWebGL = Popup<AskLoginPanel>("Play/AskLogin");
			ask.Panel = Obj("Play/AskLogin/Panel", typeof(Image));
			ask.TextTitle = Label("Play/AskLogin/Panel/Title", "WellDone");
			ask.Button = Btn("Play/AskLogin/Panel/BtnLogin", "Login", ask.LaunchConnection).gameObject;
			var health = Add<HealthBar>("Play/HealthBar");
			health.hearthContainer = Obj("Play/HealthBar/Hearts", typeof(RectTransform)).transform;
			health.heartPrefab = Resources.Load<GameObject>("Host/Heart");
			Add<ProfilManagement>("Play/Hud").score = Label("Play/Hud/Score", "0");
			gui.lumpzRemaining = Label("Play/Hud/CoinsLeft", "");
			gui.PauseBtn = Btn("Play/BtnPause", "Pause", () => PopupPause.Instance.Pause()).gameObject;
			var closer = Add<GuiGameManager>("Play/GuiGameManager");
			gui.btnGoToEdit = Btn("Play/BtnGoToEdit", "Edit", closer.closeGame);
			// The pause button shows on mobile during play only (Escape and the pad's Start pause elsewhere).
			gui.btnGoEdit = gui.btnGoToEdit.gameObject;
			Add<PauseBtnController>("Play");
			// The touch controls (shown on a phone only): the arrows, or the floating joystick, bottom left; fire and jump bottom right.
			const string M = "Play/Mobile/Inputs/";
			var mobile = Add<MobileInputDisplayer>("Play/Mobile");
			Stretch(mobile.gameObject);
			Set(mobile, "InputsParent", Stretch(Obj("Play/Mobile/Inputs")));
			var arrows = Add<CnControls.MobileDirectionalButtons>(M + "Arrows");
			Set(mobile, "directionalButtons", At(arrows.gameObject, 260, 150, 440, 220));
			foreach (var (side, name, text, x) in new[] { ("left", "Left", "<", 110), ("right", "Right", ">", 330) })
			{
				Set(arrows, side + "BtnHitBox", At(Obj(M + "Arrows/" + name), x, 110, 220, 220).transform);
				Set(mobile, side + "Arrow", Stretch(Obj(M + "Arrows/" + name + "/Arrow", typeof(Image))));
				Label(M + "Arrows/" + name + "/Arrow/Text", text);
				Set(arrows, side + "BtnBorder", Stretch(Obj(M + "Arrows/" + name + "/Border", typeof(Image))));
			}
			Set(mobile, "downBtnActifObj", At(Obj(M + "Down"), 260, 340, 160, 120));
			var stick = Add<CnControls.VirtualJoystickPositioner>(M + "Joystick");
			Set(mobile, "virtualFloatingJoystick", At(Obj(M + "Joystick", typeof(Image)), 450, 300, 900, 600));
			Set(stick, "_virtualJoystick", At(Obj(M + "Joystick/Stick", typeof(Image), typeof(CnControls.VirtualJoystick)), 450, 300, 200, 200).transform);
			Add<Image>(M + "Joystick/Stick/Knob");
			Label(M + "Joystick/Text", "Joystick");
			// Jump and fire: their press and release reach the player (the scene's event triggers).
			var corgi = Obj("Managers/InputManager").GetComponent<MoreMountains.CorgiEngine.InputManager>();
			foreach (var (name, x, down, up) in new (string, int, UnityAction, UnityAction)[] { ("Fire", 1540, corgi.ShootButtonDown, corgi.ShootButtonUp), ("Jump", 1780, corgi.JumpButtonDown, corgi.JumpButtonUp) })
			{
				var press = At(Obj(M + name, typeof(Image), typeof(PressTrigger)), x, 140, 200, 200).GetComponent<PressTrigger>();
				press.down.AddListener(down);
				press.up.AddListener(up);
				Label(M + name + "/Text", name);
				Set(mobile, name.ToLowerInvariant() + "Button", press.gameObject);
			}
			closer.finishLevelToPublishMessage = Off(Label("Play/FinishLevelToPublish", "FinishLevelToPublish").gameObject);

			// Grade panel (the gamepad selects its child 2/8/0, Send): time, best time, stars to give, honor, reward, then Send.
			var grade = Add<GradeManagement>("Play/GradePanel");
			gui.gradePanel = Add<MovePanel>("Play/GradePanel");
			Obj("Play/GradePanel/BG", typeof(Image));
			Label("Play/GradePanel/Title", "Level completed!");
			grade.LB = Obj("Play/GradePanel/Panel/LB", typeof(Image));
			grade.RB = Obj("Play/GradePanel/Panel/RB", typeof(Image));
			grade.timeText = Label("Play/GradePanel/Panel/Time/Label", "");
			grade.timeNumber = Label("Play/GradePanel/Panel/Time/Value", "");
			grade.objTime = Obj("Play/GradePanel/Panel/Time");
			grade.bestTimeText = Label("Play/GradePanel/Panel/BestTime/Label", "");
			grade.bestTimeNumber = Label("Play/GradePanel/Panel/BestTime/Value", "");
			grade.objBestTime = Obj("Play/GradePanel/Panel/BestTime");
			grade.objStars = Obj("Play/GradePanel/Panel/Stars");
			var stars = new Image[5];
			for (int i = 0; i < 5; i++) { int n = i + 1; stars[i] = Btn("Play/GradePanel/Panel/Stars/Star" + n, null, () => grade.OnClickStar(n)).GetComponent<Image>(); }
			grade.star1 = stars[0]; grade.star2 = stars[1]; grade.star3 = stars[2]; grade.star4 = stars[3]; grade.star5 = stars[4];
			grade.stars = Add<GradeVoteStar>("Play/GradePanel/Panel/Stars");
			grade.honorButton = Btn("Play/GradePanel/Panel/BtnHonor", "Honor", grade.GainHonor).gameObject;
			grade.objHonor = Obj("Play/GradePanel/Panel/Honor", typeof(Image));
			var rank = Add<SelectDivisionRank>("Play/GradePanel/Panel/Honor");
			for (int i = 0; i < 5; i++) rank.ranks.Add(Sprite.Create(new Texture2D(1, 1), new Rect(0, 0, 1, 1), Vector2.zero));
			rank.level = Label("Play/GradePanel/Panel/Honor/Level", "");
			rank.honor = Label("Play/GradePanel/Panel/Honor/Honor", "");
			grade.honorText = Label("Play/GradePanel/Panel/Honor/Value", "");
			grade.rewardPanel = Obj("Play/GradePanel/Panel/Reward");
			grade.currenciesText = Label("Play/GradePanel/Panel/Reward/Value", "");
			grade.buttons = Obj("Play/GradePanel/Panel/Buttons");
			// Send (or skip, with no star given) ends the game: it counts one finished game for the ads, as the pause menu's Menu does.
			AdCount(Btn("Play/GradePanel/Panel/Buttons/BtnSend", "Send", grade.Send));
			Btn("Play/GradePanel/Panel/Buttons/BtnRestart", "Restart", grade.Restart);
			grade.waitPanel = Obj("Play/GradePanel/Panel/Wait");
			Off(grade.gameObject);
			// The pause popup (Escape opens it in play and in the editor) on its own canvas over both; its buttons in a panel whose background takes the pointer.
			var pause = Obj("PopupPause", typeof(Canvas), typeof(GraphicRaycaster), typeof(PopupPause)).GetComponent<PopupPause>();
			pause.GetComponent<Canvas>().sortingOrder = 1;
			Stretch(Obj("PopupPause/Panel", typeof(Image)));
			pause.resumeBtn = Btn("PopupPause/Panel/BtnResume", "Resume", null);
			pause.restartBtn = Btn("PopupPause/Panel/BtnRestart", "Restart", null);
			pause.menuBtn = AdCount(Btn("PopupPause/Panel/BtnMenu", "Menu", null));
			pause.optionBtn = Btn("PopupPause/Panel/BtnOptions", "Options", null);
			pause.reportBtn = Btn("PopupPause/Panel/BtnReport", "Report", null);
			// The game links Resume down to Report (PopupPause.SetVisibility); Menu is below Report.
			Links(pause.reportBtn, pause.menuBtn);

			// The level manager starts before the editor's manager (which shows the categories of objects a mission allows).
			Obj("Managers/LevelManager", typeof(LevelManager));
			// The editor: its manager (awake before the LevelEditor), the palette, the code inspector and zones, the end-of-test panels.
			var rootEdit = Obj("Edit");
			Obj("Edit/Canvas", typeof(Canvas), typeof(GraphicRaycaster));
			var edit = Add<GuiEditManager>("Edit/Canvas/UI");
			edit.publishImage = new Sprite[3];
			edit.publishText = new[] { "NotPublished", "Published", "Modified" };
			edit.rarityColor = new[] { Color.white, Color.blue, Color.magenta, Color.yellow };
			edit.publishFeedBack = Obj("Edit/Canvas/UI/PublishFeedBack", typeof(Image));
			Label("Edit/Canvas/UI/PublishFeedBack/Text", "");
			edit.inspectorPanel = Off(Obj("Edit/Canvas/UI/Inspector", typeof(Image)));
			edit.prefabParticleCreation = Resources.Load<GameObject>("Host/Dust");
			// The palette: a thumbnail panel (its first child scrolls) with one content per category, opened by the category buttons.
			edit.PanelThumbnail = Obj("Edit/Canvas/UI/PanelThumbnail", typeof(Image));
			edit.scrollThumbnail = Obj("Edit/Canvas/UI/PanelThumbnail/Scroll", typeof(ScrollRect), typeof(HorScrollNav)).GetComponent<ScrollRect>();
			foreach (var (field, name) in new[] { ("contentTile", "Tile"), ("contentIA", "IA"), ("contentBonus", "Bonus"), ("contentObject", "Object"), ("contentLogic", "Logic"), ("contentLesson", "Lesson"), ("contentCreation", "Creation") })
				Set(edit, field, Obj("Edit/Canvas/UI/PanelThumbnail/Scroll/" + name, typeof(RectTransform), typeof(HorizontalLayoutGroup)));
			// (The OBJECT category shows the decorations; objects and bonuses share BONUS.)
			foreach (var (field, type, label) in new[] { ("btn_LD_TILE", "TILE", "Ground"), ("btn_LD_IA", "IA", "Enemies"), ("btn_LD_BONUS", "BONUS", "Objects"), ("btn_LD_DECO", "OBJECT", "Decorations") })
				Set(edit, field, Btn("Edit/Canvas/UI/CategoryButtons/Btn" + label, label, () => edit.OnClickCategoryFromBtn(type)).gameObject);
			edit.CategoryButtons = Obj("Edit/Canvas/UI/CategoryButtons");
			edit.hud = Obj("Edit/Canvas/UI/Hud", typeof(Animator));
			edit.fonctionsCat = Obj("Edit/Canvas/UI/Inspector/Categories/Fonctions", typeof(ScriptCategoryAnim));
			var code = Add<ContentFonction>("Edit/Canvas/UI/Code");
			code.Content = Obj("Edit/Canvas/UI/Inspector/Content");
			Obj("Edit/Canvas/UI/Inspector/Content/Units/Viewport/Content");
			foreach (var (field, path) in new[] { ("gradePanel", "GradePanel"), ("publishPanel", "PublishPanel"), ("levelEndPanel", "LevelEndPanel"), ("publishAskPlayPanel", "PublishAskPlayPanel") })
			{
				var panel = Add<MovePanel>("Edit/Canvas/UI/" + path);
				Obj("Edit/Canvas/UI/" + path + "/BG", typeof(Image)); Obj("Edit/Canvas/UI/" + path + "/Panel", typeof(Image));
				Set(edit, field, panel);
				if (path == "PublishPanel") edit.shareButton = Btn("Edit/Canvas/UI/PublishPanel/Panel/BtnShare", "Share", null);
				Off(panel.gameObject);
			}
			var editor = Add<LevelEditor>("Edit/LevelEditor");
			editor.cameraEdit = camera.GetComponent<CameraBehaviour>();
			editor.buildElement = Resources.Load<GameObject>("Host/Thumbnail");
			editor.zoneCodeBlock = Obj("Edit/Canvas/UI/Inspector/ZoneCodeBlock/Content", typeof(RectTransform)).transform.parent;
			editor.zoneCodeBlockLocked = Obj("Edit/Canvas/UI/Inspector/ZoneCodeBlockLocked/Content", typeof(RectTransform)).transform.parent;
			edit.zoneCodeBlock = editor.zoneCodeBlock.gameObject;
			edit.zoneLockedCodeBlock = editor.zoneCodeBlockLocked.gameObject;

			var level = Add<LevelManager>("Managers/LevelManager");
			level.rootPlay = gui.gameObject;
			level.rootEdit = rootEdit;
			level.cameraMode = camera.GetComponent<CameraModeSwitcher>();
			level.CanvasGame = general;
			var bubble = Obj("GeneralCanvasIngame/Dialog", typeof(Image), typeof(CanvasGroup));
			level.DefaultDialogBubble = new LevelManager.DialogBubble
			{
				Popup = Off(bubble), Text = Label("GeneralCanvasIngame/Dialog/Text", ""), Image = Add<Image>("GeneralCanvasIngame/Dialog/Image"),
				Thumbnail = Add<Image>("GeneralCanvasIngame/Dialog/Thumbnail"), SkipImage = Add<Image>("GeneralCanvasIngame/Dialog/SkipImage"), CanvasGroup = bubble.GetComponent<CanvasGroup>(),
			};
			Add<MeshRenderer>("GeneralCanvasIngame/Dialog/Text").material = Resources.Load<Material>("Font Material");
			edit.btnGoToPlay = Btn("Edit/Canvas/UI/BtnPlayTest", "Play", level.Btn_PlayTest).gameObject;
		}

		// The prefabs a level loads: its elements (Build/Prefab/<BrickType>/<keyName>), the terrain, pipes, effects and the player.
		static void LevelPrefabs()
		{
			Resources.Register("background/IslandEnvironment", new GameObject("IslandEnvironment"));
			Resources.Register("Host/Heart", Add<Image>("Heart").gameObject);
			Resources.Register("next", Obj("next", typeof(RectTransform)));
			Resources.Register("Host/Dust", Obj("Dust", typeof(ParticleSystem)));
			Resources.Register("Host/FloatingCoin", Obj("FloatingCoin", typeof(SpriteRenderer), typeof(CurrencyFloatingComponent)));
			// A thumbnail of the editor's palette.
			var thumb = Add<ThumbnailData>("Thumbnail");
			Obj("Thumbnail", typeof(RectTransform), typeof(LayoutElement), typeof(ToolsHover));
			thumb.rectTransform = thumb.GetComponent<RectTransform>();
			thumb.button = Btn("Thumbnail", null, null);
			thumb.img = thumb.GetComponent<Image>();
			thumb.border = Add<Image>("Thumbnail/Border");
			thumb.blocked = Off(Obj("Thumbnail/Blocked", typeof(Image)));
			thumb.unlockText = Label("Thumbnail/Blocked/Level", "");
			thumb.nbBubble = Add<Image>("Thumbnail/Count");
			thumb.nbText = Label("Thumbnail/Count/Text", "");
			thumb.feedbackSelect = Add<Image>("Thumbnail/Selected");
			thumb.colors = new[] { Color.white, Color.blue, Color.magenta, Color.yellow };
			Resources.Register("Host/Thumbnail", thumb.gameObject);
			foreach (var fx in new[] { "Build/FeedBacks/RunAwayFeedBack", "Build/FeedBacks/MirrorFeedBack", "Build/FeedBacks/TeleportFeedBack", "Build/FeedBacks/EjectFeedBack",
				"Build/FeedBacks/PlaySoundFeedBack", "Build/FeedBacks/SeeFeedBack", "Build/Prefab/LOGIC/ShieldRuntime", "Effects/HurtEffect", "Host/Effect" })
				Resources.Register(fx, new GameObject(fx.Substring(fx.LastIndexOf('/') + 1)));
			var area = Add<TemporaryDamageArea>("AreaDamage");
			Add<CircleCollider2D>("AreaDamage").isTrigger = true;
			Resources.Register("Build/Prefab/LOGIC/AreaDamage", area.gameObject);

			// Terrain of each universe and theme, and pipes: a Ferr2D path whose outline becomes the collider.
			foreach (var universe in new[] { "forest", "castle", "corgi" })
				for (int theme = 0; theme < 3; theme++)
					Resources.Register("Ferr2D/" + universe + "/Terrain" + theme, Obj("Terrain" + universe + theme, typeof(MeshRenderer), typeof(Ferr2D_Path), typeof(Ferr2DT_PathTerrain), typeof(LevelGround)));
			for (int skin = 0; skin < 3; skin++)
				Resources.Register("Ferr2D/Pipe" + skin, Obj("Pipe" + skin, typeof(MeshRenderer), typeof(Ferr2D_Path), typeof(Ferr2DT_PathTerrain), typeof(LevelPipe)));

			// The player's start and the flag; the flag's pole reaches from the ground below it (its element sits two tiles up) to its top.
			Element("LOGIC/LevelStart", 1, 2);
			var flag = Element("LOGIC/LevelEnd", 1, 4, typeof(FinishLevel)).GetComponent<FinishLevel>();
			flag.GetComponent<BoxCollider2D>().offset = new Vector2(0f, -1f);
			flag.winEffect = Resources.Load<GameObject>("Host/Effect");
			// Every other placed object carries a PhysicController (its body in play) and the IABehaviour its code and the editor's flip drive.
			// The checkpoint's flag is its first child (the editor reads its id there when it is deleted).
			Physic(Element("CHECKPOINT/Checkpoint", 1, 2));
			var mark = Add<BoxCollider2D>("CHECKPOINT/Checkpoint/Flag");
			mark.size = new Vector2(1f, 2f);
			mark.isTrigger = true;
			mark.gameObject.AddComponent<CheckPoint>().transform.SetAsFirstSibling();
			Physic(Element("BONUS/Coin", 1, 1, typeof(Coin), typeof(SFXObject))).GetComponent<Coin>().Effect = Resources.Load<GameObject>("Host/Effect");
			// Solid bodies on the Platforms layer: a platform (moved by its code), a box (it falls, is pushed and breaks), a sign.
			Physic(Solid(Element("BONUS/Platform_Forest", 3, 1)));
			Physic(Solid(Element("OBJECT/Box", 1, 1, typeof(Health))), true);
			var panel = Physic(Element("OBJECT/Panel", 1, 2, typeof(Health), typeof(PanelBehavior))).GetComponent<PanelBehavior>();
			panel.health = panel.GetComponent<Health>();
			panel.spriteRenderer = panel.GetComponentInChildren<SpriteRenderer>();
			panel.sprites = new System.Collections.Generic.List<Sprite>();
			for (int i = 0; i < 11; i++) panel.sprites.Add(Sprite.Create(new Texture2D(1, 1), new Rect(0, 0, 1, 1), Vector2.zero));
			// The spring throws up what enters it (its animator plays "bump").
			var spring = Physic(Element("OBJECT/Spring", 1, 1, typeof(Jumper), typeof(SFXObject))).GetComponent<Jumper>();
			spring.JumpPlatformBoost = 3f;
			Obj("OBJECT/Spring/Gfx", typeof(Animator));
			// The teleporter pair's element (the editor loads it from Object/ when it is placed).
			var teleporter = Physic(Element("TELEPORTER/TeleporterDuo", 3, 2, typeof(Teleporter)));
			teleporter.GetComponent<Teleporter>().isActivatable = true;
			Resources.Register("Build/Prefab/Object/TeleporterDuo", teleporter);
			// Enemies hurt the player they touch and take damage from its shots; a Corgi body moves them.
			foreach (var (enemy, w, h) in new[] { ("HedgeBlob", 1, 1), ("GreedyBear", 2, 2) })
			{
				var e = Element("IA/" + enemy, w, h, typeof(HedgeBlobBehavior), typeof(Health), typeof(SFXObject), typeof(GiveDamageToPlayer));
				e.layer = LayerMask.NameToLayer("Enemies");
				e.GetComponent<HedgeBlobBehavior>().bodyTransform = e.transform.GetChild(0);
				Obj("IA/" + enemy + "/Gfx", typeof(Animator));
				// Its solid body (the code's ground test and jumps stand on it).
				var body = Add<BoxCollider2D>("IA/" + enemy + "/Body");
				body.size = new Vector2(w, h);
				body.gameObject.layer = e.layer;
				Physic(e, false, body);
			}
			Element("DECO/Tree", 2, 3);
			Element("DECO/CastleTorch", 1, 2);

			Resources.Register("Host/Player", Player());
		}

		// A level element's prefab, registered at Build/Prefab/<path>: a body (a trigger of its size, w x h tiles) with these components and a Gfx child.
		static GameObject Element(string path, int w, int h, params Type[] components)
		{
			var e = Obj(path, components);
			Obj(path + "/Gfx", typeof(SpriteRenderer));
			var box = Add<BoxCollider2D>(path);
			box.size = new Vector2(w, h);
			box.isTrigger = true;
			Resources.Register("Build/Prefab/" + path, e);
			return e;
		}

		// A placed object's physics: a Rigidbody2D and a Corgi controller (on the platform layers), the PhysicController over its body (the
		// element's box unless given) in SIMULATED mode (moved by the controller), or in UNITY mode (a dynamic body: it falls and is pushed).
		static GameObject Physic(GameObject e, bool unity = false, Collider2D body = null)
		{
			e.AddComponent<Rigidbody2D>().bodyType = unity ? RigidbodyType2D.Dynamic : RigidbodyType2D.Kinematic;
			e.AddComponent<CorgiController>().PlatformMask = LayerMask.GetMask("Platforms", "Impassable", "LevelImpassable", "LevelLimit");
			var physic = unity ? e.AddComponent<UnityPhysicController>() : (PhysicController)e.AddComponent<SimulatedPhysicController>();
			physic.ActiveMode = unity ? PhysicController.PhysicMode.UNITY : PhysicController.PhysicMode.SIMULATED;
			physic.CanSwitchToUnityPhysics = unity;
			physic.unityPhysicsCollider = physic.simulatedPhysicsCollider = body ?? e.GetComponent<BoxCollider2D>();
			e.AddComponent<IABehaviour>();
			return e;
		}

		// A body the characters stand on.
		static GameObject Solid(GameObject e)
		{
			e.GetComponent<BoxCollider2D>().isTrigger = false;
			e.layer = LayerMask.NameToLayer("Platforms");
			return e;
		}

		// The player: the Corgi character, its controller, gun and states, a body on layer Player.
		static GameObject Player()
		{
			var p = Obj("Player");
			p.tag = "Player";
			p.layer = LayerMask.NameToLayer("Player");
			var box = Add<BoxCollider2D>("Player");
			box.size = new Vector2(0.8f, 1.4f);
			var controller = Add<CorgiController>("Player");
			controller.boxCollider = box;
			controller.PlatformMask = LayerMask.GetMask("Platforms", "Impassable", "LevelImpassable", "LevelLimit");
			var shoot = Add<CharacterShoot>("Player");
			var c = Add<CharacterBehavior>("Player");
			// Its physics as the objects' code and pickups see it: a PhysicController over the Corgi controller (its SimulatedBody).
			Add<Rigidbody2D>("Player").bodyType = RigidbodyType2D.Kinematic;
			var physic = Add<SimulatedPhysicController>("Player");
			physic.ActiveMode = PhysicController.PhysicMode.SIMULATED;
			physic.unityPhysicsCollider = physic.simulatedPhysicsCollider = box;
			var bounds = Add<PlayerBounds>("Player");
			bounds.Left = bounds.Right = PlayerBounds.BoundsBehavior.Constrain;
			c.DefaultBehaviorParameters.MaxHealth = 3;
			c.playerPushSfx = Resources.Load<AudioClip>("Sounds/Push");
			c.accelerationCurve = new AnimationCurve(new Keyframe(0f, 0.5f), new Keyframe(1f, 1f));
			foreach (var (field, type) in new[] { ("idle", "CharacterStateIdle"), ("move", "CharacterStateMove"), ("death", "CharacterStateDead"), ("frozen", "CharacterStateFrozen"),
				("jump", "CharacterStateJump"), ("wallGrip", "CharacterStateGrip"), ("fall", "CharacterStateFall"), ("bumped", "CharacterStateBumped"), ("wallclimb", "CharacterStateWallClimb") })
				Set(c, field, Obj("Player", GameType("CharacterControl.Renvevo." + type)).GetComponent(GameType("CharacterControl.Renvevo." + type)));
			Set(c, "pushing", Add<CharacterStatePush>("Player"));
			Set(c, "ladder", Add<Assets.Scripts.CharacterControllerV1.character.state.CharacterStateLadder>("Player"));
			var climb = c.GetComponent(GameType("CharacterControl.Renvevo.CharacterStateWallClimb"));
			Set(climb, "gripFx", Obj("Player/GripFx", typeof(ParticleSystem)));
			Set(climb, "miniJumpForceAtTop", 9f);
			Set(climb, "acceleration", 20f);
			var jump = c.GetComponent(GameType("CharacterControl.Renvevo.CharacterStateJump"));
			Set(jump, "jumpAccelerationCurve", new AnimationCurve(new Keyframe(0f, 0.5f), new Keyframe(1f, 1f)));
			Set(jump, "jumpDecelerationCurveUntilApex", new AnimationCurve(new Keyframe(0f, 1f), new Keyframe(1f, 0f)));
			// A held jump clears about three tiles.
			foreach (var (field, value) in new[] { ("jumpMaxVelocity", 16f), ("jumpAccelerationDuration", 0.2f), ("maxLongJumpAdditionalDuration", 0.15f), ("jumpDecelerationDuration", 0.2f) }) Set(jump, field, value);
			// The animations: a shot leaves the gun at the Shoot clips' event (EventPlayerAnim.fireProjectile).
			var gfx = Obj("Player/Gfx", typeof(SpriteRenderer), typeof(Animator), typeof(EventPlayerAnim));
			Set(c, "_gfx", gfx);
			var events = gfx.GetComponent<EventPlayerAnim>();
			events.character = c; events.characterShoot = shoot;
			c.animator = gfx.GetComponent<Animator>();
			var clips = new[] { "Idle", "Shoot", "Shoot2", "Shoot3", "WallShoot" };
			var anims = new RuntimeAnimatorController(Array.ConvertAll(clips, n => new AnimationClip { name = n, length = 0.3f }));
			for (int i = 1; i < clips.Length; i++) anims.animationClips[i].AddEvent(new AnimationEvent { time = 0.1f, functionName = "fireProjectile" });
			foreach (var (trigger, clip) in new[] { ("Firing", "Shoot"), ("Combo2", "Shoot2"), ("Combo3", "Shoot3"), ("wallShoot", "WallShoot") }) anims.AddTriggerTransition(trigger, clip);
			c.animator.runtimeAnimatorController = anims;
			c.respawnParticle = Obj("Player/Respawn", typeof(ParticleSystem));
			var weapon = Add<Weapon>("Gun");
			weapon.ProjectileFireLocation = Obj("Gun/Muzzle").transform;
			weapon.GunRotationCenter = weapon.transform;
			weapon.GunFlames = Add<ParticleSystem>("Gun/Flames");
			weapon.GunShells = Add<ParticleSystem>("Gun/Shells");
			shoot.InitialWeapon = weapon;
			var bullet = Add<SimpleProjectile>("Bullet");
			Add<CircleCollider2D>("Bullet").isTrigger = true;
			Add<Rigidbody2D>("Bullet").bodyType = RigidbodyType2D.Kinematic;
			shoot.simple = shoot.special = shoot.running = bullet;
			return p;
		}
	}
}
