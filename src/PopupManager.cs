using Assets.Scripts.GUI.Popup;
using Assets.Scripts.GUI.Popup.Struct;
using Renvevo;
using Renvevo.Api.Utilities;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Classe destinée au gestion des popins de l'application.
/// A attacher à l'asset PopupManager de la scène MainScene
/// </summary>
public class PopupManager : MonoBehaviour
{
	public static PopupManager instance;
    /// <summary>
    /// Static list, so it is shared across instances and survives a scene reload. The last entry is
    /// treated as the top pop-up.
    /// </summary>
    [SerializeField] public static List<GenericPopup> listOfPopup = new List<GenericPopup>();
    [SerializeField] private RuntimeAnimatorController animClassic;
    [SerializeField] private RuntimeAnimatorController animScale;
    [SerializeField] private RuntimeAnimatorController animFromBottom;
    public Dictionary<PopinAnimType, RuntimeAnimatorController> enumToAnimator;

    public bool isPopupShowed = false;
    private static string PREFAB_POPIN_PATH = "Prefab/Popin/";
    private Dictionary<string, GenericPopup> popupPool = new Dictionary<string, GenericPopup>();

    [SerializeField] private Image backgroundMask;
    private Button backgroundDetect;

    private List<KeyValuePair<GenericPopup, GenericPopupData>> popupsQueue;

    [Header("Popups")]
    public GameObject levelUpPopup;
    public GameObject settings;
    public GameObject profil;
    public GameObject menuCharacter;
    public GameObject popupAskConfirmationLogOut;
    public GameObject popupItemDetail;
    public GameObject ServerUnreachablePopup;
    public GameObject popupWorkshopPack;
    public GameObject popupGainHonor;
	public GameObject shareLevelPopup;
    
    [Space(20)]
    [Header("Mobile UI rescaler")]
    [SerializeField]
    public MainSceneGuiManager.MobileRescalableElement[] mobileRescalableElements;
    #region

    /// <summary>
    /// Cette méthode ce lance au démarrage de la classe
    /// </summary>
    private void Awake()
    {
        // A second manager removes only this component and keeps the first instance.
        if (instance != null)
        {
            Destroy(this);
            return;
        }
        instance = this;
        this.backgroundDetect = this.backgroundMask.GetComponent<Button>();
        this.ToggleBackground(false);
        popupsQueue = new List<KeyValuePair<GenericPopup, GenericPopupData>>();
        enumToAnimator = new Dictionary<PopinAnimType, RuntimeAnimatorController>()
        {
            { PopinAnimType.CLASSIC , animClassic},
            { PopinAnimType.FROM_BOTTOM , animFromBottom },
            { PopinAnimType.SCALE , animScale}
        };
		GetComponent<Canvas>().worldCamera = Camera.main;
    }

    /// <summary>
    /// Sorting order that rises with each pop-up shown, so newer pop-ups draw above older ones. It
    /// is never decreased.
    /// </summary>
    private int z = 5;
    /// <summary>
    /// Affiche un popin dont les paramètres ont ete definie au préalable dans un objet popinData
    /// </summary>
    /// <param name="dynamicData"></param>
    public void OpenPopin(GenericPopupData dynamicData)
    {
		if (GetComponent<Canvas>().worldCamera == null)
		{
			GetComponent<Canvas>().worldCamera = Camera.main;
		}
		//Le script PopupTypes permet de récupéré un prefab à partir d'un enum
		//Toute la logique est son implémentation se situe dans le script PopupTypes
		if (dynamicData.prefabName == null)
		{
			// When no prefab name is given, it is looked up from the pop-up type.
			dynamicData.prefabName = PopupTypes.enumToPrefabName[dynamicData.type];
		}


        // A pooled instance is reused if one exists. Otherwise a new one is loaded from Resources.
        // The pool entry is then removed so one instance cannot be handed out twice.
        GenericPopup popup = popupPool.ContainsKey(dynamicData.prefabName) ? popupPool[dynamicData.prefabName] : generateNewPopin(dynamicData.prefabName).GetComponent<GenericPopup>();
        popupPool.Remove(dynamicData.prefabName);

        //Si aucun popin n'est actuellement affiché
        if (!isPopupShowed)
        {
            InitPopup(popup, dynamicData);
        }
        else
        {
            //On ajoute le popin à la liste des popin a affiché en file d'attente
            popup.gameObject.SetActive(false);
            // While a pop-up is showing, new ones wait hidden in order and are shown after the
            // current one closes.
            popupsQueue.Add(new KeyValuePair<GenericPopup, GenericPopupData>(popup, dynamicData));
        }
    }

    /// <summary>
    /// Affiche un popin dont le préfab est assigner au préalable dans l'editeur unity
    /// </summary>
    /// <param name="popinToOpen"></param>
    public void OpenPersonalPopin(GenericPopup popinToOpen, bool forceAttachParent = false)
    {
		if (GetComponent<Canvas>().worldCamera == null)
		{
			GetComponent<Canvas>().worldCamera = Camera.main;
		}
        GenericPopupData data = popinToOpen.data;

        if (popinToOpen.gameObject == null)
        {
            return;
        }
        else
        {
            // The object's name becomes the pool key, so a clone named "(Clone)" gets a key of its
            // own.
            data.prefabName = popinToOpen.gameObject.name;
        }

        if (popinToOpen.GetComponent<Canvas>() == null)
        {
            Debug.LogError("Aucun component Canvas attaché à la popup");
            return;
        }
        
        // Bypasses the queue and shows the pop-up at once, even over another pop-up.
        InitPopup(popinToOpen, data, forceAttachParent);
    }

	public void openShareLevelPopup(string source, string linkString)
	{
		ShareLevelPopup.shareLink = linkString;
		ShareLevelPopup.source = source;
		shareLevelPopup.GetComponent<ShareLevelPopup>().init() ;
		shareLevelPopup.GetComponent<MovePanel>().openPanel();
		Singleton<ControllerSystem>.Instance.SetShare(shareLevelPopup);
	}

	public void OpenServerUnrechablePopup(bool tryReconnect)
	{
        // The flag is set before the pop-up is created and cleared when it is closed.
        HTTPRequestInstance.unreachableServerPopupIsShown = true;
		GenericPopup popup = Instantiate<GameObject>(ServerUnreachablePopup, transform).GetComponent<GenericPopup>();

        popup.close.onClick.AddListener(() => OnUnreachableServerPopupClose(popup, tryReconnect));
		// forceAttachParent keeps the instance under this manager and leaves the dark background
		// off.
		OpenPersonalPopin(popup, true);
		Singleton<ControllerSystem>.Instance.SetUnreachableServeurPopup(popup);
        return;
    }

    private void OnUnreachableServerPopupClose(GenericPopup popup, bool tryReconnect)
	{
        HTTPRequestInstance.unreachableServerPopupIsShown = false;
        MenuManager.lastScreenBeforeGame = ScreenMainScene.NONE;
        // Already on the connection menu: only close the pop-up. Otherwise reload MainScene and
        // either re-authenticate or return to the connection menu.
        if (SceneManager.GetActiveScene().name.Equals("MainScene") && MainSceneGuiManager.instance.MenuConnection.gameObject.activeSelf)
        {
            popup.Close();
            ToggleBackground(false);
            return;
        }
        else
        {
            PopupManager.listOfPopup.Remove(popup);
            SceneManager.LoadScene("MainScene");
            ToggleBackground(false);
            if (tryReconnect)
            {
                // Clears the manual log-out flags so re-authentication is not skipped.
                PlayerPrefs.SetInt("hasLoggedOutManuallyFromMobileConnection", 0);
                PlayerPrefs.SetInt("manuallyLoggedIn", 0);
                PlayerPrefs.Save();
                Main.ReAuthentificate();
            }
            else
            {
                StartCoroutine(GoToConnectionMenuAfterReset());
            }
        }
    }
	
	
	public void OpenGainHonorPopup(int honor)
	{
		if (popupGainHonor != null)
		{
			PopupGainComponent comp = popupGainHonor.GetComponent<PopupGainComponent>();
			comp.OpenPopup();
			comp.SetRankDivision(honor);
        }
	}

    private IEnumerator GoToConnectionMenuAfterReset()
    {
        // Short delay so the reloaded scene has started before it is reset.
        yield return new WaitForSeconds(0.1f);
        Main.ResetMainScene();
        MainSceneGuiManager.instance.goToConnectionMenu();
    }

    /// <summary>
    /// Méthode destiné à instancier un popup dont le prefab n'est pas défini dans l'éditeur unity
    /// </summary>
    /// <param name="prefabName"></param>
    private GameObject generateNewPopin(string prefabName)
    {
        return Instantiate(Resources.Load(PopupManager.PREFAB_POPIN_PATH + prefabName)) as GameObject;
    }

    private void InitPopup(GenericPopup popup, GenericPopupData data, bool forceAttachParent = false)
    {
        Canvas popupCanvas = popup.GetComponent<Canvas>();
        if (!forceAttachParent)
        {
            popup.transform.SetParent(this.transform, false);
        }
        popup.gameObject.SetActive(true);
        popupCanvas.overrideSorting = true;
        popupCanvas.sortingLayerName = "popup";
        // Each pop-up gets a higher sorting order than the one before.
        popupCanvas.sortingOrder = z++;
        PopupManager.listOfPopup.Add(popup);
        // data.anim must be one of the three mapped animation types, or the lookup throws.
        popup.InitListener(data, enumToAnimator[data.anim]);
        this.isPopupShowed = true;
        this.ToggleBackground(!forceAttachParent);
    }

    /// <summary>
    /// Affiche un popin en attente
    /// </summary>
    private void ShowNextPopup()
    {

        if (popupsQueue.Count > 0)
        {
            InitPopup(popupsQueue[0].Key, popupsQueue[0].Value);
            // The head of the queue is shown first and then removed.
            popupsQueue.RemoveAt(0);
        }
    }

    /// <summary>
    /// Méthode destiné à attendre que l'animation du précedent popin soit fini avant d'afficher le prochain popin
    /// </summary>
    /// <returns></returns>
    private IEnumerator WaitBeforeDisplayNextPopup()
    {
        yield return new WaitForSeconds(0.2f);
        ShowNextPopup();
    }

    /// <summary>
    /// Méthode à appeler lorsque l'on clique en dehors du popin (sur le masque noir)
    /// </summary>
    public void OnClickOut()
    {
        // With no pop-up open, a click only hides a leftover background.
        if (PopupManager.listOfPopup.Count == 0)
        {
            ToggleBackground(false);
            return;
        }

        GenericPopup currentPopup = PopupManager.listOfPopup[PopupManager.listOfPopup.Count - 1];

        if (!currentPopup.data.closeWhenClickOut)
        {
            return;
        }

        currentPopup.Close();

        if (popupsQueue.Count > 0)
        {
            StartCoroutine(WaitBeforeDisplayNextPopup());
        }
        else
        {
            this.isPopupShowed = false;
        }
    }

    /// <summary>
    /// Ferme le popin actuel.
    /// A utilisé si vous souhaitez gérer le close du popin manuellement.
    /// Pour cela rendez vous dans les options du géstionnaire de popin (PopinData)
    /// </summary>
    public void CloseCurrentPopup()
    {
        // Throws if no pop-up is open.
        ClosePopup(listOfPopup[listOfPopup.Count - 1]);
    }

    public void ClosePopup(GenericPopup pTarget)
    {
        pTarget.gameObject.SetActive(false);
        listOfPopup.Remove(pTarget);

        // A pop-up is pooled only when pooling is enabled and no instance is already pooled under
        // that name. Otherwise it is destroyed or just left inactive.
        if (!popupPool.ContainsKey(pTarget.data.prefabName) && pTarget.data.isPooling)
        {
            popupPool.Add(pTarget.data.prefabName, pTarget);
        }
        else
        {
            if (pTarget.data.isDestroy)
            {
                Destroy(pTarget.gameObject);
            } else
            {
                pTarget.gameObject.SetActive(false);
            }
        }

        if (PopupManager.listOfPopup.Count == 0)
        {
            ToggleBackground(false);
        }

        if (popupsQueue.Count > 0)
        {
            // The 0.2 s delay lets the closing animation finish before the next pop-up appears.
            StartCoroutine(WaitBeforeDisplayNextPopup());
        }
        else
        {
            isPopupShowed = false;
        }
    }

    private void ToggleBackground(bool show)
    {
        backgroundMask.enabled = show;
        backgroundDetect.enabled = show;
    }

    #endregion
}
