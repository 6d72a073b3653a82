/*
 * Runs a two-step shop tutorial: first it highlights the shop button, then the soft-currency chest
 * inside the shop. Each Launch method queues one TutoStepData, and StartStep shows the head of the
 * queue. StartStep clones the highlight target above a dimmed overlay and places the bubbles.
 * Clicking the clone calls EndStep, which unhooks the listeners, dequeues the step and advances
 * currentStep. After the chest step, the server is told the tutorial is done, and its callback
 * destroys the overlay and this object. The overlay is created once and reused between steps.
 */
using System.Collections;
using System.Collections.Generic;
using Com.LuisPedroFonseca.ProCamera2D;
using Renvevo;
using Renvevo.Api;
using UnityEngine;
using UnityEngine.UI;

public class TutoShop : MonoBehaviour
{
    public static TutoShop instance;
    public GameObject prefabItem;

    public enum Step
    {
        NONE,
        SHOP,
        CHEST
    }

    public bool displayingStep = false;
    public Step currentStep;
    public bool isInAnimDisplay = false;

    private List<TutoStepData> steps;
    private Transform parent;
    private GameObject step;
    private GameObject copy;

    private void Awake()
    {
        if (instance != null)
        {
            // Only the older component is destroyed, not its GameObject.
            DestroyImmediate(instance);
        }

        instance = this;
        steps = new List<TutoStepData>();
    }

    public void Init()
    {
        // Looks up the object named GUI, which CreateStepItem uses as the overlay's final parent.
        parent = GameObject.Find("GUI").transform;
    }

    #region Methods

    public void LaunchTuto()
    {
        // currentStep starts at NONE, so the first launch moves it to SHOP.
        currentStep++;

        List<BubbleTuto> bubbles = new List<BubbleTuto>();
        // The single bubble has zero size, an empty text and no arrow, and it is anchored under
        // the shop button through parentTransform.
        bubbles.Add(InitBubble(new Vector3(0, 0, 0), string.Empty, 0, 0, false, false, new Vector3(0, 0, 0), 0, new Vector2(0, 0), MainSceneGuiManager.instance.btnShop.transform));

        AddNewStep(true, MainSceneGuiManager.instance.btnShop, bubbles);

        // Clearing is safe because AddNewStep copied the bubbles into a list of its own.
        bubbles.Clear();

        StartStep();
    }

    public void LaunchTutoChest()
    {
        List<BubbleTuto> bubbles = new List<BubbleTuto>();
        // No step increment here. The EndStep call of the shop step already moved currentStep to
        // CHEST.
        bubbles.Add(InitBubble(new Vector3(0, 0, 0), string.Empty, 0, 0, false, false, new Vector3(0, 0, 0), 0, new Vector2(0, 0), Singleton<ShopManager>.Instance.Content.TextChestSoft.transform.parent));
        AddNewStep(true, Singleton<ShopManager>.Instance.Content.TextChestSoft.transform.parent.gameObject, bubbles);
        bubbles.Clear();

        StartStep();
    }

    private void EndTuto()
    {
        AbortTuto(true);
    }

    private void EndStep(bool needDestroy = false)
    {
        // steps[0] is the step on screen, so the queue must not be empty when this runs.
        TutoStepData currentData = steps[0];
        TutoStepItem item = step.GetComponent<TutoStepItem>();
        int bubbleCount = item.bubbles.Count;

        if (needDestroy)
        {
            Destroy(copy);
        }

        item.bgBtn.onClick.RemoveAllListeners();
        // The bubbles return to the container inactive and without listeners, ready for reuse by
        // the next step.
        for (int i = 0; i < bubbleCount; ++i)
        {
            item.bubbles[i].GetComponent<BubbleTutoItem>().panelBtn.onClick.RemoveAllListeners();
            item.bubbles[i].GetComponent<BubbleTutoItem>().okBtn.onClick.RemoveAllListeners();
            item.bubbles[i].transform.SetParent(item.bubbleContainer.transform);
            item.bubbles[i].SetActive(false);
        }

        steps.RemoveAt(0);

        // Each Launch method queues exactly one step, so the queue is empty here after every step,
        // and the next step waits for its own Launch call.
        if (steps.Count > 0 && currentData.goNextStep)
        {
            StartStep();
        }
        else
        {
            // Only the chest step reports completion and hides the overlay. After the shop step,
            // nothing else happens here.
            if (currentStep == Step.CHEST)
            {
                SendDone();
                displayingStep = false;
                step.SetActive(false);
            }
        }
        // Trace: after the shop step, SHOP becomes CHEST, so LaunchTutoChest runs its chest
        // branch. After the chest step, the value moves past the last enum member.
        currentStep++;
    }

    private void SendDone()
    {
        ApiConnection.UserTutorialNextStep(4, Done);
    }

    private void Done(object obj, int errorCode = -1)
    {
        AnalyticsCustom.sendEvent("Onboarding", "TutorialShopDone", string.Empty);
        EndTuto();
    }

    #endregion

    #region AddSteps

    private BubbleTuto InitBubble(Vector3 pos, string text, float w, float h, bool hasButton, bool hasArrow, Vector3 arrowPos, float arrowRot, Vector2 arrowSize, Transform parent = null)
    {
        return new BubbleTuto()
        {
            pos = pos,
            text = text,
            width = w,
            height = h,

            hasArrow = hasArrow,
            arrowPos = arrowPos,
            arrowRot = arrowRot,
            arrowSize = arrowSize,
            hasButton = hasButton,
            parentTransform = parent
        };
    }

    private void AddNewStep(bool goNextStep, GameObject target, List<BubbleTuto> bubbleList)
    {
        TutoStepData newStep = new TutoStepData();

        int count = bubbleList.Count;
        newStep.BubbleList = new List<BubbleTuto>();
        for (int i = 0; i < count; ++i)
        {
            newStep.BubbleList.Add(bubbleList[i]);
        }

        newStep.goNextStep = goNextStep;
        newStep.highlightTarget = target;

        steps.Add(newStep);
    }

    #endregion

    #region Prefab Management

    private GameObject CreateStepItem()
    {
        // The overlay is instantiated under GUI and then moved under the transform cached by Init.
        GameObject obj = Instantiate(prefabItem, GameObject.Find("GUI").transform);
        TutoStepItem item = obj.GetComponent<TutoStepItem>();
        obj.transform.SetParent(parent);

        item.popup.GetComponent<PopupQuitTuto>().InitBuild();
        item.quitBtn.gameObject.SetActive(false);

        Debug.Log(currentStep);
        // ControllerSystem keeps a reference to the overlay object.
        Singleton<ControllerSystem>.Instance.objShopTuto = obj;

        return obj;
    }

    private void StartStep()
    {
        displayingStep = true;

        if (step == null)
        {
            step = CreateStepItem();
        }
        else
        {
            step.SetActive(true);
        }

        RectTransform rectStep = step.GetComponent<RectTransform>();
        TutoStepData currentData = steps[0];
        TutoStepItem item = step.GetComponent<TutoStepItem>();

        // The sorting layer is applied after the end of the frame. TutoStepItem.Start sets the
        // same layer.
        StartCoroutine(WaitBeforeChangeCanvas());

        MainSceneGuiManager.instance.mainCamera.GetComponent<ProCamera2DPanAndZoom>().AllowPan = false;

        step.transform.localScale = Vector3.one;
        // Zero offsets with anchors from 0 to 1 stretch the overlay over its whole parent.
        rectStep.anchorMin = new Vector2(0, 0);
        rectStep.anchorMax = new Vector2(1, 1);
        rectStep.offsetMin = Vector2.zero;
        rectStep.offsetMax = Vector2.zero;

        int count = currentData.BubbleList.Count;
        item.bgBtn.GetComponent<Image>().color = new Color(0, 0, 0, 0.5f);

        if (currentData.highlightTarget != null)
        {
            // The clone is first parented under the real target so that it can pick up its layout.
            // The shop branch then moves it under the overlay.
            copy = Instantiate(currentData.highlightTarget);
            Button btn = copy.GetComponent<Button>();
            item.bubbles[0].transform.SetParent(step.transform);
            copy.transform.SetParent(currentData.highlightTarget.transform);
            // For the chest, the dim background is hidden and the overlay is detached from its
            // parent until WaitBeforeFocusChest resizes the clone. A click on the clone's child
            // named "Button" ends the step.
            if (currentStep == Step.CHEST)
            {
                item.bgBtn.gameObject.SetActive(false);
                step.transform.SetParent(null);
                StartCoroutine(WaitBeforeFocusChest());
                Singleton<ControllerSystem>.Instance.SetTutoChest(copy);
                copy.transform.Find("Button").GetComponent<Button>().onClick.AddListener(() => { EndStep(true); });
            }
            else
            {
                copy.transform.localScale = Vector3.one;
                copy.transform.localPosition = Vector3.zero;
                copy.GetComponent<RectTransform>().sizeDelta = currentData.highlightTarget.GetComponent<RectTransform>().sizeDelta;
                copy.transform.SetParent(step.transform);
                // The clone's BumpButton is replaced by a looping BumpAnim, so the highlighted
                // shop button keeps pulsing at speed 0.75.
                Destroy(copy.GetComponent<BumpButton>());
                BumpAnim bump = copy.AddComponent<BumpAnim>();
                bump.speed = 0.75f;
                bump.Play(true);
            }
            // Adding a Button when the clone has none makes sure a click on it can end the step.
            if (btn == null)
            {
                btn = copy.AddComponent<Button>();
            }
            btn.onClick.AddListener(() => { EndStep(true); });
        }

        for (int i = 0; i < count; ++i)
        {
            CreateBubble(item, currentData.BubbleList[i], i);
        }
    }

    private void CreateBubble(TutoStepItem tutoItem, BubbleTuto bubble, int index)
    {
        // The bubble at index i reuses the overlay's i-th bubble object, so the prefab needs at
        // least as many bubbles as the step lists.
        BubbleTutoItem cur = tutoItem.bubbles[index].GetComponent<BubbleTutoItem>();
        RectTransform rect = cur.panel.GetComponent<RectTransform>();
        tutoItem.bubbles[index].SetActive(true);

        if (bubble.parentTransform != null)
        {
            tutoItem.bubbles[index].transform.SetParent(bubble.parentTransform);
        }
        else
        {
            tutoItem.bubbles[index].transform.SetParent(tutoItem.bubbleContainer.transform);
        }
        tutoItem.bubbles[index].transform.localScale = Vector3.one;
        tutoItem.bubbles[index].transform.localPosition = bubble.pos;
        rect.sizeDelta = new Vector2(bubble.width, bubble.height);
        // Each bubble hides the quit popup, the OK button and the arrow, and shows only its text.
        tutoItem.popup.SetActive(false);
        cur.okBtn.gameObject.SetActive(false);
        cur.text.text = bubble.text;
        cur.arrow.gameObject.SetActive(false);
    }

    private void AbortTuto(object obj, int errorCode = -1)
    {
        // Restores the click-out closing that WaitBeforeFocusChest turned off, then destroys the
        // overlay with its bubbles and this tutorial object.
        PopUpCameraManager.instance.closeWhenClickOut = true;
        Singleton<ControllerSystem>.Instance.isInTutoShop = false;
        step.GetComponent<TutoStepItem>().Abort();
        Destroy(gameObject);
    }

    #endregion

    private IEnumerator WaitBeforeChangeCanvas()
    {
        yield return new WaitForEndOfFrame();
        step.GetComponent<Canvas>().sortingLayerName = "Loader";
    }

    private IEnumerator WaitBeforeFocusChest()
    {
        // The RectTransform is read before the one-second wait.
        RectTransform rect = copy.GetComponent<RectTransform>();
        Debug.Log("Is that true ?");
        PopUpCameraManager.instance.closeWhenClickOut = false;
        isInAnimDisplay = true;
        yield return new WaitForSeconds(1f);
        // After the wait, the routine stops when the clone was destroyed or the queue was emptied,
        // for example because the step ended during the delay.
        if (copy == null || steps.Count == 0)
        {
            yield break;
        }
        copy.transform.localScale = Vector3.one;
        copy.transform.localPosition = Vector3.zero;
        // Anchors from 0 to 1 with zero sizeDelta make the clone fill the target exactly.
        copy.transform.SetParent(steps[0].highlightTarget.transform);
        rect.anchorMin = Vector3.zero;
        rect.anchorMax = Vector3.one;
        rect.sizeDelta = Vector3.zero;
        rect.anchoredPosition = Vector3.zero;
        yield return new WaitForEndOfFrame();
        // SetParent keeps the world position by default, so the clone keeps the target's rect when
        // it moves under the overlay.
        copy.transform.SetParent(step.transform);
        step.GetComponent<TutoStepItem>().bgBtn.gameObject.SetActive(true);
    }
}
