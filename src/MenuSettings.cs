using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Renvevo;
using I2.Loc;
using MoreMountains.CorgiEngine;
using Com.LuisPedroFonseca.ProCamera2D;

public class MenuSettings : MonoBehaviour
{
	public static MenuSettings instance;
	[HideInInspector]
	public static GameObject currentMenu = null;
	public static bool launchByPpPause = false;

	// UI
	public GameObject mainMenu;		// le menu "principal"
	public GameObject controlsMenu;
	public GameObject langMenu;
	public GameObject soundMenu;
	public GameObject aboutMenu;
	public GameObject logOutButton;
	public GameObject BugsnSuggestions;

	public Localize title; // normal TEXT

	// BTN langues
	public Button btnLangFr;
	public Button btnLangEn;
	public Button btnLangRu;
	public Button btnLangCh;
	public Button btnLangPo;
	public Button btnLangEs;
	public Button btnAbout;

    public bool isLogout = false;
    public PopupPause popupPause;
	void Awake()
	{
		instance = this;
	}

	void OnEnable()
	{
		currentMenu = mainMenu;
		modifyLang(LocalizationManager.CurrentLanguageCode);

		logOutButton.SetActive(!MenuSettings.launchByPpPause);

	}

	public void back()
	{
		Singleton<ControllerSystem>.Instance.QuitSettings ();
		Singleton<SoundManager>.Instance.PlaySound(Singleton<MusicManager>.Instance.sfxClose, this.transform.position);

		ButtonWSlider bW = BugsnSuggestions.GetComponent<ButtonWSlider>();

		if(bW != null)
		{
			bW.pointerOnButton = false;
			bW.sliderUI.CheckPointerOnSliderOrButton();
		}

		if (currentMenu == mainMenu)
		{
            switch (Settings.state)
            {
                case Settings.State.Normal:
                    Camera.main.GetComponent<ProCamera2DPanAndZoom>().AllowPan = true;
                    break;
            }
			gameObject.SetActive(false);
			popInAnimation (mainMenu);
		} 
		else
        {
			btnAbout.interactable = true;

			GameObject go = currentMenu;
			currentMenu = mainMenu;
			popOutAnimation (go);
			popInAnimation (mainMenu);

			title.SetTerm("Settings");
			Singleton<MusicManager>.Instance.SaveSound(); // sauvegarde en automatique quand quitte le menu
        }
	}

	public void goToSubMenu(GameObject g)
	{
		btnAbout.interactable = false;

		Singleton<SoundManager>.Instance.PlaySound(Singleton<MusicManager>.Instance.sfxClick, transform.position);
		
		popOutAnimation (currentMenu);
		currentMenu = g;
		popInAnimation (currentMenu);

		title.SetTerm(g.name);
	}

	public void popInAnimation(GameObject g)
	{
		g.SetActive(true);
        switch (Settings.state)
        {
            case Settings.State.Normal:
                g.transform.localScale = Vector3.zero;
			iTween.ScaleTo(g, iTween.Hash ("x", 1, "y", 1, "z", 1, "time", 0.3f, "delay", 0.2f, "easetype", iTween.EaseType.easeOutBack));
                break;
            default:
                g.transform.localScale = Vector3.one;
                break;

        }
	}

	public void popOutAnimation(GameObject g)
	{
        switch (Settings.state)
        {
            case Settings.State.Normal:
                iTween.ScaleTo(g, iTween.Hash("x", 0, "y", 0, "z", 0, "time", 0.2f, "easetype", iTween.EaseType.easeInCubic));
                break;
            default:
                g.SetActive(false);
                break;

        }

	}

	public static bool IsVisible()
	{
		return instance != null && instance.gameObject.activeSelf;
	}

	// menu "Etes - vous sûr de vouloir vous déconnecter de cet appareil ?"

	public static void StaticAskConfirmationLogOut()
	{
		Singleton<SoundManager>.Instance.PlaySound(Singleton<MusicManager>.Instance.sfxClick, Vector3.zero);
		Singleton<SoundManager>.Instance.PlaySound(Singleton<MusicManager>.Instance.sfxPopupOpen, Vector3.zero);

		GameObject pop = PopupManager.instance.popupAskConfirmationLogOut;
		GenericPopup gPopup = pop.GetComponent<GenericPopup>();
		currentMenu = pop;

		Singleton<ControllerSystem>.Instance.SetSettingsLogout(pop);
        
		pop.SetActive(true);
		gPopup.InitListener(gPopup.data, PopupManager.instance.enumToAnimator[gPopup.data.anim]);
		if(MenuSettings.launchByPpPause)
        {
			pop.transform.localScale = Vector3.one;
        }
    }

	public void AskConfirmationLogOut(GameObject g)
	{
		btnAbout.interactable = false;

		currentMenu = g;
		StaticAskConfirmationLogOut();
	}

	public void onLogOut()
	{
        if (MenuSettings.launchByPpPause)
        {
            isLogout = true;
            popupPause.OnMenu();
        }
		OnLogOutSuite();

    }
    public void OnLogOutSuite()
    {
        Singleton<ControllerSystem>.Instance.ChangeState(ControllerSystem.State.MainMenu,true);
        PlayerPrefs.SetInt("hasLoggedOutManuallyFromMobileConnection", 1);
        PlayerPrefs.Save();

        Renvevo.Main.Logout();
    }

	public void highLightLang(Button selected)
	{
		int langButtonCount = langMenu.transform.childCount;
		ColorBlock cb;
		Color gray = new Color(0.5f, 0.5f, 0.5f, 0.5f);

		for (int i = 0; i < langButtonCount; i++) 
		{
			Button btn = langMenu.transform.GetChild (i).GetComponent<Button>();
			cb = btn.colors;
			cb.normalColor = gray;
			cb.disabledColor = gray;
			btn.colors = cb;
		}

		cb = selected.colors;
		cb.normalColor = Color.white;
		cb.disabledColor = Color.white;
		selected.colors = cb;
	}

	public void modifyLang (string code)
	{
		Singleton<SoundManager>.Instance.PlaySound(Singleton<MusicManager>.Instance.sfxClick, transform.position);
		if (LocalizationManager.CurrentLanguageCode.CompareTo(code) != 0)
			LocalizationManager.SetLanguageAndCode(LocalizationManager.GetLanguageFromCode(code), code, true);
        
        if (code == "fr-FR") 
		{
			highLightLang(btnLangFr);
		}

        else if (code == "ru")
        {
            highLightLang(btnLangRu);
        }
        else if (code == "zh-CN")
        {
            highLightLang(btnLangCh);
        }
        else if (code == "pt-BR")
        {
            highLightLang(btnLangPo);
        }
        else if (code == "es")
        {
            highLightLang(btnLangEs);
        }
        else
		{
			highLightLang(btnLangEn);
		}
		if (!MenuSettings.launchByPpPause)
		{
			Singleton<PlayMenu>.Instance.DefineFilterText();
        }
    }

	public void OnClickQuit()
	{
		Singleton<SoundManager>.Instance.PlaySound(Singleton<MusicManager>.Instance.sfxClick, transform.position);
        Application.Quit();
        
    }

	#region DEV TOOLS

	// -------- framerate ---------

	public static void SetFrameRate(int frameRate, bool resetTimeScale = false)
	{
		if (resetTimeScale)
			Time.timeScale = 1;
		float frameTime = 1.0f / frameRate;
		
		Time.fixedDeltaTime = 0.015f * Time.timeScale;
		Time.maximumDeltaTime = 0.015f * Time.timeScale;

        #if !UNITY_ANDROID
            Application.targetFrameRate = 60;
        #endif

    }

	#endregion
}
