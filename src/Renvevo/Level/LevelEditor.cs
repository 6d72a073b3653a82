/*
 * Runs the level editor as a state machine built around one shared, static current object. Each
 * state of LevelEditorStateMachine forwards Initialize, Update, LateUpdate and Exit to a pair of
 * private methods here. Those methods subscribe InputManager handlers on entry and remove them on
 * exit. Palette thumbnails call ThumbnailSelect, which builds a placeholder LevelObjectInstance
 * and enters BuildGround, BuildPipe or BuildObject. Clicking placed objects goes through Select,
 * Selected, Drag and Move. Edits open an undo step with Memory.Next and record into it with
 * Memory.Memorize; outside Adventure, changes are pushed through ApiConnection and
 * LevelGround.Object.UpdateDeltaToServer.
 */
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using ClipperLib;

using Callback = Renvevo.Api.ApiConnection.Callback;
using Newtonsoft.Json;

using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityEngine.EventSystems;
using UnityEngine.Purchasing;
using UnityEngine.Analytics;

using MaterialUI;
using Anima2D;
using I2.Loc;

using MoreMountains.CorgiEngine;
using Renvevo.Api;
using Renvevo.Utilities;
using System.Security.Cryptography;
using Interfaces;
using Newtonsoft.Json.Linq;
using Assets.AssetManagment;
using Steamworks;
using Renvevo.Achievement;


namespace Renvevo.Level
{
	/// <summary>
	/// Unity component whose Btn_, Toggle_ and Event_ methods are the UI entry points; they forward
	/// to static methods. Awake copies the inspector references into static fields, so the most
	/// recently woken editor owns the shared state.
	/// </summary>
	public class LevelEditor : MonoBehaviour
	{
		#region VAR
		/// <summary>
		/// Brush size for ground painting and erasing: One is a single cell, Nine is the 3x3 block
		/// around the cursor; None gives a zero-size preview and places nothing.
		/// </summary>
		private enum TileMode
		{
			None,
			One,
			Nine
		}
		public enum LevelObjectState
		{
			Default,
			Created,
			Destroyed,
			// Default once the delete is answered; a pending delete re-creates in CallbackDelete.
			Undeleted = Default
		}

		/// <summary>
		/// Raised for 0.3 s by buttonClickedOnMobile_ so that the 0.05 s delayed world-click
		/// coroutines can ignore a tap that actually hit a UI button.
		/// </summary>
		[HideInInspector]public static bool buttonClickedOnMobile;
		public GameObject buildElement;
		public CameraBehaviour cameraEdit;
		/// <summary>
		/// Cursor texture shown while erasing; Initialize copies it to cursorEraseInternal so
		/// static code can use it.
		/// </summary>
		[Space(5)]
		public Texture2D cursorErase;
		/// <summary>
		/// dragDur is the hold time, in seconds summed from Time.deltaTime, after which a press on
		/// a selected object turns into a drag.
		/// </summary>
		[Space(5)]
		public float dragDur;

        /// <summary>
        /// Created in Initialize and read by every static entry point, so none of them may run
        /// before Awake.
        /// </summary>
        public static LevelEditor.LevelEditorStateMachine stateMachine;
        public static bool pointerOnScreen;
        public static bool playingGroundSFX;
        /// <summary>
        /// True while the current object is tinted red; HandleFeedbackCantPlace only recolours when
        /// this flag disagrees with the current collision, so the tint is not reapplied every
        /// frame.
        /// </summary>
        public static bool wasBlocked;
        /// <summary>
        /// Fixed-point scale for Clipper in GetPolygonWithOffset: world coordinates are multiplied
        /// by 1024 before becoming integer points, so 1.5 becomes 1536.
        /// </summary>
        static float scaleOffset = 1024.0f;

        /// <summary>
        /// Palette thumbnail currently highlighted; it is cleared by HideFeedbackSelection and
        /// replaced in ThumbnailSelect.
        /// </summary>
        public static GameObject currentThumbnail;

        /// <summary>
        /// Instance being duplicated, set by Btn_Duplicate; CallbackUnselecting copies its code,
        /// flip and rotation onto the new placeholder.
        /// </summary>
        static LevelObjectInstance original;

        /// <summary>
        /// Both tile modes start as Nine, because InitializeLast calls Tile9 and EraserTile9.
        /// </summary>
        static TileMode tileMode;
        static TileMode eraserTileMode;
		static int decorationDefaultLayer;
        static Texture2D cursorEraseInternal;
        static float duration;
		static LevelPipe pipeCur;
        static int pipeDragCounter;
        static GameObject buildElementInternal;
        /// <summary>
        /// The editor's own rule for whether the current state allows camera panning; the pointer
        /// enter and exit events only turn cameraEdit panning on or off when this flag permits it.
        /// </summary>
        static bool panEnabled;
		
		/// <summary>
		/// Collider layer of the dragged or moved object, saved on entry and restored by DragExit
		/// or MoveExit.
		/// </summary>
		static int layerBackup;
		static int sortingOrderBackup;

		/// <summary>
		/// Set once a ground stroke has been undone by CancelCheck; it blocks further placement
		/// until the mouse is released.
		/// </summary>
		static bool hasCancel;

		/// <summary>
		/// Reset by InspectorOpen; when it is true at InspectorClose in Edit mode, a reprogram
		/// achievement is counted.
		/// </summary>
		public static bool objectWasReprogramed = false;

		#region UI
		[Header("UI")]
		public Transform zoneCodeBlock;
		public Transform zoneCodeBlockLocked;

		#endregion
		/// <summary>
		/// The object the editor works on: a selected placed object, or the placeholder that
		/// follows the cursor in the build states.
		/// </summary>
		public static LevelObjectInstance LevelObjectInstance {
			get;
			private set;
		}

		/// <summary>
		/// Maps a brick parent id to the count label of the first thumbnail created for that id.
		/// </summary>
		public static Dictionary<int, Text> ThumbnailText
		{
			get;
			private set;
		}

		public static CameraBehaviour CameraEditInternal
		{
			get;
			private set;
		}
		
		/// <summary>
		/// Default layer index and name for new decorations, switched by LayerFront (3,
		/// "PreForground") and LayerBack (0, "Default").
		/// </summary>
		public static int DecoLayerDefault
		{
			get;
			private set;
		}
		
		public static string DecoLayerNameDefault
		{
			get;
			private set;
		}

		#endregion
		#region FUN

		#region UNITYFUN
		/// <summary>
		/// Unity calls Awake, then OnEnable, then Start, so the state machine built here already
		/// exists when ReInitialize switches to Select, and thumbnails are filled later in Start.
		/// </summary>
		void Awake() 
		{
			Initialize();
		}
		
		void Start()
		{
			InitializeLast();
		}
		
		/// <summary>
		/// Enabling the component always lands in Select, and disabling it switches to None, so the
		/// current state's Exit removes its input handlers.
		/// </summary>
		void OnEnable()
		{
			ReInitialize();
		}
		
		void OnDisable()
		{
			UnInitialize();
		}
		
		/// <summary>
		/// Per-frame work is delegated to the current state; in God mode the o and p keys set
		/// LevelGround.GhostActive to 0 and 1.
		/// </summary>
		void Update()
		{
			stateMachine.StateCur.Update();
			
			if (Settings.state == Settings.State.God)
			{
				if (Input.GetKeyDown("o"))
					LevelGround.GhostActive = 0;
				
				if (Input.GetKeyDown("p"))
					LevelGround.GhostActive = 1;
				
			}
		}
		
		void FixedUpdate()
		{
			stateMachine.StateCur.FixedUpdate();
		}
		
		void LateUpdate()
		{
			stateMachine.StateCur.LateUpdate();
		}
		#endregion UNITYFUN
		
		#region PUBFUN
		/// <summary>
		/// Sizes the coloured grid preview to the object's footprint and centres it. For example,
		/// limits (-0.5,-1) to (1,1) give a width of ceil(1.5)=2 and a height of 2, so a 2x2
		/// preview at offset (-1,-1); cells that the selection collider does not cover are then
		/// cleared.
		/// </summary>
		public static void DisplayColorTiles ()
		{
			Vector2 min, max;
			LevelObjectInstance.GetLimits (out min, out max);
			
			int x = Mathf.CeilToInt (max.x - min.x);
			int y = Mathf.CeilToInt (max.y - min.y);
			GridManager.Instance.GridDisplay.StartColorCubeDisplayMode ((uint)x, (uint)y, new Vector3 (-(x * 0.5f), -(y * 0.5f)));
			GridManager.Instance.GridDisplay.ClearUselessSquare (LevelObjectInstance.selectionCollider.GetComponent<BoxCollider2D> ());
		}
		
		/// <summary>
		/// Decorations are never blocked. Other objects turn red when any preview cell collides
		/// with tiles or with other objects on the object's layer l, and they return to white once
		/// the collision clears.
		/// </summary>
		public static void HandleFeedbackCantPlace ()
		{
			if (LevelObjectInstance.levelObject.type != BrickType.DECO)
			{
				if (GridManager.Instance.GridDisplay.ColorCubeColliding (_ColliderType.tile, LevelObjectInstance.l) || GridManager.Instance.GridDisplay.ColorCubeColliding (_ColliderType.other, LevelObjectInstance.l))
				{
					if (!wasBlocked)
					{
						SetRendererColor ();
					}
				}
				else
				{
					if (wasBlocked)
						ResetRendererColor ();
				}
			}
			else
			{
				if (wasBlocked)
					ResetRendererColor ();
			}
		}

		/// <summary>
		/// Tints every child renderer red and moves the shared red-cross marker under the object,
		/// at its local origin.
		/// </summary>
		public static void SetRendererColor ()
		{
			List <SpriteRenderer> spriteRenderers;
			List <SpriteMeshInstance> spriteMeshInstances;
			
			LevelObjectInstance.GetAllChildRenderer (out spriteRenderers, out spriteMeshInstances);
			LevelObjectInstance.SetRendererColor (spriteRenderers, spriteMeshInstances, Color.red);

			GuiEditManager.Instance.redCross.SetActive (true);
			GuiEditManager.Instance.redCross.transform.SetParent (LevelObjectInstance.obj.transform);
			GuiEditManager.Instance.redCross.GetComponent<RectTransform>().anchoredPosition = Vector3.zero;
			wasBlocked = true;
		}

		/// <summary>
		/// The object may already be gone, so the tint is skipped when obj is null, but the cross
		/// is always taken back.
		/// </summary>
		public static void ResetRendererColor ()
		{
			if (LevelObjectInstance.obj != null)
			{
				List <SpriteRenderer> spriteRenderers;
				List <SpriteMeshInstance> spriteMeshInstances;
				
				LevelObjectInstance.GetAllChildRenderer (out spriteRenderers, out spriteMeshInstances);
				LevelObjectInstance.SetRendererColor (spriteRenderers, spriteMeshInstances, Color.white);
			}
			// Reparenting the cross to the GUI manager before hiding it keeps it from being
			// destroyed along with the object it was attached to.
			GuiEditManager.Instance.redCross.transform.SetParent (GuiEditManager.Instance.gameObject.transform);
			GuiEditManager.Instance.redCross.SetActive (false);
			wasBlocked = false;
		}
		#endregion PUBFUN

		#region PRIFUN
		/// <summary>
		/// Publishes the inspector references as statics, hides the trash button and resets the
		/// undo history before the state machine starts in None.
		/// </summary>
		private void Initialize ()
		{
			Renvevo.Level.LevelObjectInstance.zoneCodeBlock = zoneCodeBlock;
			Renvevo.Level.LevelObjectInstance.zoneCodeBlockLocked = zoneCodeBlockLocked;
			GuiEditManager.Instance.btnTrash.SetActive(false);
            
			cursorEraseInternal = cursorErase;
			buildElementInternal = buildElement;
			CameraEditInternal = cameraEdit;
			panEnabled = true;
			cameraEdit.EdgeEnabled = true;

			ThumbnailText = new Dictionary <int, Text>();
			
			// A fresh list drops any undo steps left from an earlier editor session.
			LevelEditor.Memory.Instance.Instances = new List <LevelEditor.Memory.Instance>();
			
			stateMachine = new LevelEditorStateMachine (this);
		}

		/// <summary>
		/// Fills the palettes and sets the default brush sizes and the decoration layer; this runs
		/// after every Awake, so other managers are already initialised.
		/// </summary>
		private void InitializeLast ()
		{
			ThumbnailFillAll();
			Tile9();
			EraserTile9();
			LayerBack();
		}

		private void ReInitialize ()
		{
			stateMachine.Switch (stateMachine.select, false);
		}

		private void UnInitialize ()
		{
			stateMachine.Switch (stateMachine.none, false);
		}
		
		/// <summary>
		/// Select waits for a click on a world object; edge scrolling is turned off while it is
		/// active.
		/// </summary>
		private void SelectInitialize ()
		{
			InputManager.MouseLeftDown += SelectMouseLeftDown;
			InputManager.MouseRightDown += SelectMouseRightDown;
			
			cameraEdit.EdgeEnabled = false;
		}
		
		private void SelectExit ()
		{
			InputManager.MouseLeftDown -= SelectMouseLeftDown;
			InputManager.MouseRightDown -= SelectMouseRightDown;
			
			cameraEdit.EdgeEnabled = true;
		}
		
		/// <summary>
		/// Resets the hold timer used by SelectedMouseLeft, locks camera zoom and pan, and shows
		/// the object tools for the new selection.
		/// </summary>
		private void SelectedInitialize ()
		{
			duration = 0;

			InputManager.MouseLeftDown += SelectedMouseLeftDown;
			InputManager.MouseLeft += SelectedMouseLeft;
			InputManager.MouseLeftUp += SelectedMouseLeftUp;
			InputManager.Escape += SelectedEscape;
			
			panEnabled = false;
			cameraEdit.ZoomEnabled = false;	
			cameraEdit.PanEnabled = false;
			cameraEdit.EdgeEnabled = false;
			
			GuiEditManager.Instance.SelectObject (LevelObjectInstance);
		}
		
		/// <summary>
		/// Keeps the floating tool buttons on the selected object after everything has moved this
		/// frame.
		/// </summary>
		private void SelectedLateUpdate ()
		{
                GuiEditManager.Instance.displayTools (LevelObjectInstance.obj.transform.position);
		}
		
		/// <summary>
		/// Deselecting removes the handlers, unlocks the camera and sends the object's code and
		/// position to the server.
		/// </summary>
		private void SelectedExit ()
		{
			// Before the tutorial reaches ObjectStart, leaving Selected keeps the handlers and
			// camera locks and sends nothing.
			if (TutoCreateManager.instance != null && TutoCreateManager.instance.currentStep < TutoCreateManager.Step.ObjectStart)
			{
				return;
			}
			
			InputManager.MouseLeftDown -= SelectedMouseLeftDown;
			InputManager.MouseLeft -= SelectedMouseLeft;
			InputManager.MouseLeftUp -= SelectedMouseLeftUp;
			InputManager.Escape -= SelectedEscape;

			panEnabled = true;
			cameraEdit.ZoomEnabled = true;
			cameraEdit.PanEnabled = true;
			cameraEdit.EdgeEnabled = true;
			
			GuiEditManager.Instance.unselectObject ();
			
			// obj is null when the object was deleted while selected, so there is nothing to send.
			if (LevelObjectInstance.obj != null)
			{
				if (Settings.state != Settings.State.Adventure)
				{
					Renvevo.Api.ApiConnection.ElementUpdateCode (LevelObjectInstance, null);
				}
				
				// needsUpdate is cleared only when the update was actually issued, which happens
				// in the Default state; objects still Created or Destroyed keep the flag for later
				// handling.
				LevelObjectInstance.needsUpdate = true;
				if (LevelObjectInstance.state == LevelObjectState.Default)
				{
					if (Settings.state != Settings.State.Adventure)
					{
						Renvevo.Api.ApiConnection.ElementUpdate (LevelObjectInstance, LevelObjectInstance.CallbackUpdate);
					}
					LevelObjectInstance.needsUpdate = false;
				}
			}
            Singleton<ControllerSystem>.Instance.DeactivateToggleButtons();
		}
		
		/// <summary>
		/// Erase stays active until a right click; each left-button stroke deletes under the
		/// cursor, and its removals go into the undo step opened here.
		/// </summary>
		private void EraseInitialize ()
		{
            InputManager.MouseLeft += EraseMouseLeft;
            InputManager.MouseLeftUp += EraseMouseLeftUp;
            InputManager.MouseRightDown += EraseMouseRightDown;

            // Opens the undo step that will receive the pipes removed during the first stroke.
            LevelEditor.Memory.Next ();

            uint tileSizeX = 0;
            Vector3 offset = Vector3.zero;
			// Preview size for the eraser: 1x1 with no offset, or 3x3 shifted by (-1,-1) so the
			// middle cell sits under the cursor.
			switch (eraserTileMode)
			{
				case TileMode.One:
                    tileSizeX = 1;
					break;
				case TileMode.Nine:
                    tileSizeX = 3;
                    offset = new Vector3(-1, -1, 0);
					break;
				default:
					break;
			}
			GuiEditManager.Instance.btnEraserTileModeOne.gameObject.SetActive (true);
			GuiEditManager.Instance.btnEraserTileModeNine.gameObject.SetActive (true);
            // The final true argument is passed only by the erase states.
            GridManager.Instance.GridDisplay.StartColorCubeDisplayMode(tileSizeX, tileSizeX, offset, true);
            panEnabled = false;
			cameraEdit.PanEnabled = false;
			Cursor.SetCursor(cursorEraseInternal, Vector2.zero, CursorMode.Auto);
		}
		
		/// <summary>
		/// The preview square follows the cursor, snapped down to the cell it is in.
		/// </summary>
		private void EraseUpdate ()
		{
			GridManager.Instance.GridDisplay.SetColoredSquarePos (GridManager.Instance.GridTools.SnapPointFromScreenPos (Common.CursorPos, GridTools.SnapRule.FLOOR));

		}
		
		private void EraseExit ()
		{
            InputManager.MouseLeft -= EraseMouseLeft;
			InputManager.MouseLeftUp -= EraseMouseLeftUp;
			InputManager.MouseRightDown -= EraseMouseRightDown;
			
			GuiEditManager.Instance.btnEraserTileModeOne.gameObject.SetActive (false);
			GuiEditManager.Instance.btnEraserTileModeNine.gameObject.SetActive (false);
            GridManager.Instance.GridDisplay.EndColorCubeDisplayMode();
            panEnabled = true;
			cameraEdit.PanEnabled = true;
			Cursor.SetCursor(null, Vector2.zero, CursorMode.Auto);
		}
	
		/// <summary>
		/// Erasing while the right button is held: it erases every frame from EraseHoldUpdate and
		/// returns to Select on release.
		/// </summary>
		private void EraseHoldInitialize ()
		{
            uint tileSizeX = 0;
            Vector3 offset = Vector3.zero;
			switch (eraserTileMode)
			{
				case TileMode.One:
                    tileSizeX = 1;
					break;
				case TileMode.Nine:
                    tileSizeX = 3;
                    offset = new Vector3(-1, -1, 0);
					break;
				default:
					break;
			}
			InputManager.MouseRightDown += EraseMouseRightDown;
			InputManager.MouseRightUp += EraseHoldMouseRightUp;
			
			LevelEditor.Memory.Next ();
			// In an Adventure level that forbids deleting, the handlers and undo step are still
			// set up, but no preview is shown and the cursor is not changed; EraseHoldUpdate and
			// EraseHoldExit skip their work under the same condition.
			if (Settings.state == Settings.State.Adventure && Settings.levelData.adventure.canDeleteObj == false)
			{
				return;
			}
			
			GridManager.Instance.GridDisplay.StartColorCubeDisplayMode (tileSizeX, tileSizeX, offset, true);
			panEnabled = false;
			cameraEdit.PanEnabled = false;
			Cursor.SetCursor(cursorEraseInternal, Vector2.zero, CursorMode.Auto);
		}
		
		private void EraseHoldUpdate ()
		{
			if (Settings.state == Settings.State.Adventure && Settings.levelData.adventure.canDeleteObj == false)
			{
				return;
			}
			
			GridManager.Instance.GridDisplay.SetColoredSquarePos (GridManager.Instance.GridTools.SnapPointFromScreenPos (Common.CursorPos, GridTools.SnapRule.FLOOR));
			// Reuses the left-button erase routine, so holding the right button erases just as
			// dragging with the left does.
			EraseMouseLeft ();
		}
		
		/// <summary>
		/// Handlers are always removed; the display reset only undoes what EraseHoldInitialize
		/// showed, which is why it is guarded by the same Adventure check.
		/// </summary>
		private void EraseHoldExit ()
		{
			InputManager.MouseRightDown -= EraseMouseRightDown;
			InputManager.MouseRightUp -= EraseHoldMouseRightUp;
			
			if (Settings.state == Settings.State.Adventure && Settings.levelData.adventure.canDeleteObj == false)
			{
				return;
			}
			GridManager.Instance.GridDisplay.EndColorCubeDisplayMode();
			panEnabled = true;
			cameraEdit.PanEnabled = true;
			Cursor.SetCursor(null, Vector2.zero, CursorMode.Auto);
		}

		/// <summary>
		/// Dragging starts from Selected after the hold time. The object is drawn above the
		/// interface while it follows the cursor, and its collider is moved to Default so it does
		/// not block its own placement test.
		/// </summary>
		private void DragInitialize ()
		{
			InputManager.MouseLeftUp += DragMouseLeftUp;
			InputManager.MouseRightDown += MoveMouseRightDown;			
			List <SpriteRenderer> spriteRenderer = new List <SpriteRenderer> (LevelObjectInstance.obj.GetComponentsInChildren <SpriteRenderer> ());
			SkinnedMeshRenderer[] skinnedMeshRenderers = LevelObjectInstance.obj.GetComponentsInChildren <SkinnedMeshRenderer> ();
			
			panEnabled = false;
			cameraEdit.PanEnabled = false;

            if (LevelObjectInstance.BrickParent_idBrickParent != 1602) {
                GuiEditManager.Instance.btnTrash.SetActive(true);
            }

			// The original collider layer is saved so DragExit can restore it.
			layerBackup = LevelObjectInstance.selectionCollider.layer;
			LevelObjectInstance.selectionCollider.layer = LayerMask.NameToLayer("Default");

			LevelObjectInstance.SetLayerAboveUI ();
			// Non-decoration renderers move to the UI sorting layer with 750 added to their order;
			// DragExit subtracts the same 750, so both calls must see the same renderers.
			if (LevelObjectInstance.levelObject.type != BrickType.DECO)
			{
				if (skinnedMeshRenderers.Length > 0)
				{
					ChangeLayerSkinnedMeshObject(skinnedMeshRenderers, "UI", 750);
				}
                if (spriteRenderer.Count > 0)
				{
					ChangeLayerObject(spriteRenderer, "UI", 750);
				}
            }
			LevelObjectInstance.selectionCollider.layer = LayerMask.NameToLayer("Default");
			DisplayColorTiles ();
			
			// In Edit, characters and objects show the drop zone that saves them as a prefab.
			if (Settings.state == Settings.State.Edit)
			{
				if (LevelObjectInstance.levelObject.type == BrickType.IA || LevelObjectInstance.levelObject.type == BrickType.OBJECT)
				{
					GuiEditManager.Instance.ShowPreviewPrefab ();
				}
			}
			
			GuiEditManager.Instance.InterfaceHideOrShow (true);
			
			// The side bar is hidden during the drag unless the edit tutorial is running.
			if (TutoEditManager.instance.tutoEditActivated == false)
			{
				GuiEditManager.Instance.lateralBarAnim.SetBool ("Visible", false);
			}
		}
		
		private void DragUpdate ()
		{
			LevelObjectInstance.Move (Common.CursorPos, true);
			HandleFeedbackCantPlace ();
		}
		
		/// <summary>
		/// Undoes DragInitialize: the handlers, pan, trash button, sorting layers, collider layer,
		/// preview and prefab drop zone.
		/// </summary>
		private void DragExit ()
		{
			InputManager.MouseLeftUp -= DragMouseLeftUp;
			InputManager.MouseRightDown -= MoveMouseRightDown;
			
			panEnabled = true;
			cameraEdit.PanEnabled = true;

			GuiEditManager.Instance.btnTrash.SetActive(false);

            // obj is null when the drag ended on the trash, so only the interface is restored.
            if (LevelObjectInstance.obj != null) {
                List <SpriteRenderer> spriteRenderer = new List <SpriteRenderer> (LevelObjectInstance.obj.GetComponentsInChildren <SpriteRenderer> ());
                SkinnedMeshRenderer[] skinnedMeshRenderers = LevelObjectInstance.obj.GetComponentsInChildren <SkinnedMeshRenderer> ();
                
                if (LevelObjectInstance.levelObject.type != BrickType.DECO) {
                    if (skinnedMeshRenderers.Length > 0) {
                        ChangeLayerSkinnedMeshObject (skinnedMeshRenderers, "Default", -750);
                    }
                    if (spriteRenderer.Count > 0) {
                        ChangeLayerObject (spriteRenderer, "Default", -750);
                    }
                }
                // CreateGameObjectLayer is called after the collider layer is restored.
                LevelObjectInstance.selectionCollider.layer = layerBackup;
                LevelObjectInstance.CreateGameObjectLayer ();
            }
			GridManager.Instance.GridDisplay.EndColorCubeDisplayMode();
			GuiEditManager.Instance.PointerExit_PrefabThumbnail ();
			GuiEditManager.Instance.PointerExit_Trash ();

			if (LevelObjectInstance.levelObject.type == BrickType.IA || LevelObjectInstance.levelObject.type == BrickType.OBJECT)
			{
				GuiEditManager.Instance.HidePreviewPrefab ();
			}
			
			GuiEditManager.Instance.InterfaceHideOrShow (false);
			GuiEditManager.Instance.lateralBarAnim.SetBool ("Visible", true);
		}
		
		/// <summary>
		/// Ground painting: left press opens an undo step, holding paints, release syncs with the
		/// server, and right click drops the placeholder and returns to Select.
		/// </summary>
		private void BuildGroundInitialize ()
		{
			InputManager.MouseLeftDown += BuildGroundMouseLeftDown;
			InputManager.MouseLeft += BuildGroundMouseLeft;
			InputManager.MouseLeftUp += BuildGroundMouseLeftUp;
			InputManager.MouseRightDown += BuildGroundMouseRightDown;
			
			// During step 3 of the adventure tutorial, each release also advances the tutorial;
			// BuildGroundExit removes that handler.
			if (Settings.state == Settings.State.Adventure && Main.UserData.profile.adventureTutorialStep < 5 && Main.UserData.profile.adventureTutorialStep != -1 && Singleton<TutoAdventureManager>.Instance.currentMissionIndex == 3)
			{
				InputManager.MouseLeftUp += Singleton<TutoAdventureManager>.Instance.GoNextStep;
			}
			
			panEnabled = false;
			cameraEdit.PanEnabled = false;
			
			GuiEditManager.Instance.btnTrash.SetActive(true);
            // The ground preview is centred on the cursor (offset -0.5 for 1x1, -1.5 for 3x3).
            if (tileMode == TileMode.One)
            {
                GridManager.Instance.GridDisplay.StartColorCubeDisplayMode(1, 1, new Vector3(-0.5f, -0.5f, 0));
            }
            else if (tileMode == TileMode.Nine)
            {
                GridManager.Instance.GridDisplay.StartColorCubeDisplayMode(3, 3, new Vector3(-1.5f, -1.5f, 0));
            }
            GuiEditManager.Instance.InterfaceHideOrShow (true);
			if (TutoEditManager.instance.tutoEditActivated == false)
			{
				GuiEditManager.Instance.lateralBarAnim.SetBool ("Visible", false);
			}
		}
		
		private void BuildGroundUpdate ()
		{
			LevelObjectInstance.Move (Common.CursorPos, false);
		}
		
		private void BuildGroundExit ()
		{
			InputManager.MouseLeftDown -= BuildGroundMouseLeftDown;
			InputManager.MouseLeft -= BuildGroundMouseLeft;
			InputManager.MouseLeftUp -= BuildGroundMouseLeftUp;
			InputManager.MouseRightDown -= BuildGroundMouseRightDown;
			
			// Removing a handler that was never added does nothing in C#, so this looser test is
			// harmless when the tutorial handler was not subscribed.
			if (Settings.state == Settings.State.Adventure && Singleton<TutoAdventureManager>.Instance.currentMissionIndex == 3)
			{
				InputManager.MouseLeftUp -= Singleton<TutoAdventureManager>.Instance.GoNextStep;
			}
			
			panEnabled = true;
			cameraEdit.PanEnabled = true;
			
			GuiEditManager.Instance.btnTrash.SetActive(false);
            GridManager.Instance.GridDisplay.EndColorCubeDisplayMode();
            GuiEditManager.Instance.InterfaceHideOrShow (false);
			GuiEditManager.Instance.lateralBarAnim.SetBool ("Visible", true);
		}
		
		/// <summary>
		/// Pipe building adds one point per release while pipeCur keeps the pipe under
		/// construction; the whole pipe forms a single undo step.
		/// </summary>
		private void BuildPipeInitialize ()
		{
			InputManager.MouseLeft += BuildPipeMouse;
			InputManager.MouseLeftUp += BuildPipeMouseLeftUp;
			InputManager.MouseRightDown += BuildPipeMouseRightDown;
			
			panEnabled = false;
			cameraEdit.PanEnabled = false;
			
			GuiEditManager.Instance.btnTrash.SetActive(true);
			GuiEditManager.Instance.InterfaceHideOrShow(true);
            if (TutoEditManager.instance.tutoEditActivated == false)
			{
				GuiEditManager.Instance.lateralBarAnim.SetBool ("Visible", false);
			}
			
			// The undo step for the finished pipe is opened here and filled in BuildPipeExit.
			LevelEditor.Memory.Next ();	
		}
		
		private void BuildPipeUpdate ()
		{
			LevelObjectInstance.Move (Common.CursorPos, false);

		}
		
		/// <summary>
		/// Finishes the pipe under construction when the state is left.
		/// </summary>
		private void BuildPipeExit ()
		{
			InputManager.MouseLeft -= BuildPipeMouse;
			InputManager.MouseLeftUp -= BuildPipeMouseLeftUp;
			InputManager.MouseRightDown -= BuildPipeMouseRightDown;
			
			panEnabled = true;
			cameraEdit.PanEnabled = true;
			
			GuiEditManager.Instance.btnTrash.SetActive(false);
			
			if (pipeCur != null)
			{
				// A pipe with fewer than two points is thrown away; otherwise it is saved and
				// recorded as a set step for undo.
				if (pipeCur.Points.Count < 2)
				{
					pipeCur.Delete(false);
				}
				else
				{
					pipeCur.Save ();
					LevelEditor.Memory.Memorize (pipeCur, Memory.MemoryType.set);
				}
				pipeCur = null;	
			}
			GuiEditManager.Instance.InterfaceHideOrShow (false);
			GuiEditManager.Instance.lateralBarAnim.SetBool ("Visible", true);
		}
		
		/// <summary>
		/// Object placement: the placeholder follows the cursor, each release creates a real copy,
		/// and right click cancels.
		/// </summary>
		private void BuildObjectInitialize ()
		{
			BlockManager script = LevelObjectInstance.obj.GetComponent <BlockManager> ();
			InputManager.MouseLeftDown += ShowPreview;
			InputManager.MouseLeftUp += BuildObjectMouseLeftUp;
			InputManager.MouseRightDown += BuildObjectMouseRightDown;
			panEnabled = false;
			cameraEdit.PanEnabled = false;
			GuiEditManager.Instance.btnTrash.SetActive(true);
            LevelObjectInstance.selectionCollider.layer = LayerMask.NameToLayer ("Default");
			DisplayColorTiles ();
			GuiEditManager.Instance.InterfaceHideOrShow (true);
			
			if (TutoEditManager.instance.tutoEditActivated == false)
			{
				GuiEditManager.Instance.lateralBarAnim.SetBool ("Visible", false);
			}

			// The placeholder's BlockManager is stopped so its program does not run while it is
			// only a preview.
			if (script != null)
			{
				script.StopExecute (false);
			}
		}
		
		/// <summary>
		/// On touch screens, two or more fingers cancel placement. While one finger is down, child
		/// 0 of the placeholder is shown and the placement check runs.
		/// </summary>
		private void BuildObjectUpdate ()
		{
			LevelObjectInstance.Move (Common.CursorPos, true);
			// A second finger deletes the placeholder and goes to None rather than Select.
			if (Input.touchCount > 1)
			{
				ResetRendererColor();
				LevelManager.Delete (LevelObjectInstance);
				HideFeedbackSelection ();
				stateMachine.Switch (stateMachine.none, false);
				return;
			}
			
			if (Input.touchCount == 1)
			{
				LevelObjectInstance.obj.transform.GetChild(0).gameObject.SetActive (true);
			}
			else
			{
				LevelObjectInstance.obj.transform.GetChild(0).gameObject.SetActive (false);
			}
			
			if (Input.touchCount == 1)
			{
				HandleFeedbackCantPlace ();
			}
		}
		
		private void BuildObjectExit ()
		{
			InputManager.MouseLeftDown -= ShowPreview;
			InputManager.MouseLeftUp -= BuildObjectMouseLeftUp;
			InputManager.MouseRightDown -= BuildObjectMouseRightDown;
			
			panEnabled = true;
			cameraEdit.PanEnabled = true;
			
			GuiEditManager.Instance.btnTrash.SetActive(false);
            GridManager.Instance.GridDisplay.EndColorCubeDisplayMode();
            GuiEditManager.Instance.InterfaceHideOrShow (false);
			GuiEditManager.Instance.lateralBarAnim.SetBool ("Visible", true);
		}
		
		/// <summary>
		/// Move is entered from the Move button. A left click drops the object at the cursor, and a
		/// right click puts it back.
		/// </summary>
		private void MoveInitialize ()
		{
			InputManager.MouseLeftDown += MoveMouseLeftDown;
			InputManager.MouseRightDown += MoveMouseRightDown;
			panEnabled = false;
			cameraEdit.PanEnabled = false;

            if (LevelObjectInstance.BrickParent_idBrickParent != 1602) {
                GuiEditManager.Instance.btnTrash.SetActive(true);
            }
			
			layerBackup = LevelObjectInstance.selectionCollider.layer;
			LevelObjectInstance.selectionCollider.layer = LayerMask.NameToLayer("Default");

			LevelObjectInstance.SetLayerAboveUI ();
			DisplayColorTiles ();
			GuiEditManager.Instance.InterfaceHideOrShow (true);
			if (TutoEditManager.instance.tutoEditActivated == false)
			{
				GuiEditManager.Instance.lateralBarAnim.SetBool ("Visible", false);
			}
		}
		
		private void MoveUpdate ()
		{
			LevelObjectInstance.Move (Common.CursorPos, true);
			HandleFeedbackCantPlace ();
		}
		
		private void MoveExit ()
		{
			InputManager.MouseLeftDown -= MoveMouseLeftDown;
			InputManager.MouseRightDown -= MoveMouseRightDown;
			panEnabled = true;
			cameraEdit.PanEnabled = true;

			GuiEditManager.Instance.btnTrash.SetActive(false);
			
			// selectionCollider can be null when the object was removed during the move, so the
			// layer restore is skipped.
			if (LevelObjectInstance.selectionCollider != null)
			{
				LevelObjectInstance.selectionCollider.layer = layerBackup;
				LevelObjectInstance.CreateGameObjectLayer ();
			}
            GridManager.Instance.GridDisplay.EndColorCubeDisplayMode();
            GuiEditManager.Instance.InterfaceHideOrShow (false);
			GuiEditManager.Instance.lateralBarAnim.SetBool ("Visible", true);
		}
		
		/// <summary>
		/// Shows the capture button, hands child 9 of that button to the controller system, and
		/// hides the editor interface (the second true argument applies only here).
		/// </summary>
		private void ScreenshotInitialize ()
		{
			
			GameObject btnTakeScreenshotRef = GuiEditManager.Instance.btnTakeScreenshot;
			btnTakeScreenshotRef.SetActive (true);
			Singleton<ControllerSystem>.Instance.SetScreenshot(btnTakeScreenshotRef.transform.GetChild(9).gameObject);
			cameraEdit.EdgeEnabled = false;
			GuiEditManager.Instance.InterfaceHideOrShow (true, true);
			GuiEditManager.Instance.isInScreenshot = true;
			
		}
		
		/// <summary>
		/// Reverses ScreenshotInitialize and leaves controller screenshot mode.
		/// </summary>
		private void ScreenshotExit ()
		{
			GuiEditManager.Instance.btnTakeScreenshot.SetActive (false);
			
			cameraEdit.EdgeEnabled = true;
			
			GuiEditManager.Instance.InterfaceHideOrShow (false);
            Singleton<ControllerSystem>.Instance.QuitScreenshot();

		}
		
		/// <summary>
		/// Merges the polygons into their union with Clipper, then drops points that lie within 0.1
		/// of another point in the same polygon. Coordinates become integer IntPoints without the
		/// scaleOffset used by GetPolygonWithOffset.
		/// </summary>
		public static List <List <Vector2>> UniteCollisionPolygons (List <List <Vector2>> polygons)
		{
			List <List <Vector2>> returnResult = new List <List <Vector2>> ();
			ClipperLib.Clipper clipper = new ClipperLib.Clipper ();
			
			for (int n = 0; n < polygons.Count; n++)
			{
				List <IntPoint> subj = new List <IntPoint> (polygons[n].Count);
				for (int m = 0; m < polygons[n].Count; m++)
				{
					subj.Add (new IntPoint (polygons[n][m].x, polygons[n][m].y));
				}
				clipper.AddPath (subj, PolyType.ptSubject, true);
			}
			List<List<ClipperLib.IntPoint>> returnPolygons = new List<List<ClipperLib.IntPoint>>();
			// With the even-odd fill rule, an area covered by an even number of input polygons
			// counts as outside.
			clipper.Execute (ClipType.ctUnion, returnPolygons, PolyFillType.pftEvenOdd);
			foreach (List <IntPoint> polygon in returnPolygons)
			{
				List <Vector2> correctPolygon = new List <Vector2> ();
				foreach (IntPoint intPoint in polygon)
				{
					correctPolygon.Add(new Vector2(intPoint.X, intPoint.Y));
				}
				returnResult.Add (correctPolygon);
			}
			
			returnResult = RemoveClosePointsInPolygons(returnResult);
			return (returnResult);
		}
		
		/// <summary>
		/// Grows a closed polygon outward by 0.01 world units with square joins. Points are scaled
		/// by 1024 for Clipper, the delta is 0.01*1024=10.24 units, and the result is scaled back
		/// by dividing.
		/// </summary>
		public static List<Vector2> GetPolygonWithOffset(List<Vector2> polygon)
		{
			// Clipper offset with a miter limit of 2 and an arc tolerance of 0.25.
			ClipperOffset clip = new ClipperOffset (2, 0.25f);
			
			List<List<IntPoint>> results = new List<List<IntPoint>>();
			List <Vector2> returnResult = new List <Vector2> ();
			List<IntPoint> subj = new List<IntPoint>(1);
			for (int m = 0; m < polygon.Count; m++)
			{
				subj.Add (new IntPoint(polygon[m].x * scaleOffset, polygon[m].y * scaleOffset));
			}
			clip.AddPath(subj, JoinType.jtSquare, EndType.etClosedPolygon);
			clip.Execute (ref results, 0.01f * scaleOffset);
			// Only the first resulting polygon is returned, so an offset that produces several
			// pieces keeps just one.
			for (int m = 0; m < results[0].Count; m++)
			{
				returnResult.Add (new Vector2 (results[0][m].X / scaleOffset, results[0][m].Y / scaleOffset));
			}
			return (returnResult);
		}
		
		/// <summary>
		/// For each polygon, a point is marked when another unmarked point lies within 0.1 on both
		/// axes, so in each close cluster the earlier points go and the last survives. For example,
		/// (0,0),(0.05,0),(1,0) becomes (0.05,0),(1,0). Polygons left empty are dropped.
		/// </summary>
		public static List <List <Vector2>> RemoveClosePointsInPolygons (List <List <Vector2>> polygons)
		{
			float errorMarge = 0.1f;
			List <List <Vector2>> returnList = new List <List <Vector2>> ();
			foreach (List <Vector2> currentPolygon in polygons)
			{
				
				List <Vector2> allPoints = currentPolygon;
				List <Vector2> pointsToRemove = new List <Vector2> ();
				foreach (Vector2 currentPoint in allPoints)
				{
					foreach (Vector2 compareWith in currentPolygon)
					{
						// Vector2 == is approximate, so exact duplicates skip each other and are
						// both kept.
						if (compareWith == currentPoint || pointsToRemove.Contains (compareWith))
						{
							continue;
						}
						bool check1 = Math.Abs (compareWith.x - currentPoint.x) < errorMarge;
						bool check2 = Math.Abs (compareWith.y - currentPoint.y) < errorMarge;
						if (check1 && check2)
						{
							pointsToRemove.Add (currentPoint);
							break;
						}
					}
				}
				
				// This removes points from the caller's own lists, and every point equal to a
				// marked value is removed.
				currentPolygon.RemoveAll(x => pointsToRemove.Contains(x));
				if (currentPolygon.Count > 0)
				{
					returnList.Add(currentPolygon);
				}
			}
			return(returnList);
		}
		
		/// <summary>
		/// Enters Erase; the eraser brush comes from eraserTileMode.
		/// </summary>
		public static void Erase ()
		{
			stateMachine.Switch (stateMachine.erase, false);
		}
		
		/// <summary>
		/// Deletes the selected object as one undo step and returns to Select; outside Adventure,
		/// ground changes are also sent.
		/// </summary>
		public static void Delete ()
		{
			LevelEditor.Memory.Next ();
			LevelEditor.Memory.Memorize (LevelObjectInstance, LevelObjectInstance.l, Memory.MemoryType.remove);
			GuiEditManager.Instance.HideArrowDir ();
			LevelManager.Delete (LevelObjectInstance);
			
			if (Settings.state != Settings.State.Adventure)
			{
				LevelGround.Object.UpdateDeltaToServer ();
			}
			
			stateMachine.Switch (stateMachine.select, false);
		}
		
		/// <summary>
		/// The step is recorded before the flip. Undo flips again, so the recorded layer is not
		/// needed to reverse it.
		/// </summary>
		public static void Flip ()
		{
			LevelEditor.Memory.Next ();
			LevelEditor.Memory.Memorize(LevelObjectInstance, LevelObjectInstance.l, Memory.MemoryType.flip);
			LevelManager.Flip (LevelObjectInstance, true);
			GuiEditManager.Instance.ResetArrowDirPos ();
		}
		
		/// <summary>
		/// The step is recorded before the rotation; undo calls LevelManager.RotateBackward.
		/// </summary>
		public static void Rotate ()
		{
			LevelEditor.Memory.Next ();
			LevelEditor.Memory.Memorize(LevelObjectInstance, LevelObjectInstance.l, Memory.MemoryType.rotate);
			LevelManager.Rotate (LevelObjectInstance, true);
			GuiEditManager.Instance.ResetArrowDirPos ();
		}
		
		/// <summary>
		/// Used by the trash button and by CloseThumbnail. The object is put back at its last
		/// recorded position and layer before the removal is recorded and it is deleted, so undo
		/// brings it back where it was.
		/// </summary>
		public static void Trash ()
		{
			HideFeedbackSelection ();
			ResetRendererColor ();
			if (LevelObjectInstance != null)
			{
				LevelObjectInstance.Move (LevelObjectInstance.lastPos[LevelObjectInstance.lastPos.Count - 1], false, false);
				LevelObjectInstance.selectionCollider.layer = LayerMask.NameToLayer ("Plan" + LevelObjectInstance.l);
				LevelEditor.Memory.Next ();
				LevelEditor.Memory.Memorize (LevelObjectInstance, LevelObjectInstance.l, Memory.MemoryType.remove);
				LevelManager.Delete (LevelObjectInstance);
			}
			StopState ();
		}
		
		/// <summary>
		/// Opens the code inspector for the selected object: it collapses the tool buttons, shifts
		/// the camera right of the object and locks zoom and pan.
		/// </summary>
		public static void InspectorOpen ()
		{
			if (GuiEditManager.Instance.reduceButton.activeInHierarchy == true)
			{
				ReduceTools ();
			}
			
			GuiEditManager.Instance.BtnValueInitialize (LevelObjectInstance);
			GuiEditManager.Instance.UpdateFireMoveSelector (LevelObjectInstance);
			
			CameraBehaviour cameraEditTemp = Camera.main.GetComponent <CameraBehaviour> ();
			
			cameraEditTemp.MoveTowardRight (MainManager.instance.cameraEdit.WorldToScreenPoint (LevelObjectInstance.obj.transform.position));
			cameraEditTemp.ZoomEnabled = false;
			cameraEditTemp.PanEnabled = false;
			GuiEditManager.Instance.hideTools ();
			GuiEditManager.Instance.ShowArrowDir ();
			
			GuiEditManager.Instance.inspectorPanel.SetActive(true);
			GuiEditManager.Instance.setInspectorToBrick(LevelObjectInstance);
            
			GuiEditManager.Instance.PanelThumbnail.gameObject.SetActive(false);
			
			// The code-block zones are shared by all objects, so every block group is hidden
			// before this object's next and nextLocked groups are shown.
			foreach (Transform temp in Renvevo.Level.LevelObjectInstance.zoneCodeBlock.GetChild(0))
			{
				temp.gameObject.SetActive(false);
			}
			foreach (Transform temp in Renvevo.Level.LevelObjectInstance.zoneCodeBlockLocked.GetChild(0))
			{
				temp.gameObject.SetActive(false);
			}

			LevelObjectInstance.obj.transform.GetComponent<BlockManager>().next.SetActive(true);
			LevelObjectInstance.obj.transform.GetComponent<BlockManager>().nextLocked.SetActive(true);

			ContentFonction.instance.OnInspectorOpen(LevelObjectInstance);

			GuiEditManager.Instance.inspectorOpen.SetActive(false);
			GuiEditManager.Instance.inspectorClose.SetActive(true);
			ContentFonction.instance.ReloadInspector(LevelObjectInstance);

            Dictionary<string, object> _props = new Dictionary<string, object>();
            _props.Add("objectId", LevelObjectInstance.BrickParent_idBrickParent);
            _props.Add("objectName", LevelObjectInstance.levelObject.readableName);
            AnalyticsCustom.sendEvent("Code", "inspectorOpen", "", -1, _props);

            // Cleared so that InspectorClose can tell whether the program changed during this
            // session.
            objectWasReprogramed = false;
		}
		
		/// <summary>
		/// With readUIBlocks, the object's blockList is rebuilt from the visible blocks before the
		/// selection is dropped; otherwise only the inspector controls are reset.
		/// </summary>
		public static void InspectorClose (bool readUIBlocks = true)
		{
            // obj.Equals(null) is Unity's test for a destroyed object, which a plain null check
            // misses.
            if (readUIBlocks && LevelObjectInstance != null && LevelObjectInstance.obj != null && !LevelObjectInstance.obj.Equals(null))
            {
                
                BlockManager bm = LevelObjectInstance.obj.GetComponent<BlockManager>();

                // BrickInst shares the cleared list, so the blocks read from next and then
                // nextLocked end up in both.
                LevelObjectInstance.blockList.Clear();
                bm.BrickInst.blockList = LevelObjectInstance.blockList;
        
                bm.ReadBlockInstance(bm.next.transform, -1);
                bm.ReadBlockInstance(bm.nextLocked.transform, -1, null, true, true);

                GuiEditManager.Instance.unselectObject();
                // Returns to Select, which deselects and thereby sends the new code through
                // SelectedExit.
                stateMachine.Switch(stateMachine.select, false);
                if (objectWasReprogramed && Settings.state == Settings.State.Edit)
                {
                    AchievementManager aM = Singleton<AchievementManager>.Instance;
                    _CONDITIONS condition = _CONDITIONS.reprogramObjects;
                    ApiConnection.UserStatIncrement(aM.ConditionToStatName(condition), null);
                    aM.IncrementCounter(condition, 1);
                }
            }

            GuiEditManager.Instance.HideArrowDir();
            GuiEditManager.Instance.inspectorOpen.SetActive(true);
            GuiEditManager.Instance.inspectorClose.SetActive(false);

            // Coroutines can only start on an active GameObject, hence the check.
            if (GuiEditManager.Instance != null && GuiEditManager.Instance.gameObject.activeInHierarchy == true) {
                GuiEditManager.Instance.StartCoroutine(GuiEditManager.Instance.changeActivationInTime());
            }
        }
		
		public static void Move ()
		{
			stateMachine.Switch (stateMachine.move, false);
		}
		
		/// <summary>
		/// Shows the tool buttons allowed for the selection and fans them out to the right of the
		/// reduce button.
		/// </summary>
		public static void ExpandTools ()
		{

			if (GuiEditManager.Instance.inspectorClose.activeInHierarchy == true)
			{
				GuiEditManager.Instance.inspectorOpen.SetActive(true);
				GuiEditManager.Instance.inspectorClose.SetActive(false);
				GuiEditManager.Instance.inspectorPanel.SetActive(false);
			}
			
			bool showDelete;
			bool showFlip = LevelObjectInstance.canFlip;
			bool showRotate = LevelObjectInstance.canRotate;
			bool showClone = LevelObjectInstance.canClone;
			// In Adventure, objects placed by the level designer follow their own can* flags.
			// Elsewhere flip is always shown, rotate is shown except for IA, and delete and clone
			// are hidden when idBrickInstance is 2.
			if (Settings.state == Settings.State.Adventure && LevelObjectInstance.wasPlacedByLD == true)
			{
			   showDelete = LevelObjectInstance.idBrickInstance != 2 && LevelObjectInstance.canDelete;
			}
			else
			{
				showDelete = LevelObjectInstance.idBrickInstance != 2;
				showFlip = true;
				showRotate = LevelObjectInstance.levelObject.type != BrickType.IA;
				showClone = LevelObjectInstance.idBrickInstance != 2;
			}

			
			GuiEditManager.Instance.rotateButton.SetActive(showRotate);
			GuiEditManager.Instance.flipButton.SetActive(showFlip);
			GuiEditManager.Instance.duplicateButton.SetActive(showClone);
			GuiEditManager.Instance.deleteButton.SetActive(showDelete);
			
			GuiEditManager.Instance.expandButton.SetActive(false);
			GuiEditManager.Instance.reduceButton.SetActive(true);
			
			// Visible buttons are laid out in the order rotate, flip, clone, delete.
			List <GameObject> buttonOrder = new List <GameObject> ();
			if (showRotate == true)
			{
				buttonOrder.Add(GuiEditManager.Instance.rotateButton);
			}
			
			if (showFlip == true)
			{
				buttonOrder.Add(GuiEditManager.Instance.flipButton);
			}
			
			if (showClone == true)
			{
				buttonOrder.Add(GuiEditManager.Instance.duplicateButton);
			}
			
			if (showDelete == true)
			{
				buttonOrder.Add(GuiEditManager.Instance.deleteButton);
			}
			
			// Button i goes to x=(i+1)*70 in local space, so three visible buttons sit at 70, 140
			// and 210.
			int distanceBetweenButton = 70;
				
			for (int i = 0; i < buttonOrder.Count; i++)
			{
				iTween.MoveTo(buttonOrder[i], iTween.Hash("x", (i+1)*distanceBetweenButton, "time", .1f, "easetype", iTween.EaseType.easeOutBack, "islocal", true));
			}
		}
		
		/// <summary>
		/// Tweens all tool buttons back to x=0. When the reduce button's tween ends, iTween sends
		/// OnToolsReduced to the reduce button.
		/// </summary>
		public static void ReduceTools ()
		{
			iTween.MoveTo(GuiEditManager.Instance.deleteButton, iTween.Hash("x", 0, "time", .1f, "easetype", iTween.EaseType.easeOutBack, "islocal", true));
			iTween.MoveTo(GuiEditManager.Instance.duplicateButton, iTween.Hash("x", 0, "time", .1f, "easetype", iTween.EaseType.easeOutBack, "islocal", true));
			iTween.MoveTo(GuiEditManager.Instance.rotateButton, iTween.Hash("x", 0, "time", .1f, "easetype", iTween.EaseType.easeOutBack, "islocal", true));
			iTween.MoveTo(GuiEditManager.Instance.flipButton, iTween.Hash("x", 0, "time", .1f, "easetype", iTween.EaseType.easeOutBack, "islocal", true));
			iTween.MoveTo(GuiEditManager.Instance.reduceButton, iTween.Hash("x", 0, "time", .1f, "easetype", iTween.EaseType.easeOutBack, "islocal", true, "oncomplete", "OnToolsReduced"));
		}
		
		/// <summary>
		/// Places all tool buttons at local (0,55) at once, without a tween.
		/// </summary>
		public static void resetToolsPos()
		{
			Vector3 localPos = new Vector3(0, 55, 0);
			GuiEditManager.Instance.deleteButton.transform.localPosition = localPos;
			GuiEditManager.Instance.duplicateButton.transform.localPosition = localPos;
			GuiEditManager.Instance.rotateButton.transform.localPosition = localPos;
			GuiEditManager.Instance.flipButton.transform.localPosition = localPos;
			GuiEditManager.Instance.reduceButton.transform.localPosition = localPos;
		}
		
		public static void Layer ()
		{
			LevelObjectInstance.LayerSwitch ();
		}
		
		public static void Ghost ()
		{
			LevelObjectInstance.SetGhost(!LevelObjectInstance.isGhost);
		}
		
		/// <summary>
		/// Re-entering buildGround rebuilds the preview at the new size; the buttons show the
		/// active mode at full white and the other dimmed.
		/// </summary>
		public static void Tile1 ()
		{
			tileMode = TileMode.One;
			GuiEditManager.Instance.btnTileModeOne.color = Color.white;
			GuiEditManager.Instance.btnTileModeNine.color = new Color (.5f, .5f, .5f, .5f);

			if (stateMachine.StateCur == stateMachine.buildGround)
			{
				stateMachine.Switch (stateMachine.buildGround, true);
			}
		}
		
		public static void Tile9 ()
		{
			tileMode = TileMode.Nine;
			GuiEditManager.Instance.btnTileModeOne.color = new Color (.5f, .5f, .5f, .5f);
			GuiEditManager.Instance.btnTileModeNine.color = Color.white;

			if (stateMachine.StateCur == stateMachine.buildGround)
			{
				stateMachine.Switch (stateMachine.buildGround, true);
			}
		}
		
		/// <summary>
		/// Same as Tile1, but for the eraser brush and the erase state.
		/// </summary>
		public static void EraserTile1 ()
		{
			eraserTileMode = TileMode.One;
			GuiEditManager.Instance.btnEraserTileModeOne.color = Color.white;
			GuiEditManager.Instance.btnEraserTileModeNine.color = new Color (.5f, .5f, .5f, .5f);

			if (stateMachine.StateCur == stateMachine.erase)
			{
				stateMachine.Switch (stateMachine.erase, true);
			}
		}
		
		public static void EraserTile9 ()
		{
			eraserTileMode = TileMode.Nine;
			GuiEditManager.Instance.btnEraserTileModeOne.color = new Color (.5f, .5f, .5f, .5f);
			GuiEditManager.Instance.btnEraserTileModeNine.color = Color.white;

			if (stateMachine.StateCur == stateMachine.erase)
			{
				stateMachine.Switch (stateMachine.erase, true);
			}
		}

		/// <summary>
		/// Only sets the defaults for new decorations; objects already placed keep their layer.
		/// </summary>
		public static void LayerFront ()
		{
			DecoLayerDefault = 3;
			DecoLayerNameDefault = "PreForground";
			
			GuiEditManager.Instance.btn_layerFront.color = Color.white;
			GuiEditManager.Instance.btn_layerBack.color = new Color(.5f, .5f, .5f, .5f);
		}
		
		public static void LayerBack ()
		{
			DecoLayerDefault = 0;
			DecoLayerNameDefault = "Default";
			
            GuiEditManager.Instance.btn_layerFront.color = new Color(.5f, .5f, .5f, .5f);
            GuiEditManager.Instance.btn_layerBack.color = Color.white;
        }

        /// <summary>
        /// These toggles flip the permission flags of the selection that ExpandTools and
        /// SelectedMouseLeft read in Adventure.
        /// </summary>
        public static void ToggleMove()
        {
            LevelObjectInstance.canMove = LevelObjectInstance.canMove == true ? false : true;
        }
        public static void ToggleRotate()
        {
            LevelObjectInstance.canRotate = LevelObjectInstance.canRotate == true ? false : true;
        }
        public static void ToggleFlip()
        {
            LevelObjectInstance.canFlip = LevelObjectInstance.canFlip == true ? false : true;
        }
        public static void ToggleProgram()
        {
            LevelObjectInstance.canProgram = LevelObjectInstance.canProgram == true ? false : true;
        }
        public static void ToggleDelete()
        {
            LevelObjectInstance.canDelete = LevelObjectInstance.canDelete == true ? false : true;

        }
        public static void ToggleClone()
        {
            LevelObjectInstance.canClone = LevelObjectInstance.canClone == true ? false : true;
        }
        public static void ToggleSetLayer()
        {
            LevelObjectInstance.canSetLayer = LevelObjectInstance.canSetLayer == true ? false : true;
        }

        /// <summary>
        /// Both undo and redo are reported to analytics before they run.
        /// </summary>
        public static void MemoryBackward ()
        {
            AnalyticsCustom.sendEvent("EditMode", "UIButtonClicked", "", -1, new Dictionary<string, object>() {{"name", "back"}});
            LevelEditor.Memory.Backward ();
        }

        public static void MemoryForward ()
        {
            AnalyticsCustom.sendEvent("EditMode", "UIButtonClicked", "", -1, new Dictionary<string, object>() {{"name", "forward"}});
            LevelEditor.Memory.Forward ();
        }

        #region MEMORY
        /// <summary>
        /// Undo and redo history. Instance.Instances is the list of steps, each holding several
        /// Members, and posCur points at the step the next Memorize writes to, or at the last
        /// applied step after undo or redo.
        /// </summary>
        public static class Memory
		{
			public enum MemoryType
			{
				none,
				set,
				remove,
				move,
				rotate,
				flip
			}
			
			/// <summary>
			/// Can fall to -1 after every step is undone; Memorize then records nothing until Next
			/// runs.
			/// </summary>
			private static int posCur = 0;
			
			/// <summary>
			/// Returns false, recording nothing, when posCur is negative; callers must open a step
			/// with Next first.
			/// </summary>
			public static bool Memorize (LevelObjectInstance val_objectInstance, int val_layer, Memory.MemoryType val_actionType)
			{
				return (AddMemorizeStep (new LevelEditor.Memory.Instance.Member (val_objectInstance, val_layer, val_actionType)));
			}
			
			public static void Memorize (LevelGround.Object val_groundObject, Memory.MemoryType val_actionType)
			{
				AddMemorizeStep (new LevelEditor.Memory.Instance.Member (val_groundObject, val_actionType));
			}

			public static void Memorize (LevelPipe val_pipe, Memory.MemoryType val_actionType)
			{
				AddMemorizeStep (new LevelEditor.Memory.Instance.Member (val_pipe, val_actionType));
			}

			/// <summary>
			/// Opens a new step. A trailing empty step is dropped, then every step after posCur is
			/// deleted. For example, with [A,B,C] and posCur 0, B and C go, posCur becomes 1, and
			/// the new step D takes index 1.
			/// </summary>
			public static void Next ()
			{
				if (Memory.Instance.Instances.Count > 0 && Memory.Instance.Instances[Memory.Instance.Instances.Count - 1].member.Count == 0)
				{
					Memory.Instance.Instances[Memory.Instance.Instances.Count - 1].Delete ();
				}
				// Delete removes the step from the list, so the same index is checked again until
				// only steps up to posCur remain.
				while (posCur + 1 < Memory.Instance.Instances.Count)
				{
					Memory.Instance.Instances[posCur + 1].Delete ();
				}
				posCur = Memory.Instance.Instances.Count;
				new Instance ();
			}
			
			/// <summary>
			/// Redo: a trailing empty step is dropped first, and posCur is moved back so it still
			/// points at the last real step.
			/// </summary>
			public static void Forward ()
			{
				if (Memory.Instance.Instances.Count > 0 && Memory.Instance.Instances[Memory.Instance.Instances.Count - 1].member.Count == 0)
				{
					Memory.Instance.Instances[Memory.Instance.Instances.Count - 1].Delete ();
					posCur--;
				}
				
				// Redo applies the step after posCur; the forward button is disabled once the last
				// step has been replayed.
				if (posCur < (Memory.Instance.Instances.Count - 1))
				{
					posCur ++;
					Memory.Instance.Instances[posCur].Forward ();
					if(posCur == Memory.Instance.Instances.Count - 1)
					{
						GuiEditManager.Instance.BtnForward (false);
					}
					else
					{
						GuiEditManager.Instance.BtnForward (true);
					}
					GuiEditManager.Instance.BtnBackward (true);
				}
			}
			
			/// <summary>
			/// Undo applies the step at posCur, then moves posCur back. For example, [A] with
			/// posCur 0 undoes A and leaves posCur at -1, which disables the back button.
			/// </summary>
			public static void Backward ()
			{
				if (Memory.Instance.Instances.Count > 0 && Memory.Instance.Instances[Memory.Instance.Instances.Count - 1].member.Count == 0)
				{
					Memory.Instance.Instances[Memory.Instance.Instances.Count - 1].Delete ();
					posCur ++;
				}
				
				// Keeps posCur inside the list after the empty step was dropped, so it points at
				// the newest real step.
				while (posCur >= Memory.Instance.Instances.Count)
				{
					posCur--;
				}
				if (posCur >= 0 && Memory.Instance.Instances.Count > 0)
				{
					
					Memory.Instance.Instances[posCur].Backward ();
					posCur--;
					
					if (posCur < 0)
					{
						GuiEditManager.Instance.BtnBackward (false);
					}
					else
					{
						GuiEditManager.Instance.BtnBackward (true);
					}
					GuiEditManager.Instance.BtnForward (true);
				}
				else if (posCur < 0 && Memory.Instance.Instances.Count == 0)
				{
					GuiEditManager.Instance.BtnForward (false);
				}
			}
			
			/// <summary>
			/// Discards the newest step after CancelCheck has undone it, so it cannot be redone.
			/// </summary>
			public static void RemoveLastMemoryInstance ()
			{
				if (Memory.Instance.Instances.Count == 0)
				{
					return;
				}
				
				Memory.Instance.Instances[Memory.Instance.Instances.Count - 1].Delete ();
				GuiEditManager.Instance.BtnForward (false);
			}
			
			/// <summary>
			/// Appends to the step at posCur. Any new record disables redo and enables undo.
			/// </summary>
			private static bool AddMemorizeStep (LevelEditor.Memory.Instance.Member memorizeStep)
			{	
				if (posCur < 0)
				{
					return (false);
				}
				Memory.Instance.Instances[posCur].member.Add (memorizeStep);
				GuiEditManager.Instance.BtnForward (false);
				GuiEditManager.Instance.BtnBackward (true);
				return (true);
			}

			/// <summary>
			/// One undo step. The constructor adds itself to Instances, so creating a step is also
			/// what registers it.
			/// </summary>
			public	class Instance
			{
				public static List <Instance> Instances
				{
					get; set;
				}
				public List <Member> member;
				
				static Instance ()
				{
					Instances = new List <Instance> ();
				}
				
				public Instance ()
				{
					member = new List <Member> ();
					Instances.Add (this);
				}
				
				public void Delete ()
				{
					Instances.Remove (this);
				}
				
				/// <summary>
				/// Redo of every member in order, followed by one ReInitializeAll and, outside
				/// Adventure, a ground sync with the server.
				/// </summary>
				public void Forward ()
				{
					for (int i = 0; i < member.Count; i++)
					{
						switch  (member[i].actionType)
						{
							case Memory.MemoryType.none:
								break;
							// Redo of a set re-creates what was placed. A rebuilt pipe is stored
							// back in the member so a later undo deletes this new pipe.
							case Memory.MemoryType.set:
								if (member[i].levelObjectInstance != null)
								{	
									LevelManager.Load (member[i].levelObjectInstance, false, true, true, true);
								}
								if (member[i].groundObjectData != null)
								{
									GridTile gTile = GridManager.Instance.GridTileFromWorldPos (member[i].groundObjectData.pos);
									LevelGround.CreateObject (gTile);
									member[i].groundObject = gTile.GroundObject[0];
								}
								if (member[i].pipeData != null)
								{
									LevelPipe pipe = Instantiate (Resources.Load <GameObject> ("Ferr2D/Pipe" + member[i].pipeData.skin), Renvevo.Utilities.Point2f.PointToVector (member[i].pipeData.pos), Quaternion.identity).GetComponent<LevelPipe> ();
									pipe.Load (member[i].pipeData);
									pipe.Save ();
									member[i].pipe = pipe;
								}
								break;
							// Ground is deleted at the cell of its saved position; a pipe is found
							// by the ID kept in its saved data.
							case Memory.MemoryType.remove:
								if (member[i].levelObjectInstance != null)
								{
									LevelManager.Delete (member[i].levelObjectInstance);
								}
								if (member[i].groundObjectData != null)
								{
									GridTile gTile = GridManager.Instance.GridTileFromWorldPos (member[i].groundObjectData.pos);
									if (gTile.GroundObject[0] != null)
									{
										gTile.GroundObject[0].Delete ();
									}
								}
								else if (member[i].pipeData != null)
								{
									LevelPipe pipe = LevelPipe.Instances.Find (x => x.ID == member[i].pipeData.iD);
									pipe.Delete (false);
								}
								break;
							// Move, rotate and flip only apply to object members, and each is sent
							// to the server as it changes.
							case Memory.MemoryType.move:
								member[i].levelObjectInstance.LastPosForward ();
								SendElement (member[i].levelObjectInstance);
								break;
							case Memory.MemoryType.rotate:
								LevelManager.Rotate (member[i].levelObjectInstance, false);
								SendElement (member[i].levelObjectInstance);
								break;
							case Memory.MemoryType.flip:
								LevelManager.Flip (member[i].levelObjectInstance, false);
								SendElement (member[i].levelObjectInstance);
								break;
								
						}
					}
					LevelManager.ReInitializeAll ();
					if (Settings.state != Settings.State.Adventure)
					{
						LevelGround.Object.UpdateDeltaToServer ();
					}
				}
				
				// A moved, rotated or flipped object is sent as leaving its selection sends it.
				private static void SendElement (LevelObjectInstance instance)
				{
					if (Settings.state != Settings.State.Adventure)
					{
						Renvevo.Api.ApiConnection.ElementUpdate (instance, instance.CallbackUpdate);
					}
				}

				/// <summary>
				/// Undo mirrors Forward: set deletes, remove re-creates from the saved data, move
				/// steps lastPos back, rotate turns back and flip flips again.
				/// </summary>
				public void Backward ()
				{
					for (int i = 0; i < member.Count; i++)
					{
						switch  (member[i].actionType)
						{
							case Memory.MemoryType.none:
								break;
							case Memory.MemoryType.set:
								if (member[i].levelObjectInstance != null)
								{
									LevelManager.Delete (member[i].levelObjectInstance);
								}
								if (member[i].groundObjectData != null)
								{
									GridTile gTile = GridManager.Instance.GridTileFromWorldPos (member[i].groundObjectData.pos);
									if (gTile.GroundObject[0] != null)
									{
										gTile.GroundObject[0].Delete ();
									}
								}
								// member.pipe holds the pipe instance still in the scene; without
								// it, the pipe is looked up by its saved ID.
								if (member[i].pipe != null)
								{
									member[i].pipe.Delete (false);
								}
								else if (member[i].pipeData != null)
								{
									LevelPipe pipe = LevelPipe.Instances.Find (x => x.ID == member[i].pipeData.iD);
									if (pipe == null)
                                    {
                                        member.Remove(member[i]);
										break;
                                    }
									pipe.Delete (false);
								}
								break;
							// Undoing a removal restores the object, ground or pipe from the data
							// captured when it was recorded.
							case Memory.MemoryType.remove:
								if (member[i].levelObjectInstance != null)
								{
									LevelManager.Load (member[i].levelObjectInstance, false, true, true, true);
								}
								if (member[i].groundObjectData != null)
								{
									GridTile gTile = GridManager.Instance.GridTileFromWorldPos (member[i].groundObjectData.pos);
									LevelGround.CreateObject (gTile);
									member[i].groundObject = gTile.GroundObject[0];
								}
								if (member[i].pipeData != null)
								{
									LevelPipe pipe = Instantiate (Resources.Load <GameObject> ("Ferr2D/Pipe" + member[i].pipeData.skin), Renvevo.Utilities.Point2f.PointToVector (member[i].pipeData.pos), Quaternion.identity).GetComponent<LevelPipe> ();
									pipe.Load (member[i].pipeData);
									pipe.Save ();
									member[i].pipe = pipe;
								}
								break;
							case Memory.MemoryType.move:
								member[i].levelObjectInstance.LastPosBackward ();
								SendElement (member[i].levelObjectInstance);
								break;
							case Memory.MemoryType.rotate:
								LevelManager.RotateBackward (member[i].levelObjectInstance);
								SendElement (member[i].levelObjectInstance);
								break;
							case Memory.MemoryType.flip:
								LevelManager.Flip (member[i].levelObjectInstance, false);
								SendElement (member[i].levelObjectInstance);
								break;
						}
					}
					LevelManager.ReInitializeAll ();
					if (Settings.state != Settings.State.Adventure)
					{
						LevelGround.Object.UpdateDeltaToServer ();
					}
				}
				
				/// <summary>
				/// One recorded action on an object, a ground cell or a pipe; only the field for
				/// its kind is set, and Forward and Backward choose the branch by testing which
				/// fields are non-null.
				/// </summary>
				public class Member
				{
					public LevelObjectInstance levelObjectInstance;
					public LevelPipe pipe;
					public LevelPipe.Data pipeData;
					public LevelGround.Object groundObject;
					public LevelGround.Object.Data groundObjectData;
					public int layer;
					public Memory.MemoryType actionType;
					
					public Member (LevelObjectInstance val_objectInstance, int val_layer, Memory.MemoryType val_memoryType)
					{
						levelObjectInstance = val_objectInstance;
						actionType = val_memoryType;
						layer = val_layer;
					}

					/// <summary>
					/// The pipe's data is captured now, at record time, so the pipe can be rebuilt
					/// after it has been deleted.
					/// </summary>
					public Member (LevelPipe val_pipe, Memory.MemoryType val_memoryType)
					{
						pipe = val_pipe;
						pipeData = pipe.SaveData ();
						actionType = val_memoryType;
					}
					
					public Member (LevelGround.Object val_groundObject, Memory.MemoryType val_memoryType)
					{
						groundObject = val_groundObject;
						groundObjectData = val_groundObject.SaveData ();
						actionType = val_memoryType;
					}
				}
			}
		}
		#endregion MEMORY

		#region CALLBACKS
		/// <summary>
		/// Turns the current placeholder into a copy of the duplicated original: the same
		/// LevelObject with the original's start code, flip and rotation, then copyFrom copies the
		/// original's settings.
		/// </summary>
		public static void CallbackUnselecting ()
		{
			LevelObjectInstance.needsUpdateOriginal = false;
			ThumbnailSelect (LevelObjectInstance.levelObject, null, LevelObjectInstance.levelObject.startCodeString, original.f, original.r);
			LevelObjectInstance.copyFrom (original);
		}
		#endregion CALLBACKS
		#endregion PRIFUN
		#region BTN
		#region ONCLICK
		public void Btn_Erase ()
		{
			AnalyticsCustom.sendEvent("EditMode", "UIButtonClicked", "", -1, new Dictionary<string, object>() {{"name", "erase"}});
			LevelEditor.Erase ();
			ButtonPressed();
		}
		
		/// <summary>
		/// Sets the mobile click flag first so the tap does not also reach the delayed world-click
		/// coroutines.
		/// </summary>
		public void Btn_Trash ()
		{
			StartCoroutine(buttonClickedOnMobile_());
			LevelEditor.Trash ();
			GuiEditManager.Instance.PointerExit_Trash ();
			ButtonPressed();
		}
		
		public void Btn_Delete ()
		{
            LevelEditor.Delete();
            ButtonPressed();
        }
		
		public void Btn_Flip ()
		{
			LevelEditor.Flip ();
			ButtonPressed();
		}
		
		public void Btn_Rotate ()
		{
			LevelEditor.Rotate ();
			ButtonPressed();
		}
		
		public void Btn_Move ()
		{
            LevelEditor.Move ();
			ButtonPressed();
		}
		
		public void Btn_InspectorOpen ()
		{
			StartCoroutine(buttonClickedOnMobile_());
			LevelEditor.InspectorOpen ();
            ButtonPressed();
        }
		
		public void Btn_InspectorClose ()
		{
            LevelEditor.InspectorClose ();
			ButtonPressed();
		}
		
		public void Btn_ExpandTools ()
		{
            StartCoroutine(buttonClickedOnMobile_());
            LevelEditor.ExpandTools ();
			ButtonPressed();
		}
		
		public void Btn_ReduceTools ()
		{
            LevelEditor.ReduceTools ();
			ButtonPressed();
		}

		public void Btn_Layer ()
		{
			LevelEditor.Layer ();
			ButtonPressed();
		}
		
		public void Btn_Ghost ()
		{
			LevelEditor.Ghost ();
		}
		
		public void Btn_Tile1()
		{
			LevelEditor.Tile1 ();
			ButtonPressed();
		}
		
		public void Btn_Tile9()
		{
			LevelEditor.Tile9 ();
			ButtonPressed();
		}
		
		public void Btn_EraserTile1()
		{
			LevelEditor.EraserTile1 ();
			ButtonPressed();
		}

		public void Btn_EraserTile9()
		{
			LevelEditor.EraserTile9 ();
			ButtonPressed();
		}
		
		public void Btn_Screenshot()
		{
			LevelEditor.Screenshot ();
		}
		
		/// <summary>
		/// The capture button is hidden before the coroutine waits for the end of the frame, so it
		/// is not in the picture.
		/// </summary>
		public void Btn_ScreenshotTake()
		{
			GuiEditManager.Instance.btnTakeScreenshot.SetActive(false);
			StartCoroutine(ScreenshotTake());
		}
		
		public void Btn_MemoryBackward ()
		{
			AnalyticsCustom.sendEvent("EditMode", "UIButtonClicked", "", -1, new Dictionary<string, object>() {{"name", "back"}});
			LevelEditor.Memory.Backward ();
			ButtonPressed();
		}
		
		public void Btn_MemoryForward ()
		{
			AnalyticsCustom.sendEvent("EditMode", "UIButtonClicked", "", -1, new Dictionary<string, object>() {{"name", "forward"}});
			LevelEditor.Memory.Forward ();
			ButtonPressed();
		}
		
		/// <summary>
		/// Saves the code of the selected object, remembers it as the original, deselects it and
		/// opens the palette.
		/// </summary>
		public void Btn_Duplicate ()
		{
			LevelObjectInstance.saveCodeString ();
			original = LevelObjectInstance;
			LevelObjectInstance.needsUpdateOriginal = true;
            
			Unselect ();
			GuiEditManager.Instance.PanelThumbnail.gameObject.SetActive(true);
			ButtonPressed();
		}
		
		public void Btn_CloseThumbnail()
		{
			StartCoroutine(buttonClickedOnMobile_());
			CloseThumbnail ();
			ButtonPressed();
		}
		
		public void Btn_Select ()
		{
			stateMachine.Switch (stateMachine.select, false);
			ButtonPressed();
		}
		
		public void Btn_Recenter()
		{
			Recenter ();
			ButtonPressed();
		}
		
		/// <summary>
		/// Moves to the next ground theme, loading Ferr2D/&lt;universe&gt;/Terrain&lt;theme&gt; and
		/// using the level's universe unless that is -1. When the prefab is missing the theme wraps
		/// to 0, so theme 2 with no Terrain3 becomes 0.
		/// </summary>
		public void Btn_ThemeSwitch ()
		{
			Settings.levelData.theme ++;
            
			LevelManager.GroundPrefab = Resources.Load <GameObject>("Ferr2D/" + (Settings.levelData.universe != -1 ? (Universe) Settings.levelData.universe : Settings.universe) + "/Terrain" + Settings.levelData.theme);
			if (LevelManager.GroundPrefab == null)
			{
				Settings.levelData.theme = 0;
				LevelManager.GroundPrefab = Resources.Load <GameObject>("Ferr2D/" + (Settings.levelData.universe != -1 ? (Universe) Settings.levelData.universe : Settings.universe) + "/Terrain" + Settings.levelData.theme);
			}
			ApiConnection.LevelSwitchTheme (Settings.levelData.iD, Settings.levelData.theme, null);
			GuiEditManager.Instance.UpdateThemeIcon ();
			LevelGround.ReInitializeAll ();
		}
		
		public void Btn_LayerFront ()
		{
			LevelEditor.LayerFront ();
			ButtonPressed();
		}
		
		public void Btn_LayerBack()
		{
			LevelEditor.LayerBack ();
			ButtonPressed();
		}
		#endregion ONCLICK
		#region TRIGGERS
		/// <summary>
		/// While a mouse button is held (and the input is not a single touch), the pan change waits
		/// for the release, so a drag that crosses the edge of the view does not start or stop
		/// panning midway.
		/// </summary>
		public void Event_PointerEnter ()
		{
            if (Input.GetMouseButton(0) == false || Input.touchCount == 1)
            {
                pointerOnScreen = true;
                if (panEnabled)
                {
                    cameraEdit.PanEnabled = true;
                }
            }
            else
            {
                InputManager.MouseLeftUp += EnablePanAtMouseLeftUp;
            }
		}
		
		/// <summary>
		/// One-shot handler: it removes itself after applying the deferred pointer-enter.
		/// </summary>
		private void EnablePanAtMouseLeftUp ()
		{
			pointerOnScreen = true;
			if (panEnabled)
			{
				cameraEdit.PanEnabled = true;
			}
			InputManager.MouseLeftUp -= EnablePanAtMouseLeftUp;
		}
		
		public void Event_PointerExit ()
		{
            if (Input.GetMouseButton(0) == false || Input.touchCount == 1)
            {
                pointerOnScreen = false;
                if (panEnabled)
                {
                    cameraEdit.PanEnabled = false;
                }
            }
            else
            {
                InputManager.MouseLeftUp += DisablePanAtMouseLeftUp;
            }

		}
		
		private void DisablePanAtMouseLeftUp ()
		{
			pointerOnScreen = false;
			if (panEnabled)
			{
				cameraEdit.PanEnabled = false;
			}
			InputManager.MouseLeftUp -= DisablePanAtMouseLeftUp;
		}


		#endregion TRIGGERS

		#region EVENT TOOLS BARRE

		void DragMouseLeftDown() {
		}
		
        /// <summary>
        /// Ends a drag: a drop on the prefab zone asks for a prefab name and puts the object back,
        /// a drop on the trash deletes it as an undo step, and any other drop is checked at the end
        /// of the frame.
        /// </summary>
        void DragMouseLeftUp ()
        {
			if (GuiEditManager.Instance.mouseOnPreviewThumbnailScreen == true)
			{
				GuiEditManager.Instance.ShowPopupNamePrefab(LevelObjectInstance);
				
				LevelObjectInstance.Move (LevelObjectInstance.lastPos[LevelObjectInstance.lastPos.Count - 1], false, false);
				LevelObjectInstance.selectionCollider.layer = LayerMask.NameToLayer ("Plan" + LevelObjectInstance.l);
				StopState ();
			}
			else if (GuiEditManager.Instance.mouseOnTrash == true)
			{
				// The object is put back first, so undo of the removal restores it at its old
				// position.
				LevelObjectInstance.Move (LevelObjectInstance.lastPos[LevelObjectInstance.lastPos.Count - 1], false, false);
				LevelObjectInstance.selectionCollider.layer = LayerMask.NameToLayer ("Plan" + LevelObjectInstance.l);
				
				LevelEditor.Memory.Next ();
				LevelEditor.Memory.Memorize(LevelObjectInstance, LevelObjectInstance.l, Memory.MemoryType.remove);
				LevelManager.Delete (LevelObjectInstance);
				stateMachine.Switch (stateMachine.select, false);
			}
            else
            {
				StartCoroutine(WaitForCheckTile());
            }
        }

		
		private IEnumerator WaitForCheckTile()
		{
			// Waits for the frame to finish, then drops the object at the cursor through
			// MoveMouseLeftDown, or puts it back if there is no cell there or the cells are
			// occupied.
			yield return new WaitForEndOfFrame();
			GridTile tile = GridManager.Instance.GridTileFromWorldPos (Common.CursorWorldPos);
			bool isLocationOccupied = CheckIfLocationIsOccupied();
			if (tile == null || isLocationOccupied)
			{
				LevelObjectInstance.Move (LevelObjectInstance.lastPos[LevelObjectInstance.lastPos.Count - 1], false, false);
				LevelObjectInstance.selectionCollider.layer = LayerMask.NameToLayer ("Plan" + LevelObjectInstance.l);
				ResetRendererColor ();
				StopState ();
			}
			else
			{
				MoveMouseLeftDown();
			}
			
		}
		
		/// <summary>
		/// Hides the coloured placement cells while the button is down;
		/// BuildObjectMouseLeftUpCoroutine shows them again after placing.
		/// </summary>
		void ShowPreview ()
		{
            GridManager.Instance.GridDisplay.SetColorCubeState(false);
		}
		
		/// <summary>
		/// A release over the interface (pointerOnScreen false) places nothing; otherwise placement
		/// waits 0.05 s so that a button tap can be noticed first.
		/// </summary>
		void BuildObjectMouseLeftUp()
		{
			float delay = 0;
			if (!pointerOnScreen)
			{
				return;
			}
			delay = .05f;
			
			StartCoroutine(BuildObjectMouseLeftUpCoroutine(delay));
		}
		
		private IEnumerator BuildObjectMouseLeftUpCoroutine(float delay)
		{
			Debug.Log("Create object");
			yield return new WaitForSeconds(delay);
			
			// When the cells are occupied, the placeholder shows the can't-place feedback and
			// nothing is created.
			if (CheckIfLocationIsOccupied())
			{
				LevelObjectInstance.FeedBackCantPlace();
				yield break;
			}
			
			// The copy takes the placeholder's x scale and z rotation, so flips and rotations made
			// while placing carry over; the placeholder stays for further placements.
			LevelManager.Create (LevelObjectInstance.levelObject, Common.CursorWorldPos, LevelObjectInstance.obj.transform.localScale.x, LevelObjectInstance.obj.transform.eulerAngles.z, true, true, true, true);
			// Objects with parent id 1003 cause the player's checkpoints to be re-initialised.
			if (LevelObjectInstance.BrickParent_idBrickParent == 1003)
			{
				PlayerManager.Instance.InitCheckpoints();
			}

			// A published level switches the publish indicator to the third image and text.
			if (Settings.levelData.published == true)
			{
				GuiEditManager.Instance.publishFeedBack.GetComponent<Image>().sprite = GuiEditManager.Instance.publishImage[2];
				GuiEditManager.Instance.publishFeedBack.transform.GetChild(0).GetComponent<Text>().text = LocalizationManager.GetTermTranslation(GuiEditManager.Instance.publishText[2]);
			}
			Singleton<SoundManager>.Instance.PlaySound(Singleton<MusicManager>.Instance.sfxObjectPlaced, Common.CursorWorldPos, false);


			if (Settings.state == Settings.State.Tutorial && TutoCreateManager.instance.currentStep == TutoCreateManager.Step.ObjectEnd)
			{
				LevelManager.Delete(LevelObjectInstance);
			}

			Debug.Log("Create object");

			// At step 11 of the edit tutorial the placeholder is removed right after placing.
			if (TutoEditManager.instance.editTutoStep == 11)
			{
				LevelManager.Delete(LevelObjectInstance);
			}

			if (TutoEditManager.instance != null)
			{
				if (TutoEditManager.instance.tutoEditActivated == true)
				{
					TutoEditManager.instance.nbObjectsUsed++;
				}
				if (TutoEditManager.instance.haveToUseObject == true)
				{
					if (TutoEditManager.instance.editTutoStep == 6 || TutoEditManager.instance.editTutoStep == 7 || TutoEditManager.instance.editTutoStep == 9 || TutoEditManager.instance.editTutoStep == 10)
					{
						TutoEditManager.instance.haveToUseObject = false;
						TutoEditManager.instance.checkTutoEditStep();
					}
				}
				
				
			}
			ResetRendererColor ();
            GridManager.Instance.GridDisplay.SetColorCubeState(true);

		}
		
		/// <summary>
		/// Cancels placement: the placeholder is deleted and the highlight cleared.
		/// </summary>
		void BuildObjectMouseRightDown()
		{
			ResetRendererColor ();
			LevelManager.Delete (LevelObjectInstance);
			
			HideFeedbackSelection ();
			stateMachine.Switch (stateMachine.select, false);
		}
		
		void BuildGroundMouseLeftDown ()
		{
			LevelEditor.Memory.Next ();
		}

		/// <summary>
		/// Paints the brush at the cursor every frame while held, then fills and rebuilds the
		/// ground; in Nine mode the eight neighbours are painted as well.
		/// </summary>
		void BuildGroundMouseLeft ()
		{
			if (hasCancel)
				return;
			
			switch  (tileMode)
			{
				case TileMode.One:
					LevelManager.Create (Common.CursorWorldPos, true, false);
					break;
				case TileMode.Nine:
					LevelManager.Create (Common.CursorWorldPos, true, false);
					LevelManager.Create (Common.CursorWorldPos + new Vector2 (1, 0), true, false);
					LevelManager.Create (Common.CursorWorldPos + new Vector2 (1, 1), true, false);
					LevelManager.Create (Common.CursorWorldPos + new Vector2 (0, 1), true, false);
					LevelManager.Create (Common.CursorWorldPos + new Vector2 (-1, 0), true, false);
					LevelManager.Create (Common.CursorWorldPos + new Vector2 (-1, -1), true, false);
					LevelManager.Create (Common.CursorWorldPos + new Vector2 (0, -1), true, false);
					LevelManager.Create (Common.CursorWorldPos + new Vector2 (1, -1), true, false);
					LevelManager.Create (Common.CursorWorldPos + new Vector2 (-1, 1), true, false);
					break;
			}
			
			playingGroundSFX = false;
			// playingGroundSFX is cleared before the fill and rebuild.
			LevelManager.Fill (true);
			LevelManager.ReInitializeAll ();

			// If painting leaves either of the first two LevelObjectCur entries with no instances,
			// CancelCheck undoes the stroke, and hasCancel stops painting until release.
			if (CancelCheck())
			{
				hasCancel = true;
			}
		}
		
		/// <summary>
		/// Sends the stroke's ground changes once, on release. At step 4 of the edit tutorial the
		/// release also completes the task.
		/// </summary>
		void BuildGroundMouseLeftUp ()
		{
			if (Settings.state != Settings.State.Adventure)
			{
				LevelGround.Object.UpdateDeltaToServer ();
			}
			
			hasCancel = false;

			if (TutoEditManager.instance != null && TutoEditManager.instance.haveToUseObject == true && TutoEditManager.instance.editTutoStep == 4)
			{
				TutoEditManager.instance.haveToUseObject = false;
				TutoEditManager.instance.checkTutoEditStep();
			}
		}
		
		void BuildGroundMouseRightDown ()
		{
			HideFeedbackSelection ();
			LevelManager.Delete (LevelObjectInstance);
			stateMachine.Switch (stateMachine.select, false);
		}
		
		//BuildPipe
		void BuildPipeMouse()
		{
			// While held, the last path vertex follows the centre of the cell under the cursor,
			// for example a cell at (4,2) with TileSize 1 gives (4.5,2.5); off the grid it stays
			// where it was.
			if (pipeCur != null)
			{
				GridTile gTile = GridManager.Instance.GridTileFromWorldPos (Common.CursorWorldPos);
                if (gTile == null)
                    return;
				Vector2 vTilePos = new Vector2();
				vTilePos.x = gTile.x + GridManager.Instance.TileSize * .5f;
				vTilePos.y = gTile.y + GridManager.Instance.TileSize * .5f;
				pipeCur.PreviewPointMove (pipeCur.Ferr2D_Path.pathVerts.Count - 1 , vTilePos);
			}
		}
		
		/// <summary>
		/// Samples the segment every 0.2 units, ends excluded, and reports a hit when a LevelEntity
		/// of type IA or OBJECT lies on it. For example, a length of 1.0 gives nbCheck 5 and
		/// samples at 0.2, 0.4, 0.6 and 0.8.
		/// </summary>
		bool BuildPipeTestCollision (Vector2 start, Vector2 to)
		{
			Vector2 diff = to - start;
			int nbCheck = Mathf.FloorToInt (diff.magnitude / 0.2f);

			for (int i = 1; i < nbCheck; i++)
			{
				Debug.DrawRay(start + diff.normalized * 0.2f * i, diff.normalized * 0.22f, Color.black, 2);
				List <ILevelEntity> test = Tools.GetComponentsAt <ILevelEntity> (start + diff.normalized * 0.2f * i);
				for (int j =0 ; j < test.Count ; j++)
				{
					Type t = test[j].GetType();
					// GetType equality matches only objects whose exact type is LevelEntity, not
					// subclasses.
					if (t == typeof(LevelEntity))
					{
						if (((LevelEntity) test[j]).LevelObjectInstance.levelObject.type == BrickType.IA || ((LevelEntity) test[j]).LevelObjectInstance.levelObject.type == BrickType.OBJECT)
						{
							return true;
						}
					}
				}
			}
			return false;
		}
		
		private void BuildPipeMouseLeftUp()
		{
			float delay = 0;

			delay = .05f;
			
			StartCoroutine(BuildPipeMouseLeftUpCoroutine(delay));
		}
		
		/// <summary>
		/// A release adds a pipe point 0.05 s later. A tap on a UI button in the meantime instead
		/// removes the last point, and a release off the grid adds nothing.
		/// </summary>
		IEnumerator BuildPipeMouseLeftUpCoroutine(float delay)
		{
			yield return new WaitForSeconds(delay);
			if (buttonClickedOnMobile)
			{
				if (pipeCur != null && pipeCur.Points.Count > 0)
				{
					pipeCur.PreviewPointRemove (pipeCur.Points.Count - 1);
				}
				yield break;
			}
			
			
			GridTile gTile = GridManager.Instance.GridTileFromWorldPos (Common.CursorWorldPos);
			Vector2 vTilePos = new Vector2();
            if (gTile == null)
                yield break;
			vTilePos.x = gTile.x + GridManager.Instance.TileSize * .5f;
			vTilePos.y = gTile.y + GridManager.Instance.TileSize * .5f;
            
			if (pipeCur == null)
			{
		        // Skin follows the level's universe: 1 and 2 use their own pipe prefab, and every
		        // other value uses skin 0.
		        int skin = 0;
                if (Settings.levelData.universe == 1)
                {
                    skin = 1;
                }
                if (Settings.levelData.universe == 2)
                {
                    skin = 2;
                }
                pipeCur = ((GameObject) Instantiate (Resources.Load <GameObject> ("Ferr2D/Pipe" + skin),  Common.CursorWorldPos, Quaternion.identity)).GetComponent<LevelPipe> ();
				pipeCur.Skin = skin;
				pipeCur.PointAdd (vTilePos);
				pipeCur.PreviewPointAdd (vTilePos);
			}
			else if (pipeCur.Points != null)
			{
				Vector2 myPos = pipeCur.transform.position;
				
				// The segment from the previous fixed point to the preview vertex is in pipe-local
				// coordinates, so the pipe position is added to test it in world space.
				Vector2 start = pipeCur.Points[pipeCur.Points.Count - 2] + myPos;
				Vector2 to = pipeCur.Ferr2D_Path.pathVerts[pipeCur.Ferr2D_Path.pathVerts.Count - 1] + myPos;
				
				// A blocked segment is not committed, and the preview stays for another try.
				if (BuildPipeTestCollision (start, to))
				{
					yield break;
				}
				
				// Committing replaces the preview vertex with a fixed point and adds a fresh
				// preview at the same cell.
				pipeCur.PreviewPointRemove (pipeCur.Ferr2D_Path.pathVerts.Count - 1);
				pipeCur.PointAdd (vTilePos);
				pipeCur.PreviewPointAdd (vTilePos);
			}
            
            SFXObject sfx = pipeCur.gameObject.GetComponent<SFXObject>();
            if (sfx != null)
            {
                Singleton<SoundManager>.Instance.PlaySound(sfx.sfxPlaced, vTilePos, false);
            }
		}
		
		/// <summary>
		/// With a pipe in progress, right click drops the preview and re-enters buildPipe, which
		/// saves or discards the current pipe and starts a new one; with no pipe, the placeholder
		/// is deleted and the editor returns to Select.
		/// </summary>
		void BuildPipeMouseRightDown ()
		{
			HideFeedbackSelection ();
			if (pipeCur != null)
			{
				pipeCur.PreviewPointRemove (pipeCur.Ferr2D_Path.pathVerts.Count - 1);
				stateMachine.Switch (stateMachine.buildPipe, true);
			}
			else
			{
				LevelManager.Delete (LevelObjectInstance);
				stateMachine.Switch (stateMachine.select, false);
			}
		}
		
		//Select
		void SelectMouseLeftDown ()
		{
			// Selection waits 0.05 s so that a tap on a UI button (buttonClickedOnMobile) is not
			// also treated as a world click.
			StartCoroutine(selectMouseLeftDownCorutine(0.05f));
		}

		/// <summary>
		/// ObjectUnderMouse is indexed by layer, like Settings.levelData.objectInstance, so the
		/// search runs from the highest index down and stops at the first unlocked object.
		/// </summary>
		private IEnumerator selectMouseLeftDownCorutine(float delay)
		{
			yield return new WaitForSeconds(delay);
			if (buttonClickedOnMobile) yield break;

			int layer = 0;
			GameObject temp = null;
			LevelObjectInstance levelObjectInstanceTemp = null;
			GameObjectUnderMouse.UpdateObjectUnderMouse ();
			for (int i = GameObjectUnderMouse.ObjectUnderMouse.Length - 1; i >= 0; i--)
			{
				temp = GameObjectUnderMouse.ObjectUnderMouse[i];
				if (temp != null)
				{
					levelObjectInstanceTemp = Settings.levelData.objectInstance[i].Find (x => x.obj.GetInstanceID () == temp.GetInstanceID ());
					if (levelObjectInstanceTemp.locked == false)
					{
						layer = i;
						break;
					}
				}
			}
			// If no unlocked object was found, layer stays 0, and the object at index 0 is tried.
			temp = GameObjectUnderMouse.ObjectUnderMouse[layer];
			if (temp == null)
			{
				yield break;
			}
			
			levelObjectInstanceTemp = Settings.levelData.objectInstance[layer].Find (x => x.obj.GetInstanceID () == temp.GetInstanceID ());
			
			// Selection is refused for the excluded cases listed in UpdateLevelObjectInstance, and
			// the editor stays in Select.
			if (UpdateLevelObjectInstance (levelObjectInstanceTemp) == false)
			{
				yield break;
			}
			stateMachine.Switch (stateMachine.selected, false);
		}

		/// <summary>
		/// Returns false, leaving the current object unchanged, for null, for the first instance of
		/// LevelObjectCur[0], for tiles outside God mode and for locked objects.
		/// </summary>
		private bool UpdateLevelObjectInstance (LevelObjectInstance newLevelObjectInstance)
		{
			if (newLevelObjectInstance == LevelManager.LevelObjectCur[0].Instances[0])
			{
				return (false);
			}
			if (newLevelObjectInstance == null || (newLevelObjectInstance.levelObject.type == BrickType.TILE && Settings.state != Settings.State.God) || newLevelObjectInstance.locked == true)
			{
				return (false);
			}
			
			// For custom objects whose health is 0, the four stats are copied from the custom
			// definition before selection.
			if (newLevelObjectInstance.levelObject.custom != null && newLevelObjectInstance.health == 0)
			{
				newLevelObjectInstance.gravity = newLevelObjectInstance.levelObject.custom.gravity;
				newLevelObjectInstance.health = newLevelObjectInstance.levelObject.custom.health;
				newLevelObjectInstance.moveSpeed = newLevelObjectInstance.levelObject.custom.moveSpeed;
				newLevelObjectInstance.fireSpeed = newLevelObjectInstance.levelObject.custom.fireSpeed;
			}
			
			LevelObjectInstance = newLevelObjectInstance;
			return (true);
		}

		void SelectMouseRightDown ()
		{
        }

		/// <summary>
		/// Clicks are ignored while the inspector is open, so editing code does not change the
		/// selection.
		/// </summary>
		void SelectedMouseLeftDown ()
        {
			if (GuiEditManager.Instance.inspectorClose.activeSelf)
			{
				return;
			}
			   
            StartCoroutine(selectedMouseLeftDownCorutine(0.05f));
        }

		/// <summary>
		/// Repeated clicks cycle through stacked objects. The search starts one layer below the
		/// current selection and moves down, wrapping around: with 4 layers and the selection at
		/// index 2, layers 1, 0 and 3 are tried.
		/// </summary>
		private IEnumerator selectedMouseLeftDownCorutine(float delay)
		{
			yield return new WaitForSeconds(delay);
            if (buttonClickedOnMobile) yield break;

            GameObjectUnderMouse.UpdateObjectUnderMouse ();
			int layerNumber = GameObjectUnderMouse.ObjectUnderMouse.Length;
			int startingLayer = GameObjectUnderMouse.ObjectUnderMouse.Length - 1;
			
			bool foundCurrentObj = false;
			// If the selection is at layer 0 or not under the cursor, the search starts from the
			// top layer instead.
			int index = Array.FindIndex (GameObjectUnderMouse.ObjectUnderMouse, x => x == LevelObjectInstance.obj);
			if (index != -1)
			{
				foundCurrentObj = true;
				
				if (index >= 1)
				{
					startingLayer = index - 1;
				}
			}
			
			index = startingLayer;
			// The loop stops at (startingLayer+1) % layerNumber, which is the layer where the
			// selection sits when it was found.
			while (index != (startingLayer + 1) % layerNumber)
			{
				if (GameObjectUnderMouse.ObjectUnderMouse[index] != null)
				{
					GameObject tempGameObject = GameObjectUnderMouse.ObjectUnderMouse[index];
					LevelObjectInstance levelObjectInstanceTemp = Settings.levelData.objectInstance[index].Find (x => x.obj != null && x.obj.GetInstanceID () == tempGameObject.GetInstanceID ());
					
				
					// The new object is made current, then Select and Selected are entered again
					// so the tools attach to it.
					if (SelectedMouseLeftDownSelect (levelObjectInstanceTemp) && UpdateLevelObjectInstance (levelObjectInstanceTemp))
					{
						stateMachine.Switch (stateMachine.select, false);
						stateMachine.Switch (stateMachine.selected, false);
						yield break;
					}
				}
				index--;
                // Double modulo keeps the index in range: -1 becomes layerNumber-1.
                index = ((index % layerNumber) + layerNumber) % layerNumber;
			}
			// When the selection was not under the cursor, the stopping layer was skipped by the
			// loop, so it is tried here.
			if (!foundCurrentObj)
			{
				if (GameObjectUnderMouse.ObjectUnderMouse[index] != null)
				{
					GameObject tempGameObject = GameObjectUnderMouse.ObjectUnderMouse[index];
					LevelObjectInstance levelObjectInstanceTemp = Settings.levelData.objectInstance[index].Find (x =>  x.obj.GetInstanceID () == tempGameObject.GetInstanceID ());
					
					
					if (SelectedMouseLeftDownSelect (levelObjectInstanceTemp) && UpdateLevelObjectInstance (levelObjectInstanceTemp))
					{
						stateMachine.Switch (stateMachine.select, false);
						stateMachine.Switch (stateMachine.selected, false);
						yield break;
					}
				}
				
			}
			else
			{
				// The current object was under the cursor and nothing else could be chosen, so the
				// selection stays.
				yield break;
			}
			
			// On mobile, a tap outside the view keeps the selection; otherwise clicking empty
			// space deselects.
			if (Singleton<MobileHelper>.Instance.IsPlatformMobile() && pointerOnScreen == false)
			{
				yield break;
			}

			stateMachine.Switch (stateMachine.select, false);
		}
		
		/// <summary>
		/// Locked objects cannot be chosen; for an unlocked one this already makes it current and
		/// enters Selected.
		/// </summary>
		bool SelectedMouseLeftDownSelect (LevelObjectInstance levelObjectInstanceTemp)
		{
			if (levelObjectInstanceTemp.locked == false)
			{
				LevelObjectInstance = levelObjectInstanceTemp;
				stateMachine.Switch (stateMachine.selected, false);
				return true;
			}
			return false;
		}
		
		/// <summary>
		/// Holding longer than dragDur turns the selection into a drag, unless the inspector is
		/// open or an Adventure object placed by the designer cannot move.
		/// </summary>
		void SelectedMouseLeft ()
		{
            duration += Time.deltaTime;
            
			if (duration > dragDur)
			{	
				bool result = Settings.state == Settings.State.Adventure && LevelObjectInstance.wasPlacedByLD && !LevelObjectInstance.canMove;
				
				if (result)
				{
					return;
				}
				
				if (GuiEditManager.Instance.inspectorClose.activeSelf)
				{
					return;
				}				
				
				stateMachine.Switch (stateMachine.drag, false);
			}
		}
		
		/// <summary>
		/// After release, holding again no longer counts toward a drag, until SelectedInitialize
		/// subscribes the handlers again.
		/// </summary>
		void SelectedMouseLeftUp ()
		{
            InputManager.MouseLeft -= SelectedMouseLeft;
            InputManager.MouseLeftUp -= SelectedMouseLeftUp;
        }
		
		void SelectedEscape()
		{
			stateMachine.Switch(stateMachine.select, false);
		}
 
		/// <summary>
		/// Each erase stroke is sent once, on release, and Next opens a fresh undo step for the
		/// next stroke.
		/// </summary>
		void EraseMouseLeftUp ()
		{
			if (Settings.state != Settings.State.Adventure)
			{
				LevelGround.Object.UpdateDeltaToServer ();
			}
			
			LevelEditor.Memory.Next ();
		}

		/// <summary>
		/// Erases under the cursor each frame while held: grid tiles through LevelManager.Delete,
		/// then entities at the cell centre, or in the 3x3 block for Nine. Ground is refilled only
		/// when some ground was removed.
		/// </summary>
		void EraseMouseLeft ()
        {
			Vector3 cursorPosTemp = Common.CursorWorldPos;
			GridTile gTile = GridManager.Instance.GridTileFromWorldPos (cursorPosTemp);
			bool hasReinit = false;

			LevelManager.Delete (gTile, true);
			// Snaps to the cell centre: x=2.7 becomes Round(2.2)+0.5 = 2.5.
			cursorPosTemp.x = Mathf.Round(cursorPosTemp.x - 0.5f) + 0.5f;
			cursorPosTemp.y = Mathf.Round(cursorPosTemp.y - 0.5f) + 0.5f;
			switch (eraserTileMode)
			{
				case TileMode.One :
					List <ILevelEntity> entitiesAtCursor = Tools.GetComponentsAt <ILevelEntity> (cursorPosTemp);
					
					// Pipes are recorded for undo before deletion; ground is rebuilt afterwards,
					// so it only flags a refill.
					for (int i = entitiesAtCursor.Count - 1; i >= 0 ; i--)
					{
						if (entitiesAtCursor[i] is LevelGround)
						{
							hasReinit = true;
						}
						else if (entitiesAtCursor[i] is LevelPipe)
						{
							LevelEditor.Memory.Memorize ((LevelPipe) entitiesAtCursor[i], Memory.MemoryType.remove);
						}
						entitiesAtCursor[i].Delete (false);
					}
					
					break;
				case TileMode.Nine:
					hasReinit = DeleteTile (cursorPosTemp) ? true : hasReinit;
					hasReinit = DeleteTile (cursorPosTemp + new Vector3 (1, 0, 0)) ? true : hasReinit;
					hasReinit = DeleteTile (cursorPosTemp + new Vector3 (1, 1, 0)) ? true : hasReinit;
					hasReinit = DeleteTile (cursorPosTemp + new Vector3 (0, 1, 0)) ? true : hasReinit;
					hasReinit = DeleteTile (cursorPosTemp + new Vector3 (-1, 0, 0)) ? true : hasReinit;
					hasReinit = DeleteTile (cursorPosTemp + new Vector3 (-1, -1, 0)) ? true : hasReinit;
					hasReinit = DeleteTile (cursorPosTemp + new Vector3 (0, -1, 0)) ? true : hasReinit;
					hasReinit = DeleteTile (cursorPosTemp + new Vector3 (1, -1, 0)) ? true : hasReinit;
					hasReinit = DeleteTile (cursorPosTemp + new Vector3 (-1, 1, 0)) ? true : hasReinit;
					break;
					
			}
			if (hasReinit)
			{
				LevelManager.Fill (false);
                LevelManager.ReInitializeAll ();	
			
			}
            // Erasing that leaves either of the first two LevelObjectCur entries empty is undone
            // and ends the erase state.
            if (CancelCheck())
            {
                stateMachine.Switch(stateMachine.select, false);
            }
        }
		
		void EraseMouseRightDown ()
		{
			stateMachine.Switch (stateMachine.select, false);
		}
		
		/// <summary>
		/// Releasing the right button ends a hold-erase: the ground change is sent and the editor
		/// returns to Select.
		/// </summary>
		void EraseHoldMouseRightUp ()
		{
			if (Settings.state != Settings.State.Adventure)
			{
				LevelGround.Object.UpdateDeltaToServer ();
			}
			
			stateMachine.Switch (stateMachine.select, false);
		}
		
		/// <summary>
		/// Drops the moved object at the cursor when there is a cell and the cells are free. The
		/// new position is pushed on lastPos and recorded as a move, which undo and redo walk with
		/// LastPosBackward and LastPosForward.
		/// </summary>
		void MoveMouseLeftDown ()
		{
			GridTile gTile = GridManager.Instance.GridTileFromWorldPos (Common.CursorWorldPos);
			if (gTile == null)
			{
				return;
			}

			if (CheckIfLocationIsOccupied())
			{
				LevelObjectInstance.FeedBackCantPlace();
				return;
			}
			
			SFXObject sfx = LevelObjectInstance.obj.GetComponent<SFXObject>();
			if (sfx != null)
			{
				Singleton<SoundManager>.Instance.PlaySound(sfx.sfxPlaced, Common.CursorPos, false);
			}
			
			LevelObjectInstance.Move (Common.CursorPos, false);
			LevelObjectInstance.LastPosAdd (new Vector2 (LevelObjectInstance.x, LevelObjectInstance.y));
			LevelEditor.Memory.Next ();
			LevelEditor.Memory.Memorize (LevelObjectInstance, LevelObjectInstance.l, Memory.MemoryType.move);
			// As in SelectedExit, the server update is sent only in the Default state; otherwise
			// needsUpdate stays set.
			LevelObjectInstance.needsUpdate = true;
			if (LevelObjectInstance.state == LevelObjectState.Default)
			{
				if (Settings.state != Settings.State.Adventure)
				{
					ApiConnection.ElementUpdate (LevelObjectInstance, LevelObjectInstance.CallbackUpdate);
				}
				LevelObjectInstance.needsUpdate = false;
			}
			stateMachine.Switch (stateMachine.select, false);
		}
		
		/// <summary>
		/// Cancels a move or drag by putting the object back at its last recorded position and
		/// collider layer "Plan"+l (for example Plan2 when l is 2).
		/// </summary>
		void MoveMouseRightDown ()
		{
			LevelObjectInstance.Move (LevelObjectInstance.lastPos[LevelObjectInstance.lastPos.Count - 1], false, false);
			LevelObjectInstance.selectionCollider.layer = LayerMask.NameToLayer ("Plan" + LevelObjectInstance.l);
			ResetRendererColor ();
			stateMachine.Switch (stateMachine.select, false);
		}
		
		//Anims
		void ChangeLayerObject (List <SpriteRenderer> spriteRenderer, string layerName, int sortOrder)
		{
			// For BG Object
			SpriteRenderer spriteRendererTemp = LevelObjectInstance.obj.GetComponent<SpriteRenderer> ();
			if (spriteRendererTemp != null)
			{
				spriteRenderer.Add(spriteRendererTemp);
			}
			
			// sortingOrder is shifted, not set, so DragExit can undo the change by applying the
			// opposite amount.
			for (int i = 0; i < spriteRenderer.Count; i++)
			{
				spriteRenderer[i].sortingLayerName = layerName;
				spriteRenderer[i].sortingOrder += sortOrder;
			}
		}
		
		void ChangeLayerSkinnedMeshObject (SkinnedMeshRenderer[] skinnedMeshRenderers, string layerName, int sortOrder)
		{
			for (int i = 0; i < skinnedMeshRenderers.Length; i++)
			{
				skinnedMeshRenderers[i].sortingLayerName = layerName;
				skinnedMeshRenderers[i].sortingOrder += sortOrder;
			}
		}

        /// <summary>
        /// Moves the preview cells to the snapped cursor first, because the collision test reads
        /// their current position; decorations are never reported as occupied.
        /// </summary>
        bool CheckIfLocationIsOccupied()
        {
            GridManager.Instance.GridDisplay.SetColoredSquarePos(GridManager.Instance.GridTools.SnapPointFromScreenPos(Common.CursorPos, GridTools.SnapRule.FLOOR));
            return LevelObjectInstance.levelObject.type != BrickType.DECO && (GridManager.Instance.GridDisplay.ColorCubeColliding(_ColliderType.tile, LevelObjectInstance.l) || GridManager.Instance.GridDisplay.ColorCubeColliding(_ColliderType.other, LevelObjectInstance.l));
        }
		#endregion EVENT TOOLS BARRE

		#region UTILS

		/// <summary>
		/// Undoes the current stroke and drops its step when either of the first two LevelObjectCur
		/// entries has no instances left, then resets camera panning.
		/// </summary>
		bool CancelCheck()
		{
			if (LevelManager.LevelObjectCur[0].Instances.Count == 0 || LevelManager.LevelObjectCur[1].Instances.Count == 0)
			{
				LevelEditor.Memory.Backward ();
				LevelEditor.Memory.RemoveLastMemoryInstance ();
				cameraEdit.ReInitializePan ();
				return true;
			}
			return false;
		}
		
		/// <summary>
		/// Deletes every entity at one cell and the grid tile there. It returns true when ground
		/// was among them, so the caller can refill ground once for the whole brush.
		/// </summary>
		bool DeleteTile (Vector2 pos)
		{
			List <ILevelEntity> entitiesAtPos;
			bool hasReinit = false;
			entitiesAtPos = Tools.GetComponentsAt <ILevelEntity> (pos);
			for (int j = 0; j < entitiesAtPos.Count; j++)
			{
				// A pipe over several of the nine cells is erased (and recorded for undo) once.
				if (entitiesAtPos[j] is LevelPipe && !LevelPipe.Instances.Contains ((LevelPipe) entitiesAtPos[j])) continue;
				if (entitiesAtPos[j] is LevelGround)
				{
					hasReinit = true;
				}
				else if (entitiesAtPos[j] is LevelPipe)
				{
					LevelEditor.Memory.Memorize ((LevelPipe) entitiesAtPos[j], Memory.MemoryType.remove);
				}
				entitiesAtPos[j].Delete (false);
			}
			// The grid tile is cleared after the entities on it.
			LevelManager.Delete (GridManager.Instance.GridTileFromWorldPos (pos), true);
			
			return hasReinit;
		}

        #region STATE_MACHINE
        /// <summary>
        /// One instance of each state, all sharing the owning editor; states only forward to its
        /// private methods, and StateCur starts at None.
        /// </summary>
        public class LevelEditorStateMachine : StateMachine
        {
            public None none;
            public Erase erase;
            public Drag drag;
            public BuildGround buildGround;
            public BuildPipe buildPipe;
            public BuildObject buildObject;
            public Select select;
            public Selected selected;
            public Move move;
            public EraseHold eraseHold;
            public Screenshot screenshot;

            public LevelEditorStateMachine(LevelEditor val_owner)
            {
                none = new None(val_owner);
                erase = new Erase(val_owner);
                drag = new Drag(val_owner);
                buildGround = new BuildGround(val_owner);
                buildPipe = new BuildPipe(val_owner);
                buildObject = new BuildObject(val_owner);
                select = new Select(val_owner);
                selected = new Selected(val_owner);
                move = new Move(val_owner);
                eraseHold = new EraseHold(val_owner);
                screenshot = new Screenshot(val_owner);
                StateCur = none;
            }

            #region states
            /// <summary>
            /// Does nothing, so the editor is idle with no input handlers subscribed.
            /// </summary>
            public class None : State
            {
                LevelEditor owner;

                public None(LevelEditor val_owner)
                {
                    this.owner = val_owner;
                }
            }

            public class Erase : State
            {
                LevelEditor owner;

                public Erase(LevelEditor val_owner)
                {
                    this.owner = val_owner;
                }

                public override void Initialize()
                {
                    this.owner.EraseInitialize();
                }

                public override void Update()
                {
                    this.owner.EraseUpdate();
                }

                public override void FixedUpdate()
                {
                }

                public override void LateUpdate()
                {
                }

                public override void Exit()
                {
                    this.owner.EraseExit();
                }
            }

            public class Drag : State
            {
                LevelEditor owner;

                public Drag(LevelEditor val_owner)
                {
                    this.owner = val_owner;
                }

                public override void Initialize()
                {
                    this.owner.DragInitialize();
                }

                public override void Update()
                {
                    this.owner.DragUpdate();
                }

                public override void FixedUpdate()
                {
                }

                public override void LateUpdate()
                {
                }

                public override void Exit()
                {
                    this.owner.DragExit();
                }
            }

            public class BuildGround : State
            {
                LevelEditor owner;

                public BuildGround(LevelEditor val_owner)
                {
                    this.owner = val_owner;
                }

                public override void Initialize()
                {
                    this.owner.BuildGroundInitialize();
                }

                public override void Update()
                {
                    this.owner.BuildGroundUpdate();
                }

                public override void FixedUpdate()
                {
                }

                public override void LateUpdate()
                {
                }

                public override void Exit()
                {
                    this.owner.BuildGroundExit();
                }
            }

            public class BuildPipe : State
            {
                LevelEditor owner;

                public BuildPipe(LevelEditor val_owner)
                {
                    this.owner = val_owner;
                }

                public override void Initialize()
                {
                    this.owner.BuildPipeInitialize();
                }

                public override void Update()
                {
                    this.owner.BuildPipeUpdate();
                }

                public override void FixedUpdate()
                {
                }

                public override void LateUpdate()
                {
                }

                public override void Exit()
                {
                    this.owner.BuildPipeExit();
                }
            }

            public class BuildObject : State
            {
                LevelEditor owner;

                public BuildObject(LevelEditor val_owner)
                {
                    this.owner = val_owner;
                }

                public override void Initialize()
                {
                    this.owner.BuildObjectInitialize();
                }

                public override void Update()
                {
                    this.owner.BuildObjectUpdate();
                }

                public override void FixedUpdate()
                {
                }

                public override void LateUpdate()
                {
                }

                public override void Exit()
                {
                    this.owner.BuildObjectExit();
                }
            }

            /// <summary>
            /// Waits for a click; it has no per-frame work.
            /// </summary>
            public class Select : State
            {

                LevelEditor owner;

                public Select(LevelEditor val_owner)
                {
                    this.owner = val_owner;
                }

                public override void Initialize()
                {
                    this.owner.SelectInitialize();
                }

                public override void Update()
                {
                }

                public override void FixedUpdate()
                {
                }

                public override void LateUpdate()
                {
                }

                public override void Exit()
                {
                    this.owner.SelectExit();
                }
            }

            /// <summary>
            /// Only LateUpdate is used, to keep the tool buttons on the selection.
            /// </summary>
            public class Selected : State
            {
                LevelEditor owner;

                public Selected(LevelEditor val_owner)
                {
                    this.owner = val_owner;
                }

                public override void Initialize()
                {
                    this.owner.SelectedInitialize();
                }

                public override void Update()
                {
                }

                public override void FixedUpdate()
                {
                }

                public override void LateUpdate()
                {
                    this.owner.SelectedLateUpdate();
                }

                public override void Exit()
                {
                    this.owner.SelectedExit();
                }
            }
            
            public class Move : State
            {
                LevelEditor owner;

                public Move(LevelEditor val_owner)
                {
                    this.owner = val_owner;
                }

                public override void Initialize()
                {
                    this.owner.MoveInitialize();
                }

                public override void Update()
                {
                    this.owner.MoveUpdate();
                }

                public override void FixedUpdate()
                {
                }

                public override void LateUpdate()
                {
                }

                public override void Exit()
                {
                    this.owner.MoveExit();
                }
            }

            public class EraseHold : State
            {
                LevelEditor owner;

                public EraseHold(LevelEditor val_owner)
                {
                    this.owner = val_owner;
                }

                public override void Initialize()
                {
                    this.owner.EraseHoldInitialize();
                }

                public override void Update()
                {
                    this.owner.EraseHoldUpdate();
                }

                public override void FixedUpdate()
                {
                }

                public override void LateUpdate()
                {
                }

                public override void Exit()
                {
                    this.owner.EraseHoldExit();
                }
            }

            /// <summary>
            /// Only entry and exit are used; capturing is done by ScreenshotTake.
            /// </summary>
            public class Screenshot : State
            {
                LevelEditor owner;

                public Screenshot(LevelEditor val_owner)
                {
                    this.owner = val_owner;
                }

                public override void Initialize()
                {
                    this.owner.ScreenshotInitialize();
                }

                public override void Exit()
                {
                    this.owner.ScreenshotExit();
                }
            }
            #endregion states
        }
        #endregion STATE_MACHINE
        #endregion UTILS

		#region SAVE_LOAD
		/// <summary>
		/// Sends the selected object's stats and blocks as a new prefab based on its parent brick;
		/// the palette entry is added when the server answers.
		/// </summary>
		public static void CreatePrefab (string name)
		{
            LevelObject.Custom createPrefabParam = new LevelObject.Custom()
            {
                referenceID = LevelObjectInstance.levelObject.idBrickParent,
                name = name,
                gravity = LevelObjectInstance.gravity,
                health = LevelObjectInstance.health,
                moveSpeed = LevelObjectInstance.moveSpeed,
                fireSpeed = LevelObjectInstance.fireSpeed,
                blockList = LevelObjectInstance.blockList
            };
            ApiConnection.PrefabCreate(createPrefabParam, CallbackCreatePrefab);
        }

		/// <summary>
		/// Builds a palette entry from the selection and the returned custom data and links the
		/// selection to the new prefab through idPrefab.
		/// </summary>
		private static void CallbackCreatePrefab (object data, int errorCode=-1)
		{
			LevelObject.Custom custom = (LevelObject.Custom) data;
			LevelObject levelObject = new LevelObject (LevelObjectInstance);
			levelObject.tagString = LevelObjectInstance.levelObject.tagString;

			
			// The tag list is copied into a new list, so the prefab and the source object do not
			// share it.
			levelObject.tagList = new List<ContentFonction.BlockTag>();
			for (int i = 0; i < LevelObjectInstance.levelObject.tagList.Count; i++)
			{
				levelObject.tagList.Add(LevelObjectInstance.levelObject.tagList[i]);
			}
			levelObject.readableName = custom.name;
			levelObject.Customize (custom);
			
			LevelObjectInstance.idPrefab = custom.iD;
			LevelManager.LevelObjectCur.Add (levelObject);
			ThumbnailCreate (GuiEditManager.Instance.contentCreation, levelObject);

            Dictionary<string, object> _props = new Dictionary<string, object>()
            {
                {"name", levelObject.readableName},
                { "idBrickParent", levelObject.idBrickParent}
            };
            AnalyticsCustom.sendEvent("Code", "LDPrefabCreated", "", -1, _props);
        }

		/// <summary>
		/// Deletes the prefab on the server only when it has custom data, then removes it from the
		/// palette list and destroys its thumbnail.
		/// </summary>
		public static void DeletePrefab (LevelObject obj, GameObject g)
		{
			if (obj.custom != null)
			{
				ApiConnection.PrefabDelete (obj.custom);
			}
			LevelManager.LevelObjectCur.Remove (obj);
			Destroy (g);
		}
		#endregion SAVE_LOAD

		#region GUIMETHODS
		public static void StopState ()
		{
			stateMachine.Switch (stateMachine.select, false);
		}

		public static void Unselect ()
		{
			stateMachine.Switch (stateMachine.none, false);
		}

		/// <summary>
		/// Closing the palette during a build state also trashes the placeholder.
		/// </summary>
		public static void CloseThumbnail ()
		{
			if (stateMachine.StateCur == stateMachine.buildGround || stateMachine.StateCur == stateMachine.buildObject || stateMachine.StateCur == stateMachine.buildPipe)
			{
				LevelEditor.Trash ();
			}
			GuiEditManager.Instance.PanelThumbnail.SetActive(false);
			
		}

		public static void ReloadProfile ()
		{
			Main.LoadProfile (CallbackReloadProfile);
		}

		/// <summary>
		/// Moves the edit camera to the first instance in objectInstance[2].
		/// </summary>
		public static void Recenter ()
		{
			CameraEditInternal.recenter = true;
			CameraEditInternal.MoveTo (new Vector2 (Settings.levelData.objectInstance[2][0].x, Settings.levelData.objectInstance[2][0].y));
		}
		#endregion GUIMETHODS

		#endregion FUN

		#region BOOT
		/// <summary>
		/// Makes the given instance current and enters Selected.
		/// </summary>
		public static void Select (LevelObjectInstance val_levelObjectInstance)
		{
			LevelObjectInstance = val_levelObjectInstance;
			stateMachine.Switch (stateMachine.selected, false);
		}
		
		/// <summary>
		/// Starts placing an object from the palette. Unless the user is god or workshopState is 1,
		/// Adventure needs a non-zero authorisation and other modes need stock in the inventory,
		/// except for tiles and pipes.
		/// </summary>
		public static void ThumbnailSelect (LevelObject val_levelObject, GameObject g = null, string customCode = null, float flip = 0, float rot = 0)
		{
			if (Main.UserData.god == false && Main.UserData.workshopState != 1)
			{
				// ThumbnailFill adds every palette id to authorizedObjects, so ids reached from
				// the palette are present in the dictionary.
				if (Settings.state == Settings.State.Adventure && Settings.levelData.adventure.authorizedObjects[val_levelObject.idBrickParent] == 0)
				{
					return;
				}
                if (Settings.state != Settings.State.Adventure && val_levelObject.type != BrickType.TILE && val_levelObject.type != BrickType.PIPE)
				{
					if (Main.UserData.inventory.ContainsKey(val_levelObject.idBrickParent) == false || Main.UserData.inventory[val_levelObject.idBrickParent] <= 0)
					{
					    BtnShop.instance.OnNotEnoughtItems();
						return;
					}
				}
			}
            
            if (currentThumbnail != null)
            {
                currentThumbnail.GetComponent<ThumbnailData>().HideFeedback();
            }
            if (g != null)
            {
                g.GetComponent<ThumbnailData>().ActiveFeedback();
                currentThumbnail = g;
            }
			
			// A previous placeholder (thumbnail) is deleted; a real selection is only deselected.
			if (LevelObjectInstance != null)
			{
				if (LevelObjectInstance.thumbnail)
				{
					ResetRendererColor ();
					LevelManager.Delete(LevelObjectInstance);
				}
				else
				{
					Unselect ();
				}
			}
			
			// For parent id 5032, the prefab and tileSizeX are replaced before the instance is
			// built.
			if (val_levelObject.idBrickParent == 5032)
			{
				val_levelObject.prefab = RessourcesBank.GetAsset <GameObject> ("Build/Prefab/Object/TeleporterDuo");
				val_levelObject.tileSizeX = 3;
			}
			
			LevelObjectInstance = new LevelObjectInstance (val_levelObject, Common.CursorWorldPos, flip, rot, LevelManager.RootElement.gameObject, true, customCode);
			if (LevelObjectInstance.obj.transform.childCount > 0)
			{
                if (LevelObjectInstance.obj.transform.GetChild(0).childCount > 0)
                    LevelObjectInstance.obj.transform.GetChild(0).GetChild(0).gameObject.SetActive(true);
			}
			// The object's type chooses the build state; tiles hide the placeholder's sprite
			// because the ground preview shows the brush instead.
			switch (val_levelObject.type)
			{
				case BrickType.TILE:	
					LevelObjectInstance.obj.GetComponent<SpriteRenderer> ().enabled = false;
					stateMachine.Switch (stateMachine.buildGround, true);
					break;
				case BrickType.PIPE:
					stateMachine.Switch (stateMachine.buildPipe, true);
					break;				
				default:
					stateMachine.Switch (stateMachine.buildObject, true);
					break;
			}

			Singleton<SoundManager>.Instance.PlaySound(Singleton<MusicManager>.Instance.sfxClick, Common.CursorPos, false);
		}
		
		/// <summary>
		/// Closes the game view and enters the screenshot state.
		/// </summary>
		public static void Screenshot ()
		{
			GuiGameManager.instance.closeGame();
			stateMachine.Switch (stateMachine.screenshot, false);
		}
		
		/// <summary>
		/// Captures the centre of the screen as a 256x256 PNG thumbnail, saves it in
		/// persistentDataPath and asks for the game name before publishing.
		/// </summary>
		public static IEnumerator ScreenshotTake ()
		{
			// ReadPixels reads the frame that was just rendered, so the capture waits for the end
			// of the frame.
			yield return new WaitForEndOfFrame();

            // Takes the central 85% by 80% of the screen; at 1920x1080 that is 1632x864 starting
            // at (144,108).
            float width = Screen.width * 0.85f;
            float height = Screen.height * 0.8f;
			Vector3 size = new Vector3 (width, height, 0f);
			Vector3 pos = new Vector3(Screen.width * 0.5f, Screen.height * 0.5f, 0f);
			
            Texture2D tex = new Texture2D((int) size.x, (int) size.y);
			tex.ReadPixels (new Rect (pos.x - (size.x / 2), pos.y - (size.y / 2), size.x, size.y), 0, 0);
			tex.Apply();

			int wantedXResolution = 256;
			int wantedYResolution = 256;
			// Scaled to a square 256x256, so the aspect ratio is not kept.
			TextureScale.ThreadedScale(tex, wantedXResolution, wantedYResolution, false);

			byte[] pngShot = tex.EncodeToPNG ();

			Debug.Log ("File.WriteAllBytes : " + Application.persistentDataPath + "/thumbnail_" + Settings.levelData.iD.ToString () + ".png");

			File.WriteAllBytes (Application.persistentDataPath + "/thumbnail_" + Settings.levelData.iD.ToString () + ".png", pngShot);
			
			// Confirming publishes under the typed name and records the thumbnail file name in
			// PlayerPrefs; cancelling restores the go-to-edit button and leaves screenshot mode.
			DialogPrompt temp = DialogManager.ShowPrompt(LocalizationManager.GetTermTranslation("Your game name"), delegate (string inputFieldValue)
				{
					BlockManager.AllCodePrefabsToContent();
                    
					PlayerPrefs.SetString ("thumbnailFilename", "thumbnail_" + Settings.levelData.iD.ToString () + ".png");
					Main.Publish (Settings.levelData.iD, inputFieldValue);
					stateMachine.Switch (stateMachine.select, false);
				}, "Ok", LocalizationManager.GetTermTranslation("Publishing game"), MaterialIconHelper.GetIcon ("save"), delegate ()
			{
				Debug.Log ("Cancel");
				Singleton<GUIManager>.Instance.btnGoToEdit.gameObject.SetActive(true);
				GuiEditManager.Instance.isInScreenshot = false;
			}, LocalizationManager.GetTermTranslation("Cancel"));

			if (TutoEditManager.instance.tutoEditActivated == true)
			{
				temp.GetComponent<DialogPrompt>().buttonSection.dismissiveButton.gameObject.SetActive(false);
			}
			
			// The field is prefilled with the level's current name unless it is empty or contains
			// "unNamed".
			if (Settings.levelData.name != string.Empty && Settings.levelData.name.Contains("unNamed") == false)
			{
				temp.firstInputField.GetComponent<InputField>().text = Settings.levelData.name;
				temp.firstInputField.ValidateText();
			}
			
			
			// Returns to Select at once; the prompt stays open on its own.
			stateMachine.Switch (stateMachine.select, false);
		}

		/// <summary>
		/// A null reply means the profile reload failed, and nothing changes. Otherwise the count
		/// labels are reset and every palette is rebuilt, then the loader is hidden.
		/// </summary>
		private static void CallbackReloadProfile (object val_dataFromServer)
		{
			if (val_dataFromServer == null)
			{
				Debug.LogWarning ("CallbackReloadProfile: something went wrong server side");
				return ;
			}
			
			if (ThumbnailText != null)
			{
				LevelEditor.ThumbnailText.Clear ();
			}
			else
			{
				ThumbnailText = new Dictionary<int, Text> ();
			}
				
			ThumbnailFillAll ();
			Loader.Disable ();
		}

		/// <summary>
		/// Adds a thumbnail to a palette for each loaded object of the given type that has a
		/// thumbnail image; val_deleteOld clears the palette first.
		/// </summary>
		private static void ThumbnailFill (BrickType val_type, GameObject val_content, bool val_deleteOld=true)
		{
			bool hasCreatedTileThumbnail = false;
			if (val_deleteOld)
			{ 
				// Destroy takes effect at the end of the frame, so childCount stays the same while
				// this loop runs.
				for (int i = 0; i < val_content.transform.childCount ; i++)
				{
					Destroy (val_content.transform.GetChild (i).gameObject);
				}
			}
			
			if (Settings.levelData.adventure != null && Settings.levelData.adventure.authorizedObjects == null)
			{
				Settings.levelData.adventure.authorizedObjects = new Dictionary <int, int> ();
			}
		
			for (int i = 0; i < LevelManager.LevelObjectCur.Count; i++)
			{
				if (LevelManager.LevelObjectCur[i].thumbnail == null)
				{
					continue ;
				}
				// Outside God mode, only parent id 1003 is listed for CHECKPOINT.
				if (Settings.state != Settings.State.God && val_type == BrickType.CHECKPOINT && LevelManager.LevelObjectCur[i].idBrickParent != 1003)
				{
					continue;
				}
				if (LevelManager.LevelObjectCur[i].type == val_type)
				{
					// Outside Adventure every match is listed; in Adventure only ids with a
					// positive authorised count are listed. Listed ids missing from
					// authorizedObjects are then added with 0.
					if ((Settings.levelData.adventure.authorizedObjects.ContainsKey (LevelManager.LevelObjectCur[i].idBrickParent) && Settings.levelData.adventure.authorizedObjects[LevelManager.LevelObjectCur[i].idBrickParent] > 0 && Settings.state != Settings.State.God && Settings.state == Settings.State.Adventure) || Settings.state == Settings.State.God || Settings.state != Settings.State.Adventure)
					{
						if (Settings.levelData.adventure.authorizedObjects.ContainsKey (LevelManager.LevelObjectCur[i].idBrickParent) == false)
						{
							Settings.levelData.adventure.authorizedObjects.Add (LevelManager.LevelObjectCur[i].idBrickParent, 0);
						}
						// Only the first TILE object gets a thumbnail.
						if (val_type != BrickType.TILE || hasCreatedTileThumbnail == false)
						{
							hasCreatedTileThumbnail = true;
							ThumbnailCreate (val_content, LevelManager.LevelObjectCur[i]);
						}
					}
				}
			}
		}
		
		/// <summary>
		/// The name label and delete button are shown only for CUSTOM entries; the delete button
		/// removes this prefab and its thumbnail.
		/// </summary>
		static void CreatePrefabCustom (GameObject g, LevelObject val_levelObject)
		{
			g.name = "p_" + val_levelObject.custom.name;
			Transform creationName = g.transform.Find ("CreationName");
			creationName.gameObject.SetActive (val_levelObject.type == BrickType.CUSTOM);
			creationName.GetComponent <Text> ().text = val_levelObject.custom.name;
			g.transform.Find ("DeleteBtn").gameObject.SetActive (creationName.gameObject.activeSelf);
			g.transform.Find ("DeleteBtn").GetComponent <Button> ().onClick.AddListener (delegate
				{
					DeletePrefab (val_levelObject, g);
				});
		}
		
		static void CreateObject (GameObject g, LevelObject val_levelObject)
		{
			g.name = "p_" + val_levelObject.readableName;
		}

		/// <summary>
		/// Instantiates a thumbnail from buildElement, labels it, sets its stock count, and wires
		/// its click to ThumbnailSelect.
		/// </summary>
		static void ThumbnailCreate (GameObject content, LevelObject val_levelObject)
		{
			GameObject element = Instantiate (buildElementInternal);
			ThumbnailData script = element.GetComponent <ThumbnailData> ();
			int nb = 0;
			
            element.GetComponent<ToolsHover>().toolName = val_levelObject.readableName;
			
			element.transform.SetParent(content.transform);
			script.rectTransform.localScale = Vector3.one;
			script.rectTransform.localPosition = Vector3.zero;
				
			if (val_levelObject.custom != null)
			{
				CreatePrefabCustom (element, val_levelObject);
			}
			else
			{
				CreateObject (element, val_levelObject);
			}			
			
			script.Init (val_levelObject);
			
			// Only the first label created for each parent id is stored; later counts are written
			// to that stored label.
			if (ThumbnailText.ContainsKey (val_levelObject.idBrickParent) == false)
			{
				ThumbnailText.Add (val_levelObject.idBrickParent, script.nbText);
			}
				
            // "xx" stays as the label when no count applies, for example for god users or
            // non-consumables.
            ThumbnailText[val_levelObject.idBrickParent].text = "xx";
			
			//If the thumbnail is visible
			if (Settings.state == Settings.State.Edit || Settings.state == Settings.State.Tutorial || Settings.state == Settings.State.Adventure)
			{
				// Consumables show their count from the adventure authorisations in Adventure, or
				// from the inventory otherwise; an id missing there shows in black with x0.
				if (Main.UserData.god == false && Main.UserData.workshopState != 1 && val_levelObject.isConsumable == true)
				{
					if (Settings.state == Settings.State.Adventure)
					{
						if (Settings.levelData.adventure.authorizedObjects.ContainsKey(val_levelObject.idBrickParent) == false)
						{
                            // Passer en noir si l'objet n'est pas encore débloqué
							script.img.color = Color.black;
						}
						else
						{
							nb = Settings.levelData.adventure.authorizedObjects[val_levelObject.idBrickParent];
						}
					}
					else
					{
                        // Passer en noir si l'objet n'est pas encore débloqué
						if (Main.UserData.inventory.ContainsKey(val_levelObject.idBrickParent) == false)
						{
							script.img.color = Color.black;
						}
						else
						{
							nb = Main.UserData.inventory[val_levelObject.idBrickParent];
						}
						
					}
					if (val_levelObject.type == BrickType.CUSTOM)
					{
						script.nbText.text = "x" + nb;
						GuiEditManager.Instance.customThumbnail.Add(script);
					}
					ThumbnailText[val_levelObject.idBrickParent].text = "x" + nb;
				}
			}
			
			script.button.onClick.AddListener (delegate
				{
					LevelEditor.ThumbnailSelect (val_levelObject, element);
				});
		}
		
		/// <summary>
		/// Several types share a palette; the later fills pass false so they add to the entries
		/// filled just before instead of clearing them.
		/// </summary>
		private static void ThumbnailFillAll ()
		{
			ThumbnailFill (BrickType.TILE, GuiEditManager.Instance.contentTile);
			ThumbnailFill (BrickType.PIPE, GuiEditManager.Instance.contentTile, false);
			ThumbnailFill (BrickType.LOGIC, GuiEditManager.Instance.contentLogic);
			ThumbnailFill (BrickType.IA, GuiEditManager.Instance.contentIA);
			ThumbnailFill (BrickType.LESSON, GuiEditManager.Instance.contentLesson);
			ThumbnailFill (BrickType.OBJECT, GuiEditManager.Instance.contentBonus);
			ThumbnailFill (BrickType.BONUS, GuiEditManager.Instance.contentBonus, false);
			ThumbnailFill (BrickType.DECO, GuiEditManager.Instance.contentObject);
			ThumbnailFill (BrickType.CUSTOM, GuiEditManager.Instance.contentCreation);
			ThumbnailFill (BrickType.CHECKPOINT, GuiEditManager.Instance.contentBonus, false);
		}

		

		#endregion //BOOT

        public void Toggle_Move()
        {
            ToggleMove();
        }
        public void Toggle_Rotate()
        {
            ToggleRotate();
        }
        public void Toggle_Flip()
        {
            ToggleFlip();
        }
        public void Toggle_Program()
        {
            ToggleProgram();
        }
        public void Toggle_Delete()
        {
            ToggleDelete();
        }
        public void Toggle_Clone()
        {
            ToggleClone();
        }
        public void Toggle_SetLayer()
        {
            ToggleSetLayer();
        }

        /// <summary>
        /// Plays the click sound at the editor's position.
        /// </summary>
        private void ButtonPressed()
        {
            Singleton<SoundManager>.Instance.PlaySound(Singleton<MusicManager>.Instance.sfxClick, transform.position, false);
        }
        #region HELPERS
        /// <summary>
        /// Keeps the flag up for 0.3 s, longer than the 0.05 s delay of the world-click coroutines,
        /// so a button tap is not also handled as a click in the level.
        /// </summary>
        IEnumerator buttonClickedOnMobile_()
        {
            buttonClickedOnMobile = true;
            yield return new WaitForSeconds(0.3f);
            buttonClickedOnMobile = false;
        }
        /// <summary>
        /// Clears the palette highlight and forgets the current thumbnail.
        /// </summary>
        public static void HideFeedbackSelection ()
        {
            if (currentThumbnail != null)
            {
                currentThumbnail.GetComponent<ThumbnailData>().HideFeedback();
                currentThumbnail = null;
            }
        }
		#endregion HELPERS
	}
	#endregion BTN
}
