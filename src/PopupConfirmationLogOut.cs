/*
 * Binds the quit button to a log-out sequence that leaves the settings controller state, hides the
 * settings popup and hands over to the menu's log-out handler.
 */
using UnityEngine;
using UnityEngine.UI;
using Renvevo;

public class PopupConfirmationLogOut : MonoBehaviour
{
	public Button btnQuit;

	public void Start()
	{
		btnQuit.onClick.AddListener(LogOut);
	}

    private void OnDestroy()
    {
		btnQuit.onClick.RemoveListener(LogOut);
    }

    void LogOut()
	{
		Singleton<ControllerSystem>.Instance.QuitSettings();
		Singleton<ControllerSystem>.Instance.QuitSettings();
		PopupManager.instance.settings.SetActive(false);
		MenuSettings.instance.onLogOut();
	}


}
