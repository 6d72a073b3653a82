/*
 * Shows a reward box that fills with floating coins when the user data reports pending sharing
 * rewards, and sends them to a target when tapped. activateSharingBoxIfNeeded turns the pending
 * count into coins. setRewardToCollect spawns the coins and starts the pulse and the particles.
 * collectReward animates the coins away, asks the server to collect, and reloads the profile in
 * the callback. Tapping while nothing is pending shows a help panel for three seconds.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using Renvevo;
using Renvevo.Api;

public class SharingBoxManagement : MonoBehaviour {

	public Image image;
	public Sprite activated;
	public Sprite desactivated;
	private int rewardToCollect;

	public GameObject fx;

	public GameObject panelHelp;
	public GameObject softCurrencyPrefab;
	private List<CurrencyFloatingComponent> coinsList;
	public GameObject coinTarget;

	public static SharingBoxManagement instance;
	bool hasToCollect = false;

	private bool isFirstPlay = false;

	void Start()
	{
		// When PlayerPrefs holds no "token" key, the box hides itself at start.
		if (!PlayerPrefs.HasKey("token") && !isFirstPlay)
		{
			isFirstPlay = true;
		}
		if (isFirstPlay)
		{
			gameObject.SetActive(false);
		}
	}

	void Awake()
	{
		instance = this;
	}

	public void activateSharingBoxIfNeeded()
	{
		if
		(
				(Main.UserData != null)&&
				(Main.UserData.statistics.sharingRewardToGet > 0)
		)
		{
			setRewardToCollect(Main.UserData.statistics.sharingRewardToGet * 20);		
		}
	}

	public void setRewardToCollect(int nbReward)
	{
		// Each call starts a new coin list. Coins from an earlier uncollected call stay as
		// children but are no longer tracked.
		coinsList = new List<CurrencyFloatingComponent>();
		image.GetComponent<Image>().sprite = activated;
		rewardToCollect = nbReward;

		for (int i = 0; i < nbReward; i++)
		{
			GameObject curLootObj = Instantiate ( softCurrencyPrefab, transform.position, Quaternion.identity );
			// Each coin is parented to the box and targets the box's own position, so the coins
			// gather on it until collected.
			curLootObj.transform.parent = transform;
			CurrencyFloatingComponent curCurrenyComp = curLootObj.GetComponent<CurrencyFloatingComponent>();
			curCurrenyComp.Init();
			curCurrenyComp.targetPos = transform.position;
			coinsList.Add(curCurrenyComp);

		}

		// The ping-pong scale loop runs until iTween.Stop in collectReward, which also resets the
		// scale to one.
		iTween.ScaleTo(image.gameObject, iTween.Hash("x", 1.2f, "y", 1.2f, "z", 1.2f, "looptype", "pingPong", "delay", 0.05f, "easetype", iTween.EaseType.easeInOutBack));
		fx.SetActive(true);
		fx.GetComponent<ParticleSystem>().Play();
		// hasToCollect decides whether a tap collects the coins or shows the help panel.
		hasToCollect = true;
	}

	public void collectReward()
	{
		if (hasToCollect)
		{
			hasToCollect = false;
			fx.SetActive(false);
			iTween.Stop(image.gameObject);
			image.transform.localScale = Vector3.one;
			image.GetComponent<Image>().sprite = desactivated;
            // A separate copy of the list is passed as the first argument, while coinsList itself
            // is passed as the last one.
            List<CurrencyFloatingComponent> tmp = new List<CurrencyFloatingComponent>();
            foreach (var currencyFloatingComponent in coinsList)
            {
                tmp.Add(currencyFloatingComponent);
            }
            CurrencyFloatingComponent.CollectLootAnim(tmp, null, coinTarget, null, coinsList);
			ApiConnection.UserCollectSharingBox(CallbackGetSharingBox);
		}
		else{
			StartCoroutine(showHelpPopup());
		}
	}

	public IEnumerator showHelpPopup()
	{
		panelHelp.SetActive(true);
		yield return new WaitForSeconds(3.0f);
		panelHelp.SetActive(false);
	}

	public void CallbackGetSharingBox( object objectFromServer, int errorCode = -1 )
	{
		if (objectFromServer != null) Main.LoadProfile(null); // the collected coins reach the HUD
	}
}
