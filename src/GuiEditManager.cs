/*
 * Drives the level editor's screen interface: the build category panel, the sliding inspector, the
 * tool halo shown around a selected object, the gravity switch, the value fields, publish feedback
 * and screenshot mode. Awake stores the singleton, and Start runs InitializeLast, which sets which
 * buttons show for the current Settings.state and then cycles through every category so the
 * thumbnail panel ends closed. Selecting an object goes through SelectObject, then
 * HandleRunningCoroutine, which records the scale baseline, then SelectObjectEndOfFrame, which
 * pulses the object and shows the tools; ResetScale undoes the pulse. Value buttons write to
 * LevelEditor.LevelObjectInstance and then show the value the instance now holds.
 */
using UnityEngine;
using UnityEngine.UI;

using System.Collections;
using System.Collections.Generic;
using System.Linq;
using MoreMountains.CorgiEngine;
using System;
using MaterialUI;
using Renvevo;
using Renvevo.Level;
using Renvevo.Utilities;
using I2.Loc;

public class GuiEditManager : MonoBehaviour
{
    /// <summary>
    /// Assigned in Awake. Static helpers such as CreateDustVFX read it, so they only work while a
    /// manager exists.
    /// </summary>
    public static GuiEditManager Instance { get; private set; }
    #region Variables
    #region Editor
    [Header("Builder")]
    public GameObject btnClose;

    public GameObject PanelThumbnail;
    public ScrollRect scrollThumbnail;
    public GameObject contentObject;
    public GameObject contentBonus;
    public GameObject contentIA;
    public GameObject contentTile;
    public GameObject contentLogic;
    public GameObject contentLesson;
    public GameObject contentCreation;
    public GameObject gravityContainer;


    /// <summary>
    /// Last category opened by OnClickOnCategory. Clicking that same category again while the panel
    /// is open can close the panel.
    /// </summary>
    public BrickType categoryOpened;

    public Image btnTileModeOne;
    public Image btnTileModeNine;
    public Image btnEraserTileModeOne;
    public Image btnEraserTileModeNine;

    public Sprite btnLayerFront;
    public Sprite btnLayerBack;

    /// <summary>
    /// Flipped by onClickBuild. InitializeLast sets it to true just before calling onClickBuild, so
    /// it ends false with the category row hidden.
    /// </summary>
    public bool isBuildMenuOpen;
    /// <summary>
    /// True when the selected object is on the front layer. UpdateLayerButton flips it and
    /// ResetLayerButton sets it from the object's layer name.
    /// </summary>
    public bool layerIsFront;

    public GameObject panelPreviewPrefab;
    public GameObject textPreviewPrefab;

    public GameObject prefabParticleCreation;

    public GameObject publishFeedBack;
    /// <summary>
    /// Index 0 is the unpublished look and index 1 the published look, as used by InitializeLast
    /// and onGamePublished.
    /// </summary>
    public Sprite[] publishImage;
    /// <summary>
    /// Localization term keys, indexed like publishImage, passed to
    /// LocalizationManager.GetTermTranslation.
    /// </summary>
    public string[] publishText;

    public Color[] rarityColor;

    [HideInInspector]
    public List<ThumbnailData> customThumbnail = new List<ThumbnailData>();

	[Space(10)]
	[Header("Inspector")]
    public GameObject inspectorPanel;
    public Text insp_title;
    public GameObject dock;
    public GameObject values;
    public InputField insp_codeField;
    public GameObject insp_closeBtn;
    public GameObject doc_fonction;
    public GameObject doc_categories;


    public GameObject fonctionsCat;
    public GameObject controlCat;
    public GameObject conditionCat;
    public GameObject operationCat;
    public GameObject soundCat;
    public GameObject unitCat;

    public Transform targetLeft;
    public Transform targetRight;
    public VectorImage iconGravityEnable;
    public VectorImage iconGravityDisable;
    public Transform gravityTransform;
    public Image imageGravityDisable;
    public float speedAnimGravityButton;
    public GameObject panelBlockEdit;

    public GameObject codeTrash;

    public Text categoryTextSelected;

	[Space(10)]
	[Header("Tools")]
	public GameObject toolsPanel;
    public GameObject moveButton;
    public GameObject flipButton;
    public GameObject rotateButton;
    public GameObject deleteButton;
    public GameObject programButton;
    public GameObject layerButton;
    public GameObject duplicateButton;
    public GameObject expandButton;
    public GameObject reduceButton;
    public GameObject ghostButton;

    public GameObject toggleCanMove;
    public GameObject toggleCanFlip;
    public GameObject toggleCanRotate;
    public GameObject toggleCanDelete;
    public GameObject toggleCanProgram;
    public GameObject toggleCanSetLayer;
    public GameObject toggleCanDuplicate;

    public GameObject inspectorOpen;
    public GameObject inspectorClose;

    public GameObject editBtn;

    public Vector3 toolsRelativePos; // relative position of the halo

    public GameObject hoverText;
    public GameObject hoverThumbnailText;
    public GameObject hoverToolsText;
    public GameObject hoverToolsExpandText;

	#endregion
	
	[Space(10)]
	[Header("UI")]
    public MovePanel gradePanel;
    public GameObject hud;
    public Canvas ui;
    public Animator lateralBarAnim;
    public GameObject buildCanvas;
    public GameObject btn_publish;
    public GameObject btn_centerCam;
    public GameObject btn_tools;
    public GameObject btnEraser;
    public GameObject btn_code;

    public GameObject btn_LD_TILE;
    public GameObject btn_LD_DECO;
    public GameObject btn_LD_BONUS;
    public GameObject btn_LD_IA;
    public GameObject btn_Custom;

    public GameObject btnChangeTheme;
    public Image btn_layerFront;
    public Image btn_layerBack;
    public List<Sprite> themeSprite;
    public Image iconTheme;

    public GameObject zoneCodeBlock;
    public GameObject zoneLockedCodeBlock;
    public GameObject btnShop;

    public GameObject redCross;

    public GameObject arrowDir;
    public GameObject btnTrash;


	[Space(10)]
	[Header("Publish")]
    public MovePanel publishPanel;
    public MovePanel levelEndPanel;
    public MovePanel publishAskPlayPanel;
    public Text linkButton;
    public Button shareButton;


	[Space(10)]
	[Header("In Game Menu")]
    public GameObject ToolsButton;
    public GameObject CategoryButtons;


	[Space(10)]
	[Header("Block Help Panel")]
    public GameObject helpPanel; // block help panel which helps player to use block properly


    [Space(10)]
    // Block Values
    public InputField health;
    public Text moveSpeed;
    public Slider moveSpeedSlider;
    public Text fireSpeed;
    public Slider fireSpeedSlider;
    public bool gravity;
    public Text nameObject;

    [Space(10)]
    // Naviguation Zone
    public Button btnForward; // iteration button to move forward into each block's property
    public Button btnBackward; // iteration button to move backward into each block's property

    [Space(10)]
    public GameObject lateralBar;
    public GameObject lateralBarQuitBtn;

    public GameObject btnGoToPlay; // go to game

    public GameObject btnTakeScreenshot;
    public GameObject background;
    public GameObject screenshotBackground;
    public GameObject gridDisplay;

	#region AventureModeEdit

	[Space(10)]
	[Header("AventureModeEdit")]
    public GameObject starsContainer;
    public Sprite starEmpty;
    public Sprite starFull;
    public List<Image> stars;
    public Text nbBlocsText;

    int nbBlocs3Stars, nbBlocs2Stars;

	#endregion

	[Header("Sound")]
    public AudioClip sfxSelect;
    public GameObject saveLoader;


	[Space(10)]
	[Header("Mobile")]
    public Vector2 mobileToolScale;
    public Vector2 mobileLateralBarScale;
    public Vector2 mobileLateralBarPos;
    public Vector2 mobileLateralBarQuitBtnPos;
    public Vector2 mobileThumbnailPanelScale;
    public Vector2 mobileThumbnailPanelPos;
    public Vector2 mobileToolInspectOpenPos;
    public Vector2 mobileToolExpandPos;



	[Space(50)]

	public bool takingScreenshot;

	public bool mouseOnPreviewThumbnailScreen; // is the pointer on the Preview pref pannel
    public bool mouseOnTrash;  // is the pointer on the trash pannel

	[HideInInspector]
	public bool isInScreenshot; // state when displaying the screenshot monochrome scene
	[HideInInspector]
	public float startScaleObj;



    #endregion
    #region Private Variables
    /// <summary>
    /// Handle of the running selection pulse, kept so ResetScale can stop it before restoring the
    /// scale.
    /// </summary>
    Coroutine currentCoroutineScaleObj = null;
    /// <summary>
    /// Object whose scale startScaleObj describes. It is compared on each selection to decide
    /// whether a new baseline is needed.
    /// </summary>
    LevelObjectInstance currentObj = null;
    #endregion

    #region Methods
    void Awake()
    {
        // Each new manager replaces the previous static reference.
        Instance = this;
    }

    // Use this for initialization
    void Start()
    {
        // All screen setup happens here rather than in Awake.
        InitializeLast();
    }

    private void Update()
    {

		// Undo and redo fire only while no mouse button is held, so Ctrl during a click or drag
		// does not step the history. If Z and Y are pressed in the same frame, Z wins.
		if (IsPressingCtrl() && !Input.GetMouseButton(0) && !Input.GetMouseButton(1))
		{
			// Undo Redo 
			if (Input.GetKeyDown (KeyCode.Z))
				LevelEditor.MemoryBackward ();
			else if (Input.GetKeyDown (KeyCode.Y))
				LevelEditor.MemoryForward ();
		}
    }


    /// <summary>
    /// Either Control key or either Command key counts, so the same shortcuts work with Command on
    /// macOS.
    /// </summary>
    public bool IsPressingCtrl()
    {
        return Input.GetKey(KeyCode.LeftControl) || Input.GetKey(KeyCode.RightControl)
                || Input.GetKey(KeyCode.LeftCommand) || Input.GetKey(KeyCode.RightCommand);
    }
	/// <summary>
	/// Waits for the end of the frame so that UI changes made during this frame are in place before
	/// the layout is rebuilt.
	/// </summary>
	public IEnumerator updateCodeLayoutAfterFrame(GameObject target = null)
	{
		yield return new WaitForEndOfFrame ();
		updateCodeLayout (target);
	}

    /// <summary>
    /// Rebuilds every vertical group under target first, then every horizontal group. The default
    /// target is inspectorPanel. ForceRebuildLayoutImmediate recomputes sizes right away instead of
    /// at the next canvas update.
    /// </summary>
    public void updateCodeLayout(GameObject target = null)
    {
        if (target == null)
            target = inspectorPanel;
		
		VerticalLayoutGroup[] tabVLayout = target.GetComponentsInChildren<VerticalLayoutGroup>();
		foreach (VerticalLayoutGroup vLayout in tabVLayout)
		{
			LayoutRebuilder.ForceRebuildLayoutImmediate(vLayout.GetComponent<RectTransform>());
		}
		HorizontalLayoutGroup[] tabHLayout = target.GetComponentsInChildren<HorizontalLayoutGroup>();
		foreach (HorizontalLayoutGroup hLayout in tabHLayout)
		{
			LayoutRebuilder.ForceRebuildLayoutImmediate(hLayout.GetComponent<RectTransform>());
		}
    }

    /// <summary>
    /// Rebuilds a code block and then climbs to its enclosing blocks so that size changes reach the
    /// outer blocks. Each recursive call checks its own parent again, so the climb goes on until an
    /// ancestor's parent is neither "next", "child" nor a Slot. The parent hop counts (2; 2 and 4;
    /// 3, 5 and 6) depend on the fixed nesting of the block prefabs. Target must have a parent,
    /// because its parent is read straight away.
    /// </summary>
    public void updateBlocProgLayout(GameObject target)
    {
        LayoutRebuilder.ForceRebuildLayoutImmediate(target.GetComponent<RectTransform>());
        if (target.transform.parent.gameObject.name == "next")
        {
            updateBlocProgLayout(target.transform.parent.parent.gameObject);
        }
        else if (target.transform.parent.gameObject.name == "child")
        {
            updateBlocProgLayout(target.transform.parent.parent.gameObject);
            updateBlocProgLayout(target.transform.parent.parent.parent.parent.gameObject);
        }
        else if (target.transform.parent.GetComponent<Slot>() != null)
        {
            updateBlocProgLayout(target.transform.parent.parent.parent.gameObject);
            updateBlocProgLayout(target.transform.parent.parent.parent.parent.parent.gameObject);
            updateBlocProgLayout(target.transform.parent.parent.parent.parent.parent.parent.gameObject);
        }
    }

    void InitializeLast()
    {
        // Mobile scaling is applied before any panel is shown or hidden.
        MobileGUIRescale();

        gameObject.SetActive(true);

        BtnForward(false);
        BtnBackward(false);
        // Set to true so that the toggle in onClickBuild leaves the build menu closed.
        isBuildMenuOpen = true;

        hoverText.SetActive(false);
        hoverToolsText.SetActive(false);
        hoverToolsExpandText.SetActive(false);


        onClickBuild();
        unselectObject();
        hideTools();
        PanelThumbnail.gameObject.SetActive(false);

        btnEraserTileModeOne.gameObject.SetActive(false);
        btnEraserTileModeNine.gameObject.SetActive(false);


        fillAllBuildCategory();

        // Publish feedback shows only in Edit state, with image and text chosen from the level's
        // published flag.
        if (Settings.state == Settings.State.Edit)
        {
            publishFeedBack.SetActive(true);
            if (Settings.levelData.published)
            {
                publishFeedBack.GetComponent<Image>().sprite = publishImage[1];
                publishFeedBack.transform.GetChild(0).GetComponent<Text>().text = LocalizationManager.GetTermTranslation(publishText[1]);
            }
            else
            {
                publishFeedBack.GetComponent<Image>().sprite = publishImage[0];
                publishFeedBack.transform.GetChild(0).GetComponent<Text>().text = LocalizationManager.GetTermTranslation(publishText[0]);
            }
        }
        else
        {
            publishFeedBack.SetActive(false);
        }

        // Per-object permission toggles and the edit button show only in God state.
        toggleCanMove.SetActive(Settings.state == Settings.State.God);
        toggleCanFlip.SetActive(Settings.state == Settings.State.God);
        toggleCanRotate.SetActive(Settings.state == Settings.State.God);
        toggleCanDelete.SetActive(Settings.state == Settings.State.God);
        toggleCanProgram.SetActive(Settings.state == Settings.State.God);
        toggleCanSetLayer.SetActive(Settings.state == Settings.State.God);
        toggleCanDuplicate.SetActive(Settings.state == Settings.State.God);

        editBtn.SetActive(Settings.state == Settings.State.God);

        // Shop and custom buttons are hidden in both God and Adventure states.
        btnShop.SetActive(Settings.state != Settings.State.God && Settings.state != Settings.State.Adventure);
        btn_Custom.SetActive(Settings.state != Settings.State.God && Settings.state != Settings.State.Adventure);

        // This branch runs exactly when the state is Adventure.
        if (Settings.state != Settings.State.God && Settings.state == Settings.State.Adventure)
        {
            LevelData ld = Settings.levelData;
            // For a Default adventure, each button follows a flag in the level data. Any other
            // adventure type hides every build button.
            if (ld.adventure.type == LevelData.Adventure.AdventureType.Default)
            {
                btn_centerCam.SetActive(ld.adventure.CenterCamera);
                btn_tools.SetActive(true);
                btnEraser.SetActive(false);
                btn_code.SetActive(ld.adventure.Code);

                btn_LD_IA.SetActive(ld.LD_IA);
                btn_LD_DECO.SetActive(ld.LD_DECO);
                btn_LD_BONUS.SetActive(ld.LD_BONUS);
                btn_LD_TILE.SetActive(ld.LD_TILE);

                // The category row shows when at least one of the four LD flags is set.
                CategoryButtons.SetActive(!(!ld.LD_TILE && !ld.LD_IA && !ld.LD_DECO && !ld.LD_BONUS));

                // With SelectionTools off, every child of toolsPanel is hidden, including the
                // buttons SelectObjectEndOfFrame later re-enables by name.
                if (!ld.adventure.SelectionTools)
                {
                    for (int i = 0; i < toolsPanel.transform.childCount; i++)
                    {
                        toolsPanel.transform.GetChild(i).gameObject.SetActive(false);
                    }
                }
                starsContainer.SetActive(false);

            }
            else
            {
                btn_centerCam.SetActive(false);
                btn_tools.SetActive(false);
                btn_code.SetActive(false);

                btn_LD_IA.SetActive(false);
                btn_LD_DECO.SetActive(false);
                btn_LD_BONUS.SetActive(false);
                btn_LD_TILE.SetActive(false);
                starsContainer.SetActive(false);
            }

            doc_categories.SetActive(true);
            // Shows only the code categories that hold blocks the level still makes available.
            UpdateBlocksCategory();
        }
        else
        {
            // Outside Adventure, every build button shows. Delete, rotate, flip and duplicate then
            // start hidden until an object is selected.
            btn_centerCam.SetActive(true);
            btn_tools.SetActive(true);
            btnEraser.SetActive(true);
            btn_code.SetActive(true);

            btn_LD_IA.SetActive(true);
            btn_LD_DECO.SetActive(true);
            btn_LD_BONUS.SetActive(true);
            btn_LD_TILE.SetActive(true);

            ToolsButton.SetActive(true);
            CategoryButtons.SetActive(true);

            for (int i = 0; i < toolsPanel.transform.childCount; i++)
            {
                toolsPanel.transform.GetChild(i).gameObject.SetActive(true);
            }
            deleteButton.SetActive(false);
            rotateButton.SetActive(false);
            flipButton.SetActive(false);
            programButton.SetActive(true);
            duplicateButton.SetActive(false);

            doc_fonction.SetActive(true);
            doc_categories.SetActive(true);
            starsContainer.SetActive(false);


        }
        // Each category is opened once in turn. The final "close" then hides PanelThumbnail and
        // shows the lateral bar. These strings must match BrickType names, because
        // OnClickOnCategory parses them.
        OnClickOnCategory(BrickType.IA.ToString());
        OnClickOnCategory(BrickType.TILE.ToString());
        OnClickOnCategory(BrickType.OBJECT.ToString());
        OnClickOnCategory(BrickType.BONUS.ToString());
        OnClickOnCategory("close");

        // Sets the thumbnailInit flag on the HorScrollNav of PanelThumbnail's first child.
        PanelThumbnail.transform.GetChild(0).gameObject.GetComponent<HorScrollNav>().thumbnailInit = true;

        fonctionsCat.GetComponent<ScriptCategoryAnim>().onSelectElement();

        // Closes the inspector through LevelEditor with true as the argument.
        LevelEditor.InspectorClose(true);
    }

    /// <summary>
    /// Spawns the creation particle effect. It is parented to target to place it at target's
    /// origin, then moved under parent while keeping its world position, and given unit scale. The
    /// shape radius is half the box diagonal: a 6 by 8 box gives rw 3, rh 4 and radius 5.
    /// </summary>
    public static void CreateDustVFX(Vector2 sizeBox, Transform target, Transform parent)
    {
        GameObject goParticle = Instantiate(Instance.prefabParticleCreation);
        float rw = sizeBox.x * .5f;
        float rh = sizeBox.y * .5f;
        ParticleSystem ps = goParticle.GetComponent<ParticleSystem>();
        ParticleSystem.ShapeModule shape = ps.shape;
        goParticle.transform.SetParent(target);
        goParticle.transform.localPosition = Vector3.zero;
        goParticle.transform.SetParent(parent);
        goParticle.transform.localScale = Vector3.one;
        shape.radius = Mathf.Sqrt(rw * rw + rh * rh);
        ps.Play();
    }

    /// <summary>
    /// Mettre à jour les blocs des catégories en fonction des blocs retirés de l'inventaire
    /// </summary>
    private void UpdateBlocksCategory()
    {
        // Désactiver toutes les catégories
        int nbCategories = doc_categories.transform.childCount;
        // Every category is hidden first. Only those with an available block are turned back on
        // below.
        for (int i = 0; i < nbCategories; i++)
        {
            doc_categories.transform.GetChild(i).gameObject.SetActive(false);
        }

        // Activer les catégories contenant des blocs disponibles (en quantité suffisante)
        int nbBlocs = Settings.levelData.adventure.availableBlocs.Count;
        int enumLength = Enum.GetValues(typeof(BlockName)).Length;
        // Walks BlockName by integer from 0 to the count of values minus one, so only values in
        // that range are checked.
        for (BlockName bn = 0; (int)bn < enumLength; bn++)
        {
            // A block counts only when it is listed with a quantity above zero.
            if (Settings.levelData.adventure.availableBlocs.ContainsKey(bn) && Settings.levelData.adventure.availableBlocs[bn] > 0)
            {
                // The function list is checked first. The continue skips the control list, so a
                // block found in the function list never turns on controlCat.
                if (CheckIsInBlockList(ContentFonction.instance.fonctionsDesc, fonctionsCat, bn))
                {
                    continue;
                }
                if (CheckIsInBlockList(ContentFonction.instance.controlesDesc, controlCat, bn))
                {
                    continue;
                }
            }
        }
        // Operation and condition categories show only when controlCat is showing. Sound and unit
        // categories always show.
        if (controlCat.activeSelf)
        {
            operationCat.SetActive(true);
            conditionCat.SetActive(true);
        }
        soundCat.SetActive(true);
        unitCat.SetActive(true);
    }

    // Vérifie si le block est dans la liste des blocs disponibles et si oui, active la catégory
    private bool CheckIsInBlockList(List<ContentFonction.BlockStruct> blocList, GameObject category, BlockName name)
    {
        for (int k = 0; k < blocList.Count; k++)
        {
            if (blocList[k].name == name)
            {
                category.SetActive(true);
                return true;
            }
        }
        return false;
    }

    public void UpdateNbBlocs()
    {
    }

    /// <summary>
    /// Same close sequence as the end of InitializeLast, but with one category per end of frame.
    /// </summary>
    public IEnumerator closeCategoryAfterOneFrame()
    {
        yield return new WaitForEndOfFrame();
        OnClickOnCategory(BrickType.IA.ToString());
        yield return new WaitForEndOfFrame();
        OnClickOnCategory(BrickType.TILE.ToString());
        yield return new WaitForEndOfFrame();
        OnClickOnCategory(BrickType.OBJECT.ToString());
        yield return new WaitForEndOfFrame();
        OnClickOnCategory(BrickType.BONUS.ToString());
        yield return new WaitForEndOfFrame();
        OnClickOnCategory("close");
    }

    public void fillAllBuildCategory()
    {
    }

    public void prepareUIGoToEdit()
    {
        // Sets the HUD animator's isMaxi parameter to false; prepareUIGoToGame sets it to true.
        hud.GetComponent<Animator>().SetBool("isMaxi", false);
    }

    public void prepareUIGoToGame()
    {
        hud.GetComponent<Animator>().SetBool("isMaxi", true);
    }

    public void onClickBuild()
    {
        // Closing the menu also hides the thumbnail panel, but opening it does not show the panel
        // again.
        isBuildMenuOpen = !isBuildMenuOpen;
        CategoryButtons.SetActive(isBuildMenuOpen);


        if (!isBuildMenuOpen)
        {
            PanelThumbnail.SetActive(false);
        }
    }

    public void OnClickCategoryFromBtn(string type)
    {
        // Logs the click for analytics, returns the editor state machine to its select state,
        // toggles the category, plays the click sound and, during the create tutorial up to the
        // Edit step, points the tutorial at the thumbnail panel.
        AnalyticsCustom.sendEvent("EditMode", "UIButtonClicked", string.Empty, -1, new Dictionary<string, object> { { "name", type } });
        LevelEditor.stateMachine.Switch(LevelEditor.stateMachine.select);
        OnClickOnCategory(type);
        Singleton<MoreMountains.CorgiEngine.SoundManager>.Instance.PlaySound(Singleton<MusicManager>.Instance.sfxClick, this.transform.position);

        if (Settings.state == Settings.State.Tutorial && TutoCreateManager.instance.currentStep <= TutoCreateManager.Step.Edit)
        {
            TutoCreateManager.instance.LaunchTutoObject(PanelThumbnail.transform);
        }
    }

    private void OnClickOnCategory(string type)
    {
        // Any type other than "close" must parse as a BrickType, or Enum.Parse throws. Tile mode
        // and theme buttons show only for TILE, and both layer buttons are always hidden here.
        if (type.CompareTo("close") != 0)
        {
            bool tileMode = (BrickType)System.Enum.Parse(typeof(BrickType), type) == BrickType.TILE;
            btnTileModeNine.gameObject.SetActive(tileMode);
            btnTileModeOne.gameObject.SetActive(tileMode);
            btnChangeTheme.SetActive(tileMode);
            btn_layerFront.gameObject.SetActive(false);
            btn_layerBack.gameObject.SetActive(false);

        }

        // Closes the panel on "close", or when the same category is clicked again while the panel
        // is open. The second case applies only if the create tutorial instance exists and is not
        // at its Edit step. For example, with TILE open and the tutorial at any other step,
        // clicking TILE closes the panel; with no tutorial instance, the same click reopens TILE.
        if ((categoryOpened.ToString() == type && PanelThumbnail.activeSelf && TutoCreateManager.instance != null && TutoCreateManager.instance.currentStep != TutoCreateManager.Step.Edit) || type == "close")
        {
            lateralBarAnim.SetBool("Visible", true);
            PanelThumbnail.SetActive(false);
            GridManager.Instance.GridDisplay.EndColorCubeDisplayMode();
            return;
        }

        if (Settings.state == Settings.State.Adventure)
        {
            LessonsManager.instance.CheckTutoAdventureStep();
        }
		LevelEditor.HideFeedbackSelection ();
        // All content panels are hidden before the switch shows one of them. A type with no case
        // leaves them all hidden, but categoryOpened is still updated.
        PanelThumbnail.SetActive(true);
        contentBonus.SetActive(false);
        contentIA.SetActive(false);
        contentObject.SetActive(false);
        contentTile.SetActive(false);
        contentLogic.SetActive(false);
        contentLesson.SetActive(false);
        contentCreation.SetActive(false);

        BrickType brickType = (BrickType)System.Enum.Parse(typeof(BrickType), type);
        categoryOpened = brickType;
        switch (brickType)
        {
            case BrickType.OBJECT:
            case BrickType.CHECKPOINT:
                contentObject.SetActive(true);
                // Points the scroll rect at the shown panel so scrolling moves that panel's
                // content.
                scrollThumbnail.content = contentObject.GetComponent<RectTransform>();
                break;
            case BrickType.BONUS:
                contentBonus.SetActive(true);
                scrollThumbnail.content = contentBonus.GetComponent<RectTransform>();
                // In the edit tutorial, opening BONUS at step 5 asks the tutorial to check its
                // step.
                if (TutoEditManager.instance != null && TutoEditManager.instance.tutoEditActivated && TutoEditManager.instance.editTutoStep == 5)
                {
                    TutoEditManager.instance.checkTutoEditStep();
                }
                break;
            case BrickType.IA: // IA
                contentIA.SetActive(true);
                scrollThumbnail.content = contentIA.GetComponent<RectTransform>();
                // Opening IA at step 8 or 9 puts the tutorial back to step 8 before the check.
                if (TutoEditManager.instance != null && TutoEditManager.instance.tutoEditActivated && TutoEditManager.instance.editTutoStep >= 8 && TutoEditManager.instance.editTutoStep <= 9)
                {
                    TutoEditManager.instance.editTutoStep = 8;
                    TutoEditManager.instance.checkTutoEditStep();
                }

                break;
            case BrickType.TILE: // TILE
                contentTile.SetActive(true);
                scrollThumbnail.content = contentTile.GetComponent<RectTransform>();
                // on met a jour l'état de l'edit manager
                if (TutoEditManager.instance != null && TutoEditManager.instance.tutoEditActivated && TutoEditManager.instance.editTutoStep >= 3 && TutoEditManager.instance.editTutoStep <= 4)
                {
                    TutoEditManager.instance.editTutoStep = 3;
                    TutoEditManager.instance.checkTutoEditStep();
                }
                break;
            case BrickType.LOGIC:
                contentLogic.SetActive(true);
                scrollThumbnail.content = contentLogic.GetComponent<RectTransform>();
                break;
            case BrickType.LESSON:
                contentLesson.SetActive(true);
                scrollThumbnail.content = contentLesson.GetComponent<RectTransform>();
                break;
            case BrickType.CUSTOM:
                contentCreation.SetActive(true);
                scrollThumbnail.content = contentCreation.GetComponent<RectTransform>();
                break;
        }
    }

    public void showCodeTrash()
    {
        codeTrash.SetActive(true);
        // Tweens a value from 0 to 1 over 0.3 seconds and passes each value to updateCodeTrash,
        // which sets the alpha.
        iTween.ValueTo(codeTrash, iTween.Hash("from", 0f, "to", 1f, "time", .3, "easetype", iTween.EaseType.easeOutBack, "onupdatetarget", this.gameObject, "onupdate", "updateCodeTrash"));
    }

    public void hideCodeTrash()
    {
        // The trash stays active after fading. It is only made transparent and stops catching the
        // pointer.
        iTween.ValueTo(codeTrash, iTween.Hash("from", 1f, "to", 0f, "time", .3, "easetype", iTween.EaseType.easeOutBack, "onupdatetarget", this.gameObject, "onupdate", "updateCodeTrash"));
    }

    public void updateCodeTrash(float val)
    {
        CanvasGroup toUpdate = codeTrash.GetComponent<CanvasGroup>();
        if (codeTrash != null)
        {
            toUpdate.alpha = val;
        }

        // Below 0.05, raycasts pass through, so a nearly invisible trash no longer takes pointer
        // events.
        if (val < 0.05f)
        {
            toUpdate.blocksRaycasts = false;
        }
        else
        {
            toUpdate.blocksRaycasts = true;
        }
    }

    public void unselectObject()
    {
        // Slides the inspector to x 800, hands pan and zoom back to the edit camera and hides the
        // tool halo.
        SlideIn(new Vector2(800, 0));
        LevelEditor.CameraEditInternal.PanEnabled = true;
        LevelEditor.CameraEditInternal.ZoomEnabled = true;

        hideTools();
        // The lateral bar animator is only driven while this manager's object is active.
        if (gameObject.activeSelf)
            lateralBarAnim.SetBool("Visible", true);

        
    }

    public void SlideIn(Vector2 pos)
    {
        // Tweens from the current anchored position to pos over 0.7 seconds, with MoveGuiElement
        // applying each step.
        iTween.ValueTo(inspectorPanel, iTween.Hash("from", inspectorPanel.GetComponent<RectTransform>().anchoredPosition, "to", pos, "time", .7f, "easetype", iTween.EaseType.easeOutExpo, "onupdatetarget", this.gameObject, "onupdate", "MoveGuiElement"));
    }

    public IEnumerator changeActivationInTime(bool needToActivate = false)
    {
        // Waits half a second of scaled time. The Instance check covers a manager or inspector
        // destroyed while it waited.
        yield return new WaitForSeconds(.5f);
        if (Instance != null && Instance.inspectorPanel != null)
            Instance.inspectorPanel.SetActive(needToActivate);
    }

    public void MoveGuiElement(Vector2 position)
    {
        inspectorPanel.GetComponent<RectTransform>().anchoredPosition = position;
    }

    public void setInspectorToBrick(LevelObjectInstance b)
    {
        // Slides the inspector to x -225 whatever object is passed.
        SlideIn(new Vector2(-225, 0));
    }

    /// <summary>
    /// GetComponentsInChildren also returns obj's own renderer, so that one is skipped and the
    /// first other renderer is returned. With no other renderer, obj's own renderer is returned,
    /// which can be null.
    /// </summary>
    public SpriteRenderer GetSpriteToOutline(GameObject obj)
    {
        SpriteRenderer tmp = obj.GetComponent<SpriteRenderer>();
        SpriteRenderer[] children = obj.transform.GetComponentsInChildren<SpriteRenderer>();
        for (int i = 0; i < children.Length; i++)
        {
            if (children[i] == tmp)
                continue;
            tmp = children[i];
            break;
        }
        return tmp;
    }

    public void SelectObject(LevelObjectInstance val_levelObjectInstance)
    {
        // Runs now so the scale baseline is taken before a new pulse starts. The rest of the
        // selection waits for the end of the frame.
        HandleRunningCoroutine(val_levelObjectInstance);
        StartCoroutine(SelectObjectEndOfFrame(val_levelObjectInstance));
    }

    /// <summary>
    /// Si un objet a eu le temps de pulser les mauvais scale on étés enregistrés ce qui induit en erreur le système 
    /// </summary>
    /// <param name="val_levelObjectInstance"></param>
    public void HandleRunningCoroutine(LevelObjectInstance val_levelObjectInstance)
    {
        // Acts only when the selection changes. It restores the previous object's scale and then
        // records the new object's x scale. Selecting the same object again keeps the old
        // baseline, so a scale caught mid-pulse is not stored.
        if (currentObj == null || currentObj != val_levelObjectInstance)
        {
            ResetScale();
            currentObj = val_levelObjectInstance;
            startScaleObj = val_levelObjectInstance.obj.transform.GetChild(0).localScale.x;
        }
    }

    public void ResetScale()
    {
        if (currentCoroutineScaleObj != null)
        {
            StopCoroutine(currentCoroutineScaleObj);
        }
        if (currentObj != null && currentObj.obj != null)
        {
            // Restores x to the baseline and y to its absolute value and keeps z. A baseline of -1
            // gives (-1, 1, z).
            currentObj.obj.transform.GetChild(0).localScale = new Vector3(startScaleObj, Mathf.Abs(startScaleObj), currentObj.obj.transform.GetChild(0).localScale.z);
        }
    }

    private bool CheckIfPrefabIsFromIA(LevelObjectInstance val_levelObjectInstance)
    {
        // Looks for a user prefab whose referenceID equals the instance's parent id. It then finds
        // the non-custom LevelObject with that id and returns true if that object's type is IA.
        for (int i = 0; i < Main.UserData.elementPrefab.Count; i++)
        {
            if (Main.UserData.elementPrefab[i].referenceID == val_levelObjectInstance.BrickParent_idBrickParent)
            {
                LevelObject levelObject = LevelManager.LevelObjectCur.Find(x => x.idBrickParent == val_levelObjectInstance.BrickParent_idBrickParent && x.custom == null);
                if (levelObject.type == BrickType.IA)
                {
                    return true;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Edit certains rectTransform des éléments en fonction de la platform souhaitée
    /// </summary>
    private void MobileGUIRescale()
    {
        // Each Vector2 cast to Vector3 gets z 0, and adding Vector3.forward sets z to 1. For
        // example, (0.8, 0.8) becomes (0.8, 0.8, 1).
        if (Singleton<MobileHelper>.Instance.IsPlatformMobile())
        {
            toolsPanel.GetComponent<RectTransform>().localScale = (Vector3)mobileToolScale + Vector3.forward;
            RectTransform lateralBarTmp = lateralBar.GetComponent<RectTransform>();
            lateralBarTmp.localScale = (Vector3)mobileLateralBarScale + Vector3.forward;
            lateralBarTmp.localPosition = mobileLateralBarPos;
            lateralBarQuitBtn.GetComponent<RectTransform>().anchoredPosition = mobileLateralBarQuitBtnPos;
            RectTransform thumbnailPannel = PanelThumbnail.GetComponent<RectTransform>();
            thumbnailPannel.localScale = (Vector3)mobileThumbnailPanelScale + Vector3.forward;
        }
    }

    IEnumerator SelectObjectEndOfFrame(LevelObjectInstance val_levelObjectInstance)
    {
        yield return new WaitForEndOfFrame();
        // The pulse handle is stored so that ResetScale can stop it when another object is
        // selected.
        currentCoroutineScaleObj = StartCoroutine(corouPosObject(val_levelObjectInstance.obj.transform.GetChild(0).gameObject));
        Singleton<MoreMountains.CorgiEngine.SoundManager>.Instance.PlaySound(sfxSelect, transform.position);
        inspectorOpen.SetActive(true);
        inspectorClose.SetActive(false);

        expandButton.SetActive(true);
        reduceButton.SetActive(false);
        toolsPanel.SetActive(true);
        // The third child of the tool panel is hidden for DECO objects.
        toolsPanel.transform.GetChild(2).gameObject.SetActive(val_levelObjectInstance.levelObject.type != BrickType.DECO);

        // TutoEditManager.instance is read without a null check, so it must exist when an object
        // is selected.
        if (!TutoEditManager.instance.tutoEditActivated)
        {
            lateralBarAnim.SetBool("Visible", false);
        }
        layerButton.SetActive(false);
        // Outside Adventure, or for objects the level design did not place, a fixed tool set is
        // shown. Objects placed by the level design in Adventure follow their own permission
        // flags. Those flags are read from LevelEditor.LevelObjectInstance, so it must already be
        // the object being selected.
        if (Settings.state != Settings.State.Adventure || (Settings.state == Settings.State.Adventure && !LevelEditor.LevelObjectInstance.wasPlacedByLD))
        {
            Instance.panelBlockEdit.SetActive(false);
            flipButton.SetActive(false);

            // The move button shows on desktop only, in both branches.
            if (!Singleton<MobileHelper>.Instance.IsPlatformMobile())
            {
                moveButton.SetActive(true);
            }
            else
            {
                moveButton.SetActive(false);
            }

            rotateButton.SetActive(false);
            deleteButton.SetActive(false);
            duplicateButton.SetActive(false);

            if (val_levelObjectInstance.levelObject.type != BrickType.LOGIC)
            {
                rotateButton.SetActive(false);
                deleteButton.SetActive(false);
                duplicateButton.SetActive(false);
            }

            //Bouton de gravité
            bool activeGravity = gravityOptionEditable(val_levelObjectInstance);
            // The gravity row shows only when gravityOptionEditable allows it.
            gravityContainer.gameObject.SetActive(activeGravity);
            // The program button shows for every type except TILE, DECO and LOGIC.
            if (val_levelObjectInstance.levelObject.type != BrickType.TILE && val_levelObjectInstance.levelObject.type != BrickType.DECO && val_levelObjectInstance.levelObject.type != BrickType.LOGIC)
            {
                programButton.SetActive(true);
            }
            else
            {
                programButton.SetActive(false);
            }
        }
        else
        {
            // The expand button shows when at least one action behind it (flip, rotate, delete,
            // clone) is allowed.
            expandButton.SetActive(LevelEditor.LevelObjectInstance.canFlip || LevelEditor.LevelObjectInstance.canRotate || LevelEditor.LevelObjectInstance.canDelete || LevelEditor.LevelObjectInstance.canClone);

            if (!Singleton<MobileHelper>.Instance.IsPlatformMobile())
            {
                moveButton.SetActive(LevelEditor.LevelObjectInstance.canMove);
            }
            else
            {
                moveButton.SetActive(false);
            }
            flipButton.SetActive(LevelEditor.LevelObjectInstance.canFlip);
            rotateButton.SetActive(LevelEditor.LevelObjectInstance.canRotate);
            deleteButton.SetActive(LevelEditor.LevelObjectInstance.canDelete);
            duplicateButton.SetActive(LevelEditor.LevelObjectInstance.canClone);

            if (val_levelObjectInstance.levelObject.type != BrickType.TILE)
                programButton.SetActive(LevelEditor.LevelObjectInstance.canProgram);
            else
                programButton.SetActive(false);
            panelBlockEdit.SetActive(false);
        }

        // In God state, each toggle is first set to the object's flag and then given its
        // MoveLimiter handler. Setting isOn before adding the listener keeps this sync from
        // calling the handlers.
        if (Settings.state == Settings.State.God)
        {

            toggleCanMove.GetComponent<Toggle>().isOn = LevelEditor.LevelObjectInstance.canMove;
            toggleCanFlip.GetComponent<Toggle>().isOn = LevelEditor.LevelObjectInstance.canFlip;
            toggleCanRotate.GetComponent<Toggle>().isOn = LevelEditor.LevelObjectInstance.canRotate;
            toggleCanDelete.GetComponent<Toggle>().isOn = LevelEditor.LevelObjectInstance.canDelete;
            toggleCanProgram.GetComponent<Toggle>().isOn = LevelEditor.LevelObjectInstance.canProgram;
            toggleCanSetLayer.GetComponent<Toggle>().isOn = LevelEditor.LevelObjectInstance.canSetLayer;
            toggleCanDuplicate.GetComponent<Toggle>().isOn = LevelEditor.LevelObjectInstance.canClone;

            toggleCanMove.GetComponent<Toggle>().onValueChanged.AddListener(toggleCanMove.GetComponent<MoveLimiter>().OnClickCanMove);
            toggleCanFlip.GetComponent<Toggle>().onValueChanged.AddListener(toggleCanFlip.GetComponent<MoveLimiter>().OnClickCanFlip);
            toggleCanRotate.GetComponent<Toggle>().onValueChanged.AddListener(toggleCanRotate.GetComponent<MoveLimiter>().OnClickCanRotate);
            // The delete permission handler is not attached for LOGIC objects.
            if (val_levelObjectInstance.levelObject.type != BrickType.LOGIC)
            {
                toggleCanDelete.GetComponent<Toggle>().onValueChanged.AddListener(toggleCanDelete.GetComponent<MoveLimiter>().OnClickCanErase);
            }
            toggleCanProgram.GetComponent<Toggle>().onValueChanged.AddListener(toggleCanProgram.GetComponent<MoveLimiter>().OnClickCanProgram);
            toggleCanSetLayer.GetComponent<Toggle>().onValueChanged.AddListener(toggleCanSetLayer.GetComponent<MoveLimiter>().OnClickCanSetLayer);
            toggleCanDuplicate.GetComponent<Toggle>().onValueChanged.AddListener(toggleCanDuplicate.GetComponent<MoveLimiter>().OnClickCanDuplicate);

            editBtn.SetActive(true);
            editBtn.GetAddComponent<MoveLimiter>().ChangeIconEdit();

            ghostButton.SetActive(true);
        }
        else
        {
            editBtn.SetActive(false);
            ghostButton.SetActive(false);
        }

        // Tutorial hooks: the create tutorial launches its program step while at or before Prog,
        // and Adventure island 0, mission 5, step 0 advances to the next step.
        if (Settings.state == Settings.State.Tutorial)
        {
            if (TutoCreateManager.instance.currentStep <= TutoCreateManager.Step.Prog)
            {
                TutoCreateManager.instance.LaunchTutoProg(val_levelObjectInstance.obj.transform);
            }
        }
        else if (Settings.state == Settings.State.Adventure && Settings.levelData.adventure.islandIndex == 0 && Singleton<TutoAdventureManager>.Instance.currentMissionIndex == 5 && Singleton<TutoAdventureManager>.Instance.currentStep == 0)
        {
            Singleton<TutoAdventureManager>.Instance.GoNextStep();
        }

        Singleton<ControllerSystem>.Instance.ActivateToggleButtons();
    }

    public bool gravityOptionEditable(LevelObjectInstance objInst)
    {
        bool isFromIA = CheckIfPrefabIsFromIA(objInst);
        // False for IA objects, for objects whose prefab is an IA, and for the three listed parent
        // ids. Otherwise gravity can be edited.
        return objInst.levelObject.type != BrickType.IA && !isFromIA && objInst.levelObject.idBrickParent != 5045 && objInst.levelObject.idBrickParent != 5093 && objInst.levelObject.idBrickParent != 5094; // On desactive le système de gravité
    }

    /// <summary>
    /// Pulses the selected sprite: it grows by 0.2 away from zero, then shrinks back. With t rising
    /// by 15 and then 12 per second, each half lasts about 1/15 and 1/12 of a second. SmoothStep
    /// clamps t, so the last frame lands exactly on its target. A baseline of 1 goes to 1.2 and
    /// back; a baseline of -1 goes to -1.2 with y at 1.2.
    /// </summary>
    public IEnumerator corouPosObject(GameObject go)
    {
        float t = 0;
        float scale = startScaleObj;

        while (t < 1f)
        {
            t += 15f * Time.deltaTime;

            scale = Mathf.SmoothStep(startScaleObj, startScaleObj + 0.2f * Mathf.Sign(startScaleObj), t);
            // block sprite
            if (go == null)
            {
                // Stops quietly if the object is destroyed during the pulse.
                yield break;
            }
            go.transform.localScale = new Vector3(scale, Mathf.Abs(scale), go.transform.localScale.z);
            yield return true;
        }

        t = 0;

        while (t < 1)
        {
            t += 12f * Time.deltaTime;
            scale = Mathf.SmoothStep(startScaleObj + 0.2f * Mathf.Sign(startScaleObj), startScaleObj, t);
            if (go == null)
            {
                yield break;
            }
            go.transform.localScale = new Vector3(scale, Mathf.Abs(scale), go.transform.localScale.z);
            yield return true;
        }
        yield return true;
    }

    public void displayTools(Vector3 pos)
    {
        // Only moves the panel. SelectObjectEndOfFrame is what makes it active.
        updateToolsPosition(pos);
    }

    public void updateToolsPosition(Vector3 pos)
    {
        toolsPanel.transform.position = pos;
    }

    public void hideTools()
    {
        toolsPanel.SetActive(false);
        // Also asks LevelEditor to reset its stored tool position.
        LevelEditor.resetToolsPos();
    }

    public void PublishBtnEnable()
    {
    }

    public void PublishBtnDisable()
    {
    }
    #endregion

    #region Buttons

    public void onPublish()
    {
        AnalyticsCustom.sendEvent("EditMode", "UIButtonClicked", string.Empty, -1, new Dictionary<string, object> { { "name", "publish" } });
        // Hides the whole interface, lateral bar and grid included, and shows the screenshot
        // controls. takingScreenshot is set only after this call, because the call clears it.
        InterfaceHideOrShow(true, true);
        takingScreenshot = true;
        MainManager.instance.cameraEdit.GetComponent<CameraBehaviour>().PanEnabled = true;
        MainManager.instance.cameraEdit.GetComponent<CameraBehaviour>().ZoomEnabled = true;
    }

    public void onGamePublished()
    {
        Debug.Log("Game published");
        // Switches the feedback badge to the published look at index 1.
        publishFeedBack.GetComponent<Image>().sprite = publishImage[1];
        publishFeedBack.transform.GetChild(0).GetComponent<Text>().text = LocalizationManager.GetTermTranslation(publishText[1]);
        // During the edit tutorial, the tutorial ends instead of the publish panel opening.
        if (TutoEditManager.instance.tutoEditActivated)
        {
            TutoEditManager.instance.endTutoEdit();
        }
        else
        {
            publishPanel.openPanel();
        }
        Singleton<ControllerSystem>.Instance.SetValidatePublish(publishPanel.gameObject);

        Dictionary<string, object> param = new Dictionary<string, object>();
        // Reports the number of instances in the first object list as numberOfBlocks.
        param.Add("numberOfBlocks", Settings.levelData.objectInstance[0].Count);
        param.Add("gameName", Settings.levelData.name);
        AnalyticsCustom.sendEvent("Game", "GamePublished", string.Empty, -1, param);

        var linkString = Renvevo.Utilities.Tools.buildShareLink(Settings.levelData.iD);
        linkButton.text = linkString;
        // Listeners are cleared before one is added, so publishing again leaves exactly one
        // handler. Both lambdas capture this publish's link.
        linkButton.transform.parent.GetComponent<Button>().onClick.RemoveAllListeners();
        linkButton.transform.parent.GetComponent<Button>().onClick.AddListener(() =>
        {
            Dictionary<string, object> param2 = new Dictionary<string, object>
            {
                { "source", "LevelPublished" }
            };
            AnalyticsCustom.sendEvent("Share", "ShareLevel", string.Empty, -1, param2);
            Tools.shareLevel(linkString, "JustPublishedLevel");
        });

        shareButton.onClick.RemoveAllListeners();
        shareButton.onClick.AddListener(() =>
        {
            PopupManager.instance.openShareLevelPopup("LevelPublished", linkString);
        });
    }

    public void BtnValueHealthAdd(int val_value)
    {
        // The field then shows the health the instance holds after the call, not the requested
        // sum.
        LevelEditor.LevelObjectInstance.AddHealth(val_value);
        health.text = LevelEditor.LevelObjectInstance.health.ToString();
        // For parent id 5901, the object's PanelBehavior sprite is reset after the change. That
        // object must carry the component.
        if (LevelEditor.LevelObjectInstance.BrickParent_idBrickParent == 5901)
        {
            LevelEditor.LevelObjectInstance.obj.GetComponent<PanelBehavior>().ResetSprite();
        }   
    }

    public void OnHealthPointerDown(int inputHealth)
    {
        // Records which health button is held. Pointer up clears it to 0 and sets
        // timeBeforeIncCoef back to 0.5.
        LevelEditor.LevelObjectInstance.lastInputHealth = inputHealth;
    }

    public void OnHealthPointerUp()
    {
        LevelEditor.LevelObjectInstance.lastInputHealth = 0;
        LevelEditor.LevelObjectInstance.timeBeforeIncCoef = .5f;
    }

    public void BtnValueHealthModify()
    {
        // int.Parse throws on empty or non-numeric text, so the field must hold an integer when
        // this runs.
        int tmpValue = int.Parse(health.text);
        LevelEditor.LevelObjectInstance.SetHealth(tmpValue);
        health.text = LevelEditor.LevelObjectInstance.health.ToString();
        if (LevelEditor.LevelObjectInstance.BrickParent_idBrickParent == 5901)
        {
            LevelEditor.LevelObjectInstance.obj.GetComponent<PanelBehavior>().ResetSprite();
        }
    }

    public void BtnValueMoveSpeedAdd(int val_value)
    {
        LevelEditor.LevelObjectInstance.AddMoveSpeed(val_value);
        moveSpeed.text = LevelEditor.LevelObjectInstance.moveSpeed.ToString();
    }

    public void BtnValueFireSpeedAdd(int val_value)
    {
        LevelEditor.LevelObjectInstance.AddFireSpeed(val_value);
        fireSpeed.text = LevelEditor.LevelObjectInstance.fireSpeed.ToString();
    }

    /// Test si il faut pouvoir cliquer sur le bouton gravity :: Si il y a une forme de block interdit sur mobile;
    private int canActivateBtnGravity()
    {
        if (gravity)
            return -1;
        for (int i = 0; i < LevelEditor.LevelObjectInstance.blockList.Count; i++)
        {
            if (Block.IsForbiddenIfObjectMobile((BlockName)LevelEditor.LevelObjectInstance.blockList[i].blockName))
            {
                return LevelEditor.LevelObjectInstance.blockList[i].blockName;
            }
        }
        return -1;
    }

    public void BtnValueGravityAdd()
    {
        int forbid = canActivateBtnGravity();
        if (forbid != -1)
        {
            // The forbidden block's name goes through Utils.SetSpaceBeforeUpperCase and is then
            // used as a localization term in a two second toast.
            string blockName = Utils.SetSpaceBeforeUpperCase(((BlockName)forbid).ToString());
            string str = LocalizationManager.GetTermTranslation("ForbiddenBlocWhenMobile");
            str += " (" + LocalizationManager.GetTermTranslation(blockName) + ")";
            Singleton<ToastManager>.Instance.ShowToast(str, 2f);
            return;
        }
        gravity = !gravity;
        // Stops every coroutine on this component, including a selection pulse or an earlier
        // slide, before the new slide starts.
        StopAllCoroutines();

        ContentFonction.instance.ToogleGravityRelatedBlocs(gravity);
        StartCoroutine(AnimSlideButton());

        // The instance is updated after the UI. An unstable platform also has its originalValue
        // set to match.
        LevelEditor.LevelObjectInstance.AddGravity(gravity);
        if (LevelEditor.LevelObjectInstance.obj != null)
        {
            PlatformUnstableBehavior pl = LevelEditor.LevelObjectInstance.obj.GetComponent<PlatformUnstableBehavior>();
            if (pl != null)
            {
                pl.originalValue = gravity;
            }
        }
    }

    /// <summary>
    /// Slides the knob from where it stands toward the chosen target; Lerp clamps, so it lands on
    /// the target once t reaches 1. Each frame the alphas move by the running total t, not by the
    /// frame step, so the fades finish well before the slide does.
    /// </summary>
    private IEnumerator AnimSlideButton()
    {
        float t = 0;
        Vector3 startPos = gravityTransform.position;
        while (t < 1)
        {
            t += Time.deltaTime * speedAnimGravityButton;
            if (gravity)
            {
                gravityTransform.position = Vector3.Lerp(startPos, targetRight.position, t);
                Color newColor = iconGravityEnable.color;
                newColor.a = Mathf.Min(1f, newColor.a + t);
                iconGravityEnable.color = newColor;
                newColor = imageGravityDisable.color;
                newColor.a = Mathf.Max(0f, newColor.a - t);
                imageGravityDisable.color = newColor;
                newColor = iconGravityDisable.color;
                newColor.a = Mathf.Max(0f, newColor.a - t);
                iconGravityDisable.color = newColor;
            }
            else
            {
                gravityTransform.transform.position = Vector3.Lerp(startPos, targetLeft.position, t);
                Color newColor = iconGravityEnable.color;
                newColor.a = Mathf.Max(0f, newColor.a - t);
                iconGravityEnable.color = newColor;
                newColor = imageGravityDisable.color;
                newColor.a = Mathf.Min(1f, newColor.a + t);
                imageGravityDisable.color = newColor;
                newColor = iconGravityDisable.color;
                newColor.a = Mathf.Min(1f, newColor.a + t);
                iconGravityDisable.color = newColor;
            }
            yield return null;
        }
    }

    public void BtnValueFireSpeedEdit(Slider val_slider)
    {
        // The slider is set back from the instance, so it snaps to whatever value the instance
        // stored.
        LevelEditor.LevelObjectInstance.EditFireSpeed(val_slider.value);
        fireSpeed.text = LevelEditor.LevelObjectInstance.fireSpeed.ToString();
        fireSpeedSlider.value = LevelEditor.LevelObjectInstance.fireSpeed;
    }

    
    public void BtnValueMoveSpeedEdit(Slider val_slider)
    {
        LevelEditor.LevelObjectInstance.EditMoveSpeed(val_slider.value);
        moveSpeed.text = LevelEditor.LevelObjectInstance.moveSpeed.ToString();
        moveSpeedSlider.value = LevelEditor.LevelObjectInstance.moveSpeed;
    }

    /// <summary>
    /// Fills the inspector from an object instance. Widgets are set instantly with no animation,
    /// and StopAllCoroutines halts any running gravity slide.
    /// </summary>
    public void BtnValueInitialize(LevelObjectInstance val_levelObjectInstance)
    {
        int tmpHealth = val_levelObjectInstance.health;
        int tmpGravity = val_levelObjectInstance.gravity;
        float tmpMoveSpeed = val_levelObjectInstance.moveSpeed;
        float tmpFireSpeed = val_levelObjectInstance.fireSpeed;



        health.text = tmpHealth.ToString("0");
        nameObject.text = LocalizationManager.GetTermTranslation(val_levelObjectInstance.levelObject.readableName);
        // Falls back to the raw readableName when the translation comes back empty.
        if (string.IsNullOrEmpty(nameObject.text))
        {
            nameObject.text = val_levelObjectInstance.levelObject.readableName;
        }
        Debug.Log("Button name : " + nameObject.text);
        StopAllCoroutines();
        // Only a stored gravity of exactly 1 counts as enabled. Any other value shows the off
        // state.
        if (tmpGravity != 1)
        {
            gravity = false;
            gravityTransform.transform.position = targetLeft.position;
            iconGravityEnable.color = new Color(1f, 1f, 1f, 0f);
            imageGravityDisable.color = Color.white;
            iconGravityDisable.color = Color.white;
        }
        else
        {
            gravity = true;
            gravityTransform.position = targetRight.position;
            iconGravityEnable.color = Color.white;
            imageGravityDisable.color = new Color(1f, 1f, 1f, 0f);
            iconGravityDisable.color = new Color(1f, 1f, 1f, 0f);

        }

        // maxValue is set before value, because Slider clamps value to the current range.
        moveSpeedSlider.maxValue = val_levelObjectInstance.levelObject.maxMoveSpeed;
        moveSpeedSlider.value = tmpMoveSpeed;
        moveSpeed.text = tmpMoveSpeed.ToString("0");

        fireSpeedSlider.maxValue = val_levelObjectInstance.levelObject.maxFireSpeed;
        fireSpeedSlider.value = tmpFireSpeed;
        fireSpeed.text = tmpFireSpeed.ToString("0");

    }

    /// <summary>
    /// Hides both speed rows, then shows each row if any block in the list has that association.
    /// The else-if means a block counted for move speed is not checked for fire speed. The health
    /// row shows only when the object has a Health component.
    /// </summary>
    public void UpdateFireMoveSelector(LevelObjectInstance val_levelObjectInstance)
    {
        // Disable values
        moveSpeed.transform.parent.parent.gameObject.SetActive(false);
        fireSpeed.transform.parent.parent.gameObject.SetActive(false);

        // Get in function brick
        foreach (BlockInstance item in val_levelObjectInstance.blockList)
        {
            BlockName name = (BlockName)item.blockName;
            if (Block.HasAssociatedMoveSpeed(name))
            {
                moveSpeed.transform.parent.parent.gameObject.SetActive(true);
            }
            else if (Block.HasAssociatedFireSpeed(name))
            {
                fireSpeed.transform.parent.parent.gameObject.SetActive(true);
            }
        }
        if (val_levelObjectInstance.obj.GetComponent<Health>() != null)
        {
            health.transform.parent.transform.parent.gameObject.SetActive(true);
        }
        else
        {
            health.transform.parent.transform.parent.gameObject.SetActive(false);
        }
    }



    /// Hide ui or show |  All means with editor tools and background
    public void InterfaceHideOrShow(bool val_hide, bool val_all = false)
    {
        // Always clears takingScreenshot. Hiding without val_all hides only the play button.
        takingScreenshot = false;
        if (val_hide)
        {
            btnGoToPlay.SetActive(false);
            if (val_all)
            {
                lateralBar.SetActive(false);
                PanelThumbnail.SetActive(false);
                btnTakeScreenshot.SetActive(true);
                screenshotBackground.SetActive(true);
				btnShop.SetActive (false);

                gridDisplay.SetActive(false);

                // Full hide also hides the object of the first instance in the third object list.
                Settings.levelData.objectInstance[2][0].obj.SetActive(false);
            }
        }
        else
        {
            // Showing restores every element that a full hide changes, whether the last hide was
            // full or partial.
            lateralBar.SetActive(true);

            btnGoToPlay.SetActive(true);
            btnTakeScreenshot.SetActive(false);
            screenshotBackground.SetActive(false);

            btnShop.SetActive(Settings.state != Settings.State.God && Settings.state != Settings.State.Adventure);

            gridDisplay.SetActive(true);
            if (Settings.levelData.objectInstance[2] != null && Settings.levelData.objectInstance[2][0] != null && Settings.levelData.objectInstance[2][0].obj != null)
            {
                Settings.levelData.objectInstance[2][0].obj.SetActive(true);
            }
        }
    }

    public void InterfaceBtnScreenshotHideOrShow(bool val_hide)
    {
        btnTakeScreenshot.SetActive(!val_hide);
        screenshotBackground.SetActive(!val_hide);
    }

    public void CloseGameToPublish()
    {
        // Returns to the editor through MainManager, passing false.
        MainManager.instance.GoToEdit(false);
    }

    public void BtnForward(bool val_enable)
    {
        btnForward.interactable = val_enable;
    }

    public void BtnBackward(bool val_enable)
    {
        btnBackward.interactable = val_enable;
    } 
    #endregion

    /// <summary>
    /// Update the picture of theme btn in edit_adventure
    /// </summary>
    public void UpdateThemeIcon()
    {
        // The level's theme number indexes themeSprite, so it must be within the list.
        iconTheme.sprite = themeSprite[Settings.levelData.theme];
    }

    public void UpdateLayerButton()
    {
        // The icon shows the other layer: when the object is in front, the back icon is shown.
        layerIsFront = !layerIsFront;

        if (layerIsFront)
            layerButton.transform.Find("Icon").GetComponent<Image>().SetImage(btnLayerBack);
        else
            layerButton.transform.Find("Icon").GetComponent<Image>().SetImage(btnLayerFront);
    }

    public void ResetLayerButton(LevelObjectInstance brick)
    {
        // "PreForground" counts as front and "PreBackground" as back. Any other layer name leaves
        // the button and flag unchanged.
        switch (brick.layerName)
        {
            case "PreForground":
                layerButton.transform.Find("Icon").GetComponent<Image>().SetImage(btnLayerBack);
                layerIsFront = true;
                break;

            case "PreBackground":
                layerButton.transform.Find("Icon").GetComponent<Image>().SetImage(btnLayerFront);
                layerIsFront = false;
                break;

            default:
                break;
        }
    }


    public void ShowPreviewPrefab()
    {
        // Opens the thumbnail panel too, so the preview has a visible parent.
        PanelThumbnail.SetActive(true);
        panelPreviewPrefab.SetActive(true);
    }

    public void HidePreviewPrefab()
    {
        panelPreviewPrefab.SetActive(false);
    }

    public void ShowPopupNamePrefab(LevelObjectInstance brick)
    {
        // Shows a name prompt whose confirm passes the typed text to LevelEditor.CreatePrefab.
        // Cancel only logs.
        DialogManager.ShowPrompt(LocalizationManager.GetTermTranslation("Your creation name"),
            (inputFieldValue) => { LevelEditor.CreatePrefab(inputFieldValue); },
            "Ok",
            LocalizationManager.GetTermTranslation("Saving creation"),
            MaterialUI.MaterialIconHelper.GetIcon("save"),
            () => { Debug.Log("Cancel"); },
            LocalizationManager.GetTermTranslation("Cancel"));
    }

    public void PointerEnter_PrefabThumbnail()
    {
        mouseOnPreviewThumbnailScreen = true;
    }

    public void PointerExit_PrefabThumbnail()
    {
        mouseOnPreviewThumbnailScreen = false;
    }

    public void PointerEnter_Trash()
    {
        mouseOnTrash = true;
        // The trash grows to 1.2 while hovered and goes back to 1 on exit.
        btnTrash.transform.localScale = new Vector3(1.2f, 1.2f, 1);
    }

    public void PointerExit_Trash()
    {
        mouseOnTrash = false;
        btnTrash.transform.localScale = new Vector3(1f, 1f, 1);
    }

    public void ShowArrowDir()
    {
        // Shown only at an aspect of 1.5 or wider: 16:9 (about 1.78) shows it and 4:3 (about 1.33)
        // does not. It is placed and rotated 90 degrees either way.
        if (Camera.main.aspect >= 1.5f)
        {
            arrowDir.SetActive(true);
        }
        ResetArrowDirPos();

        arrowDir.transform.localEulerAngles = new Vector3(0, 0, 90);
    }

    public void ResetArrowDirPos()
    {
        RectTransform arrowPos = arrowDir.GetComponent<RectTransform>();

        // Parented to the expand button so that the (0, 50) offset is measured from that button.
        // It then moves under the selected object, keeping its world position so it follows the
        // object. A selected instance must exist.
        arrowDir.transform.SetParent(expandButton.transform);

        arrowPos.anchoredPosition = new Vector2(0, 50);

        arrowDir.transform.SetParent(LevelEditor.LevelObjectInstance.obj.transform);
    }

    public void HideArrowDir()
    {
        // Moves back under this manager before hiding, so it is no longer attached to the selected
        // object.
        arrowDir.transform.SetParent(gameObject.transform);
        arrowDir.SetActive(false);
    }

    public void RefreshCustomThumbnail(int parentId)
    {
        int nb_thumb = customThumbnail.Count;
        for (int i = 0; i < nb_thumb; i++)
        {
            // Every matching entry with a label is updated, and each label shows "x" followed by
            // the inventory count for that id. A count of 3 shows "x3".
            if (customThumbnail[i].id == parentId && customThumbnail[i].nbText != null)
            {
                customThumbnail[i].nbText.text = "x" + Main.UserData.inventory[parentId];
            }
        }
    }
}
