/*
 * Opens and closes popup objects with a scale tween on their "Panel" child and a fade on their
 * "BG" child. It exposes itself through a static instance that is set in Start. Opening activates
 * the object before animating it. Closing shrinks the panel and deactivates the object only once
 * the panel's scale reaches zero, and it does nothing while closeWhenClickOut is false.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Playables;
using Renvevo;

public class PopUpCameraManager : MonoBehaviour {

	public static PopUpCameraManager instance;
	[HideInInspector]
	public bool closeWhenClickOut = true;
	void Start () {
		instance = this;
		closeWhenClickOut=true;
	}
  
	public void openPopUp(GameObject popUp){
		popUp.SetActive (true);
					animPopUp(popUp, true);
	}
	public void closePopUp(GameObject popUp){
	if(closeWhenClickOut){	
			animPopUp(popUp, false);
			}
	}
	/// <summary>
	/// Both child lookups match the exact names. Without a "Panel" child, closing never deactivates
	/// the popup, because only closePanel does that.
	/// </summary>
	private void animPopUp(GameObject popUp, bool isOpening){
		if(popUp.transform.Find ("Panel") != null){
			Transform panel = popUp.transform.Find ("Panel");
			if (isOpening) {
				panel.localScale = Vector3.zero;
				iTween.ScaleTo (panel.gameObject, iTween.Hash ("x", 1, "y", 1, "z", 1, "time", 0.3, "easeType", iTween.EaseType.easeOutBack));
			} else {
				panel.localScale = Vector3.one;
				iTween.ScaleTo (panel.gameObject, iTween.Hash ("x", 0, "y", 0, "z", 0, "time", 0.3, "easeType", iTween.EaseType.easeInBack));
				StartCoroutine( closePanel (popUp, panel));
			}
		}else{
			Debug.LogError ("Create a panel to get the animation");
		} if (popUp.transform.Find ("BG") != null) {
			StartCoroutine ( FadeBG (isOpening, popUp.transform.Find ("BG").gameObject));
		}
	}
	IEnumerator FadeBG(bool isOpening, GameObject fadeTarget){
		float alpha = 0;
				float timing = 0;
				while (timing <= 1) {
					// Timing grows by three per second, so the fade lasts about a third of a
					// second. SmoothStep eases both directions; at timing 0.5 alpha is 0.5 either
					// way.
					timing += 3 * Time.deltaTime;
					if (isOpening) {
						alpha = Mathf.SmoothStep (0, 1, timing);
					} else {
						alpha = Mathf.SmoothStep (1, 0, timing);
					}
			fadeTarget.GetComponent<CanvasGroup> ().alpha = alpha;
					yield return new WaitForSeconds (Time.deltaTime);
				}
	}
	IEnumerator closePanel(GameObject popup, Transform gamepanel){
		yield return new WaitUntil (() => gamepanel.localScale == Vector3.zero);
			popup.SetActive (false);
	}
  }
