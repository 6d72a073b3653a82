/*
 * Report form for a level. SetModeVisible resets the form and asks the API whether the player
 * already played the level. The ShowPopup callback then opens the popup with the two level-related
 * reasons enabled or greyed out. Toggle and text changes recompute whether Confirm is clickable,
 * and ConfirmReport sends the chosen reason and comment through PlayMenu.
 */
using Renvevo;
using Renvevo.Api;
using MoreMountains.CorgiEngine;
using UnityEngine;
using UnityEngine.UI;

public class PopupReport : MonoBehaviour
{
	public enum eReportReason
	{
		NONE,
		NAME,
		PICTURE,
		LEVEL_NAME,
		LEVEL_BUG
	}

	public Toggle toggleName;

	public Toggle togglePicture;

	public Toggle toggleLevelName;

	public Toggle toggleLevelBug;

	public InputField comment;

	public GameObject bg;

	public Text textLevelName;

	public Text textLevelBug;

	public GameObject tipLevelName;

	public GameObject tipLevelBug;

	public GameObject btnTipLevelName;

	public GameObject btnTipLevelBug;

	public Button btnConfirm;

	private Animator animC;

	/// <summary>
	/// Holds the last value passed to ChangeToggle; its int value is what ConfirmReport sends, for
	/// example 4 for LEVEL_BUG.
	/// </summary>
	private PopupReport.eReportReason valToggle;

	private void Awake()
	{
		this.animC = base.gameObject.GetComponent<Animator>();
	}

	public void ConfirmReport()
	{
		// The reason is sent as its enum index.
		Singleton<PlayMenu>.Instance.ReportLevel((int)this.valToggle, this.comment.text);
	}

	/// <summary>
	/// val is cast straight to eReportReason, so the toggles' events must pass 0 to 4 in enum
	/// order.
	/// </summary>
	public void ChangeToggle(int val)
	{
		this.valToggle = (PopupReport.eReportReason)val;
		this.btnConfirm.interactable = this.CheckValidity();
	}

	private bool CheckValidity()
	{
		// Confirm requires at least one ticked reason and a non-empty comment; ticking a reason
		// with an empty comment keeps the button disabled.
		return (this.toggleName.isOn || this.togglePicture.isOn || this.toggleLevelName.isOn || this.toggleLevelBug.isOn) && !string.IsNullOrEmpty(this.comment.text);
	}

	private void ShowPopup(object obj, int errorCode = -1)
	{
		// obj must be a boxed bool answering whether the level was already played; any other type
		// makes this cast throw.
		bool alreadyPlayed = (bool)obj;
		// Closes the loader that SetModeVisible opened while the API request was pending.
		Loader.Disable();
		Singleton<SoundManager>.Instance.PlaySound(Singleton<MusicManager>.Instance.sfxPopupOpen, base.transform.position, false);
		// When the level was not played, the level name and level bug reasons cannot be chosen,
		// their labels are greyed to half alpha, and their tip buttons are shown instead.
		this.btnTipLevelName.SetActive(!alreadyPlayed);
		this.btnTipLevelBug.SetActive(!alreadyPlayed);
		this.toggleLevelBug.interactable = alreadyPlayed;
		this.toggleLevelName.interactable = alreadyPlayed;
		if (alreadyPlayed)
		{
			this.textLevelBug.color = Color.white;
			this.textLevelName.color = Color.white;
		}
		else
		{
			this.textLevelBug.color = new Color(0.5f, 0.5f, 0.5f, 0.5f);
			this.textLevelName.color = new Color(0.5f, 0.5f, 0.5f, 0.5f);
		}
		// onClose is cleared before the open trigger fires, since SetModeHide leaves it set to
		// true.
		this.animC.SetBool("onClose", false);
		this.animC.SetTrigger("onOpen");
		this.bg.SetActive(true);
	}

	public void SetModeVisible()
	{
		// Resets every field so no earlier report carries over into the new one.
		this.valToggle = PopupReport.eReportReason.NONE;
		this.comment.text = string.Empty;
		this.toggleName.isOn = false;
		this.togglePicture.isOn = false;
		this.toggleLevelName.isOn = false;
		this.toggleLevelBug.isOn = false;
		this.btnConfirm.interactable = false;
		// The popup is shown only when this request calls back into ShowPopup; until then the
		// loader is displayed.
		ApiConnection.LevelAlreadyPlayed(Singleton<PlayMenu>.Instance.levelData.iD, new ApiConnection.Callback(this.ShowPopup));
		Loader.Enable();
		Singleton<ControllerSystem>.Instance.SetPopinReport(this);
	}

	public void SetModeHide()
	{
		Singleton<SoundManager>.Instance.PlaySound(Singleton<MusicManager>.Instance.sfxClose, base.transform.position, false);
		// Hides any open tips so they do not reappear the next time the popup opens.
		this.tipLevelName.SetActive(false);
		this.tipLevelBug.SetActive(false);
		this.animC.SetBool("onClose", true);
		this.bg.SetActive(false);
		Singleton<ControllerSystem>.Instance.QuitPopinReport();
	}

	public void DisplayTipLevelName()
	{
		this.tipLevelName.SetActive(true);
	}

	public void DisplayTipLevelBug()
	{
		this.tipLevelBug.SetActive(true);
	}

	public void OnTextUpdated()
	{
		this.btnConfirm.interactable = this.CheckValidity();
	}
}
