// Scene parts of the shop and money jobs: the shop (chest and gem categories), its chest popups and the HUD's shop button.
using Renvevo;
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
	public static partial class Scenes
	{
		static partial void Shop(string where)
		{
			if (where == "prefabs")
			{
				// One line of an opened chest's gains: an element or a customization.
				var gain = Add<PrefabGain>("ShopGain");
				gain.NbGainText = Label("ShopGain/Count", ""); gain.asset = Add<Image>("ShopGain/Image"); gain.objectName = Label("ShopGain/Name", "");
				gain.particles = Obj("ShopGain/Particles");
				Resources.Register("Host/Shop/Gain", gain.gameObject);
				var custom = Add<PrefabCustomizationGain>("ShopCustomGain");
				custom.asset = Add<Image>("ShopCustomGain/Image"); custom.objectName = Label("ShopCustomGain/Name", ""); custom.particles = Obj("ShopCustomGain/Particles");
				Resources.Register("Host/Shop/CustomGain", custom.gameObject);
				// A coin of the sharing box's reward, in the HUD's canvas.
				Resources.Register("Host/Shop/Coin", Obj("ShopCoin", typeof(Image), typeof(CurrencyFloatingComponent)));
				// The shop tutorial and its overlay: a dimmed background, the quit button and popup, the bubbles (the highlighted copy comes fifth).
				const string T = "TutoShopStep/";
				var step = Add<TutoStepItem>("TutoShopStep");
				Obj("TutoShopStep", typeof(RectTransform), typeof(Canvas), typeof(GraphicRaycaster));
				step.bgBtn = Btn(T + "BG", null, null);
				step.quitBtn = Btn(T + "BtnQuit", "Quit", null);
				step.popup = Off(Obj(T + "PopupQuitTuto", typeof(PopupQuitTuto)));
				step.popup.GetComponent<PopupQuitTuto>().btnQuit = Btn(T + "PopupQuitTuto/BtnQuit", "Quit", null);
				step.bubbleContainer = Obj(T + "Bubbles", typeof(RectTransform));
				var bubble = Add<BubbleTutoItem>(T + "Bubbles/Bubble");
				bubble.panelBtn = Btn(T + "Bubbles/Bubble/Panel", null, null);
				bubble.panel = bubble.panelBtn.transform;
				bubble.text = Label(T + "Bubbles/Bubble/Panel/Text", "");
				bubble.okBtn = Btn(T + "Bubbles/Bubble/Panel/BtnOk", "OK", null);
				bubble.arrow = Add<Image>(T + "Bubbles/Bubble/Arrow").transform;
				step.bubbles = new System.Collections.Generic.List<GameObject> { Off(bubble.gameObject) };
				Add<TutoShop>("TutoShop").prefabItem = step.gameObject;
				Resources.Register("Prefab/TutoShop", Obj("TutoShop"));
				Resources.Register("Host/TutoShopStep", step.gameObject);
				return;
			}
			if (where != "MainScene") return;
			const string S = "StaticAcrossScenes/Shop/";
			var shop = Obj("StaticAcrossScenes/Shop").GetComponent<ShopManager>();
			var cs = Obj("StaticAcrossScenes/ControllerSystem").GetComponent<ControllerSystem>();
			UnityEngine.Events.UnityAction back = cs.QuitShop;
			Obj("StaticAcrossScenes", typeof(PopUpCameraManager));
			var hudShop = Obj("GUI/BtnShop", typeof(BtnShop)).GetComponent<BtnShop>();
			// (Wired persistently, as the inspector does: the shop tutorial's copy of the button opens the shop too.)
			hudShop.GetComponent<Button>().onClick.AddPersistentListener(hudShop, nameof(BtnShop.OpenShop), (int)ShopManager.eCategoryShop.ID_CHESTCATEGORY);

			// The shop: category tabs, the chest offers (soft and hard chest) and the gem bundles.
			Panel(S + "Shop", false);
			const string P = S + "Shop/Panel/";
			cs.objShop = shop.shop;
			cs.btnShopA = Btn(P + "Tabs/Chests", "Chests", () => shop.ChangeCategory((int)ShopManager.eCategoryShop.ID_CHESTCATEGORY)).gameObject;
			cs.btnShopB = Btn(P + "Tabs/Adventure", "Adventure", () => shop.ChangeCategory((int)ShopManager.eCategoryShop.ID_ADVENTURECATEGORY)).gameObject;
			cs.btnShopC = Btn(P + "Tabs/Gems", "Gems", () => shop.ChangeCategory((int)ShopManager.eCategoryShop.ID_GEMCATEGORY)).gameObject;
			cs.btnShopClose = Btn(P + "BtnClose", "Close", shop.CloseShop).gameObject;
			shop.Categories = new ShopManager.ShopCategories { Chest = Obj(P + "Chests"), ChestIcone = cs.btnShopA, Adventure = Obj(P + "Adventure"),
				AdventureIcone = cs.btnShopB, Gems = Obj(P + "Gems"), GemsIcone = cs.btnShopC };
			// Each chest offer: its card (the name, the boosters' canvases) and its Open button, wired persistently (the shop tutorial clicks
			// its copy of the soft card's Button); the price and gain below.
			foreach (var (which, hard) in new[] { ("Soft", false), ("Hard", true) })
			{
				Btn(P + "Chests/" + which + "/Offer", null, null);
				Label(P + "Chests/" + which + "/Offer/Name", "LABEL_GET_CHEST_" + which.ToUpperInvariant());
				Obj(P + "Chests/" + which + "/Offer/ClassicBooster/Bot", typeof(Canvas)); Obj(P + "Chests/" + which + "/Offer/ClassicBooster/Top", typeof(Canvas));
				Btn(P + "Chests/" + which + "/Offer/Button", "Open", null).onClick.AddPersistentListener(shop.chestPopup, nameof(ChestPopup.OpenPopup), hard);
			}
			shop.Content = new ShopManager.ShopContent {
				TextChestSoft = Add<Text>(P + "Chests/Soft/Offer/Name"), TextChestHard = Add<Text>(P + "Chests/Hard/Offer/Name"),
				TextCostSoftChest = Label(P + "Chests/Soft/Cost", ""), TextCostHardChest = Label(P + "Chests/Hard/Cost", ""),
				TextGainSoftChest = Label(P + "Chests/Soft/Gain", ""), TextGainHardChest = Label(P + "Chests/Hard/Gain", "") };
			// Six gem bundles: the child index i shows the server's bundle i and buys bundle i + 1 (the store's numbering).
			var bundles = new Selectable[6];
			for (int i = 0; i < 6; i++)
			{
				string b = P + "Gems/Bundle" + (i + 1) + "/Background/";
				int id = i + 1;
				bundles[i] = Btn(b + "Button", "", () => shop.BuyHard(id));
				Label(b + "HardGainGroup/HardCurrencyGain", "");
				Label(b + "HardGainGroup/Bonus/HardCurrencyGainTextWhite", "");
				Label(b + "HardGainGroup/Bonus/HardCurrencyGainTextBonus", "");
			}
			Label(P + "Gems/Title", "LABEL_DIAMONDS");
			// A pad moves along the tabs (the controller opens the category of the one selected) and down to that category's offers.
			Row(cs.btnShopA.GetComponent<Button>(), cs.btnShopB.GetComponent<Button>(), cs.btnShopC.GetComponent<Button>());
			Below(cs.btnShopA.GetComponent<Button>(), Add<Button>(P + "Chests/Soft/Offer/Button"), Add<Button>(P + "Chests/Hard/Offer/Button"));
			Below(cs.btnShopC.GetComponent<Button>(), bundles);
			Off(shop.shop);

			// The chest popup (price and buy button), what an opened chest gave, and the two popups for too little money.
			var chest = shop.chestPopup;
			Panel(S + "Chest");
			chest.NameChest = Label(S + "Chest/Panel/Name", "");
			chest.currencyImage = Add<Image>(S + "Chest/Panel/Currency");
			chest.costText = Label(S + "Chest/Panel/Cost", "");
			chest.ChestImage = Obj(S + "Chest/Panel/ChestImage");
			chest.btnBuy = Btn(S + "Chest/Panel/BtnBuy", "Buy", null);
			Btn(S + "Chest/Panel/BtnClose", "Close", back);
			cs.objShopChest = chest.gameObject;
			cs.btnShopChest = chest.btnBuy.gameObject;

			var gained = shop.chestPopupGain;
			Panel(S + "ChestGain");
			gained.title = Label(S + "ChestGain/Panel/Title", "");
			cs.btnShopChestGain = Btn(S + "ChestGain/Panel/BtnClose", "OK", back).gameObject;
			gained.content = Obj(S + "ChestGain/Panel/Scroll/Content").transform;
			gained.prefabGain = Resources.Load<GameObject>("Host/Shop/Gain").GetComponent<PrefabGain>();
			gained.prefabCustomizationGain = Resources.Load<GameObject>("Host/Shop/CustomGain").GetComponent<PrefabCustomizationGain>();
			gained.rarityColors = new[] { Color.white, Color.blue, Color.magenta, Color.yellow };
			cs.objShopChestGain = gained.gameObject;

			var complement = shop.complementWithHardPopup;
			Panel(S + "ComplementWithHard");
			Label(S + "ComplementWithHard/Panel/Text", "LABEL_NOT_ENOUGH_GOLD_PAY_WITH_GEMS");
			complement.hardCurrencyCost = Label(S + "ComplementWithHard/Panel/Cost", "");
			complement.btnBuy = Btn(S + "ComplementWithHard/Panel/BtnBuy", "Pay with gems", null);
			Btn(S + "ComplementWithHard/Panel/BtnClose", "Close", back);
			cs.objShopChestComplement = complement.gameObject;
			cs.btnShopChestComplement = complement.btnBuy.gameObject;

			var goToHard = shop.goToHardPopup;
			Panel(S + "GoToHard");
			Label(S + "GoToHard/Panel/Text", "LABEL_NOT_ENOUGH_GEMS");
			cs.btnShopChestGoToHard = Btn(S + "GoToHard/Panel/BtnGems", "Get gems", goToHard.GoToGems).gameObject;
			Btn(S + "GoToHard/Panel/BtnClose", "Close", back);
			cs.objShopChestGoHard = goToHard.gameObject;

			// A level slot with too little gold: pay the rest in gems, or go to the gems (the create island's BuySlot gets this popup, the only one).
			const string H = "IlesCreate/BuySlotWithHard/";
			var slot = Add<BuySlotWithHardCurrency>("IlesCreate/BuySlotWithHard");
			var slotPopup = Obj("IlesCreate/BuySlotWithHard", typeof(Canvas), typeof(GraphicRaycaster)).AddComponent<OpenAndClosePopupManager>();
			slot.manager = slotPopup;
			slotPopup.background = Obj(H + "BG", typeof(Image), typeof(CanvasGroup));
			slotPopup.panel = Obj(H + "Panel");
			slot.expandable = (RectTransform)slotPopup.panel.transform;
			Label(H + "Panel/Text", "LABEL_NOT_ENOUGH_GOLD_PAY_WITH_GEMS");
			slot.completePurchaseButton = Btn(H + "Panel/BtnComplete", "", slot.ClickCompletePurchaseWithHardCurrency);
			slot.completePurchaseButtonImage = slot.completePurchaseButton.GetComponent<Image>();
			slot.completePurchaseButtonText = Add<Text>(H + "Panel/BtnComplete/Text");
			slot.completePurchaseButtonCurrencyImage = Add<Image>(H + "Panel/BtnComplete/Gem");
			slot.goToShopButton = Btn(H + "Panel/BtnShop", "Get gems", slot.GoToShop);
			Btn(H + "Panel/BtnClose", "Close", slot.ClosePopup);
			Off(slot.gameObject);

			// The coins and gems a published level has earned float over its slot until collected; they fly to these points by the HUD.
			var create = Add<CreateMenuManager>("IlesCreate");
			create.nbMaxCoins = 10; create.nbMaxDiamonds = 5;
			create.coinTarget = Obj("IlesCreate/CoinTarget"); create.coinTarget.transform.position = new Vector3(-6f, 8f, 0f);
			create.diamondTarget = Obj("IlesCreate/GemTarget"); create.diamondTarget.transform.position = new Vector3(-3f, 8f, 0f);

			// The sharing box: the reward for players who played the levels this player shared, collected with a click.
			var box = Obj("GUI/SharingBox").GetComponent<SharingBoxManagement>();
			box.image = Btn("GUI/SharingBox", "Sharing box", box.collectReward).GetComponent<Image>();
			box.fx = Off(Obj("GUI/SharingBox/Fx", typeof(ParticleSystem)));
			box.panelHelp = Off(Label("GUI/SharingBox/Help", "LABEL_SHARING_BOX_HELP").gameObject);
			box.softCurrencyPrefab = Resources.Load<GameObject>("Host/Shop/Coin");
			box.coinTarget = Obj("GUI/Hud/Coins");

			// Promo codes, from the shop; ads (a video every few games or deaths; none is shown here).
			var promo = Add<PromoCode>(S + "Shop/Panel/BtnPromoCode");
			promo.PromoCodeBtn = Btn(S + "Shop/Panel/BtnPromoCode", "Promo code", promo.openPromoCodePopup).gameObject;
			Set(Add<AdsManager>("StaticAcrossScenes/AdsManager"), "activated", true);
		}

		// A popup PopUpCameraManager opens and closes: a fading background and a scaled panel; the popups the controller goes back from also carry a GenericPopup.
		static void Panel(string path, bool popup = true)
		{
			Obj(path + "/BG", typeof(Image), typeof(CanvasGroup));
			Obj(path + "/Panel");
			if (popup) EngineLoop.LeaveNull(Add<GenericPopup>(path), "close");
		}
	}
}
