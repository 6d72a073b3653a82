/*
 * Drives a help character that shows tutorial interventions taken from the level's events and
 * keeps a pageable list of tips. Init must run first, because it builds the lists Update reads.
 * NewTipNotification queues an event while an intervention screen (bg) is up. Otherwise it plays
 * the event at once if the tip bubble is open, or lights a glow that waits for a press on the
 * character. StopIntervention either chains to a following event by index or closes the screen and
 * unfreezes play.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Renvevo.Level;
using MoreMountains.CorgiEngine;
using I2.Loc;

public class HelpCharacter : MonoBehaviour
{
	[Header("Help Character")]
	public GameObject characterHelp;
	public GameObject bubbleHelp;
	public Text tipsText;
	public GameObject leftArrow;
	public GameObject rightArrow;
	public Color colorCurrent;
	public Color colorBase;
	public GameObject panelIndicators;
	public GameObject indicatorPrefab;

	[Header("Intervention")]
	public Canvas particleCanvas;
	public Animator helpCharacterAnim;
	public GameObject glowNotify;
	public GameObject bg;
	public GameObject bubbleIntervention;
	public Text interventionText;
	public float delayBeforeClickable;
	/// <summary>
	/// False during the delay started by WaitForDelay; while false, presses and dismissals are
	/// ignored.
	/// </summary>
	bool clickable = true;

	[Header("Hand")]
	public GameObject hand;
	public float speedAnimHand = 1f;

	[Header("Logic")]
	public bool alreadyPlayedFirstEdit;
	public bool alreadyPlayedFirstPlay;
	public bool alreadyPlayedFirstStarLost;
	List<Image> indicators;
	List<string> tips;

	/// <summary>
	/// Index of the tip shown in the bubble. It indexes tips and indicators alike, since AddTip
	/// appends to both.
	/// </summary>
	int currentStateBubbleHelp;
	EventIntervention currentEvt;
	float timer;
	List<EventIntervention> timeEvents;
	List<EventIntervention> events;

	private void Update()
	{
		int nbTime = timeEvents.Count;

		// Nothing advances while the intervention background is up, so the timer and queued events
		// wait until it closes.
		if (!bg.activeSelf)
		{
			if (nbTime > 0)
			{
				timer += Time.deltaTime;
				// Only the first, smallest-valued time event is checked. A non-once event with
				// value 20 fires every 20 seconds, so later time events are never reached.
				if (timer >= timeEvents[0].value)
				{
					timer = 0;
					NewTipNotification(timeEvents[0]);
					if (timeEvents[0].once)
					{
						timeEvents.Remove(timeEvents[0]);
					}
				}
			}

			// One queued event is taken per frame. If it opens an intervention, the rest wait for
			// that intervention to close.
			if (events.Count > 0)
			{
				NewTipNotification(events[0]);
				events.Remove(events[0]);
			}
		}

	}

	public void Init()
	{
        indicators = new List<Image>();
        events = new List<EventIntervention>();

        panelIndicators.SetActive(false);

        //Reorder time events
        timeEvents = Settings.levelData.adventure.GetAllEvtOfType(EventIntervention.eEventIntervention.TIME);
        timeEvents.Sort((EventIntervention p1, EventIntervention p2) => p1.value.CompareTo(p2.value));


      // Outside Adventure state the help bubble's parent is hidden and tips is never created.
      if (Settings.state != Settings.State.Adventure || Settings.state == Settings.State.God)
        {
				bubbleHelp.transform.parent.gameObject.SetActive(false);
			
		}
		else
		{
			bubbleHelp.SetActive(true);
			leftArrow.SetActive(false);

			tips = new List<string>();
			InitTips();

			glowNotify.SetActive(false);
			hand.SetActive(false);
			helpCharacterAnim.SetBool("HasNotif", false);
			helpCharacterAnim.SetBool("NeedToGoCenter", false);
		}

        PlayStartEvent();
    }

    public void PlayFirstTime(EventIntervention evt)
    {
		// Each of the three first-time types plays only while its flag is false, then sets the
		// flag; other types are ignored.
		if (evt == null) return;

        if (evt.type == EventIntervention.eEventIntervention.FIRST_EDITOR && !alreadyPlayedFirstEdit)
        {
			NewTipNotification(evt);
			alreadyPlayedFirstEdit = true;
		}else if(evt.type == EventIntervention.eEventIntervention.FIRST_PLAY && !alreadyPlayedFirstPlay)
        {
			NewTipNotification(evt);
			alreadyPlayedFirstPlay = true;
		}else if(evt.type == EventIntervention.eEventIntervention.LOST_STAR && !alreadyPlayedFirstStarLost)
        {
			NewTipNotification(evt);
			alreadyPlayedFirstStarLost = true;
		}
    }

	/// <summary>
	/// Only the first START event in the list is notified.
	/// </summary>
	void PlayStartEvent()
	{
		List<EventIntervention> events = Settings.levelData.adventure.eventsIntervention;
		int nbEvent = events.Count;

		for (int i = 0; i < nbEvent; i++)
		{
			if (events[i].type == EventIntervention.eEventIntervention.START)
			{
				NewTipNotification(events[i]);
				return;
			}
		}
	}

	void AddTip(string text)
	{
		tips.Add(text);

		GameObject indic = (GameObject)Instantiate(indicatorPrefab);
		indic.transform.SetParent(panelIndicators.transform);

		indicators.Add(indic.GetComponent<Image>());

		panelIndicators.SetActive(true);
	}

	void InitTips()
	{
        List<EventIntervention> events = Settings.levelData.adventure.eventsIntervention;
        int nbEvent = events.Count;


        // The child at index 1 is taken out during the loop and put back at the end, so it ends up
        // after every new indicator.
        GameObject exampleIndicator = panelIndicators.transform.GetChild(1).gameObject;

        exampleIndicator.transform.SetParent(transform);

        for (int i = 0; i < nbEvent; i++)
        {
            if(events[i].type == EventIntervention.eEventIntervention.TIPS)
            {
                AddTip(events[i].text);
            }
        }

        exampleIndicator.transform.SetParent(panelIndicators.transform);

        if (tips.Count > 0)
        {
            tipsText.text = tips[0];
            // The first tip starts selected, and the right arrow shows only if a second tip
            // exists.
            indicators[0].color = colorCurrent;

            if (tips.Count > 1)
                rightArrow.SetActive(true);
            else
                rightArrow.SetActive(false);
        }
    }


	public void UpdateParticleCanvas()
    {
        Transform box = particleCanvas.transform.GetChild(0);
        int nbBox = box.childCount;
        float newScale;

        // Children of the canvas's first child are scaled to 0.25 in edit mode and 0.5 otherwise.
        if (MainManager.instance.isInEditMode)
        {
            newScale = 0.25f;
        }
        else
        {
            newScale = 0.5f;
        }

        for (int i = 0; i < nbBox; i++)
        {
            box.GetChild(i).localScale = new Vector3(newScale, newScale, newScale);
        }
    }

    public void NewTipNotification(EventIntervention evt)
    {
		// While an intervention is on screen, the event is queued for Update. Otherwise it becomes
		// currentEvt, replacing any earlier event still waiting behind the glow.
		if (bg.activeSelf)
		{
			events.Add(evt);
			return;
		}

		interventionText.text = evt.text;

		currentEvt = evt;

		if (bubbleHelp.activeSelf)
		{
			PlayIntervention();
		}
		else
			NotifyTipToPlayer();
    }

	void NotifyTipToPlayer()
	{
		helpCharacterAnim.SetBool("HasNotif", true);
		glowNotify.SetActive(true);
	}

	IEnumerator WaitForDelay()
	{
		clickable = false;

		yield return new WaitForSeconds(delayBeforeClickable);

		clickable = true;
	}

	void PlayIntervention()
    {
		// Resetting the timer makes the next time event count from this intervention.
		timer = 0;
		StartCoroutine(WaitForDelay());

		helpCharacterAnim.speed = 1f;
        helpCharacterAnim.SetBool("HasNotif", false);
        helpCharacterAnim.SetBool("NeedToGoCenter", true);

		// Play is frozen only outside edit mode; StopIntervention unfreezes under the same check.
		if(!MainManager.instance.isInEditMode)
			LevelManager.Freeze(true);

        bg.SetActive(true);

		bubbleHelp.SetActive(false);

		// An event with empty text shows neither bubble nor character, only the background and
		// possibly the hand.
		bubbleIntervention.SetActive(!string.IsNullOrEmpty(currentEvt.text));
		characterHelp.SetActive(!string.IsNullOrEmpty(currentEvt.text));

		glowNotify.SetActive(false);

		if (currentEvt.hasHand)
		{
			DisplayHand();
		}
	}

	void DisplayHand()
	{
		Vector3 newDir = Vector3.zero;

		hand.SetActive(true);
		hand.transform.localPosition = currentEvt.posHand;
		// Only the z angle is set, which turns the hand in the UI plane by dir degrees.
		newDir.z = currentEvt.dir;
		hand.transform.localEulerAngles = newDir;

		if (currentEvt.isMovingHand)
		{
			StartCoroutine(MoveHand());
		}
	}

	IEnumerator MoveHand()
	{
		float t = 0f;
		Vector3 startPos = hand.transform.localPosition;

		hand.transform.up = currentEvt.targetPosHand - hand.transform.localPosition;

		// Runs until StopAllCoroutines in StopIntervention. With speedAnimHand at 2, each slide to
		// the target takes 0.5 seconds, then the hand jumps back to its start.
		while (true)
		{
			while (t < 1f)
			{
				t += Time.deltaTime * speedAnimHand;

				hand.transform.localPosition = Vector3.Lerp(startPos, currentEvt.targetPosHand, t);
				
				yield return null;
			}

			hand.transform.localPosition = startPos;
			t = 0f;
			yield return null;
		}
	}

	public void StopIntervention()
	{
		if (!clickable)
			return;

		// This also ends MoveHand and any pending WaitForDelay; the chained branch restarts the
		// delay.
		StopAllCoroutines();

		if (currentEvt.addToTips)
		{
			// The last panel child is moved out, so the new indicator is placed before it, as in
			// InitTips.
			GameObject indic = panelIndicators.transform.GetChild(panelIndicators.transform.childCount - 1).gameObject;
			indic.transform.SetParent(transform);

			AddTip(currentEvt.text);

			indic.transform.SetParent(panelIndicators.transform);

			if (currentStateBubbleHelp < tips.Count - 1)
				rightArrow.SetActive(true);
			else
				rightArrow.SetActive(false);
		}

		// idFollowedBy is an index into eventsIntervention, and -1 ends the chain. A chained event
		// only swaps the text and currentEvt; bubbles and hand stay as they are.
		if (currentEvt.idFollowedBy != -1)
		{
			EventIntervention nextEvt = Settings.levelData.adventure.eventsIntervention[currentEvt.idFollowedBy];
			interventionText.text = nextEvt.text;

			currentEvt = nextEvt;

			StartCoroutine(WaitForDelay());
		}
		else
		{
			// Speed 0 pauses the animator while idle; PlayIntervention sets it back to 1.
			helpCharacterAnim.speed = 0f;
			helpCharacterAnim.SetBool("NeedToGoCenter", false);

			bg.SetActive(false);

			bubbleIntervention.SetActive(false);
			characterHelp.SetActive(true);
			bubbleHelp.SetActive(true);

			hand.SetActive(false);

			if (!MainManager.instance.isInEditMode)
				LevelManager.Freeze(false);
		}
	}

	public void OnPressHelpCharacter()
	{
		if (!clickable)
			return;

		// Presses are ignored while an intervention is shown, because NeedToGoCenter stays true
		// until StopIntervention clears it.
		if (!helpCharacterAnim.GetBool("NeedToGoCenter"))
		{
			// A lit glow means currentEvt is waiting, so it plays instead of the bubble toggling.
			if (glowNotify.activeSelf)
				PlayIntervention();
			else
			{
				bubbleHelp.SetActive(!bubbleHelp.activeSelf);

				if (bubbleHelp.activeSelf)
				{
					helpCharacterAnim.speed = 0f;
					glowNotify.SetActive(false);
					helpCharacterAnim.SetBool("HasNotif", false);
				}
				else
					helpCharacterAnim.speed = 1;
			}
		}
	}
	public void NextTip()
	{
		indicators[currentStateBubbleHelp].color = colorBase;
		currentStateBubbleHelp ++;

		leftArrow.SetActive(true);
		// There is no bounds check here; hiding the arrows at each end keeps the index in range.
		// With 3 tips, moving from 1 to 2 hides the right arrow.
		if (currentStateBubbleHelp >= indicators.Count - 1)
		{
			rightArrow.SetActive(false);
		}

		tipsText.text = tips[currentStateBubbleHelp];
		indicators[currentStateBubbleHelp].color = colorCurrent;
	}

	public void PreviousTip()
	{
		indicators[currentStateBubbleHelp].color = colorBase;
		currentStateBubbleHelp--;

		rightArrow.SetActive(true);
		if (currentStateBubbleHelp <= 0)
		{
			leftArrow.SetActive(false);
		}

		tipsText.text = tips[currentStateBubbleHelp];
		indicators[currentStateBubbleHelp].color = colorCurrent;
	}
}
