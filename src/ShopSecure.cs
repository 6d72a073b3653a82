/*
 * Builds the shop catalog in memory: gold bundles bought with hard currency, euro-priced diamond
 * bundles, treasure chests with content tables, level prices and timed chests. Awake keeps one
 * instance and creates every list and the seven static chest contents, then Start deactivates the
 * GameObject. Initialize must run after Awake. It copies the current level objects without lesson
 * and logic bricks, empties the lists and refills them through initShopData.
 */
using System.Collections.Generic;
using UnityEngine;
using Renvevo.Level;

public class ShopSecure : MonoBehaviour 
{
	/// <summary>
	/// Awake replaces these lists with new empty ones, so anything assigned in the Inspector is
	/// discarded.
	/// </summary>
	public List<ShopGoldData> listShopGold;
	public List<ShopDiamondData> listShopDiamond;
	public List<ShopTresorChestData> listShopTresorChest;
	public List<ShopLevelData> listShopLevelData;
	public List<ShopObjectData> listShopObjectData;
	/// <summary>
	/// The chest contents are static, so they can be read without the instance; the treasure chest
	/// entries point at these same objects.
	/// </summary>
	public static ShopTresorChestContent woodChest;
	public static ShopTresorChestContent ironChest;
	public static ShopTresorChestContent goldChest;
	public static ShopTresorChestContent legendChest;
	public static ShopChestContent travelerChest;
	public static ShopChestContent adventurerChest;
	public static ShopChestContent explorerChest;

	public static ShopSecure instance;
	/// <summary>
	/// Filled by Initialize with the current level objects minus LESSON and LOGIC bricks.
	/// </summary>
	private List<LevelObject> brickList;

	void Awake ()
	{
		if (instance != null)
		{
			Destroy (this);
			// Returning here keeps a duplicate from resetting the lists and static chests of the
			// live instance.
			return;
		}
		else
		{
			instance = this;
		}

		listShopGold = new List<ShopGoldData>();
		listShopDiamond = new List<ShopDiamondData>();
		listShopTresorChest = new List<ShopTresorChestData>();
		listShopLevelData = new List<ShopLevelData>();
		listShopObjectData = new List<ShopObjectData>();
		woodChest = new ShopTresorChestContent();
		ironChest = new ShopTresorChestContent();
		goldChest = new ShopTresorChestContent();
		legendChest = new ShopTresorChestContent();
		travelerChest = new ShopChestContent();
		adventurerChest = new ShopChestContent ();
		explorerChest = new ShopChestContent ();
	}

	void Start()
	{
		gameObject.SetActive(false);
	}

	public void Initialize ()
	{
		// Working on a copy leaves LevelManager.LevelObjectCur untouched by the removals below.
		brickList = new List<LevelObject> (LevelManager.LevelObjectCur);

		// Walking backwards means a removal only shifts entries that were already checked.
		for (int i = brickList.Count - 1; i >= 0; i--) 
		{
			if(brickList[i].type == BrickType.LESSON || brickList[i].type == BrickType.LOGIC) 
			{
				brickList.Remove(brickList[i]);
			}
		}

		// Clearing first keeps repeated Initialize calls from adding the bundles twice.
		clearList();
		initShopData();
	}

	void clearList()
	{
		listShopGold.Clear();
		listShopDiamond.Clear();
		listShopTresorChest.Clear();
		listShopLevelData.Clear();
		listShopObjectData.Clear();
	}

	void initShopData ()
	{
		InitShopGold();
		InitShopDiamond();
		// The treasure chests are listed before their contents are filled. This still works
		// because each entry holds a reference to the static content object, which the call after
		// this fills in place.
		InitShopTresorChest();
		InitShopLevel();
		InitShopTresorChestContent();
		InitShopChestContent ();
		InitShopObject();
	}

	/// <summary>
	/// Wood gives a range of 1 to 3 objects and 50 xp, while iron and gold use equal minimum and
	/// maximum counts.
	/// </summary>
	void InitShopTresorChestContent ()
	{
		//WOOD CHEST
		woodChest.name = "Chest_WOOD";
		woodChest.softCurrency = 10;
		woodChest.hardCurrency = 10;
		woodChest.hardCurrencyChance = 0.05f;
		woodChest.minNbObj = 1;
		woodChest.maxNbObj = 3;
		woodChest.xp = 50;
		//IRON CHEST
		ironChest.name = "Chest_IRON";
		ironChest.softCurrency = 200;
		ironChest.hardCurrency = 20;
		ironChest.hardCurrencyChance = 0.15f;
		ironChest.minNbObj = 5;
		ironChest.maxNbObj = 5;
		ironChest.xp = 0;
		//GOLD CHEST
		goldChest.name = "Chest_GOLD";
		goldChest.softCurrency = 200;
		goldChest.hardCurrency = 25;
		goldChest.hardCurrencyChance = 0.15f;
		goldChest.minNbObj = 6;
		goldChest.maxNbObj = 6;
		goldChest.xp = 0;
		//LEGEND CHEST
		legendChest.name = "Chest_LEGEND";
		legendChest.softCurrency = 2000;
		legendChest.hardCurrency = 50;
		legendChest.hardCurrencyChance = 0.20f;
		legendChest.xp = 0;
	}

	void InitShopChestContent ()
	{
		// The three timed chests rise together: 250, 550 and 800 soft currency, 400, 800 and 1200
		// xp, and 1, 2 and 4 hours to unlock.
		travelerChest.name = "Chest_TRAVELER";
		travelerChest.softCurrency = 250;
		travelerChest.hardCurrency = 10;
		travelerChest.hardCurrencyChance = 0.10f;
		travelerChest.minNbObj = 3;
		travelerChest.maxNbObj = 3;
		travelerChest.xp = 400;
		travelerChest.hourToUnlock = 1;

		adventurerChest.name = "Chest_ADVENTURER";
		adventurerChest.softCurrency = 550;
		adventurerChest.hardCurrency = 20;
		adventurerChest.hardCurrencyChance = 0.15f;
		adventurerChest.minNbObj = 4;
		adventurerChest.maxNbObj = 4;
		adventurerChest.xp = 800;
		adventurerChest.hourToUnlock = 2;

		explorerChest.name = "Chest_EXPLORER";
		explorerChest.softCurrency = 800;
		explorerChest.hardCurrency = 30;
		explorerChest.hardCurrencyChance = 0.2f;
		explorerChest.minNbObj = 5;
		explorerChest.maxNbObj = 5;
		explorerChest.xp = 1200;
		explorerChest.hourToUnlock = 4;
	}

	void InitShopGold ()
	{
		// Each pass adds one bundle in order, e.g. index 2 becomes SC_Bundle03, trading 1000 hard
		// currency for 20000 soft.
		for (int i = 0; i < 4; i++)
		{
			Debug.Log("pass");;
			ShopGoldData shopGold = new ShopGoldData();
			switch(i)
			{
			case 0:
				{
					shopGold.name = "SC_Bundle01";
					shopGold.hardCurrency = 60;
					shopGold.softCurrencyGain = 1000;
				}
				break;
			case 1:
				{
					shopGold.name = "SC_Bundle02";
					shopGold.hardCurrency = 250;
					shopGold.softCurrencyGain = 4500;
				}
				break;
			case 2:
				{
					shopGold.name = "SC_Bundle03";
					shopGold.hardCurrency = 1000;
					shopGold.softCurrencyGain = 20000;
				}
				break;
			case 3:
				{
					shopGold.name = "SC_Bundle04";
					shopGold.hardCurrency = 2500;
					shopGold.softCurrencyGain = 60000;
				}
				break;
			}
			listShopGold.Add(shopGold);
		}
	}

	void InitShopDiamond ()
	{
		// idInfoPayBundle 1 to 4 is what PaymentManager.onClickBuy sends along with the euro
		// price, e.g. HC_Bundle02 sends 4.99 EUR with bundle 2.
		for (int i = 0; i < 4; i++)
		{
			ShopDiamondData shopDiamond = new ShopDiamondData();
			switch(i)
			{
			case 0:
				{
					shopDiamond.name = "HC_Bundle01";
					shopDiamond.euro = 0.99f;
					shopDiamond.hardCurrencyGain = 100;
					shopDiamond.idInfoPayBundle = 1;
				}
				break;
			case 1:
				{
					shopDiamond.name = "HC_Bundle02";
					shopDiamond.euro = 4.99f;
					shopDiamond.hardCurrencyGain = 550;
					shopDiamond.idInfoPayBundle = 2;
				}
				break;
			case 2:
				{
					shopDiamond.name = "HC_Bundle03";
					shopDiamond.euro = 19.99f;
					shopDiamond.hardCurrencyGain = 2500;
					shopDiamond.idInfoPayBundle = 3;
				}
				break;
			case 3:
				{
					shopDiamond.name = "HC_Bundle04";
					shopDiamond.euro = 49.99f;
					shopDiamond.hardCurrencyGain = 6500;
					shopDiamond.idInfoPayBundle = 4;
				}
				break;
			}
			listShopDiamond.Add(shopDiamond);
		}
	}
	
	void InitShopLevel ()
	{
		// Level prices by position, from 5000 up to 14000 soft currency.
		for (int i = 0; i < 4; i++)
		{
			ShopLevelData shopLevel = new ShopLevelData();
			switch(i)
			{
			case 0:
				{	
					shopLevel.softCurrency = 5000;
				}
				break;
			case 1:
				{
					shopLevel.softCurrency = 10000;
				}
				break;
			case 2:
				{
					shopLevel.softCurrency = 12000;
				}
				break;
			case 3:
				{
					shopLevel.softCurrency = 14000;
				}
				break;
			case 4:
				{
					shopLevel.softCurrency = 20000;
				}
				break;
			}
			listShopLevelData.Add(shopLevel);
		}
	}

	void ChangeShopObj (ref int idShopObj, ref int shopObjNbBought, int brickID)
	{
		idShopObj = brickID;
		shopObjNbBought = 0;
	}

	public bool ShopObjectsHaveToChange ()
	{
		return true;
	}

	private int AddUniqueRandomInList (List<int> pListRandom, int pListLength)
	{
		int newNb = UnityEngine.Random.Range(0, pListLength);

		if(pListRandom.Contains(newNb))
		{
			return AddUniqueRandomInList(pListRandom, pListLength);
		}
		else
		{
			return newNb;
		}
	}

	void InitShopObject ()
	{
	}

	void InitShopTresorChest ()
	{
		// Type codes are 1, 3, 4 and 5 for wood, iron, gold and legend; the legend chest gets no
		// soft price, so it keeps the default 0.
		for (int i = 0; i <  4; i++)
		{
			ShopTresorChestData shopTresor = new ShopTresorChestData();
			switch(i)
			{
			case 0:
				{
					shopTresor.softCurrency = 100;
					shopTresor.hardCurrency = 5;
					shopTresor.name = "LABEL_CHEST_WOOD";
					shopTresor.content = woodChest;
					shopTresor.type = 1;
				}
				break;
			case 1:
				{
					shopTresor.softCurrency = 2000;
					shopTresor.hardCurrency = 300;
					shopTresor.name = "LABEL_CHEST_IRON";
					shopTresor.content = ironChest;
					shopTresor.type = 3;
				}
				break;
			case 2:
				{
					shopTresor.softCurrency = 2500;
					shopTresor.hardCurrency = 350;
					shopTresor.name = "LABEL_CHEST_GOLD";
					shopTresor.content = goldChest;
					shopTresor.type = 4;
				}
				break;
			case 3:
				{
					shopTresor.hardCurrency = 1800;
					shopTresor.name = "LABEL_CHEST_LEGEND";
					shopTresor.content = legendChest;
					shopTresor.type = 5;
				}
				break;
			}
			// Set after the switch, so all four chests start buyable.
			shopTresor.isBuyable = true;
			listShopTresorChest.Add(shopTresor);
		}
	}
}
