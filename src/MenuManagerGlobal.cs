/*
 * Handles menu navigation, async scene loading and popup animation for the GUI canvas. Screens go
 * on a navigation history list: the last entry is shown on top, and Animate gives each screen a
 * Canvas sorting order one above the entry below it and sets its animator bool. Scene loads store
 * their AsyncOperation in async. Some hold activation back for a fixed delay or until SwitchScene,
 * which Update calls once progress reaches 0.9 while preloading is false. Popups scale their PopUp
 * child with iTween while a coroutine fades the BG CanvasGroup. LaunchTuto deletes any saved level
 * on map 1 and reloads the profile before it creates the tutorial manager.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections;
using System.Collections.Generic;
using I2.Loc;
using Renvevo;
using Renvevo.Api;

public class MenuManagerGlobal : MonoBehaviour
{
    /// <summary>
    /// Name of the animator bool that Animate sets: true to show a screen, false to hide it.
    /// </summary>
    [SerializeField]
    private string m_animationPropertyName;

    [SerializeField]
    private GameObject m_initialScreen;

    [SerializeField]
    private GameObject objErrorMdp;

    /// <summary>
    /// Awake seeds this with the initial screen. GoBack, GoBackWithoutSetActiveFalse and
    /// CloseCurrent never pop below one entry.
    /// </summary>
    [SerializeField]
    private List<GameObject> m_navigationHistory;

    public static MenuManagerGlobal instance; 
    public static Canvas guiObj;
    public static ScreenName openedScreen;

    void Awake()
    {
        instance = this;
        m_navigationHistory = new List<GameObject>(){ m_initialScreen };
        // Needs a scene object named GUI that carries a Canvas; if there is none, this line
        // throws.
        guiObj = GameObject.Find("GUI").GetComponent<Canvas>();
    }

    GameObject tutoManager;
    public void LaunchTuto()
    {
        // Only the first level with mapIndex 1 is deleted. The method returns at once, and the
        // tutorial starts from the delete callback chain instead.
        for(int a = 0; a < Main.UserData.levelData.Count; a++)
        {
            if(Main.UserData.levelData[a].mapIndex==1)
            {
                ApiConnection.LevelDelete(Main.UserData.levelData[a].iD,new ApiConnection.Callback(ReloadProfileAfterDelete));
                return;
            }
        }

        LaunchTutoAfterDelete(true);
    }

    /// <summary>
    /// Matches the ApiConnection.Callback signature. The error code is ignored, so the profile
    /// reloads and the tutorial starts even if the delete failed.
    /// </summary>
    void ReloadProfileAfterDelete(object val_dataFromServer, int errorCode = -1)
    {
        Main.LoadProfile(LaunchTutoAfterDelete);
    }

    void LaunchTutoAfterDelete(object val_dataFromServer)
    {        
        // The previous tutorial manager is removed at once, before the new prefab is created, so
        // this component holds one at a time.
        if(tutoManager !=null)
        { 
            DestroyImmediate(tutoManager);
        }
        tutoManager = Instantiate(Resources.Load<GameObject>("Prefab/TutoManager"));
        tutoManager.transform.SetParent(GameObject.Find("StaticAcrossScenes").transform);
        TutoCreateManager.instance.DownloadLevelIfNecessary();
    }

    public AsyncOperation async;
    private bool preloading = false;
    private string sceneToLoad;
    /// <summary>
    /// Unity holds a load at progress 0.9 while allowSceneActivation is false, so that value counts
    /// as ready; SwitchScene then lets it activate, but only when preloading is false.
    /// </summary>
    void Update()
    {
        if (async != null)
        {
            if (async.isDone || async.progress>=0.9f)
            {
                if (!preloading)
                {
                    Debug.Log("done loading");
                    SwitchScene();
                }
            }
        }
    }


    public IEnumerator launcher()
    {
        // LoadScene runs on its own; this coroutine waits 0.1 seconds and then frees unused
        // assets.
        StartCoroutine(LoadScene());
    Debug.Log("1");
        yield return new WaitForSeconds(0.1f);
    Debug.Log("2");

        Resources.UnloadUnusedAssets();
    }

    private IEnumerator LoadScene()
    {
        // With no scene name set, nothing loads.
        if (sceneToLoad == string.Empty)
        {
            yield break;
        }
        // Activation is allowed at once, so the new scene replaces the current one as soon as it
        // is ready.
        preloading = true;
        async = SceneManager.LoadSceneAsync(sceneToLoad);
        async.allowSceneActivation = true;
        Debug.Log("Loading " + sceneToLoad);

        yield return async;
    }

    public IEnumerator PreLoader()
    {
        //pre load the next level, but don't make it active

        if (sceneToLoad == string.Empty)
        {
            yield break;
        }
        async = SceneManager.LoadSceneAsync(sceneToLoad);
        // Activation is held, so the scene stops at 0.9 progress until SwitchScene sets
        // allowSceneActivation.
        async.allowSceneActivation = false;
        Debug.Log("Pre loading " + sceneToLoad);

        yield return async;
    }

    public void SwitchScene()
    {
        //allow the level to become active
        if (async != null)
        {
            // Does nothing if no load has been started.
            async.allowSceneActivation = true;
        }
    }

    #region Navigation

    /// <summary>
    /// Go to the previous screen
    /// </summary>
    public void GoBack()
    {
        // Needs at least two entries. With [A(order 0), B(order 1)], Animate raises A to 1, then B
        // gets 2 after the pop, and finally B drops to A's order minus 1 = 0 and is deactivated.
        if (m_navigationHistory.Count > 1)
        {
            int currentIndex = m_navigationHistory.Count - 1;
            Animate(m_navigationHistory[currentIndex - 1], true);
            GameObject temp = m_navigationHistory[currentIndex];
            m_navigationHistory.RemoveAt(currentIndex);

            Animate(temp, false);
            // Animate always activates its target, so the closed screen is hidden here after its
            // hide animation is started.
            temp.SetActive(false);

            if (temp.GetComponent<Canvas>() != null)
            {
                temp.GetComponent<Canvas>().sortingOrder = m_navigationHistory[m_navigationHistory.Count - 1].GetComponent<Canvas>().sortingOrder - 1;
            }
        }
    }

    /// <summary>
    /// Same steps as GoBack but without deactivating, so the popped screen stays active and is left
    /// to its own animator.
    /// </summary>
    public void GoBackWithoutSetActiveFalse()
    {
        if (m_navigationHistory.Count > 1)
        {
            int currentIndex = m_navigationHistory.Count - 1;
            Animate(m_navigationHistory[currentIndex - 1], true);
            GameObject temp = m_navigationHistory[currentIndex];
            m_navigationHistory.RemoveAt(currentIndex);

            Animate(temp, false);

            if (temp.GetComponent<Canvas>() != null)
            {
                temp.GetComponent<Canvas>().sortingOrder = m_navigationHistory[m_navigationHistory.Count - 1].GetComponent<Canvas>().sortingOrder - 1;
            }
        }
    }

    /// <summary>
    /// Go to the last screen which was in the navigation history, close a panel but keep the previous ones
    /// </summary>
    public void CloseCurrent()
    {
        // The screen below is not animated or re-sorted. Only the popped screen plays its hide
        // animation and gets sorting order 0.
        if (m_navigationHistory.Count > 1)
        {
            int currentIndex = m_navigationHistory.Count - 1;
            Debug.Log(m_navigationHistory[currentIndex]);
            GameObject temp = m_navigationHistory[currentIndex];
            m_navigationHistory.RemoveAt(currentIndex);
            Animate(temp, false);
            if (temp.GetComponent<Canvas>() != null)
            {
                temp.GetComponent<Canvas>().sortingOrder = 0;
            }
        }
    }

    /// <summary>
    /// Go to a screen, and remember where we were
    /// </summary>
    public void GoToMenuWithoutClosingPrevious(GameObject target)
    {
        if (target == null)
        {
            return;
        }
        // The previous top screen stays active and shown underneath; Animate places the target one
        // sorting order above it.
        m_navigationHistory.Add(target);
        Animate(target, true);
    }

    public void GoToMenu(GameObject target)
    {
        if (target == null)
        {
            return;
        }

        // The old top screen plays its hide animation and is deactivated before the target is
        // pushed, so one screen stays active.
        if (m_navigationHistory.Count > 0)
        {
            Animate(m_navigationHistory[m_navigationHistory.Count - 1], false);
            m_navigationHistory[m_navigationHistory.Count - 1].SetActive(false);
        }
        m_navigationHistory.Add(target);
        Animate(target, true);
    }

    public void GoToMenuRoundTransition(GameObject target)
    {
        if (target == null)
        {
            return;
        }
        
        // Unlike GoToMenu, the old top screen plays its hide animation but stays active, so a
        // transition can run over it.
        if (m_navigationHistory.Count > 0)
        {
            Animate(m_navigationHistory[m_navigationHistory.Count - 1], false);
        }
        m_navigationHistory.Add(target);
        Animate(target, true);
    }

    private void Animate(GameObject target, bool direction)
    {
        if (target == null)
        {
            return;
        }
        // A target with a Canvas must have a parent with a Canvas, because its sorting layer is
        // copied from there.
        Canvas c = target.GetComponent<Canvas>();
        if (c != null)
        {
            c.overrideSorting = true;
            c.sortingLayerName = target.transform.parent.GetComponent<Canvas>().sortingLayerName;
            // The order is taken from the second-to-last entry. Callers push the target first, so
            // that entry is the screen below it; for example, a screen at order 3 puts the new one
            // at 4. With one entry the last is used; with none the order is 0.
            if(m_navigationHistory!=null && m_navigationHistory.Count > 1)
                c.sortingOrder = m_navigationHistory[m_navigationHistory.Count - 2].GetComponent<Canvas>().sortingOrder + 1;
            else if (m_navigationHistory != null && m_navigationHistory.Count > 0)
                c.sortingOrder = m_navigationHistory[m_navigationHistory.Count - 1].GetComponent<Canvas>().sortingOrder + 1;
            else c.sortingOrder = 0;
        }

        // Both show and hide calls activate the object, so the hide animation can play.
        target.SetActive(true);
        Animator anim = target.GetComponent<Animator>();
        // An object named transition is activated without its animator bool being set.
        if(anim != null && target.name!="transition")
        {
            anim.SetBool(this.m_animationPropertyName, direction);
        }
    }

    #endregion
    #region Loading
    public IEnumerator setFalseAfterTime(GameObject g)
    {
        // Deactivates the object 0.3 seconds after the coroutine starts.
        yield return new WaitForSeconds(0.3f);
        g.SetActive(false);
    }
    public void preLoadScene(string name)
    {
        sceneToLoad = name;
        // Set before the coroutine starts, so Update does not call SwitchScene during the preload.
        preloading = true;
        StartCoroutine(PreLoader());
    }

    public void loadLevelAsync(string name)
    {
        // The operation is not stored in async, so Update and SwitchScene do not act on it.
        SceneManager.LoadSceneAsync(name);
    }

    public IEnumerator loadSceneWithDelay(string name)
    {
        // Activation is held for one second after a half-second wait, then allowed.
        preloading = true;
        yield return new WaitForSeconds(0.5f);

        async = SceneManager.LoadSceneAsync(name);
        async.allowSceneActivation = false;

        yield return new WaitForSeconds(1f);
        async.allowSceneActivation = true;

        yield return async;
    }

    public IEnumerator loadSceneWithFade(string name)
    {
        Debug.Log("loadSceneWithFade " + name);
        // Every loader sets preloading to true and no member sets it back, so later goToScene
        // calls on this instance do nothing.
        preloading = true;
        async = SceneManager.LoadSceneAsync(name);
        async.allowSceneActivation = false;

        yield return new WaitForSeconds(1f);
        async.allowSceneActivation = true;

        yield return async;
    }

    public void goToSceneWithValidation(string name)
    {
    }


    public void goToScene(string name)
    {
        Debug.Log("goToScene " + name);
        // A call made while preloading is true is dropped, not queued.
        if (preloading == false)
        {
            StartCoroutine(loadSceneWithFade(name));
        }
    }


    public void __DeepLinkMethod__goToScene(string name)
    {
        // Loads at once and blocks the current frame, with no loader or history handling.
        SceneManager.LoadScene(name);
    }

    public void goToSceneNumber(int number)
    {
        // Uses the build index, not the scene name.
        SceneManager.LoadScene(number);
    }
    #endregion

    public static void setCurrentScreen(ScreenName screenName)
    {
        openedScreen = screenName;
    }

    public void goToUrl(string url)
    {
        // Sends a GoToUrl analytics event carrying the URL before the link is opened.
        Dictionary<string, object> dic = new Dictionary<string, object>();
        dic.Add("url",url);
        AnalyticsCustom.sendEvent("GoToUrl", "GoToUrl", "GoToUrl", -1,dic);
        Application.OpenURL(url);
    }

    #region PopUp

    public void openPopUp(GameObject popup)
    {
        StartCoroutine(animPopUp(popup, true));
    }

    public void closePopUp(GameObject popup)
    {
        Debug.Log("close pop up");
        StartCoroutine(animPopUp(popup, false));
    }

    private IEnumerator animPopUp(GameObject popup, bool isOpening)
    {
        // t rises by 3 per second, so the fade takes about a third of a second; at 60 fps that is
        // about 20 frames. The scale tween runs for 0.4 seconds alongside it.
        float t = 0f;
        float alpha = 0f;

        // The popup needs children named BG, with a CanvasGroup, and PopUp; AntiSpamPanel is
        // optional and is shown while the animation runs.
        if (popup.transform.Find("AntiSpamPanel") != null)
        {
            popup.transform.Find("AntiSpamPanel").gameObject.SetActive(true);
        }
        popup.transform.Find("BG").GetComponent<CanvasGroup>().interactable = false;

        if (!isOpening)
        {
            alpha = 1f;
            iTween.ScaleTo(popup.transform.Find("PopUp").gameObject, iTween.Hash("x", 0, "y", 0, "z", 0, "time", .4, "easetype", iTween.EaseType.easeInBack));
        }
        else
        {
            // Opening starts from scale zero and only then activates the popup, so it never shows
            // at full size for a frame.
            popup.transform.Find("PopUp").localScale = Vector3.zero;
            popup.SetActive(true);
            iTween.ScaleTo(popup.transform.Find("PopUp").gameObject, iTween.Hash("x", 1, "y", 1, "z", 1, "time", .4, "easetype", iTween.EaseType.easeOutBack));
        }
        while (t < 1)
        {
            t += 3 * Time.deltaTime;
            if (isOpening)
            {
                alpha = Mathf.SmoothStep(0f, 1f, t);
            }
            else
            {
                alpha = Mathf.SmoothStep(1f, 0f, t);
            }
            popup.transform.Find("BG").GetComponent<CanvasGroup>().alpha = alpha;
            yield return true;
        }

        if (popup.transform.Find("AntiSpamPanel") != null)
        {
            popup.transform.Find("AntiSpamPanel").gameObject.SetActive(false);
        }
        popup.transform.Find("BG").GetComponent<CanvasGroup>().interactable = true;

        // Closing deactivates the popup only after the fade ends; an opened popup stays active.
        if (!isOpening)
        {
            popup.SetActive(false);
        }
        yield return true;
    }
    #endregion
}
