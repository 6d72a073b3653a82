/*
 * Plays the intro for the loading screen. The title and subtitle slide in from opposite sides and
 * meet at x 0, hold, then leave on the opposite sides; after that the welcome group and level
 * selection are shown. Awake registers the static instance, and Start runs the sequence once.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using Renvevo.Api;
using I2.Loc;

public class MenuManager_load : MonoBehaviour { 
    public static MenuManager_load instance;

    public GameObject closeButton;

    public UnityEngine.UI.Text levelName;

    public Transform title;
    public Transform subTitle;
    public CanvasGroup accueil;

    public GameObject levelSelection;

	void Awake(){
		instance = this;
	}

    void Start(){
        StartCoroutine(startAnim());
    }

    public IEnumerator startAnim()
    {
        // Both texts are placed off screen 1500 units to the left and right, and the panels they
        // reveal are hidden until the end.
        title.localPosition = new Vector3(-1500, title.localPosition.y, title.localPosition.z);
        subTitle.localPosition = new Vector3(1500, subTitle.localPosition.y, subTitle.localPosition.z);
        title.parent.gameObject.SetActive(true);
        accueil.gameObject.SetActive(false);
        levelSelection.SetActive(false);
        yield return new WaitForSeconds(.5f);
        iTween.MoveTo(title.gameObject, iTween.Hash("islocal", true, "x", 0, "time", 1f, "easetype", iTween.EaseType.easeOutExpo));
        iTween.MoveTo(subTitle.gameObject, iTween.Hash("islocal", true, "x", 0, "time", 1f, "easetype", iTween.EaseType.easeOutExpo));
        // Each one-second wait covers a tween of the same length. The whole sequence takes about
        // 4.5 seconds: 0.5 delay, 1 in, 1 hold, 1 out and 0.5 extra.
        yield return new WaitForSeconds(1);
        iTween.MoveTo(title.gameObject, iTween.Hash("islocal", true, "x", 1500, "time", 1f, "easetype", iTween.EaseType.easeInExpo));
        iTween.MoveTo(subTitle.gameObject, iTween.Hash("islocal", true, "x", -1500, "time", 1f, "easetype", iTween.EaseType.easeInExpo));
        yield return new WaitForSeconds(1.5f);
        accueil.gameObject.SetActive(true);
        levelSelection.SetActive(true);
    }
}
