// Shop and money, clicked through as a player does: the shop, chests, too little money, gems, promo codes, level slots,
// the sharing box and a level's loot; each checks the server's sums reach the HUD.
using System;
using System.Collections.Generic;
using System.Linq;
using Host;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Purchasing;
using Xunit;

namespace Game.Tests
{
	public class ShopTests : GameTest
	{
		const string Shop = "StaticAcrossScenes/Shop/", Offers = Shop + "Shop/Panel/", Bubble = "IlesCreate/Bubble/Bulle/Panel/Buyable/BuySlot/";
		// The HUD shows the player's currencies as the server holds them.
		void AssertHud(int soft, int hard)
		{
			Assert.Equal((soft, hard), (Alice.Soft, Alice.Hard));
			var screen = Do("screen");
			Assert.Contains("GUI/Hud/Coins/Soft  \"" + soft + "\"", screen);
			Assert.Contains("GUI/Hud/Gems/Hard  \"" + hard + "\"", screen);
		}
		static void BuyChest(string which) => Do("click " + Offers + "Chests/" + which + "/Offer/Button", "wait 1", "click " + Shop + "Chest/Panel/BtnBuy", "wait 2");

		[Fact]
		public void ShopShowsItsChestsAndGemBundlesAndSellsAChestForGold()
		{
			SignIn("alice@example.com", "alice");
			Do("click GUI/BtnShop", "wait 2");
			var screen = Do("screen");
			Assert.Contains(Offers + "Chests/Soft/Cost  \"150\"", screen);
			Assert.Contains(Offers + "Chests/Hard/Cost  \"20\"", screen);
			Do("click " + Offers + "Tabs/Gems");
			screen = Do("screen");
			Assert.Matches("Gems/Bundle2/Background/Button  \\[button\\] \"9[.,]99[€$]\"", screen);
			Assert.Contains(Offers + "Gems/Bundle2/Background/HardGainGroup/HardCurrencyGain  \"700\"", screen);
			Assert.False(Shown(Offers + "Chests"));

			int owned = Alice.Inventory.Values.Sum();
			Do("click " + Offers + "Tabs/Chests");
			BuyChest("Soft");
			Assert.Equal(owned + 5, Alice.Inventory.Values.Sum());
			Assert.Equal(3, Commands.Find(Shop + "ChestGain/Panel/Scroll/Content").transform.childCount);
			AssertHud(650, 20);
			// The gold was spent elsewhere meanwhile: the server refuses, and the shop stays usable.
			Alice.Soft = 100;
			Do("click " + Shop + "ChestGain/Panel/BtnClose", "wait 1");
			BuyChest("Soft");
			Assert.True(Shown(Shop + "Chest") && !Shown(Shop + "ChestGain") && !Shown("StaticAcrossScenes/Loader/Loader"));
			Assert.Equal(100, Alice.Soft);
			Do("click " + Shop + "Chest/Panel/BtnClose", "wait 1", "click " + Offers + "BtnClose", "wait 1");
			Assert.False(Shown(Shop + "Shop") || Shown(Shop + "Chest"));

			// The gem chest's red fur is worn at once, without a restart.
			Do("click GUI/BtnShop", "wait 2", "click " + Offers + "Tabs/Chests");
			BuyChest("Hard");
			Do("click " + Shop + "ChestGain/Panel/BtnClose", "wait 1", "click " + Offers + "BtnClose", "wait 1");
			const string custom = "StaticAcrossScenes/PopupManager/MenuCharacter/";
			Do("click GUI/Hud/BtnProfil", "wait 2", "click StaticAcrossScenes/PopupManager/Profil/BtnCustomize", "wait 1", "click " + custom + "Categories/Fur", "wait 1");
			DeviceEvents.Click(UnityEngine.Object.FindObjectsOfType<SkinPartUI>().Single(t => t.customizationObject.id == 1).gameObject);
			Do("click " + custom + "BtnBack", "wait 2");
			Assert.Equal(1, Alice.Customs[1]);
		}

		[Fact]
		public void MissingGoldIsPaidInGemsAndTooFewGemsLeadToTheGemBundles()
		{
			Alice.Soft = 0; Alice.Hard = 2;
			SignIn("alice@example.com", "alice");
			Do("click GUI/BtnShop", "wait 2");
			// 150 gold missing: 2 gems (100 gold each) buy the gold chest.
			BuyChest("Soft");
			Assert.Contains(Shop + "ComplementWithHard/Panel/Cost  \"2\"", Do("screen"));
			Do("click " + Shop + "ComplementWithHard/Panel/BtnBuy", "wait 2");
			Assert.True(Shown(Shop + "ChestGain"));
			AssertHud(50, 0);
			// 100 gold missing and no gem: refused before asking the server; the popup leads to the gems.
			Do("click " + Shop + "ChestGain/Panel/BtnClose", "wait 1");
			BuyChest("Soft");
			Do("click " + Shop + "ComplementWithHard/Panel/BtnBuy", "wait 2");
			Assert.True(Shown(Shop + "GoToHard") && !Shown(Shop + "ComplementWithHard") && !Shown(Shop + "ChestGain"));
			AssertHud(50, 0);
			Do("click " + Shop + "GoToHard/Panel/BtnGems", "wait 1");
			Assert.True(Shown(Offers + "Gems/Bundle1") && !Shown(Shop + "GoToHard"));
			// The gem chest costs 20 gems.
			Do("click " + Offers + "Tabs/Chests");
			BuyChest("Hard");
			Assert.True(Shown(Shop + "GoToHard"));
			AssertHud(50, 0);
		}

		[Fact]
		public void GemPurchasesAreRefusedAndAStorePaymentTheServerRefusesGivesNoGems()
		{
			SignIn("alice@example.com", "alice");
			Do("click GUI/BtnShop", "wait 2", "click " + Offers + "Tabs/Gems", "click " + Offers + "Gems/Bundle3/Background/Button");
			Assert.Contains("\"AVAILABLE SOON!\"", Do("screen"));
			AssertHud(800, 20);

			// The store route (a phone's): the stand-in store declines, and a paid purchase is not confirmed by the server.
			var iap = Renvevo.Singleton<MobileIAPManager>.Instance;
			Do("wait 0.5");
			iap.BuyConsumable(1);
			Assert.Equal(PurchaseProcessingResult.Pending, UnityPurchasing.TestCompletePurchase(MobileIAPManager.IAP_GEM_HANDFUL));
			Do("wait 2");
			Assert.True(UnityPurchasing.TestIsPending(MobileIAPManager.IAP_GEM_HANDFUL));
			AssertHud(800, 20);
		}

		[Fact]
		public void PromoCodeGivesItsChestOnceAndUnknownCodesAreRefused()
		{
			SignIn("alice@example.com", "alice");
			Do("click GUI/BtnShop", "wait 2");
			foreach (var (code, toast) in new[] { ("GEMS", null), ("GEMS", "PromoCodeErrorCode2"), ("NOPE", "PromoCodeErrorCode1") })
			{
				Do("click " + Offers + "BtnPromoCode", "type Dialog/DialogPrompt/Panel/Content/InputField " + code,
					"click Dialog/DialogPrompt/Panel/Content/Buttons/AffirmativeButton", "wait 2");
				if (toast == null) Assert.True(Shown(Shop + "ChestGain"));
				else Assert.Contains("Toast/Text  \"" + toast + "\"", Do("screen"));
				AssertHud(800, 25);
				Do("click " + Shop + "ChestGain/Panel/BtnClose", "wait 1");
			}
		}

		[Fact]
		public void LevelSlotIsBoughtWithGoldAndGemsAndRefusedWithoutEnough()
		{
			Alice.Soft = 100; Alice.Hard = 3;
			SignIn("alice@example.com", "alice");
			Do("click GUI/MainMenu/Panel/BtnCreate", "wait 2", "click IlesCreate/Slot4", "wait 1");
			Assert.Contains(Bubble + "Cost  \"200\"", Do("screen"));
			// 100 gold missing: 1 gem.
			Do("click " + Bubble + "BtnBuy", "wait 2");
			Assert.Contains("IlesCreate/BuySlotWithHard/Panel/BtnComplete  [button] \"1\"", Do("screen"));
			Do("click IlesCreate/BuySlotWithHard/Panel/BtnComplete", "wait 2");
			Assert.Equal(4, Alice.Unlocked);
			AssertHud(0, 2);
			// The next slot costs 400 gold: 4 gems are missing; the popup leads to the gems.
			Do("wait 1", "click IlesCreate/Slot5", "wait 1", "click " + Bubble + "BtnBuy", "wait 2", "click IlesCreate/BuySlotWithHard/Panel/BtnComplete", "wait 2");
			Assert.Equal(4, Alice.Unlocked);
			AssertHud(0, 2);
			Do("click IlesCreate/BuySlotWithHard/Panel/BtnShop", "wait 2");
			Assert.True(Shown(Offers + "Gems/Bundle1") && !Shown("IlesCreate/BuySlotWithHard"));

			// A refused request (the sign-in has expired): nothing is bought, nothing breaks.
			server.Store.Tokens.Clear();
			Do("click " + Offers + "BtnClose", "wait 1", "click IlesCreate/Slot5", "wait 1", "click " + Bubble + "BtnBuy", "wait 5");
			Assert.Equal(4, Alice.Unlocked);
		}

		[Fact]
		public void SharingBoxAndALevelsLootAreCollectedIntoTheHud()
		{
			Alice.Stats["sharingRewardToGet"] = 2;
			var level = server.Store.Levels.Single(l => l.Id == 1001);
			level.SoftStock = 30; level.HardStock = 2;
			SignIn("alice@example.com", "alice");
			// The box shows once a kept sign-in starts the game.
			Boot();
			Do("wait 2");
			Assert.Equal(40, Commands.Find("GUI/SharingBox").GetComponentsInChildren<CurrencyFloatingComponent>().Length);
			Do("click GUI/SharingBox", "wait 2");
			AssertHud(820, 20);
			Assert.Equal(0, Alice.Stats["sharingRewardToGet"]);
			// A second tap shows the help.
			Do("click GUI/SharingBox");
			Assert.True(Shown("GUI/SharingBox/Help"));

			Do("click GUI/MainMenu/Panel/BtnCreate", "wait 2", "click IlesCreate/Slot1", "wait 2");
			Assert.False(Shown(Bubble));
			AssertHud(850, 22);
			Assert.Equal((0, 0), (level.SoftStock, level.HardStock));
		}
	}
}
