/*
 * Runs a guided tutorial in the level editor as a queue of steps. Each step holds positioned text
 * bubbles and may also name a target object to highlight. The launch methods fill the queue
 * through InitBubble and AddNewStep, then call StartStep, which builds or reshows one overlay from
 * the prefab, clones the target above a dim background and lays out the bubbles of the head step.
 * Clicking the clone, an OK button or a transparent background calls EndStep, which strips the
 * listeners and removes the head step, then shows the next step or moves the phase on. The phase
 * in currentStep changes only in the server callback IncStep, and ending or quitting goes through
 * server calls that restore edit mode and destroy this object.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using I2.Loc;
using Renvevo;
using Renvevo.Api;
using Renvevo.Level;
using MaterialUI;

public class TutoCreateManager : MonoBehaviour {
    /// <summary>
    /// Each Awake replaces this with the newest instance and immediately destroys the previous
    /// component.
    /// </summary>
    public static TutoCreateManager   instance;
    public GameObject prefabItem;
    /// <summary>
    /// Set by StartStep; cleared when EndStep runs out of chained steps outside the Prog phase.
    /// </summary>
    public bool       displayingStep;
    /// <summary>
    /// Phase that LoadTutoAtStep resumes from. Only IncStep changes it, after the server answers a
    /// next-step request, so it still shows the old phase right after GoNextStep returns.
    /// </summary>
    public Step       currentStep;

    /// <summary>
    /// First-in first-out queue; index 0 is the step on screen and EndStep removes it.
    /// </summary>
    List<TutoStepData> steps;
    /// <summary>
    /// Assigned by Init; CreateStepItem moves every new overlay under it, so Init must run first.
    /// </summary>
    Transform   parent;
    /// <summary>
    /// The single overlay instance, reused for every step; StartStep creates it on first use.
    /// </summary>
    GameObject  step;
    /// <summary>
    /// Set by LaunchTutoEdit; starts the countdown of firstDelay in Update.
    /// </summary>
    bool        startDelay;
    float       firstDelay = 0.2f;
    /// <summary>
    /// EndStep returns at once until Update sets this, so clicks before the delay do nothing.
    /// </summary>
    bool        canProcess;
    /// <summary>
    /// Most recent clone of a highlight target, made by StartStep.
    /// </summary>
    GameObject  copy;
    /// <summary>
    /// Set by LoadLevel and read by SwitchToTutorialState.
    /// </summary>
    LevelData   levelToLaunch;
    /// <summary>
    /// Non-null after the first quit dialog, which keeps AskQuitTuto from building a second one.
    /// </summary>
    DialogAlert alert;

    /// <summary>
    /// IncStep advances by adding 1, so the declaration order is the phase order. ObjectStart
    /// shares the value of Object, giving None 0, Map 1, Level 2, Edit 3, EditEnd 4, Object 5,
    /// ObjectEnd 6, Play 7, Prog 8, Feedback 9, End 10.
    /// </summary>
    public enum Step {
        None,
        Map,
        Level,
        Edit,
        EditEnd,
        Object,
        ObjectStart = Object,
        ObjectEnd,
        Play,
        Prog,
        Feedback,
        End
    }

    public GameObject Copy { get { return copy; } }

    #region Init
    void Awake() {
        if (instance != null) {
            DestroyImmediate(instance);
        }
        instance = this;

        steps = new List<TutoStepData>();
    }

    /// <summary>
    /// Once 0.2 s have passed after LaunchTutoEdit, processing is enabled. The first EndStep
    /// removes the welcome step and, because it chains, shows the next one. The second EndStep
    /// removes that one as well and, with the queue empty, hides the overlay and requests a step
    /// increment. GoNextStep then requests another increment.
    /// </summary>
    void Update() {
        if (startDelay && !canProcess) {
            firstDelay -= Time.deltaTime;

            if (firstDelay <= 0) {
                canProcess = true;

                EndStep();
                EndStep(true);
                GoNextStep();
            }
        }
    }

    /// <summary>
    /// The resume logic waits 0.5 s inside LoadTutoAtStep before acting on currentStep.
    /// </summary>
    public void Init() {
        parent = GuiEditManager.Instance.gameObject.transform;

        StartCoroutine(LoadTutoAtStep());
    }

    /// <summary>
    /// Resets tutorial 1 on the server and puts the controller system into tutorial editing; the
    /// rest continues in CallbackResetTuto.
    /// </summary>
    public void DownloadLevelIfNecessary() {
        ApiConnection.UserTutorialReset(1, CallbackResetTuto);
        ControllerSystem.Instance.SetTutoEdit();
    }

    /// <summary>
    /// Sets the phase to None and then requests a next step, so IncStep moves it to Map. The
    /// tutorial level is downloaded only for AB test group 1, and the chain LoadLevel, LaunchLevel,
    /// LaunchTutoMap runs from there.
    /// </summary>
    void CallbackResetTuto(object obj, int errorCode = -1) {
        currentStep = Step.None;
        GoNextStep();

        Debug.Log("Create new level for tuto");

        if (Main.UserData.profile.ABTestingNumber == 1) {
            ApiConnection.LevelDownload(3, 1, LoadLevel);
        }
    }
    #endregion

    #region Popup Managment
    /// <summary>
    /// Queues one chaining step whose empty bubble and highlight are both the "Point" object. When
    /// StartStep shows it in the Map phase, it also switches the controller state.
    /// </summary>
    public void LaunchTutoMap() {
        List<BubbleTuto> bubbles = new List<BubbleTuto>();

        bubbles.Add(InitBubble(new Vector3(0, 0, 0), "", 0, 0, false, false, Vector3.zero, 0, Vector3.zero, GameObject.Find("Point").transform));
        AddNewStep(true, GameObject.Find("Point"), bubbles);

        // Clearing the list is harmless because AddNewStep copied its entries into the step's own
        // list.
        bubbles.Clear();

        StartStep();
    }

    /// <summary>
    /// Requests the next phase and queues a step that highlights the edit button. It does not call
    /// StartStep itself.
    /// </summary>
    public void LaunchTutoLevel() {
        List<BubbleTuto> bubbles = new List<BubbleTuto>();

        GoNextStep();
        bubbles.Add(InitBubble(new Vector3(0, 0, 0), "PLOP", 0, 0, false, false, Vector3.zero, 0, Vector3.zero,
			GameObject.Find("IlesCreate").GetComponent<CreateMenuManager>().bulleLevel.transform));
		                AddNewStep(true, GameObject.Find("IlesCreate").GetComponent<CreateMenuManager>().btnEdit, bubbles);

		bubbles.Clear();
    }

    /// <summary>
    /// The welcome step has an OK button and no target, so it shows a dark background. The second
    /// step highlights the NPC button with a bubble on the category buttons. startDelay is set
    /// after StartStep so that the Update countdown starts.
    /// </summary>
    public void LaunchTutoEdit(Transform parent) {
        List<BubbleTuto> bubbles = new List<BubbleTuto>();

        bubbles.Add(InitBubble(new Vector3(  0, 176, 0), LocalizationManager.GetTermTranslation("StartTuto"), 714, 198, true, false, Vector3.zero, 0, Vector3.zero));
        AddNewStep(true, null, bubbles);
        bubbles.Clear();

        bubbles.Add(InitBubble(new Vector3(628, 107, 0), LocalizationManager.GetTermTranslation("TutoCategories"), 1000, 300, false, true, new Vector3(-522, 0, 0), 90, new Vector2(100, 100), GameObject.Find("CategoryButtons").transform));
        AddNewStep(true, GameObject.Find("PnjBtn"), bubbles);

        bubbles.Clear();

        StartStep();
        startDelay = true;
    }

    /// <summary>
    /// A resumed tutorial may already be in the Object phase; otherwise the phase is advanced
    /// first.
    /// </summary>
    public void LaunchTutoObject(Transform parent) {
        if (currentStep != Step.Object) {
            GoNextStep();
        }

        StartCoroutine(WaitForThumbnail(parent));
    }

    public void LaunchTutoPlay() {
        List<BubbleTuto> bubbles = new List<BubbleTuto>();
        GameObject        btnPlay = GuiEditManager.Instance.btnGoToPlay;

        if (currentStep != Step.Play) {
            GoNextStep();
        }

        // The bubble is parented to the play button and the arrow is rotated 315 degrees toward
        // it.
        bubbles.Add(InitBubble(new Vector3(-236, -168, 0), LocalizationManager.GetTermTranslation("TutoPlay"), 302, 181, false, true, new Vector3(156, 105, 0), 315, new Vector2(75, 75), btnPlay.transform));
        AddNewStep(true, btnPlay, bubbles);
        bubbles.Clear();

        StartStep();
    }

    /// <summary>
    /// Queues six steps. The last one does not chain, so finishing it reaches the Prog branch of
    /// EndStep, which goes on to the feedback steps.
    /// </summary>
    public void LaunchTutoProg(Transform parent) {
        List<BubbleTuto> bubbles = new List<BubbleTuto>();
        // Needs a selected level object; the Prog case of LoadTutoAtStep selects an enemy first.
        GridTile       tileFromEnemy = GridManager.Instance.GridTileFromWorldPos(LevelEditor.LevelObjectInstance.obj.transform.position);

        if (currentStep != Step.Prog) {
            GoNextStep();
        }

        bubbles.Add(InitBubble(new Vector3(-184,     -5,         0),       LocalizationManager.GetTermTranslation("Move"),      200,  80, false, true, new Vector3(121, 0, 0),   270, new Vector2(50, 50), GuiEditManager.Instance.moveButton.transform));
        // The enemy's tile row picks the inspector bubble layout. For example, an enemy on row 5
        // puts the bubble below at (0,-105) with an upward arrow at rotation 0. Row 3 puts it to
        // the right at (184,-5) with the arrow at (-121,0) and rotation 90.
        if (tileFromEnemy.y >= 4) {
            bubbles.Add(InitBubble(new Vector3(0,        -105,         0),       LocalizationManager.GetTermTranslation("Inspect"),   200,  80, false, true, new Vector3(0, 50, 0),     0, new Vector2(50, 50), GuiEditManager.Instance.inspectorOpen.transform));
        } else {
            bubbles.Add(InitBubble(new Vector3(184,      -5,         0),       LocalizationManager.GetTermTranslation("Inspect"),   200,  80, false, true, new Vector3(-121, 0, 0),   90, new Vector2(50, 50), GuiEditManager.Instance.inspectorOpen.transform));
        }
        AddNewStep(true, null, bubbles);
        bubbles.Clear();

        bubbles.Add(InitBubble(new Vector3(0,        -105,         0),       LocalizationManager.GetTermTranslation("TutoInspect"),  400,  90, false, true, new Vector3(0, 50, 0),     0, new Vector2(50, 50), GuiEditManager.Instance.inspectorOpen.transform));
        AddNewStep(true, GuiEditManager.Instance.inspectorOpen, bubbles);
        bubbles.Clear();

        bubbles.Add(InitBubble(new Vector3(-334,      0,             0),        LocalizationManager.GetTermTranslation("TutoBlocs"),    300, 150, false, true, new Vector3(182, 0, 0),  270, new Vector2(75, 75), GuiEditManager.Instance.dock.transform));
        AddNewStep(true, null, bubbles);
        bubbles.Clear();

        bubbles.Add(InitBubble(new Vector3(-290,   -160,             0),        LocalizationManager.GetTermTranslation("TutoBlocType"),  300, 150, false, true, new Vector3(155, 80, 0), 315, new Vector2(75, 75), GuiEditManager.Instance.doc_categories.transform));
        AddNewStep(true, null, bubbles);
        bubbles.Clear();

        bubbles.Add(InitBubble(new Vector3(110,     -75,             0),        LocalizationManager.GetTermTranslation("TutoZoneCode"),  300, 150, false, false, Vector3.zero, 0, Vector2.zero, GuiEditManager.Instance.zoneCodeBlock.transform));
        AddNewStep(true, null, bubbles);
        bubbles.Clear();

        bubbles.Add(InitBubble(new Vector3(  0,   -220,            0),        LocalizationManager.GetTermTranslation("TutoValue"),    300, 150, false, true, new Vector3(0, 110, 0),   0, new Vector2(75, 75), GuiEditManager.Instance.values.transform));
        // Ends the chain, so EndStep falls through to the phase logic after this bubble.
        AddNewStep(false, null, bubbles);
        bubbles.Clear();

        StartStep();
    }

    /// <summary>
    /// The first bubble points at the "Feedback" object. The closing step has an OK button and does
    /// not chain, so ending it in the Feedback phase calls EndTuto.
    /// </summary>
    public void LaunchTutoFeedback() {
        List<BubbleTuto> bubbles = new List<BubbleTuto>();

        bubbles.Add(InitBubble(new Vector3(0,  231,         0),        LocalizationManager.GetTermTranslation("TutoFeedback"),    302,  146, false, true, new Vector3(174, 0, 0),   270, new Vector2(50, 50), GameObject.Find("Feedback").transform));
        AddNewStep(true, null, bubbles);
        bubbles.Clear();

        bubbles.Add(InitBubble(new Vector3(0,  0,           0),        LocalizationManager.GetTermTranslation("TutoEnd"),    714, 198, true, false, Vector3.zero, 0, Vector2.zero));
        AddNewStep(false, null, bubbles);
        bubbles.Clear();

        StartStep();
    }

    /// <summary>
    /// "Stay" resumes the pause popup and "QUIT" calls QuitTuto. The dialog is built only while
    /// alert is null.
    /// </summary>
    public void AskQuitTuto() {
        Debug.Log("Ask quit tuto edit");
        if (alert == null) {
            alert = DialogManager.ShowAlert(
                LocalizationManager.GetTermTranslation("TutoQuitDesc"),
                () => {
                    PopupPause.Instance.OnResume();
                },
                LocalizationManager.GetTermTranslation("Stay"),
                LocalizationManager.GetTermTranslation("TutoQuitTitle"), MaterialIconHelper.GetRandomIcon(),
                () => {
                    QuitTuto();
                },
                LocalizationManager.GetTermTranslation("QUIT")
            );

            // Sorting order 40 over 39 draws the dialog above its backdrop, the first child of the
            // dialog's parent.
            Canvas alertCanvas = alert.gameObject.GetComponent<Canvas>();
            alertCanvas.overrideSorting = true;
            alertCanvas.sortingOrder = 40;

            Canvas bg = alert.transform.parent.GetChild(0).gameObject.AddComponent<Canvas>();
            bg.overrideSorting = true;
            bg.sortingOrder = 39;

            // The chain of child indexes depends on the exact hierarchy of the alert prefab; if
            // that hierarchy changes, the wrong object is passed.
            ControllerSystem.Instance.SetAskQuitTuto(alert.transform.GetChild(1).GetChild(1).GetChild(2).GetChild(1).gameObject);

            // The backdrop's new nested canvas needs its own GraphicRaycaster to receive pointer
            // events.
            bg.gameObject.AddComponent<GraphicRaycaster>();
        }
    }

    /// <summary>
    /// The server abort leads to CallbackEndTuto. The analytics event carries the phase as an int;
    /// quitting during Prog, for example, sends 8.
    /// </summary>
    public void QuitTuto() {
        ApiConnection.UserTutorialAbort(1, CallbackEndTuto);

        ControllerSystem.Instance.isInTutoEdit = false;

        Dictionary<string, object> parameters = new Dictionary<string, object>();
        parameters["currentStep"] = ((int)currentStep);

        AnalyticsCustom.sendEvent("Tuto", "QuitTutoMission", string.Empty, -1, parameters);
    }

    /// <summary>
    /// Goes through AbortTuto, which may send one last next-step request before CallbackEndTuto.
    /// The tutorial flag is cleared at once, without waiting for the server.
    /// </summary>
    void EndTuto() {
        AbortTuto(true);

        ControllerSystem.Instance.isInTutoEdit = false;
    }


    /// <summary>
    /// Ends the head step. The overlay and its bubbles are reused, so every listener is removed
    /// here; otherwise a later step would still fire EndStep from old listeners.
    /// </summary>
    void EndStep(bool needDestroy = false) {
        if (!canProcess) {
            return;
        }

        TutoStepData data        = steps[0];
        TutoStepItem item        = step.GetComponent<TutoStepItem>();
        int              bubbleSize  = item.bubbles.Count;

        // In the Tutorial state, StartStep appends the highlight clone as the overlay's last
        // child, so this destroys that clone.
        if (needDestroy) {
            Destroy(item.transform.GetChild(item.transform.childCount - 1).gameObject);
        }

        item.bgBtn.onClick.RemoveAllListeners();
        for (int i = 0; i < bubbleSize; i++) {
            item.bubbles[i].GetComponent<BubbleTutoItem>().panelBtn.onClick.RemoveAllListeners();
            item.bubbles[i].GetComponent<BubbleTutoItem>().okBtn.onClick.RemoveAllListeners();
            // CreateBubble may have parented the bubble under a scene object, so it is moved back
            // into the container and hidden.
            item.bubbles[i].transform.SetParent(item.bubbleContainer.transform);
            item.bubbles[i].SetActive(false);
        }

        steps.RemoveAt(0);

        // The next queued step is shown only when the step just ended had goNextStep set.
        // Otherwise control falls to the phase logic.
        if (steps.Count > 0 && data.goNextStep) {
            StartStep();
        } else {
            // After EndTuto the code below still runs, so a request for the next step is sent as
            // well.
            if (currentStep == Step.Feedback) {
                EndTuto();
            }

            // The Prog phase leads straight into the feedback steps and leaves the overlay
            // visible.
            if (currentStep == Step.Prog) {
                GoNextStep();
                LaunchTutoFeedback();
            } else {
                GoNextStep();
                displayingStep = false;
                step.SetActive(false);

                // Gives back the camera pan and zoom that StartStep turned off in the Tutorial
                // state.
                LevelEditor.CameraEditInternal.PanEnabled = true;
                LevelEditor.CameraEditInternal.ZoomEnabled = true;
            }
        }
    }

    /// <summary>
    /// Asynchronous: currentStep changes only once IncStep runs.
    /// </summary>
    void GoNextStep() {
        ApiConnection.UserTutorialNextStep(1, IncStep);
    }

    /// <summary>
    /// Logs the phase being left, then adds 1; leaving Edit logs 3 and sets EditEnd (4). It runs
    /// regardless of errorCode.
    /// </summary>
    void IncStep(object obj, int errorCode = -1) {
        AnalyticsCustom.sendEvent("Onboarding", "TutorialStepPassed", string.Empty, (int)currentStep, null);

        currentStep = currentStep + 1;
    }
    #endregion

    #region Datas
    /// <summary>
    /// Keeps the downloaded tutorial level for SwitchToTutorialState and then loads all previews,
    /// whose callback is LaunchLevel.
    /// </summary>
    void LoadLevel(object dataFromServer, int errorCode = -1) {
        levelToLaunch = (LevelData)dataFromServer;
		ApiConnection.LevelLoadAllPreview(LaunchLevel);
    }
    #endregion

    #region Co
    /// <summary>
    /// Waits 0.5 s, then resumes at the saved phase. EditEnd and Object open the "IA" category;
    /// ObjectEnd and Play show the play step; Prog selects an enemy; Feedback shows the closing
    /// steps. Any other phase does nothing here.
    /// </summary>
    IEnumerator LoadTutoAtStep() {
        yield return new WaitForSeconds(0.5f);

        switch (currentStep) {
            case Step.EditEnd:
            case Step.Object:
                GuiEditManager.Instance.OnClickCategoryFromBtn("IA");
                break;
            case Step.ObjectEnd:
            case Step.Play:
                LaunchTutoPlay();
                break;
            case Step.Prog:
                GameObject rootEnemies = GameObject.Find("ROOT");
                // Scans the children of "ROOT" for the first one on the Enemies layer.
                for (int i = 0, l = rootEnemies.transform.childCount; i < l; ++i) {
                    if(rootEnemies.transform.GetChild(i).gameObject.layer == LayerMask.NameToLayer("Enemies")) {
                        LevelEditor.Select(rootEnemies.transform.GetChild(i).gameObject.GetComponent<Renvevo.Level.LevelEntity>().LevelObjectInstance);
                        // Leaves the loop only, so just the first enemy found is selected.
                        break;
                    }
                }
                break;
            case Step.Feedback: 
                LaunchTutoFeedback();
                break;
        }
    }

    /// <summary>
    /// Waits half a second, then queues and shows a step that highlights "p_HedgeBlob", with the
    /// bubble parented to the given transform.
    /// </summary>
    IEnumerator WaitForThumbnail(Transform parent) {
        List<BubbleTuto> bubbles = new List<BubbleTuto>();
        yield return new WaitForSeconds(0.5f);

        bubbles.Add(InitBubble(new Vector3(-475, -375, 0), LocalizationManager.GetTermTranslation("TutoThumbnail"), 1200, 300, false, true, new Vector3(0, 184, 0), 0, new Vector2(125, 125), parent));
        AddNewStep(true, GameObject.Find("p_HedgeBlob"), bubbles);
        bubbles.Clear();

        StartStep();
    }
    #endregion

    #region Create Step & Bubble
    /// <summary>
    /// Packs the layout values. A null parent makes CreateBubble use the overlay's bubble
    /// container.
    /// </summary>
    BubbleTuto InitBubble(Vector3 pos, string text, float w, float h, bool hasButton, bool hasArrow, Vector3 arrowPos, float arrowRot, Vector2 arrowSize, Transform parent = null) {
        return new BubbleTuto {
            pos           = pos,
            text          = text,
            width         = w,
            height        = h,
            hasArrow      = hasArrow,
            arrowPos      = arrowPos,
            arrowRot      = arrowRot,
            arrowSize     = arrowSize,
            hasButton     = hasButton,
            parentTransform = parent
        };
    }

    /// <summary>
    /// Copies the entries into a new list so the caller can clear and reuse its list. A null target
    /// means the step has no highlight.
    /// </summary>
    void AddNewStep(bool goNextStep, GameObject target, List<BubbleTuto> bubbleList) {
        TutoStepData data        = new TutoStepData();
        int             bubbleSize  = bubbleList.Count;

        data.BubbleList = new List<BubbleTuto>();
        for (int i = 0; i < bubbleSize; i++) {
            data.BubbleList.Add(bubbleList[i]);
        }
        data.goNextStep     = goNextStep;
        data.highlightTarget = target;

        steps.Add(data);
    }

    /// <summary>
    /// Instantiates under "Edit" in the Tutorial state or under "GUI" otherwise, and then moves the
    /// overlay under parent. Closing the popup hides it; in the EditEnd or ObjectEnd phase it hides
    /// the whole overlay too.
    /// </summary>
    GameObject CreateStepItem() {
        GameObject      newGo;
        if (Settings.state == Settings.State.Tutorial) {
            newGo = Instantiate(prefabItem, GameObject.Find("Edit").transform);
        }
        else {
            newGo = Instantiate(prefabItem, GameObject.Find("GUI").transform);
            
        }
        TutoStepItem item  = newGo.GetComponent<TutoStepItem>();
		item.quitBtn.onClick.AddListener(() => {
			AskQuitTuto();
		});

        newGo.transform.SetParent(parent);

        item.popup.GetComponent<PopupQuitTuto>().InitBuild();
        item.popup.GetComponent<GenericPopup>().close.onClick.AddListener(() => {
            item.popup.SetActive(false);

            if (currentStep == Step.EditEnd || currentStep == Step.ObjectEnd) {
                item.gameObject.SetActive(false);
            }
        });

        return newGo;
    }

    /// <summary>
    /// Shows steps[0]. It requires a non-empty queue and at least one bubble in that step, which
    /// are read without checks.
    /// </summary>
    void StartStep() {
        RectTransform   rectTransform;

        displayingStep      = true;

        if (step == null) {
            step = CreateStepItem();
        } else {
            step.SetActive(true);
        }

        // Outside the Tutorial state the overlay canvas is switched to world space one frame
        // later.
        if (Settings.state != Settings.State.Tutorial) {
            StartCoroutine(WaitBeforeChangeCanvas());
        }

        rectTransform = step.GetComponent<RectTransform>();
        TutoStepData    data        = steps[0];
        TutoStepItem    item        = step.GetComponent<TutoStepItem>();

        if (Settings.state == Settings.State.Tutorial) {
            LevelEditor.CameraEditInternal.PanEnabled = false;
            LevelEditor.CameraEditInternal.ZoomEnabled = false;
        }

        // Stretches the overlay to fill its parent exactly.
        step.transform.localScale   = Vector3.one;
        rectTransform.anchorMin     = new Vector2(0, 0);
        rectTransform.anchorMax     = new Vector2(1, 1);
        rectTransform.offsetMin     = Vector2.zero;
        rectTransform.offsetMax     = Vector2.zero;

        int             bubbleSize  = data.BubbleList.Count;

        // A step with no target whose first bubble has no OK button gets a fully transparent
        // background, and clicking it ends the step. The feedback bubble is such a case. Any other
        // step gets a half-dark background with no dismiss listener, so it ends through the clone
        // or the OK button.
        if (data.highlightTarget == null && !data.BubbleList[0].hasButton) {
            item.bgBtn.GetComponent<Image>().color = new Color(0, 0, 0, 0);
            item.bgBtn.onClick.AddListener(() => {
                EndStep();
            });
        }else {
            item.bgBtn.GetComponent<Image>().color = new Color(0, 0, 0, 0.5f);
            if (data.highlightTarget != null) {
                // The clone is drawn above the dim layer in place of the target; clicking it ends
                // the step and destroys the clone.
                copy                                = Instantiate(data.highlightTarget);
                Button              copyBtnComponent  = copy.GetComponent<Button>();

                item.bubbles[0].transform.SetParent(step.transform);
                // Parenting the clone to the target and zeroing its local position puts it on the
                // target. The later SetParent to the overlay keeps that world position.
                copy.transform.SetParent(data.highlightTarget.transform);
                copy.transform.localScale = Vector3.one;
                copy.transform.localPosition = Vector3.zero;
		        if (Settings.state == Settings.State.Tutorial) {
                    copy.GetComponent<RectTransform>().sizeDelta = data.highlightTarget.GetComponent<RectTransform>().sizeDelta;
                    copy.transform.SetParent(step.transform);
                } else {
                    // Outside the Tutorial state the target is treated as a sprite, drawn on
                    // ContextualMenu at order 30, and the clone takes over its level data.
                    SpriteRenderer sr = copy.GetComponent<SpriteRenderer>();
                    sr.size = data.highlightTarget.GetComponent<SpriteRenderer>().size;
                    sr.sortingLayerName = "ContextualMenu";
                    sr.sortingOrder = 30;

                    if (copy.GetComponent<LevelElement>() != null) {
                        copy.GetComponent<LevelElement>().levelData = data.highlightTarget.GetComponent<LevelElement>().levelData;
                    }
                }

                if (copyBtnComponent == null) {
                    copyBtnComponent = copy.AddComponent<Button>();
                }

                // Explicit navigation with no targets means keyboard or controller moves from the
                // clone lead nowhere.
                Navigation nav;
                nav = new Navigation();
                nav.mode = Navigation.Mode.Explicit;
                copyBtnComponent.navigation = nav;

                copyBtnComponent.onClick.AddListener(() => {
                    EndStep(true);
                });

                // Finds the level object whose readableName equals the target name without its
                // first two characters; "p_HedgeBlob" gives "HedgeBlob". A click then selects that
                // object's thumbnail.
                if (currentStep == Step.Object) {
                    int i;
                    int l = LevelManager.LevelObjectCur.Count;

                    for (i = 0; i < l; ++i) {
                        if (LevelManager.LevelObjectCur[i].readableName.CompareTo(data.highlightTarget.name.Remove(0, 2)) == 0) {
                            break;
                        }
                    }

                    copyBtnComponent.onClick.AddListener(() => {
                        LevelEditor.ThumbnailSelect(LevelManager.LevelObjectCur[i], null, null, 0f, 0f);
                    });
                } else if (currentStep == Step.Map) {
                    ControllerSystem.Instance.ChangeState(ControllerSystem.State.TutoEdit, false);
                }
            }
        }

        // Bubble i uses the prefab's bubble i, so a step needs no more bubbles than the prefab
        // holds.
        if (Settings.state == Settings.State.Tutorial) {
            for (int i = 0; i < bubbleSize; i++) {
                CreateBubble(item, data.BubbleList[i], i);
            }
        }
        else {
            item.bubbles[0].SetActive(false);
        }

    }

    /// <summary>
    /// Positions one prefab bubble under its parent and applies its size, text, arrow and buttons.
    /// </summary>
    void CreateBubble(TutoStepItem tutoItem, BubbleTuto bubble, int index) {
        BubbleTutoItem  itemBehaviour = tutoItem.bubbles[index].GetComponent<BubbleTutoItem>();
        RectTransform      panel         = itemBehaviour.panel.GetComponent<RectTransform>();
        RectTransform      arrow         = itemBehaviour.arrow.GetComponent<RectTransform>();

        tutoItem.bubbles[index].SetActive(true);

        if (bubble.parentTransform != null) {
            tutoItem.bubbles[index].transform.SetParent(bubble.parentTransform);
        } else {
            tutoItem.bubbles[index].transform.SetParent(tutoItem.bubbleContainer.transform);
        }
        tutoItem.bubbles[index].transform.localScale           = Vector3.one;
        tutoItem.bubbles[index].transform.localPosition        = bubble.pos;

        panel.sizeDelta             = new Vector2(bubble.width, bubble.height);
        tutoItem.popup.SetActive(false);

        itemBehaviour.okBtn.gameObject.SetActive(bubble.hasButton);
        itemBehaviour.text.text         = bubble.text;

        itemBehaviour.arrow.gameObject.SetActive(bubble.hasArrow);
        itemBehaviour.arrow.localPosition        = bubble.arrowPos;
        arrow.sizeDelta             = bubble.arrowSize;
        itemBehaviour.arrow.localEulerAngles     = new Vector3(0, 0, bubble.arrowRot);

        // The OK button always ends the step, but it is shown only when hasButton is set.
        itemBehaviour.okBtn.onClick.AddListener(() => {
            EndStep();
        });

        // The bubble panel is also clickable only on the transparent background chosen in
        // StartStep.
        if (tutoItem.bgBtn.GetComponent<Image>().color.a == 0) {
            itemBehaviour.panelBtn.onClick.AddListener(() => {
                EndStep();
            });
        }

        // The sorting layers are set one frame later, after the bubble is active and parented.
        StartCoroutine(WaitBeforeSetLayer(itemBehaviour));
    }

    IEnumerator WaitBeforeSetLayer(BubbleTutoItem newItem) {
        yield return new WaitForEndOfFrame();

        step.GetComponent<Canvas>().sortingLayerName                 = "ContextualMenu";
        newItem.GetComponent<Canvas>().sortingLayerName     = "ContextualMenu";
    }
    #endregion

    #region Launch & Abort Game
    /// <summary>
    /// Hides the loader and, when data came back, replaces the user's level list. The map tutorial
    /// starts only if the create menu exists.
    /// </summary>
    void LaunchLevel(object dataFromServer, int errorCode = -1) {
		Loader.Disable();
        if (dataFromServer != null) Main.UserData.levelData = (List<LevelData>)dataFromServer;

        if (CreateMenuManager.instance != null) {
            CreateMenuManager.instance.AllocateGames();
            LaunchTutoMap();
        }
    }

    /// <summary>
    /// Below 10, for example at 9, one more next-step request is sent before ending. At 10 or more
    /// the tutorial ends directly.
    /// </summary>
    void AbortTuto(object obj, int errorCode = -1) {
        if (Main.UserData.profile.editTutorialStep < 10) {
            ApiConnection.UserTutorialNextStep(1, CallbackEndTuto);
        } else {
            CallbackEndTuto(null);
        }
    }

    /// <summary>
    /// Returns to edit mode, re-enables the camera behaviour and aborts the overlay, so step must
    /// already exist. It then requests the achievement.
    /// </summary>
    void CallbackEndTuto(object obj, int errorCode = -1) {
        Settings.state = Settings.State.Edit;
        MainManager.instance.cameraEdit.GetComponent<CameraBehaviour>().enabled = true;
        step.GetComponent<TutoStepItem>().Abort();

        ApiConnection.UserAchieve(1, 2, CallbackAchieve);
    }

    /// <summary>
    /// Opens the current chest with the reward when the server returned one, locks camera pan and
    /// zoom, and destroys this manager.
    /// </summary>
    void CallbackAchieve(object val_dataFromServer, int errorCode = -1) {
        PopUpCameraManager.instance.closeWhenClickOut = false;
        if (val_dataFromServer != null) {
            Debug.Log(val_dataFromServer.ToString());
            ShopManager.Instance.chestPopup.OpenCurrentChest(val_dataFromServer);
        }

        LevelEditor.CameraEditInternal.PanEnabled = false;
        LevelEditor.CameraEditInternal.ZoomEnabled = false;

        Destroy(gameObject);
    }
    #endregion

    /// <summary>
    /// Waits one frame, then turns the overlay into a world-space canvas on ContextualMenu, centred
    /// on its parent.
    /// </summary>
    IEnumerator WaitBeforeChangeCanvas() {
        yield return new WaitForEndOfFrame();

        step.GetComponent<Canvas>().renderMode = RenderMode.WorldSpace;
        step.GetComponent<Canvas>().sortingLayerName = "ContextualMenu";
        step.transform.localPosition = Vector3.zero;
    }

    /// <summary>
    /// Needs LoadLevel to have stored a level. If none was stored, it logs an error and destroys
    /// this manager.
    /// </summary>
    public void SwitchToTutorialState() {
        if (levelToLaunch != null) {
            Settings.levelData = levelToLaunch;
            Main.Tutorial(levelToLaunch.iD);
        }
        else {
            Debug.LogError("LAUNCH TUTORIAL FAIL => Server sending null instead of correct LevelData for IdLevelData = 3");

            Destroy(gameObject);
        }
    }
}
