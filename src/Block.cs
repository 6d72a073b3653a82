/*
 * Implements one visual-programming block as a Unity UI component. Argument slots are container
 * GameObjects whose first child is another Block, and the var* properties compute a value either
 * from this block's own InputField or Dropdown or by recursively reading the blocks in its slots.
 * toBlockInstance flattens a block into a BlockInstance: it stores literal slot values directly,
 * sets a flag when a slot holds a nested block instead, and records whether the block sits under a
 * parent's "next" or "child" container. LoadFrom runs the reverse for argument slots, creating,
 * updating or destroying slot children to match the saved values. An optional limiter label shows
 * a remaining count as "x" and a number; it is created beside the block, and Update realigns it
 * every frame.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.UI.Extensions;

/// <summary>
/// Each instance reads its inputs from the scene hierarchy at call time, so every value getter
/// walks child components and nested blocks rather than trusting stored state.
/// </summary>
public class Block : MonoBehaviour {
    /// <summary>
    /// Kind of value a block yields. setBackgroundColor reacts only to rtInt and rtBool. rtNone has
    /// the same underlying value as rtNothing, so either name matches a zero.
    /// </summary>
    public enum BlockReturnType
    {
        rtNothing = 0,
        rtInt = 1,
        rtString = 2,
        rtBool = 3,
        rtIdObj = 4,
        rtSound = 5,
        rtMusic = 6,
        rtNone = rtNothing
    }

    /// <summary>
    /// Block category, stored as an int in BlockInstance.BlockType. tControl and tPrefabs are
    /// aliases equal to tControle and tFonction, so tests written with either spelling match the
    /// same blocks.
    /// </summary>
    public enum BlockType
    {
        tVariable = 0,
        tControle = 1,
        tFonction = 2,
        tCondition = 3,
        tOperation = 4,
        tAll = 5,
        tCustom = 6,
        tUnit = 7,
        tInfo = 8,
        tSound = 9,
        tMusic = 10,
        tMathsInt = 11,
        tMathBool = 12,
        tDropDown = 13,
        tText = 14,
        tObject = 15,
        tObjects = 16,
        tEvent = 17,
        tControl = tControle,
        tPrefabs = tFonction,
    }

    [Header("All")]
    public BlockType type;
    public BlockReturnType rtype;
    public BlockName fName;
    public Text Name;
    public GameObject anchor;
    /// <summary>
    /// Label object made by createBlocLimiter. It is parented to this block's parent, not to the
    /// block, so Update must move it by hand; while it is null, Update skips the work.
    /// </summary>
    public GameObject bloclLimiter;

    [Header("Value")]
    [Space(10)]
    private int VarInt;
    private int VarIntTwo;
    private bool VarBool;
    private bool VarBoolTwo;
    private string VarString;
    private int VarDropDown;
    private int VarDropDownTwo;
    private int VarGoId;
    private int VarGoIdTwo;

    [Header("Fonction")]
    [Space(10)]
    public GameObject SlotIntEmpty;
    public GameObject SlotBool;
    public GameObject SlotBoolTwo;
    public Text Text;
    public GameObject SlotObject;
    public GameObject SlotDropDown;
    public GameObject SlotDropDownTwo;
    public GameObject SlotText;
    public GameObject SlotIntFull;
    public GameObject SlotObjectTwo;
    public GameObject SlotSound;
    /// <summary>
    /// Container for the block that follows this one in sequence. Child below holds the first block
    /// of a control block's body, and toBlockInstance tells the two apart by the container's name.
    /// </summary>
    public GameObject Next;

    [Header("Loop")]
    [Space(10)]
    public GameObject ButtonOption;
    public Button Option;
    public GameObject Child;

    [Header("Prefabs")]
    [Space(10)]
    public int CustomId;

    [Header("Old")]
    [Space(10)]
    public GameObject Operation;
    public GameObject Condition;
    public GameObject Variable;
    public GameObject Unit;

    public string blockDescription = "";

    // -------------------------------------------------
    //                      Getter / Setter
    // -------------------------------------------------

    public int varInt
    {
        get
        {
            // Literal integer: the text is parsed on every read. Empty text is replaced with "1"
            // in both the field and the cache, so an untouched field reads as 1. Any other text
            // int.Parse cannot parse throws a FormatException.
            if (fName == BlockName.IntValue)
            {
                InputField input = transform.GetComponentInChildren<InputField>();
                string inputValue = input.text;
                if (inputValue.Equals(string.Empty))
                {
                    input.text = "1";
                    VarInt = 1;
                }
                else
                {
                    VarInt = int.Parse(inputValue);
                }
                return VarInt;
            }
            else if (fName == BlockName.VariableInt)
            {
                // Value comes from the variable registered under CustomId; an unknown id yields 0
                // instead of failing.
                Variable var = VariableManager.Instance.variableOfId(CustomId);
                if (var == null)
                {
                    VarInt = 0;
                }
                else
                {
                    VarInt = var.value;
                }
                return VarInt;
            }
            else if (fName == BlockName.MathPlus)
            {
                // The left operand is read through varInt and the right through varIntTwo, so each
                // side recursively evaluates whatever block sits in its slot.
                int varIntL = SlotIntEmpty.GetComponentInChildren<Block>().varInt;
                int varIntR = SlotIntFull.GetComponentInChildren<Block>().varIntTwo;

                // Without a populated operator slot this branch falls through to the final return
                // 0.
                if (SlotDropDown != null && SlotDropDown.transform.childCount != 0)
                {
                    // Operator index: 0 add, 1 subtract, 2 multiply, any other index integer
                    // divide. With L=7, R=2 and index 3 the result is 3, because division
                    // truncates; a right operand of 0 throws DivideByZeroException.
                    int i = SlotDropDown.GetComponentInChildren<Dropdown>().value;
                    if (i == 0)
                    {
                        VarInt = varIntL + varIntR;
                    }
                    else if (i == 1)
                    {
                        VarInt = varIntL - varIntR;
                    }
                    else if (i == 2)
                    {
                        VarInt = varIntL * varIntR;
                    }
                    else
                    {
                        VarInt = varIntL / varIntR;
                    }
                    return VarInt;
                }
            }
            else if (fName == BlockName.NbAleatoireEntre)
            {
                int varIntL = SlotIntEmpty.GetComponentInChildren<Block>().varInt;
                int varIntR = SlotIntFull.GetComponentInChildren<Block>().varIntTwo;
                // Unity's integer Random.Range excludes its upper bound, so operands 1 and 5 give
                // 1, 2, 3 or 4.
                VarInt = Random.Range(varIntL, varIntR);
                return VarInt;
            }
            else if (fName == BlockName.DistanceEntre)
            {
                int varIntL = SlotIntEmpty.GetComponentInChildren<Block>().varInt;
                int varIntR = SlotIntFull.GetComponentInChildren<Block>().varIntTwo;
                // Signed difference rather than an absolute distance: L=3, R=8 gives -5.
                VarInt = varIntL - varIntR;
                return VarInt;
            }
            else if (fName == BlockName.Sound)
            {
                // A sound block's value is the index SoundBlockContent returns for the label text,
                // not anything stored in the block.
                VarInt = SoundBlockContent.GetIndexByName(Name.text);
                return VarInt;
            }
            // Every other block name, and MathPlus without an operator, reads as 0 here, not as
            // the cached value.
            return 0;
        }
        set
        {
            // Writes the first InputField found on this object or its descendants, so the visible
            // text matches the cache.
            if (transform.GetComponentInChildren<InputField>()) { transform.GetComponentInChildren<InputField>().text = value.ToString(); }

            VarInt = value;
        }
    }

    /// <summary>
    /// Same evaluation as varInt, kept in a separate cache, and used wherever a block is the
    /// right-hand operand. It has no VariableInt or Sound branch, so those names read as 0 through
    /// this property.
    /// </summary>
    public int varIntTwo
    {
        get
        {
            if (fName == BlockName.IntValue)
            {
                InputField input = transform.GetComponentInChildren<InputField>();
                string inputValue = input.text;
                if (inputValue.Equals(string.Empty))
                {
                    input.text = "1";
                    VarIntTwo = 1;
                }
                else
                {
                    VarIntTwo = int.Parse(inputValue);
                }
                return VarIntTwo;
            }
            else if (fName == BlockName.MathPlus)
            {
                int varIntL = SlotIntEmpty.GetComponentInChildren<Block>().varInt;
                int varIntR = SlotIntFull.GetComponentInChildren<Block>().varIntTwo;

                if (SlotDropDown != null && SlotDropDown.transform.childCount != 0)
                {
                    int i = SlotDropDown.GetComponentInChildren<Dropdown>().value;
                    if (i == 0)
                    {
                        VarIntTwo = varIntL + varIntR;
                    }
                    else if (i == 1)
                    {
                        VarIntTwo = varIntL - varIntR;
                    }
                    else if (i == 2)
                    {
                        VarIntTwo = varIntL * varIntR;
                    }
                    else
                    {
                        VarIntTwo = varIntL / varIntR;
                    }
                    return VarIntTwo;
                }
            }
            else if (fName == BlockName.NbAleatoireEntre)
            {
                int varIntL = SlotIntEmpty.GetComponentInChildren<Block>().varInt;
                int varIntR = SlotIntFull.GetComponentInChildren<Block>().varIntTwo;
                VarIntTwo = Random.Range(varIntL, varIntR);
                return VarIntTwo;
            }
            else if (fName == BlockName.DistanceEntre)
            {
                int varIntL = SlotIntEmpty.GetComponentInChildren<Block>().varInt;
                int varIntR = SlotIntFull.GetComponentInChildren<Block>().varIntTwo;
                VarIntTwo = varIntL - varIntR;
                return VarIntTwo;
            }
            return 0;
        }
        set
        {
            if (transform.GetComponentInChildren<InputField>()) { transform.GetComponentInChildren<InputField>().text = value.ToString(); }

            VarIntTwo = value;
        }
    }

    public bool varBool
    {
        get
        {
            // A literal boolean is shown as a dropdown: index 0 is true, and any other index is
            // false.
            if (fName == BlockName.VariableBool)
            {
                Dropdown dropdown = transform.GetComponentInChildren<Dropdown>();
                if (dropdown.value == 0)
                {
                    VarBool = true;
                }
                else
                {
                    VarBool = false;
                }
                return VarBool;
            }
            else if (fName == BlockName.MathEgal)
            {
                // Unlike MathPlus, both comparison operands are read through varInt.
                int varIntL = SlotIntEmpty.GetComponentInChildren<Block>().varInt;
                int varIntR = SlotIntFull.GetComponentInChildren<Block>().varInt;

                if (SlotDropDown != null && SlotDropDown.transform.childCount != 0)
                {
                    // Comparison index: 0 equal, 1 less, 2 greater, 3 less-or-equal, any other
                    // greater-or-equal. With L=4, R=4, index 3 gives true and index 1 gives false.
                    int i = SlotDropDown.GetComponentInChildren<Dropdown>().value;
                    if (i == 0)
                    {
                        if (varIntL == varIntR) { VarBool = true; }
                        else { VarBool = false; }
                    }
                    else if (i == 1)
                    {
                        if (varIntL < varIntR) { VarBool = true; }
                        else { VarBool = false; }
                    }
                    else if (i == 2)
                    {
                        if (varIntL > varIntR) { VarBool = true; }
                        else { VarBool = false; }
                    }
                    else if (i == 3)
                    {
                        if (varIntL <= varIntR) { VarBool = true; }
                        else { VarBool = false; }
                    }
                    else
                    {
                        if (varIntL >= varIntR) { VarBool = true; }
                        else { VarBool = false; }
                    }
                    return VarBool;
                }
            }
            else if (fName == BlockName.MathAnd)
            {
                // Both nested operands are fully evaluated before combining, so the right side is
                // computed even when the left alone decides the result.
                bool varBoolL = SlotBool.GetComponentInChildren<Block>().varBool;
                bool varBoolR = SlotBoolTwo.GetComponentInChildren<Block>().varBoolTwo;

                if (SlotDropDown != null && SlotDropDown.transform.childCount != 0)
                {
                    int i = SlotDropDown.GetComponentInChildren<Dropdown>().value;
                    // Index 0 is AND; any other index is OR.
                    if (i == 0)
                    {
                        VarBool = varBoolL && varBoolR;
                    }
                    else
                    {
                        VarBool = varBoolL || varBoolR;
                    }
                }
            }
            // Unlike varInt, unmatched names and a missing operator slot return the last cached
            // value instead of a default.
            return VarBool;
        }
        set
        {
            // Mirrors the getter's mapping, true to index 0 and false to 1, but it touches only
            // SlotDropDown's dropdown, and only when that slot has children.
            if (SlotDropDown != null && SlotDropDown.transform.childCount != 0)
            {
                if (value)
                {
                    SlotDropDown.GetComponentInChildren<Dropdown>().value = 0;
                }
                else
                {
                    SlotDropDown.GetComponentInChildren<Dropdown>().value = 1;
                }
            }
            VarBool = value;
        }
    }

    /// <summary>
    /// Duplicate of varBool with its own cache; MathAnd reads its right operand through this
    /// property.
    /// </summary>
    public bool varBoolTwo
    {
        get
        {
            if (fName == BlockName.VariableBool)
            {
                Dropdown dropdown = transform.GetComponentInChildren<Dropdown>();
                if (dropdown.value == 0)
                {
                    VarBoolTwo = true;
                }
                else
                {
                    VarBoolTwo = false;
                }
                return VarBoolTwo;
            }
            else if (fName == BlockName.MathEgal)
            {
                int varIntL = SlotIntEmpty.GetComponentInChildren<Block>().varInt;
                int varIntR = SlotIntFull.GetComponentInChildren<Block>().varInt;

                if (SlotDropDown != null && SlotDropDown.transform.childCount != 0)
                {
                    int i = SlotDropDown.GetComponentInChildren<Dropdown>().value;
                    if (i == 0)
                    {
                        if (varIntL == varIntR) { VarBoolTwo = true; }
                        else { VarBoolTwo = false; }
                    }
                    else if (i == 1)
                    {
                        if (varIntL < varIntR) { VarBoolTwo = true; }
                        else { VarBoolTwo = false; }
                    }
                    else if (i == 2)
                    {
                        if (varIntL > varIntR) { VarBoolTwo = true; }
                        else { VarBoolTwo = false; }
                    }
                    else if (i == 3)
                    {
                        if (varIntL <= varIntR) { VarBoolTwo = true; }
                        else { VarBoolTwo = false; }
                    }
                    else
                    {
                        if (varIntL >= varIntR) { VarBoolTwo = true; }
                        else { VarBoolTwo = false; }
                    }
                    return VarBoolTwo;
                }
            }
            else if (fName == BlockName.MathAnd)
            {
                bool varBoolL = SlotBool.GetComponentInChildren<Block>().varBool;
                bool varBoolR = SlotBoolTwo.GetComponentInChildren<Block>().varBoolTwo;

                if (SlotDropDown != null && SlotDropDown.transform.childCount != 0)
                {
                    int i = SlotDropDown.GetComponentInChildren<Dropdown>().value;
                    if (i == 0)
                    {
                        VarBoolTwo = varBoolL && varBoolR;
                    }
                    else
                    {
                        VarBoolTwo = varBoolL || varBoolR;
                    }
                }
            }
            return VarBoolTwo;
        }
        set
        {
            if (SlotDropDown != null && SlotDropDown.transform.childCount != 0)
            {
                if (value)
                {
                    SlotDropDown.GetComponentInChildren<Dropdown>().value = 0;
                }
                else
                {
                    SlotDropDown.GetComponentInChildren<Dropdown>().value = 1;
                }
            }
            VarBoolTwo = value;
        }
    }

    public string varString
    {
        get
        {
            // Only VariableString blocks read their InputField; every other block returns an empty
            // string, not the cache.
            if (fName == BlockName.VariableString)
            {
                VarString = transform.GetComponentInChildren<InputField>().text;
                return VarString;
            }
            return string.Empty;
        }
        set
        {
            if (transform.GetComponentInChildren<InputField>()) { transform.GetComponentInChildren<InputField>().text = value; }
            VarString = value;
        }
    }

    public int varDropDown
    {
        get
        {
            // A dropdown block reports its own selection. Otherwise the operator dropdown in
            // SlotDropDown is read when that slot is assigned, and the cache is returned last.
            if (fName == BlockName.VariableDropDown)
            {
                VarDropDown = transform.GetComponentInChildren<Dropdown>().value;
                return VarDropDown;
            }
            else if (SlotDropDown != null)
            {
                VarDropDown = SlotDropDown.GetComponentInChildren<Dropdown>().value;
            }
            return VarDropDown;
        }
        set
        {
            // Both the slot and a Dropdown inside it must exist before the UI is updated; the
            // cache is set either way.
            if (SlotDropDown != null && SlotDropDown.GetComponentInChildren<Dropdown>() != null) { SlotDropDown.GetComponentInChildren<Dropdown>().value = value; }
            VarDropDown = value;
        }
    }

    public int varDropDownTwo
    {
        get
        {

            // A dropdown block reports its own selection; the second dropdown slot is read only
            // for Eject blocks, and any other name returns the cache.
            if (fName == BlockName.VariableDropDown)
            {
                VarDropDownTwo = transform.GetComponentInChildren<Dropdown>().value;
                return VarDropDownTwo;
            }
            else if (fName == BlockName.Eject && SlotDropDownTwo != null)
            {
                VarDropDownTwo = SlotDropDownTwo.GetComponentInChildren<Dropdown>().value;
            }
            return VarDropDownTwo;
        }
        set
        {
            // Applies to any block with a second dropdown slot, even though the getter reads that
            // slot only for Eject.
            if (SlotDropDownTwo != null)
            {
                Dropdown d = SlotDropDownTwo.GetComponentInChildren<Dropdown>();
                if (d != null)
                {
                    d.value = value;
                }
            }

            VarDropDownTwo = value;
        }
    }

    public int varGoId
    {
        get
        {
            // Unit blocks take their id from the UnitBlockInfo component; other names return
            // whatever was last set.
            if (fName == BlockName.Unit)
            {
                VarGoId = GetComponent<UnitBlockInfo>().idBrick;
            }

            return VarGoId;
        }
        set
        {
            VarGoId = value;
            // Requires a UnitBlockInfo on this object. varGoIdTwo writes the same idBrick, so on a
            // Unit block setting either property changes what both getters return.
            GetComponent<UnitBlockInfo>().idBrick = value;
        }
    }

    public int varGoIdTwo
    {
        get
        {
            if (fName == BlockName.Unit)
            {
                VarGoIdTwo = GetComponent<UnitBlockInfo>().idBrick;
            }

            return VarGoIdTwo;
        }
        set
        {
            VarGoIdTwo = value;
            GetComponent<UnitBlockInfo>().idBrick = value;
        }
    }

    // -------------------------------------------------
    //                      Static
    // -------------------------------------------------

    public static bool HasAssociatedMoveSpeed(BlockName block)
    {
        // True for the six movement names MoveForward, MoveBackward, GoUp, GoDown, RunAway and
        // Follow.
        return block == BlockName.MoveForward || block == BlockName.MoveBackward || block == BlockName.GoUp || block == BlockName.GoDown || block == BlockName.RunAway || block == BlockName.Follow;
    }

    public static bool HasAssociatedFireSpeed(BlockName block)
    {
        return block == BlockName.Shoot || block == BlockName.ShootAt;
    }

    public static bool IsAConditionBlock(BlockName block)
    {
        // Seven names count as conditions, including literal VariableBool and the MathEgal
        // comparison.
        return block == BlockName.MathEgal || block == BlockName.VariableBool || block == BlockName.Trigger || block == BlockName.MathAnd || block == BlockName.MathCondition || block == BlockName.IsTouching || block == BlockName.UnitAttribBool;
    }

    public static bool IsAOperationBLock(BlockName block)
    {
        // Five names yield integers: literal, arithmetic, random, difference and unit attribute.
        return block == BlockName.IntValue || block == BlockName.MathPlus || block == BlockName.NbAleatoireEntre || block == BlockName.DistanceEntre || block == BlockName.UnitAttribInt;
    }

    public static bool IsAVariableOperationBLock(BlockName block)
    {
        return block == BlockName.SetVariable || block == BlockName.IncrementVariable;
    }

    public static bool IsForbiddenIfObjectMobile(BlockName block)
    {
        return block == BlockName.TurnTo || block == BlockName.TurnToDir;
    }
    
    // -------------------------------------------------
    //                      Monobehaviour
    // -------------------------------------------------

    public void Update()
    {
        // Runs every frame so the limiter, a sibling rather than a child, follows the block's
        // position.
        if (bloclLimiter != null) { updateBlockLimiterPosition(); }
        
    }

    // -------------------------------------------------
    //                      PublicMethods
    // -------------------------------------------------

    public BlockInstance toBlockInstance(int idParent, bool isFromLockedCode = false)
    {
        // Reused by each slot check below; every if-condition reassigns it before reading.
        Block block = null;
        // idParent is the id of the block this one hangs under; the switch at the end decides
        // whether it is stored as the next link or the child link.
        BlockInstance blockInstance = new BlockInstance
        {
            block = gameObject,
            blockName = (int)fName,
            BlockType = (int)type,
            isLocked = isFromLockedCode
        };
        // Position is stored relative to the parent container.
        blockInstance.setPos(transform.localPosition);

        if (isPrefab() || isVariable())
        {
            blockInstance.prefabID = CustomId;
        }

        // Control blocks record how many blocks their body contains, counted recursively by
        // CountChild.
        if (type == BlockType.tControle)
        {
            blockInstance.NbChildCadre = CountChild();
        }

        // For integer slots the B flag false means a literal IntValue whose number is stored; true
        // means some other block occupies the slot and no number is saved.
        if ((block = GetBlockInSlot(SlotIntEmpty)) != null)
        {
            if (block.fName == BlockName.IntValue)
            {
                blockInstance.argVal = block.varInt;
                blockInstance.argValB = false;
            }
            else { blockInstance.argValB = true; }
        }

        if ((block = GetBlockInSlot(SlotIntFull)) != null)
        {
            if (block.fName == BlockName.IntValue)
            {
                blockInstance.argValTwo = block.varIntTwo;
                blockInstance.argValTwoB = false;
            }
            else { blockInstance.argValTwoB = true; }
        }

        // For text and dropdown slots the B flag means only "present", and the value is always
        // stored.
        if ((block = GetBlockInSlot(SlotText)) != null)
        {
            blockInstance.argText = block.varString;
            blockInstance.argTextB = true;
        }

        if ((block = GetBlockInSlot(SlotDropDown)) != null)
        {
            blockInstance.argDropDown = block.varDropDown;
            blockInstance.argDropDownB = true;
        }

        if ((block = GetBlockInSlot(SlotDropDownTwo)) != null)
        {
            blockInstance.argDropDownTwo = block.varDropDownTwo;
            blockInstance.argDropDownTwoB = true;
        }

        // Same literal-versus-nested rule as the integer slots, with VariableBool as the literal
        // kind.
        if ((block = GetBlockInSlot(SlotBool)) != null)
        {
            if (block.fName == BlockName.VariableBool)
            {
                blockInstance.argBool = block.varBool;
                blockInstance.argBoolB = false;
            }
            else { blockInstance.argBoolB = true; }
        }

        if ((block = GetBlockInSlot(SlotBoolTwo)) != null)
        {
            if (block.fName == BlockName.VariableBool)
            {
                blockInstance.argBoolTwo = block.varBoolTwo;
                blockInstance.argBoolTwoB = false;
            }
            else { blockInstance.argBoolTwoB = true; }
        }

        // Object slots are recorded only when they hold a Unit block; anything else leaves the
        // fields at their defaults.
        if ((block = GetBlockInSlot(SlotObject)) != null && block.fName == BlockName.Unit)
        {
            blockInstance.argGoId = block.varGoId;
            blockInstance.argGoIdB = true;
        }

        if ((block = GetBlockInSlot(SlotObjectTwo)) != null && block.fName == BlockName.Unit)
        {
            blockInstance.argGoIdTwo = block.varGoIdTwo;
            blockInstance.argGoIdTwoB = true;
        }

        // Sound shares argVal and argValB with the first integer slot; FillForArgVal reads it back
        // into SlotSound when the block name is PlaySound.
        if ((block = GetBlockInSlot(SlotSound)) != null && block.fName == BlockName.Sound)
        {
            blockInstance.argVal = block.varInt;
            blockInstance.argValB = false;
        }

        // Container names are compared exactly: under "next" the parent id becomes BlockNextID,
        // under "child" BlockChildID, and any other parent, such as a root canvas, gets -1 for
        // both. The block must have a parent here.
        switch (transform.parent.name)
        {
            case "next":
                blockInstance.BlockNextID = idParent;
                blockInstance.BlockChildID = -1;
                break;
            case "child":
                blockInstance.BlockChildID = idParent;
                blockInstance.BlockNextID = -1;
                break;
            default:
                blockInstance.BlockNextID = -1;
                blockInstance.BlockChildID = -1;
                break;
        }
        return blockInstance;
    }

    /// <summary>
    /// Restores only argument slots, not position or next and child links. Each FillFor step
    /// returns early when its slot is missing, so the order matters only where steps share UI.
    /// </summary>
    public void LoadFrom(BlockInstance blockInstance)
    {
        FillForArgVal(blockInstance);
        FillForArgValTwo(blockInstance);
        FillForArgGoId(blockInstance);
        FillForArgGoIdTwo(blockInstance);
        FillForArgBool(blockInstance);
        FillForArgBoolTwo(blockInstance);
        FillForArgDropdown(blockInstance);
        FillForArgDropdownTwo(blockInstance);
        FillForArgText(blockInstance);
    }

    public bool hasChildBlock()
    {
        // getChild and getNext index child 0 without checking, so callers test these first.
        return Child != null && Child.transform.childCount > 0;
    }

    public bool hasNextBlock()
    {
        return Next != null && Next.transform.childCount > 0;
    }

    public bool isPrefab()
    {
        // Both the category and the name must match; a CustomFonction name under another type is
        // not treated as a prefab.
        return type == BlockType.tFonction && fName == BlockName.CustomFonction;
    }

    public bool isVariable()
    {
        return type == BlockType.tVariable && fName == BlockName.VariableInt;
    }

    public Block getChild()
    {
        GameObject block = Child.transform.GetChild(0).gameObject;
        return block.GetComponent<Block>();
    }

    public Block getNext()
    {
        GameObject block = Next.transform.GetChild(0).gameObject;
        return block.GetComponent<Block>();
    }

    public bool canTurnToPrefab()
    {
        // The search includes this block itself and every nested block in active children. A tree
        // that already contains a custom function or an int variable cannot be turned into a
        // prefab; after that, only control and function blocks qualify.
        Block[] blocks = gameObject.GetComponentsInChildren<Block>();
        foreach (var item in blocks)
        {
            if (item.isPrefab() || item.isVariable())
            {
                return false;
            }
        }
        return type == BlockType.tControle || type == BlockType.tFonction;
    }

    public void setBackgroundColor()
    {
        Image blockImage = GetComponent<Image>();
        if (blockImage == null)
        {
            return;
        }

        // Only integer and boolean blocks are recoloured; other return types keep their current
        // colour. The three-argument Color has alpha 1.
        switch (rtype)
        {
            case BlockReturnType.rtInt :
                blockImage.color = new Color(0.1647f, 0.47f, 0.87f);
                break;
            case BlockReturnType.rtBool :
                blockImage.color = new Color(0.933f, 0.588f, 0.149f);
                break;
        }
    }

    public void setBlocLimiter(int nb)
    {
        // Shows the count as "x" followed by the number, so 3 becomes "x3".
        if (bloclLimiter != null) { bloclLimiter.GetComponentInChildren<Text>().text = "x" + nb.ToString(); }
    }

    public void decreaseBlocLimiter()
    {
        // Parses the label back by removing "x": "x3" becomes 3 and the label becomes "x2".
        // bloclLimiter must already exist, and its text must be in that form, or int.Parse throws.
        int nb = int.Parse(bloclLimiter.GetComponentInChildren<Text>().text.Replace("x", string.Empty));
        setBlocLimiter(nb - 1);
    }

    public void createBlocLimiter(int nb)
    {
        // The limiter is placed under the block's parent. SetParent keeps world scale by default,
        // so scale is reset to one before positioning and labelling.
        bloclLimiter = Instantiate (ContentFonction.blocLimiterPrefab);
        bloclLimiter.transform.SetParent(transform.parent);
        bloclLimiter.transform.localScale = Vector3.one;
        updateBlockLimiterPosition();
        setBlocLimiter(nb);
    }

    public void updateBlockLimiterPosition()
    {
        Vector3 newPos;
        // Function blocks centre the limiter horizontally in the parent: a parent width of 400 and
        // a limiter width of 60 give x = 170. Other types use a fixed x of 70.
        if (type == BlockType.tFonction)
        {
            // The vertical offset puts the limiter's centre half its height below the block's y: a
            // block at -100 with a limiter height of 40 gives -120.
            newPos = new Vector3(transform.parent.GetComponent<RectTransform>().sizeDelta.x / 2 - bloclLimiter.GetComponent<RectTransform>().sizeDelta.x / 2, transform.localPosition.y - bloclLimiter.GetComponent<RectTransform>().sizeDelta.y / 2, 0f);
        }
        else
        {
            newPos = new Vector3(70, transform.localPosition.y - bloclLimiter.GetComponent<RectTransform>().sizeDelta.y / 2, 0f);
        }

        bloclLimiter.transform.localPosition = newPos;
    }

    public void handleBlockLimiterCreation(BlockName blockName)
    {
        // Limiters exist only in Adventure mode and only for names listed in the level's
        // availableBlocs; the listed number is the starting count.
        if (Settings.state == Settings.State.Adventure && Settings.levelData.adventure.availableBlocs.ContainsKey(blockName))
        {
            createBlocLimiter(Settings.levelData.adventure.availableBlocs[blockName]);
        }
    }

    // -------------------------------------------------
    //                      PrivateMethods
    // -------------------------------------------------

    private int CountChild(bool checkNext = false)
    {
        // Counts the blocks in this block's body. The top-level call passes checkNext false, so
        // blocks following the root are excluded, while recursive calls pass true so each body
        // block's successors and nested bodies are added. For a body A followed by B, neither with
        // its own body, the result is 2.
        int count = 0;

        if (isPrefab())
        {
            BlocsPrefabs prefabs = BlockPrefabsManager.Instance.prefabOfId(CustomId);
            // A custom function delegates to its stored prefab's own count minus one, and its
            // Child container is not inspected.
            count += prefabs.CountChild() - 1;
        }
        else if (hasChildBlock())
        {
            Block block = getChild();
            count += block.CountChild(true) + 1;
        }

        if (checkNext && hasNextBlock())
        {
            Block block = getNext();
            count += block.CountChild(true) + 1;
        }

        return count;
    }

    private Block GetBlockInSlot(GameObject blockSlot)
    {
        // Returns the Block on the first child only; a missing or empty slot yields null.
        if (blockSlot != null && blockSlot.transform.childCount > 0)
        {
            return blockSlot.transform.GetChild(0).GetComponent<Block>();
        }
        return null;
    }

    private void FillForArgVal(BlockInstance blockInstance)
    {
        // The method returns here when SlotIntEmpty is null, even for PlaySound, whose value goes
        // to SlotSound instead.
        if (SlotIntEmpty == null)
        {
            return;
        }
        Transform slot = SlotIntEmpty.transform;

        if (blockInstance.argValB == false)
        {
            GameObject block = null;
            var blockName = (BlockName)blockInstance.blockName;
            // PlaySound restores a sound block into SlotSound. A negative index is clamped to 0,
            // which also changes the passed BlockInstance: -1 becomes 0.
            if (blockName == BlockName.PlaySound)
            {
                if (SlotSound == null)
                {
                    return;
                }
                if (blockInstance.argVal < 0)
                {
                    blockInstance.argVal = 0;
                }
                block = ContentFonction.CreateSound(blockInstance.argVal);
                slot = SlotSound.transform;


            }
            else
            {
                // Any other literal creates a new IntValue block; unlike FillForArgValTwo, an
                // existing child is not reused.
                block = ContentFonction.CreateOperation(BlockName.IntValue);


            }
            block.GetComponent<Block>().varInt = blockInstance.argVal;
            block.transform.SetParent(slot);
            block.transform.localScale = Vector3.one;
            block.transform.localPosition = Vector3.zero;
        }
        else
        {
            if (slot.childCount > 0)
            {
                // Destroy takes effect at the end of the frame, so childCount still includes this
                // child until then.
                Destroy(slot.GetChild(0).gameObject);
            }
        }
    }

    private void FillForArgValTwo(BlockInstance blockInstance)
    {
        // Inactive slots are skipped, so hidden arguments keep their current contents.
        if (SlotIntFull == null || SlotIntFull.activeInHierarchy == false)
        {
            return;
        }
        Transform slot = SlotIntFull.transform;

        if (blockInstance.argValTwoB == false)
        {
            GameObject block = null;
            // An existing child is reused and given the value through varIntTwo; a new IntValue
            // block is created only when the slot is empty.
            if (slot.childCount > 0)
            {
                block = slot.GetChild(0).gameObject;
            }
            else
            {
                block = ContentFonction.CreateOperation(BlockName.IntValue);
            }
            block.GetComponent<Block>().varIntTwo = blockInstance.argValTwo;
            block.transform.SetParent(slot);
            block.transform.localScale = Vector3.one;
            block.transform.localPosition = Vector3.zero;
        }
        else
        {
            if (slot.childCount > 0)
            {
                Destroy(slot.GetChild(0).gameObject);
            }
        }
    }

    private void FillForArgGoId(BlockInstance blockInstance)
    {
        if (SlotObject == null || SlotObject.activeInHierarchy == false)
        {
            return;
        }
        // A sentinel id means the slot was saved empty; only a warning is logged, and existing
        // contents are left alone.
        if (blockInstance.argGoId == BlockInstance.UNIT_ID_NOT_SET)
        {
            Debug.LogWarning("Slot object of block " + (BlockName)blockInstance.blockName + " exist but was empty");
            return;
        }
        Transform slot = SlotObject.transform;

        var block = ContentFonction.CreateUnit(blockInstance.argGoId);

        if (block == null)
        {
            Debug.LogError("Cannot create incorrect bloc unit of id = " + blockInstance.argGoId);
        }
        else
        {
            // The old child is removed only after creation succeeds, so a failed CreateUnit leaves
            // the slot unchanged.
            if (slot.childCount > 0)
            {
                Destroy(slot.GetChild(0).gameObject);
            }
            block.GetComponent<Block>().varGoId = blockInstance.argGoId;
            block.transform.SetParent(slot);
            block.transform.localScale = Vector3.one;
            block.transform.localPosition = Vector3.zero;
        }
    }

    private void FillForArgGoIdTwo(BlockInstance blockInstance)
    {
        if (SlotObjectTwo == null || SlotObjectTwo.activeInHierarchy == false)
        {
            return;
        }
        // Same sentinel handling as the first object slot, for the second one.
        if (blockInstance.argGoIdTwo == BlockInstance.UNIT_ID_NOT_SET)
        {
            Debug.LogWarning("Slot objectTwo of block " + (BlockName)blockInstance.blockName + " exist but was empty");
            return;
        }
        Transform slot = SlotObjectTwo.transform;

        var block = ContentFonction.CreateUnit(blockInstance.argGoIdTwo);

        if (block == null)
        {
            Debug.LogError("Cannot create incorrect bloc unit of id = " + blockInstance.argGoIdTwo);
        }
        else
        {
            // Replaces the current occupant only after a valid unit block exists.
            if (slot.childCount > 0)
            {
                Destroy(slot.GetChild(0).gameObject);
            }
            block.GetComponent<Block>().varGoIdTwo = blockInstance.argGoIdTwo;
            block.transform.SetParent(slot);
            block.transform.localScale = Vector3.one;
            block.transform.localPosition = Vector3.zero;
        }
    }

    private void FillForArgBool(BlockInstance blockInstance)
    {
        if (SlotBool == null || SlotBool.activeInHierarchy == false)
        {
            return;
        }
        Transform slot = SlotBool.transform;

        // A literal is rebuilt as a fresh VariableBool block whose dropdown is set through
        // varBool; a nested flag clears the slot instead.
        if (blockInstance.argBoolB == false)
        {
            GameObject block = ContentFonction.CreateCondition(BlockName.VariableBool);
            block.GetComponent<Block>().varBool = blockInstance.argBool;
            block.transform.SetParent(slot);
            block.transform.localScale = Vector3.one;
            block.transform.localPosition = Vector3.zero;
        }
        else
        {
            if (slot.childCount > 0)
            {
                Destroy(slot.GetChild(0).gameObject);
            }
        }
    }

    private void FillForArgBoolTwo(BlockInstance blockInstance)
    {
        if (SlotBoolTwo == null || SlotBoolTwo.activeInHierarchy == false)
        {
            return;
        }
        Transform slot = SlotBoolTwo.transform;

        if (blockInstance.argBoolTwoB == false)
        {
            // Same as FillForArgBool, for the right-hand boolean slot through varBoolTwo.
            GameObject block = ContentFonction.CreateCondition(BlockName.VariableBool);
            block.GetComponent<Block>().varBoolTwo = blockInstance.argBoolTwo;
            block.transform.SetParent(slot);
            block.transform.localScale = Vector3.one;
            block.transform.localPosition = Vector3.zero;
        }
        else
        {
            if (slot.childCount > 0)
            {
                Destroy(slot.GetChild(0).gameObject);
            }
        }
    }

    private void FillForArgText(BlockInstance blockInstance)
    {
        if (SlotText == null)
        {
            return;
        }
        // Applies the text only when it was saved as present, through the varString setter, which
        // writes the first InputField under this block.
        if (blockInstance.argTextB == true)
        {
            varString = blockInstance.argText;
        }
    }

    private void FillForArgDropdown(BlockInstance blockInstance)
    {
        if (SlotDropDown == null)
        {
            return;
        }
        // Written through varDropDown, which updates the Dropdown in SlotDropDown when one exists.
        if (blockInstance.argDropDownB == true)
        {
            varDropDown = blockInstance.argDropDown;
        }
    }

    private void FillForArgDropdownTwo(BlockInstance blockInstance)
    {
        if (SlotDropDownTwo == null)
        {
            return;
        }
        // Written through varDropDownTwo, which updates SlotDropDownTwo's Dropdown for any block
        // name, not only Eject.
        if (blockInstance.argDropDownTwoB == true)
        {
            varDropDownTwo = blockInstance.argDropDownTwo;
        }
    }
}
