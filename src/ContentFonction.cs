/*
 * Builds and maintains the palette of code blocks in the level editor's code inspector. Awake
 * loads every block prefab from Resources into static fields. The first OnInspectorOpen then
 * creates one template block per descriptor and docks it into its category panel: functions
 * grouped by tag, then controls, conditions, operations, variables, sounds and user prefabs.
 * Docking locks each template's inner controls. Each later open reorders and toggles the tag
 * sections for the selected object, shows or hides user prefabs, and greys gravity-restricted
 * function blocks. The public static Create* factories read the static prefabs and the static
 * instance, so Awake, and for unit blocks Start, must already have run.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Renvevo.Level;
using I2.Loc;
using MoreMountains.CorgiEngine;
using UnityEngine;
using UnityEngine.UI;

public class ContentFonction : MonoBehaviour
{
    /// <summary>
    /// Ids for unit blocks that are not level objects. CreateUnitGameObject gives them the built-in
    /// "Me" and avatar sprites instead of a thumbnail, and CreateUnit returns them without
    /// searching the level.
    /// </summary>
    private const int SELF_UNIT = -2;
    private const int PLAYER_UNIT = 0;

    /// <summary>
    /// Set by each Awake. The static factories read its sprites and its ucm, so it must point to a
    /// live, started component before any unit block is created.
    /// </summary>
    public static ContentFonction instance;
    /// <summary>
    /// The BlockManager.next object of the brick last shown by ReloadInspector. showDragCodeHelp
    /// counts its children.
    /// </summary>
    public static GameObject opennedNext;

    public GameObject helpButtonPrefab;
    public GameObject Content;

    /// <summary>
    /// Filled in the Unity inspector. Each entry's tag decides which tag section its function block
    /// docks into, and its godModeOnly flag is checked only by LoadFonctionBlocs.
    /// </summary>
    public List<BlockStruct> fonctionsDesc;
    /// <summary>
    /// Rebuilt by createTag in enum order, so element i is the section for BlockTag value i.
    /// tagObjectsFeedback and blockPerTag follow the same indexing.
    /// </summary>
    public List<GameObject> tagObjects;
    public List<GameObject> tagObjectsFeedback;
    public List<BlockStruct> controlesDesc;
    public List<BlockStruct> InfoDesc;
    public List<BlockStruct> operationsDesc;
    public List<BlockStruct> customFonctionDesc;
    public List<BlockStruct> soundsDesc;
    public List<BlockStruct> conditionDesc;
    public Dictionary<string, string> descriptions;
    public GameObject tagObjectsFeedback_parent;
    public GameObject prefab_tagObjectsFeedback;

    public GameObject HoverText;
    public List<GameObject> categoryButtons;
    public GameObject categoryBtnCondition;
    public GameObject categoryBtnUnit;
    public GameObject categoryBtnMusic;
    public GameObject categoryBtnOperation;
    public GameObject categoryBtnPrefab;
    public GameObject categoryBtnVariable;
    public GameObject prefabDropZone;
    public GameObject variableCreationBtn;
    public GameObject emptyBlocsObject;
    public GameObject snapCodeFx;
    /// <summary>
    /// Rebuilt by LoadUserPrefabsBlocs. It pairs each palette object with its prefab data so that
    /// updatePrefabList can decide its visibility.
    /// </summary>
    public List<InfoPrefab> prefabs;

    /// <summary>
    /// One list per BlockTag, indexed by the enum value. It holds only the function names that
    /// passed the mode filters and were actually docked, and getTagOfBloc searches it.
    /// </summary>
    private List<List<BlockName>> blockPerTag;
    /// <summary>
    /// Block components of the docked function templates. ToogleGravityRelatedBlocs walks this
    /// list, and actualizeList swaps an entry in place.
    /// </summary>
    private List<Block> fonctionBlocs;
    /// <summary>
    /// Entries are removed by DestroyObjectRef once their brick instance no longer exists in the
    /// level.
    /// </summary>
    private List<UnitReferenceStruct> myUnitReferenceStruct = new List<UnitReferenceStruct>();

    /// <summary>
    /// Uniform x/y scale given to every created block; z is always set to 1.
    /// </summary>
    public static float blockSize = 1f;

    #region Prefabs
    /// <summary>
    /// Static prefab references filled once by LoadCodeResources. A missing resource leaves its
    /// field null for every later factory call.
    /// </summary>
    public static GameObject blocLimiterPrefab;
    public static GameObject variablePrefab;
    public static GameObject variableIntPrefab;
    public static GameObject unitPrefab;
    public static GameObject prefabFonctionPrefab;

    private static GameObject fonctionPrefab;
    private static GameObject loopPrefab;
    private static GameObject variableDistPrefab;
    private static GameObject variableAleatPrefab;
    private static GameObject variablefonctionPrefab;
    private static GameObject soundPrefab;
    private static GameObject tagPrefab;
    private static GameObject dropdownDoubleSlot;
    private static GameObject dropdownSingle;
    private static GameObject unitAttribPrefab;
    private static GameObject textPrefab;

    /// <summary>
    /// Instance sprites. The static CreateUnitGameObject reaches them through instance for the
    /// SELF_UNIT and PLAYER_UNIT ids.
    /// </summary>
    private Sprite playerUnit;
    private Sprite selfUnit;
    #endregion

    #region enum
    /// <summary>
    /// The integer values double as list indices in tagObjects, tagObjectsFeedback and blockPerTag.
    /// Each member name also builds a localization term, for example "tag_Move". Inserting or
    /// reordering members therefore shifts every index and term.
    /// </summary>
    public enum BlockTag
    {
        Basic,
        Move,
        Fly,
        Armed,
        Bump,
        Logic,
        Test,
        Wizard,
        Gravity,
        Door,
        Powerup
    }

    /// <summary>
    /// Serializable so the descriptor lists can be edited in the Unity inspector.
    /// </summary>
    [Serializable]
    public struct BlockStruct
    {
        public BlockName name;
        public string description;
        public bool godModeOnly;
        public BlockTag tag;
    }
    #endregion

    /// <summary>
    /// Static, and reset to true by every Awake. The palette is built on the first OnInspectorOpen
    /// after each Awake, and never again for that instance.
    /// </summary>
    static bool firstOpen;
    /// <summary>
    /// Cached in Start. CreateUnitGameObject and ReloadInspector use it.
    /// </summary>
    UnitCodeManager ucm;

    #region MonoBehaviour
    /// <summary>
    /// Each Resources.Load result is assigned inside the if condition and checked for null. A
    /// missing asset only logs an error, and loading continues with the remaining ones.
    /// </summary>
    void LoadCodeResources()
    {
        if ((blocLimiterPrefab = Resources.Load<GameObject>("Block/V2/BlockLimiter")) == null)
        {
            Debug.LogError("Resource 'Block/V2/BlockLimiter' is missing");
        }

        if ((fonctionPrefab = Resources.Load<GameObject>("Block/V2/Fonction")) == null)
        {
            Debug.LogError("Resource 'Block/V2/Fonction' is missing");
        }

        if ((loopPrefab = Resources.Load<GameObject>("Block/V2/Loop")) == null)
        {
            Debug.LogError("Resource 'Block/V2/Loop' is missing");
        }

        if ((variableIntPrefab = Resources.Load<GameObject>("Block/V2/VariableInt")) == null)
        {
            Debug.LogError("Resource 'Block/V2/VariableInt' is missing");
        }

        if ((variableAleatPrefab = Resources.Load<GameObject>("Block/V2/VariableAleat")) == null)
        {
            Debug.LogError("Resource 'Block/V2/VariableAleat' is missing");
        }

        if ((variableDistPrefab = Resources.Load<GameObject>("Block/V2/VariableDist")) == null)
        {
            Debug.LogError("Resource 'Block/V2/VariableDist' is missing");
        }

        if ((soundPrefab = Resources.Load<GameObject>("Block/V2/VariableSound")) == null)
        {
            Debug.LogError("Resource 'Block/V2/VariableSound' is missing");
        }

        if ((tagPrefab = Resources.Load<GameObject>("Block/V2/Tag")) == null)
        {
            Debug.LogError("Resource 'Block/V2/Tag' is missing");
        }

        if ((variablefonctionPrefab = Resources.Load<GameObject>("Block/V2/VariableFonction")) == null)
        {
            Debug.LogError("Resource 'Block/V2/VariableFonction' is missing");
        }

        if ((variablePrefab = Resources.Load<GameObject>("Block/V2/Variable")) == null)
        {
            Debug.LogError("Resource 'Block/V2/Variable' is missing");
        }

        if ((dropdownDoubleSlot = Resources.Load<GameObject>("Block/V2/DropdownDoubleSlot")) == null)
        {
            Debug.LogError("Resource 'Block/V2/DropdownDoubleSlot' is missing");
        }
        if ((dropdownSingle = Resources.Load<GameObject>("Block/V2/DropdownSingle")) == null)
        {
            Debug.LogError("Resource 'Block/V2/DropdownSingle' is missing");
        }
        if ((unitAttribPrefab = Resources.Load<GameObject>("Block/V2/UnitAttrib")) == null)
        {
            Debug.LogError("Resource 'Block/V2/UnitAttrib' is missing");
        }
        if ((prefabFonctionPrefab = Resources.Load<GameObject>("Block/V2/PrefabFonction")) == null)
        {
            Debug.LogError("Resource 'Block/V2/PrefabFonction' is missing");
        }

        if ((unitPrefab = Resources.Load<GameObject>("Block/V2/Unit")) == null)
        {
            Debug.LogError("Resource 'Block/V2/Unit' is missing");
        }
        if ((textPrefab = Resources.Load<GameObject>("Block/V2/VariableText")) == null)
        {
            Debug.LogError("Resource 'Block/V2/VariableText' is missing");
        }

        // Sprites for the two special unit ids, used by CreateUnitGameObject.
        if ((playerUnit = Resources.Load<Sprite>("Block/V2/AvatarHead")) == null)
        {
            Debug.LogError("Resource 'Block/V2/AvatarHead' is missing");
        }
        if ((selfUnit = Resources.Load<Sprite>("Block/V2/Me")) == null)
        {
            Debug.LogError("Resource 'Block/V2/Me' is missing");
        }
    }

    /// <summary>
    /// Loads resources here, before any Start or OnInspectorOpen, so the static factories find
    /// their prefabs.
    /// </summary>
    void Awake()
    {
        instance = this;
        firstOpen = true;

        LoadCodeResources();
    }

    /// <summary>
    /// Reads the unit code manager from the level data. CreateUnitGameObject needs it, so unit
    /// blocks cannot be built before Start.
    /// </summary>
    void Start()
    {
        ucm = Settings.levelData.unitCodeManager;
    }

    /// <summary>
    /// Order matters. createTag must run first because LoadFonctionBlocs indexes tagObjects and
    /// blockPerTag. hideEmptyTag runs last because it checks whether each tag section received any
    /// block.
    /// </summary>
    void LoadCodeBlocs()
    {
        createTag();

        LoadFonctionBlocs();
        LoadControlBlocs();
        LoadConditionBlocs();
        LoadOperationBlocs();
        LoadVariableBlocs();
        LoadLevelVariables();
        LoadSoundBlocs();
        LoadUserPrefabsBlocs();

        hideEmptyTag();
    }

    /// <summary>
    /// Runs after every Update, so the nearest-slot feedback reflects this frame's drag positions.
    /// </summary>
    public void LateUpdate()
    {
        Slot.actualizeNearestSlotFeedback();
    }

    /// <summary>
    /// Builds the palette only once, then refreshes the parts that depend on the selected object:
    /// tag order and visibility, prefab visibility, and gravity-restricted blocks.
    /// </summary>
    public void OnInspectorOpen(LevelObjectInstance selected)
    {
        if (firstOpen)
        {
            LoadCodeBlocs();
            firstOpen = false;
        }

        updateTagList(selected.levelObject);
        updatePrefabList(selected.levelObject);
        ToogleGravityRelatedBlocs(GuiEditManager.Instance.gravity);
    }
    #endregion

    /// <summary>
    /// Shows the help object only while the opened code area has no child blocks. opennedNext must
    /// have been set by ReloadInspector first, or this dereferences null.
    /// </summary>
    public void showDragCodeHelp()
    {
        emptyBlocsObject.SetActive(opennedNext.transform.childCount == 0);
    }

    #region Load Fonctions Blocs
    /// <summary>
    /// Deactivates every tag section whose content has no children. In debug builds the Test
    /// section stays visible even when it is empty.
    /// </summary>
    void hideEmptyTag()
    {
        for (int i = 0; i < tagObjects.Count; i++)
        {
            if (tagObjects[i].GetComponent<TagElement>().content.childCount == 0)
            {
                if (!((BlockTag)i == BlockTag.Test && Debug.isDebugBuild))
                {
                    tagObjects[i].SetActive(false);
                }
            }
        }
    }

    /// <summary>
    /// resetTagOrder first puts the listed tags in a fixed order at the top. Each tag the object
    /// lacks is then moved to the last sibling in enum order. Example: an object with only Move
    /// keeps Move near the top, and Basic, Fly, Armed and the rest end up below it in enum order.
    /// Test counts as present in debug builds.
    /// </summary>
    void updateTagList(LevelObject lo)
    {
        resetTagOrder();
        for (int i = 0; i < tagObjects.Count; i++)
        {
            if (lo.tagList.Contains((BlockTag)i) || (((BlockTag)i == BlockTag.Test && Debug.isDebugBuild)))
            {
                tagObjects[i].GetComponent<TagElement>().activateTag(false);
                tagObjectsFeedback[i].SetActive(true);
            }
            else
            {
                tagObjects[i].GetComponent<TagElement>().desactivateTag(false);
                tagObjects[i].transform.SetSiblingIndex(tagObjects[i].transform.parent.childCount - 1);
                tagObjectsFeedback[i].SetActive(false);
            }
        }
        // Relayouts the dock after sibling indices changed.
        GuiEditManager.Instance.updateCodeLayout(GuiEditManager.Instance.dock);
    }

    /// <summary>
    /// Creates one tag section and one feedback label per BlockTag member. It adds to tagObjects,
    /// tagObjectsFeedback and blockPerTag in the same iteration, so their indices stay equal to the
    /// enum values.
    /// </summary>
    void createTag()
    {
        Transform categoryContent = Content.transform.Find("Fonctions").Find("Viewport").Find("Content").transform;
        tagObjects = new List<GameObject>();
        tagObjectsFeedback = new List<GameObject>();
        blockPerTag = new List<List<BlockName>>();

        for (int i = 0; i < Enum.GetNames(typeof(BlockTag)).Length; i++)
        {
            blockPerTag.Add(new List<BlockName>());
            GameObject go = GameObject.Instantiate(tagPrefab);
            go.transform.SetParent(categoryContent);
            go.transform.localScale = new Vector3(1f, 1f, 1f);
            go.transform.localPosition = new Vector3(go.transform.localPosition.x, go.transform.localPosition.y, 0f);
            // The localization term is "tag_" plus the enum member name, for example "tag_Door".
            go.GetComponent<TagElement>().tagName.text = LocalizationManager.GetTermTranslation("tag_" + Enum.GetNames(typeof(BlockTag))[i]);
            go.GetComponent<TagElement>().blockTag = (BlockTag)Enum.GetValues(typeof(BlockTag)).GetValue(i);
            tagObjects.Add(go);

            GameObject goF = GameObject.Instantiate(prefab_tagObjectsFeedback);
            goF.transform.SetParent(tagObjectsFeedback_parent.transform);
            goF.transform.localScale = new Vector3(1f, 1f, 1f);
            goF.transform.localPosition = new Vector3(goF.transform.localPosition.x, goF.transform.localPosition.y, 0f);
            goF.GetComponentInChildren<Localize>().Term = "tag_" + Enum.GetNames(typeof(BlockTag))[i];
            tagObjectsFeedback.Add(goF);
        }

        // Outside debug builds the Test section is created but hidden.
        if (!Debug.isDebugBuild)
        {
            tagObjects[(int)BlockTag.Test].SetActive(false);
        }
        resetTagOrder();
        // Each SetSiblingIndex(0) moves that label to the front, so the final order is the reverse
        // of these calls: Test, Wizard, Gravity, Door, Bump, Armed, Move, Fly. Basic, Logic and
        // Powerup follow in creation order.
        tagObjectsFeedback[(int)BlockTag.Fly].transform.SetSiblingIndex(0);
        tagObjectsFeedback[(int)BlockTag.Move].transform.SetSiblingIndex(0);
        tagObjectsFeedback[(int)BlockTag.Armed].transform.SetSiblingIndex(0);
        tagObjectsFeedback[(int)BlockTag.Bump].transform.SetSiblingIndex(0);
        tagObjectsFeedback[(int)BlockTag.Door].transform.SetSiblingIndex(0);
        tagObjectsFeedback[(int)BlockTag.Gravity].transform.SetSiblingIndex(0);
        tagObjectsFeedback[(int)BlockTag.Wizard].transform.SetSiblingIndex(0);
        tagObjectsFeedback[(int)BlockTag.Test].transform.SetSiblingIndex(0);

    }
    /// <summary>
    /// Uses the same move-to-front trick, so the top order becomes Test, Wizard, Gravity, Door,
    /// Bump, Armed, Move, Fly, Basic. Logic and Powerup are not moved and stay below in their
    /// existing relative order.
    /// </summary>
    void resetTagOrder()
    {
        tagObjects[(int)BlockTag.Basic].transform.SetSiblingIndex(0);
        tagObjects[(int)BlockTag.Fly].transform.SetSiblingIndex(0);
        tagObjects[(int)BlockTag.Move].transform.SetSiblingIndex(0);
        tagObjects[(int)BlockTag.Armed].transform.SetSiblingIndex(0);
        tagObjects[(int)BlockTag.Bump].transform.SetSiblingIndex(0);
        tagObjects[(int)BlockTag.Door].transform.SetSiblingIndex(0);
        tagObjects[(int)BlockTag.Gravity].transform.SetSiblingIndex(0);
        tagObjects[(int)BlockTag.Wizard].transform.SetSiblingIndex(0);
        tagObjects[(int)BlockTag.Test].transform.SetSiblingIndex(0);
    }

    /// <summary>
    /// Builds one log string listing every tag followed by the names docked under it.
    /// </summary>
    public void PrintBlockNamePerTagList()
    {
        string log = "=> Blocs per tag";

        for (int i = 0; i < blockPerTag.Count; i++)
        {
            log += (BlockTag)i + " :\n";
            foreach (var bloc in blockPerTag[i])
            {
                log += ("\t" + bloc.ToString() + "\n");
            }
        }
        Debug.Log(log);
    }

    /// <summary>
    /// Linear search in enum order that returns the first tag whose list contains the name. A name
    /// that was never docked, for example one filtered out in Adventure mode, falls back to Basic.
    /// </summary>
    BlockTag getTagOfBloc(BlockName bloc)
    {
        for (int i = 0; i < blockPerTag.Count; i++)
        {
            BlockTag tag = (BlockTag)i;
            foreach (var elem in blockPerTag[i])
            {
                if (elem == bloc)
                {
                    return tag;
                }
            }
        }
        return BlockTag.Basic;
    }

    /// <summary>
    /// Builds the function templates after two filters. In Adventure mode a block needs a nonzero
    /// count in availableBlocs, and outside God mode godModeOnly entries are skipped. Each kept
    /// block is recorded in blockPerTag, docked into its tag section and added to fonctionBlocs.
    /// </summary>
    void LoadFonctionBlocs()
    {
        fonctionBlocs = new List<Block>();

        foreach (var b in fonctionsDesc)
        {
            var name = b.name;
            if (Settings.state == Settings.State.Adventure)
            {
                // ContainsKey is tested first, so the indexer on the right of || only runs for
                // existing keys and cannot throw.
                if (!Settings.levelData.adventure.availableBlocs.ContainsKey(name) || Settings.levelData.adventure.availableBlocs[name] == 0)
                {
                    continue;
                }
            }

            if (Settings.state != Settings.State.God && b.godModeOnly)
            {
                continue;
            }

            var go = CreateFonction(name);
            if (go == null) continue;
            // Locks drag handlers of children, such as the default int variable, so only the whole
            // block can be pulled from the palette.
            go.GetComponent<DragHandler>().disableDragHandlerInChildren();
            var tagContent = tagObjects[(int)b.tag].GetComponent<TagElement>().content;
            blockPerTag[(int)b.tag].Add(name);
            DockBlocInto(go, tagContent);
            var fonctionBloc = go.GetComponent<Block>();
            fonctionBlocs.Add(fonctionBloc);
            fonctionBloc.handleBlockLimiterCreation(name);
        }
    }

    /// <summary>
    /// Replaces the first entry whose fName matches, at the same index, so list order is kept. If
    /// no entry matches, the list is unchanged.
    /// </summary>
    public void actualizeList(BlockName name, Block newBlock)
    {
        for (int i = 0; i < fonctionBlocs.Count; i++)
        {
            if (fonctionBlocs[i].fName == name)
            {
                fonctionBlocs.RemoveAt(i);
                fonctionBlocs.Insert(i, newBlock);
                break;
            }
        }
    }

    /// <summary>
    /// Instantiates the generic function prefab and names it "f_" plus the block name;
    /// ReloadInspector finds palette blocks by that prefix. It then sets the translated label and,
    /// per block name, activates the slot containers and fills them with default child variables.
    /// </summary>
    public static GameObject CreateFonction(BlockName name)
    {
        GameObject go = GameObject.Instantiate(fonctionPrefab);
        go.transform.localScale = new Vector3(blockSize, blockSize, 1f);
        go.transform.localPosition = new Vector3(go.transform.localPosition.x, go.transform.localPosition.y, 0f);

        Block block = go.GetComponent<Block>();
        block.fName = name;
        go.name = "f_" + name;


        if (block.Name != null)
        {
            // The localization term is the enum name passed through Utils.SetSpaceBeforeUpperCase.
            // An empty translation logs a warning, and the label shows "[!] " followed by that
            // term.
            string res = Utils.SetSpaceBeforeUpperCase(name.ToString());
            string translation = LocalizationManager.GetTermTranslation(res);
            if (translation == string.Empty)
            {
                Debug.LogWarning("No localization found for function " + name);
                block.Name.text = "[!] " + res;
            }
            else
            {
                block.Name.text = translation;
            }
        }

        // Each case activates the slot's parent container, not just the slot, and some cases also
        // add a default value block into it. Names not listed keep the prefab's default layout.
        switch (name)
        {
            case BlockName.MoveForward:
            case BlockName.MoveBackward:
            case BlockName.GoUp:
            case BlockName.GoDown:
            case BlockName.TurnTo:
                AddIntVariable(block);
                break;

            // When editing ends, the wait value is raised to at least 1. Example: entering 0
            // leaves varIntTwo at 1.
            case BlockName.Wait:
            case BlockName.WaitUntilInput:
                GameObject varWait = AddIntVariable(block);
                Block waitBlock = varWait.transform.GetComponent<Block>();
                InputField inputWait = varWait.GetComponentInChildren<InputField>();
                inputWait.onEndEdit.AddListener(delegate { ClampToMinimumOne(waitBlock); });
                break;

            // These blocks get an int value plus an empty object slot.
            case BlockName.Incremente:
            case BlockName.Decremente:
            case BlockName.Fixe:
                AddIntVariable(block);
                block.SlotObject.transform.parent.gameObject.SetActive(true);
                break;

            case BlockName.Passe:
                block.SlotObject.transform.parent.gameObject.SetActive(true);
                block.SlotBool.transform.parent.gameObject.SetActive(true);
                break;

            case BlockName.Invoke:
            case BlockName.ShootAt:
                block.SlotObject.transform.parent.gameObject.SetActive(true);
                break;

            // The object slot is prefilled with a player unit block. Through CreateUnitGameObject
            // this needs instance and its ucm, which Start sets.
            case BlockName.RunAway:
                AddIntVariable(block);
                block.SlotObject.transform.parent.gameObject.SetActive(true);
                GameObject varRun = CreateUnitGameObject(PLAYER_UNIT, null);
                varRun.transform.SetParent(block.SlotObject.transform);
                break;

            case BlockName.Follow:
                AddIntVariable(block);
                block.SlotObject.transform.parent.gameObject.SetActive(true);
                GameObject varFol = CreateUnitGameObject(PLAYER_UNIT, null);
                varFol.transform.SetParent(block.SlotObject.transform);
                break;

            case BlockName.Teleport:
                block.SlotObject.transform.parent.gameObject.SetActive(true);
                block.SlotObjectTwo.transform.parent.gameObject.SetActive(true);
                break;

            // The dropdown prefab is loaded per call from "Block/V2/Variable" plus the enum name,
            // for example "Block/V2/VariableJump". It is not cached in LoadCodeResources.
            case BlockName.Jump:
            case BlockName.TurnToDir:
            case BlockName.FixTimeTo:
            case BlockName.ChangeLayerTo:
            case BlockName.PlayMusic:
            case BlockName.DefineInstrument:
            case BlockName.Eject:
            case BlockName.Shoot:
            case BlockName.ChangeGravityForce:
            case BlockName.Emoji:
                AddDropdownVariable(block, name);
                break;
            case BlockName.DrawText:
            case BlockName.CallFonction:
                AddTextVariable(block);
                break;

            // A text value followed by an int value. The int is clamped to at least 1 when editing
            // ends.
            case BlockName.DrawTextWithTime:
                AddTextVariable(block);
                GameObject varInt = AddIntVariable(block);

                Block intBlock = varInt.transform.GetComponent<Block>();
                InputField input = varInt.GetComponentInChildren<InputField>();
                input.onEndEdit.AddListener(delegate { ClampToMinimumOne(intBlock); });


                break;

            case BlockName.Speak:
                AddTextVariable(block);
                GameObject varInt2 = AddIntVariable(block);

                Block intBlock2 = varInt2.transform.GetComponent<Block>();
                InputField input2 = varInt2.GetComponentInChildren<InputField>();
                input2.onEndEdit.AddListener(delegate { ClampToMinimumOne(intBlock2); });

                break;

            case BlockName.PlaySound:
                block.SlotSound.transform.parent.gameObject.SetActive(true);
                break;

            // Same int slot as the move blocks, but the default value is 90 instead of 1.
            case BlockName.LookAtAngle:
                AddIntVariable(block, 90);
                break;

            case BlockName.LookAtTarget:
                block.SlotObject.transform.parent.gameObject.SetActive(true);
                break;
        }
        return go;
    }

    /// <summary>
    /// Only raises values below 1. Example: -5 becomes 1, and 3 stays 3.
    /// </summary>
    static void ClampToMinimumOne(Block block)
    {
        if (block.varIntTwo < 1)
        {
            block.varIntTwo = 1;
        }
    }

    /// <summary>
    /// Activates the int slot's container and parents a new int variable under SlotIntFull with
    /// varIntTwo = defaultValue. The variable is returned so callers can attach listeners to its
    /// InputField.
    /// </summary>
    static GameObject AddIntVariable(Block block, int defaultValue = 1)
    {
        block.SlotIntFull.transform.parent.gameObject.SetActive(true);
        GameObject var = GameObject.Instantiate(variableIntPrefab);
        if (var != null)
        {
            var.transform.SetParent(block.SlotIntFull.transform);
            var.transform.localScale = Vector3.one;
            var.transform.localPosition = new Vector3(var.transform.localPosition.x, var.transform.localPosition.y, 0f);
            var.transform.GetComponent<Block>().varIntTwo = defaultValue;
        }
        return var;
    }

    /// <summary>
    /// Same pattern as AddIntVariable, but the prefab is chosen by block name and placed under
    /// SlotDropDown.
    /// </summary>
    static GameObject AddDropdownVariable(Block block, BlockName name)
    {
        block.SlotDropDown.transform.parent.gameObject.SetActive(true);
        GameObject var = GameObject.Instantiate(Resources.Load<GameObject>("Block/V2/Variable" + name));
        if (var != null)
        {
            var.transform.SetParent(block.SlotDropDown.transform);
            var.transform.localScale = Vector3.one;
            var.transform.localPosition = new Vector3(var.transform.localPosition.x, var.transform.localPosition.y, 0f);
        }
        return var;
    }

    /// <summary>
    /// Same pattern, with the shared text prefab placed under SlotText.
    /// </summary>
    static GameObject AddTextVariable(Block block)
    {
        block.SlotText.transform.parent.gameObject.SetActive(true);
        GameObject var = GameObject.Instantiate(textPrefab);
        if (var != null)
        {
            var.transform.SetParent(block.SlotText.transform);
            var.transform.localScale = Vector3.one;
            var.transform.localPosition = new Vector3(var.transform.localPosition.x, var.transform.localPosition.y, 0f);
        }
        return var;
    }

    /// <summary>
    /// Every function template for which Block.IsForbiddenIfObjectMobile is true is disabled when
    /// gravity is on and re-enabled when it is off. The layout refresh is deferred a frame and only
    /// requested when at least one such block exists.
    /// </summary>
    public void ToogleGravityRelatedBlocs(bool gravity)
    {
        bool hasChanged = false;
        foreach (Block b in fonctionBlocs)
        {
            if (Block.IsForbiddenIfObjectMobile(b.fName))
            {
                toogleBlocActivation(b, !gravity);
                hasChanged = true;
            }
        }

        if (hasChanged)
        {
            GuiEditManager.Instance.updateCodeLayoutAfterFrame();
        }
    }

    /// <summary>
    /// Switches the DragHandler and tints the block's first child Image: the fixed enabled colour
    /// when on, a uniform grey when off.
    /// </summary>
    void toogleBlocActivation(Block block, bool enable)
    {
        DragHandler blockDH = block.gameObject.GetComponent<DragHandler>();
        Image blockImage = block.transform.GetChild(0).GetComponent<Image>();
        blockDH.enabled = enable;
        if (enable)
        {
            blockImage.color = new Color(0.1843f, 0.1765f, 0.6078f);
        }
        else
        {
            blockImage.color = new Color(0.4824f, 0.4824f, 0.4824f);
        }
    }
    #endregion

    #region Load Controle Blocs
    /// <summary>
    /// In Adventure mode a control block only needs its key in availableBlocs. A zero count does
    /// not exclude it here, and godModeOnly is not checked.
    /// </summary>
    void LoadControlBlocs()
    {
        Transform controlContent = Content.transform.Find("Controles").Find("Viewport").Find("Content").transform;

        foreach (var b in controlesDesc)
        {
            var name = b.name;
            if (Settings.state == Settings.State.Adventure && !Settings.levelData.adventure.availableBlocs.ContainsKey(name))
            {
                continue;
            }

            var go = CreateLoop(name);
            if (go == null) continue;
            DockBlocInto(go, controlContent);
            go.GetComponent<Block>().handleBlockLimiterCreation(name);
        }
    }

    /// <summary>
    /// Builds a loop or branch block. If, ElseIf and LoopIf show the bool slot and the "Alors"
    /// object found next to its container. LoopTime shows the int slot and sets its existing child
    /// Block to 1, so the loop prefab must already hold a Block under SlotIntFull.
    /// </summary>
    public static GameObject CreateLoop(BlockName name)
    {
        GameObject go = GameObject.Instantiate(loopPrefab);
        Block block = go.GetComponent<Block>();
        block.fName = name;
        go.name = "f_" + name;

        if (block.Name != null)
        {
            string res = Utils.SetSpaceBeforeUpperCase(name.ToString());
            res = LocalizationManager.GetTermTranslation(res);
            // A missing translation only logs the name, and the label is then set to the empty
            // result.
            if (res == string.Empty)
            {
                Debug.Log(name.ToString());

            }
            block.Name.text = res;
        }
        switch (name)
        {
            case BlockName.If:
                block.SlotBool.SetActive(true);
                block.SlotBool.transform.parent.gameObject.SetActive(true);
                block.SlotBool.transform.parent.parent.Find("Alors").gameObject.SetActive(true);
                break;
            case BlockName.ElseIf:
                block.SlotBool.SetActive(true);
                block.SlotBool.transform.parent.gameObject.SetActive(true);

                block.SlotBool.transform.parent.parent.Find("Alors").gameObject.SetActive(true);
                break;
            case BlockName.LoopIf:
                block.SlotBool.SetActive(true);
                block.SlotBool.transform.parent.gameObject.SetActive(true);
                block.SlotBool.transform.parent.parent.Find("Alors").gameObject.SetActive(true);

                break;
            case BlockName.LoopTime:
                block.SlotIntFull.SetActive(true);
                block.SlotIntFull.GetComponentInChildren<Block>().varIntTwo = 1;
                break;
        }
        go.transform.localScale = new Vector3(blockSize, blockSize, 1f);
        go.transform.localPosition = new Vector3(go.transform.localPosition.x, go.transform.localPosition.y, 0f);
        return go;
    }
    #endregion

    #region Load Conditions Blocs
    /// <summary>
    /// Condition blocks have no mode filter. Names the factory rejects return null and are skipped.
    /// </summary>
    void LoadConditionBlocs()
    {
        Transform conditionContent = Content.transform.Find("Conditions").Find("Viewport").Find("Content").transform;

        foreach (var b in conditionDesc)
        {
            var name = b.name;

            var go = CreateCondition(name);
            if (go == null) continue;
            DockBlocInto(go, conditionContent);
        }
    }

    /// <summary>
    /// Most cases use the double-slot prefab: child 0/0 is the first Slot, child 1 holds the
    /// dropdown, and child 2/0 is the second Slot. Each case maps those slots to Block fields, sets
    /// their return types and fills the dropdown keys. Unknown names log an error and return null.
    /// </summary>
    public static GameObject CreateCondition(BlockName name)
    {
        GameObject go = null;
        Block block = null;
        Slot first, second = null;
        DropdownI18N dropDownI18N = null;

        switch (name)
        {
            case BlockName.VariableBool:
                go = GameObject.Instantiate(dropdownSingle);
                block = go.GetComponent<Block>();
                dropDownI18N = go.GetComponentInChildren<DropdownI18N>();

                block.fName = BlockName.VariableBool;
                block.rtype = Block.BlockReturnType.rtBool;
                // DropdownI18N receives translation keys, and actualize rebuilds the options from
                // them.
                dropDownI18N.keysI18N = new string[]
                {
                    "True",
                    "False",
                };
                dropDownI18N.actualize();
                break;
            // Compares two object slots. The first is prefilled with a SELF_UNIT block.
            case BlockName.MathCondition:
                go = GameObject.Instantiate(dropdownDoubleSlot);
                block = go.GetComponent<Block>();
                first = go.transform.GetChild(0).GetChild(0).GetComponent<Slot>();
                dropDownI18N = go.transform.GetChild(1).GetComponentInChildren<DropdownI18N>();
                second = go.transform.GetChild(2).GetChild(0).GetComponent<Slot>();

                block.fName = BlockName.MathCondition;
                block.SlotObject = first.gameObject;
                block.SlotObjectTwo = second.gameObject;

                first.rtype = Block.BlockReturnType.rtIdObj;
                GameObject varU = CreateUnitGameObject(SELF_UNIT, null);
                varU.transform.SetParent(first.transform);

                second.rtype = Block.BlockReturnType.rtIdObj;

                dropDownI18N.keysI18N = new string[]
                {
                    "See",
                    "Do not see",
                };
                dropDownI18N.actualize();
                go.GetComponent<DragHandler>().disableDragHandlerInChildren();
                break;
            case BlockName.IsTouching:
                go = GameObject.Instantiate(dropdownDoubleSlot);
                block = go.GetComponent<Block>();
                first = go.transform.GetChild(0).GetChild(0).GetComponent<Slot>();
                dropDownI18N = go.transform.GetChild(1).GetComponentInChildren<DropdownI18N>();
                second = go.transform.GetChild(2).GetChild(0).GetComponent<Slot>();

                block.fName = BlockName.IsTouching;
                block.SlotObject = first.gameObject;
                block.SlotObjectTwo = second.gameObject;

                first.rtype = Block.BlockReturnType.rtIdObj;
                GameObject varU2 = CreateUnitGameObject(SELF_UNIT, null);
                varU2.transform.SetParent(first.transform);

                second.rtype = Block.BlockReturnType.rtIdObj;

                dropDownI18N.keysI18N = new string[]
                {
                    "touche",
                    "touche pas"
                };
                dropDownI18N.actualize();
                go.GetComponent<DragHandler>().disableDragHandlerInChildren();
                break;
            // Compares two ints: SlotIntEmpty holds the left operand and SlotIntFull the right.
            // SetBackgroundColor is called after rtype, so the colour matches the int type.
            case BlockName.MathEgal:
                go = GameObject.Instantiate(dropdownDoubleSlot);
                block = go.GetComponent<Block>();
                first = go.transform.GetChild(0).GetChild(0).GetComponent<Slot>();
                dropDownI18N = go.transform.GetChild(1).GetComponentInChildren<DropdownI18N>();
                second = go.transform.GetChild(2).GetChild(0).GetComponent<Slot>();

                block.fName = BlockName.MathEgal;
                block.SlotIntEmpty = first.gameObject;
                block.SlotIntFull = second.gameObject;

                first.rtype = Block.BlockReturnType.rtInt;
                first.SetBackgroundColor();
                second.rtype = Block.BlockReturnType.rtInt;
                second.SetBackgroundColor();
                dropDownI18N.keysI18N = new string[]
                {
                    "=",
                    "<",
                    ">",
                    "≤",
                    "≥",
                };
                dropDownI18N.actualize();
                break;

            // Combines two bool slots with the chosen connector.
            case BlockName.MathAnd:
                go = GameObject.Instantiate(dropdownDoubleSlot);
                block = go.GetComponent<Block>();
                first = go.transform.GetChild(0).GetChild(0).GetComponent<Slot>();
                dropDownI18N = go.transform.GetChild(1).GetComponentInChildren<DropdownI18N>();
                second = go.transform.GetChild(2).GetChild(0).GetComponent<Slot>();

                block.fName = BlockName.MathAnd;
                block.SlotBool = first.gameObject;
                block.SlotBoolTwo = second.gameObject;

                first.rtype = Block.BlockReturnType.rtBool;
                first.SetBackgroundColor();
                second.rtype = Block.BlockReturnType.rtBool;
                second.SetBackgroundColor();
                dropDownI18N.keysI18N = new string[]
                {
                    "and",
                    "ou"
                };

                dropDownI18N.actualize();
                break;
            // Both object slots start empty, unlike MathCondition and IsTouching.
            case BlockName.Trigger:
                go = GameObject.Instantiate(dropdownDoubleSlot);
                block = go.GetComponent<Block>();
                first = go.transform.GetChild(0).GetChild(0).GetComponent<Slot>();
                dropDownI18N = go.transform.GetChild(1).GetComponentInChildren<DropdownI18N>();
                second = go.transform.GetChild(2).GetChild(0).GetComponent<Slot>();

                block.fName = BlockName.Trigger;
                block.SlotObject = first.gameObject;
                block.SlotObjectTwo = second.gameObject;

                first.rtype = Block.BlockReturnType.rtIdObj;
                second.rtype = Block.BlockReturnType.rtIdObj;

                dropDownI18N.keysI18N = new string[]
                {
                    "dedans",
                    "dehors"
                };
                dropDownI18N.actualize();
                break;
            // Uses the unit attribute prefab as a bool reporter, and hides its Text component.
            case BlockName.UnitAttribBool:
                go = GameObject.Instantiate(unitAttribPrefab);
                block = go.GetComponent<Block>();
                block.rtype = Block.BlockReturnType.rtBool;
                block.setBackgroundColor();
                dropDownI18N = go.GetComponentInChildren<DropdownI18N>();
                dropDownI18N.keysI18N = new string[]
                {
                    "grounded",
                    "not grounded",
                    "opened",
                    "closed",
                    "enabled",
                    "disabled"
                };
                dropDownI18N.actualize();
                block.Text.enabled = false;
                break;

            default:
                Debug.LogError("Wrong Block " + name.ToString());
                return null;
        }

        // Every case above assigns block. This only covers a case that leaves it null.
        if (block == null)
        {
            block = go.GetComponent<Block>();
        }

        // Shared finishing steps for all cases: name, "f_" object name, translated label and
        // scale.
        block.fName = name;
        go.name = "f_" + name;


        if (block.Name != null)
        {
            string res = Utils.SetSpaceBeforeUpperCase(name.ToString());
            res = LocalizationManager.GetTermTranslation(res);
            if (res == string.Empty)
            {
                Debug.Log(name.ToString());

            }
            block.Name.text = res;
        }

        go.transform.localScale = new Vector3(blockSize, blockSize, 1f);
        go.transform.localPosition = new Vector3(go.transform.localPosition.x, go.transform.localPosition.y, 0f);
        return go;
    }
    #endregion

    #region Load Operations Blocs
    /// <summary>
    /// Operation blocks are docked in descriptor order, with no mode filter.
    /// </summary>
    void LoadOperationBlocs()
    {
        Transform operationContent = Content.transform.Find("Operations").Find("Viewport").Find("Content").transform;

        foreach (var b in operationsDesc)
        {
            var name = b.name;
            var go = CreateOperation(name);
            if (go == null) continue;
            DockBlocInto(go, operationContent);
        }
    }

    /// <summary>
    /// IntValue, NbAleatoireEntre and DistanceEntre use their dedicated prefabs unchanged. Only
    /// MathPlus and UnitAttribInt are configured further. Unknown names log an error and return
    /// null before anything is instantiated.
    /// </summary>
    public static GameObject CreateOperation(BlockName name)
    {
        GameObject go = null;
        Block block = null;
        Slot first, second = null;
        DropdownI18N dropDownI18N = null;

        switch (name)
        {
            case BlockName.IntValue:
                go = GameObject.Instantiate(variableIntPrefab);
                break;
            case BlockName.NbAleatoireEntre:
                go = GameObject.Instantiate(variableAleatPrefab);
                break;
            case BlockName.DistanceEntre:
                go = GameObject.Instantiate(variableDistPrefab);
                break;
            // Arithmetic between two int slots. The operator dropdown has four entries, and the
            // block itself returns rtInt.
            case BlockName.MathPlus:
                go = GameObject.Instantiate(dropdownDoubleSlot);
                block = go.GetComponent<Block>();
                first = go.transform.GetChild(0).GetChild(0).GetComponent<Slot>();
                dropDownI18N = go.transform.GetChild(1).GetComponentInChildren<DropdownI18N>();
                second = go.transform.GetChild(2).GetChild(0).GetComponent<Slot>();

                block.fName = BlockName.MathPlus;
                block.SlotIntEmpty = first.gameObject;
                block.SlotIntFull = second.gameObject;

                block.rtype = Block.BlockReturnType.rtInt;
                block.setBackgroundColor();
                first.rtype = Block.BlockReturnType.rtInt;
                first.SetBackgroundColor();
                second.rtype = Block.BlockReturnType.rtInt;
                second.SetBackgroundColor();


                dropDownI18N.keysI18N = new string[]
                {
                    "+",
                    "-",
                    "x",
                    "÷"
                };
                dropDownI18N.actualize();
                break;

            // The return type is not set here, so it is whatever the unit attribute prefab
            // defines.
            case BlockName.UnitAttribInt:
                go = GameObject.Instantiate(unitAttribPrefab);
                dropDownI18N = go.GetComponentInChildren<DropdownI18N>();
                dropDownI18N.keysI18N = new string[]
                {
                    "life",
                    "angle",
                    "nbInstance",
                    "pos X",
                    "pos Y"
                };
                dropDownI18N.actualize();
                break;
            default:
                Debug.LogError("Wrong Operation Block " + name.ToString());
                return null;
        }

        if (block == null)
        {
            block = go.GetComponent<Block>();
        }

        block.fName = name;
        go.name = "f_" + name;


        if (block.Name != null)
        {
            string res = Utils.SetSpaceBeforeUpperCase(name.ToString());
            res = LocalizationManager.GetTermTranslation(res);
            if (res == string.Empty)
            {
                Debug.Log(name.ToString());

            }
            block.Name.text = res;
        }
        go.transform.localScale = new Vector3(blockSize, blockSize, 1f);
        go.transform.localPosition = new Vector3(go.transform.localPosition.x, go.transform.localPosition.y, 0f);
        return go;
    }
    #endregion

    #region Load Variables Blocs
    /// <summary>
    /// Only these two fixed names are created. Their content sits under the nested
    /// "Blocs/BlocsContent" path, not the usual "Viewport/Content".
    /// </summary>
    void LoadVariableBlocs()
    {
        Transform variableContent = Content.transform.Find("Variables").Find("Viewport").Find("Blocs").Find("BlocsContent").transform;

        BlockName[] blockNames = new BlockName[]
        {
            BlockName.SetVariable,
            BlockName.IncrementVariable
        };

        foreach (var name in blockNames)
        {
            var go = CreateVariableRelatedBloc(name);
            if (go == null) continue;

            go.GetComponent<DragHandler>().disableDragHandlerInChildren();
            DockBlocInto(go, variableContent);
        }
    }

    /// <summary>
    /// Docks one block per variable defined in the level. A null list from VariableManager leaves
    /// the panel empty.
    /// </summary>
    void LoadLevelVariables()
    {
        Transform variablesContent = Content.transform.Find("Variables").Find("Viewport").Find("VariablesScroll").Find("Viewport").Find("Content").transform;

        List<Variable> variables = VariableManager.Instance.variables();
        if (variables == null) return;
        foreach (Variable v in variables)
        {
            var go = CreateVariable(v.idVariable);
            DockBlocInto(go, variablesContent);
        }

    }

    /// <summary>
    /// Both variable-related blocks share one prefab with an int value defaulting to 0. Only the
    /// Text connector differs: "To" for SetVariable and "Of" for IncrementVariable, applied only
    /// when a translation exists, otherwise the prefab text stays. The label falls back to the raw
    /// enum name.
    /// </summary>
    public static GameObject CreateVariableRelatedBloc(BlockName name)
    {
        GameObject go = null;
        Block block = null;

        go = GameObject.Instantiate(variablefonctionPrefab);
        block = go.GetComponent<Block>();
        AddIntVariable(block, 0);
        switch (name)
        {
            case BlockName.SetVariable:
                string trans = LocalizationManager.GetTermTranslation("To");
                if (trans != string.Empty)
                {
                    block.Text.text = trans;
                }
                break;
            case BlockName.IncrementVariable:
                string trans2 = LocalizationManager.GetTermTranslation("Of");
                if (trans2 != string.Empty)
                {
                    block.Text.text = trans2;
                }
                break;
            default:
                Debug.LogError("Wrong Variable Block " + name.ToString());
                return null;
        }

        if (block == null)
        {
            block = go.GetComponent<Block>();
        }

        block.fName = name;
        go.name = "f_" + name;


        if (block.Name != null)
        {
            string res = Utils.SetSpaceBeforeUpperCase(name.ToString());
            res = LocalizationManager.GetTermTranslation(res);
            if (res == string.Empty)
            {
                block.Name.text = name.ToString();

            }
            else
            {
                block.Name.text = res;
            }
        }

        go.transform.localScale = new Vector3(blockSize, blockSize, 1f);
        go.transform.localPosition = new Vector3(go.transform.localPosition.x, go.transform.localPosition.y, 0f);
        return go;
    }

    /// <summary>
    /// Returns null when VariableManager has no variable with this id. Otherwise it shows the
    /// read-only Name label, hides the InputField, and stores the id in CustomId so
    /// RemoveExistingVariable can find the block.
    /// </summary>
    public static GameObject CreateVariable(int id)
    {
        Variable v = VariableManager.Instance.variableOfId(id);
        if (v == null)
        {
            return null;
        }

        GameObject go = GameObject.Instantiate(variablePrefab);
        var block = go.GetComponent<Block>();
        Transform variableInfo = go.transform.Find("BG").transform.Find("Info");
        variableInfo.Find("Name").gameObject.SetActive(true);
        variableInfo.Find("InputField").gameObject.SetActive(false);

        go.transform.localScale = new Vector3(blockSize, blockSize, 1f);
        go.transform.localPosition = new Vector3(go.transform.localPosition.x, go.transform.localPosition.y, 0f);

        block.Name.text = v.name;
        block.CustomId = id;

        return go;
    }

    /// <summary>
    /// Removes the first block whose CustomId matches. Destroy is deferred to the end of the frame,
    /// so detaching first removes the block from childCount and layout at once.
    /// </summary>
    public void RemoveExistingVariable(int id)
    {
        Transform variablesContent = Content.transform.Find("Variables").Find("Viewport").Find("VariablesScroll").Find("Viewport").Find("Content").transform;

        for (int child = 0; child < variablesContent.childCount; child++)
        {
            Transform t = variablesContent.GetChild(child);
            Block b = t.GetComponent<Block>();
            if (b.CustomId == id)
            {
                t.SetParent(null);
                Destroy(t.gameObject);
                return;
            }
        }
    }
    #endregion

    #region Load Sounds Blocs
    /// <summary>
    /// Pads soundsDesc with Sound entries until it has at least as many entries as clips under
    /// "SoundBlocks". Example: 5 clips and 2 descriptors add 3 entries. Each descriptor's position
    /// is passed to CreateSound as the sound index.
    /// </summary>
    void LoadSoundBlocs()
    {
        int i = 0;
        AudioClip[] tempArray = Resources.LoadAll<AudioClip>("SoundBlocks");
        int max = tempArray.Length;
        if (soundsDesc == null)
        {
            soundsDesc = new List<BlockStruct>();
        }
        if (max > soundsDesc.Count)
        {
            int maxdif = max - soundsDesc.Count;
            for (int j = 0; j < maxdif; j++)
            {
                BlockStruct bs = new BlockStruct();
                bs.name = BlockName.Sound;
                soundsDesc.Add(bs);
            }
        }
        foreach (var b in soundsDesc)
        {
            var name = b.name;
            // The index counts descriptors, not created blocks. Music entries still advance it.
            var go = CreateSound(i);

            if (go != null)
            {
                // Parented by hand rather than through DockBlocInto, so DisableInteractions is not
                // applied to sound blocks.
                go.transform.SetParent(Content.transform.Find("Sounds").Find("Viewport").Find("Content").transform);
                go.transform.localScale = new Vector3(blockSize, blockSize, 1f);
                go.transform.localPosition = new Vector3(go.transform.localPosition.x, go.transform.localPosition.y, 0f);
                go.GetComponent<RectTransform>().localPosition = Vector3.zero;
                go.GetComponent<Block>().handleBlockLimiterCreation(name);
            }
            i++;
        }
    }

    /// <summary>
    /// SoundBlockContent decides from the index whether the clip is music and supplies the label
    /// through GetName.
    /// </summary>
    public static GameObject CreateSound(int soundIndex)
    {
        SoundBlockContent sbc = new SoundBlockContent(soundIndex);
        // A music clip creates no block.
        if (sbc.isMusic)
        {
            return null;
        }

        GameObject go = GameObject.Instantiate(soundPrefab);
        go.GetComponent<Block>().fName = BlockName.Sound;

        if (go.GetComponent<Block>().Name != null)
        {
            go.GetComponent<Block>().Name.text = SoundBlockContent.GetName(soundIndex);
        }
        return go;
    }
    #endregion

    #region User Prefabs
    /// <summary>
    /// The list is rebuilt from scratch each time, one entry per prefab in BlockPrefabsManager, in
    /// that manager's order.
    /// </summary>
    void LoadUserPrefabsBlocs()
    {
        Transform PrefabsContent = Content.transform.Find("Prefabs").Find("Viewport").Find("Content").transform;

        prefabs = new List<InfoPrefab>();
        foreach (var p in BlockPrefabsManager.Instance.BlockPrefabsList)
        {
            var go = CreateExistingPrefab(p);
            go.transform.SetParent(PrefabsContent);
            go.transform.localScale = new Vector3(blockSize, blockSize, 1f);
            go.transform.localPosition = new Vector3(0f, 0f, 0f);

            // Both struct fields are assigned before the value is added, which satisfies definite
            // assignment without a constructor.
            InfoPrefab memo;
            memo.gameObject = go;
            memo.prefab = p;
            prefabs.Add(memo);
        }
    }

    /// <summary>
    /// Builds a custom-function block: fName CustomFonction, with CustomId holding the prefab id.
    /// DisableInteractions runs before the prefab's stored block list is instantiated under
    /// PrefabHelp, so it only covers the template's own children at that point.
    /// </summary>
    public static GameObject CreateExistingPrefab(BlocsPrefabs prefab)
    {
        GameObject go = GameObject.Instantiate(prefabFonctionPrefab);
        Block prefabBlock = go.GetComponent<Block>();
        DragHandler prefabDrag = go.GetComponent<DragHandler>();
        PrefabHelp prefabHelp = go.GetComponentInChildren<PrefabHelp>();
        Transform prefabInfo = go.transform.Find("BG").transform.Find("Info");

        prefabBlock.fName = BlockName.CustomFonction;
        prefabBlock.CustomId = prefab.idBlocsPrefabs;
        go.name = "f_" + prefab.name;

        prefabInfo.Find("Name").gameObject.SetActive(true);
        prefabInfo.Find("InputField").gameObject.SetActive(false);
        prefabInfo.Find("Name").GetComponentInChildren<Text>().text = prefab.name;
        DisableInteractions(go.transform);
        BlockInstance.InstantiateList(prefab.blockList, prefabHelp.transform, prefabHelp.transform);
        prefabDrag.disableDragHandlerInChildren();
        prefabHelp.disablePrefabContent();

        return go;
    }

    /// <summary>
    /// Same removal pattern as RemoveExistingVariable, matched on CustomId.
    /// </summary>
    public void RemoveExistingPrefab(int id)
    {
        Transform prefabsContent = Content.transform.Find("Prefabs").Find("Viewport").Find("Content").transform;

        for (int child = 0; child < prefabsContent.childCount; child++)
        {
            Transform t = prefabsContent.GetChild(child);
            Block b = t.GetComponent<Block>();
            if (b.CustomId == id)
            {
                t.SetParent(null);
                Destroy(t.gameObject);
                return;
            }
        }
    }

    /// <summary>
    /// For every function-type element in a prefab, the prefab is shown or hidden by whether that
    /// element's tag is in the object's tagList. Each element overwrites the previous result, so
    /// the last one decides. Example: Move then Fly, with an object tagged only Move, ends hidden.
    /// Prefabs without function elements keep their state, and destroyed objects compare equal to
    /// null and are skipped.
    /// </summary>
    void updatePrefabList(LevelObject levelObject)
    {
        for (int i = 0; i < prefabs.Count; i++)
        {
            foreach (var blocPrefabElem in prefabs[i].prefab.blockList)
            {
                if (blocPrefabElem.BlockType == (int)BlockType.FONCTION)
                {
                    BlockTag elemTag = getTagOfBloc((BlockName)blocPrefabElem.blockName);
                    if (prefabs[i].gameObject == null)
                    {
                        continue;
                    }
                    if (levelObject.tagList.Contains(elemTag))
                    {
                        prefabs[i].gameObject.SetActive(true);
                    }
                    else
                    {
                        prefabs[i].gameObject.SetActive(false);
                    }
                }
            }

        }
    }


    /// <summary>
    /// Pairs a palette GameObject with the prefab data it was built from.
    /// </summary>
    public struct InfoPrefab
    {
        public GameObject gameObject;
        public BlocsPrefabs prefab;
    }
    #endregion

    #region Units
    /// <summary>
    /// The special ids skip the level lookup. Other ids are matched against idBrickInstance of
    /// level objects that have a levelObject, using its thumbnail. An unmatched id returns null.
    /// </summary>
    public static GameObject CreateUnit(int uniqueId)
    {
        if (uniqueId == SELF_UNIT || uniqueId == PLAYER_UNIT)
        {
            return CreateUnitGameObject(uniqueId, null);
        }

        List<LevelObjectInstance> objInstance = LevelData.GetObjectsInLevel();
        foreach (LevelObjectInstance obj in objInstance)
        {
            if (obj.levelObject != null)
                if (obj.idBrickInstance == uniqueId)
                {
                    return CreateUnitGameObject(uniqueId, obj.levelObject.thumbnail);
                }
        }
        return null;
    }

    /// <summary>
    /// Instantiates a unit block and sets its id. The sprite argument is replaced for SELF_UNIT and
    /// PLAYER_UNIT, so callers may pass null for them. The sprite is copied with
    /// Sprite.Instantiate, and the block is registered with the unit code manager under that id.
    /// </summary>
    static GameObject CreateUnitGameObject(int idBrick, Sprite sprite)
    {
        GameObject go = GameObject.Instantiate(unitPrefab);

        go.transform.localScale = new Vector3(blockSize, blockSize, 1f);
        go.transform.localPosition = new Vector3(go.transform.localPosition.x, go.transform.localPosition.y, 0f);

        Block block = go.GetComponent<Block>();
        block.fName = BlockName.Unit;

        UnitBlockInfo unitInfo = go.transform.GetComponent<UnitBlockInfo>();
        unitInfo.idBrick = idBrick;

        if (idBrick == SELF_UNIT)
        {
            sprite = instance.selfUnit;
        }
        else if (idBrick == PLAYER_UNIT)
        {
            sprite = instance.playerUnit;
        }

        Image uiImage = go.transform.Find("Image").GetComponent<Image>();
        uiImage.sprite = Sprite.Instantiate<Sprite>(sprite);
        uiImage.preserveAspect = true;
        instance.ucm.addBlocToReference(go, idBrick);

        return go;
    }

    /// <summary>
    /// Instances whose BrickParent_idBrickParent is 1003 are skipped. A panel block is created only
    /// when addNewReference returns true. It uses a fixed scale of 3 instead of blockSize and
    /// assigns the thumbnail directly, without copying it.
    /// </summary>
    public void AddToUnitPanel(LevelObjectInstance lvlObjInst)
    {
        if (lvlObjInst.BrickParent_idBrickParent == 1003)
        {
            return;
        }
        UnitCodeManager ucm = Settings.levelData.unitCodeManager;

        if (ucm.addNewReference(lvlObjInst))
        {
            Transform panelContent = Content.transform.Find("Units").Find("Viewport").Find("Content").transform;
            GameObject go = GameObject.Instantiate(unitPrefab);

            Block block = go.GetComponent<Block>();
            Image uiImage = go.transform.Find("Image").GetComponent<Image>();
            block.fName = BlockName.Unit;
            block.blockDescription = lvlObjInst.levelObject.readableName;

            go.transform.SetParent(panelContent);
            go.transform.localScale = new Vector3(3f, 3f, 1f);
            go.transform.localPosition = Vector3.zero;

            UnitBlockInfo unitInfo = go.transform.GetComponent<UnitBlockInfo>();
            unitInfo.idBrick = lvlObjInst.idBrickInstance;

            uiImage.sprite = lvlObjInst.levelObject.thumbnail;
            uiImage.preserveAspect = true;
            ucm.addBlocToReference(go, lvlObjInst.idBrickInstance);
        }

    }
    #endregion

    #region Utils
    /// <summary>
    /// The root drag handler is locked only when lockRoot is true. The recursion always passes true, so
    /// every descendant drag handler is locked while the top-level block stays draggable.
    /// </summary>
    public static void DisableInteractions(Transform t, bool lockRoot = false, bool changeColor = false)
    {
        DragHandler dh = t.GetComponent<DragHandler>();
        Dropdown drop = t.GetComponent<Dropdown>();
        InputField input = t.GetComponent<InputField>();
        Slot sl = t.GetComponent<Slot>();

        if (dh != null)
        {
            if (lockRoot)
            {
                dh.IsLocked = true;
            }
        }
        if (drop != null)
        {
            drop.interactable = false;
        }
        if (input != null)
        {
            input.interactable = false;
            // Turning off blocksRaycasts on the input's CanvasGroup stops it from catching pointer
            // events, which then reach the block underneath.
            CanvasGroup grp = input.GetComponent<CanvasGroup>();
            if (grp != null)
                grp.blocksRaycasts = false;
        }
        if (sl != null)
        {
            sl.IsLocked = true;
        }

        // Only objects named "BG" with an Image are greyed, and only when changeColor is set.
        if (changeColor && t.gameObject.name == "BG" && t.GetComponent<Image>() != null)
        {
            t.GetComponent<Image>().color = new Color(0.5f, 0.5f, 0.5f);
        }

        foreach (Transform child in t)
        {
            DisableInteractions(child, true, changeColor);
        }
    }

    /// <summary>
    /// Unlike DisableInteractions, this also unlocks the root drag handler. It does not restore
    /// colours changed by changeColor.
    /// </summary>
    public static void EnableInteractions(Transform t)
    {
        DragHandler dh = t.GetComponent<DragHandler>();
        Dropdown drop = t.GetComponent<Dropdown>();
        InputField input = t.GetComponent<InputField>();
        Slot sl = t.GetComponent<Slot>();

        if (dh != null)
        {
            dh.IsLocked = false;
        }
        if (drop != null)
        {
            drop.interactable = true;
        }
        if (input != null)
        {
            input.interactable = true;
            CanvasGroup grp = input.GetComponent<CanvasGroup>();
            if (grp != null)
                grp.blocksRaycasts = true;
        }
        if (sl != null)
        {
            sl.IsLocked = false;
        }

        foreach (Transform child in t)
        {
            EnableInteractions(child);
        }
    }

    /// <summary>
    /// DisableInteractions is called without lockRoot, so the template itself stays draggable while
    /// its inner controls are locked. Position is reset to zero so the panel layout places it.
    /// </summary>
    static void DockBlocInto(GameObject bloc, Transform viewport)
    {
        DisableInteractions(bloc.transform);
        bloc.transform.SetParent(viewport);
        bloc.GetComponent<RectTransform>().localScale = new Vector3(blockSize, blockSize, 1f);
        bloc.GetComponent<RectTransform>().localPosition = Vector3.zero;
    }

    /// <summary>
    /// When the brick has a scene object, every palette object whose name contains "f_" is
    /// reactivated, including inactive ones. The unit code manager then hides the brick's own
    /// reference blocks. On the first code open of a non-tile brick, its stored block list is
    /// instantiated into next and nextLocked; isFirstCodeOpen is cleared first so this happens
    /// once.
    /// </summary>
    public void ReloadInspector(LevelObjectInstance brick)
    {
        if (brick.obj != null)
        {
            Transform[] blocs = Content.transform.Find("Fonctions").Find("Viewport").Find("Content")
                .GetComponentsInChildren<Transform>(true);
            for (int i = 0; i < blocs.Length; i++)
            {
                if (!blocs[i].gameObject.name.Contains("f_"))
                    continue;

                blocs[i].gameObject.SetActive(true);
            }
        }

        ucm.hideBlocsOfReference(brick);

        if (brick != null && brick.obj != null)
        {
            BlockManager bm = brick.obj.GetComponent<BlockManager>();
            if (bm != null)
            {
                opennedNext = bm.next;
                if (bm.isFirstCodeOpen)
                {
                    bm.isFirstCodeOpen = false;
                    if (brick.levelObject.type != BrickType.TILE)
                    {
                        BlockInstance.InstantiateList(brick.blockList, bm.next.transform, bm.nextLocked.transform);
                    }
                }

                showDragCodeHelp();
                GuiEditManager.Instance.updateCodeLayout(GuiEditManager.Instance.zoneCodeBlock);
                GuiEditManager.Instance.updateCodeLayout(tagObjectsFeedback_parent);
            }
        }
    }

    /// <summary>
    /// Walks the unit references against the objects currently in the level. References to vanished
    /// instances are destroyed and removed. Those of brickInstance are hidden when hideMySelf is
    /// set, and all others are shown.
    /// </summary>
    void DestroyObjectRef(bool hideMySelf = true, LevelObjectInstance brickInstance = null)
    {
        List<LevelObjectInstance> instances = LevelData.GetObjectsInLevel();
        for (int i = 0; i < myUnitReferenceStruct.Count; i++)
        {
            UnitReferenceStruct unitRef = myUnitReferenceStruct[i];
            if (unitRef == null)
                continue;
            // Si l'objet a été détruit, on détruit la référence
            if (!instances.Any(j => j.idBrickInstance == unitRef.myBrickInstanceID))
            {
                for (int j = 0; j < unitRef.UIBlockGameObject.Count; j++)
                {
                    Destroy(unitRef.UIBlockGameObject[j]);
                }

                unitRef.UIBlockGameObject.Clear();
                myUnitReferenceStruct.Remove(unitRef);
                // The list shrank by one, so stepping back makes the next iteration read the entry
                // that moved into this index. Example: removing entry 0 of [A, B] leaves i at 0
                // for B.
                i--;
            }
            // Sinon, si la référence correspond à l'objet, on cache la référence
            else if (hideMySelf && brickInstance != null && brickInstance.idBrickInstance == unitRef.myBrickInstanceID)
            {
                for (int j = unitRef.UIBlockGameObject.Count - 1; j > -1; j--)
                {
                    unitRef.UIBlockGameObject[j].SetActive(false);
                }
            }
            // Sinon, on affiche la référence
            else
            {
                for (int j = unitRef.UIBlockGameObject.Count - 1; j > -1; j--)
                {
                    unitRef.UIBlockGameObject[j].SetActive(true);
                }
            }
        }
    }
    #endregion
}
