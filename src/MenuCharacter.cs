/*
 * Runs the character customization screen. LoadTryOut fills the content grid with one SkinPartUI
 * per customization object, owned ones first, and filterAllButGroup shows one type's items, marks
 * its category tile and wires gamepad navigation. tryOuts begins as a copy of the equipped
 * objects, and switchTryOut swaps the entry of the chosen type and refreshes the tile, preview,
 * label and highlights. Nothing is saved on selection: HideScreen calls KeepTryOut, which sends a
 * request per changed type, and NewCustomizationCorrectlySet applies each reply locally.
 * BuildScreen must run before filtering or switching, since it creates skinParts and tryOuts.
 */
using Renvevo;
using Renvevo.Api;
using I2.Loc;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class MenuCharacter : Singleton<MenuCharacter>
{
    [SerializeField]
    public CharacterCustomizationManager customizationManager;
    public Text username;

    public CharacterToShop popupCharacterToShop;
    public List<Sprite> qualitySprites;

    public Text objectname;
    public GameObject controllerDefaultCategory;
    public ScrollRect scrollRect;
    public Transform content;
    /// <summary>
    /// Rebuilt by LoadTryOut with owned objects first, then the rest of
    /// Main.allCustomizationObjects.
    /// </summary>
    private List<SkinPartUI> skinParts;
    public List<Button> shownSkinPartButtons;
    public GameObject skinPartPrefab;
    public List<SkinPartCategory> categories;
    private SkinPartCategory currentCategory;

    /// <summary>
    /// Holds one entry per object equipped at BuildScreen. switchTryOut only replaces entries, so a
    /// type with nothing equipped at open never gets a try-out.
    /// </summary>
    private List<CustomizationObject> tryOuts;
    /// <summary>
    /// When false, switchObjectName calls flagged as hover leave the label unchanged.
    /// </summary>
    public bool updateTextOnHover;
    public void OpenScreen()
    {
        gameObject.SetActive(true);
        // The profile popup stays hidden while this screen is open, and HideScreen shows it again.
        PopupManager.instance.profil.SetActive(false);
  
        BuildScreen();

        AnalyticsCustom.sendEvent("Customization", "Custo_OpenSection", string.Empty, -1);
    }

    void BuildScreen()
    {
        username.text = PopupManager.instance.profil.GetComponent<MenuProfil>().Username.text;
        
        customizationManager.Initialize();
        LoadTryOut();
        // Must be set before filterAllButGroup, whose UpdateSelectionInList reads tryOuts.
        tryOuts = new List<CustomizationObject>(Main.UserData.equippedCustomizationObjects);
        // Opens on the clothes category, which GetCategoryIndex maps to tile 0 of categories.
        filterAllButGroup((int)CustomizationType.CLOTHES);
        switchObjectName(categories[GetCategoryIndex((int)CustomizationType.CLOTHES)].customizationObject, false);
        StartCoroutine(ResetScrollbar());
    }

    /// <summary>
    /// Waits until the end of the frame, after this frame's grid changes, then scrolls to the top
    /// (1 is the top of a ScrollRect).
    /// </summary>
    IEnumerator ResetScrollbar()
    {
        yield return new WaitForEndOfFrame();
        scrollRect.verticalNormalizedPosition = 1.0f;
    }

    public void HideScreen()
    {
        gameObject.SetActive(false);
        PopupManager.instance.profil.SetActive(true);
        // Choices are committed here, on close, not on each selection.
        KeepTryOut();
    }
    public void Update()
    {
        Singleton<ControllerSystem>.Instance.CustomizationAutoClick(categories);
    }

    public void switchTryOut(CustomizationObject newCustomizationObject)
    {

        for (int i = 0, nbTryOutsCategories = tryOuts.Count; i < nbTryOutsCategories; i++)
        {
            // Replaces the try-out of the same type, then refreshes the category tile whose object
            // has that type so it shows the new choice.
            if (tryOuts[i].type == newCustomizationObject.type)
            {
                tryOuts[i] = newCustomizationObject;
                for(int catIndex=0, catCount=categories.Count; catIndex< catCount; catIndex++)
                {
                    if(categories[catIndex].customizationObject != null && categories[catIndex].customizationObject.type == newCustomizationObject.type)
                    {
                        // Quality starts at 1, so quality 2 picks qualitySprites[1].
                        categories[catIndex].Initialize(newCustomizationObject, qualitySprites[newCustomizationObject.quality-1]);
                        break;
                    }
                }
            }
        }

        // Runs even when no try-out had this type, so the preview can show an object that
        // KeepTryOut will not send.
        customizationManager.SwitchSkinPart(newCustomizationObject);

        switchObjectName(newCustomizationObject, false);

        UpdateSelectionInList();
    }

    public void switchObjectName(CustomizationObject customisationObject, bool comesFromHover = false)
    {
        if (!comesFromHover || updateTextOnHover)
        {
            objectname.text = LocalizationManager.GetTermTranslation(customisationObject.localizationKey);
        }
    }

    public void LoadTryOut()
    {
        List<CustomizationObject> customizationObjectsCopy = new List<CustomizationObject>(Main.allCustomizationObjects);
        List<CustomizationObject> possessedCustomizationObjects = new List<CustomizationObject>(Main.UserData.customizationObjects);
        List<CustomizationObject> equippedCustomizationObjects = new List<CustomizationObject>(Main.UserData.equippedCustomizationObjects);

        for (int catIndex = 0, count = categories.Count; catIndex < count; catIndex++)
        {
            // Each category index needs an equipped object whose type maps to it through
            // GetCategoryIndex; otherwise equippedObject is null when its quality is read.
            CustomizationObject equippedObject = equippedCustomizationObjects.Find(x => GetCategoryIndex(x.type) == catIndex);
            categories[catIndex].Initialize(equippedObject, qualitySprites[equippedObject.quality-1]);
        }

        if (skinParts == null)
        {
            skinParts = new List<SkinPartUI>();
        }
        // Old items are destroyed before new ones are made, so repeated calls do not stack
        // duplicates in content.
        for (int i = 0, skinPartsCount = skinParts.Count; i < skinPartsCount; i++)
        {
            Destroy(skinParts[i].gameObject);
        }
        skinParts.Clear();

        int possessedCustomizationObjectsCount = possessedCustomizationObjects.Count;
        for (int i = 0; i < possessedCustomizationObjectsCount; i++)
        {
            SkinPartUI skinPart = Instantiate(skinPartPrefab, content).GetComponent<SkinPartUI>();
            // Owned items get the possessed flag, plus an equipped flag taken from the equipped
            // list.
            skinPart.Initialize(possessedCustomizationObjects[i], this, qualitySprites[possessedCustomizationObjects[i].quality-1], true, equippedCustomizationObjects.Contains(possessedCustomizationObjects[i]));
            skinParts.Add(skinPart);
            // Removes the owned object from the copy by name, leaving only unowned objects for the
            // next loop. An owned name missing from the copy gives index -1, and RemoveAt throws.
            customizationObjectsCopy.RemoveAt(customizationObjectsCopy.FindIndex(x => x.name == possessedCustomizationObjects[i].name));
        }

        int customizationObjectsCopyCount = customizationObjectsCopy.Count;
        for (int i = 0;  i < customizationObjectsCopyCount; i++)
        {
            SkinPartUI skinPart = Instantiate(skinPartPrefab, content).GetComponent<SkinPartUI>();
            // Unowned items are shown as neither possessed nor equipped.
            skinPart.Initialize(customizationObjectsCopy[i], this, qualitySprites[customizationObjectsCopy[i].quality- 1], false, false);
            skinParts.Add(skinPart);
        }

    }

    public void filterAllButGroup(int spriteGroup)
    {
        if(shownSkinPartButtons == null)
        {
            shownSkinPartButtons = new List<Button>();
        }
        // The list is refilled in grid order, which SetNavigationForCurrentFilter relies on for
        // its row and column maths.
        shownSkinPartButtons.Clear();
        for (int i = 0, skinPartsCount = skinParts.Count; i < skinPartsCount; i++)
        {
            if (skinParts[i].customizationObject.type == spriteGroup)
            {
                skinParts[i].gameObject.SetActive(true);
                shownSkinPartButtons.Add(skinParts[i].GetComponent<Button>());
            }
            else
            {
                skinParts[i].gameObject.SetActive(false);
            }
        }

        // Sets currentCategory, which the next two calls read, so it must come first.
        SetCategorySelection(spriteGroup);
        switchObjectName(currentCategory.customizationObject);
        SetNavigationForCurrentFilter();
        UpdateSelectionInList();
        StartCoroutine(ResetScrollbar());
    }

    public void KeepTryOut()
    {
        int nbTryOutsCategories = tryOuts.Count;
        for (int i = 0; i < nbTryOutsCategories; i++)
        {
            //If they are all same no action to prevent additionnal api calls
            if (Main.UserData.equippedCustomizationObjects.Contains(tryOuts[i]))
            {
                continue;
            }
            // Finds the equipped object of the same type so the request can name both the new id
            // and the replaced id. A type with nothing equipped is skipped.
            CustomizationObject CustomizationEquippedFromTryOutType = Main.UserData.equippedCustomizationObjects.Find(x => x.type == tryOuts[i].type);
            if (CustomizationEquippedFromTryOutType != null)
            {
                // The local equipped list changes only when NewCustomizationCorrectlySet runs on
                // the reply.
                ApiConnection.UserSetCustomization(tryOuts[i].id, CustomizationEquippedFromTryOutType.id, NewCustomizationCorrectlySet);
            }
        }
    }
    /// <summary>
    /// idNew is unboxed to int and looked up among owned objects; an id that is not owned changes
    /// nothing. errorCode is not read.
    /// </summary>
    public void NewCustomizationCorrectlySet(object idNew, int errorCode = -1)
    {
        CustomizationObject newCustomizationObject = Main.UserData.customizationObjects.Find(x => x.id == (int)idNew);
        if (newCustomizationObject == null)
            return;

        // Removing every equipped object of that type before adding keeps a single equipped object
        // per type.
        Main.UserData.equippedCustomizationObjects.RemoveAll(x => x.type == newCustomizationObject.type);
        Main.UserData.equippedCustomizationObjects.Add(newCustomizationObject);

        CharacterCustomizationManager.InitializeAll();
    }
    /// <summary>
    /// activeSelf checks only the screen's own flag, not whether its parents are active.
    /// </summary>
    public static bool IsVisible()
    {
        return Singleton<MenuCharacter>.Instance != null &&
                Singleton<MenuCharacter>.Instance.gameObject.activeSelf;
    }

    public void SetCategorySelection(int spriteGroup)
    {
        for (int catIndex = 0, count = categories.Count; catIndex < count; catIndex++)
        {
            // If no tile has this type, currentCategory keeps its earlier value.
            bool isSelectedCat = categories[catIndex].customizationObject.type == spriteGroup;
            categories[catIndex].ToggleSelection(isSelectedCat);
            if(isSelectedCat)
            {
                currentCategory = categories[catIndex];
            }
        }
    }

    /// <summary>
    /// Builds explicit gamepad links for the shown items, treated as a grid with constraintCount
    /// columns taken from content's GridLayoutGroup.
    /// </summary>
    public void SetNavigationForCurrentFilter()
    {
        Button categoryButton = currentCategory.GetComponent<Button>();
        Navigation categoryNavigation = categoryButton.navigation;
        // With no shown items, the category button's right link stays as it was.
        if (shownSkinPartButtons.Count > 0)
        {
            categoryNavigation.selectOnRight = shownSkinPartButtons[0];
        }
        categoryButton.navigation = categoryNavigation;

        int constraintCount = content.GetComponent<GridLayoutGroup>().constraintCount;
        int shownSkinPartButtonsCount = shownSkinPartButtons.Count;
        for (int i = 0; i < shownSkinPartButtonsCount; i++)
        {
            categoryNavigation = shownSkinPartButtons[i].navigation;
            // Each item starts from the default navigation, so no links from an earlier filter
            // remain.
            categoryNavigation = Navigation.defaultNavigation;
            categoryNavigation.mode = Navigation.Mode.Explicit;

            //Horizontal
            if (i % constraintCount == 0)
            {
                // Items in the first column link left back to the category button.
                categoryNavigation.selectOnLeft = categoryButton;
            }
            else
            {
                categoryNavigation.selectOnLeft = shownSkinPartButtons[i - 1];
            }

            if (i < shownSkinPartButtonsCount - 1)
            {
                categoryNavigation.selectOnRight = shownSkinPartButtons[i + 1];
            }
            else
            {
                // The last item wraps right to the first.
                categoryNavigation.selectOnRight = shownSkinPartButtons[0];
            }

            //Vertical
            if (i >= constraintCount)
            {
                // Worked example with 7 items in 3 columns (rows 0-2, 3-5, 6): items 3 to 6 go up
                // to i-3.
                categoryNavigation.selectOnUp = shownSkinPartButtons[i - constraintCount];
            }
            else if (i <= ((shownSkinPartButtonsCount - 1) % (constraintCount)))
            {
                int nbFullLine = (shownSkinPartButtonsCount - 1) / constraintCount;
                // Top-row items whose column reaches the last row wrap up to its bottom. With 7
                // items, (7-1)%3 = 0, so item 0 goes up to 0+3*2 = 6.
                categoryNavigation.selectOnUp = shownSkinPartButtons[i + constraintCount * nbFullLine];
            }
            else if (i < (shownSkinPartButtonsCount - constraintCount))
            {
                // Other top-row items go up to the last item, so items 1 and 2 go to 6.
                categoryNavigation.selectOnUp = shownSkinPartButtons[shownSkinPartButtonsCount - 1];
            }


            if (i < (shownSkinPartButtonsCount - constraintCount))
            {
                // Goes down to the item below when there is one: 0 to 3, 1 to 4, 2 to 5, 3 to 6.
                categoryNavigation.selectOnDown = shownSkinPartButtons[i + constraintCount];
            }
            else if (i / constraintCount < shownSkinPartButtonsCount / constraintCount)
            {
                // Items on a full row with nothing below go down to the last item: 4 and 5 (row 1,
                // which is less than 7/3 = 2) go to 6.
                categoryNavigation.selectOnDown = shownSkinPartButtons[shownSkinPartButtonsCount - 1];
            }
            else if (i >= constraintCount)
            {
                // Items on the last partial row wrap down to the top of their column, so 6 goes to
                // 6%3 = 0.
                categoryNavigation.selectOnDown = shownSkinPartButtons[i % constraintCount];
            }

            shownSkinPartButtons[i].navigation = categoryNavigation;
        }
    }


    /// <summary>
    /// Maps a type to its tile in categories: clothes 0, accessories 1, ear 2, eye 3. Other types
    /// give -1 and match no tile.
    /// </summary>
    int GetCategoryIndex(int type)
    {
        switch (type)
        {
            case (int)CustomizationType.ACCESSORIES:
                return 1;
            case (int)CustomizationType.CLOTHES:
                return 0;
            case (int)CustomizationType.EAR:
                return 2;
            case (int)CustomizationType.EYE:
                return 3;
            default:
                return -1;
        }
    }

    void UpdateSelectionInList()
    {
        int skinPartsCount = skinParts.Count;
        for (int i = 0; i < skinPartsCount; i++)
        {
            // Matches by id, so an item is highlighted when any try-out has its id.
            if (tryOuts.FindIndex(x => x.id == skinParts[i].customizationObject.id) != -1)
            {
                skinParts[i].backgroundSelected.SetActive(true);
            }
            else
            {
                skinParts[i].backgroundSelected.SetActive(false);
            }
        }
    }


}
