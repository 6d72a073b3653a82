/*
 * Quit button inside a tutorial popup. An Init method chooses which tutorial manager the button
 * quits and records the tutorial type, and for the build tutorial the parent step's own quit
 * button is hidden while this popup is enabled.
 */
using UnityEngine;
using UnityEngine.UI;

public class PopupQuitTuto : MonoBehaviour
{
	public enum eTutoType
	{
		NONE,
		BUILD,
		PLAY,
		ADVENTURE
	}

	public Button btnQuit;

	private PopupQuitTuto.eTutoType type;

	public void InitBuild()
	{
		// Each call adds one more listener; calling InitBuild twice makes one click run QuitTuto
		// twice.
		this.btnQuit.onClick.AddListener(delegate()
		{
			TutoCreateManager.instance.QuitTuto();
		});
		this.type = PopupQuitTuto.eTutoType.BUILD;
	}

	public void InitAdventure()
	{
		this.btnQuit.onClick.AddListener(delegate()
		{
			LessonsManager.instance.QuitTuto();
		});
		this.type = PopupQuitTuto.eTutoType.ADVENTURE;
	}

	private void OnEnable()
	{
		// Only the BUILD type toggles the step button, and it requires the parent object to carry
		// a TutoStepItem.
		if (this.type == PopupQuitTuto.eTutoType.BUILD)
		{
			this.transform.parent.GetComponent<TutoStepItem>().quitBtn.gameObject.SetActive(false);
		}
	}

	private void OnDisable()
	{
		// Shows the parent step's quit button again once this popup is disabled.
		if (this.type == PopupQuitTuto.eTutoType.BUILD)
		{
			this.transform.parent.GetComponent<TutoStepItem>().quitBtn.gameObject.SetActive(true);
		}
	}
}
