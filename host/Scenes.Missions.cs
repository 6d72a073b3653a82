// The missions' and tutorials' scene parts: the adventure section (islands, mission map, mission bubble), the lesson manager of
// the level scene (intro, quit popup, finish panel), the edit and adventure tutorials' popups and overlay.
using Com.LuisPedroFonseca.ProCamera2D;
using MoreMountains.CorgiEngine;
using Renvevo;
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
	public static partial class Scenes
	{
		static partial void Missions(string where)
		{
			if (where == "prefabs") MissionPrefabs();
			else if (where == "MainScene") AdventureMenu();
			else if (where == "main") LessonScene();
		}

		static Sprite MissionArt(string name) => Resources.Load<Sprite>("Host/Missions/" + name);

		// The adventure section: the island buttons (each unlocked by the one before), the mission map of the chosen island, the mission bubble.
		static void AdventureMenu()
		{
			const string a = "GUI/MenuAdventure";
			Obj("Main Camera", typeof(ProCamera2DNumericBoundaries));
			// The islands' map is in the scene from its load (its manager wakes then); the menus hide it until the section opens.
			var iles = Obj("IlesLearn");
			iles.SetActive(true);
			var learn = Add<LearnMenuManager>("IlesLearn");
			EngineLoop.LeaveNull(learn, "selectedElem");
			learn.initialPos = Obj("IlesLearn/Start").transform;
			learn.initialPos.position = new Vector3(-6f, -1f, 0f);
			learn.prefab_MapIslandBig = learn.prefab_MapIslandSmall = Resources.Load<GameObject>("Host/Missions/MapIsland").GetComponent<MapIsland>();
			learn.prefab_MapBridge = Resources.Load<GameObject>("Host/Missions/Bridge");
			learn.prefabMissionElement = Resources.Load<GameObject>("Host/Missions/MissionElement");
			learn.stateBtnContent = Obj(a + "/Islands");
			IslandTrackElement previous = null;
			var islands = new IslandTrackElement[4];
			foreach (var (name, label, state) in new[] { ("Tuto", "First steps", LearnMenuManager.IslandState.tuto), ("Build", "Build", LearnMenuManager.IslandState.build), ("Code", "Code", LearnMenuManager.IslandState.code), ("Zalvatix", "Zalvatix", LearnMenuManager.IslandState.zalvatix) })
			{
				string p = a + "/Islands/" + name;
				var island = Add<IslandTrackElement>(p);
				Btn(p, label, () => learn.selectIslandState(island.gameObject));
				island.state = state;
				island.textMissionDone = Label(a + "/IslandsDone/" + name, "");
				island.lockObject = Off(Label(a + "/IslandsDone/" + name + "/Lock", "Locked").gameObject);
				island.previousIsland = previous;
				if (previous == null) EngineLoop.LeaveNull(island, "previousIsland");
				EngineLoop.LeaveNull(island, "trackObject");
				islands[(int)state] = previous = island;
			}
			(learn.islandTuto, learn.islandBuild, learn.islandCode, learn.islandZalvatix) = (islands[0], islands[1], islands[2], islands[3]);
			learn.signLB = Obj(a + "/Islands/SignLB", typeof(Image));
			learn.signRB = Obj(a + "/Islands/SignRB", typeof(Image));
			// The mission bubble: its name, stars won, the launch button (or the days left before a dated mission opens).
			const string b = a + "/BulleMission";
			learn.bulleMission = Obj(b);
			learn.bulleMissionPanel = Obj(b + "/Panel", typeof(Image));
			Label(b + "/Panel/Mission/Name", "");
			learn.starsPanel = Obj(b + "/Panel/Mission/Stars");
			learn.StarsMission = new GameObject[3];
			for (int i = 0; i < 3; i++) learn.StarsMission[i] = Off(Obj(b + "/Panel/Mission/Stars/Star" + (i + 1), typeof(Image)));
			learn.timerMissionAvailable = Off(Label(b + "/Panel/Mission/Timer", "").gameObject);
			learn.btnLaunchMission = Btn(b + "/Panel/Mission/Button", "Play", learn.launchMission);
			Btn(b + "/Panel/BtnClose", "Close", learn.closeBulleMission);
			Off(learn.bulleMission);
			iles.SetActive(false);
			EditTutorial();
		}

		// The edit tutorial (kept across scenes, as it goes on in the editor): the level slot it opens the starter level in, its popup of steps.
		static void EditTutorial()
		{
			const string t = "StaticAcrossScenes/TutoEdit";
			var tuto = Add<TutoEditManager>(t);
			tuto.PointLevel = Obj("IlesCreate/Slot1");
			tuto.popUpEditDesc = Off(Obj(t + "/PopupEditDesc", typeof(Canvas), typeof(GraphicRaycaster)));
			Obj(t + "/PopupEditDesc/BG", typeof(Image), typeof(CanvasGroup));
			tuto.popupDesc1 = Label(t + "/PopupEditDesc/Panel/Text1", "TutoEdit_Desc1");
			tuto.popupDesc2 = Label(t + "/PopupEditDesc/Panel/Text2", "TutoEdit_Desc2");
			var ok = Btn(t + "/PopupEditDesc/Panel/BtnOk", "OK", null);
			ok.onClick.AddPersistentListener(Add<PopUpCameraManager>("StaticAcrossScenes"), nameof(PopUpCameraManager.closePopUp), tuto.popUpEditDesc);
			tuto.OkBtn = ok.gameObject;
		}

		// The level scene's lesson parts: the lesson manager, its intro and quit popup; the finish panel of a mission.
		static void LessonScene()
		{
			var lesson = Add<LessonsManager>("Managers/LessonsManager");
			const string l = "Lesson";
			var canvas = Obj(l, typeof(Canvas), typeof(GraphicRaycaster), typeof(CanvasGroup));
			lesson.canvasLeconAnim = canvas;
			Add<GUIManager>("Play").canvasLeconAnim = canvas;
			Obj("Play/BtnGoToEdit", typeof(BumpAnim));
			// The level's camera takes the menus' pan settings too (the loader reads them when a quit mission leads back to the menus).
			var camera = Obj("Main Camera", typeof(ProCamera2DPanAndZoom));
			Add<MainManager>("Managers/MainManager").cameraEdit = camera.GetComponent<Camera>();
			// The edit tutorial's first popup: the player fell, the edit button now shows.
			Add<GUIManager>("Play").TutoEditPopUp = Off(Obj("Play/TutoEditPopUp"));
			Obj("Play/TutoEditPopUp/BG", typeof(Image), typeof(CanvasGroup));
			Label("Play/TutoEditPopUp/Panel/Text", "TutoEdit_Fell");
			// The intro: "Mission n" and its goal.
			lesson.LeconIntro = Add<Animation>(l + "/Intro");
			lesson.LeconIntro.AddClip(new AnimationClip { name = "IntroAppear", length = 1f }, "IntroAppear");
			lesson.intro_Titre = Label(l + "/Intro/Title", "");
			lesson.intro_Obj = Label(l + "/Intro/Objective", "");
			// Quitting the mission (and the adventure tutorial with it).
			var quit = Popup<GenericPopup>(l + "/PopupQuitTuto");
			quit.title = Label(l + "/PopupQuitTuto/Title", "Quit the mission?");
			quit.data.title = "Quit the mission?";
			quit.close = Btn(l + "/PopupQuitTuto/BtnStay", "Stay", null);
			Add<PopupQuitTuto>(l + "/PopupQuitTuto").btnQuit = Btn(l + "/PopupQuitTuto/BtnQuit", "Quit", null);
			lesson.popupQuitTuto = quit.gameObject;
			Btn(l + "/BtnQuit", "Quit the mission", lesson.AskQuitTuto);
			Off(canvas);

			// The finish panel: the stars won, the reward (or the tutorial's progress), next, retry, back.
			const string f = "Play/FinishLesson";
			var finish = Popup<FinishLessonManager>(f);
			lesson.finishLessonMgr = finish;
			lesson.TitleFinishLesson = Label(f + "/Title", "");
			var stars = new Image[3];
			for (int i = 0; i < 3; i++) { stars[i] = Add<Image>(f + "/Stars/Star" + (i + 1)); Off(Obj(f + "/Stars/Star" + (i + 1) + "/Full", typeof(Image))); }
			(finish.star1, finish.star2, finish.star3) = (stars[0], stars[1], stars[2]);
			finish.chrono = Label(f + "/Chrono", "");
			finish.rewardPanel = Off(Obj(f + "/Reward"));
			lesson.numberCurrencyReward = Label(f + "/Reward/Value", "");
			finish.noRewardPanel = Off(Label(f + "/NoReward", "No new reward").gameObject);
			finish.tutoContainer = Off(Obj(f + "/Tuto"));
			finish.progressTutoText = Label(f + "/Tuto/Text", "");
			finish.progressTuto = Add<Slider>(f + "/Tuto/Progress");
			finish.progressTutoPercent = Label(f + "/Tuto/Percent", "");
			finish.speedAnim = 100f;
			finish.nextLevelButton = Btn(f + "/BtnNext", "Next mission", finish.goToNextLesson);
			finish.retryButton = Btn(f + "/BtnRetry", "Retry", finish.restartLesson);
			finish.backButton = Btn(f + "/BtnBack", "Back", finish.goBackToMainMenu);
		}

		// The adventure map's pieces (an island of three mission points, a bridge, a mission marker) and the adventure tutorial's overlay.
		static void MissionPrefabs()
		{
			// The editor's thumbnails are animated to point the tutorials at them.
			Add<Animation>("Thumbnail").clip = new AnimationClip { name = "Point" }; // a pulse, until stopped
			foreach (var art in new[] { "locked", "unlocked", "starEmpty", "starFull", "level1", "level2", "level3" })
				Resources.Register("Host/Missions/" + art, Sprite.Create(new Texture2D(1, 1), new Rect(0, 0, 1, 1), Vector2.zero));
			// A mission marker: its number, stars, the stars it needs while locked; a click opens its bubble.
			const string e = "MissionElement/Mission";
			var m = Add<MissionElement>(e);
			m.colorRenderer = Add<SpriteRenderer>(e);
			m.cloudRenderer = Add<SpriteRenderer>(e + "/Cloud");
			m.starContainer = Obj(e + "/Stars");
			m.starImages = new System.Collections.Generic.List<SpriteRenderer>();
			for (int i = 1; i <= 3; i++) m.starImages.Add(Add<SpriteRenderer>(e + "/Stars/Star" + i));
			m.nextLevelContainer = Obj(e + "/Next");
			m.vfxStars = Obj(e + "/VfxStars", typeof(ParticleSystem));
			m.vfxGlow = Obj(e + "/VfxGlow", typeof(ParticleSystem));
			m.circleParticle = Obj(e + "/Circle", typeof(ParticleSystem));
			m.circleSucceed = Obj(e + "/CircleSucceed", typeof(SpriteRenderer));
			m.canvasRequirement = Off(Obj(e + "/Requirement", typeof(Canvas)));
			m.currentStarsText = Label(e + "/Requirement/Current", "");
			m.starsRequiredText = Label(e + "/Requirement/Required", "");
			m.missionNumber = Obj(e + "/Number", typeof(TextMesh));
			(m.levelLocked, m.levelUnlocked, m.emptyStar, m.fullStar) = (MissionArt("locked"), MissionArt("unlocked"), MissionArt("starEmpty"), MissionArt("starFull"));
			m.levelStarSprites = new System.Collections.Generic.List<Sprite> { MissionArt("level1"), MissionArt("level2"), MissionArt("level3") };
			Resources.Register("Host/Missions/MissionElement", Obj("MissionElement"));
			// An island with three mission points, 3 units apart; the next island starts 12 units on, after a bridge.
			var island = Add<MapIsland>("MapIsland");
			island.levelPoints = new GameObject[3];
			for (int i = 0; i < 3; i++) { island.levelPoints[i] = Obj("MapIsland/Point" + (i + 1)); island.levelPoints[i].transform.localPosition = new Vector3(i * 3f, 0f, 0f); }
			island.prefabMissionElement = Obj("MissionElement");
			island.nextBridge = Obj("MapIsland/NextBridge").transform;
			island.nextBridge.localPosition = new Vector3(8f, 0f, 0f);
			island.nextIsland = Obj("MapIsland/NextIsland").transform;
			island.nextIsland.localPosition = new Vector3(12f, 0f, 0f);
			island.decoLeft = new[] { Off(Obj("MapIsland/DecoLeft", typeof(SpriteRenderer))) };
			island.decoMid = new[] { Off(Obj("MapIsland/DecoMid", typeof(SpriteRenderer))) };
			island.decoRight = new[] { Off(Obj("MapIsland/DecoRight", typeof(SpriteRenderer))) };
			Resources.Register("Host/Missions/MapIsland", island.gameObject);
			Resources.Register("Host/Missions/Bridge", Obj("Bridge", typeof(SpriteRenderer)));
			// The adventure tutorial's overlay (kept under the popups): the guide character and the dimming background.
			Obj("TutoAdventureManager", typeof(Canvas));
			var tuto = Add<TutoAdventureManager>("TutoAdventureManager");
			tuto.tutoCharacter = Off(Obj("TutoAdventureManager/Character", typeof(Canvas), typeof(Image)));
			tuto.bg = Off(Obj("TutoAdventureManager/BG", typeof(Image)));
			Resources.Register("Prefab/TutoAdventureManager", tuto.gameObject);
		}
	}
}
