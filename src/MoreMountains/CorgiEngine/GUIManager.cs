using Renvevo;
using UnityEngine;
using UnityEngine.UI;

namespace MoreMountains.CorgiEngine
{
	/// <summary>
	/// The play HUD: the panels and buttons other scripts show, hide and fill.
	/// </summary>
	public class GUIManager : Singleton<GUIManager>
	{
		/// Flashed by the player when hurt; needs a CanvasGroup.
		public GameObject panelHurt;
		public Button btnGoToEdit;
		public MovePanel gradePanel;
		public FinishLessonManager finishLessonMgr;
		public AskLoginPanel askLoginWebGL;
		public GameObject Play;
		public GameObject canvasLeconAnim;
		public GameObject TutoEditPopUp;
		public GameObject PauseBtn;
		public GameObject btnGoEdit;
		public GameObject avatar;
		public Text lumpzRemaining;

		/// <summary>
		/// Called by a coin as it is collected, before it hides itself: shows how many coins are
		/// left after this one.
		/// </summary>
		public void UpdateLumpzRemaining()
		{
			if (lumpzRemaining != null)
			{
				lumpzRemaining.text = Mathf.Max(0, FindObjectsOfType<Coin>().Length - 1).ToString();
			}
		}

		public void SetAvatarActive(bool state)
		{
			if (avatar != null)
			{
				avatar.SetActive(state);
			}
		}
	}
}
