/*
 * Controls the zoom of the code-block viewport and tracks whether the pointer is over the code
 * area. Each frame, a two-finger pinch turns the change in distance between the fingers into a
 * scale step. The scroll rect is disabled during the pinch so the same drag does not also scroll
 * the view. The slider both shows this scale and sets it. Pointer enter and exit events keep the
 * static isMouseOnCode flag up to date.
 */
using UnityEngine;
using UnityEngine.UI;
using Renvevo.Level;
using Renvevo.Utilities;
using UnityEngine.EventSystems;

public class CodeManager : MonoBehaviour,IPointerEnterHandler,IPointerExitHandler {
	public static bool isMouseOnCode;
	private Transform viewport;
	public Slider zoomSlider;  // The slider to adjust zoom amount of viewport 

	//zoom
	[SerializeField] private ScrollRect viewportScrollRect;
	[SerializeField] private float pinchZoomSpeed = 0.5f;
	
	// Use this for initialization
	void Start () {
		isMouseOnCode = false;
		// Start must run before any zoom happens, because Update and the slider handler both scale
		// this cached first child of the code zone.
		viewport = LevelObjectInstance.zoneCodeBlock.GetChild (0);
	}
	
	// Update is called once per frame
	void Update () {

			float deltaMagnitudeDiff = 0;
		//Pinch zoom
		if (Input.touchCount == 2)
		{
			viewportScrollRect.enabled = false;
			
			Touch touchZero = Input.GetTouch(0);
			Touch touchOne = Input.GetTouch(1);

			Vector2 touchZeroPrevPos = touchZero.position - touchZero.deltaPosition;
			Vector2 touchOnePrevPos = touchOne.position - touchOne.deltaPosition;

			float prevMagnitude = (touchZeroPrevPos - touchOnePrevPos).magnitude;
			float currentMagnitude = (touchZero.position - touchOne.position).magnitude;

			float difference = prevMagnitude - currentMagnitude;
		
			difference = prevMagnitude - currentMagnitude;
			// The result equals the current distance minus the previous one, so spreading the
			// fingers gives a positive value and zooms in.
			deltaMagnitudeDiff -= difference;

			UpdateViewportZoom(deltaMagnitudeDiff, pinchZoomSpeed);
		}
		else{
			viewportScrollRect.enabled = true;
		}
	}
	private void UpdateViewportZoom(float axisValue,float scaleVarDamp){
		float currentScale = LevelObjectInstance.zoneCodeBlock.GetChild(0).localScale.x;
		// Example: if the fingers move from 100 to 120 apart, axisValue is 20; with deltaTime 0.02
		// and speed 0.5, the scale rises by 0.2 before it is clamped to the slider's range.
		currentScale += axisValue * Time.deltaTime * scaleVarDamp;
		currentScale = Mathf.Clamp (currentScale, zoomSlider.minValue, zoomSlider.maxValue);
		// The slider value is updated so its handle follows the pinch.
		zoomSlider.value = currentScale;
		viewport.localScale = new Vector3 (currentScale, currentScale, currentScale);	
	}
	#region UIGestion
	public void onSliderChange()
	{
		float changedZoom = zoomSlider.value;
		viewport.localScale = new Vector3(changedZoom,changedZoom, changedZoom);
		// Only the local z is forced to zero; x and y keep their current values.
		viewport.localPosition  = new Vector3(viewport.localPosition.x, viewport.localPosition.y, 0);
	}
	public void OnPointerEnter(PointerEventData eventData)
     {
       isMouseOnCode = true;
     }
     public void OnPointerExit(PointerEventData eventData)
     {
       isMouseOnCode = false;
     } 
	/// <summary>
	/// Tests the cursor against a box the size of the rect's width and height, centred on the
	/// object's world position. For example, with width 200 at x 500, the x test passes from 400 to
	/// 600.
	/// </summary>
	public bool isMouseOver()
	{
		RectTransform rt=gameObject.GetComponent<RectTransform>();
		float width =rt.rect.width;
		float height = rt.rect.height;
		
        float right= width*0.5f;
        float left= width*-0.5f;
        float top= height*0.5f;
        float bottom= height*-0.5f;
        if (Common.CursorPos.x <= transform.position.x + right)
        if (Common.CursorPos.x >= transform.position.x + left)           
        if (Common.CursorPos.y <= transform.position.y + top)
        if (Common.CursorPos.y >= transform.position.y + bottom)
            return true;
		return false;
	}
	#endregion
}
