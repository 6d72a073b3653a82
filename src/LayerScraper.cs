/*
 * Scans every loaded scene's hierarchy into allObjects. From there it either keeps a running
 * per-layer inventory and activity record, or, on inspector toggles, edits UI Text and Image
 * components in bulk. At runtime Start picks one coroutine: IntervalUpdate periodically rescans
 * and plots the object count on curve, while ActivityTrackUpdate records which objects have been
 * seen active. In the editor, OnValidate treats boolean fields as one-shot buttons, each running a
 * fixed sequence: GettAllObjects first, then collectors that fill the private lists, then a step
 * that changes raycast targets, rich text or materials from those lists. Most methods read these
 * shared lists instead of taking parameters, so each collector must run after the scan it depends
 * on.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class LayerScraper : MonoBehaviour
{
    #region [m-Structures]

    /// <summary>
    /// One entry per layer found in a scan; layer holds the layer index converted to a LayerMask,
    /// so its int value equals the index rather than a bit mask, and INFO is rewritten by
    /// UpdateDetailsInfo.
    /// </summary>
    [System.Serializable]
    public struct LayerDetails
    {
        [HideInInspector] public string INFO;
        [HideInInspector] public LayerMask layer;
        /// <summary>
        /// Being a reference inside a struct, this list is shared by every copy of the entry, which
        /// is what lets FillLayerDetailWithObjs add objects through a local copy.
        /// </summary>
        public List<GameObject> objectInLayer;
    }
    /// <summary>
    /// ObjectActivity[0] gathers objects seen active at least once and ObjectActivity[1] objects
    /// seen only inactive so far; see ActivityUpdater.
    /// </summary>
    [System.Serializable]
    public struct Activity
    {
        [HideInInspector] public string INFO;
        /// <summary>
        /// Not created by the field initializer; Start allocates both sets, and only on the
        /// activity-tracking path.
        /// </summary>
        public HashSet<GameObject> objects;
    }
    #endregion

    #region [m-Fields]

    [Header("LAYER SCRAPER")]
    public bool autoUpdate = true;
    /// <summary>
    /// Seconds waited between passes of either coroutine; the curve's x value does not follow it
    /// and advances by 0.1 per pass.
    /// </summary>
    public float autoFrequency = 5;
    public bool trackObjectActivity = false;
    public bool clearList = false;

    [Header("TXT & IMG Material")]
    public bool fromEditMode = true;
    public bool setDefaultMaterial = false;
    public Material defaultMaterial;
    /// <summary>
    /// SetMaterial switches only images and texts already using the shader of defaultMaterial or
    /// newMaterial, and puts defaultMaterial on anything under a ScrollRect or Mask.
    /// </summary>
    public bool setNewMaterial = false;
    public Material newMaterial;

    [Header("RAYCAST TARGET & RICH TXT")]
    public bool optimizeTexts;

    [Header("IMG RAYCAST TARGET")]
    public bool optimizeImgRaycastTarget;


    [Space(20)]
    [Header("RESULT")]
    public AnimationCurve curve = new AnimationCurve();
    public Activity[] ObjectActivity = new Activity[2];
    public List<LayerDetails> layerDetailList;

    List<Scene> allScene = new List<Scene>();
    List<GameObject> allObjects = new List<GameObject>();
    List<Image> realIMAGE = new List<Image>();
    /// <summary>
    /// Texts whose exact type is Text; subclasses of Text go to falseTEXT.
    /// </summary>
    List<Text> realTEXT = new List<Text>();
    List<Text> falseTEXT = new List<Text>();


    /// <summary>
    /// Images that keep raycastTarget on: a Button's images and its children's, target graphics of
    /// the other controls, and everything under a ScrollRect.
    /// </summary>
    HashSet<Image> graphicTarget = new HashSet<Image>();
    /// <summary>
    /// Complement of graphicTarget within realIMAGE, filled by GetAllImageNotGraphicTarget.
    /// </summary>
    List<Image> imgNotTargetGraphic = new List<Image>();

    List<Image> imgOfScrollRect = new List<Image>();
    List<Image> imgOfMask = new List<Image>();
    List<Text> txtOfScrollRect = new List<Text>();
    List<Text> txtOfMask = new List<Text>();
    

    /// <summary>
    /// Latest scan result read by FillLayerDetailWithObjs; set only in EndOfFrameInitAllObj.
    /// </summary>
    GameObject[] currentAllObjSelection;
    GameObject[] currentRootObjs;

    /// <summary>
    /// X position of the next curve key, advanced in IntervalUpdate.
    /// </summary>
    float time;

    #endregion

    #region [m-Behaviors

    /// <summary>
    /// Each action toggle is cleared before its work so it acts as a one-shot button in the
    /// inspector. The calls inside each block must keep their order: every collector reads
    /// allObjects as filled by GettAllObjects, and SetMaterial or the optimizers read the
    /// collectors' lists.
    /// </summary>
    private void OnValidate()
    {
        if (clearList){
            clearList = false;
            layerDetailList.Clear();
        }
        if (optimizeTexts) {
            optimizeTexts = false;
            // Passing true scans only the scenes SceneManager lists and leaves this object where
            // it is.
            GettAllObjects(true);
            GetAllTexts();
            OptimizeTexts();
        }
        if (setDefaultMaterial)
        {
            setDefaultMaterial = false;

            if (!fromEditMode)
            {
                DontDestroyOnLoad(gameObject);
                allScene.Add(gameObject.scene);
            }
            GettAllObjects(fromEditMode);
            GetAllTexts();
            GetAllImage();
            GetAllScrollRectImage();
            GetAllMaskImage();
            GetAllScrollRectText();
            GetAllMaskText();
            // With mat1 equal to defaultMaterial both branches of SetMaterial assign
            // defaultMaterial, so every matching image and text reverts.
            SetMaterial(defaultMaterial, newMaterial);
        }
        if (setNewMaterial)
        {
            setNewMaterial = false;

            if (!fromEditMode)
            {
                DontDestroyOnLoad(gameObject);
                allScene.Add(gameObject.scene);
            }
            GettAllObjects(fromEditMode);
            GetAllTexts();
            GetAllImage();
            GetAllScrollRectImage();
            GetAllScrollRectText();
            GetAllMaskText();
            GetAllMaskImage();
            // Arguments swapped: matching items outside any ScrollRect or Mask get newMaterial,
            // while those inside get defaultMaterial.
            SetMaterial(newMaterial, defaultMaterial);
        }
        if (optimizeImgRaycastTarget)
        {
            optimizeImgRaycastTarget = false;
            GettAllObjects(true);
            GetAllImage();

            // Cleared here because the control collectors below only add to the set and never
            // reset it.
            graphicTarget.Clear();

            GetAllButtonsTargetImages();
            GetAllDropDownTargetImages();
            GetAllInputFieldTargetImages();
            GetAllSliderTargetImages();

            GetAllScrollBarTargetImages();
            GetAllToggleTargetImages();
            GetAllScrollRectImage();
            // Images under a ScrollRect join the protected set as well.
            graphicTarget.UnionWith(imgOfScrollRect);

            // The complement can only be taken once the set is complete; every image outside it
            // then loses raycastTarget, and nothing here turns it back on.
            GetAllImageNotGraphicTarget();
            OptimizeImageNotBtnTarget();
        }
    }

    /// <summary>
    /// autoUpdate takes precedence over trackObjectActivity; the activity sets are allocated only
    /// on the second path, and ActivityUpdater needs them.
    /// </summary>
    private void Start()
    {
        if(autoUpdate)
            StartCoroutine(IntervalUpdate());
        else if (trackObjectActivity)
        {
            ObjectActivity[0].objects = new HashSet<GameObject>();
            ObjectActivity[1].objects = new HashSet<GameObject>();

            StartCoroutine(ActivityTrackUpdate());
        }
    }

    /// <summary>
    /// Adds each scanned object to the entry for its layer, creating the entry when none matches.
    /// It works on a struct copy, which is enough because objectInLayer is shared: a new entry is
    /// appended to layerDetailList before the object is added, yet the object still shows in the
    /// stored entry. Contains stops an object being listed twice across scans; entries are only
    /// ever added to.
    /// </summary>
    void FillLayerDetailWithObjs()
    {
        for (int i = 0; i < currentAllObjSelection.Length; i++)
        {
            bool containsLayer = false;
            LayerDetails ld;
            ld = new LayerDetails();
            ld.objectInLayer = new List<GameObject>();
            for (int j = 0; j < layerDetailList.Count; j++)
            {
                // The cast yields the stored value, which is the layer index written by the branch
                // below, so index is compared with index.
                if (currentAllObjSelection[i].layer == (int)layerDetailList[j].layer)
                {
                    containsLayer = true;
                    ld = layerDetailList[j];
                    break;
                }
            }
            if (!containsLayer)
            {
                ld.layer = currentAllObjSelection[i].layer;
                layerDetailList.Add(ld);
            }

            if (!ld.objectInLayer.Contains(currentAllObjSelection[i]))
            {
                ld.objectInLayer.Add(currentAllObjSelection[i]);
            }
        }
    }

    /// <summary>
    /// LayerDetails is a struct, so the edited copy must be written back for INFO to change.
    /// Example: five objects on layer 0 give "Default =&gt; 5".
    /// </summary>
    void UpdateDetailsInfo()
    {
        for (int i = 0; i < layerDetailList.Count; i++)
        {
            LayerDetails ld = layerDetailList[i];
            ld.INFO = LayerMask.LayerToName(layerDetailList[i].layer) + " => " + layerDetailList[i].objectInLayer.Count;
            layerDetailList[i] = ld;
        }
    }

    /// <summary>
    /// Waits for the end of the frame, rescans all scenes with the DontDestroyOnLoad scene
    /// included, then refreshes the layer inventory and its labels.
    /// </summary>
    IEnumerator EndOfFrameInitAllObj()
    {
        yield return new WaitForEndOfFrame();

        currentAllObjSelection = GettAllObjects(false);

        FillLayerDetailWithObjs();
        UpdateDetailsInfo();
    }

    /// <summary>
    /// Repeats every autoFrequency seconds by starting a fresh copy of itself instead of looping;
    /// the chain ends when this behaviour's coroutines stop, as on disable or destroy.
    /// </summary>
    IEnumerator IntervalUpdate()
    {
        yield return new WaitForEndOfFrame();
        StartCoroutine(EndOfFrameInitAllObj());
        // The scan started above first waits for its own end of frame, so this key records the
        // count left by the previous scan; on the first pass that is zero.
        curve.AddKey(time, allObjects.Count);

        yield return new WaitForSeconds(autoFrequency); 
        // Example: with autoFrequency 5, keys land at x 0, 0.1, 0.2 while real time moves about 5
        // seconds between them.
        time += 0.1f;
        StartCoroutine(IntervalUpdate());
    }

    IEnumerator ActivityTrackUpdate()
    {
        yield return new WaitForEndOfFrame();
        
        // Scans only while allObjects is empty and otherwise reuses the existing list, so objects
        // created later are not tracked.
        if (allObjects.Count == 0)
        {
            // This scan completes at a later end of frame, so ActivityUpdater below still sees the
            // old list on this pass.
            StartCoroutine(EndOfFrameInitAllObj());
        }
        
        ActivityUpdater();
        
        yield return new WaitForSeconds(autoFrequency);
        StartCoroutine(ActivityTrackUpdate());
    }

    #endregion

    #region [m-Functions]

    /// <summary>
    /// Get all the objetcs.
    /// </summary>
    GameObject[] GettAllObjects(bool fromEditor)
    {
        // Rebuilds allScene and allObjects from scratch on each call and returns an array copy.
        // Each root hierarchy is walked twice, inactive objects included: the first pass keeps
        // objects whose Transform is not a RectTransform, the second adds the RectTransform ones.
        // Every object therefore appears once per scan, with UI objects after the others from the
        // same root.
        allObjects.Clear();
        allScene.Clear();

        Component[] transObj;
        Component[] rectTransObj;

        for (int i = 0; i < SceneManager.sceneCount; i++)
        {
            allScene.Add(SceneManager.GetSceneAt(i));
        }
        // Moving this object into the DontDestroyOnLoad scene lets that scene be scanned through
        // its own root objects.
        if (!fromEditor)
        {
            DontDestroyOnLoad(gameObject);
            allScene.Add(gameObject.scene);
        }

        for (int i = 0; i < allScene.Count; i++)
        {
            GameObject[] rootObj = allScene[i].GetRootGameObjects();
            for (int j = 0; j < rootObj.Length; j++)
            {
                transObj = rootObj[j].transform.GetComponentsInChildren(typeof(Transform), true);
                rectTransObj = rootObj[j].transform.GetComponentsInChildren(typeof(RectTransform), true);

                for (int k = 0; k < transObj.Length; k++)
                {
                    if (!(transObj[k] is RectTransform))
                        allObjects.Add(transObj[k].gameObject);
                }
                for (int l = 0; l < rectTransObj.Length; l++)
                {
                    allObjects.Add(rectTransObj[l].gameObject);
                }
            }
        }
        return allObjects.ToArray();
    }

    #region [m-Texts]
    /// <summary>
    /// Splits each Text found into exact-type Text and subclasses of Text, judged by GetType; only
    /// the Text that GetComponent returns on each object is looked at.
    /// </summary>
    void GetAllTexts()
    {
        realTEXT.Clear();
        falseTEXT.Clear();

        for (int i = 0; i < allObjects.Count; i++)
        {
            Text txt = allObjects[i].GetComponent<Text>();
            if (txt != null)
            {
                if (txt.GetType() == typeof(Text))
                {
                    realTEXT.Add(txt);
                }
                else
                {
                    falseTEXT.Add(txt);
                }
            }
        }
    }

    /// <summary>
    /// Exact Text components lose rich text and raycast targeting, while subclasses of Text are set
    /// to both on, so repeated runs give the same result.
    /// </summary>
    void OptimizeTexts()
    {
        for (int i = 0; i < realTEXT.Count; i++)
        {
            realTEXT[i].supportRichText = false;
            realTEXT[i].raycastTarget = false;
        }
        
        for (int i = 0; i < falseTEXT.Count; i++)
        {
            falseTEXT[i].supportRichText = true;
            falseTEXT[i].raycastTarget = true;
        }
    }
    #endregion

    #region [m-Images]
    /// <summary>
    /// Keeps only components whose type is exactly Image, leaving out subclasses.
    /// </summary>
    void GetAllImage()
    {
        realIMAGE.Clear();
        for (int i = 0; i < allObjects.Count; i++)
        {
            Image img = allObjects[i].GetComponent<Image>();
            if (img != null && img.GetType() == typeof(Image))
            {
                realIMAGE.Add(img);
            }
        }
    }
    /// <summary>
    /// Protects a Button's own Image and every exact Image below it, inactive ones included;
    /// subclasses of Button are skipped by the exact type check.
    /// </summary>
    void GetAllButtonsTargetImages()
    {
        for (int i = 0; i < allObjects.Count; i++)
        {
            Button buttons = allObjects[i].GetComponent<Button>();
            if (buttons != null && buttons.GetType() == typeof(Button))
            {
                if (buttons.GetComponent<Image>() != null)
                {
                    graphicTarget.Add(buttons.GetComponent<Image>());
                }

                Component[] im = buttons.transform.GetComponentsInChildren(typeof(Transform), true);
                for (int j = 0; j < im.Length; j++)
                {
                    Image img = im[j].GetComponent<Image>();
                    if (img != null && img.GetType() == typeof(Image))
                    {
                        graphicTarget.Add(img);
                    }
                }
            }
        }
    }
    /// <summary>
    /// Adds whatever Image sits on the object of the control's targetGraphic; the dropdown, toggle,
    /// slider and scrollbar collectors below follow the same pattern.
    /// </summary>
    void GetAllInputFieldTargetImages()
    {
        for (int i = 0; i < allObjects.Count; i++)
        {
            InputField ipf = allObjects[i].GetComponent<InputField>();
            if (ipf != null && ipf.GetType() == typeof(InputField) && ipf.targetGraphic != null && ipf.targetGraphic.gameObject != null)
            {
                graphicTarget.Add(ipf.targetGraphic.gameObject.GetComponent<Image>());
            }

            
        }
    }
    void GetAllDropDownTargetImages()
    {
        for (int i = 0; i < allObjects.Count; i++)
        {
            Dropdown dd = allObjects[i].GetComponent<Dropdown>();
            if (dd != null && dd.GetType() == typeof(Dropdown) && dd.targetGraphic != null && dd.targetGraphic.gameObject != null)
            {
                graphicTarget.Add(dd.targetGraphic.gameObject.GetComponent<Image>());
            }
        }
    }
    void GetAllToggleTargetImages()
    {
        for (int i = 0; i < allObjects.Count; i++)
        {
            Toggle tog = allObjects[i].GetComponent<Toggle>();
            if (tog != null && tog.GetType() == typeof(Toggle) && tog.targetGraphic != null && tog.targetGraphic.gameObject != null)
            {
                graphicTarget.Add(tog.targetGraphic.gameObject.GetComponent<Image>());
            }
        }
    }
    void GetAllSliderTargetImages()
    {
        for (int i = 0; i < allObjects.Count; i++)
        {
            Slider sld = allObjects[i].GetComponent<Slider>();
            if (sld != null && sld.GetType() == typeof(Slider) && sld.targetGraphic != null && sld.targetGraphic.gameObject != null)
            {
                graphicTarget.Add(sld.targetGraphic.gameObject.GetComponent<Image>());
            }
        }
    }
    void GetAllScrollBarTargetImages()
    {
        for (int i = 0; i < allObjects.Count; i++)
        {
            Scrollbar scr = allObjects[i].GetComponent<Scrollbar>();
            if (scr != null && scr.GetType() == typeof(Scrollbar) && scr.targetGraphic != null && scr.targetGraphic.gameObject != null)
            {
                graphicTarget.Add(scr.targetGraphic.gameObject.GetComponent<Image>());
            }
        }
    }
    /// <summary>
    /// Collects the ScrollRect object's Image, then every exact Image in its subtree, which
    /// includes the root again; the list feeds both raycast protection and SetMaterial.
    /// </summary>
    void GetAllScrollRectImage()
    {
        imgOfScrollRect.Clear();
        for (int i = 0; i < allObjects.Count; i++)
        {
            ScrollRect scr = allObjects[i].GetComponent<ScrollRect>();
            if (scr != null && scr.GetType() == typeof(ScrollRect))
            {
                imgOfScrollRect.Add(scr.GetComponent<Image>());

                Component[] im = scr.transform.GetComponentsInChildren(typeof(Transform), true);
                for (int j = 0; j < im.Length; j++)
                {
                    Image img = im[j].GetComponent<Image>();
                    if (img != null && img.GetType() == typeof(Image))
                    {
                        imgOfScrollRect.Add(img);
                    }
                }
            }
        }
    }
    /// <summary>
    /// Text counterpart of GetAllScrollRectImage; the root's Text is added before the subtree walk,
    /// which visits the root again.
    /// </summary>
    void GetAllScrollRectText()
    {
        txtOfScrollRect.Clear();
        for (int i = 0; i < allObjects.Count; i++)
        {
            ScrollRect scr = allObjects[i].GetComponent<ScrollRect>();
            if (scr != null && scr.GetType() == typeof(ScrollRect))
            {
                if (scr.GetComponent<Text>() != null)
                {
                    txtOfScrollRect.Add(scr.GetComponent<Text>());
                }

                Component[] im = scr.transform.GetComponentsInChildren(typeof(Transform), true);
                for (int j = 0; j < im.Length; j++)
                {
                    Text txt = im[j].GetComponent<Text>();
                    if (txt != null && txt.GetType() == typeof(Text))
                    {
                        txtOfScrollRect.Add(txt);
                    }
                }
            }
        }
    }
    /// <summary>
    /// Same collection for Mask components, read only by SetMaterial.
    /// </summary>
    void GetAllMaskImage()
    {
        imgOfMask.Clear();
        for (int i = 0; i < allObjects.Count; i++)
        {
            Mask mask = allObjects[i].GetComponent<Mask>();
            if (mask != null && mask.GetType() == typeof(Mask))
            {
                imgOfMask.Add(mask.GetComponent<Image>());

                Component[] im = mask.transform.GetComponentsInChildren(typeof(Transform), true);
                for (int j = 0; j < im.Length; j++)
                {
                    Image image = im[j].GetComponent<Image>();
                    if (image != null && image.GetType() == typeof(Image))
                    {
                        imgOfMask.Add(image);
                    }
                }
            }
        }
    }
    void GetAllMaskText()
    {
        txtOfMask.Clear();
        for (int i = 0; i < allObjects.Count; i++)
        {
            Mask msk = allObjects[i].GetComponent<Mask>();
            if (msk != null && msk.GetType() == typeof(Mask))
            {
                if (msk.GetComponent<Text>() != null)
                {
                    txtOfMask.Add(msk.GetComponent<Text>());
                }

                Component[] im = msk.transform.GetComponentsInChildren(typeof(Transform), true);
                for (int j = 0; j < im.Length; j++)
                {
                    Text txt = im[j].GetComponent<Text>();
                    if (txt != null && txt.GetType() == typeof(Text))
                    {
                        txtOfMask.Add(txt);
                    }
                }
            }
        }
    }
    /// <summary>
    /// One pass over realIMAGE with hash-set lookups, so its cost grows with the number of images.
    /// </summary>
    void GetAllImageNotGraphicTarget()
    {
        imgNotTargetGraphic.Clear();

        for (int i = 0; i < realIMAGE.Count; i++)
        {
            if (!graphicTarget.Contains(realIMAGE[i]))
            {
                imgNotTargetGraphic.Add(realIMAGE[i]);
            }
        }
    }
    /// <summary>
    /// Turns raycastTarget off for every image in imgNotTargetGraphic; it never turns any back on.
    /// </summary>
    void OptimizeImageNotBtnTarget()
    {
        for (int i = 0; i < imgNotTargetGraphic.Count; i++)
        {
            imgNotTargetGraphic[i].raycastTarget = false;
        }
    }
    #endregion
    /// <summary>
    /// Switches only items whose current shader matches mat1's or mat2's, logging the rest. Among
    /// those, anything in the ScrollRect or Mask lists gets defaultMaterial and the others get
    /// mat1. The image, text, ScrollRect and Mask collectors must have run first. Example: called
    /// as (newMaterial, defaultMaterial), an Image with the default shader outside any Mask becomes
    /// newMaterial, while one inside a Mask is set to defaultMaterial.
    /// </summary>
    void SetMaterial(Material mat1, Material mat2)
    {
        List<Image> imgToSwitch = new List<Image>();

        for (int i = 0; i < realIMAGE.Count; i++)
        {
            if (realIMAGE[i].material.shader == mat1.shader || realIMAGE[i].material.shader == mat2.shader)
            {
                imgToSwitch.Add(realIMAGE[i]);
            }
            else
            {
                Debug.Log("special img shader : " + realIMAGE[i].material.shader);
            }
        }

        List<Text> txtToSwitch = new List<Text>();

        for (int i = 0; i < realTEXT.Count; i++)
        {
            if (realTEXT[i].material.shader == mat1.shader || realTEXT[i].material.shader == mat2.shader) {
                txtToSwitch.Add(realTEXT[i]);
            }
            else
            {
                Debug.Log("special txt shader : " + realTEXT[i].material.shader);
            }
        }

        for (int i = 0; i < imgToSwitch.Count; i++)
        {

            // List.Contains is a linear search, so this loop grows with the number of images times
            // the listed images.
            if (!imgOfScrollRect.Contains(imgToSwitch[i]) && !imgOfMask.Contains(imgToSwitch[i]))
            {
                imgToSwitch[i].material = mat1;
            }
            else
            {
                imgToSwitch[i].material = defaultMaterial;
            }
        }
        for (int i = 0; i < txtToSwitch.Count; i++)
        {
            if (!txtOfScrollRect.Contains(txtToSwitch[i]) && !txtOfMask.Contains(txtToSwitch[i]))
            {
                txtToSwitch[i].material = mat1;
            }
            else
            {
                txtToSwitch[i].material = defaultMaterial;
            }
        }
    }
    
    /// <summary>
    /// Moves objects between the two sets. An active object not yet in set 0 is added there and
    /// removed from set 1; an inactive object in neither set goes into set 1. Set 0 only grows, and
    /// an object leaves set 1 once it is seen active.
    /// </summary>
    void ActivityUpdater()
    {
        for (int i = 0; i < allObjects.Count; i++)
        {
            // Membership is read before the null check, so destroyed objects are looked up but
            // never moved.
            bool notSet = !ObjectActivity[0].objects.Contains(allObjects[i]);
            bool haveBeenUnsetted = !ObjectActivity[1].objects.Contains(allObjects[i]);

            if (allObjects[i] != null)
            {
                if (allObjects[i].activeInHierarchy)
                {
                    if (notSet && haveBeenUnsetted)
                    {
                        ObjectActivity[0].objects.Add(allObjects[i]);
                    }
                    else if (!haveBeenUnsetted && notSet)
                    {
                        ObjectActivity[0].objects.Add(allObjects[i]);
                        ObjectActivity[1].objects.Remove(allObjects[i]);
                    }
                }
                else
                {
                    if (notSet && haveBeenUnsetted)
                    {
                        ObjectActivity[1].objects.Add(allObjects[i]);
                    }
                }
            }
        }
        // Labels refresh only when both sets are non-empty. The percentage is computed in integers
        // before Mathf.Round: 30 activated and 10 never activated give 3000 / 40 = 75, shown as
        // "30 ACTIVATED ONCE (~75%)".
        if (ObjectActivity[0].objects.Count != 0 && ObjectActivity[1].objects.Count != 0)
        {
            ObjectActivity[0].INFO = ObjectActivity[0].objects.Count + " ACTIVATED ONCE (~" + Mathf.Round(ObjectActivity[0].objects.Count * 100 / (ObjectActivity[0].objects.Count + ObjectActivity[1].objects.Count)) + "%)";
            ObjectActivity[1].INFO = ObjectActivity[1].objects.Count + " NEVER ACTIVATED YET";
        }
    }
    #endregion
}
