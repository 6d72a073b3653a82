// The scenes minus their art: the objects and components the scripts look up, registered with the engine stand-in.
using System;
using System.Collections.Generic;
using Renvevo;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Host
{
	public static partial class Scenes
	{
		// The objects made by the build under way, by path.
		static readonly Dictionary<string, GameObject> s_made = new Dictionary<string, GameObject>();

		public static void Register()
		{
			EngineLoop.RegisterScene("MainScene", () => Build(MainScene));
			EngineLoop.RegisterScene("main", () => Build(LevelScene));
			EngineLoop.SetExecutionOrder(typeof(Renvevo.InputManager), -100);
			Prefabs();
		}

		static void Build(Action build) { s_made.Clear(); build(); s_made.Clear(); }

		// The parts each job's file (Scenes.<Job>.cs) adds to a scene ("MainScene", "main") or to the prefabs ("prefabs").
		static void Parts(string where) { Menus(where); Shop(where); Level(where); Editor(where); Code(where); Missions(where); God(where); }
		static partial void Menus(string where);
		static partial void Shop(string where);
		static partial void Level(string where);
		static partial void Editor(string where);
		static partial void Code(string where);
		static partial void Missions(string where);
		static partial void God(string where);

		// The object at the path (made, with its parents, when missing), with these components added. Objects under a RectTransform are UI.
		static GameObject Obj(string path, params Type[] components)
		{
			if (!s_made.TryGetValue(path, out var go))
			{
				int slash = path.LastIndexOf('/');
				var parent = slash < 0 ? null : Obj(path.Substring(0, slash));
				bool ui = parent != null && parent.transform is RectTransform || Array.Exists(components, t => t.Namespace == "UnityEngine.UI" || t == typeof(Canvas));
				go = ui ? new GameObject(path.Substring(slash + 1), typeof(RectTransform)) : new GameObject(path.Substring(slash + 1));
				if (parent != null) go.transform.SetParent(parent.transform, false);
				s_made[path] = go;
			}
			foreach (var t in components) if (go.GetComponent(t) == null) go.AddComponent(t);
			return go;
		}
		static T Add<T>(string path) where T : Component => Obj(path, typeof(T)).GetComponent<T>();
		static GameObject Off(GameObject go) { go.SetActive(false); return go; }
		static Text Label(string path, string text) { var t = Add<Text>(path); t.text = text; return t; }
		static Button Btn(string path, string text, UnityEngine.Events.UnityAction onClick)
		{
			var b = Add<Button>(path);
			// A pad moves between the scene's buttons by explicit links: those the game sets, and those the scene holds (Links).
			b.navigation = new Navigation { mode = Navigation.Mode.Explicit };
			Obj(path, typeof(Image));
			if (text != null) Label(path + "/Text", text);
			if (onClick != null) b.onClick.AddListener(onClick);
			return b;
		}
		// A menu's controls, top to bottom (Row: left to right): each links to the one before it and to the one after it; the first (or null), which the controller selects.
		static GameObject Links(params Selectable[] controls) => Chain(false, controls);
		static GameObject Row(params Selectable[] controls) => Chain(true, controls);
		static GameObject Chain(bool row, Selectable[] controls)
		{
			for (int i = 0; i < controls.Length; i++)
			{
				var nav = controls[i].navigation;
				nav.mode = Navigation.Mode.Explicit;
				if (i > 0) { if (row) nav.selectOnLeft = controls[i - 1]; else nav.selectOnUp = controls[i - 1]; }
				if (i < controls.Length - 1) { if (row) nav.selectOnRight = controls[i + 1]; else nav.selectOnDown = controls[i + 1]; }
				controls[i].navigation = nav;
			}
			return controls.Length > 0 ? controls[0].gameObject : null;
		}
		// A row of controls below another: linked left and right, each up to it, and it down to the row's first.
		static void Below(Selectable above, params Selectable[] row)
		{
			Row(row);
			foreach (var s in row) { var nav = s.navigation; nav.selectOnUp = above; s.navigation = nav; }
			var down = above.navigation;
			down.selectOnDown = row[0];
			above.navigation = down;
		}
		static InputField Field(string path, string hint)
		{
			var f = Add<InputField>(path);
			f.textComponent = Label(path + "/Text", "");
			f.placeholder = Label(path + "/Placeholder", hint);
			return f;
		}
		// A popup: an inactive canvas with the popup's script.
		static T Popup<T>(string path) where T : Component { var p = Add<T>(path); Obj(path, typeof(Canvas)); Off(p.gameObject); return p; }
		// A private serialized field set as the inspector would.
		static void Set(object o, string field, object value) =>
			o.GetType().GetField(field, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic).SetValue(o, value);

		// "MainScene": the menus (start, sign-in, main menu and its sections) and the managers kept across scenes.
		static void MainScene()
		{
			var camera = Obj("Main Camera", typeof(Camera), typeof(Com.LuisPedroFonseca.ProCamera2D.ProCamera2D), typeof(Com.LuisPedroFonseca.ProCamera2D.ProCamera2DPanAndZoom));
			camera.tag = "MainCamera";
			Obj("EventSystem", typeof(EventSystem));
			Kept();
			SaveLoaderObj();

			Obj("Main", typeof(Main));
			Obj("MenuManagerGlobal", typeof(MenuManagerGlobal));
			Obj("ABTestingManager", typeof(ABTestingManager));
			Obj("GUI", typeof(Canvas), typeof(GraphicRaycaster));
			var gui = Add<MainSceneGuiManager>("GUI");
			Add<MenuManager>("GUI").connectionPanel = Add<MovePanel>("GUI/ChooseGame");
			Obj("GUI/ChooseGame/BG"); Obj("GUI/ChooseGame/Panel");
			Off(Obj("GUI/ChooseGame"));

			// Start screen.
			gui.panelStart = Obj("GUI/PanelStart");
			var cs = Add<ControllerSystem>("StaticAcrossScenes/ControllerSystem");
			cs.btnStart = Btn("GUI/PanelStart/BtnStart", "Press start", gui.pressStart).gameObject;
			Off(gui.panelStart);

			// Sign-in: the sign-up and log-in forms share one set of fields.
			var co = Add<ConnectionPanel>("GUI/MenuConnection");
			gui.MenuConnection = Obj("GUI/MenuConnection", typeof(Canvas)).GetComponent<Canvas>();
			co.inscriptionBtn = Btn("GUI/MenuConnection/BtnSignUp", "Sign up", co.OnSubscribeClick);
			co.alreadyAccountBtn = Btn("GUI/MenuConnection/BtnLogin", "I already have an account", co.OnClassicLogin);
			foreach (var b in new[] { "BtnSignUp", "BtnLogin" }) { Obj("GUI/MenuConnection/" + b, typeof(Animator)); Obj("GUI/MenuConnection/" + b + "/Image"); }
			co.fieldContainer = Obj("GUI/MenuConnection/Form", typeof(Animator));
			co.inputMail = Field("GUI/MenuConnection/Form/Email", "Email");
			co.inputPwd = Field("GUI/MenuConnection/Form/Password", "Password");
			co.inputPseudo = Field("GUI/MenuConnection/Form/UserName", "User name");
			foreach (var f in new[] { co.inputMail, co.inputPwd, co.inputPseudo })
				EngineLoop.LeaveNull(f.gameObject.AddComponent<Assets.Scripts.GUI.InputErrorField>(), "errorMarker");
			co.validateInscription = Btn("GUI/MenuConnection/Form/BtnValidate", "Sign up", co.OnValidateInscription);
			// The user name (hidden when logging in) comes first, so the others stay linked in either mode.
			Links(co.inputPseudo, co.inputMail, co.inputPwd, co.validateInscription);
			co.resetPassBtn = Btn("GUI/MenuConnection/Form/BtnResetPassword", "Forgot your password?", co.OnResetPassword);
			var main = Obj("Main").GetComponent<Main>();
			co.steamBtnObj = Btn("GUI/MenuConnection/BtnSteam", "Steam", main.LoginWithSteamClicked).gameObject;
			co.googlePlayGamesBtnObj = Btn("GUI/MenuConnection/BtnGooglePlay", "Google Play Games", main.LoginWithMobileClicked).gameObject;
			co.AppleBtnObj = Btn("GUI/MenuConnection/BtnApple", "Apple", null).gameObject;
			co.FBBtn = Btn("GUI/MenuConnection/BtnFacebook", "Facebook", co.OnFBLogin);
			co.twitterBtn = Btn("GUI/MenuConnection/BtnTwitter", "Twitter", co.OnTwitterLogin);
			Off(co.FBBtn.gameObject); Off(co.twitterBtn.gameObject);
			// The choices shown before the form: sign up, log in, and the platform's own sign-in (Steam, or Google Play on a phone).
			Links(co.inscriptionBtn, co.alreadyAccountBtn, (Application.isMobilePlatform ? co.googlePlayGamesBtnObj : co.steamBtnObj).GetComponent<Button>());
			co.errorPrefab = Resources.Load<GameObject>("Host/ErrorMarker");
			Off(gui.MenuConnection.gameObject);

			// Main menu and the HUD with the player's name and currencies.
			gui.MainMenu = Obj("GUI/MainMenu", typeof(Canvas), typeof(NavigationModulePopup)).GetComponent<Canvas>();
			gui.MainMenu.GetComponent<NavigationModulePopup>().state = "MainMenu";
			gui.panelMenu = Obj("GUI/MainMenu/Panel");
			gui.btnCreate = Btn("GUI/MainMenu/Panel/BtnCreate", "Create", () => gui.goToCreateMenu()).transform;
			gui.btnLearn = Btn("GUI/MainMenu/Panel/BtnAdventure", "Adventure", () => gui.goToLearnMenu()).transform;
			gui.btnPlay = Btn("GUI/MainMenu/Panel/BtnPlay", "Play", () => gui.goToPlayMenu()).transform;
			var settings = Btn("GUI/MainMenu/Panel/BtnSettings", "Settings", gui.OnClickSettings);
			cs.btnMenu = gui.MainMenu.GetComponent<NavigationModulePopup>().defaultSelectedButton =
				Links(gui.btnCreate.GetComponent<Button>(), gui.btnLearn.GetComponent<Button>(), gui.btnPlay.GetComponent<Button>(), settings);
			var hud = Add<ProfilManagement>("GUI/Hud");
			gui.hud = hud.gameObject;
			hud.userName = Label("GUI/Hud/Name/UserName", "");
			hud.element = Obj("GUI/Hud/Name");
			hud.softCurrencyText = Label("GUI/Hud/Coins/Soft", "");
			hud.hardCurrencyText = Label("GUI/Hud/Gems/Hard", "");
			gui.softCurrencyContainer = Obj("GUI/Hud/Coins");
			gui.hardCurrencyContainer = Obj("GUI/Hud/Gems");

			Obj("GUI/SharingBox", typeof(SharingBoxManagement));
			gui.btnShop = Btn("GUI/BtnShop", "Shop", null).gameObject;
			gui.btnBack = Off(Btn("GUI/BtnBack", "Back", gui.goToMainMenu).gameObject);
			gui.MenuJeu = Obj("GUI/MenuJeu", typeof(Canvas)).GetComponent<Canvas>();
			var play = Add<PlayMenu>("GUI/MenuJeu");
			play.dropDown = Add<Dropdown>("GUI/MenuJeu/Period");
			foreach (var o in new[] { "Weekly", "Monthly", "Yearly" }) play.dropDown.options.Add(new Dropdown.OptionData(o));
			Off(gui.MenuJeu.gameObject);
			gui.MenuAdventure = Off(Obj("GUI/MenuAdventure", typeof(Canvas))).GetComponent<Canvas>();
			gui.panelTransition = Off(Obj("GUI/PanelTransition", typeof(Canvas), typeof(Image), typeof(CanvasGroup))).GetComponent<Canvas>();
			gui.imageTransition = Off(Obj("GUI/ImageTransition", typeof(Image))).GetComponent<Image>();
			gui.mainCamera = camera.GetComponent<Camera>();

			// Decors: the menu's character.
			gui.DecorsMenu = Obj("DecorsMenu", typeof(Canvas)).GetComponent<Canvas>();
			Obj("DecorsMenu/MagicatsMainMenu/Character", typeof(CharacterCustomizationManager));
			gui.DecorsCreate = Off(Obj("DecorsCreate"));
			gui.IlesLearn = Off(Obj("IlesLearn"));
			gui.IlesCreate = Off(Obj("IlesCreate"));
			Parts("MainScene");
		}

		// The managers kept across scenes (StaticAcrossScenes, made once: later copies destroy themselves).
		static void Kept()
		{
			Obj("StaticAcrossScenes", typeof(StaticAcrossScenes));
			var popups = Add<PopupManager>("StaticAcrossScenes/PopupManager");
			// Its popups draw over the scenes' canvases and the pause popup (whose Options opens the settings).
			Obj("StaticAcrossScenes/PopupManager", typeof(Canvas), typeof(GraphicRaycaster)).GetComponent<Canvas>().sortingOrder = 2;
			Set(popups, "backgroundMask", Obj("StaticAcrossScenes/PopupManager/Background", typeof(Image), typeof(Button)).GetComponent<Image>());
			Off(Obj("StaticAcrossScenes/PopupManager/Background"));
			foreach (var anim in new[] { "animClassic", "animScale", "animFromBottom" }) Set(popups, anim, PopupAnimator());
			popups.ServerUnreachablePopup = Resources.Load<GameObject>("Host/ServerUnreachable");
			Obj("StaticAcrossScenes/PopupManager/AchievementPanel");
			popups.profil = Off(Obj("StaticAcrossScenes/PopupManager/Profil"));
			// Settings (its log-out handler).
			var settings = Add<MenuSettings>("StaticAcrossScenes/PopupManager/Settings");
			popups.settings = Obj("StaticAcrossScenes/PopupManager/Settings", typeof(Canvas));
			settings.mainMenu = Obj("StaticAcrossScenes/PopupManager/Settings/Main");
			settings.logOutButton = Btn("StaticAcrossScenes/PopupManager/Settings/Main/BtnLogout", "Log out", null).gameObject;
			Off(popups.settings);
			Obj("StaticAcrossScenes/ServerDependantManager", typeof(ManagerEnabler));
			var achievements = Add<Renvevo.Achievement.AchievementManager>("StaticAcrossScenes/PopupManager/AchievementPopup");
			achievements.uI = new Renvevo.Achievement.UI { popup = new Renvevo.Achievement.UIPopup {
				gameObjectRoot = Obj("StaticAcrossScenes/PopupManager/AchievementPopup/Popup"),
				gameObjectTitle = Label("StaticAcrossScenes/PopupManager/AchievementPopup/Popup/Title", "").gameObject,
				gameObjectDescription = Label("StaticAcrossScenes/PopupManager/AchievementPopup/Popup/Description", "").gameObject,
				gameObjectImage = Obj("StaticAcrossScenes/PopupManager/AchievementPopup/Popup/Image", typeof(Image)) } };
			Off(achievements.uI.popup.gameObjectRoot);
			var toasts = Add<ToastManager>("StaticAcrossScenes/Toasts");
			Obj("StaticAcrossScenes/Toasts", typeof(Canvas));
			toasts.Toast = Off(Obj("StaticAcrossScenes/Toasts/Toast", typeof(Image)));
			toasts.Text = Label("StaticAcrossScenes/Toasts/Toast/Text", "");
			var loader = Add<Loader>("StaticAcrossScenes/Loader");
			Obj("StaticAcrossScenes/Loader", typeof(Canvas));
			loader.loader = Off(Obj("StaticAcrossScenes/Loader/Loader"));
			Label("StaticAcrossScenes/Loader/Loader/Spinner", "Loading...");
			Obj("StaticAcrossScenes/ControllerSystem", typeof(ControllerSystem), typeof(Image));
			var music = Add<MusicManager>("StaticAcrossScenes/MusicManager");
			music.musics = new List<AudioClip>();
			foreach (var m in new[] { "Main", "Edit", "Play", "Tuto" }) music.musics.Add(Resources.Load<AudioClip>("Music/" + m));
			var shop = Add<ShopManager>("StaticAcrossScenes/Shop");
			Obj("StaticAcrossScenes/Shop", typeof(Canvas), typeof(GraphicRaycaster));
			shop.shop = Off(Obj("StaticAcrossScenes/Shop/Shop"));
			shop.chestPopup = Popup<ChestPopup>("StaticAcrossScenes/Shop/Chest");
			shop.chestPopupGain = Popup<ChestPopupGain>("StaticAcrossScenes/Shop/ChestGain");
			shop.goToHardPopup = Popup<GoToHardPopup>("StaticAcrossScenes/Shop/GoToHard");
			shop.complementWithHardPopup = Popup<ComplementWithHardPopup>("StaticAcrossScenes/Shop/ComplementWithHard");
			shop.avertissementPopup = Popup<GenericPopup>("StaticAcrossScenes/Shop/Warning");
			shop.BrowserPopup = Popup<GenericPopup>("StaticAcrossScenes/Shop/Browser");
			music.ambientObject = Obj("StaticAcrossScenes/MusicManager/Ambient", typeof(AudioSource));
			Obj("StaticAcrossScenes/SoundManager", typeof(MoreMountains.CorgiEngine.SoundManager));
			Obj("StaticAcrossScenes/ServerDebug", typeof(Renvevo.Api.ServerDebug));
			Obj("StaticAcrossScenes/MobileHelper", typeof(MobileHelper));
			Obj("StaticAcrossScenes/MobileIAPManager", typeof(MobileIAPManager));
			Obj("StaticAcrossScenes/TutoEdit", typeof(TutoEditManager));
		}

		// The prefabs the scripts load from Resources.
		static void Prefabs()
		{
			// The character's default skin parts (no sprites here), at the paths the scripts load them from.
			foreach (var part in new[] { "default/fur_default", "default/hat_default", "default/clothes_default", "default/stick_default" })
				Resources.Register("prefab/perso/skinparts/" + part, new GameObject(part));
			// Prefabs the scenes' inspectors point at: a field's error marker, the server-unreachable popup.
			var marker = Add<warningPanelError>("ErrorMarker");
			Set(marker, "errorTxt", Add<Text>("ErrorMarker"));
			Resources.Register("Host/ErrorMarker", marker.gameObject);
			var unreachable = Add<GenericPopup>("ServerUnreachable");
			Obj("ServerUnreachable", typeof(Canvas));
			unreachable.title = Label("ServerUnreachable/Title", "");
			unreachable.data.title = "The server cannot be reached";
			unreachable.close = Btn("ServerUnreachable/BtnClose", "OK", null);
			Resources.Register("Host/ServerUnreachable", unreachable.gameObject);
			Parts("prefabs");
			s_made.Clear();
		}

		// A popup's animations: "onOpen" plays open, "onClose" plays close (GenericPopup ends the popup at the close clip's end).
		static RuntimeAnimatorController PopupAnimator()
		{
			var c = new RuntimeAnimatorController(new AnimationClip { name = "open", length = 0.3f }, new AnimationClip { name = "close", length = 0.3f });
			c.AddTriggerTransition("onOpen", "open");
			c.AddTriggerTransition("onClose", "close");
			return c;
		}

		// "main": level play and the level editor.
		static void LevelScene()
		{
			var camera = Obj("Main Camera", typeof(Camera));
			camera.tag = "MainCamera";
			Obj("EventSystem", typeof(EventSystem));
			// The cursor (screen and world), updated before the scripts that read it.
			Obj("Managers/Common", typeof(Renvevo.Utilities.Common));
			SaveLoaderObj();
			Parts("main");
		}

		// The saving feedback: each scene holds its own (SaveLoader.Instance looks in the loaded scenes).
		static void SaveLoaderObj() { Obj("SaveLoader/Circle Indicator"); Off(Obj("SaveLoader", typeof(SaveLoader))); }
	}
}
