/*
 * Drives the end-of-level result popup. UpdatePopup resets every counter, hides the panels by
 * scaling them to zero and starts a coroutine that pops them in one after another. Update then
 * counts the time, currency and honor values up toward their targets in small timed steps, and
 * each counter runs only while its panel is scaled up. Clicking a star animates a rating of 1 to
 * 5, kept in currentRank, which Send and Restart pass on. GainHonor swaps the result panels for
 * the honor and reward panels, which starts the honor and currency counting. OnEnable must run
 * before CallbackHonor or any honor step, because it fetches the rank display they use.
 */
using I2.Loc;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Renvevo;
using Renvevo.Achievement;
using Renvevo.Level;
using Renvevo.Shop;
using Renvevo.Utilities;
using MoreMountains.CorgiEngine;
using System.Linq;

public class GradeManagement : MonoBehaviour
{
    public Image lockedImg;
    [Header("Stars")]
    public Image star1, star2, star3, star4, star5;
    public GradeVoteStar stars;

    [Header("Sprites")]
    public Sprite starEmpty, starNormal;

    [Header("Texts")]
    public Text timeText, timeNumber, bestTimeText, bestTimeNumber, scoreText, honorText, currenciesText;

    [Header("Game Objects")]
    public GameObject LB, RB, objTime, objBestTime, objHonor, objScore, objStars, rewardPanel, waitPanel, buttons, honorButton;

    [Header("else")]
    public int currentRank;
    [HideInInspector]
    public bool canReward;
    [HideInInspector]
    public int maxCurrencies = 0;
    /// <summary>
    /// maxTime is counted in hundredths of a second and is set by UpdatePopup; maxHonor is set by
    /// CallbackHonor.
    /// </summary>
    private int maxTime, maxHonor, maxScore = 0;
    private int currentCurrency = 0;
    private int currentTime = 0;
    private int currentHonor = 0;
    private int currentScore = 0;
    /// <summary>
    /// Each cooldown adds up elapsed seconds, and each timing value is the delay a cooldown must
    /// exceed before its counter takes another step.
    /// </summary>
    private float cooldownCurrency = 0f;
    private float cooldownTime = 0f;
    private float cooldownHonor = 0f;
    private float timingCurrency = 0f;
    private float timingTime = 0f;
    private float timingHonor = 0f;
    /// <summary>
    /// speedTimeText is the number of hundredths of a second that each time step adds.
    /// </summary>
    public float waitTimeAnimation = 0.3f, speedTimeText = 42;
    private int intTime;
    private int minutes;
    private int seconds;
    private int fraction;
    private SelectDivisionRank displayRank;
    /// <summary>
    /// A negative value means the inspector speed has not been stored yet. UpdatePopup stores it on
    /// its first call and restores it on later calls, because UpdateTimeText slows the speed near
    /// the end of a count.
    /// </summary>
    private float baseSpeedTimeText = -1f;

    private void OnEnable()
    {
        ControllerSystem.Instance.SetPopupFinishGame(this);

        // CallbackHonor and UpdateHonortext both use displayRank, so they depend on this lookup.
        displayRank = objHonor.GetComponent<SelectDivisionRank>();

        currenciesText.text = currentCurrency.ToString() + " x";
        UpdateBestScore();

        timingCurrency = 0;
        timingTime = 0;
        timingHonor = 0;

        // The LB and RB hints are shown only when a controller is connected.
        if(ControllerSystem.Instance.hasController == true)
        {
            LB.SetActive(true);
            RB.SetActive(true);
        }
        else
        {
            LB.SetActive(false);
            RB.SetActive(false);
        }
    }

    private void Update()
    {
        // A counter steps only while its target is positive and not yet reached and its panel has
        // a scale above zero. Each else belongs to the innermost if. With a timing of 0, a counter
        // steps every second frame.
        if (maxCurrencies > 0 && currentCurrency < maxCurrencies)
            if (rewardPanel.transform.localScale.x > 0)
                if (cooldownCurrency > timingCurrency) UpdateCurrenciesText();
                else cooldownCurrency += Time.deltaTime;

        if (maxTime > 0 && currentTime < maxTime)
            if (objTime.transform.localScale.x > 0)
                if (cooldownTime > timingTime) UpdateTimeText();
                else cooldownTime += Time.deltaTime;

        if (maxHonor > 0 && currentHonor < maxHonor)
            if (objHonor.transform.localScale.x > 0)
                if (cooldownHonor > timingHonor) UpdateHonortext();
                else cooldownHonor += Time.deltaTime;
    }

    private void UpdateTimeText()
    {
        cooldownTime = 0;
        // The float speed is truncated to an int here, so a speed of 20.5 adds 20.
        currentTime += (int)speedTimeText;
        currentTime = Mathf.Min(currentTime, maxTime);
        // Worked example: currentTime 7543 gives intTime 75, minutes 1, seconds 15 and fraction
        // 43, which displays as " 01:15:43".
        intTime = currentTime / 100;
        minutes = intTime / 60;
        seconds = intTime % 60;
        fraction = currentTime % 100;

        timeText.text = LocalizationManager.GetTermTranslation("Your time");
        timeNumber.text = string.Format(" {0:00}:{1:00}:{2:00}", minutes, seconds, fraction);

        // In the last 2 seconds the step shrinks to one eighth of the remaining time, with a
        // minimum of 1. For example, 160 hundredths remaining gives a step of 20.
        if ((maxTime - currentTime) < 200)
            speedTimeText = Mathf.Max((maxTime - currentTime) / 8f, 1);

        // Update stops calling this once the target is reached, so the pop plays once per count.
        if (maxTime <= currentTime)
            PopJuicyText(timeText.gameObject);
    }

    private void UpdateBestScore()
    {
        // bestTime is in seconds. For example, 75.43 gives minutes 1, seconds 15, and fraction
        // Round(0.43 * 100) = 43.
        float minutes = Mathf.Floor(Settings.levelData.bestTime / 60);
        float seconds = Mathf.Floor(Settings.levelData.bestTime % 60);
        float fraction = Mathf.Round((Settings.levelData.bestTime - Mathf.Floor(Settings.levelData.bestTime)) * 100);
        Debug.Log(Settings.levelData.bestTime + " __ " + Mathf.Floor(Settings.levelData.bestTime) + " : " +fraction);

        bestTimeText.text = LocalizationManager.GetTermTranslation("Best time");
        bestTimeNumber.text = string.Format(" {0:00}:{1:00}:{2:00}", minutes, seconds, fraction);
    }

    public void UpdateCurrenciesText()
    {
        cooldownCurrency = 0;
        currentCurrency++;
        currenciesText.text = currentCurrency.ToString() + " x";
        // The last steps slow down: the delay becomes 1 / (remaining + 1). For example, with 3
        // left the next step waits 0.25 s.
        if ((maxCurrencies - currentCurrency) < 5)
            timingCurrency = 1 / ((float)maxCurrencies - (float)currentCurrency + 1);
        if (maxCurrencies <= currentCurrency)
            PopJuicyText(currenciesText.gameObject);
    }

    private void UpdateHonortext()
    {
        cooldownHonor = 0;
        currentHonor ++;
        // Each step also moves the rank display forward by one point of honor.
        displayRank.AddHonor(1);

        int diff = (maxHonor - currentHonor);
        // The text shows the honor still to come, not the honor gained so far.
        honorText.text = "+ " + diff;

        if (diff < 5)
            timingHonor = 1 / ((float)maxHonor - (float)currentHonor + 1);

        if (maxHonor <= currentHonor)
            PopJuicyText(honorText.gameObject);
    }

    private void UpdateScoreText()
    {
        currentScore ++;
        scoreText.text = currentScore.ToString();

        if (maxScore <= currentScore)
            PopJuicyText(scoreText.gameObject);
    }

    private void PopJuicyText(GameObject target)
    {
        // Spawns a clone at the same place and under the same parent, then fades it out; the
        // original text stays in place.
        GameObject popText = Instantiate(target, target.transform.position, target.transform.localRotation, target.transform.parent) as GameObject;
        Animator anim = popText.GetComponent<Animator>();
        if (anim != null) anim.Play("JuicyText_Fade");
    }

    public void UpdatePopup(float timeToComplete, int score, bool isNew)
    {
        // Converts seconds to truncated hundredths, so 12.345 s becomes a target of 1234.
        maxTime = (int)(timeToComplete * 100);
        currentRank = 0;
        if (baseSpeedTimeText < 0) baseSpeedTimeText = speedTimeText;
        else speedTimeText = baseSpeedTimeText;
        currentTime = 0;
        currentCurrency = 0;
        currentHonor = 0;
        // Currency counting stays idle until some other code sets maxCurrencies, because it is a
        // public field.
        maxCurrencies = 0;
        cooldownTime = 0;
        cooldownCurrency = 0;
        cooldownHonor = 0;
        timingCurrency = 0;
        timingHonor = 0;
        currenciesText.text = currentCurrency.ToString() + " x";

        // A scale of zero both hides these panels and keeps Update from counting until each panel
        // is popped in.
        objTime.transform.localScale = Vector3.zero;
        objBestTime.transform.localScale = Vector3.zero;
        objScore.transform.localScale = Vector3.zero;
        objStars.transform.localScale = Vector3.zero;
        buttons.transform.localScale = Vector3.zero;
        rewardPanel.transform.localScale = Vector3.zero;
        waitPanel.transform.localScale = Vector3.zero;
        objHonor.transform.localScale = Vector3.zero;
        honorButton.transform.localScale = Vector3.zero;

        gameObject.SetActive(true);
        // The object is activated first because Unity cannot start a coroutine on an inactive
        // GameObject.
        StartCoroutine(AnimProgressGrade(isNew));

        star1.sprite = starEmpty;
        star2.sprite = starEmpty;
        star3.sprite = starEmpty;
        star4.sprite = starEmpty;
        star5.sprite = starEmpty;
    }

    public void CallbackHonor(int rank, int honor)
    {
        displayRank.Initialization(rank, honor, Main.ranks);
        // The honor target is the profile total minus the given honor. For example, 150 - 120 = 30
        // steps.
        maxHonor = Main.UserData.profile.honor - honor;
    }

    IEnumerator AnimProgressGrade(bool isNew)
    {
        // Panels appear at multiples of waitTimeAnimation, which is 0.3, 0.6, 0.9 and 1.2 s with
        // the default value.
        yield return new WaitForSeconds(waitTimeAnimation);
        PopinAnimation(objTime);

        yield return new WaitForSeconds(waitTimeAnimation);
        PopinAnimation(objBestTime);

        yield return new WaitForSeconds(waitTimeAnimation);
        PopinAnimation(objStars);

        yield return new WaitForSeconds(waitTimeAnimation);
        PopinAnimation(honorButton);
    }

    private void PopinAnimation(GameObject g)
    {
        g.SetActive(true);
        // Button input is enabled on pop-in and disabled again in PopoutAnimation.
        if (g.GetComponent<ButtonsManager>() != null)
            g.GetComponent<ButtonsManager>().enabled = true;
        g.transform.localScale = Vector3.zero;
        iTween.ScaleTo(g, iTween.Hash("x", 1, "y", 1, "z", 1, "time", 0.4, "delay", 0.2, "easetype", iTween.EaseType.easeOutBack));
    }

    private void PopoutAnimation(GameObject g)
    {
        g.transform.localScale = Vector3.one;
        if (g.GetComponent<ButtonsManager>() != null)
            g.GetComponent<ButtonsManager>().enabled = false;
        // Only x and y shrink to zero; z is set to 1.
        iTween.ScaleTo(g, iTween.Hash("x", 0, "y", 0, "z", 1, "time", 0.4, "delay", 0.2, "easetype", iTween.EaseType.easeOutBack));
    }

    public void OnClickStar(int value)
    {
        // The list order maps a rating of n to the first n stars.
        List<Image> listStar = new List<Image> { star1, star2, star3, star4, star5 };

        stars.StarsClicked();
        StartCoroutine(AnimateStars(value, currentRank, listStar));
    }

    /// <summary>
    /// newRank is the new rating, oldRank is the current one, and starImages holds the five stars in order. Stars above
    /// the new rating shrink from the top down, and stars between the old and new rating grow from
    /// the bottom up. Only one of the two loops runs for a given pair.
    /// </summary>
    IEnumerator AnimateStars(int newRank, int oldRank, List<Image> starImages)
    {
        // Example with old 4 and new 2: i runs 4 and then 3, which shrinks the stars at index 3
        // and 2.
        for (int i = oldRank; i > newRank; i--)
        {
            iTween.ScaleTo(starImages[i - 1].gameObject, iTween.Hash("x", 0, "y", 0, "z", 0, "time", 0.1,  "easetype", iTween.EaseType.easeInCubic));
            // ScaleDownSuite waits just past the 0.1 s shrink, then shows the empty sprite and
            // restores full scale.
            StartCoroutine(ScaleDownSuite(starImages[i - 1]));
                yield return new WaitForSeconds(0.04f);
        }

        // Example with old 1 and new 3: i runs 1 and then 2, which grows the stars at index 1 and
        // 2.
        for (int i = oldRank; i < newRank; i++)
        {
            // Each star is set to zero scale and given the filled sprite before it grows.
            starImages[i].gameObject.transform.localScale = Vector3.zero;
            starImages[i].sprite = starNormal;

            iTween.ScaleTo(starImages[i].gameObject, iTween.Hash("x", 1, "y", 1, "z", 1, "time", 0.3, "delay", 0.1, "easetype", iTween.EaseType.easeOutBack));

            yield return new WaitForSeconds(0.04f);
        }

        // currentRank updates only after the whole animation, so another click during it still
        // starts from the old rating.
        currentRank = newRank;
    }

    IEnumerator ScaleDownSuite(Image star)
    {
        yield return new WaitForSeconds(0.11f);
        star.sprite = starEmpty;
        star.gameObject.transform.localScale = Vector3.one;
    }

    public void Send()
    {
        ControllerSystem.Instance.ChangeState(true);
        LevelGround.Instances.Clear();
        // A rating outside 1 to 5, such as 0 when no star was clicked, returns to the main scene
        // without sending a rating. Otherwise the code increments the markLevels achievement
        // counter and sends the rating.
        if (currentRank < 1 || currentRank > 5)
        {
            LevelManager.hasWon = false;
            Main.LoadMainScene();
        }
        else
        {
            LevelManager.hasWon = false;
            AchievementManager.Instance.IncrementCounter(_CONDITIONS.markLevels, 1);
            Main.PlayRate(Settings.levelData.iD, currentRank);
        }
    }

    public void Restart()
    {
        LevelManager.hasWon = false;
        ControllerSystem.Instance.ChangeState(true);
        // The player is reset and the state is set back to Play before the rating is sent with the
        // replay request.
        PlayerManager.Instance.SimpleLevelReset();
        ControllerSystem.Instance.ChangeState(ControllerSystem.State.Play, false);
        Main.PlayRateNReplay(Settings.levelData.iD, currentRank);
    }

    public void shareLevel()
    {
        string shareLink = Tools.buildShareLink(Settings.levelData.iD);
        PopupManager.instance.openShareLevelPopup("PlayMenuDetails", shareLink);
    }

    public void GainHonor()
    {
        // Scaling objHonor and rewardPanel up here is what lets Update start the honor and
        // currency counters.
        PopoutAnimation(objTime);
        PopoutAnimation(objBestTime);
        PopoutAnimation(objStars);
        PopoutAnimation(honorButton);

        PopinAnimation(objHonor);
        PopinAnimation(rewardPanel);
        PopinAnimation(waitPanel);
        PopinAnimation(buttons);

        SetHonor();
    }

    private void SetHonor()
    {
        
    }
}
