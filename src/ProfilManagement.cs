/*
 * Drives the profile HUD: the score label, the currency counters, the rank icon, the username
 * placement and the avatar shown for the current universe. Awake publishes this object as the
 * static instance, resets the score and picks the avatar. SetHudFromFamily later copies the
 * currencies and the username from Main.UserData into the labels. AddHardCurrency and
 * AddSoftCurrency change only the displayed text. They parse the current label instead of reading
 * the profile data.
 */
using System.Collections;
using System.Collections.Generic;
using Renvevo;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using Com.LuisPedroFonseca.ProCamera2D;
using DG.Tweening;

public class ProfilManagement : MonoBehaviour
{
	#region Variables
	[Header("general infos")]
	public Text softCurrencyText;
	public Text hardCurrencyText;

	public Text userName;
	public float maxSizeElement;
	public bool userNameReplaced;
	public GameObject element;

	[Space(3)]
	[Header("ranks")]
	public Image division;
	public List<Sprite> ranks = new List<Sprite>();

	[Space(3)]
	public Image xpBar;
	public ParticleSystem lvlPart;
	public ParticleSystem lvlPart2;
	public Text score;
	private int _scoreInt;

	// refresh UI when score is changed!
	public int Score
	{
		get { return _scoreInt; }
		// Setting the score always writes the label when one is linked, so AddScore and ResetScore
		// both refresh the display.
		set
		{
			_scoreInt = value;
			if(score != null)
				score.text = _scoreInt + "";
		}
	}

	public GameObject avatarCorgi;
	public GameObject avatarMagicats;

	public static ProfilManagement instance;
	#endregion

	#region main Methods

	void Awake()
	{
		instance = this;
		userNameReplaced = false;
		Score = 0;
		SwitchHUD();
	}

	public void AddScore(int scoreToAdd = 1)
	{
		Score += scoreToAdd;
	}

	public void SetDivision(int currentDivision)
	{
		// currentDivision is used directly as an index into ranks, so it must lie between 0 and
		// ranks.Count - 1.
		if (division != null &&  ranks[currentDivision] != null)
		{
			division.sprite = ranks[currentDivision];
		}
		else{
			Debug.Log("Check link of division on user, check ranks");
		}
	}

	public void ResetScore()
	{
		Score = 0;
	}

	public void SetHudFromFamily (bool refreshHUD = true , bool fromXP = false )
	{
		if ( MainSceneGuiManager.instance.hud != null )
			MainSceneGuiManager.instance.hud.SetActive(true);
		TryUnlockObj();
		// Passing fromXP as true, or refreshHUD as false, leaves both currency labels untouched.
		if ( !fromXP )
		{
			if ( softCurrencyText != null && refreshHUD)
				softCurrencyText.text = IntDisplay.separateNumbers(Main.UserData.profile.softCurrency);

			if ( hardCurrencyText != null && refreshHUD)
				hardCurrencyText.text = IntDisplay.separateNumbers(Main.UserData.profile.hardCurrency);
		}
		if (Main.UserData.username != null && userName != null)
		{
			userName.text = Main.UserData.username;

			// The layout is rebuilt at once so that element's sizeDelta already reflects the new
			// username when replaceUsername measures it.
			LayoutRebuilder.ForceRebuildLayoutImmediate(element.GetComponent<RectTransform>());

			// userNameReplaced makes the shift below happen at most once. Awake resets it to
			// false.
			if (!userNameReplaced)
			{
				StartCoroutine(replaceUsername());
			}
		}
	}

	private IEnumerator replaceUsername()
	{
		// The wait until the end of the frame lets the layout settle before the width is read.
		yield return new WaitForEndOfFrame();

		if (element.GetComponent<RectTransform>().sizeDelta.x > maxSizeElement)
		{
			userNameReplaced = true;
			Debug.Log(element.GetComponent<RectTransform>().sizeDelta.x - maxSizeElement);
			// The element moves right by half its overflow. For example, a width of 300 against a
			// maxSizeElement of 250 adds 25 to anchoredPosition.x.
			element.GetComponent<RectTransform>().anchoredPosition = new Vector2(element.GetComponent<RectTransform>().anchoredPosition.x + ((element.GetComponent<RectTransform>().sizeDelta.x - maxSizeElement)/2),
			                                                                     element.GetComponent<RectTransform>().anchoredPosition.y);
		}

		yield return true;
	}

    public void AddHardCurrency(int amount)
    {
        if (hardCurrencyText == null)
        {
            Debug.LogWarning("AddHardCurrency: hardCurrencyText == null");
            return;
        }

        // Spaces are stripped before parsing, so a grouped label such as "1 250" reads as 1250.
        // Text that is still not an integer makes int.Parse throw.
        int prev = int.Parse(hardCurrencyText.text.Replace(" ", ""));
        hardCurrencyText.text = IntDisplay.separateNumbers(prev + amount);
    }

    public void AddSoftCurrency(int amount)
    {
        if (softCurrencyText == null)
        {
            Debug.LogWarning("AddSoftCurrency: softCurrencyText == null");
            return;
        }

        int prev = int.Parse(softCurrencyText.text.Replace(" ", ""));
        softCurrencyText.text = IntDisplay.separateNumbers(prev + amount);
    }

	public void TryUnlockObj()
	{
		// Only the "loadMap" scene runs the grid unlock check. "Main" and every other scene do
		// nothing.
		switch(SceneManager.GetActiveScene().name)
		{
			case "Main": 
				break;
			
			case "loadMap": 
				MapManager.instance.checkUnlockGrid();
				break;
		}

	}

	public void ShowMenuProfil()
    {
    }

    private void SwitchHUD()
	{
        // When avatarCorgi is missing, the method returns early, so avatarMagicats is not switched
        // either.
        if (avatarCorgi == null)
        {
            Debug.LogWarning("SwitchHUD: avatarCorgi == null");
            return;
        }

		avatarCorgi.SetActive(Settings.universe == Universe.corgi);

        if (avatarMagicats == null)
        {
            Debug.LogWarning("SwitchHUD: avatarMagicats == null");
            return;
        }

        // The magicats avatar shows for every universe other than corgi.
        avatarMagicats.SetActive(!(Settings.universe == Universe.corgi));
	}

    #endregion
}
