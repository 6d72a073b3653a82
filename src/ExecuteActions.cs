/*
 * Runs one object's chain of visual-programming blocks as an interpreter. Each call to Execute
 * advances through the flat blockList by at most one control or action block, paced by a timer
 * that builds up from Time.deltaTime. Loop, If, ElseIf and Else blocks steer the shared index,
 * using each header's NbChildCadre child count and skipping the argument blocks that sit inline
 * after their owner. FindArgVal, FindArgBool and FindArgId read those argument blocks by moving
 * index forward, so each caller saves index and puts it back. CallMethod hands actions to
 * IABehaviour, BlockManager and other components, and ArgRepeat repeats a block by stepping index
 * back.
 */
using Renvevo;
using Renvevo.Adventure;
using Renvevo.Level;
using MoreMountains.CorgiEngine;
using System.Collections.Generic;
using UnityEngine;

#pragma warning disable 0168
/// <summary>
/// Call Init before Execute. Nothing in this class sets play to true, so Execute does nothing until
/// a caller sets it. Execute sets play back to false once index runs past the last block.
/// </summary>
public class ExecuteActions
{
    #region Constants

    private const int DEFAULT_JUMP_HEIGHT = 10;

    #endregion

    #region Enm

    /// <summary>
    /// The direction passed to IABehaviour.Move. A move block with a negative count is sent as the
    /// opposite value, with the count made positive.
    /// </summary>
    public enum lastActionPhysique
    {
        Null,
        MoveForward,
        MoveBackward,
        GoDown,
        GoUp
    }

    /// <summary>
    /// Each feedback kind is stored in the static fb just before blockManager.ActivateFeedBack(0)
    /// is called.
    /// </summary>
    public enum feedBack
    {
        RunAway,
        PlaySound,
        Reflect,
        Eject,
        Teleport,
        Desactivated,
        See
    }

    #endregion

    public GameObject thisObj;
    public LevelObjectInstance BrickInst;
    public List<BlockInstance> blockList;

    /// <summary>
    /// Seconds gathered by Execute. It drops to 0 when an action runs, unless a move block is still
    /// inside the previous period. SetVariable, IncrementVariable, OutLoop, TurnOver, Eject and
    /// CallMethodMove move it ahead so that the next block waits less or not at all.
    /// </summary>
    public float timer = 0f;

    /// <summary>
    /// The timer must reach this value before a block that is not a move block may run, unless
    /// execNext lets it skip the wait.
    /// </summary>
    public float timeBetweenTwoExcecutions = 1f;
    /// <summary>
    /// Execute returns at once while this is false, and the timer does not advance then.
    /// </summary>
    public bool play;

    /// <summary>
    /// The position of the next block to run. The FindArg helpers move it forward while they read
    /// arguments, and ArgRepeat and the text blocks step it back by one so that Execute's closing
    /// increment lands on the same block again.
    /// </summary>
    public int index = 0;

    public bool execNext = false; //Permet de ne pas attendre la fin du timer si une action est terminé. Ex: on est en train de tourner quand un ipote arrive dans le champs de vision => on ne termine pas notre mouvement

    /// <summary>
    /// True when a move block ran before the timer reached timeBetweenTwoExcecutions. The action
    /// then keeps the timer running instead of resetting it, and ArgRepeatUntilInput does not count
    /// down.
    /// </summary>
    private bool processInBetweenTwoExecutions = false;

    /// <summary>
    /// A seen object with this tag is passed to CanSee with id -1 instead of its brick instance id.
    /// </summary>
    private const string playerTag = "Player";

    #region Loop

    /// <summary>
    /// Holds the bounds of one open loop. LoopStart is the first block after the loop header, and
    /// LoopEnd is the last index of the body, counting the inline argument blocks found inside it.
    /// </summary>
    public class LoopInfo
    {
        public int LoopStart;
        public int LoopEnd;

        /// <summary>
        /// Set only for a LoopIf whose condition comes from an argument block. CheckLoop then
        /// rereads that block's argBool at the end of each pass.
        /// </summary>
        public bool LoopIf;

        public bool inLoop { get; set; }

        /// <summary>
        /// The number of passes left, counted down by CheckLoop at the end of each pass. Only
        /// LoopTime blocks set it; other loops keep 0.
        /// </summary>
        public int LoopTime { get; set; }

        public LoopInfo()
        {
        }
    }

    /// <summary>
    /// A stack of open loops. ActualLoop is the index of the innermost one, and -1 means no loop is
    /// open. Entries are removed when a loop exits or an OutLoop runs.
    /// </summary>
    public List<LoopInfo> Loops;
    private int ActualLoop = -1;

    #endregion

    #region If

    /// <summary>
    /// Each If and LoopIf appends one slot, which turns true once a branch of that chain has been
    /// taken. Nothing here removes slots. ElseIf and Else read the slot at ActualIf, which is the
    /// most recently added one.
    /// </summary>
    private List<bool> PassIf;

    private int ActualIf = -1;

    /// <summary>
    /// A latch shared by ArgRepeat, ArgRepeatUntilInput and the text blocks. True means the next
    /// run of a repeating block starts fresh. It goes back to true when that block finishes, so
    /// only one block at a time can own it.
    /// </summary>
    private bool firstargval = true;

    #endregion

    #region DrawBrick

    /// <summary>
    /// The runs left for the block that ArgRepeat or ArgRepeatUntilInput is currently repeating.
    /// </summary>
    private int argValpos;

    #endregion

    #region Class integrer

    public IABehaviour IABehaviour;

    public CorgiController corgiController;
    /// <summary>
    /// Init calls desactiveAllFeedBacks on this right away, so the object passed to Init needs a
    /// BlockManager component.
    /// </summary>
    public BlockManager blockManager;

    #endregion

    #region ActionsPhysique

    public lastActionPhysique lap;
    /// <summary>
    /// Static, so every ExecuteActions instance writes the same field. It holds whichever feedback
    /// was raised last.
    /// </summary>
    public static feedBack fb;

    #endregion

    #region FeedBacks

    /// <summary>
    /// Lets the See feedback fire only when a MathCondition check goes from not seeing to seeing.
    /// It clears on any check that does not see.
    /// </summary>
    private bool alreadySaw;

    #endregion

    #region CurrentBlock

    /// <summary>
    /// Set at the start of each executing Execute call. CallMethod, RunAway and Follow read their
    /// arguments from it.
    /// </summary>
    private BlockInstance currentBlock;

    #endregion

    /// <summary>
    /// Passed to IABehaviour.Move with every movement.
    /// </summary>
    private int blockChainId;

    /// <summary>
    /// Only PassIf is created here. Loops and the block list come from Init.
    /// </summary>
    public ExecuteActions()
    {
        PassIf = new List<bool>();
    }

    #region Initialise

    /// <summary>
    /// Binds the block chain to its game object and resets Loops and lap. Index, timer, PassIf, the
    /// latches and play are left as they are.
    /// </summary>
    public void Init(List<BlockInstance> bi, LevelObjectInstance brickI, GameObject th, int blockChainId)
    {
        blockList = bi;
        BrickInst = brickI;
        thisObj = th;
        this.blockChainId = blockChainId;
        Loops = new List<LoopInfo>();
        lap = lastActionPhysique.Null;

        // The blocks are handed to BlockManager.ReplacePrefabsByContent before anything reads
        // them.
        BlockManager.ReplacePrefabsByContent(blockList);

        IABehaviour = thisObj.GetComponent<IABehaviour>();
        // An IABehaviour is added if the object has none, because almost every action goes through
        // it.
        if(IABehaviour == null)
        {
            IABehaviour = thisObj.AddComponent<IABehaviour>();
        }

        corgiController = thisObj.GetComponent<CorgiController>();
        blockManager = thisObj.GetComponent<BlockManager>();

        // Stops any current movement and clears feedback before the chain starts.
        IABehaviour.StopMove();
        blockManager.desactiveAllFeedBacks();
    }

    #endregion

    #region principalMethod

    /// <summary>
    /// Runs at most one block per call. It first updates the timer, then checks for the end of the
    /// list, then applies the timer gate, then dispatches the block. After most blocks it moves
    /// index forward by one and lets CheckLoop close or restart loops.
    /// </summary>
    public void Execute()
    {
        #region Timer
        
        if (!play)
        {
            return;
        }
        else
        {
            timer += Time.deltaTime;
        }

        #endregion

        // Once index passes the last entry, the chain is finished, and play stays false until it
        // is set again.
        if (index > (blockList.Count - 1))    //Si le dernier bloc instance n'est pas un bloc, le -1 est inutile
        {
            play = false;
            return;
        }

        currentBlock = blockList[index];

        //Vérification des timers pour actions physiques
        if(currentBlock.blockName == (int)BlockName.MoveForward || currentBlock.blockName == (int)BlockName.MoveBackward || currentBlock.blockName == (int)BlockName.GoDown || currentBlock.blockName == (int)BlockName.GoUp)
        {
            //Dans ce cas, si deux actions physique sont à la suite, on ne termine pas le timer. Ex : si on avance deux fois à la suite, on ne termine pas le déplacement
            processInBetweenTwoExecutions = timer < timeBetweenTwoExcecutions;
        }
        else
        {
            // A block that is not a move block waits for the timer unless execNext was set by the
            // previous text block. The flag is used up here. Move blocks skip this gate entirely.
            processInBetweenTwoExecutions = false;
            if (execNext)
            {
                execNext = false;
            }
            else if(timer < timeBetweenTwoExcecutions)
            {
                return;
            }
        }    

        // Loop and If headers do not reset the timer. Once the gate has opened, they run on
        // successive calls without waiting.
        switch ((BlockName)currentBlock.blockName)
        {
            #region Loop

            case BlockName.LoopIf:
            case BlockName.Loop:
            case BlockName.LoopTime:

                // The new loop becomes the innermost one. Its LoopInfo is pushed onto Loops at the
                // end of this case, so ActualLoop and Loops.Count - 1 stay equal.
                ActualLoop++;

                LoopInfo l = new LoopInfo();
                if (currentBlock.blockName == (int)BlockName.LoopIf)
                {
                    // A LoopIf also opens an If slot and records its condition there. The
                    // condition is read through FindArgBool, and index is restored afterwards so
                    // the body bounds are measured from the header.
                    PassIf.Add(false);
                    ActualIf++;
                    if (currentBlock.argBoolB)
                    {
                        l.LoopIf = true;
                    }

                    int save = index;
                    if (FindArgBool())
                    {
                        PassIf[ActualIf] = true;
                    }
                    index = save;
                }
                else
                {
                    l.LoopIf = false;
                }

                // Example: a header at 3 with NbChildCadre 2, then Action at 4, IntValue at 5 and
                // Action at 6. LoopStart is 4 and LoopEnd starts at 5. Index 4 lowers nb to 1,
                // index 5 is an argument block and raises LoopEnd to 6, and index 6 lowers nb to
                // 0. LoopEnd ends at 6.
                l.LoopStart = index + 1;
                l.inLoop = true;
                l.LoopEnd = l.LoopStart + currentBlock.NbChildCadre - 1;

                int nb = currentBlock.NbChildCadre;
                for (int i = index + 1; i < blockList.Count; i++)
                {
                    if (blockList[i].BlockType != (int)BlockType.Action && blockList[i].BlockType != (int)BlockType.Condition)
                    {
                        l.LoopEnd++;
                    }
                    else
                    {
                        nb--;
                        if (nb <= 0)
                        {
                            break;
                        }
                    }
                }
                // FindArgVal leaves index on the count's argument block, and it is not restored
                // here. The closing index += 1 therefore steps past that block, while LoopStart
                // still points at it.
                if(currentBlock.blockName == (int)BlockName.LoopTime)
                {
                    l.LoopTime = currentBlock.argValTwoB ? FindArgVal() : currentBlock.argValTwo;
                }
                Loops.Add(l);
                break;

            #endregion

            #region If

            // A literal false sends index to the last block of the If body through FindNBChild.
            // The closing increment then resumes after it, usually at the matching ElseIf or Else.
            case BlockName.If:
                PassIf.Add(false);
                ActualIf++;
                if (!currentBlock.argBoolB)
                {
                    if (currentBlock.argBool)
                    {
                        PassIf[ActualIf] = true;
                    }
                    else
                    {
                        index = FindNBChild(index);
                    }
                }   
                else
                {
                    // When the condition is true, index stays where FindArgBool left it, on its
                    // last argument block, so the closing increment enters the body. When it is
                    // false, the skip is measured from the saved header position.
                    int save = index;
                    if (FindArgBool())
                    {
                        PassIf[ActualIf] = true;
                    }
                    else
                    {
                        index = FindNBChild(save);
                    }
                }
                break;

            // The body is skipped if an earlier branch of the chain already passed. Otherwise this
            // block is tested like an If, and a true result marks the chain as taken.
            case BlockName.ElseIf:

                if (PassIf[ActualIf])
                {
                    index = FindNBChild(index);
                }
                else if (!currentBlock.argBoolB)
                {
                    if (currentBlock.argBool)
                    {
                        PassIf[ActualIf] = true;
                    }
                    else
                    {
                        index = FindNBChild(index);
                    }
                }
                else
                {
                    int save = index;
                    if (FindArgBool())
                    {
                        PassIf[ActualIf ] = true;
                    }
                    else
                    {
                        index = FindNBChild(save);
                    }
                }
                break;

            // Else has no condition: its body runs only when no earlier branch of the current
            // chain was taken.
            case BlockName.Else:

                if (PassIf[ActualIf])
                {
                    index = FindNBChild(index);
                }
                break;
            #endregion

            // Bubble blocks move index forward and return before CheckLoop. Blocks of any other
            // unmatched type fall through to the normal increment and loop check.
            default:

                //Logique pour les actions
                if(currentBlock.BlockType == (int)BlockType.Action)
                {
                    //Reset timer
                    if (!processInBetweenTwoExecutions)
                    {
                        // The wait restarts from this action, except while a move block runs
                        // before the previous period has finished.
                        timer = 0;
                    }

                    CallMethod();
                }
                //Logique pour les bulles :
                else if(currentBlock.BlockType == (int)BlockType.Bubble)
                {
                    index += 1;
                    return;
                }
                break;
        }
        index += 1;

        CheckLoop();
    }

    #endregion

    /// <summary>
    /// Acts once index has passed the innermost loop's LoopEnd. Example with LoopTime 3: the count
    /// drops to 2, then to 1, and index returns to LoopStart each time; after the third pass it
    /// reaches 0 and the loop exits. A count of 0 or less never reaches 0 by decrementing, so such
    /// a loop repeats until an OutLoop runs.
    /// </summary>
    private void CheckLoop()
    {
        if (ActualLoop >= 0 && ActualLoop < Loops.Count)
        {
            if (Loops[ActualLoop] != null && Loops[ActualLoop].inLoop && index > Loops[ActualLoop].LoopEnd)
            {
                // The header is not run again on a repeat, so LoopTime is evaluated only once,
                // when the loop is entered.
                Loops[ActualLoop].LoopTime--;
                if (Loops[ActualLoop].LoopTime == 0)
                {
                    index = Loops[ActualLoop].LoopEnd + 1;
                    Loops[ActualLoop].inLoop = false;
                    Loops.Remove(Loops[ActualLoop]);
                    ActualLoop--;
                    // Calling itself again closes any enclosing loop whose end has also been
                    // passed.
                    CheckLoop();
                }
                else if (Loops[ActualLoop].LoopIf)
                {
                    // This reads the stored argBool of the block at LoopStart, the block right
                    // after the LoopIf header, without evaluating it again through FindArgBool.
                    if (blockList[Loops[ActualLoop].LoopStart].argBool)
                    {
                        index = Loops[ActualLoop].LoopStart;
                    }
                    else
                    {
                        index = Loops[ActualLoop].LoopEnd + 1;
                        Loops[ActualLoop].inLoop = false;
                        Loops.Remove(Loops[ActualLoop]);
                        ActualLoop--;
                        CheckLoop();

                    }
                }
                else
                {
                    // Plain loops and LoopIf headers with a literal condition repeat from
                    // LoopStart, because their count started at 0.
                    index = Loops[ActualLoop].LoopStart;
                }
            }
        }
    }


    /// <summary>
    /// Returns the index of the last block covered by the header at index. Example: an If at 10
    /// with NbChildCadre 2, then Action at 11, IntValue at 12 and Action at 13. n drops to 1 at 11,
    /// the total rises to 3 at 12, and n reaches 0 at 13, so the result is 10 + 3 = 13.
    /// </summary>
    private int FindNBChild(int index)
    {
        // An index outside the list returns 0, which sends the caller back toward the start of the
        // list.
        if (index < 0 || index >= blockList.Count)
        {
            return 0;
        }

        int n = blockList[index].NbChildCadre;
        int nbchildtotal = blockList[index].NbChildCadre;

        for (int i = index + 1; i < blockList.Count; i++)
        {
            if (blockList[i].BlockType != (int)BlockType.Action && blockList[i].BlockType != (int)BlockType.Condition)
            {
                nbchildtotal++;
            }
            else
            {
                n--;
                if (n <= 0)
                {
                    break;
                }
            }
        }
        // With NbChildCadre 0, the result covers only the non-Action, non-Condition blocks right
        // after the header. If the list ends first, the result can point past the end, and Execute
        // then stops the chain.
        return index + nbchildtotal;
    }

    /// <summary>
    /// Reads an integer argument by first moving index one block forward. Nested operands call this
    /// again, each time moving further on, so operands follow their owner in order, left operand
    /// first. The caller must restore index afterwards. When index runs past the end, the result is
    /// 0.
    /// </summary>
    private int FindArgVal()
    {
        index++;

        int argVal = 0;

        if (index < 0 || index >= blockList.Count)
        {
            return argVal;
        }

        BlockInstance b = blockList[index];

        switch ((BlockName)b.blockName)
        {
            case BlockName.IntValue:
                return b.argVal;

            case BlockName.VariableInt:

                // For a variable block, prefabID holds the variable's id.
                int varId = b.prefabID;
                Variable v = VariableManager.Instance.variableOfId(varId);
                if (v != null)
                {
                    return v.value;
                }
                Debug.LogError("Try to get value of invalid variable of id = " + varId);
                return 0;

            // The left operand is read before the right one, and each is either taken from the
            // block itself or read from the next argument block.
            case BlockName.MathPlus:

                int v1 = b.argValB ? FindArgVal() : b.argVal;
                int v2 = b.argValTwoB ? FindArgVal() : b.argValTwo;

                switch (b.argDropDown)
                {
                    case 0:
                        
                        return (v1 + v2);
                       
                    case 1:
                        
                        return (v1 - v2);
                        
                    case 2:
                        
                        return (v1 * v2);
                       
                    case 3:
                        
                        // Integer division truncates toward zero, so 7 / 2 gives 3 and -7 / 2
                        // gives -3. A zero divisor yields 0.
                        return (v2 == 0 ? 0 : v1 / v2);
                       
                }
                Debug.LogError("Invalid value for MathPlus dropdown");
                return -1;

            case BlockName.NbAleatoireEntre:

                int bMin = b.argValB ? FindArgVal() : b.argVal;
                int bMax = b.argValTwoB ? FindArgVal() : b.argValTwo;
                // The Unity integer Random.Range excludes the maximum, so 1 and 4 give 1, 2 or 3.
                return Random.Range(bMin, bMax);

            case BlockName.DistanceEntre:

                // If either unit id was never set, the result is 0 and no lookup is done.
                if(b.argGoId == BlockInstance.UNIT_ID_NOT_SET || b.argGoIdTwo == BlockInstance.UNIT_ID_NOT_SET)
                {
                    return 0;
                }
                LevelObjectInstance u1 = GetLevelObjectOfId(b.argGoId);
                LevelObjectInstance u2 = GetLevelObjectOfId(b.argGoIdTwo);

                if (u1 == null || u2 == null)
                {
                    Debug.LogError("Invalid value for DistanceEntre bloc on units id : left is " + b.argGoId + " right is " + b.argGoIdTwo);
                    return 0;
                }

                // The cast truncates toward zero, so a distance of 3.9 gives 3.
                int dist = (int)Vector2.Distance(u1.obj.transform.position, u2.obj.transform.position);
                return dist;

            case BlockName.UnitAttribInt:

                LevelObjectInstance u = GetLevelObjectOfId(b.argGoId);
                if (u == null)
                {
                    Debug.LogError("Invalid value for UnitAttribInt Unit of id = " + b.argGoId);
                    return -1;
                }
                // Dropdown values map as follows: 0 life, 1 angle, 2 number of instances of the
                // unit's level object, 3 X position, 4 Y position, 5 fire speed and 6 move speed.
                // Any other value logs an error and returns -1.
                switch (b.argDropDown)
                {
                    case 0:
                        return u.GetLife();
                    case 1:
                        return u.GetAngle();
                    case 2:
                        return u.levelObject.Instances.Count;
                    case 3:
                        return u.GetPosX();
                    case 4:
                        return u.GetPosY();
                    case 5:
                        return u.GetFireSpeed();
                    case 6:
                        return u.GetMoveSpeed();
                }
                Debug.LogError("Invalid value for UnitAttribInt dropdown");
                return -1;
        }
        return argVal;
    }

    /// <summary>
    /// Reads a boolean argument the same way FindArgVal reads a number: it moves index forward and
    /// recurses through nested operands, and the caller restores index. An index past the end, or a
    /// block type with no case here, gives false.
    /// </summary>
    private bool FindArgBool()
    {
        index++;
        bool result = false;

        if (index < 0 || index >= blockList.Count)
        {
            return result;
        }
        BlockInstance b = blockList[index];

        switch ((BlockName)b.blockName)
        {
            case BlockName.VariableBool:
                return b.argBool;

            case BlockName.MathEgal:
                int v1 = b.argValB ? FindArgVal() : b.argVal;
                int v2 = b.argValTwoB ? FindArgVal() : b.argValTwo;

                // Dropdown values map as follows: 0 equal, 1 less than, 2 greater than, 3 less or
                // equal. Any other value means greater or equal.
                switch (b.argDropDown)
                {
                    case 0:
                        result = v1 == v2;
                        break;
                    case 1:
                        result = v1 < v2;
                        break;
                    case 2:
                        result = v1 > v2;
                        break;
                    case 3:
                        result = v1 <= v2;
                        break;
                    default:
                        result = v1 >= v2;
                        break;
                }
                return result;

            case BlockName.MathAnd:
                // Both sides are read before combining, with no short circuit, so both operand
                // blocks are always consumed and index ends after them. Dropdown 0 is AND, and any
                // other value is OR.
                bool left = b.argBoolB ? FindArgBool() : b.argBool;
                bool right = b.argBoolTwoB ? FindArgBool() : b.argBoolTwo;

                switch (b.argDropDown)
                {
                    case 0:
                        result = left && right;
                        break;
                    default:
                        result = left || right;
                        break;
                }
                return result;

            case BlockName.MathCondition:

                LevelObjectInstance viewer = GetLevelObjectOfId(b.argGoId);
                LevelObjectInstance seen = GetLevelObjectOfId(b.argGoIdTwo);

                if (viewer == null || seen == null)
                {
                    return false;
                }

                IABehaviour viewerIA = viewer.obj.GetComponent<IABehaviour>();
                if (viewerIA == null)
                {
                    Debug.LogError("NO IABEHAVIOR");
                    return false;
                }

                // The player is passed with id -1, and every other seen object with its brick
                // instance id.
                int seenId = -1;
                if (seen.obj.tag != playerTag)
                {
                    seenId = seen.idBrickInstance;
                }

                Vector2 toSeen = seen.obj.transform.position - viewer.obj.transform.position;
                bool canSee = viewerIA.CanSee(Vector2.SqrMagnitude(toSeen), seenId, toSeen, viewer.obj, seen.obj.tag);

                // Seeing raises the See feedback only when the previous check did not see.
                if (canSee && !alreadySaw)
                {
                    alreadySaw = true;
                    fb = feedBack.See;
                    blockManager.ActivateFeedBack(0);
                }
                if (!canSee)
                {
                    alreadySaw = false;
                }

                // Dropdown 0 is "sees" and 1 is "does not see". Any other value gives false.
                switch (b.argDropDown)
                {
                    case 0:
                        return canSee;
                    case 1:
                        return !canSee;
                }
                return result;

            case BlockName.IsTouching:

                LevelObjectInstance obj1 = GetLevelObjectOfId(b.argGoId);
                LevelObjectInstance obj2 = GetLevelObjectOfId(b.argGoIdTwo);

                if (obj1 == null || obj2 == null)
                {
                    return false;
                }
                switch (b.argDropDown)
                {
                    case 0:
                        // Each time this check finds the objects touching, it toggles a
                        // TogglableEntity. The first object's entity is used if it has one,
                        // otherwise the second's.
                        bool possibleTouch = TestIfTouching(obj1, obj2);
                        if (possibleTouch)
                        {
                            TogglableEntity tog = obj1.obj.GetComponent<TogglableEntity>();
                            if (tog == null)
                            {
                                tog = obj2.obj.GetComponent<TogglableEntity>();
                            }
                            if (tog != null)
                            {
                                tog.Toggle();
                            }
                        }
                        return possibleTouch;

                    case 1:
                        // For the "not touching" option, if either object lacks a
                        // PhysicController, the result is false rather than true.
                        if (obj1.obj.GetComponent<PhysicController>() != null && obj2.obj.GetComponent<PhysicController>() != null)
                        {
                            return !obj1.obj.GetComponent<PhysicController>().IsTouching(obj2.obj.GetComponent<PhysicController>());
                        }
                        break;
                }
                return false;

            case BlockName.UnitAttribBool:

                LevelObjectInstance stat = GetLevelObjectOfId(b.argGoId);

                if(stat == null)
                {
                    return false;
                }
                if (stat.obj == null)
                {
                    Debug.LogError("Object " + stat.idBrickInstance + " has no gameobject attached");
                    return false;
                }
                // 0 and 1 test ground contact and its negation. 2 and 4 test that the object's
                // TogglableEntity is activated, and 3 and 5 test that it is not. Without a
                // TogglableEntity, options 2 to 5 give false.
                switch (b.argDropDown)
                {
                    case 0:
                        return stat.GetGroundTouch();
                    case 1:
                        return !stat.GetGroundTouch();
                    case 2:
                        if (stat.obj != null)
                        {
                            TogglableEntity tog = stat.obj.GetComponent<TogglableEntity>();
                            if (tog != null)
                            {
                                return tog.IsActivated();
                            }
                        }
                        break;
                    case 3:
                        if (stat.obj != null)
                        {
                            TogglableEntity tog = stat.obj.GetComponent<TogglableEntity>();
                            if (tog != null)
                            {
                                return !tog.IsActivated();
                            }
                        }
                        break;
                    case 4:
                        if (stat.obj != null)
                        {
                            TogglableEntity tog = stat.obj.GetComponent<TogglableEntity>();
                            if (tog != null)
                            {
                                return tog.IsActivated();
                            }
                        }
                        break;
                    case 5:
                        if (stat.obj != null)
                        {
                            TogglableEntity tog = stat.obj.GetComponent<TogglableEntity>();
                            if (tog != null)
                            {
                                return !tog.IsActivated();
                            }
                        }
                        break;
                }
                return result;

            case BlockName.Trigger:
                LevelObjectInstance trig = GetLevelObjectOfId(b.argGoId);
                LevelObjectInstance trig2 = GetLevelObjectOfId(b.argGoIdTwo);

                if (trig == null || trig2 == null)
                {
                    return false;
                }
                switch (b.argDropDown)
                {
                    case 0:
                        // The first object's Trigger is used if it has one, otherwise the
                        // second's, with the other object as the one inside it. Option 1 negates
                        // the result. If neither object has a Trigger, the result is false.
                        Trigger trigI = trig.obj.GetComponent<Trigger>();
                        if (trigI != null)
                        {
                            return trigI.gameObjectsInTrigger.Contains(trig2.obj);
                        }
                        else
                        {
                            trigI = trig2.obj.GetComponent<Trigger>();
                            if (trigI != null)
                            {
                                return trigI.gameObjectsInTrigger.Contains(trig.obj);
                            }
                        }
                        break;
                    case 1:
                        trigI = trig.obj.GetComponent<Trigger>();
                        if (trigI != null)
                        {
                            return !trigI.gameObjectsInTrigger.Contains(trig2.obj);
                        }
                        else
                        {
                            trigI = trig2.obj.GetComponent<Trigger>();
                            if (trigI != null)
                            {
                                return !trigI.gameObjectsInTrigger.Contains(trig.obj);
                            }
                        }
                        break;
                }
                return false;

            default:
                break;
        }

        return result;
    }

    /// <summary>
    /// Moves index forward and returns the variable id when that block is a VariableInt, otherwise
    /// -1. As with the other readers, the caller restores index.
    /// </summary>
    private int FindArgId()
    {
        index++;
        if (index >= blockList.Count)
        {
            return -1;
        }
        BlockInstance b = blockList[index];
        if (b.blockName == (int)BlockName.VariableInt)
        {
            return b.prefabID;
        }
        else
        {
            return -1;
        }
    }

    /// <summary>
    /// False unless both objects carry a PhysicController.
    /// </summary>
    private bool TestIfTouching(LevelObjectInstance firstObject, LevelObjectInstance secondObject)
    {
        if (firstObject.obj.GetComponent<PhysicController>() != null && secondObject.obj.GetComponent<PhysicController>() != null)
        {
            return firstObject.obj.GetComponent<PhysicController>().IsTouching(secondObject.obj.GetComponent<PhysicController>());
        }
        return false;
    }

    #region CallMethod

    /// <summary>
    /// Performs the action of currentBlock. Any argument read through FindArgVal or FindArgId is
    /// followed by restoring index from savedIndex, so that Execute's increment, or the index--
    /// from ArgRepeat, works from the block's own position.
    /// </summary>
    private void CallMethod(bool revert = false)
    {
        int argVal = 0;
        int savedIndex = index;
        switch ((BlockName)currentBlock.blockName)
        {
            #region ActionBrick
            case BlockName.TurnTo:
                argVal = currentBlock.argValTwoB ? FindArgVal() : currentBlock.argValTwo;
                index = savedIndex;
                IABehaviour.SmoothTurnDegree(argVal);
                break;
            case BlockName.SetVariable:
                // Setting the timer to the threshold cancels the reset Execute just made, so the
                // next block runs without waiting.
                timer = timeBetweenTwoExcecutions;
                // The variable block is read first and the value block after it, so the value's
                // argument blocks must follow the variable block.
                int varId = FindArgId();
                int varVal = currentBlock.argValTwoB ? FindArgVal() : currentBlock.argValTwo;
                index = savedIndex;

                Variable v = VariableManager.Instance.variableOfId(varId);
                if (v != null)
                {
                    v.value = varVal;
                }
                break;
            case BlockName.IncrementVariable:
                timer = timeBetweenTwoExcecutions;
                int varId2 = FindArgId();
                int varVal2 = currentBlock.argValTwoB ? FindArgVal() : currentBlock.argValTwo;
                index = savedIndex;

                Variable va = VariableManager.Instance.variableOfId(varId2);
                if (va != null)
                {
                    va.value += varVal2;
                }
                break;
            case BlockName.FixTimeTo:
                float timeNeeded = 1;
                // Dropdown values give a speed of 1, 0.5 or 0.25. Any other value keeps 1.
                switch (currentBlock.argDropDown)
                {

                    case 0:
                        timeNeeded = 1f;
                        break;
                    case 1:
                        timeNeeded = 0.5f;
                        break;
                    case 2:
                        timeNeeded = 0.25f;
                        break;

                }
                IABehaviour.SetTimeSpeed(timeNeeded);
                break;

            case BlockName.Invoke:
                int callerId = blockList[index].argGoId;
                // An id of 0 is not looked up here, so Invoke does nothing for it, even though
                // GetLevelObjectOfId maps 0 to the player.
                if(callerId == 0)
                {
                    break;
                }
                LevelObjectInstance caller = GetLevelObjectOfId(callerId);
                if(caller == null || caller.obj == null)
                {
                    break;
                }
                IABehaviour.InvokeObject(caller.obj);
            break;

            case BlockName.RunAway:
                // The RunAway feedback fires only when RunAway found a target and started the
                // move.
                bool ok = RunAway(GetLevelObjectOfId(blockList[index].argGoId), savedIndex);
                if (ok)
                {
                    fb = feedBack.RunAway;
                    blockManager.ActivateFeedBack(0);
                }
                break;

            case BlockName.Follow:
                Follow(GetLevelObjectOfId(blockList[index].argGoId), savedIndex);
                break;

            case BlockName.TurnOver:
                // With the default threshold of 1, this lets the next block run without waiting.
                timer = 1;
                IABehaviour.TurnBack();
                break;

            case BlockName.TurnToDir:
                // Dropdown 0 gives -90, 1 gives -135 and 2 gives -180: 45 degrees more per step.
                IABehaviour.SmoothTurnTo(-90 - currentBlock.argDropDown * 45);
                break;
            case BlockName.ChangeLayerTo:
                break;
            case BlockName.PlayMusic:
                string musicName = string.Empty;
                switch (currentBlock.argDropDown)
                {
                    case 0:
                        musicName = "Forest";
                        break;
                    case 1:
                        musicName = "Dungeon";
                        break;
                }

                int soundIndex = SoundBlockContent.GetIndexByName(musicName);
                BlockManager.BrickAudioSource bas = BlockManager.FindOrCreateBrickAudioSource(currentBlock.argBrickInstanceID);

                // Each brick instance gets one looping music object, created the first time it is
                // needed and reused after that.
                if (bas.myGameObject_Music == null)
                {
                    GameObject audio = new GameObject();
                    audio.name = "Music_" + currentBlock.argBrickInstanceID;
                    AudioSource source = audio.AddComponent<AudioSource>();

                    source.loop = true;
                    bas.myGameObject_Music = audio;
                }

                AudioClip clip = SoundBlockContent.GetAudioClip(soundIndex);
                bool isPlayableClip = SoundBlockContent.GetIsMusic(soundIndex);

                // A new clip replaces the old one only when it exists and is flagged as music. The
                // PlaySound feedback fires even when nothing was played.
                if (clip != null && isPlayableClip)
                {
                    AudioSource source = bas.myGameObject_Music.GetComponent<AudioSource>();
                    source.Stop();
                    source.clip = clip;
                    source.Play();
                }

                fb = feedBack.PlaySound;
                blockManager.ActivateFeedBack(0);

                break;

            case BlockName.Activate:
                IABehaviour.Activate();
                break;

            case BlockName.Desactivate:
                IABehaviour.Desactivate();
                break;

            case BlockName.SelfDestruction:
                // The destroy callback runs before the damage. Damage equal to InitialHealth is
                // applied, or the object is deactivated if it has no Health.
                blockManager.TriggerOnDestroyCallback();
                Health h = thisObj.GetComponent<Health>();
                if (h != null)
                {
                    h.TakeDamage(h.InitialHealth, thisObj, false);
                }
                else
                {
                    thisObj.SetActive(false);
                }
                break;

            case BlockName.OutLoop:
                timer = timeBetweenTwoExcecutions;
                // Index is set to LoopEnd so that Execute's increment continues after the loop.
                // The loop is then popped, and the following CheckLoop works on the enclosing
                // loop. An Invoke or OutLoop block needs an open loop.
                index = Loops[ActualLoop].LoopEnd;
                Loops[ActualLoop].inLoop = false;
                Loops.Remove(Loops[ActualLoop]);
                ActualLoop--;
                break;
            #endregion

            #region ActionPhysique

            case BlockName.MoveForward:

                argVal = currentBlock.argValTwoB ? FindArgVal() : currentBlock.argValTwo;
                index = savedIndex;

                // A negative count moves the opposite way by its absolute value, and 0 does
                // nothing. The other three move blocks follow the same pattern.
                if (argVal > 0)
                {
                    CallMethodMove(lastActionPhysique.MoveForward, argVal);
                }
                else if (argVal < 0)
                {
                    CallMethodMove(lastActionPhysique.MoveBackward, -argVal);
                }
                break;

            case BlockName.MoveBackward:

                argVal = currentBlock.argValTwoB ? FindArgVal() : currentBlock.argValTwo;
                index = savedIndex;

                if (argVal > 0)
                {
                    CallMethodMove(lastActionPhysique.MoveBackward, argVal);
                }
                else if (argVal < 0)
                {
                    CallMethodMove(lastActionPhysique.MoveForward, -argVal);
                }
                break;

            case BlockName.GoUp:

                argVal = currentBlock.argValTwoB ? FindArgVal() : currentBlock.argValTwo;
                index = savedIndex;

                if (argVal > 0)
                {
                    CallMethodMove(lastActionPhysique.GoUp, argVal);
                }
                else if (argVal < 0)
                {
                    CallMethodMove(lastActionPhysique.GoDown, -argVal);
                }

                break;

            case BlockName.GoDown:

                argVal = currentBlock.argValTwoB ? FindArgVal() : currentBlock.argValTwo;
                index = savedIndex;

                if (argVal > 0)
                {
                    CallMethodMove(lastActionPhysique.GoDown, argVal);
                }
                else if (argVal < 0)
                {
                    CallMethodMove(lastActionPhysique.GoUp, -argVal);
                }
                break;

            case BlockName.Jump:

                float ang = 0;

                switch (currentBlock.argDropDown)
                {
                    case 0:
                        ang = 90;
                        break;
                    case 1:
                        ang = 120;
                        break;
                    case 2:
                        ang = 60;
                        break;
                }

                // The angles 90, 120 and 60 give the directions (0, 1), (0.5, 0.87) and (-0.5,
                // 0.87). Any other dropdown value leaves the angle at 0, which gives (-1, 0). The
                // force is 20.
                IABehaviour.Jump(20, new Vector2(-Mathf.Cos(ang * Mathf.Deg2Rad), Mathf.Sin(ang * Mathf.Deg2Rad)));
                break;

            #endregion

            #region BuildingBlocks

            case BlockName.Destroy:

                Health he = thisObj.GetComponent<Health>();
                
                // This uses Unity's conversion of a component to bool: a missing Health
                // deactivates the object instead.
                if (he)
                {
                    he.TakeDamage(he.InitialHealth, thisObj, false);
                }
                else
                {
                    thisObj.SetActive(false);
                }
                
                break;

            #endregion

            #region ActionBasedOnSteps

            case BlockName.Attack:
                IABehaviour.Attack();
                break;

            case BlockName.ExplosiveCookie:
                IABehaviour.explosiveCookie();
                break;

            case BlockName.OpenDoor:
                // Opening and closing a door do nothing when the object has no TogglableEntity.
                if(thisObj.GetComponent<TogglableEntity>())
                    thisObj.GetComponent<TogglableEntity>().Activate();
                break;

            case BlockName.CloseDoor:
                if (thisObj.GetComponent<TogglableEntity>())
                    thisObj.GetComponent<TogglableEntity>().Deactivate();
                break;

            case BlockName.Teleport:

                // A Teleporter is added the first time one is needed. The teleport starts, and the
                // feedback fires, only when both endpoints resolve.
                if(thisObj.GetComponent<Teleporter>() == null)
                {
                    thisObj.AddComponent<Teleporter>();
                }

                LevelObjectInstance objTp1 = GetLevelObjectOfId(blockList[index].argGoId);
                LevelObjectInstance objTp2 = GetLevelObjectOfId(blockList[index].argGoIdTwo);

                if (objTp1 == null || objTp2 == null)
                {
                    break;
                }

                thisObj.GetComponent<Teleporter>().ActivationCoroutine(objTp1, objTp2);
                
                fb = feedBack.Teleport;
                blockManager.ActivateFeedBack(0);
                break;

            case BlockName.PlaySound:

                // argVal is turned into a sound name and then back into a clip index.
                string name = SoundBlockContent.GetName(currentBlock.argVal);
                BlockManager.BrickAudioSource myBrickSource = BlockManager.FindOrCreateBrickAudioSource(currentBlock.argBrickInstanceID);

                // Each brick instance also gets one sound object, created when first needed.
                // Unlike the music object, its source does not loop.
                if (myBrickSource.myGameObject_Sound == null)
                {
                    GameObject audio = new GameObject();
                    audio.name = "Sound_" + currentBlock.argBrickInstanceID;
                    AudioSource source = audio.AddComponent<AudioSource>();

                    myBrickSource.myGameObject_Sound = audio;
                }

                AudioClip soundClip = SoundBlockContent.GetAudioClip(SoundBlockContent.GetIndexByName(name));
                if (soundClip != null)
                {
                    // PlayOneShot lets the sound overlap whatever that source is already playing.
                    myBrickSource.myGameObject_Sound.GetComponent<AudioSource>().PlayOneShot(soundClip);
                }

                fb = feedBack.PlaySound;
                blockManager.ActivateFeedBack(0);
                break;

            case BlockName.Wait:

                argVal = currentBlock.argValTwoB ? FindArgVal() : currentBlock.argValTwo;
                index = savedIndex;

                // Wait is not a move block, so each repeat first waits for the timer. A count of 3
                // with a threshold of 1 holds the chain for about three timer periods.
                ArgRepeat(argVal);
                break;

            case BlockName.WaitUntilInput:

                argVal = currentBlock.argValTwoB ? FindArgVal() : currentBlock.argValTwo;
                index = savedIndex;
                // Counts down like Wait, but pressing the SkipDialog button ends the wait. The
                // button is read only on the calls where this block actually runs.
                ArgRepeatUntilInput(argVal, "SkipDialog");
                break;

            case BlockName.Hang:
                IABehaviour.StartHang();
                break;

            case BlockName.Unhang:
                IABehaviour.StopHang();
                break;

            case BlockName.Emoji:
                IABehaviour.Emoji(currentBlock.argDropDown);
                break;

            case BlockName.StopAllSound:
                BlockManager.StopAllSounds();
                break;

            case BlockName.SwitchGravity:
                IABehaviour.SwitchGravity();
                break;

            case BlockName.ChangeGravityForce:
                // 0 is passed when gravity currently points up (positive y), and 2 otherwise,
                // together with the dropdown choice.
                int currentGravity = Physics2D.gravity.y > 0 ? 0 : 2;
                Singleton<PhysicEvents>.Instance.ChangeGlobalGravity(currentBlock.argDropDown, currentGravity);
                break;

            case BlockName.Protego:
                IABehaviour.CreateProtego();
                break;

            case BlockName.BlackHole:
                IABehaviour.CreateBlackHole();
                break;

            #endregion

            #region Text

            case BlockName.DrawText:
                // The text is drawn once. After that, index-- keeps this block running until
                // LevelManager reports DoneDrawText, and each check waits for the timer because
                // this is not a move block.
                if (firstargval)
                {
                    IABehaviour.DrawText(currentBlock.argText, 0, false);
                    firstargval = false;
                }
                if (Singleton<LevelManager>.Instance.DoneDrawText)
                {
                    firstargval = true;
                }
                else
                {
                    index--;
                }
                break;

            case BlockName.DrawTextWithTime:

                // Unlike DrawText, this block sets execNext when the text is done, so the next
                // block runs without waiting for the timer.
                if (firstargval)
                {
                    argVal = currentBlock.argValTwoB ? FindArgVal() : currentBlock.argValTwo;
                    index = savedIndex;
                    IABehaviour.DrawText(currentBlock.argText, argVal, false);
                    firstargval = false;
                }
                if (Singleton<LevelManager>.Instance.DoneDrawText)
                {
                    firstargval = true;
                    execNext = true;
                }
                else
                {
                    index--;
                }
                break;

            case BlockName.Speak:
                if (firstargval)
                {
                    argVal = currentBlock.argValTwoB ? FindArgVal() : currentBlock.argValTwo;
                    index = savedIndex;
                    // Speak works like DrawTextWithTime, except that it passes true as DrawText's
                    // third argument.
                    IABehaviour.DrawText(currentBlock.argText, argVal, true);
                    firstargval = false;
                }
                if (Singleton<LevelManager>.Instance.DoneDrawText)
                {
                    firstargval = true;
                    execNext = true;
                }
                else
                {
                    index--;
                }
                break;
            #endregion

            case BlockName.Eject:

                timer = 1;
                float force = 10;
                // Dropdown values give a force of 4, 16 or 36. Any other value keeps 10. The
                // object is thrown at 90 degrees.
                switch (currentBlock.argDropDown)
                {
                    case 0:
                        force = 4;  //Small
                        break;
                    case 1:
                        force = 16; //Medium
                        break;
                    case 2:
                        force = 36; //Big
                        break;
                }

                IABehaviour.Throw(force, 90);
                break;

            case BlockName.CallFonction:
                AdventureCodeCalls.InvokeFunction(currentBlock.argText);
                break;

            case BlockName.ToggleFreeze:
                // CanMove is flipped for the whole game. When movement comes back on, the player
                // is told to reset its speed.
                Singleton<GameManager>.Instance.CanMove = !Singleton<GameManager>.Instance.CanMove;
                if (Singleton<GameManager>.Instance.CanMove)
                {
                    GameManager.Player.BehaviorState.NeedsSpeedReset = true;
                }
                break;

            #region Spells
            case BlockName.Levitate:
                IABehaviour.Levitate();
                break;

            case BlockName.Fall:
                IABehaviour.Fall();
                break;

            case BlockName.Petrificus:
                IABehaviour.Petrify();
                break;

            case BlockName.Frostball:
                IABehaviour.frostball();
                break;

            case BlockName.Fireball:
                IABehaviour.fireball();
                break;

            case BlockName.PoisonBall:
                IABehaviour.poisonBall();
                break;

            case BlockName.Stunball:
                IABehaviour.stunball();
                break;
            #endregion

            case BlockName.LookAtAngle:

                argVal = currentBlock.argValTwoB ? FindArgVal() : currentBlock.argValTwo;
                index = savedIndex;
                IABehaviour.lookAtAngle(argVal);
                break;

            case BlockName.LookAtTarget:

                // The target id is taken from the block itself, not from an argument block.
                int targetId = blockList[index].argGoId;                

                LevelObjectInstance target = GetLevelObjectOfId(targetId);
                if (target == null || target.obj == null)
                {
                    break;
                }
                IABehaviour.lookAtTarget(target.obj);                
                break;
            
            default:
                Debug.LogError("Could not execute block : " + (BlockName)currentBlock.blockName);
                break;
        }
    }

    /// <summary>
    /// 0 returns a new wrapper for the player, or null when there is no player, and -2 returns a
    /// new wrapper for this object. Only obj is set on those wrappers. Any other id goes to the
    /// level's UnitCodeManager and is returned only when its game object still exists.
    /// </summary>
    private LevelObjectInstance GetLevelObjectOfId(int levelObjectID)
    {
        if (levelObjectID == 0)
        {
            return GameManager.Player == null ? null : new LevelObjectInstance() { obj = GameManager.Player.gameObject };
        }
        else if (levelObjectID == -2)
        {
            return new LevelObjectInstance() { obj = thisObj };
        }
        else
        {
            UnitCodeManager ucm = Settings.levelData.unitCodeManager;
            LevelObjectInstance o = ucm.getReferenceOfId(levelObjectID);

            if (o != null && o.obj != null)
            {
                return o;
            }
        }
        return null;
    }

    /// <summary>
    /// When moveSpeed is positive, the timer is moved ahead to timeBetweenTwoExcecutions minus 1 /
    /// moveSpeed, so the next waiting block only waits for that remainder. ArgRepeat is called
    /// before Move, so Move is issued on every repeated run of the block.
    /// </summary>
    private void CallMethodMove(lastActionPhysique dir, int steps)
    {
        if (BrickInst.moveSpeed > 0)
        {
            timer = timeBetweenTwoExcecutions - (1 / BrickInst.moveSpeed);
        }
        ArgRepeat(steps);
        IABehaviour.Move(dir, BrickInst.moveSpeed, blockChainId);
    }


    /// <summary>
    /// Turns to face away from the target, then moves forward. These checks treat a non-negative
    /// localScale.x as facing negative x. The move fails and returns false when the target or the
    /// player is missing, or the target's X is NaN.
    /// </summary>
    private bool RunAway(LevelObjectInstance target, int savedIndex)
    {
        if (target == null || GameManager.Player == null)
        {
            return false;
        }

        float targetPos;

        targetPos = target != null ? target.obj.transform.position.x : GameManager.Player.transform.position.x;

        if (float.IsNaN(targetPos))
        {
            return false;
        }
        float sign = targetPos - IABehaviour.transform.position.x;

        if (sign > 0 && IABehaviour.transform.localScale.x < 0 || sign < 0 && IABehaviour.transform.localScale.x >= 0)
        {
            IABehaviour.TurnBack();
        }

        // A count of 0 or less is raised to 1, so running away always moves at least one step once
        // it gets this far.
        int steps = currentBlock.argValTwoB ? FindArgVal() : currentBlock.argValTwo;
        index = savedIndex;
        if (steps <= 0)
        {
            steps = 1;
        }
        CallMethodMove(lastActionPhysique.MoveForward, steps);

        return true;
    }

    /// <summary>
    /// Follow uses the mirror image of RunAway's facing test, so the object turns toward the target
    /// before moving forward at least one step. It also requires both the target and the player to
    /// exist.
    /// </summary>
    private bool Follow(LevelObjectInstance target, int savedIndex)
    {
        if (target == null || GameManager.Player == null)
        {
            return false;
        }

        float targetPos;

        targetPos = target != null ? target.obj.transform.position.x : GameManager.Player.transform.position.x;

        if (float.IsNaN(targetPos))
        {
            return false;
        }
        float sign = targetPos - IABehaviour.transform.position.x;

        if (sign > 0 && IABehaviour.transform.localScale.x >= 0 || sign < 0 && IABehaviour.transform.localScale.x < 0)
        {
            IABehaviour.TurnBack();
        }

        int steps = currentBlock.argValTwoB ? FindArgVal() : currentBlock.argValTwo;
        index = savedIndex;

        if (steps <= 0)
        {
            steps = 1;
        }

        CallMethodMove(lastActionPhysique.MoveForward, steps);
        return true;
    }
    #endregion

    #region ArgRepeat

    /// <summary>
    /// Keeps the current block running for argval calls. Example with 3: the first call latches 3
    /// and drops it to 2, then steps index back; the second drops it to 1 and steps back; the third
    /// reaches 0, clears the latch and lets the block finish. A count of 0 or less finishes the
    /// block in one call.
    /// </summary>
    private void ArgRepeat(int argval)
    {
        if (argval <= 0)
        {
            return;
        }
        if (firstargval)
        {
            argValpos = Mathf.Abs(argval);
            firstargval = false;
        }
        argValpos--;
        if (argValpos == 0)
        {
            firstargval = true;
        }
        else
        {
            index--;
        }
    }

    /// <summary>
    /// Works like ArgRepeat, but the count can be cut short by the named input button. The count
    /// does not drop on runs where processInBetweenTwoExecutions is set.
    /// </summary>
    private void ArgRepeatUntilInput(int argval, string inputName)
    {
        if (argval <= 0)
        {
            return;
        }

        // GetButtonDown is true only in the frame the button went down, and it is sampled once per
        // run of the block.
        bool input = Input.GetButtonDown(inputName);

        if (firstargval)
        {
            argValpos = Mathf.Abs(argval);
            firstargval = false;
        }

        if (input)
        {
            // The input ends the wait at once: the count drops to 0 or below and the block
            // finishes.
            argValpos = 0;
        }

        // Because of this check, the count drops only on runs that began after a full timer
        // period.
        if (!processInBetweenTwoExecutions)
        {
            argValpos--;
        }

        if (argValpos <= 0)
        {
            firstargval = true;
        }
        else
        {
            index--;
        }
    }

    #endregion
}
