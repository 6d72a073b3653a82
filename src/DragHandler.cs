/*
 * Lets the player drag code blocks into and out of an object's script, and shows a help box while
 * the pointer rests on a block. OnBeginDrag saves the start parent and position. When the block
 * sits in a container named Content, it leaves a clone in its place, takes one adventure count,
 * and moves the original under the UI canvas. While the drag lasts, Slot components read the
 * static itemBeingDragged to find the nearest free slot. OnEndDrag then drops the block there or
 * into the open SlotConstruction, deletes it, or puts it back. OnDestroy gives the count back and
 * re-enables a greyed-out clone recorded in limitedBlockList.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using MoreMountains.CorgiEngine;
using MoreMountains.Tools;
using System.Collections;
using I2.Loc;
using UnityEngine.Analytics;
using Level = Renvevo.Level;

public class DragHandler : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler, IPointerEnterHandler, IPointerExitHandler
{
	/// <summary>
	/// Maps a block name to the Content clone that was greyed out and disabled when that name's
	/// adventure count reached zero; a later clone of the same name replaces the earlier entry.
	/// Created on first need in OnBeginDrag.
	/// </summary>
	public static Dictionary<BlockName, GameObject> limitedBlockList; // list of limited block to desactivate specific blocs
	/// <summary>
	/// Shared by every DragHandler, Slot and SlotConstruction; null outside a drag and after a
	/// refused counted drag, which makes OnDrag and OnEndDrag return early.
	/// </summary>
	public static GameObject itemBeingDragged;
    /// <summary>
    /// Captured at drag start, with startParent, to place the Content clone and to put a block back
    /// when it is dropped nowhere.
    /// </summary>
    public Vector3 startPosition;
	public Transform startParent;
	/// <summary>
	/// Set in Start and cleared once the drag has cloned the block, so the dragged original no
	/// longer counts as a model.
	/// </summary>
	public bool dragFromModel;
	public GameObject particleBurstPrefab;                                           // particle played between start/end location
	public GameObject particleGlowPrefab;                                            // particle played under the block while dragged
	//Hover 
	public static float timeBeforeBlockHelp = .5f;
	/// <summary>
	/// Only the handler stored here hides the help box on pointer exit, so leaving a block another
	/// handler has since claimed keeps that handler's box open.
	/// </summary>
	public static DragHandler underPointer;	                                        // to keep track the underpointer
	public bool isOnBlock = false;
	/// <summary>
	/// Seconds the pointer has rested here; reset on enter and advanced in Update only while the
	/// help box is closed.
	/// </summary>
	public float timeSincePointerEntered = 0;

    /// <summary>
    /// Parents of the slots outlined for this drag, kept so HideBlockNestings turns off exactly the
    /// same outlines.
    /// </summary>
    private List<Transform> slotsToDragTo;

    /// <summary>
    /// When true, OnBeginDrag ignores the drag; the value can only be read inside this class.
    /// </summary>
    public bool IsLocked {
        private get;
        set;
    } = false;

    void Start()
	{
		slotsToDragTo = new List<Transform>();
		dragFromModel = IsModelBloc();
	}

	#region Standard Drag Events
	public void OnBeginDrag(PointerEventData eventData)
	{
		if (IsLocked || Input.touchCount > 1) {
			return;
		}
		
		// Placing the pivot over the clicked location makes it feel more natural
		Vector2 localCursor;
		RectTransform rect = GetComponent<RectTransform>();
		// Moving the pivot to the pointer's local point keeps the grabbed spot under the cursor;
		// for example, a grab at the right edge, halfway down, gives pivot (1, 0.5).
		RectTransformUtility.ScreenPointToLocalPointInRectangle(rect, Input.mousePosition, GetComponentInParent<Canvas>().worldCamera, out localCursor);
		Vector2 normalizedPos = Rect.PointToNormalized(rect.rect, localCursor);
		rect.pivot = normalizedPos;

		// Saving the GameObject and parent info
		startPosition = transform.position;
		startParent = transform.parent;

		// Declaring the Block
		Block block = GetComponent<Block>();
		BlockName nameBloc = block.fName;
		Transform BlocChild = block.Child != null ? block.Child.transform : null;
		Transform BlocNext = transform.Find("next");

		// Blending item
		isOnBlock = false;
		itemBeingDragged = gameObject;
		ContentFonction.DisableInteractions(this.transform);

		if (ContentFonction.instance.prefabDropZone.activeInHierarchy) {
			SlotBlocsPrefabs slotBlocPrefabInstance = ContentFonction.instance.prefabDropZone.GetComponent<SlotBlocsPrefabs>();
			// A prefab block taken from a Content container shows the prefab trash; any other
			// block shows the prefab drop zone.
			if (block.isPrefab() && startParent != null && startParent.name.Contains("Content")) {
				slotBlocPrefabInstance.showPrefabTrash();
			} else {
				slotBlocPrefabInstance.showPrefabDropZone();
			}
		}

		if (ContentFonction.instance.variableCreationBtn.activeInHierarchy) {
			VariableCreation variableCreationBtn = ContentFonction.instance.variableCreationBtn.GetComponent<VariableCreation>();
			if (block.isVariable() && startParent != null && startParent.name.Contains("Content")) {
				variableCreationBtn.showVariableTrash();
			}
		}

		// Setting the Block alive
		if (BlocNext != null && BlocNext.childCount == 0)
			BlocNext.GetComponent<Image>().enabled = false;
		// Like the next connector above, an empty child connector's image is hidden so no open
		// socket shows while the block is lifted; OnEndDrag hides them again.
		if (BlocChild != null && BlocChild.childCount == 0)
			BlocChild.GetComponent<Image>().enabled = false;

		// Cloanable from menu
		if (dragFromModel) {
            // Adventure mode limits how many of a block may be placed. With 1 left, the drag goes
            // on, the count becomes 0 and the clone below is greyed out. With 0 left,
            // itemBeingDragged is cleared and the drag is abandoned.
            if (Settings.state == Settings.State.Adventure) {
                if (Settings.levelData.adventure.availableBlocs.ContainsKey(block.fName)) {
                    if (Settings.levelData.adventure.availableBlocs[block.fName] <= 0) {
                        itemBeingDragged = null;
                        return;
                    } else {
                        Settings.levelData.adventure.availableBlocs[block.fName]--;
                        block.setBlocLimiter(Settings.levelData.adventure.availableBlocs[block.fName]);
                    }
                }
            }

			// The clone takes the original's sibling index so the container keeps its order, while
			// the original itself becomes the dragged block.
			int siblingIndex = gameObject.transform.GetSiblingIndex();

			GameObject theClone = Instantiate(gameObject);
			if(nameBloc == BlockName.Unit)
			{
				// Unit blocks are registered by brick id; deleteBlock unregisters the dragged one
				// when it is thrown away.
				Settings.levelData.unitCodeManager.addBlocToReference(theClone, theClone.GetComponent<UnitBlockInfo>().idBrick);
			}
			// Dropping the (Clone) suffix keeps name checks working, such as OnDestroy's test that
			// the object name contains the block name.
			theClone.gameObject.name = theClone.gameObject.name.Replace("(Clone)", string.Empty);

			theClone.transform.SetParent(startParent);
			theClone.transform.position = startPosition;
			theClone.transform.localScale = itemBeingDragged.transform.localScale;
			theClone.transform.SetSiblingIndex(siblingIndex);

			// The clone copied the cursor pivot set above, so it is reset to top-left, the pivot
			// placed blocks use.
			theClone.transform.GetComponent<RectTransform>().pivot = Vector2.up;

			if (block.type == Block.BlockType.tFonction)
				ContentFonction.instance.actualizeList(block.fName, theClone.GetComponent<Block>());

			// Re-enables handlers on the original and the blocks nested in it.
			enableDragHandlerInChildren();

			// Now we have the clone in startPosition we can rest the original back to index
			itemBeingDragged.transform.localScale = Vector3.one;
			// From here on, the original is an ordinary script block; only the clone stays a
			// model.
			dragFromModel = false;
            
			if (Settings.state == Settings.State.Adventure &&
				Settings.levelData.adventure.availableBlocs.ContainsKey(block.fName)) {
				// Reads the count already decremented above, so the clone is greyed out as soon as
				// the last allowed copy has been taken.
				if (Settings.levelData.adventure.availableBlocs[block.fName] <= 0) {
					theClone.GetComponent<DragHandler>().enabled = false;
					theClone.GetComponent<CanvasGroup>().alpha = .5f;

					// add this clone to the list
					if (limitedBlockList == null)
						limitedBlockList = new Dictionary<BlockName, GameObject>();

					if (limitedBlockList.ContainsKey(block.fName)) {
						limitedBlockList[block.fName] = theClone;
					} else {
						limitedBlockList.Add(block.fName, theClone);
					}
				}
			}
            
			// The original still sits in its Content container at this point, so that container's
			// layout is rebuilt now and again a frame later.
			GuiEditManager.Instance.updateCodeLayout(transform.parent.gameObject);
			GuiEditManager.Instance.updateCodeLayoutAfterFrame(transform.parent.gameObject);
		}
		else {
			// A block lifted out of a script rebuilds the layout of the script it leaves.
			GuiEditManager.Instance.updateBlocProgLayout(gameObject);
		}

        // Proceed drop
        GetComponent<CanvasGroup>().blocksRaycasts = false;
		// Moving the block under the top UI canvas draws it above everything else. With its
		// raycasts off, slots and hover events see what lies beneath it.
		transform.SetParent(GameObject.Find("Edit/Canvas/UI").transform);

		// Forcing lesson manager to next step.
		if (Settings.state == Settings.State.Adventure || Settings.state == Settings.State.God) {
			Debug.Log("OnBeginDrag lesson on " + itemBeingDragged.name);
			// Lets the lesson manager move on a step keyed by the dragged block's name.
			LessonsManager.instance.forceNextStep = true;
			LessonsManager.instance.forceNextStepLabel = itemBeingDragged.name;
		}

        // Has speed
        if (Block.HasAssociatedMoveSpeed(nameBloc))
        {
            // Shows the move-speed control for blocks with a move speed; otherwise a fire-speed
            // block shows the fire-speed control, so at most one appears.
            GuiEditManager.Instance.moveSpeed.transform.parent.gameObject.SetActive(true);
        }
        else if (Block.HasAssociatedFireSpeed(nameBloc))
        {
            GuiEditManager.Instance.fireSpeed.transform.parent.gameObject.SetActive(true);
        }

		SoundManager.Instance.PlaySound(MusicManager.Instance.sfxCodeTook, transform.position);
		
		ShowBlockNestings(block);
		if (mustShowTrash(nameBloc)) {
			GuiEditManager.Instance.showCodeTrash();
		}
		// Turns on the block's Shadow effects while it is lifted; Outline derives from Shadow and
		// is skipped.
		switchShadows(true);
	}

	/// <summary>
	/// Makes the block follow the pointer in world space with z set to 0; skipped after a refused
	/// drag or while more than one finger touches.
	/// </summary>
	public void OnDrag(PointerEventData eventData)
	{
		if (itemBeingDragged == null || Input.touchCount > 1)
			return;

		ContentFonction.DisableInteractions(this.transform);

		// Moving to the screen coordinates
		Vector3 mousePosition = Camera.main.ScreenToWorldPoint(eventData.position);
		mousePosition.z = 0;
		transform.position = mousePosition;
	}

	/// <summary>
	/// Chooses one outcome in this order. First, the nearest compatible slot that Slot chose during
	/// the drag. Next, the open construction slot when the pointer is over the code. Then deletion
	/// over the dock or for a block taken from Content. Otherwise the block returns to its start.
	/// </summary>
	public void OnEndDrag(PointerEventData eventData)
	{
		if (itemBeingDragged == null) {
			return;
		}
		Block block = GetComponent<Block>();
		BlockName nameBloc = block.fName;
		Transform blocChild = block.Child != null ? block.Child.transform : null;
		Transform blockNext = transform.Find("next");
		Block.BlockType blockType = block.type;

		HideBlockNestings(block);
		if (mustShowTrash(nameBloc)) {
			GuiEditManager.Instance.hideCodeTrash();
		}

		// previousNearestObject is the slot picked in the last Slot.actualizeNearestSlotFeedback
		// pass; Slot.drop still checks its lock and the block's return type.
		if (Slot.previousNearestObject != null) {
			Slot.previousNearestObject.drop();
			Level.LevelEditor.objectWasReprogramed = true;
		} else if (CodeManager.isMouseOnCode) {
			ContentFonction.opennedNext.GetComponent<SlotConstruction>().drop();
			Level.LevelEditor.objectWasReprogramed = true;
		} else if (DockMouseHandler.isMouseOnMe) {
			deleteBlock(block);
			ContentFonction.instance.showDragCodeHelp();
			return;
		} else if (WasModelBloc()) {
			deleteBlock(block);
			ContentFonction.instance.showDragCodeHelp();
			return;
		} else {
			itemBeingDragged.transform.SetParent(startParent);
			itemBeingDragged.transform.position = startPosition;
		}

		PlayCorrectFX();
		itemBeingDragged = null;
		switchShadows(false);
		GetComponent<CanvasGroup>().blocksRaycasts = true;

		if (blockNext != null && blockNext.childCount == 0)
			blockNext.GetComponent<Image>().enabled = false;
		if (blocChild != null && blocChild.childCount == 0) {
			blocChild.GetComponent<Image>().enabled = false;
		}

		ContentFonction.EnableInteractions(this.transform);
		ContentFonction.instance.showDragCodeHelp();

		// Restores the variable creation button that OnBeginDrag swapped for the variable trash.
		if (block.isVariable() && startParent != null && startParent.name.Contains("Content")) {
			VariableCreation variableCreationBtn = ContentFonction.instance.variableCreationBtn.GetComponent<VariableCreation>();
			variableCreationBtn.showVariableCreationBtn();
		}

		// A dropped prefab block has its content collapsed, and interactions on it turned off.
		if (block.isPrefab()) {
			block.GetComponentInChildren<PrefabHelp>().disablePrefabContent();
		}

		// Rebuilds the edited object's block list from its script so the fire and move selector
		// matches the new code.
		if (blockType == Block.BlockType.tFonction) {
			BlockManager bloc = Level.LevelEditor.LevelObjectInstance.obj.GetComponent<BlockManager>();
			Level.LevelEditor.LevelObjectInstance.blockList.Clear();
			bloc.ReadBlockInstance(bloc.next.transform, -1);
			GuiEditManager.Instance.UpdateFireMoveSelector(Level.LevelEditor.LevelObjectInstance);
		}
		GuiEditManager.Instance.updateBlocProgLayout(gameObject);

		// Sends the block type and name, and the edited object's id and readable name when there
		// is one, as an analytics event.
		Dictionary<string, object> eventInfo = new Dictionary<string, object>();
		eventInfo.Add("codeBlocType", block.type);
		eventInfo.Add("codeBlocName", block.fName.ToString());
		if (Level.LevelEditor.LevelObjectInstance != null) {
			eventInfo.Add("objectId", Level.LevelEditor.LevelObjectInstance.BrickParent_idBrickParent);
			eventInfo.Add("objectName", Level.LevelEditor.LevelObjectInstance.levelObject.readableName);
		}
		AnalyticsCustom.sendEvent("Code", "CodeBlocUsed", "", -1, eventInfo);
	}

    /// <summary>
    /// Refreshes the object's block list for function blocks, or unregisters the brick id for Unit
    /// blocks, then destroys itemBeingDragged and ends the drag.
    /// </summary>
    private void deleteBlock(Block block)
    {
        Block.BlockType blockType = block.type;
        if (blockType == Block.BlockType.tFonction) {
			BlockManager bloc = Level.LevelEditor.LevelObjectInstance.obj.GetComponent<BlockManager>();
			Level.LevelEditor.LevelObjectInstance.blockList.Clear();
			bloc.ReadBlockInstance(bloc.next.transform, -1);
			GuiEditManager.Instance.UpdateFireMoveSelector(Level.LevelEditor.LevelObjectInstance);
		} else if (block.fName == BlockName.Unit) {
			UnitCodeManager unitCodeManger = Settings.levelData.unitCodeManager;
			int idBrick = itemBeingDragged.GetComponent<UnitBlockInfo>().idBrick;
			unitCodeManger.removeBlocToReference(itemBeingDragged, idBrick);
		}
		// The object is removed at the end of the frame, and its OnDestroy then returns the
		// adventure count.
		Destroy(itemBeingDragged);
        itemBeingDragged = null;
	}
    #endregion

	/// <summary>
	/// Gives one adventure count back when a counted block is destroyed. If the count was 0 and a
	/// greyed clone is recorded, that clone is re-enabled, made opaque and removed from the record
	/// first; for example, 0 left restores the clone and the count becomes 1.
	/// </summary>
	void OnDestroy() {
		Block block = gameObject.GetComponent<Block>();
		if (block == null)
			return;

		BlockName name = block.fName;
		if (Settings.state == Settings.State.Adventure && Settings.levelData != null &&
		    Settings.levelData.adventure.availableBlocs.ContainsKey(name) &&
		    gameObject != null && gameObject.name.Contains(name.ToString())) {
			if (Settings.levelData.adventure.availableBlocs[name] <= 0 &&
			    limitedBlockList != null && limitedBlockList.ContainsKey(name)) {
				GameObject originalBlock = limitedBlockList[name];

				limitedBlockList.Remove(name);

				DragHandler drag = originalBlock.GetComponent<DragHandler>();
				CanvasGroup group = originalBlock.GetComponent<CanvasGroup>();
				if (drag != null)
					drag.enabled = true;
				if (group != null)
					group.alpha = 1.0f;
			}

			Settings.levelData.adventure.availableBlocs[name]++;
			block.setBlocLimiter(Settings.levelData.adventure.availableBlocs[name]);
		} 
	}

    private void switchShadows(bool status)
    {
		Shadow blockShadow = GetComponent<Shadow>();
		Shadow[] blockTextShadow = GetComponentsInChildren<Shadow>();

        if (blockShadow != null && !(blockShadow is Outline)) blockShadow.enabled = status;
        if (blockTextShadow != null) foreach (Shadow _blockTextShadow in blockTextShadow)
            if (!(_blockTextShadow is Outline)) _blockTextShadow.enabled = status;
    }

	/// <summary>
	/// A parent whose name contains Clone gets the placed sound and a dust cloud on the edited
	/// object; any other parent gets the linked sound and snap particles.
	/// </summary>
	private void PlayCorrectFX() {
        // if it s in content, set necessary inf
        if (transform.parent.name.Contains("Clone"))
        {
			SoundManager.Instance.PlaySound(MusicManager.Instance.sfxCodePlaced, transform.position);
			// feedback cloud upon drop where original blox is 
			GuiEditManager.CreateDustVFX(new Vector2(6f, 1f), transform.GetChild(0), Level.LevelEditor.LevelObjectInstance.obj.transform);
		} else {
			SoundManager.Instance.PlaySound(MusicManager.Instance.sfxCodeLinked, transform.position);
			// feedback sparks between previous place and the new connection
			StartCoroutine(startSnapFx());
		}
	}
    IEnumerator startSnapFx()
    {
        // Uses the single shared snapCodeFx object, moved to this block after a short wait.
        yield return new WaitForSeconds(.06f);
        var tmpGameObject = ContentFonction.instance.snapCodeFx;
        tmpGameObject.transform.position = new Vector3(this.transform.position.x, this.transform.position.y, this.transform.position.z);
        tmpGameObject.SetActive(true);
        tmpGameObject.GetComponent<ParticleSystem>().Play();
    }

    /// <summary>
    /// Checked once in Start: the block counts as a model when its parent's or grandparent's name
    /// contains Content.
    /// </summary>
    private bool IsModelBloc()
    {
        return transform.parent != null && (transform.parent.name.Contains("Content") || (transform.parent.parent != null && transform.parent.parent.name.Contains("Content")));
    }

    /// <summary>
    /// Uses the parent saved at drag start, because by the time of the drop the block sits under
    /// the canvas.
    /// </summary>
    private bool WasModelBloc() {
        return startParent != null && startParent.name.Contains("Content");
    }

    /// <summary>
    /// No code trash while the prefab category is selected. In the variable category, only blocks
    /// not taken from Content and variable operation blocks show it; other categories always do.
    /// </summary>
    private bool mustShowTrash(BlockName bName) {
		return ScriptCategoryAnim.selectedElement != ContentFonction.instance.categoryBtnPrefab && 
				(ScriptCategoryAnim.selectedElement != ContentFonction.instance.categoryBtnVariable ||
				 !WasModelBloc() ||
				 Block.IsAVariableOperationBLock(bName));
	}

 #region hover event
	/// <summary>
	/// Opens the help box once the pointer has rested on the block longer than timeBeforeBlockHelp
	/// while the box is closed.
	/// </summary>
	void Update(){
		if(isOnBlock){
			if(!ContentFonction.instance.HoverText.activeSelf){
				timeSincePointerEntered += Time.deltaTime;//actualize the time
				if(timeSincePointerEntered > timeBeforeBlockHelp){//if it's long enough than active help
					activateHover();
				}
			}
		}
	}

	public void OnPointerEnter(PointerEventData eventData) {
		isOnBlock = true;
		underPointer = this;
		timeSincePointerEntered = 0f;
	}

	public void OnPointerExit(PointerEventData eventData) {
		isOnBlock = false;
		if(underPointer == this){
			underPointer = null;
			desactivateHover();
		}
	}

	////////////////////for hover 
	public void activateHover() {
		//getting object
		var helpBox = ContentFonction.instance.HoverText;
		var helpBoxTransform = helpBox.transform;
		var helpBoxText = helpBox.GetComponentInChildren<Text>(true);
		//getting text

		string key = "helpText_" + GetComponent<Block>().fName.ToString();
		// The help text is looked up under helpText_ plus the block name, and only a non-empty
		// translation is written to the box and shown.
		string term = LocalizationManager.GetTermTranslation(key);
        if (term == string.Empty)
        {
            term = "Help text for \"" + key + "\" not set yet!";
        }
        else
        {
			helpBoxText.text = term;
			helpBox.SetActive(true);
		}
		//Setting position
		Vector3 helpBoxPosition = new Vector3(helpBoxTransform.position.x, transform.position.y, helpBoxTransform.position.z);
		helpBoxTransform.position = helpBoxPosition;

		LayoutRebuilder.ForceRebuildLayoutImmediate(helpBox.GetComponent<RectTransform>());
	}

	public void desactivateHover() {
		ContentFonction.instance.HoverText.gameObject.SetActive(false);
	}
	#endregion

	/// <summary>
	/// Outlines the parents of empty slots under ZoneCodeBlock whose return type matches the
	/// dragged block, ignoring rtNone slots; control blocks outline nothing.
	/// </summary>
	void ShowBlockNestings(Block block)
    {
		GameObject zoneToDrop = GameObject.Find("ZoneCodeBlock");
		// Empty from last attempt

		slotsToDragTo.Clear();
		if (block.type == Block.BlockType.tControle) {
			return;
		}

		Slot[] sl = zoneToDrop.transform.GetComponentsInChildren<Slot>();
		foreach (Slot s in sl) {
			if (s.transform.childCount == 0 && block.rtype == s.rtype && s.rtype != Block.BlockReturnType.rtNone) {
				slotsToDragTo.Add(s.transform.parent);
			}
		}

		foreach (Transform t in slotsToDragTo) {
			Outline ut = t.GetComponent<Outline>();
			if (ut != null) {
				ut.enabled = true;
			}
		}
	}

	void HideBlockNestings(Block block)
    {
		foreach (Transform t in slotsToDragTo) {
			Outline ut = t.GetComponent<Outline>();
			if (ut != null) {
				t.GetComponent<Outline>().enabled = false;
			}
		}
	}

    public void enableDragHandlerInChildren()
    {
        DragHandler[] childDragHandler = GetComponentsInChildren<DragHandler>();
        for (int i = 0; i < childDragHandler.Length; i++)
        {
            childDragHandler[i].enabled = true;
        }
    }

    /// <summary>
    /// Handlers on nested blocks are disabled; this block's own handler stays enabled.
    /// </summary>
    public void disableDragHandlerInChildren()
    {
        DragHandler[] childDragHandler = GetComponentsInChildren<DragHandler>();
        for (int i = 0; i < childDragHandler.Length; i++)
        {
            if (childDragHandler[i].transform != transform)
            {
                childDragHandler[i].enabled = false;
            }
        }
    }
}
