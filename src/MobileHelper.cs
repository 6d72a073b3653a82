/*
 * Detects the running platform and keeps the player's chosen mobile control scheme, buttons or
 * joystick, in step with PlayerPrefs. On Awake the stored choice is loaded; if no key exists, the
 * button value is written as the default. The public setters write the preference first and then
 * the controllerType field.
 */
using UnityEngine;

using Renvevo;

public class MobileHelper : Singleton<MobileHelper>
{
	public enum ControllerType
	{
		BUTTONS,
		JOYSTICK
	}

	[HideInInspector]
	public ControllerType controllerType;

	bool _isMobile;
	bool _isAndroid;
	bool _isIOS;

	const string playerPrefKey = "MobileControllerType";
	const string playerPrefButton = "Button";
	const string playerPrefJoystick = "Joystick";

	protected override void Awake ()
	{
		base.Awake();
		// Flags come from the running platform; _isIOS stays false.
		_isAndroid = Application.platform == RuntimePlatform.Android;
		_isMobile = Application.isMobilePlatform;
		InitPlayerprefs();
	}

	#region Methodes - Accessors =====================================
	public bool IsPlatformMobile()
	{
		return _isMobile;
	}

	public bool IsPlatformAndroid()
	{
		return _isAndroid;
	}

	public bool IsPlatformIOS()
	{
		return _isIOS;
	}

	public void SetControlsToButtons()
	{
		SetPlayerPrefButton();
		// The field is assigned after the preference write, because SetDefaultPlayerPref resets
		// controllerType to BUTTONS when the key is missing.
		controllerType = ControllerType.BUTTONS;
	}

	public void SetControlsToJoystick()
	{
		SetPlayerPrefJoystick();
		controllerType = ControllerType.JOYSTICK;
	}


	#endregion ========================================



	#region Methodes - Privates =================================

	void InitPlayerprefs()
	{
		if(!SetDefaultPlayerPref())
		{
			string pref = PlayerPrefs.GetString(playerPrefKey);
			// Any stored value other than playerPrefButton selects JOYSTICK.
			controllerType = (pref == playerPrefButton) ? ControllerType.BUTTONS : ControllerType.JOYSTICK;
		}
	}

	bool SetDefaultPlayerPref()
	{
		if (!PlayerPrefs.HasKey(playerPrefKey))
		{
			PlayerPrefs.SetString(playerPrefKey, playerPrefButton);
			controllerType = ControllerType.BUTTONS;
			return true;
		}
		return false;
	}

	void SetPlayerPrefButton()
	{
		// On a missing key this writes the button default first, and the next line overwrites it
		// with the chosen value.
		SetDefaultPlayerPref();
		PlayerPrefs.SetString(playerPrefKey, playerPrefButton);
	}

	void SetPlayerPrefJoystick()
	{
		SetDefaultPlayerPref();
		PlayerPrefs.SetString(playerPrefKey, playerPrefJoystick);
	}

	#endregion ========================================
}
