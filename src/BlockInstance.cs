/*
 * Rebuilds a visual program from saved data: each BlockInstance is one block's record, with its
 * type and name as ints, links to other blocks by id (BlockChildID, BlockNextID), argument slots
 * each paired with a B flag, and a position. loadFromJson fills a record from LitJson data, and
 * InstantiateList then walks a list in order. For each record it builds a GameObject through
 * ConvertToGameObject and the ContentFonction factories, hands the record to Block.LoadFrom, and
 * parents the object next to blocks built earlier in the same list. The static instanceCount is
 * shared by every constructor call, and positions are applied a frame later by a coroutine run on
 * MenuManager.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using LitJson;
using Renvevo.Utilities;
using Newtonsoft.Json;
using System;

[System.Serializable]
public class BlockInstance
{
    /// <summary>
    /// Shared by all instances and incremented by every constructor call; the constructor copies it
    /// into idBlockInstance before incrementing.
    /// </summary>
    public static int instanceCount = 0;

    /// <summary>
    /// Excluded from both Unity serialization and Newtonsoft JSON; InstantiateList sets it once the
    /// object is built, and it stays null for a record whose object could not be created.
    /// </summary>
    [NonSerialized, JsonIgnore] public GameObject block;
    /// <summary>
    /// Not serialized; within this class it is only read by PrintDebug.
    /// </summary>
    [NonSerialized, JsonIgnore] public BlockInstance blockParent;

    public int idBlockInstance;

    /// <summary>
    /// InstantiateList treats -1 as no link; the constructor leaves both ids at 0, so a record must
    /// be loaded or set before it can count as a hierarchy root.
    /// </summary>
    public int BlockChildID;
    public int BlockNextID;

	public bool isLocked;
	public int blockName;
	public int BlockType;
	public float x, y, z;

	// Value
	public bool argValB;
	/// <summary>
	/// Each argument comes as a flag plus a value. InstantiateList reads argValB, argValTwoB,
	/// argBoolB and argBoolTwoB to choose which slot of an earlier block a variable block goes
	/// into, and it compares argVal and argValTwo with that variable's idBlockInstance.
	/// </summary>
	public int argVal;
	// Slot type
	public bool argDropDownB;
	public int argDropDown;
	// Slot type
	public bool argDropDownTwoB;
	public int argDropDownTwo;
	// Slot condition
	public bool argBoolB;
	public bool argBool;
	// Slot condition
	public bool argBoolTwoB;
	public bool argBoolTwo;

	// Slot GameObject
	public bool argGoIdB;
	public int argGoId;
	// Slot GameObject
	public bool argGoIdTwoB;
	public int argGoIdTwo;

	// Slot text
	public int argOpt;
	public bool argOptB;
	public int argOptName;
	// Slot Text
	public bool argTextB;
	public string argText;

	// Slot int 
	public bool argValTwoB;
	public int argValTwo;

    /// <summary>
    /// -1 means unset; isPrefab requires it to be set, and ConvertToGameObject uses it both for the
    /// prefab lookup and as the argument to CreateVariable.
    /// </summary>
    public int prefabID;

    public int argBrickInstanceID;
    /// <summary>
    /// Passed on to BlockCadre.nbChild when ConvertToGameObject builds a block of the default type.
    /// </summary>
    public int NbChildCadre;

    public int operationName;
    public int conditionName;

    public static int UNIT_ID_NOT_SET => -1;

    /// <summary>
    /// Ids come from the static counter: with instanceCount at 4, this record gets id 4 and the
    /// counter becomes 5. loadFromJson later overwrites the id with the saved one.
    /// </summary>
    public BlockInstance()
    {
        argGoId = UNIT_ID_NOT_SET;
        argGoIdTwo = UNIT_ID_NOT_SET;
        argVal = 0;
        NbChildCadre = 0;
        idBlockInstance = instanceCount;
        instanceCount++;
        argBrickInstanceID = -1;

		argValB = false;
		argBoolB = false;
		argGoIdB = false;
		argOptB = false;
		argTextB = false;
		argValTwoB = false;
        isLocked = false;
        prefabID = -1;
    }
    public static void PrintDebugForList(List<BlockInstance> list)
    {
        foreach(BlockInstance blockInstance in list)
        {
            blockInstance.PrintDebug(string.Empty);
        }
    }
    /// <summary>
    /// The list order matters: a record can only attach to a block that already has its GameObject,
    /// that is, one earlier in the list. Variable blocks search backward from their own index,
    /// while next and child links look up the target id across the whole list.
    /// </summary>
    public static void InstantiateList(List<BlockInstance> blockL, Transform codeRoot, Transform codeLockedRoot)
    {
        // Holds the isLocked value of the last root block seen, so the blocks that follow it in
        // the list are disabled too, until the next root resets it.
        bool lockState = false;
        for (int i = 0; i < blockL.Count; i++)
        {
            BlockInstance bi = blockL[i];
            BlockName blockName = (BlockName)bi.blockName;
            GameObject newGo = bi.ConvertToGameObject();
            // The record is skipped, so its block stays null; both searches below skip such
            // records.
            if (newGo == null)
            {
                continue;
            }
            newGo.name = blockName.ToString();
            if (lockState || bi.isLocked)
            {
                ContentFonction.DisableInteractions(newGo.transform, true, false);
            }
            Block block = newGo.GetComponent<Block>(); 
            block.LoadFrom(bi);
            // Must be set before later iterations run, because their slot searches and Find
            // lookups read biTmp.block.
            bi.block = newGo;


            // First pass, matching by id. For example, if blockL[0] is an operation with argValB
            // true and argVal 7, and blockL[1] is a variable with idBlockInstance 7, then at i =
            // 1, y = 0 matches and the variable goes into blockL[0]'s SlotIntEmpty.
            if (bi.BlockType == (int)Block.BlockType.tVariable)
            {
                Transform parentTransform = null;
                for (int y = (i - 1); y >= 0; y--)
                {
						BlockInstance biTmp = blockL[y];
                    // A block that failed to build has no object to take a value.
                    if (biTmp.block == null) continue;
                    Block otherBlock = biTmp.block.GetComponent<Block>();
					// The category tested here is the current block's name, not biTmp's.
					// VariableInt is accepted in this pass but not in the fallback pass below.
					if (Block.IsAOperationBLock(blockName) || blockName == BlockName.VariableInt)
                    {
						if (biTmp.argValB && biTmp.argVal == bi.idBlockInstance)
                        {
                            parentTransform = otherBlock.SlotIntEmpty.transform;
                            break;
                        }
						else if (biTmp.argValTwoB && biTmp.argValTwo == bi.idBlockInstance)
                        {
                            parentTransform = otherBlock.SlotIntFull.transform;
                            break;
                        }
                    }
					else if (Block.IsAConditionBlock(blockName))
                    {
						// Condition blocks are matched by the first earlier record whose bool slot
						// is flagged and still has no children, not by id.
						if (biTmp.argBoolB && otherBlock.SlotBool.transform.childCount == 0)
                        {
                            parentTransform = otherBlock.SlotBool.transform;
                            break;
                        }
						else if (biTmp.argBoolTwoB && otherBlock.SlotBoolTwo.transform.childCount == 0)
                        {
                            parentTransform = otherBlock.SlotBoolTwo.transform;
                            break;
                        }
                    }
                }

                // recherche part 2 du chocapic
                if (parentTransform == null)
                {
                    // Fallback: when no id or empty-slot match was found, take the nearest earlier
                    // block that has the relevant flag set, whatever its id is or whatever its
                    // slot already holds.
                    for (int y = (i - 1); y >= 0; y--)
                    {
							BlockInstance biTmp = blockL[y];
                        if (biTmp.block == null) continue;

						if (Block.IsAOperationBLock(blockName))
                        {
							if (biTmp.argValB)
                            {
                                parentTransform = biTmp.block.GetComponent<Block>().SlotIntEmpty.transform;
                                break;
                            }
							else if (biTmp.argValTwoB)
                            {
                                parentTransform = biTmp.block.GetComponent<Block>().SlotIntFull.transform;
                                break;
                            }
                        }
						else if (Block.IsAConditionBlock(blockName))
                        {
							if (biTmp.argBoolB)
                            {
                                parentTransform = biTmp.block.GetComponent<Block>().SlotBool.transform;
                                break;
                            }
							else if (biTmp.argBoolTwoB)
                            {
                                parentTransform = biTmp.block.GetComponent<Block>().SlotBoolTwo.transform;
                                break;
                            }
                        }
                    }
                }
                // If both passes found nothing, parentTransform is still null and the object is
                // moved to the scene root.
                newGo.transform.SetParent(parentTransform);
                newGo.transform.localScale = Vector3.one;
                newGo.transform.localPosition = Vector3.zero;
            }
            else if (bi.isFirstBlocOfHierarchy())
            {
                // Roots are the records with no next or child link whose type is control or
                // prefab; locked roots go under codeLockedRoot.
                lockState = bi.isLocked;
				newGo.transform.SetParent(bi.isLocked ? codeLockedRoot : codeRoot);
				// Only control and prefab roots are scaled by ContentFonction.blockSize; a nested
				// block keeps scale one inside its parent's slot.
				if (bi.BlockType == (int) Block.BlockType.tControl || bi.BlockType == (int) Block.BlockType.tPrefabs)
				{
					newGo.transform.localScale = new Vector3(ContentFonction.blockSize, ContentFonction.blockSize, 1f);
				}
				else
				{
					newGo.transform.localScale = Vector3.one;
				}
				newGo.transform.localPosition = Vector3.zero;
            }
            else if (bi.BlockNextID != -1)
            {
                // Event-typed records are excluded from the id match. If the target is missing or
                // has no GameObject yet, nothing is attached and no error is logged.
                BlockInstance next = blockL.Find(x => x.BlockType != (int)Block.BlockType.tEvent && x.idBlockInstance == bi.BlockNextID);
                if(next != null && next.block != null)
                {
                    newGo.transform.SetParent(next.block.GetComponent<Block>().Next.transform);
                    // The Image on the parent's Next slot is hidden once a block occupies it.
                    next.block.GetComponent<Block>().Next.transform.GetComponent<UnityEngine.UI.Image>().enabled = false;
                    newGo.transform.localScale = Vector3.one;
                    newGo.transform.localPosition = Vector3.zero;
                }
                
            }
            else if (bi.BlockChildID != -1)
            {
				// Same as the next-link case, but the object goes under the target's Child slot,
				// and that slot's Image is hidden.
				BlockInstance child = blockL.Find(x => x.BlockType != (int)Block.BlockType.tEvent && x.idBlockInstance == bi.BlockChildID);
                if(child != null && child.block != null)
                {
                    newGo.transform.SetParent(child.block.GetComponent<Block>().Child.transform);
                    child.block.GetComponent<Block>().Child.transform.GetComponent<UnityEngine.UI.Image>().enabled = false;
                    newGo.transform.localScale = Vector3.one;
                    newGo.transform.localPosition = Vector3.zero;
                }

            }
            else
            {
                // Reached by a non-variable record with no links that is not a control or prefab
                // root.
                Debug.LogError("Could not attach an instantied bloc in hierarchy");
            }

            // Redundant check for the rare case where the blocks aren't scaled up when entering the scene
            MenuManager.Instance.StartCoroutine(moveAtNextFrame(newGo, new Vector3(bi.x, bi.y, 0)));
        }
    }

    /// <summary>
    /// Waits until the end of the frame, then writes x and y; the saved z is dropped. The null test
    /// covers an object that was destroyed while waiting.
    /// </summary>
    private static IEnumerator moveAtNextFrame(GameObject go, Vector3 pos)
    {
        yield return new WaitForEndOfFrame();

		if (go != null)
		{
			go.transform.localPosition = new Vector3(pos.x, pos.y, 0);
		}

	}

    /// <summary>
    /// Copies the type, the name and all argument fields, but not idBlockInstance, BlockChildID,
    /// BlockNextID, isLocked, the x/y/z position, argBrickInstanceID, operationName, conditionName
    /// or blockParent.
    /// </summary>
    public void Copy(BlockInstance copyFrom)
    {
        BlockType = copyFrom.BlockType;
        blockName = copyFrom.blockName;
        // The GameObject reference is shared, not duplicated, so both records then point at the
        // same object.
        block = copyFrom.block;
        NbChildCadre = copyFrom.NbChildCadre;

		argValB = copyFrom.argValB;
		argBoolB = copyFrom.argBoolB;
		argGoIdB = copyFrom.argGoIdB;
		argOptB = copyFrom.argOptB;
		argTextB = copyFrom.argTextB;
		argValTwoB = copyFrom.argValTwoB;
		
        argVal = copyFrom.argVal;
		argDropDownB = copyFrom.argDropDownB;
		argDropDown = copyFrom.argDropDown;
		argDropDownTwoB = copyFrom.argDropDownTwoB;
		argDropDownTwo = copyFrom.argDropDownTwo;
		argBool = copyFrom.argBool;
		argBoolTwoB = copyFrom.argBoolTwoB;
		argBoolTwo = copyFrom.argBoolTwo;
		argGoId = copyFrom.argGoId;
		argGoIdTwoB = copyFrom.argGoIdTwoB;
		argGoIdTwo = copyFrom.argGoIdTwo;
		argOpt = copyFrom.argOpt;
		argOptName = copyFrom.argOptName;
		argText = copyFrom.argText;
		argValTwo = copyFrom.argValTwo;
        prefabID = copyFrom.prefabID;
	}    

    public void setPos(Vector3 pos)
    {
        x = pos.x;
        y = pos.y;
        z = pos.z;
    }

    /// <summary>
    /// Returns this, so a call can be chained onto a new BlockInstance.
    /// </summary>
    public BlockInstance loadFromJson(JsonData json)
    {
        idBlockInstance = Tools.getJsonInt(json, "idBlockInstance");

        BlockNextID = Tools.getJsonInt(json, "BlockNextID");
        BlockChildID = Tools.getJsonInt(json, "BlockChildID");

		// The bool fields are read by direct indexing and a cast, so these keys must be present
		// and hold booleans.
		isLocked = (bool)json["isLocked"];

		// The name is accepted under either key: a nonzero "BlockName" wins, and when it reads 0,
		// the value under "blockName" is used.
		int tmpBlockName = Tools.getJsonInt(json, "BlockName");
		int tmp2BlockName = Tools.getJsonInt(json, "blockName");
		if (tmpBlockName == 0)
		{
			blockName = tmp2BlockName;
		}
		else
		{
			blockName = tmpBlockName;
		}


		BlockType = Tools.getJsonInt(json, "BlockType");

		argValB = (bool)json["argValB"];
		argVal = Tools.getJsonInt(json, "argVal");


		argValTwoB = (bool)json["argValTwoB"];

		argValTwo = Tools.getJsonInt(json, "argValTwo");

		argBoolB = (bool)json["argBoolB"];
		argBool = (bool)json["argBool"];

		argBoolTwoB = (bool)json["argBoolTwoB"];
		argBoolTwo = (bool)json["argBoolTwo"];



		argGoId = Tools.getJsonInt(json, "argGoId");
		argGoIdB = (bool)json["argGoIdB"];

		argGoIdTwo = Tools.getJsonInt(json, "argGoIdTwo");
		argGoIdTwoB = (bool)json["argGoIdTwoB"];

		argOpt = Tools.getJsonInt(json, "argOpt");
		argOptB = (bool)json["argOptB"];
		argOptName = Tools.getJsonInt(json, "argOptName");

		argTextB = (bool)json["argTextB"];
		argText = Tools.getJsonString(json, "argText");

		argDropDown = Tools.getJsonInt(json, "argDropDown");
		argDropDownB = (bool)json["argDropDownB"];

		argDropDownTwo = Tools.getJsonInt(json, "argDropDownTwo");
		argDropDownTwoB = (bool)json["argDropDownTwoB"];


        x = Tools.getJsonFloat(json, "x");
        y = Tools.getJsonFloat(json, "y");
        z = Tools.getJsonFloat(json, "z");

        NbChildCadre = Tools.getJsonInt(json, "NbChildCadre");

        conditionName = Tools.getJsonInt(json, "conditionName");
        operationName = Tools.getJsonInt(json, "operationName");

        argBrickInstanceID = Tools.getJsonInt(json, "argBrickInstanceID");
        
        prefabID = Tools.getJsonInt(json, "prefabID");
		return this;
    }

	/// <summary>
	/// A function block (a saved block sequence) needs the prefab type, the CustomFonction name and an assigned prefabID.
	/// </summary>
	public bool isPrefab()
	{
		return BlockType == (int)Block.BlockType.tPrefabs && blockName == (int) BlockName.CustomFonction && prefabID != -1;
	}
    public bool isControlBloc()
    {
        return BlockType == (int) Block.BlockType.tControl;
    }
    
    public bool isVariable()
    {
        return BlockType == (int) Block.BlockType.tVariable && blockName == (int) BlockName.VariableInt;
    }
    
    /// <summary>
    /// True only for a control or prefab record with both links at -1; InstantiateList puts such
    /// records directly under a code root.
    /// </summary>
    public bool isFirstBlocOfHierarchy()
    {
        return BlockChildID == -1 && BlockNextID == -1 && (BlockType == (int) Block.BlockType.tControl || BlockType == (int) Block.BlockType.tPrefabs);
    }

    public void PrintDebug(string debugPrefix = "")
    {
        Debug.Log(debugPrefix + " -----" + (BlockName)blockName + "-----\n" +
            " idBlockInstance = " + idBlockInstance + "\n" +
            " NbChildCadre = " + NbChildCadre + "\n" +
            " BlockChildID = " + BlockChildID + "\n" +
            " BlockNextID = " + BlockNextID + "\n" +
            " prefabID = " + prefabID + "\n" +
            " BlockName = " + (BlockName)blockName + "\n" +
            " BlockType = " + (Block.BlockType)BlockType + "\n" +
            " block = " + (block != null ? block.name : "null") + "\n" +
            " blockParent = " + blockParent + "\n" +

            " argValB = " + argValB + "\n" +
            " argVal = " + argVal + "\n" +
            " argDropDownB = " + argDropDownB + "\n" +
            " argDropDown = " + argDropDown + "\n" +
            " argDropDownTwoB = " + argDropDownTwoB + "\n" +
            " argDropDownTwo = " + argDropDownTwo + "\n" +
            " argBoolB = " + argBoolB + "\n" +
            " argBool = " + argBool + "\n" +
            " argBoolTwoB = " + argBoolTwoB + "\n" +
            " argBoolTwo = " + argBoolTwo + "\n" +

            " argGoIdB = " + argGoIdB + "\n" +
            " argGoId = " + argGoId + "\n" +
            " argGoIdTwoB = " + argGoIdTwoB + "\n" +
            " argGoIdTwo = " + argGoIdTwo + "\n" +

            " argOpt = " + argOpt + "\n" +
            " argOptB = " + argOptB + "\n" +
            " argOptName = " + argOptName + "\n" +

            " argTextB = " + argTextB + "\n" +
            " argText = " + argText + "\n" +

            " argValTwoB = " + argValTwoB + "\n" +
            " argValTwo = " + argValTwo);
    }

    /// <summary>
    /// Returns null whenever a factory gives nothing; InstantiateList then skips the record.
    /// </summary>
    private GameObject ConvertToGameObject()
    {
        GameObject go;
        BlockName bn = (BlockName)blockName;
        switch (((Block.BlockType)BlockType))
        {
            case Block.BlockType.tFonction:
                if (isPrefab())
                {
                    // An unknown prefabID yields null here without logging the warning below.
                    BlocsPrefabs prefab = BlockPrefabsManager.Instance.prefabOfId(prefabID);
                    if (prefab == null) return null;
                    go = ContentFonction.CreateExistingPrefab(prefab);
                }
                else if (Block.IsAVariableOperationBLock(bn))
				{
					go = ContentFonction.CreateVariableRelatedBloc(bn);
				}
                else
                {
                    go = ContentFonction.CreateFonction(bn);
                }
    
                if (go == null)
                {
                    Debug.LogWarning("BLOCK FONCTION == NULL");
                    return null;
                }
                break;
            case Block.BlockType.tVariable:
				// The GameObject name builds a unit from argGoId rather than from prefabID.
				if (blockName == (int) BlockName.GameObject) {
					go = ContentFonction.CreateUnit (argGoId);
				} else if (Block.IsAOperationBLock(bn)) {
					go = ContentFonction.CreateOperation(bn);
				} else if (Block.IsAConditionBlock(bn)) {
					go = ContentFonction.CreateCondition(bn);
				} else if (bn == BlockName.VariableInt) {
					// The variable is created from prefabID.
					go = ContentFonction.CreateVariable(prefabID);
				} else {
					go = null;
				}
                if (go == null)
                {
                    Debug.LogWarning("BLOCK VARIABLE == NULL");
                    return null;
                }
                break;

            // Any type other than function or variable, including control, goes through
            // CreateLoop.
            default:
                go = ContentFonction.CreateLoop(bn);
    
                if (go == null)
                {
                    Debug.LogWarning("BLOCK LOOP == NULL");
                    return null;
                }
    
                BlockCadre blockCadre = go.GetComponent<BlockCadre>();
                if (blockCadre != null)
                {
                    // Restores the saved child count; a missing BlockCadre only logs a warning,
                    // and the object is still returned.
                    blockCadre.nbChild = NbChildCadre;
                }
                else
                {
                    Debug.LogWarning($"Component 'BlockCadre' is missing!", go);
                }
                break;
        }
        return go;
    }
}
