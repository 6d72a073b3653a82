/*
 * Enables its button only when its controller type differs from MobileHelper's current one. Toogle
 * then disables it and enables the paired button, without changing the stored controller type.
 */
using UnityEngine;
using UnityEngine.UI;

using Renvevo;

[RequireComponent(typeof(Button))]
public class MobileControlSelector : MonoBehaviour
{

	Button thisButton;

	[SerializeField]
	Button _btnToActivate;
	[SerializeField]
	MobileHelper.ControllerType _buttonType;

	void Awake ()
	{
		thisButton = GetComponent<Button> ();
		if (_buttonType != MobileHelper.Instance.controllerType)
		{
			thisButton.interactable = true;
		}
		else
		{
			thisButton.interactable = false;
		}
	}

	public void Toogle()
	{
		thisButton.interactable = false;
		_btnToActivate.interactable = true;
	}

}
