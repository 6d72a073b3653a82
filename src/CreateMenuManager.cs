/*
 * Drives the level-creation grid menu. Each entry of gridPoint is a slot that is free, buyable,
 * blocked, or bound to a saved or published level. AllocateGames rebuilds the grid from
 * Main.UserData: CheckUnlockGrid first resets slot states, then each level is bound by its
 * one-based mapIndex, and floating coin and diamond pickups are spawned for the loot of published
 * levels. ShowBulleLevel either collects a level's pending pickups or opens a bubble panel next to
 * LevelElement.selectedElement. The create, edit and delete flows chain server and profile
 * callbacks around the Loader overlay.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using Renvevo;
using Renvevo.Level;
using Renvevo.Utilities;
using Renvevo.Api;
using I2.Loc;
using MoreMountains.CorgiEngine;

public class CreateMenuManager : MonoBehaviour
{
	/// <summary>
	/// Selects which panel ShowBulleLevel shows. Created has no case of its own: the default branch
	/// handles it and fills in the level's details.
	/// </summary>
	public enum BulleLevelMode
	{
		Empty,
		Blocked,
		Created,
		Buyable
	}

	/// <summary>
	/// Set in Awake, so it points at the most recently awakened manager.
	/// </summary>
	public static CreateMenuManager instance;

	/// <summary>
	/// Panel chosen by the latest ShowBulleLevel call. Nothing in this class resets it, so once set
	/// it stays non-null across later calls.
	/// </summary>
	[HideInInspector]
	public GameObject currentBubble;
	/// <summary>
	/// Slots in grid order; slot z holds the level whose mapIndex is z + 1. ShowBulleLevel indexes
	/// up to gridPoint[8], so at least nine slots are needed.
	/// </summary>
	public List<GameObject> gridPoint;
	public LevelElement	elemFocus;

	[Header ("Bullet Level")]
	public GameObject	bulleLevel;
	public GameObject	bulleLevelPanel;
	public GameObject	bulleLevelEmptyPanel;
	public GameObject	bulleLevelBlockedPanel;
	public GameObject	bulleLevelCreatedPanel;
	public GameObject	bulleLevelBuyablePanel;

	public GameObject	btnEmptyNew;
	public GameObject	btnBuyable;
	public GameObject	btnShare;
	public GameObject	btnNew;
	public GameObject	btnEdit;
	public GameObject	btnDelete;

	public GameObject	numberPlays;
	
	public float 		playsStartPos;
	public float 		numberStartPos;

	/// <summary>
	/// Anchored y of the New and Edit buttons, used for published and for unpublished levels
	/// respectively.
	/// </summary>
	public float 		publishedPosY;
	public float 		unpublishedPosY;
	
	public GradeViewer		grade;

	public GameObject	publishedPanel;

	public Text			levelName;
	public Text			date;
	public Text			nbView;
	public RectTransform bulleArrowRect;

	public GameObject	popupShare;

	public Text sharedButton;

	/// <summary>
	/// Cleared when the bubble closes or loot is collected; nothing in this class sets it to true.
	/// </summary>
	[HideInInspector]
	public bool			popUpDetailIsOpen;

	[Header ("Sprites")]
	public Sprite		sprite_free;
	public Sprite		sprite_blocked;
	public Sprite		sprite_published;
	public Sprite		sprite_saved;

	public GameObject	airExplosion;

	[Header ("Coin Reward")]
	public GameObject softCurrencyPrefab;
	public GameObject coinTarget;
	public GameObject diamondTarget;
	
	/// <summary>
	/// Caps how many pickup objects one published slot spawns. Past the cap, the slot's coinValue
	/// or diamondValue is raised instead.
	/// </summary>
	public int nbMaxCoins;
	public int nbMaxDiamonds;

	/// <summary>
	/// Loot per spawned pickup. SetGridPointToGame divides by it, so it must not be zero.
	/// </summary>
	[Header("Coin Reward Settings")]
	public int scaleNbPlay = 1;

	[Header ("Panel Text")]
	public Text blockedPopupText;

	[Header ("Popup")]
	public GenericPopup popupDeleteLevel;
	public GenericPopup popupCreateNewLevel;

	/// <summary>
	/// Every spawned pickup, tagged with its levelID so one level's pickups can be found.
	/// ClearCurrencies empties both lists.
	/// </summary>
	private List<CurrencyFloatingComponent> coinsList;
	private List<CurrencyFloatingComponent> diamondList;

	[Header ("Sound")]
	public AudioClip sfxCreateGame;

	void Awake()
	{
		instance = this;
		coinsList = new List<CurrencyFloatingComponent>();
		diamondList = new List<CurrencyFloatingComponent>();
	}

	void OnEnable()
	{
	}

	void Start()
	{
		// Entering this menu from Adventure resets the state to None; any other state is left as
		// it is.
		if(Settings.state == Settings.State.Adventure)
		{
			Settings.state = Settings.State.None;
		}
	}

	/// <summary>
	/// Missing user data or profile aborts before anything changes. CheckUnlockGrid still runs when
	/// levelData is null, so lock states are refreshed even when no levels get bound.
	/// </summary>
	public void AllocateGames()
	{
		if(Main.UserData == null)
		{
			Debug.LogWarning("AllocateGames: UserData is null");
			return;
		}

		if(Main.UserData.profile == null)
		{
			Debug.LogWarning("AllocateGames: profile is null");
			return;
		}

		CheckUnlockGrid();

		if(Main.UserData.levelData == null)
		{
			Debug.LogWarning("AllocateGames: levelData is null");
			return;
		}

		int levelCount = Main.UserData.levelData.Count;
		// Old pickups are destroyed first so repeated calls don't stack duplicates.
		ClearCurrencies();
		for(int z = 0; z < levelCount; ++z)
		{
			// mapIndex is one-based: e.g. mapIndex 3 binds to gridPoint[2]. A value of 0, or one
			// past the end of the grid, is logged and skipped.
			int index = Main.UserData.levelData[z].mapIndex-1;
			if (index >= 0 && index < gridPoint.Count)
				SetGridPointToGame(gridPoint[index], Main.UserData.levelData[z]);
			else
				Debug.LogWarning("Level " + z + " has an invalid map index!");
		}

		AddColliders();
	}

	/// <summary>
	/// Replaces each slot's BoxCollider2D with a new one, which Unity sizes to the slot's current
	/// sprite. Destroy takes effect at the end of the frame, so old and new colliders coexist until
	/// then.
	/// </summary>
	void AddColliders()
	{
		foreach(GameObject g in gridPoint)
		{
			Destroy(g.GetComponent<BoxCollider2D>());
			g.AddComponent<BoxCollider2D>();
		}
	}
	
	/// <summary>
	/// Resets slots in order. Slots below profile.levelUnlockedCount (or every slot when that count
	/// is 0) become free and empty. The first slot at or past the count becomes buyable and ends
	/// the walk, and every later slot is blocked and greyed. E.g. count 3 on nine slots: 0–2 free,
	/// 3 buyable, 4–8 blocked.
	/// </summary>
	public void CheckUnlockGrid()
	{
		Singleton<ControllerSystem>.Instance.EditClear();

		int i = gridPoint.Count;
		int firstBlockLevel = -1;
		for(int z = 0; z < i; ++z)
		{
			gridPoint[z].SetActive(true);
			GameObject point = gridPoint[z];
			Singleton<ControllerSystem>.Instance.EditLoad(point);
			LevelElement levelElem = point.GetComponent<LevelElement>();
			levelElem.isBlocked = false;
			levelElem.isBuyable = false;

			levelElem.GetComponent<SpriteRenderer>().color = Color.white;

			if(z < Main.UserData.profile.levelUnlockedCount || Main.UserData.profile.levelUnlockedCount == 0)
			{
				// CAS: Case debloquee
				levelElem.transform.GetComponent<SpriteRenderer>().sprite 				= sprite_free;
				levelElem.transform.Find("Circle").gameObject.SetActive(false);
				// Clearing levelData here is why AllocateGames binds levels only after this method
				// has run.
				levelElem.levelData = null;
			}
			else
			{
				levelElem.isBuyable = true;

				levelElem.transform.GetComponent<SpriteRenderer>().sprite 				= sprite_blocked;
				blockedPopupText.text = "blocked";
				firstBlockLevel = (z + 1);

				break;
			}

		}

		if (firstBlockLevel != -1)
		{
			for (int z = firstBlockLevel; z < i; ++z)
			{
				GameObject point = gridPoint [z];
				Singleton<ControllerSystem>.Instance.EditLoad (point);
				LevelElement levelElem = point.GetComponent<LevelElement> ();
				levelElem.isBlocked = true;
				levelElem.GetComponent<SpriteRenderer> ().sprite = sprite_blocked;
				levelElem.GetComponent<SpriteRenderer> ().color = Color.grey;
			}
		}

		Singleton<ControllerSystem>.Instance.EnableEditMenu();
	}

	/// <summary>
	/// Binds a level to a slot. A published level spawns one floating pickup per scaleNbPlay of
	/// loot, up to the caps, and gets the published sprite with its "Circle" child shown. A saved
	/// level gets the saved sprite with "Circle" hidden.
	/// </summary>
	public void SetGridPointToGame(GameObject point, LevelData game)
	{
		LevelElement levelElem = point.GetComponent<LevelElement>();
		levelElem.levelData = game;
		if(game.published)
		{
			// coinValue stays 1 unless the cap is hit. E.g. scaleNbPlay 1, nbMaxCoins 5, loot 12:
			// five coins spawn, then at i = 5 coinValue becomes 12/5 = 2 by integer division. With
			// loot 5 it stays 1, and with loot below scaleNbPlay nothing spawns and coinValue is
			// left untouched.
			for(int i = 0; i < game.softCurrencyLoot/scaleNbPlay; ++i)
			{
				levelElem.coinValue = 1;
				if(i >= nbMaxCoins)
				{
					levelElem.coinValue = game.softCurrencyLoot/nbMaxCoins;
					break;
				}
				GameObject softCurrency = Instantiate(softCurrencyPrefab, point.transform.position, Quaternion.identity);
				// Pickups are children of this manager and start at the slot's position.
				softCurrency.transform.parent = transform;
				CurrencyFloatingComponent softCoin = softCurrency.GetComponent<CurrencyFloatingComponent>();
				softCoin.Init(false);
				softCoin.targetPos = point.transform.position;
				softCoin.levelID = game.iD;
				coinsList.Add(softCoin);
			}
			for(int i = 0; i < game.hardCurrencyLoot/scaleNbPlay; ++i)
			{
				levelElem.diamondValue = 1;
				if(i >= nbMaxDiamonds)
				{
					levelElem.diamondValue = game.hardCurrencyLoot/nbMaxDiamonds;
					break;		
				}

				// Diamonds use the same prefab as coins; the only differences here are Init(true)
				// and the list they join.
				GameObject hardCurrency = Instantiate(softCurrencyPrefab, point.transform.position, Quaternion.identity);
				hardCurrency.transform.parent = transform;
				CurrencyFloatingComponent hardCoin = hardCurrency.GetComponent<CurrencyFloatingComponent>();
				hardCoin.Init(true);
				hardCoin.targetPos = point.transform.position;
				hardCoin.levelID = game.iD;
				diamondList.Add(hardCoin);	
			}

			levelElem.transform.GetComponent<SpriteRenderer>().sprite 				= sprite_published;
			levelElem.transform.Find("Circle").gameObject.SetActive(true);
		}
		else
		{
			levelElem.transform.GetComponent<SpriteRenderer>().sprite 				= sprite_saved;
			levelElem.transform.Find("Circle").gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Undoes ShowBulleLevel: re-enables slot colliders, hides the bubble, resets the created
	/// panel, releases the controller's event system and stops and clears every slot's hover
	/// particles.
	/// </summary>
	public void closeBulleLevel()
	{
		Singleton<SoundManager>.Instance.PlaySound(Singleton<MusicManager>.Instance.sfxClose, transform.position);
		UpdateColliders(true);
		bulleLevel.SetActive 							(false);
		bulleLevelCreatedPanel.GetComponent<BubbleLevelCreated>().Reset();
		popUpDetailIsOpen 								= false;
		Singleton<ControllerSystem>.Instance.SetEvtSys	(null);
		Singleton<ControllerSystem>.Instance.ChangeState(true);

		for(int i = 0; i < gridPoint.Count; ++i)
		{
			gridPoint [i].GetComponent<LevelElement>().hoverParticle.Stop();
			gridPoint [i].GetComponent<LevelElement>().hoverParticle.Clear();
		}
	}

	/// <summary>
	/// For Created, if the selected level has pending pickups, they are collected instead and the
	/// bubble stays hidden. Otherwise the created panel is filled in and the bubble is positioned.
	/// When levelData is given, LevelElement.selectedElement must be a slot holding a level.
	/// </summary>
	public void ShowBulleLevel(BulleLevelMode mode, Vector3 pos, LevelData levelData = null, int availableAtLevel = -1, bool isInTuto = false)
	{
		// The coroutine rebuilds the layout at end of frame, after the panel toggles below have
		// taken effect.
		StartCoroutine(refreshLayout(publishedPanel.transform.parent.GetComponent<RectTransform>()));
		float publishDiff = 0;
		bool collecting = false;
		bulleLevel.SetActive							(true);
		// Slot colliders stay off while the bubble is open; closeBulleLevel and the collecting
		// branch turn them back on.
		UpdateColliders(false);
		// All four panels are hidden first, so at most one is visible after the switch.
		bulleLevelEmptyPanel.SetActive 					(false);
		bulleLevelBlockedPanel.SetActive 				(false);
		bulleLevelCreatedPanel.SetActive 				(false);
		bulleLevelBuyablePanel.SetActive 				(false);

		switch(mode) 
		{
			case BulleLevelMode.Empty:
				{
					bulleLevelEmptyPanel.SetActive 			(true);
					Singleton<ControllerSystem>.Instance.SetBulleLevelMode(btnEmptyNew);
					currentBubble							= bulleLevelEmptyPanel;
				}
				break;
			case BulleLevelMode.Blocked:
				{
					bulleLevelBlockedPanel.SetActive 		(true);
					Singleton<ControllerSystem>.Instance.SetBulleLevelMode(null);
					currentBubble							= bulleLevelBlockedPanel;
				}
				break;
			case BulleLevelMode.Buyable:
				{
					bulleLevelBuyablePanel.GetComponentInChildren<BuySlot>(true).InitializeCost();
					bulleLevelBuyablePanel.SetActive 		(true);
					Singleton<ControllerSystem>.Instance.SetBulleLevelMode(btnBuyable);
					currentBubble							= bulleLevelBuyablePanel;
				}
				break;
			default:
				{
					if(levelData != null)
					{
						// Pickups are matched by the selected element's level id, not by
						// levelData's, so both must refer to the same level.
						List<CurrencyFloatingComponent> currentLevelCoins = coinsList.FindAll(x => x.levelID == LevelElement.selectedElement.GetComponent<LevelElement>().levelData.iD);
						List<CurrencyFloatingComponent> currentLevelDiamonds = diamondList.FindAll(x => x.levelID == LevelElement.selectedElement.GetComponent<LevelElement>().levelData.iD);
						if(currentLevelCoins.Count > 0 || currentLevelDiamonds.Count > 0)
						{
							collecting = true;
							bulleLevel.SetActive 			(false);
							// Collecting bypasses the bubble entirely: it stays hidden, colliders
							// come back on and the method returns before positioning.
							Main.CollectLoot(levelData.iD);
							CollectLootAnim();
							UpdateColliders(true);
							instance.popUpDetailIsOpen = false;
						}
						else
						{
							// publishDiff lifts the bubble by part of the saved sprite's pixel
							// height: a quarter for saved levels and half for published ones. E.g.
							// a 200-pixel sprite gives 50 or 100.
							if(!levelData.published)
								publishDiff = sprite_saved.rect.height * 0.25f;
							else 
								publishDiff = sprite_saved.rect.height * 0.5f;
							
							btnShare.SetActive(levelData.published);
							numberPlays.SetActive(levelData.published);
							grade.gameObject.SetActive(levelData.published);
							publishedPanel.SetActive(levelData.published);
							Singleton<ControllerSystem>.Instance.SetEditPublished(levelData.published, btnNew, btnEdit, btnDelete, btnShare);

							// New and Edit take publishedPosY or unpublishedPosY, keeping their x.
							if(levelData.published)
							{
								btnNew.GetComponent<RectTransform>().anchoredPosition = new Vector2(btnNew.GetComponent<RectTransform>().anchoredPosition.x, publishedPosY);
								btnEdit.GetComponent<RectTransform>().anchoredPosition = new Vector2(btnEdit.GetComponent<RectTransform>().anchoredPosition.x, publishedPosY);
							}
							else
							{
								btnNew.GetComponent<RectTransform>().anchoredPosition = new Vector2(btnNew.GetComponent<RectTransform>().anchoredPosition.x, unpublishedPosY);
								btnEdit.GetComponent<RectTransform>().anchoredPosition = new Vector2(btnEdit.GetComponent<RectTransform>().anchoredPosition.x, unpublishedPosY);
							}

							bulleLevelCreatedPanel.SetActive 			(true);
							Singleton<ControllerSystem>.Instance.SetBulleLevelMode(btnEdit);
							currentBubble		= bulleLevelCreatedPanel;
							
							// Popularity is floored to a whole grade, e.g. 3.7 shows as 3.
							grade.changeGrade(Mathf.FloorToInt(levelData.popularity));

							// These two default names are localization terms and get translated;
							// any other name is shown as typed.
							if (levelData.name.CompareTo("unNamed") == 0 || levelData.name.CompareTo("MyFirstLevel") == 0)
								levelName.text = LocalizationManager.GetTermTranslation(levelData.name);
							else
								levelName.text = levelData.name;
							// The date uses the current culture's short date format.
							date.text 					= LocalizationManager.GetTermTranslation("Published the")+" "+levelData.createDate.ToShortDateString();
							nbView.text 				= IntDisplay.separateNumbers(levelData.playsCount);
						}
					}
				}
				break;
		}

		// Nothing is positioned if no panel has been chosen yet (default branch without levelData
		// on the first call) or if loot was just collected.
		if(currentBubble == null || collecting)
			return;

		RectTransform bubbleRect							= bulleLevelPanel.GetComponent<RectTransform>();

		// Puts the panel at pos in world space, then shifts it locally left by 30% of its width
		// and up by the arrow height plus publishDiff.
		bulleLevelPanel.transform.position = pos;
		bulleLevelPanel.transform.localPosition = bulleLevelPanel.transform.localPosition + new Vector3(-(bubbleRect.rect.width * 0.3f), bulleArrowRect.rect.height + publishDiff, 0);
		// The arrow moves under the panel being shown and is centred on its anchor.
		bulleArrowRect.transform.SetParent(currentBubble.transform);
		bulleArrowRect.anchoredPosition = Vector2.zero;
		
		// Parenting to the selected slot and zeroing anchoredPosition snaps the panel onto that
		// slot. Moving it back under bulleLevel keeps that world position, which overrides the
		// pos-based placement above.
		if(LevelElement.selectedElement != null)
		{
			bulleLevelPanel.transform.SetParent(LevelElement.selectedElement.transform);
			bubbleRect.anchoredPosition = new Vector2(0,0);
			bubbleRect.transform.SetParent(bulleLevel.transform);
		}

		// Every case moves the panel left by 30% of its width. Slots 6–8 rise by a quarter of
		// publishDiff. Slots 0–2 drop by 0.8 publishDiff if published, otherwise by 1.25 panel
		// heights. Other slots rise a quarter panel height if published, or drop 5% if not.
		if(LevelElement.selectedElement == gridPoint[6] 
		   || LevelElement.selectedElement == gridPoint[7] 
		   || LevelElement.selectedElement == gridPoint[8])
		{
			if(levelData != null && levelData.published)
				bubbleRect.anchoredPosition = new Vector2(bubbleRect.anchoredPosition.x - bubbleRect.sizeDelta.x * 0.3f, bubbleRect.anchoredPosition.y + publishDiff * 0.25f);
			else
				bubbleRect.anchoredPosition = new Vector2(bubbleRect.anchoredPosition.x - bubbleRect.sizeDelta.x * 0.3f, bubbleRect.anchoredPosition.y + publishDiff * 0.25f);
		}
		else if(LevelElement.selectedElement == gridPoint[0] 
		        || LevelElement.selectedElement == gridPoint[1] 
		        || LevelElement.selectedElement == gridPoint[2])
		{
			if(levelData != null && levelData.published)
				bubbleRect.anchoredPosition = new Vector2(bubbleRect.anchoredPosition.x - bubbleRect.sizeDelta.x * 0.3f, bubbleRect.anchoredPosition.y - publishDiff * 0.8f);
			else
				bubbleRect.anchoredPosition = new Vector2(bubbleRect.anchoredPosition.x - bubbleRect.sizeDelta.x * 0.3f, bubbleRect.anchoredPosition.y - bubbleRect.sizeDelta.y * 1.25f);
		}
		else
		{
			if(levelData != null && levelData.published)
				bubbleRect.anchoredPosition = new Vector2(bubbleRect.anchoredPosition.x - bubbleRect.sizeDelta.x * 0.3f, bubbleRect.anchoredPosition.y + bubbleRect.sizeDelta.y * 0.25f);
			else
				bubbleRect.anchoredPosition = new Vector2(bubbleRect.anchoredPosition.x - bubbleRect.sizeDelta.x * 0.3f, bubbleRect.anchoredPosition.y - bubbleRect.sizeDelta.y * 0.05f);
		}

		Singleton<SoundManager>.Instance.PlaySound(Singleton<MusicManager>.Instance.sfxClick, transform.position);
		// In the tutorial the New button and bulleLevel's first child are hidden, which also
		// disables OnClickDeleteLevel.
		btnNew.SetActive (!isInTuto);
		bulleLevel.transform.GetChild (0).gameObject.SetActive (!isInTuto);
	}

	/// <summary>
	/// Waits for end of frame, then forces layout rebuilds on rect and its four nearest ancestors,
	/// innermost first. rect must have four RectTransform ancestors.
	/// </summary>
	public IEnumerator refreshLayout(RectTransform rect)
	{
		yield return new WaitForEndOfFrame();
		LayoutRebuilder.ForceRebuildLayoutImmediate(rect);
		LayoutRebuilder.ForceRebuildLayoutImmediate(rect.parent.GetComponent<RectTransform>());
		LayoutRebuilder.ForceRebuildLayoutImmediate(rect.parent.parent.GetComponent<RectTransform>());
		LayoutRebuilder.ForceRebuildLayoutImmediate(rect.parent.parent.parent.GetComponent<RectTransform>());
		LayoutRebuilder.ForceRebuildLayoutImmediate(rect.parent.parent.parent.parent.GetComponent<RectTransform>());
	}
	
	/// <summary>
	/// Passes the selected level's coins and diamonds, their fly-to targets and both full lists to
	/// the static CurrencyFloatingComponent.CollectLootAnim.
	/// </summary>
	public void CollectLootAnim()
	{
		List<CurrencyFloatingComponent> currentLevelCoins = coinsList.FindAll(x => x.levelID == LevelElement.selectedElement.GetComponent<LevelElement>().levelData.iD);
		List<CurrencyFloatingComponent> currentLevelDiamonds = diamondList.FindAll(x => x.levelID == LevelElement.selectedElement.GetComponent<LevelElement>().levelData.iD);
		CurrencyFloatingComponent.CollectLootAnim(currentLevelCoins, currentLevelDiamonds, coinTarget, diamondTarget, coinsList, diamondList);
	}

	void GameCreateSaveInventory(List<LevelObjectInstance> val_levelObjectInstance) 
	{
	}

	/// <summary>
	/// Opens the create-level popup and hands its object to the controller.
	/// </summary>
	public void askForNewGame()
	{
		PopupManager.instance.OpenPersonalPopin(popupCreateNewLevel, false);
		Singleton<ControllerSystem>.Instance.SetNew(popupCreateNewLevel.gameObject);
	}

	public void createGame()
	{
		AnalyticsCustom.sendEvent ("EditMode", "CreateLevel", string.Empty, -1, null);
		StartCoroutine (createGameAnim ());
	}

	/// <summary>
	/// Blocks the UI and shrinks the selected slot to zero over 0.3 s, with an explosion and a
	/// sound. It then swaps in the saved sprite and grows the slot back over 0.5 s. The 0.7 s wait
	/// ends 0.2 s after that growth, and creation starts only then.
	/// </summary>
	IEnumerator createGameAnim()
	{
		Loader.blocUI();
		// The restore scale is read from gridPoint[0], not from the selected slot, and z is
		// restored to 1.
		float sizeX 				= gridPoint[0].transform.localScale.x;
		float sizeY 				= gridPoint[0].transform.localScale.y;
		GameObject pointSelected 	= LevelElement.selectedElement;
		pointSelected.GetComponent<Animation>().enabled = false;
		iTween.ScaleTo(pointSelected, iTween.Hash("x",0,"y",0,"z",0 ,"time", 0.3,"easetype", iTween.EaseType.easeOutBack));
		GameObject explo 			= Instantiate(airExplosion);
		explo.transform.position 	= pointSelected.transform.position;
		Singleton<SoundManager>.Instance.PlaySound (sfxCreateGame, transform.position);
		yield return new WaitForSeconds(0.3f);
		pointSelected.GetComponent<SpriteRenderer>().sprite = sprite_saved;
		iTween.ScaleTo(pointSelected, iTween.Hash("x",sizeX,"y",sizeY, "z",1 ,"time", 0.5,"easetype", iTween.EaseType.easeOutBack));
		yield return new WaitForSeconds(0.7f);



		Loader.Enable();
		// One-based, e.g. gridPoint[4] gives 5. It is kept in a field because LevelCreate reads it
		// at the end of the callback chain.
		mapIndex = gridPoint.IndexOf(LevelElement.selectedElement) + 1;
		// A level already bound here with the same mapIndex is deleted on the server first.
		// Otherwise creation continues directly, with true standing in as non-null server data.
		if(LevelElement.selectedElement.GetComponent<LevelElement>().levelData != null && LevelElement.selectedElement.GetComponent<LevelElement>().levelData.mapIndex == mapIndex)
		{
			Debug.Log("Delete level : " 
					  		   					    + LevelElement.selectedElement.GetComponent<LevelElement>().levelData.iD);
			ApiConnection.LevelDelete(LevelElement.selectedElement.GetComponent<LevelElement>().levelData.iD, CallbackCreateGame);
		}
		else
		{
			CallbackCreateGame(true);
		}
	}

	/// <summary>
	/// One-based slot index carried from createGameAnim to LevelCreate.
	/// </summary>
	int mapIndex;
	
	/// <summary>
	/// Null server data hides the loader and stops. Anything else reloads the profile, after which
	/// LevelCreate runs.
	/// </summary>
	private void CallbackCreateGame(object val_dataFromServer, int errorCode = -1)
	{
		if(val_dataFromServer == null)
		{
			Loader.Disable();
			return;
		}
		Main.LoadProfile(LevelCreate);
	}
	/// <summary>
	/// Builds a fresh level with the current universe, the localized "Untitled" name and the stored
	/// mapIndex. It records the slot, switches the controller to edit state and hands off to
	/// Main.Create.
	/// </summary>
	private void LevelCreate(object val_data)
	{
		if(val_data == null)
		{
			Loader.Disable();
			return;
		}
		
		Settings.levelData = new LevelData()
		{
			universe = (int)Settings.universe,
			name = LocalizationManager.GetTermTranslation("Untitled"),
			mapIndex = mapIndex,
		};

		Settings.gridElemSelected = mapIndex;
		Singleton<ControllerSystem>.Instance.ChangeState(ControllerSystem.State.Edit, true);
		Main.Create();
	}

	/// <summary>
	/// Shows the loader and reloads the profile; LevelLoad then opens the editor.
	/// </summary>
	public void editGame()
	{
		AnalyticsCustom.sendEvent ("EditMode", "EditLevel", string.Empty, -1, null);
		Loader.Enable();
		Main.LoadProfile(LevelLoad);
	}
	
	/// <summary>
	/// With a tutorial manager present, the tutorial takes over instead of opening the selected
	/// level.
	/// </summary>
	private void LevelLoad(object val_data)
	{
		if(val_data == null)
		{
			Loader.Disable();
			return;
		}
		
		Singleton<ControllerSystem>.Instance.ChangeState(ControllerSystem.State.Edit, true);

		if (TutoCreateManager.instance != null)
		{
			TutoCreateManager.instance.SwitchToTutorialState ();
		}
		else
		{
			LevelElement levelElem = LevelElement.selectedElement.GetComponent<LevelElement>();
			Main.Edit(levelElem.levelData.iD);
		}
	}

	/// <summary>
	/// The share link is built from the selected slot's level id, so that slot must hold a level.
	/// </summary>
	public void OnClickShare()
	{
		string link = Tools.buildShareLink(gridPoint[gridPoint.IndexOf(LevelElement.selectedElement)].GetComponent<LevelElement>().levelData.iD);
		PopupManager.instance.openShareLevelPopup("MenuEdit", link);
	}

	/// <summary>
	/// Each slot must have a BoxCollider2D for this to work.
	/// </summary>
	public void UpdateColliders(bool val)
	{
		for(int i = 0, count = gridPoint.Count; i < count; ++i)
		{
			gridPoint[i].GetComponent<BoxCollider2D>().enabled = val;
		}
	}

	/// <summary>
	/// Shows or hides every spawned coin and diamond.
	/// </summary>
	public void UpdateCoins(bool val)
	{
		foreach(CurrencyFloatingComponent coin in coinsList)
		{
			coin.gameObject.SetActive(val);
		}
		foreach(CurrencyFloatingComponent coin in diamondList)
		{
			coin.gameObject.SetActive(val);
		}
	}

	/// <summary>
	/// Acts only while the New button is active.
	/// </summary>
	public void OnClickDeleteLevel()
	{
		if ( btnNew.activeSelf )
		{
			AnalyticsCustom.sendEvent ("EditMode", "DeleteLevel", string.Empty, -1, null);
			PopupManager.instance.OpenPersonalPopin(popupDeleteLevel, false);
			Singleton<ControllerSystem>.Instance.SetDelete(popupDeleteLevel.gameObject);
		}
	}

	/// <summary>
	/// The level is read before closeBulleLevel runs. The delete request then leads to
	/// ReloadProfileAfterDelete and DeleteLevelCallback.
	/// </summary>
	public void OnConfirmDelete()
	{
		LevelData levelData = LevelElement.selectedElement.GetComponent<LevelElement>().levelData;
		Singleton<ControllerSystem>.Instance.QuitPopup();
		closeBulleLevel();
		ApiConnection.LevelDelete(levelData.iD, ReloadProfileAfterDelete);
		
		Loader.Enable();
	}

	/// <summary>
	/// Reloads the island whatever the server returned.
	/// </summary>
	private void ReloadProfileAfterDelete(object val_dataFromServer, int errorCode = -1)
	{
		Main.LoadIsland(DeleteLevelCallback);
	}

	/// <summary>
	/// Unbinds the level from the selected slot and hides the loader; selectedElement must still be
	/// the slot that was deleted.
	/// </summary>
	public void DeleteLevelCallback(object obj)
	{
		LevelElement.selectedElement.GetComponent<LevelElement>().levelData 	= null;
		          
		Loader.Disable();
	}

	/// <summary>
	/// Destroys every spawned pickup and empties both lists.
	/// </summary>
	void ClearCurrencies()
	{
		int coinCount = coinsList.Count;
		for(int i = 0; i < coinCount; ++i)
		{
			Destroy(coinsList[i].gameObject);
		}
		coinsList.Clear();
		coinCount = diamondList.Count;
		for(int i = 0; i < coinCount; ++i)
		{
			Destroy(diamondList[i].gameObject);
		}
		diamondList.Clear();
	}
}
