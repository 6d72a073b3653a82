// The menus' scene parts: keyboard navigation, settings, the community list (level cards, level info, report, share, daily missions),
// the profile with its achievements, ranking and customization screens.
using System;
using System.Collections.Generic;
using Renvevo;
using Renvevo.Achievement;
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
	public static partial class Scenes
	{
		/// <summary>
		/// Only "prefabs" and "MainScene" do anything here. The second test is not an else:
		/// "prefabs" also reaches it and returns, and any other name returns without building. The
		/// settings are built before the play list and the profile, because the profile's feedback
		/// block goes under the settings' Main/BtnFeedback.
		/// </summary>
		static partial void Menus(string where)
		{
			if (where == "prefabs") MenuPrefabs();
			// Everything below builds the menus' scene parts, so it runs only for "MainScene".
			if (where != "MainScene") return;
			// Device input of the menus (Escape, Back, mouse); the controller's settings popup.
			Obj("InputManager", typeof(Renvevo.InputManager));
			var cs = Add<ControllerSystem>("StaticAcrossScenes/ControllerSystem");
			// This is the same Settings object that MenuSettingsPopup fills with its MenuSettings
			// and sub-pages.
			cs.objSettings = Obj("StaticAcrossScenes/PopupManager/Settings");
			// The mission panel's button: the controller takes the one it is given.
			EngineLoop.LeaveNull(cs, "btnLearnMenuPanel");
			// The frame a pad's selection shows.
			cs.SourceSelector = Obj("StaticAcrossScenes/ControllerSystem/Selector", typeof(Image));
			MenuSettingsPopup();
			MenuPlay();
			MenuProfile();
		}

		/// <summary>
		/// Sprites are looked up under "Host/Menus/". Here MenuPrefabs registers only objects
		/// (rows, tiles, cards), not these sprites.
		/// </summary>
		static Sprite MenuArt(string name) => Resources.Load<Sprite>("Host/Menus/" + name);
		/// <summary>
		/// MenuPrefabs registers each prefab under "Host/Menus/" + its name. For example,
		/// MenuPrefab("PlayMenuThumbnail") resolves to the level card registered there.
		/// </summary>
		static GameObject MenuPrefab(string name) => Resources.Load<GameObject>("Host/Menus/" + name);
		static Image MenuImg(string path) => Add<Image>(path);
		// A panel that shows and hides by its child "BG"'s alpha (OpenAndClosePopupManager).
		static OpenAndClosePopupManager MenuPanel(string path)
		{
			// The manager, its "BG" (an Image with a CanvasGroup) and its "Panel" all share one
			// path root. For example, "…/Ranking" gets "…/Ranking/BG" and "…/Ranking/Panel".
			var m = Add<OpenAndClosePopupManager>(path);
			m.background = Obj(path + "/BG", typeof(Image), typeof(CanvasGroup));
			m.panel = Obj(path + "/Panel");
			return m;
		}

		// Settings: sub-menus (sound, language, controls, about), log-out with its confirmation popup.
		static void MenuSettingsPopup()
		{
			const string s = "StaticAcrossScenes/PopupManager/Settings";
			// The MenuSettings component sits on the object the ControllerSystem keeps as
			// objSettings.
			var settings = Add<MenuSettings>(s);
			EngineLoop.LeaveNull(settings, "popupPause");
			var music = Add<MusicManager>("StaticAcrossScenes/MusicManager");
			// The title is a Label that also carries an I2 Localize component, and that Localize
			// component is what the settings keep.
			settings.title = Label(s + "/Title", "Settings").gameObject.AddComponent<I2.Loc.Localize>();
			Btn(s + "/BtnBack", "Back", settings.back);
			// Each sub-menu also enters its controller state, so back leads to the settings.
			GameObject Sub(string name, string label, ControllerSystem.State state) { var g = Off(Obj(s + "/" + name)); Btn(s + "/Main/Btn" + name, label, () => { settings.goToSubMenu(g); ControllerSystem.Instance.SetState(state, true); }); return g; }
			settings.soundMenu = Sub("Sound", "Sound", ControllerSystem.State.SettingsAudio);
			settings.langMenu = Sub("Language", "Language", ControllerSystem.State.SettingsLangue);
			settings.controlsMenu = Sub("Controls", "Controls", ControllerSystem.State.SettingsControls);
			// A phone's controls: the arrows or the joystick, each choice giving the other back.
			var helper = Obj("StaticAcrossScenes/MobileHelper").GetComponent<MobileHelper>();
			// The helper must already exist at StaticAcrossScenes/MobileHelper, because
			// GetComponent gives null otherwise.
			var byButtons = Btn(s + "/Controls/BtnButtons", "Buttons", helper.SetControlsToButtons);
			var byJoystick = Btn(s + "/Controls/BtnJoystick", "Joystick", helper.SetControlsToJoystick);
			// Each button's selector is given the other button as the one to activate, so the pair
			// acts as a two-way switch.
			foreach (var (b, other, type) in new[] { (byButtons, byJoystick, MobileHelper.ControllerType.BUTTONS), (byJoystick, byButtons, MobileHelper.ControllerType.JOYSTICK) })
			{
				var selector = b.gameObject.AddComponent<MobileControlSelector>();
				Set(selector, "_btnToActivate", other);
				Set(selector, "_buttonType", type);
				// Toogle is added after the listener Btn was given, so the helper's control change
				// comes before the selector's toggle on the same click.
				b.onClick.AddListener(selector.Toogle);
			}
			settings.aboutMenu = Sub("About", "About", ControllerSystem.State.SettingsAPropos);
			// This fetches the button the About sub-menu just made at Main/BtnAbout.
			settings.btnAbout = Add<Button>(s + "/Main/BtnAbout");
			// This is the same object the feedback block in MenuProfile fills at
			// Settings/Main/BtnFeedback.
			settings.BugsnSuggestions = Obj(s + "/Main/BtnFeedback");
			Label(s + "/About/Text", "About this game");
			foreach (var (name, slider) in new[] { ("Music", "soundMusicSlider"), ("Effects", "soundEffectSlider") })
			{
				var sl = Add<Slider>(s + "/Sound/" + name);
				Label(s + "/Sound/" + name + "/Label", name);
				// The slider goes into the music manager's field by name: soundMusicSlider for
				// "Music", soundEffectSlider for "Effects".
				Set(music, slider, sl);
			}
			// The slider's value v is dropped. Both Modify methods are called with no argument.
			music.soundMusicSlider.onValueChanged.AddListener(v => music.ModifySoundMusic());
			music.soundEffectSlider.onValueChanged.AddListener(v => music.ModifySoundEffect());
			// Each language button's path drops the "btn" prefix. For example, "btnLangFr" becomes
			// Settings/Language/LangFr, and its click calls modifyLang("fr-FR").
			foreach (var (field, code, label) in new[] { ("btnLangFr", "fr-FR", "Français"), ("btnLangEn", "en", "English"), ("btnLangRu", "ru", "Русский"), ("btnLangCh", "zh-CN", "中文"), ("btnLangPo", "pt-BR", "Português"), ("btnLangEs", "es", "Español") })
				Set(settings, field, Btn(s + "/Language/" + field.Substring(3), label, () => settings.modifyLang(code)));
			// The log-out confirmation: yes closes the settings and logs out (PopupConfirmationLogOut), no goes back to the settings.
			var confirm = Popup<GenericPopup>("StaticAcrossScenes/PopupManager/ConfirmLogout");
			confirm.title = Label("StaticAcrossScenes/PopupManager/ConfirmLogout/Title", "");
			confirm.data.title = "Log out";
			confirm.field = Label("StaticAcrossScenes/PopupManager/ConfirmLogout/Text", "Do you really want to log out of this device?");
			EngineLoop.LeaveNull(confirm, "close");
			// The chained assignment makes yes the same Button that PopupConfirmationLogOut keeps
			// as btnQuit.
			var yes = confirm.gameObject.AddComponent<PopupConfirmationLogOut>().btnQuit = Btn("StaticAcrossScenes/PopupManager/ConfirmLogout/BtnYes", "Yes", null);
			// No returns to the settings through settings.back.
			var no = Btn("StaticAcrossScenes/PopupManager/ConfirmLogout/BtnNo", "No", settings.back);
			Add<PopupManager>("StaticAcrossScenes/PopupManager").popupAskConfirmationLogOut = confirm.gameObject;
			// This reads settings.logOutButton, which nothing in this method sets, so it has to be
			// filled by the time this line runs.
			settings.logOutButton.GetComponent<Button>().onClick.AddListener(() => settings.AskConfirmationLogOut(confirm.gameObject));
			// A pad's ways through the settings, each selected first: the main list (log out last), each sub-page's controls, the confirmation.
			var cs = Add<ControllerSystem>("StaticAcrossScenes/ControllerSystem");
			// The buttons are linked in the order given, so log out comes last after About.
			cs.btnSettings = Links(Add<Button>(s + "/Main/BtnSound"), Add<Button>(s + "/Main/BtnLanguage"), Add<Button>(s + "/Main/BtnControls"), settings.btnAbout, settings.logOutButton.GetComponent<Button>());
			// GetComponentsInChildren(true) is needed because Sub created these pages switched
			// off. Without it, the inactive controls would be skipped.
			cs.btnSettingsAudio = Links(settings.soundMenu.GetComponentsInChildren<Selectable>(true));
			cs.btnSettingsLangue = Links(settings.langMenu.GetComponentsInChildren<Selectable>(true));
			cs.btnControls = Links(settings.controlsMenu.GetComponentsInChildren<Selectable>(true));
			// The confirmation's pad order is Yes, then No.
			cs.btnSettingsLogout = Links(yes, no);
		}

		// The community list ("Play" section): sorting tabs, period, pages, search, level cards; level info, report, share and daily missions.
		static void MenuPlay()
		{
			const string p = "GUI/MenuJeu";
			var play = Add<PlayMenu>(p);
			// This resolves to the card that MenuPrefabs registers as
			// Host/Menus/PlayMenuThumbnail.
			play.playMenuThumbnailPrefab = MenuPrefab("PlayMenuThumbnail");
			Label(p + "/Period/Label", "");
			play.textPage = Label(p + "/Page", "");
			play.btnFeatured = Btn(p + "/Tabs/BtnFeatured", "Featured", play.ClassByFeatured);
			play.btnNew = Btn(p + "/Tabs/BtnNew", "New", play.ClassByNewest);
			play.btnFun = Btn(p + "/Tabs/BtnFun", "Popular", play.ClassByLoveRank);
			play.btnHard = Btn(p + "/Tabs/BtnHard", "Hard", play.ClassByDifficulty);
			play.btnBookmark = Btn(p + "/Tabs/BtnBookmark", "Bookmarks", play.ClassByBookmark);
			play.signLB = Obj(p + "/Tabs/SignLB"); play.signRB = Obj(p + "/Tabs/SignRB");
			// The InputField itself, not its text, is captured and passed to ClassBySearch on each
			// click.
			var search = Field(p + "/Search", "Search a level");
			Btn(p + "/BtnSearch", "Search", () => play.ClassBySearch(search));
			play.Reload = Btn(p + "/BtnReload", "Reload", play.refreshList);
			play.btnPrevious = Btn(p + "/BtnPrevious", "Previous page", play.GoPreviousPage);
			play.btnNext = Btn(p + "/BtnNext", "Next page", play.GoNextPage);
			// The button is built with no click here. MenuDailyMissions adds the daily popup's
			// opening to it later, so that call has to come after this line.
			play.btnDailyMissions = Btn(p + "/BtnDailyMissions", "Daily missions", null);
			play.iconeDailyMissions = MenuImg(p + "/BtnDailyMissions/Icon");
			play.glowDailyMissions = Obj(p + "/BtnDailyMissions/Glow");
			play.scrollRect = Add<ScrollRect>(p + "/Scroll");
			// The cast throws unless the object at Scroll/Content carries a RectTransform.
			play.RectContent = (RectTransform)Obj(p + "/Scroll/Content").transform;
			play.podium = Obj(p + "/Scroll/Content/Podium").transform;
			play.otherLevels = Obj(p + "/Scroll/Content/Others").transform;
			// The three sprites are listed in podium order: first, second, third.
			play.podiumSprites = new List<Sprite> { MenuArt("podium1"), MenuArt("podium2"), MenuArt("podium3") };
			play.thumbIdle = MenuArt("tabIdle"); play.thumbTaken = MenuArt("tabTaken");

			// Level info: shown while its background is.
			play.background = Off(Obj(p + "/Background", typeof(Image)));
			const string i = p + "/Background/LevelInfo";
			var info = Add<PopinLevelInfo>(i);
			Obj(i, typeof(Animator));
			EngineLoop.LeaveNull(info, "favBtn");
			// Each field name doubles as the child's name. For example, "playBtn" is built at
			// LevelInfo/playBtn.
			foreach (var (field, label) in new[] { ("playBtn", "Play"), ("reportBtn", "Report"), ("downloadBtn", "Make a copy"), ("closeBtn", "Close") })
				Set(info, field, Btn(i + "/" + field, label, null));
			Btn(i + "/shareBtn", "Share", info.shareLevel);
			// These re-fetch the five buttons by the same paths, linking them in the order Play,
			// Report, Make a copy, Share, Close.
			Links(Add<Button>(i + "/playBtn"), Add<Button>(i + "/reportBtn"), Add<Button>(i + "/downloadBtn"), Add<Button>(i + "/shareBtn"), Add<Button>(i + "/closeBtn"));
			foreach (var field in new[] { "levelName", "successNumber", "bestTime" }) Set(info, field, Label(i + "/" + field, ""));
			info.nbVoteText = Label(i + "/nbVote", "");
			Set(info, "starsContainer", Obj(i + "/Stars"));
			Set(info, "difficultyPicto", MenuImg(i + "/Difficulty"));
			Set(info, "preview", MenuImg(i + "/Preview"));
			// The copy-result popup hangs off MenuJeu rather than LevelInfo, so hiding the
			// background does not hide it.
			info.genericPopup = Popup<GenericPopup>(p + "/CopyResult");
			info.genericPopup.title = Label(p + "/CopyResult/Title", "");
			info.genericPopup.field = Label(p + "/CopyResult/Text", "");
			info.genericPopup.close = Btn(p + "/CopyResult/BtnOk", "OK", null);
			play.levelInfo = info;

			// Report: reasons, comment, confirm; shown while its "Bg" is.
			const string r = p + "/Report";
			var report = Add<PopupReport>(r);
			Obj(r, typeof(Animator));
			// The controller takes the confirm button as the report's child 1, child 6.
			MenuImg(r + "/Shade");
			// Bg is switched off before its contents are built, so everything below starts hidden.
			report.bg = Off(Obj(r + "/Bg"));
			Label(r + "/Bg/Title", "Report this level");
			// Reasons are numbered from 1 in list order: toggleName 1, togglePicture 2,
			// toggleLevelName 3, toggleLevelBug 4.
			int reason = 1;
			foreach (var t in new[] { "toggleName", "togglePicture", "toggleLevelName", "toggleLevelBug" })
			{
				var toggle = Add<Toggle>(r + "/Bg/" + t);
				// The label drops the "toggle" prefix. For example, "toggleLevelBug" shows
				// "LevelBug".
				Label(r + "/Bg/" + t + "/Label", t.Substring(6));
				// v copies the number before reason++ advances it. If the lambda captured reason
				// directly, every toggle would pass 5.
				int v = reason++;
				// Turning a toggle on selects its reason. Turning it off only runs OnTextUpdated.
				toggle.onValueChanged.AddListener(on => { if (on) report.ChangeToggle(v); else report.OnTextUpdated(); });
				Set(report, t, toggle);
			}
			report.textLevelName = toggleLabel(report.toggleLevelName); report.textLevelBug = toggleLabel(report.toggleLevelBug);
			// includeInactive is true because Bg is off. Without it, these lookups would find no
			// Text.
			Text toggleLabel(Toggle t) => t.GetComponentInChildren<Text>(true);
			report.comment = Field(r + "/Bg/Comment", "Tell us more");
			report.comment.onValueChanged.AddListener(v => report.OnTextUpdated());
			report.btnConfirm = Btn(r + "/Bg/BtnConfirm", "Send", report.ConfirmReport);
			Btn(r + "/Bg/BtnCancel", "Cancel", report.SetModeHide);
			report.btnTipLevelName = Btn(r + "/Bg/TipNameBtn", "?", report.DisplayTipLevelName).gameObject;
			report.btnTipLevelBug = Btn(r + "/Bg/TipBugBtn", "?", report.DisplayTipLevelBug).gameObject;
			report.tipLevelName = Off(Label(r + "/Bg/TipName", "Play the level first").gameObject);
			report.tipLevelBug = Off(Label(r + "/Bg/TipBug", "Play the level first").gameObject);
			play.popupReport = report;

			// Share link popup.
			const string sh = "StaticAcrossScenes/PopupManager/ShareLevel";
			var share = Add<ShareLevelPopup>(sh);
			// The MovePanel on the share object is the one the Close button calls closePanel on.
			Obj(sh, typeof(MovePanel));
			Obj(sh + "/BG");
			share.inputField = Field(sh + "/Panel/Link", "");
			Btn(sh + "/Panel/BtnCopy", "Copy", share.activateInputField);
			share.shareBtnText = Btn(sh + "/Panel/BtnShare", "Share", share.btn_Share).GetComponentInChildren<Text>();
			Btn(sh + "/Panel/BtnFacebook", "Facebook", share.facebookShare);
			Btn(sh + "/Panel/BtnTwitter", "Twitter", share.twitterShare);
			Btn(sh + "/Panel/BtnClose", "Close", share.GetComponent<MovePanel>().closePanel);
			// The popup is registered with the PopupManager and starts switched off.
			Add<PopupManager>("StaticAcrossScenes/PopupManager").shareLevelPopup = Off(share.gameObject);

			MenuDailyMissions(play);
		}

		// Daily missions: three levels of the day, then the reward.
		static void MenuDailyMissions(PlayMenu play)
		{
			const string d = "GUI/MenuJeu/DailyMissions";
			var daily = Add<PopupDailyMissions>(d);
			// This adds to the listener-less button MenuPlay created, so the Daily missions button
			// opens this popup.
			play.btnDailyMissions.onClick.AddListener(daily.SetModeVisible);
			daily.main = Obj(d + "/Main");
			daily.btnValidate = Btn(d + "/Main/BtnValidate", null, null).gameObject;
			daily.btnText = Label(d + "/Main/BtnValidate/Text", "");
			daily.btnText.gameObject.AddComponent<I2.Loc.Localize>();
			Btn(d + "/Main/BtnClose", "Close", () => daily.SetModeHide());
			var names = new[] { "dailyMissionCopper", "dailyMissionSilver", "dailyMissionGold" };
			// For n = 0 to 2 this builds Mission1 to Mission3 with Way1 to Way3. names[n] picks
			// the copper, silver and gold field for each.
			for (int n = 0; n < 3; n++)
			{
				string t = d + "/Main/Mission" + (n + 1);
				var thumb = Add<DailyThumbnail>(t);
				thumb.levelName = Label(t + "/Name", "");
				thumb.levelPicture = MenuImg(t + "/Picture");
				thumb.Prize = Obj(t + "/Prize", typeof(Image));
				Obj(t + "/Prize/Coin", typeof(Image));
				thumb.Stars = Obj(t + "/Stars");
				MenuImg(t + "/Stars/Star");
				Set(daily, names[n], thumb.gameObject);
				Set(daily, "way" + (n + 1), Obj(d + "/Main/Way" + (n + 1)));
				Obj(d + "/Main/Way" + (n + 1) + "/Dot", typeof(SpriteRenderer));
			}
			daily.shinyShade = Obj(d + "/Main/ShinyShade");
			daily.Glow = Obj(d + "/Main/Glow");
			daily.rankReward = MenuHonorGain(d + "/HonorGain").gameObject;
			// The whole daily popup starts hidden, including the honor gain popup built under it.
			Off(daily.gameObject);
		}

		// The honor gain popup (daily reward): the honor counted up on the rank widget.
		static PopupGainComponent MenuHonorGain(string path)
		{
			var gain = Add<PopupGainComponent>(path);
			gain.openAndCloseModule = MenuPanel(path);
			gain.navigationModule = Add<NavigationModulePopup>(path);
			// The state name is what the navigation module reports to the controller for this
			// popup.
			gain.navigationModule.state = "PopupGainHonor";
			gain.honorText = Label(path + "/Panel/Honor", "");
			gain.rankObject = MenuRank(path + "/Panel/Rank");
			gain.navigationModule.canBack = true;
			// OK closes the popup first and then returns the controller to the situation it was in
			// before.
			gain.navigationModule.backButton = Btn(path + "/Panel/BtnOk", "OK", () => { gain.ClosePopup(); ControllerSystem.Instance.SetBackToPrevSituation(); }).gameObject;
			// The OK button is both the back button and the first selection.
			gain.navigationModule.defaultSelectedButton = gain.navigationModule.backButton;
			Off(gain.gameObject);
			return gain;
		}

		// The rank widget: division badge, level, honor towards the next level.
		static SelectDivisionRank MenuRank(string path)
		{
			var rank = Add<SelectDivisionRank>(path);
			// The rank object's own Image is the division badge.
			MenuImg(path);
			rank.level = Label(path + "/Level", "");
			rank.honor = Label(path + "/Honor", "");
			rank.honorBar = (RectTransform)Obj(path + "/Bar", typeof(Image)).transform;
			// The honor bar's full length is 200.
			rank.progressBarMaxSize = 200;
			// Five division sprites are loaded, division0 to division4, matching the five in
			// ranking.ranks.
			for (int n = 0; n < 5; n++) rank.ranks.Add(MenuArt("division" + n));
			return rank;
		}

		// The profile (opened from the HUD) with its achievements, ranking and customization screens, kept across scenes.
		static void MenuProfile()
		{
			const string pr = "StaticAcrossScenes/PopupManager/Profil";
			var profile = Add<MenuProfil>(pr);
			profile.canvas = Obj(pr, typeof(Canvas)).GetComponent<Canvas>();
			var nav = Add<NavigationModulePopup>(pr);
			nav.state = "Profil";
			nav.canBack = true;
			// Closing hides the profile before the navigation module goes back.
			nav.backButton = Btn(pr + "/BtnClose", "Close", () => { profile.HideProfile(); nav.Back(); }).gameObject;
			foreach (var (field, label) in new[] { ("Username", ""), ("SoftCurrency", "Coins"), ("HardCurrency", "Gems"), ("NbLevelSucceed", "Levels won"), ("NbLevelPlayByOthers", "Plays of my levels"), ("NbTutoSucceed", "Missions done"), ("NbObjectCollectionText", "Collection") })
			{
				// Username gets no caption. For example, SoftCurrency gets
				// Profil/SoftCurrencyLabel "Coins" beside its value label Profil/SoftCurrency.
				if (label != "") Label(pr + "/" + field + "Label", label);
				Set(profile, field, Label(pr + "/" + field, ""));
			}
			profile.rank = MenuRank(pr + "/Rank");
			profile.ccm = MenuCharacterRig(pr + "/Character");
			EngineLoop.LeaveNull(profile, "Character");
			var btn = Btn("GUI/Hud/BtnProfil", "Profile", null);
			// The HUD's profile button gets a BtnProfil component, and its OpenProfil is the
			// button's click.
			btn.onClick.AddListener(btn.gameObject.AddComponent<BtnProfil>().OpenProfil);

			// Achievements: one row per achievement, a reward to claim once its goal is met.
			const string a = "StaticAcrossScenes/PopupManager/AchievementPanel";
			var achievements = Add<AchievementsPanel>(a);
			achievements.manager = MenuPanel(a);
			achievements.AchievementDetailsPrefab = MenuPrefab("AchievementDetails");
			achievements.content = Obj(a + "/Panel/Content");
			achievements.achievementsProgression = Label(a + "/Panel/Progression", "");
			var achievementsClose = Btn(a + "/Panel/BtnClose", "Close", achievements.ClosePopup);
			Off(achievements.gameObject);
			// Close serves both as the back button and as the first selection, since the page has
			// no other fixed control.
			MenuPage(Btn(pr + "/BtnAchievements", "Achievements", achievements.OpenPopup), achievements.gameObject, "ProfilAchievement", achievementsClose, achievementsClose);
			var manager = Add<AchievementManager>("StaticAcrossScenes/PopupManager/AchievementPopup");
			manager.uI.panel = achievements;
			// There are three reward sprites (check, coin, gem) and six level sprites, level0 to
			// level5.
			manager.uI.spriteReward = new[] { MenuArt("check"), MenuArt("coin"), MenuArt("gem") };
			manager.uI.spriteLevel = new[] { MenuArt("level0"), MenuArt("level1"), MenuArt("level2"), MenuArt("level3"), MenuArt("level4"), MenuArt("level5") };

			// Ranking: the players of the player's division.
			const string k = "StaticAcrossScenes/PopupManager/Ranking";
			var ranking = Add<RankingPanel>(k);
			ranking.manager = MenuPanel(k);
			ranking.level = Label(k + "/Panel/Level", "");
			ranking.imgDivision = MenuImg(k + "/Panel/Division");
			for (int n = 0; n < 5; n++) ranking.ranks.Add(MenuArt("division" + n));
			ranking.playerPrefab = MenuPrefab("PlayerDetail");
			ranking.content = Obj(k + "/Panel/Content");
			var rankingClose = Btn(k + "/Panel/BtnClose", "Close", ranking.ClosePopup);
			Off(ranking.gameObject);
			// Ranking is wired the same way as the achievements: Close is its back button and
			// first selection.
			MenuPage(Btn(pr + "/BtnRanking", "Ranking", ranking.OpenPopup), ranking.gameObject, "ProfilRanking", rankingClose, rankingClose);

			// Customization: categories, the owned and not owned parts, the character trying them on.
			const string c = "StaticAcrossScenes/PopupManager/MenuCharacter";
			var menu = Add<MenuCharacter>(c);
			var cnav = Add<NavigationModulePopup>(c);
			cnav.state = "ProfilCusto";
			cnav.canBack = true;
			cnav.backButton = Btn(c + "/BtnBack", "Back", () => { menu.HideScreen(); cnav.Back(); }).gameObject;
			menu.customizationManager = MenuCharacterRig(c + "/Character");
			menu.username = Label(c + "/Username", "");
			menu.objectname = Label(c + "/ObjectName", "");
			menu.scrollRect = Add<ScrollRect>(c + "/Scroll");
			menu.content = Obj(c + "/Scroll/Content").transform;
			// The parts are laid out four to a row.
			Add<GridLayoutGroup>(c + "/Scroll/Content").constraintCount = 4;
			menu.skinPartPrefab = MenuPrefab("SkinPart");
			menu.qualitySprites = new List<Sprite> { MenuArt("common"), MenuArt("rare"), MenuArt("epic"), MenuArt("legendary") };
			menu.categories = new List<SkinPartCategory>();
			foreach (var cat in new[] { "Clothes", "Hat", "Fur", "Stick" })
			{
				var sc = Add<SkinPartCategory>(c + "/Categories/" + cat);
				// The button is added at the category's own path. This is why
				// GetComponent<Button>() finds it below.
				Btn(c + "/Categories/" + cat, cat, sc.Click);
				sc.menu = menu;
				sc.image = MenuImg(c + "/Categories/" + cat + "/Image");
				sc.frameImage = MenuImg(c + "/Categories/" + cat + "/Frame");
				sc.HighlightBackground = Obj(c + "/Categories/" + cat + "/Highlight");
				menu.categories.Add(sc);
			}
			// Pad order follows the loop (Clothes, Hat, Fur, Stick), and the first is selected as
			// the screen opens.
			cnav.defaultSelectedButton = Links(menu.categories.ConvertAll(sc => (Selectable)sc.GetComponent<Button>()).ToArray());
			const string ts = c + "/ToShop";
			var toShop = Add<CharacterToShop>(ts);
			toShop.manager = MenuPanel(ts);
			Label(ts + "/Panel/Text", "You do not own this item yet: chests in the shop hold new items.");
			var tnav = Add<NavigationModulePopup>(ts);
			tnav.state = "ProfilCustoPopupShop";
			tnav.canBack = true;
			tnav.backButton = Btn(ts + "/Panel/BtnClose", "Close", () => { toShop.ClosePopup(); tnav.Back(); }).gameObject;
			tnav.defaultSelectedButton = Btn(ts + "/Panel/BtnShop", "Go to the shop", toShop.GoToShop).gameObject;
			// The shop popup keeps both the customization's and the profile's navigation modules.
			toShop.menuCharacter = cnav;
			toShop.menuProfil = nav;
			menu.popupCharacterToShop = Off(toShop.gameObject).GetComponent<CharacterToShop>();
			Add<PopupManager>("StaticAcrossScenes/PopupManager").menuCharacter = Off(menu.gameObject);
			// Customize shows the screen and then launches its navigation state.
			Btn(pr + "/BtnCustomize", "Customize", () => { menu.OpenScreen(); cnav.LaunchDataToConSys(true); });

			// Collection: the owned level objects by category, each with its detail popup.
			const string o = "StaticAcrossScenes/PopupManager/Collection";
			var collection = Popup<MenuCollection>(o);
			// A GenericPopup sits on the same object as the MenuCollection. MenuClose reads it for
			// the close button.
			Obj(o, typeof(GenericPopup));
			collection.itemCollectionPrefab = MenuPrefab("ItemCollection");
			collection.scroll = Add<ScrollRect>(o + "/Scroll");
			collection.scrollViewport = (RectTransform)Obj(o + "/Scroll/Viewport").transform;
			foreach (var (cat, field, click) in new (string, string, UnityEngine.Events.UnityAction)[] { ("Characters", "spriteBtnIA", collection.OnClickIACategory), ("Objects", "spriteBtnObject", collection.OnClickObjectCategory), ("Environment", "spriteBtnDecor", collection.OnClickDecorCategory) })
				Set(collection, field, Btn(o + "/Btn" + cat, cat, click).GetComponent<Image>());
			// The first selection is the Characters button the loop just made at
			// Collection/BtnCharacters.
			MenuPage(Btn(pr + "/BtnCollection", "Collection", collection.OpenPopup), collection.gameObject, "ProfilLevel", MenuClose(collection.GetComponent<GenericPopup>()), Add<Button>(o + "/BtnCharacters"));
			// The profile's buttons, the first selected when it opens (its close button is the back button).
			nav.defaultSelectedButton = Links(Add<Button>(pr + "/BtnAchievements"), Add<Button>(pr + "/BtnRanking"), Add<Button>(pr + "/BtnCustomize"), Add<Button>(pr + "/BtnCollection"));
			const string d = "StaticAcrossScenes/PopupManager/ItemDetail";
			var detail = Popup<ItemDetailPopup>(d);
			Obj(d, typeof(GenericPopup));
			// The field names double as child names. For example, "nameText" is the label at
			// ItemDetail/nameText.
			foreach (var field in new[] { "qualityText", "nameText", "descText", "categoryText", "countText" }) Set(detail, field, Label(d + "/" + field, ""));
			foreach (var field in new[] { "popupContainer", "itemImage", "iconcategory" }) Set(detail, field, MenuImg(d + "/" + field));
			MenuClose(detail.GetComponent<GenericPopup>());
			Add<PopupManager>("StaticAcrossScenes/PopupManager").popupItemDetail = detail.gameObject;

			// Feedback: the links to the game's pages, the survey and a mail to the team (in the settings).
			const string f = "StaticAcrossScenes/PopupManager/Settings/Main/BtnFeedback";
			// This is the object MenuSettings keeps as BugsnSuggestions, so the feedback block
			// lives inside the settings' main list.
			var feedback = Add<FeedbackManager>(f);
			Obj(f, typeof(CanvasGroup));
			// BtnOpen calls switchState, the same call on each click.
			Btn(f + "/BtnOpen", "Bugs and suggestions", feedback.switchState);
			foreach (var (name, click) in new (string, UnityEngine.Events.UnityAction)[] { ("Mail", feedback.sendMail), ("Survey", feedback.goToTypeForm), ("Discord", feedback.goToDiscord), ("Facebook", feedback.goToFb), ("Twitter", feedback.goToTwitter), ("Instagram", feedback.goToInsta) })
				Btn(f + "/Btn" + name, name, click);
		}

		// A popup's close button, closing it alone (the popup's own close field would also run the controller's QuitPopup, leaving a state the popup never entered).
		static Button MenuClose(GenericPopup popup)
		{
			EngineLoop.LeaveNull(popup, "close");
			// The close button goes under the popup's full path, rebuilt from its transform. For
			// example, the collection's close is built at
			// StaticAcrossScenes/PopupManager/Collection/BtnClose.
			return Btn(MenuPath(popup.transform) + "/BtnClose", "Close", popup.CloseFromOutside);
		}

		// A profile page with the navigation module of its controller state, launched as the page opens: its close is the back button (B), back to the profile.
		static void MenuPage(Button open, GameObject page, string state, Button close, Selectable first)
		{
			var nav = page.AddComponent<NavigationModulePopup>();
			nav.state = state;
			nav.canBack = true;
			nav.backButton = close.gameObject;
			nav.defaultSelectedButton = first.gameObject;
			// Back is added after the close button's own listener, so the page closes before the
			// navigation goes back.
			close.onClick.AddListener(nav.Back);
			// The state launches after the opening button's own listener has run.
			open.onClick.AddListener(() => nav.LaunchDataToConSys(true));
		}
		/// <summary>
		/// Walks up to the root, joining names with "/". For example, Collection under PopupManager
		/// under StaticAcrossScenes gives "StaticAcrossScenes/PopupManager/Collection".
		/// </summary>
		static string MenuPath(Transform t) => t.parent == null ? t.name : MenuPath(t.parent) + "/" + t.name;

		// A character rig the customization manager dresses: bones under a parent it toggles.
		static CharacterCustomizationManager MenuCharacterRig(string path)
		{
			var ccm = Add<CharacterCustomizationManager>(path);
			// The rig is flagged as shown in the UI, and its bones sit under Rig/Bones.
			ccm.isUI = true;
			ccm.bonesRoot = Obj(path + "/Rig/Bones");
			return ccm;
		}

		static void MenuPrefabs()
		{
			// The skin parts of the catalogue (no sprites here).
			foreach (var part in new[] { "fur/fur_red", "fur/fur_blue", "hat/hat_cap", "hat/hat_crown", "clothes/clothes_scarf", "stick/stick_wand" })
				Resources.Register("prefab/perso/skinparts/" + part, new GameObject(part.Substring(part.IndexOf('/') + 1)));
			// An achievement row.
			const string a = "AchievementDetails";
			var row = Add<AchievementDetails>(a);
			row.title = Label(a + "/Title", "");
			row.description = Label(a + "/Description", "");
			row.rewardValue = Label(a + "/RewardValue", "");
			row.rewardImage = MenuImg(a + "/RewardImage");
			row.achievementImage = MenuImg(a + "/Image");
			row.levelCompletion = Add<Slider>(a + "/Completion");
			row.progression = Label(a + "/Progression", "");
			row.checkImage = MenuImg(a + "/Check");
			row.rewardCollectButton = Btn(a + "/BtnCollect", "Collect", null);
			// The collect click is bound to the row by method name as a persistent listener,
			// unlike the runtime listeners used elsewhere in these menus.
			row.rewardCollectButton.onClick.AddPersistentListener(row, "clickRewardCollectButton");
			// This is registered under the name MenuProfile loads as AchievementDetailsPrefab.
			Resources.Register("Host/Menus/" + a, row.gameObject);
			// A player of the ranking.
			const string r = "PlayerDetail";
			var player = Add<PlayerDetail>(r);
			player.playerRank = Label(r + "/Position", "");
			player.playerName = Label(r + "/Name", "");
			player.playerHonor = Label(r + "/Honor", "");
			player.Tops = MenuImg(r + "/Tops");
			// The row's own Image is the slot, and mySlot is the sprite kept for the player's own
			// row.
			player.mySlot = MenuImg(r);
			player.myName = MenuArt("mySlot");
			Resources.Register("Host/Menus/" + r, player.gameObject);
			// A skin part tile of the customization screen.
			const string t = "SkinPart";
			var tile = Add<SkinPartUI>(t);
			// The tile itself is the button, and its Click is bound by name.
			Btn(t, null, null).onClick.AddPersistentListener(tile, "Click");
			Obj(t, typeof(ButtonsManager));
			tile.frameImage = MenuImg(t + "/Frame");
			tile.objectThumbnail = MenuImg(t + "/Thumbnail");
			tile.backgroundSelected = Obj(t + "/Selected");
			Resources.Register("Host/Menus/" + t, tile.gameObject);
			// An item of the collection.
			const string i = "ItemCollection";
			var item = Add<ItemCollection>(i);
			Btn(i, null, null).onClick.AddPersistentListener(item, "OnClickItemPrefab");
			item.itemIcon = MenuImg(i + "/Icon");
			item.itemName = Label(i + "/Name", "");
			item.nbItemText = Label(i + "/Count", "");
			Resources.Register("Host/Menus/" + i, item.gameObject);

			// A level card of the community list.
			const string c = "PlayMenuThumbnail";
			var card = Add<PlayMenuThumbnail>(c);
			// The card's root carries its own Button, Image, Animator and ButtonsManager.
			Obj(c, typeof(Button), typeof(Image), typeof(Animator), typeof(ButtonsManager));
			card.container = MenuImg(c + "/Container");
			card.levelName = Label(c + "/Name", "");
			card.authorName = Label(c + "/Author", "");
			card.levelPicture = MenuImg(c + "/Picture");
			card.difficultyPicto = MenuImg(c + "/Difficulty");
			card.chestPicto = MenuImg(c + "/Chest");
			card.checkedPicto = MenuImg(c + "/Checked");
			card.defaultThumbnail = MenuArt("defaultThumbnail");
			card.grade = Add<GradeManager>(c + "/Grade");
			// The five stars fill the grade's fields im1 to im5 in order.
			for (int n = 1; n <= 5; n++) Set(card.grade, "im" + n, MenuImg(c + "/Grade/Star" + n));
			// This is registered under the name MenuPlay loads as playMenuThumbnailPrefab.
			Resources.Register("Host/Menus/" + c, card.gameObject);
		}
	}
}
