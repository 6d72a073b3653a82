// The level editor's scene parts: the objects under the cursor, the level area the pointer enters, the lateral bar (undo, eraser, publish, shop, quit),
// the ground tools, the selected object's tools, the trash and the prefab drop zone, the end-of-test and publish panels, the screenshot frame.
using Renvevo.Level;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Host
{
	// A pointer trigger as the scene's inspector wires one (Unity's EventTrigger): enter and exit call their handlers.
	public class PointerTrigger : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
	{
		public UnityEvent enter = new UnityEvent(), exit = new UnityEvent();
		public void OnPointerEnter(PointerEventData e) => enter.Invoke();
		public void OnPointerExit(PointerEventData e) => exit.Invoke();
	}

	public static partial class Scenes
	{
		static partial void Editor(string where)
		{
			if (where == "main") EditorMain();
			if (where != "prefabs") return;
			// The grid's coloured squares under a placed or erased object.
			Resources.Register("Host/ColoredSquare", Obj("ColoredSquare", typeof(SpriteRenderer)));
			// The pipe tool's marker (the pipe itself is a Ferr2D path).
			Element("PIPE/Pipe", 1, 1);
			// A palette thumbnail of the player's creation: its name, and its delete button, small in the top right corner (the thumbnail's own point chooses it).
			Off(Label("Thumbnail/CreationName", "").gameObject);
			var delete = (RectTransform)Off(Btn("Thumbnail/DeleteBtn", "Delete", null).gameObject).transform;
			delete.anchorMin = delete.anchorMax = delete.pivot = Vector2.one;
			delete.sizeDelta = new Vector2(30, 30);
			Stretch(Obj("Thumbnail/DeleteBtn/Text"));
		}

		// A UI object placed at a screen point (the editor's canvas covers the screen).
		static GameObject At(GameObject go, float x, float y, float w = 120, float h = 60)
		{
			var rt = (RectTransform)go.transform;
			rt.anchorMin = rt.anchorMax = Vector2.zero;
			rt.anchoredPosition = new Vector2(x, y);
			rt.sizeDelta = new Vector2(w, h);
			return go;
		}
		// A container as large as its parent (the screen), so its children are placed at screen points.
		static GameObject Stretch(GameObject go)
		{
			var rt = (RectTransform)go.transform;
			rt.anchorMin = Vector2.zero; rt.anchorMax = Vector2.one; rt.sizeDelta = Vector2.zero;
			return go;
		}
		static GameObject Trigger(GameObject go, UnityAction enter, UnityAction exit)
		{
			var t = go.AddComponent<PointerTrigger>();
			t.enter.AddListener(enter);
			t.exit.AddListener(exit);
			return go;
		}

		static void EditorMain()
		{
			const string U = "Edit/Canvas/UI/";
			var edit = Obj("Edit/Canvas/UI").GetComponent<GuiEditManager>();
			var editor = Obj("Edit/LevelEditor").GetComponent<LevelEditor>();
			var level = Obj("Managers/LevelManager").GetComponent<LevelManager>();
			var menus = Obj("Managers/MenuManager").GetComponent<MenuManager>();
			// The objects under the cursor, by plane.
			Obj("Managers/Common", typeof(GameObjectUnderMouse));
			editor.dragDur = 0.2f;
			Set(Obj("Managers/GridManager").GetComponent<GridManager>(), "coloredSquarePrefab", Resources.Load<GameObject>("Host/ColoredSquare"));

			// The editor's canvas covers the screen; the level area lies under its controls.
			((RectTransform)Obj("Edit/Canvas").transform).sizeDelta = new Vector2(Screen.width, Screen.height);
			foreach (var path in new[] { "UI", "UI/CategoryButtons", "UI/LateralBar", "UI/LateralBar/Shop", "UI/GroundTools" }) Stretch(Obj("Edit/Canvas/" + path));
			var area = Stretch(Trigger(Obj(U + "Level", typeof(Image)), editor.Event_PointerEnter, editor.Event_PointerExit));
			area.transform.SetAsFirstSibling();
			edit.ui = Obj("Edit/Canvas").GetComponent<Canvas>();

			// The level's controls along the edges: categories and play test at the top, the palette at the bottom, over the grid (the camera stops with 81 px of screen below row 0).
			string[] cats = { "BtnGround", "BtnEnemies", "BtnObjects", "BtnDecorations" };
			for (int i = 0; i < cats.Length; i++) At(Obj(U + "CategoryButtons/" + cats[i]), 400 + 140 * i, 1020);
			edit.btn_Custom = At(Btn(U + "CategoryButtons/BtnCreations", "Creations", () => edit.OnClickCategoryFromBtn("CUSTOM")).gameObject, 960, 1020);
			At(Obj(U + "BtnPlayTest"), 1840, 1020);
			At(Obj(U + "PublishFeedBack"), 1840, 940);
			At(Obj(U + "PanelThumbnail"), 960, 160, 1400, 100);
			Btn(U + "PanelThumbnail/BtnClose", "Close", editor.Btn_CloseThumbnail);
			At(Obj(U + "PanelThumbnail/BtnClose"), 1340, 50);
			// Dropping a dragged object here saves it as a creation.
			edit.panelPreviewPrefab = Off(Trigger(At(Obj(U + "PanelThumbnail/SaveCreation", typeof(Image)), 100, 200, 200, 200), edit.PointerEnter_PrefabThumbnail, edit.PointerExit_PrefabThumbnail));
			edit.textPreviewPrefab = Label(U + "PanelThumbnail/SaveCreation/Text", "Drop here to save a creation").gameObject;

			// The lateral bar.
			edit.lateralBar = Obj(U + "LateralBar", typeof(Animator));
			edit.lateralBarAnim = edit.lateralBar.GetComponent<Animator>();
			GameObject Side(string name, string text, UnityAction action, int row) => At(Btn(U + "LateralBar/" + name, text, action).gameObject, 60, 1000 - 80 * row);
			edit.btnBackward = Side("BtnUndo", "Undo", editor.Btn_MemoryBackward, 0).GetComponent<Button>();
			edit.btnForward = Side("BtnRedo", "Redo", editor.Btn_MemoryForward, 1).GetComponent<Button>();
			edit.btnEraser = Side("BtnEraser", "Eraser", editor.Btn_Erase, 2);
			edit.btn_tools = Side("BtnBuild", "Build", edit.onClickBuild, 3);
			edit.btn_centerCam = Side("BtnCenter", "Center", editor.Btn_Recenter, 4);
			edit.btn_publish = Side("BtnPublish", "Publish", level.Btn_PlayTest, 5);
			var shop = Side("Shop/BtnShop", "Shop", null, 6).AddComponent<BtnShop>();
			Obj(U + "LateralBar/Shop", typeof(Animator));
			shop.GetComponent<Button>().onClick.AddListener(() => shop.OpenShop((int)ShopManager.eCategoryShop.ID_CHESTCATEGORY));
			edit.btnShop = shop.gameObject;
			edit.lateralBarQuitBtn = Side("BtnQuit", "Quit", menus.quitBuilding, 7);
			// On a phone the tools, the lateral bar and the palette keep these places and sizes.
			edit.mobileToolScale = edit.mobileLateralBarScale = edit.mobileThumbnailPanelScale = Vector2.one;
			edit.mobileLateralBarPos = edit.lateralBar.transform.localPosition;
			edit.mobileLateralBarQuitBtnPos = ((RectTransform)edit.lateralBarQuitBtn.transform).anchoredPosition;

			// Ground tools: one tile or nine, the theme, the decorations' plane; the eraser's size.
			edit.btnTileModeOne = At(Btn(U + "GroundTools/BtnTile1", "1x1", editor.Btn_Tile1).gameObject, 1400, 1020).GetComponent<Image>();
			edit.btnTileModeNine = At(Btn(U + "GroundTools/BtnTile9", "3x3", editor.Btn_Tile9).gameObject, 1530, 1020).GetComponent<Image>();
			edit.btnChangeTheme = At(Btn(U + "GroundTools/BtnTheme", "Theme", editor.Btn_ThemeSwitch).gameObject, 1660, 1020);
			edit.iconTheme = Add<Image>(U + "GroundTools/BtnTheme/Icon");
			edit.themeSprite = new System.Collections.Generic.List<Sprite>();
			for (int i = 0; i < 3; i++) edit.themeSprite.Add(Sprite.Create(new Texture2D(1, 1), new Rect(0, 0, 1, 1), Vector2.zero));
			edit.btn_layerFront = At(Btn(U + "GroundTools/BtnLayerFront", "Front", editor.Btn_LayerFront).gameObject, 1400, 940).GetComponent<Image>();
			edit.btn_layerBack = At(Btn(U + "GroundTools/BtnLayerBack", "Back", editor.Btn_LayerBack).gameObject, 1530, 940).GetComponent<Image>();
			edit.btnEraserTileModeOne = At(Btn(U + "GroundTools/BtnEraser1", "Erase 1x1", editor.Btn_EraserTile1).gameObject, 1400, 860).GetComponent<Image>();
			edit.btnEraserTileModeNine = At(Btn(U + "GroundTools/BtnEraser9", "Erase 3x3", editor.Btn_EraserTile9).gameObject, 1530, 860).GetComponent<Image>();

			// The selected object's tools (child 2, the code, is hidden for decorations); the trash a dragged object is dropped on.
			const string T = U + "Tools/";
			edit.toolsPanel = Obj(U + "Tools");
			edit.moveButton = Btn(T + "BtnMove", "Move", editor.Btn_Move).gameObject;
			edit.expandButton = Btn(T + "BtnExpand", "More", editor.Btn_ExpandTools).gameObject;
			edit.programButton = edit.inspectorOpen = Btn(T + "BtnCode", "Code", editor.Btn_InspectorOpen).gameObject;
			edit.rotateButton = Btn(T + "BtnRotate", "Rotate", editor.Btn_Rotate).gameObject;
			edit.flipButton = Btn(T + "BtnFlip", "Flip", editor.Btn_Flip).gameObject;
			edit.duplicateButton = Btn(T + "BtnClone", "Clone", editor.Btn_Duplicate).gameObject;
			edit.deleteButton = Btn(T + "BtnDelete", "Delete", editor.Btn_Delete).gameObject;
			edit.reduceButton = Btn(T + "BtnReduce", "Less", editor.Btn_ReduceTools).gameObject;
			edit.layerButton = Btn(T + "BtnLayer", "Layer", editor.Btn_Layer).gameObject;
			Add<Image>(T + "BtnLayer/Icon");
			edit.ghostButton = Btn(T + "BtnGhost", "Ghost", editor.Btn_Ghost).gameObject;
			edit.inspectorClose = Off(Btn(T + "BtnCodeClose", "Close code", editor.Btn_InspectorClose).gameObject);
			// In a ring around the object, its own point left free (a press there is on the object: a long press drags it).
			for (int i = 0; i < edit.toolsPanel.transform.childCount; i++)
				((RectTransform)edit.toolsPanel.transform.GetChild(i)).anchoredPosition = 150f * new Vector2(Mathf.Cos(i * Mathf.PI / 6f), Mathf.Sin(i * Mathf.PI / 6f));
			edit.btnTrash = Off(Trigger(At(Btn(U + "Trash", "Trash", editor.Btn_Trash).gameObject, 1840, 90), edit.PointerEnter_Trash, edit.PointerExit_Trash));
			// The tools' and palette's hover labels.
			foreach (var (name, set) in new (string, System.Action<GameObject>)[] { ("HoverText", g => edit.hoverText = g), ("HoverThumbnail", g => edit.hoverThumbnailText = g),
				("HoverTools", g => edit.hoverToolsText = g), ("HoverToolsExpand", g => edit.hoverToolsExpandText = g) })
				set(Off(Label(U + name + "/Name", "").transform.parent.gameObject));
			edit.redCross = Off(Obj(U + "RedCross", typeof(Image)));
			edit.arrowDir = Off(Obj(U + "ArrowDir", typeof(Image)));

			// After a play test reaches the flag (on the play HUD, the editor being hidden then): back to editing as the play test's own return does (the HUD's Edit),
			// or publish (child 4, selected by the pad); either closes the panel.
			const string E = U + "LevelEndPanel/Panel/";
			Label(E + "Title", "Level completed!");
			Label(E + "Text", "Publish your level?");
			Obj(E + "Stars");
			var end = edit.levelEndPanel;
			Btn(E + "BtnModify", "Modify", () => { end.closePanel(); GuiGameManager.instance.closeGame(); });
			Btn(E + "BtnPublish", "Publish", () => { end.closePanel(); editor.Btn_Screenshot(); });
			Obj(U + "LevelEndPanel").transform.SetParent(Obj("Play").transform, false);
			// The screenshot's frame (nine parts) and its shutter (child 9).
			edit.btnTakeScreenshot = At(Obj(U + "Screenshot"), 960, 540, 1632, 864);
			for (int i = 0; i < 9; i++) Obj(U + "Screenshot/Frame" + i);
			At(Btn(U + "Screenshot/BtnTake", "Take the picture", editor.Btn_ScreenshotTake).gameObject, 960, 60);
			Off(edit.btnTakeScreenshot);
			// Published: the share link and closing.
			const string P = U + "PublishPanel/Panel/";
			Label(P + "Title", "Your level is published!");
			edit.linkButton = Label(P + "BtnLink/Text", "");
			Btn(P + "BtnLink", null, null);
			var publish = Obj(U + "PublishPanel").GetComponent<MovePanel>();
			Btn(P + "BtnClose", "Close", publish.closePanel);
		}
	}
}
