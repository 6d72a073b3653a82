// Device actions for the start program and tests (not Unity API): what a person's pointer and typing do to the UI and to objects with colliders.
using System;
using System.Collections.Generic;
using UnityEngine.UI;

namespace UnityEngine.EventSystems
{
	public static class DeviceEvents
	{
		// The object the pointer is over (its parents are under the pointer too).
		static GameObject s_Hovered;

		// Where a person points at an object: its rect's centre on the screen for UI, else its position through the main camera.
		public static Vector2 ScreenPoint(GameObject go)
		{
			if (go.transform is RectTransform rt && go.GetComponentInParent<Canvas>() is Canvas c && c != null)
				return RectTransformUtility.WorldToScreenPoint(c.eventCamera, rt.TransformPoint(rt.rect.center));
			var cam = Camera.main;
			return cam != null ? (Vector2)cam.WorldToScreenPoint(go.transform.position) : (Vector2)go.transform.position;
		}

		// Active and not under a CanvasGroup that lets raycasts through.
		static bool Hittable(GameObject go) => go != null && go.activeInHierarchy && CanvasGroup.Allows(go, true);
		static bool HasCollider(GameObject go) => go != null && go.GetComponent<Collider2D>() != null;
		static void Message(GameObject go, string name) { if (go != null && go.activeInHierarchy) go.SendMessage(name, SendMessageOptions.DontRequireReceiver); }

		static PointerEventData NewPointer(GameObject go) => NewPointer(go, ScreenPoint(go));
		static PointerEventData NewPointer(GameObject go, Vector2 pos)
		{
			var cam = go.GetComponentInParent<Canvas>() != null ? Canvas.EventCameraOf(go) : Camera.main;
			Input.SetMouse(pos, -1, false);
			return new PointerEventData(EventSystem.current) { position = pos, button = PointerEventData.InputButton.Left, eligibleForClick = true, pressEventCamera = cam };
		}

		// As Unity's input module: exit reaches the old object and its parents up to the first shared one, enter the new object and its parents.
		static void HoverTo(GameObject target, PointerEventData ev)
		{
			var old = s_Hovered != null ? s_Hovered : null;
			if (old == target) return;
			Transform common = null;
			if (old != null && target != null)
				for (var t = old.transform; t != null && common == null; t = t.parent)
					if (target.transform == t || target.transform.IsChildOf(t)) common = t;
			if (old != null)
			{
				if (HasCollider(old)) Message(old, "OnMouseExit");
				for (var t = old.transform; t != null && t != common; t = t.parent)
					ExecuteEvents.Execute<IPointerExitHandler>(t.gameObject, h => h.OnPointerExit(ev));
			}
			s_Hovered = target;
			ev.pointerEnter = target;
			if (target == null) return;
			for (var t = target.transform; t != null && t != common; t = t.parent)
				ExecuteEvents.Execute<IPointerEnterHandler>(t.gameObject, h => h.OnPointerEnter(ev));
			if (HasCollider(target)) Message(target, "OnMouseEnter");
		}

		// Pointer down on the object: the selection changes as in Unity, then the nearest down handler (or click handler) is pressed.
		static GameObject Press(GameObject go, PointerEventData ev)
		{
			var es = EventSystem.current;
			if (es != null && ExecuteEvents.GetEventHandler<ISelectHandler>(go) != es.currentSelectedGameObject) es.SetSelectedGameObject(null, ev);
			var pressed = ExecuteEvents.ExecuteHierarchy<IPointerDownHandler>(go, h => h.OnPointerDown(ev)) ?? ExecuteEvents.GetEventHandler<IPointerClickHandler>(go);
			ev.pointerPress = pressed;
			if (HasCollider(go)) Message(go, "OnMouseDown");
			return pressed;
		}

		public static void PointerEnter(GameObject target)
		{
			if (!Hittable(target)) return;
			HoverTo(target, NewPointer(target));
		}

		public static void PointerExit() => HoverTo(null, new PointerEventData(EventSystem.current));

		// A left click on the object at its centre: enter, down, up and click (a Button fires onClick, a Toggle flips); false if it could not be clicked or nothing handled it.
		public static bool Click(GameObject target) => Hittable(target) && Click(target, ScreenPoint(target));

		// A left click at a screen point, on what lies there (see ObjectAt), held down for that many frames (the engine loop steps once a
		// frame) while other fingers press at the points `more` (each on what lies there).
		public static bool ClickAt(Vector2 screenPoint, int frames = 0, params Vector2[] more)
		{
			if (ObjectAt(screenPoint) is GameObject go) return Click(go, screenPoint, frames, more);
			Hold(frames, more);
			return false;
		}

		// While a finger is down: the other fingers press theirs, then the frames pass.
		static void Hold(int frames, Vector2[] more)
		{
			if (more.Length > 0) ClickAt(more[0], frames, more[1..]);
			else for (int i = 0; i < frames; i++) EngineLoop.Step();
		}

		static bool Click(GameObject target, Vector2 at, int frames = 0, Vector2[] more = null)
		{
			var ev = NewPointer(target, at);
			HoverTo(target, ev);
			bool collider = HasCollider(target);
			var pressed = Press(target, ev);
			Hold(frames, more ?? new Vector2[0]);
			if (pressed != null) ExecuteEvents.Execute<IPointerUpHandler>(pressed, h => h.OnPointerUp(ev));
			if (pressed != null && pressed == ExecuteEvents.GetEventHandler<IPointerClickHandler>(target))
				ExecuteEvents.Execute<IPointerClickHandler>(pressed, h => h.OnPointerClick(ev));
			if (collider) { Message(target, "OnMouseUp"); Message(target, "OnMouseUpAsButton"); }
			return pressed != null || collider;
		}

		// Clicks the InputField (on the object or under it), types the text over what it held, one character at a time (onValueChanged each), then Enter (onEndEdit).
		public static bool Type(GameObject target, string text)
		{
			var field = target == null ? null : target.GetComponent<InputField>() ?? target.GetComponentInChildren<InputField>();
			if (field == null || !Hittable(field.gameObject) || !field.IsInteractable()) return false;
			Click(field.gameObject);
			if (!field.isFocused) return false;
			if (string.IsNullOrEmpty(text)) field.text = "";
			for (int i = 1; i <= (text ?? "").Length; i++) field.text = text.Substring(0, i);
			field.DeactivateInputField();
			return true;
		}

		// Opens the Dropdown and picks the option at index (onValueChanged if the value changes).
		public static bool SelectDropdown(GameObject target, int index)
		{
			var dd = target == null ? null : target.GetComponent<Dropdown>();
			if (dd == null || !Hittable(target) || !dd.IsInteractable() || index < 0 || index >= dd.options.Count) return false;
			Click(target);
			dd.value = index;
			dd.Hide();
			return true;
		}

		// Moves the Slider's handle to value (onValueChanged if it changes).
		public static bool Slide(GameObject target, float value)
		{
			var slider = target == null ? null : target.GetComponent<Slider>();
			if (slider == null || !Hittable(target) || !slider.IsInteractable()) return false;
			var ev = NewPointer(target);
			HoverTo(target, ev);
			var pressed = Press(target, ev);
			slider.value = value;
			if (pressed != null) ExecuteEvents.Execute<IPointerUpHandler>(pressed, h => h.OnPointerUp(ev));
			return true;
		}

		// Presses on `from`, moves to `to` over `frames` frames (the engine loop steps once a frame), and releases there:
		// begin-drag, drag and end-drag reach the nearest drag handler of `from`, drop the nearest drop handler of `to`.
		public static bool Drag(GameObject from, GameObject to, int frames = 5) =>
			Hittable(from) && to != null && Drag(from, ScreenPoint(from), to, ScreenPoint(to), frames);

		// The same between screen points: the pointer passes over what lies under it (see ObjectAt) on the way; `moved` is told each frame's point before it runs.
		public static bool DragAt(Vector2 from, Vector2 to, int frames = 5, Action<Vector2> moved = null) => ObjectAt(from) is GameObject go && Drag(go, from, null, to, frames, moved);

		static bool Drag(GameObject from, Vector2 start, GameObject to, Vector2 end, int frames, Action<Vector2> moved = null)
		{
			frames = Mathf.Max(1, frames);
			var ev = NewPointer(from, start);
			HoverTo(from, ev);
			Press(from, ev);
			var drag = ExecuteEvents.GetEventHandler<IDragHandler>(from);
			ev.pointerDrag = drag;
			EngineLoop.Step();
			var over = from;
			for (int i = 1; i <= frames; i++)
			{
				// As Unity's drag threshold: the drag begins while the pointer is still about where it was pressed.
				if (i == 1 && drag != null)
				{
					ev.dragging = true;
					ExecuteEvents.Execute<IBeginDragHandler>(drag, h => h.OnBeginDrag(ev));
					if (ev.pointerPress != drag)
					{
						if (ev.pointerPress != null) ExecuteEvents.Execute<IPointerUpHandler>(ev.pointerPress, h => h.OnPointerUp(ev));
						ev.eligibleForClick = false;
						ev.pointerPress = null;
					}
				}
				var pos = Vector2.Lerp(start, end, (float)i / frames);
				ev.delta = pos - ev.position;
				ev.position = pos;
				Input.SetMouse(pos, -1, false);
				over = to != null ? (i == frames ? to : over) : ObjectAt(pos);
				HoverTo(over, ev);
				if (drag != null) ExecuteEvents.Execute<IDragHandler>(drag, h => h.OnDrag(ev));
				if (HasCollider(from)) Message(from, "OnMouseDrag");
				moved?.Invoke(pos);
				EngineLoop.Step();
			}
			if (to == null) HoverTo(over = ObjectAt(end), ev);
			if (ev.pointerPress != null) ExecuteEvents.Execute<IPointerUpHandler>(ev.pointerPress, h => h.OnPointerUp(ev));
			if (ev.eligibleForClick && ev.pointerPress != null && ev.pointerPress == ExecuteEvents.GetEventHandler<IPointerClickHandler>(over))
				ExecuteEvents.Execute<IPointerClickHandler>(ev.pointerPress, h => h.OnPointerClick(ev));
			else if (drag != null && ev.dragging && over != null)
				ExecuteEvents.ExecuteHierarchy<IDropHandler>(over, h => h.OnDrop(ev));
			if (drag != null && ev.dragging) ExecuteEvents.Execute<IEndDragHandler>(drag, h => h.OnEndDrag(ev));
			if (HasCollider(from)) { Message(from, "OnMouseUp"); if (over == from) Message(from, "OnMouseUpAsButton"); }
			ev.dragging = false;
			ev.pointerDrag = null;
			return true;
		}

		// What a pointer at the screen point hits, as Unity's raycasters: the top UI graphic that is a raycast target on a canvas with a
		// GraphicRaycaster (by sorting layer and order of its canvas, then drawing order), else the object of a 2D collider under it.
		public static GameObject ObjectAt(Vector2 screenPoint)
		{
			Graphic best = null;
			List<long> bestKey = null;
			foreach (var g in Object.FindObjectsOfType<Graphic>())
			{
				var canvas = g.GetComponentInParent<Canvas>();
				if (!g.isActiveAndEnabled || !g.raycastTarget || canvas == null || g.GetComponentInParent<GraphicRaycaster>() == null
					|| !CanvasGroup.Allows(g.gameObject, true) || !RectTransformUtility.RectangleContainsScreenPoint(g.rectTransform, screenPoint, canvas.eventCamera)) continue;
				var key = DrawKey(g.transform, canvas);
				if (best == null || Compare(key, bestKey) > 0) { best = g; bestKey = key; }
			}
			if (best != null) return best.gameObject;
			var cam = Camera.main;
			var col = cam == null ? null : Physics2D.OverlapPoint(cam.ScreenToWorldPoint(screenPoint));
			return col != null ? col.gameObject : null;
		}

		// Overlay canvases above camera ones, then the sorting canvas' layer and order, then the place in the hierarchy (later draws on top).
		static List<long> DrawKey(Transform t, Canvas canvas)
		{
			var sorting = canvas;
			while (!sorting.overrideSorting && !sorting.isRootCanvas) sorting = sorting.transform.parent.GetComponentInParent<Canvas>();
			var key = new List<long> { canvas.rootCanvas.renderMode == RenderMode.ScreenSpaceOverlay ? 1 : 0, SortingLayer.GetLayerValueFromID(sorting.sortingLayerID), sorting.sortingOrder };
			var path = new List<long>();
			for (; t != null; t = t.parent) path.Insert(0, t.GetSiblingIndex());
			key.AddRange(path);
			return key;
		}

		static int Compare(List<long> a, List<long> b)
		{
			for (int i = 0; i < Math.Min(a.Count, b.Count); i++)
				if (a[i] != b[i]) return a[i].CompareTo(b[i]);
			return a.Count.CompareTo(b.Count);
		}
	}
}
