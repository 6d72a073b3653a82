/*
 * Button handler for the profile screen. It registers itself as a static instance and opens the
 * profile popup owned by PopupManager.
 */
using Renvevo;
using MoreMountains.CorgiEngine;
using UnityEngine;

public class BtnProfil : MonoBehaviour
{
	public static BtnProfil instance;

	private void Awake()
	{
		// The last instance to run Awake becomes the static reference.
		BtnProfil.instance = this;
	}

	public void OpenProfil()
	{
		// Plays the click sound first, then opens the profile screen.
		Singleton<SoundManager>.Instance.PlaySound(Singleton<MusicManager>.Instance.sfxClick, base.transform.position, false);
		PopupManager.instance.profil.GetComponent<MenuProfil>().OpenScreen();
		NavigationModulePopup nav = PopupManager.instance.profil.GetComponent<NavigationModulePopup>();
		// The navigation step runs only when the profile object also carries a
		// NavigationModulePopup.
		if (nav != null)
		{
			PopupManager.instance.profil.GetComponent<NavigationModulePopup>().LaunchDataToConSys(true);
		}
	}
}
