/*
 * Counts finished games and player deaths separately. Each time a count reaches its configured
 * threshold, it is reset, and a Unity Ads video is shown if activated is set. Awake initializes
 * the Unity Ads SDK once. OnGameEnd and OnPlayerDeath are the entry points. ShowUnityAd sends the
 * show result to OnAdResult, which only logs it.
 */
using UnityEngine;
using UnityEngine.Advertisements;
using Renvevo;

public class AdsManager : Singleton<AdsManager>
{
    [SerializeField]
    private bool activated;

    private int amountOfGamePlayed;
    [SerializeField]
    private int amountOfGameToPlayAd = 3;

    private int amountOfDeath;
    [SerializeField]
    private int amountOfDeathToPlayAd = 6;

    private string gameID = "YOUR_GAME_ID";

    protected override void Awake()
    {
        base.Awake();

        if (!Advertisement.isInitialized)
        {
            // The second argument turns on Unity Ads test mode.
            Advertisement.Initialize(gameID, true);
        }
    }

    public void OnGameEnd()
    {
        amountOfGamePlayed++;

        // This is an equality test, so with a threshold of 3 the ad triggers on games 3, 6, 9 and
        // so on. A threshold of zero or below is never reached, because the counter starts at 1.
        if (amountOfGamePlayed == amountOfGameToPlayAd)
        {
            // The counter resets whether or not ads are activated.
            amountOfGamePlayed = 0;

            if (activated)
            {
                ShowUnityAd("video", true);
            }

        }
    }

    public void OnPlayerDeath()
    {
        amountOfDeath++;

        if (amountOfDeath == amountOfDeathToPlayAd)
        {
            amountOfDeath = 0;

            if (activated)
            {
                ShowUnityAd("video", true);
            }
        }
    }

    public void ShowUnityAd(string placementID, bool enableCallback)
    {
        // A placement that is not ready is skipped with a warning, and the request is not retried.
        if (!Advertisement.IsReady(placementID))
        {
            Debug.LogWarning("Ad is not ready for " + placementID);
        }
        else
        {
            ShowOptions options = new ShowOptions();

            if (enableCallback)
            {
                options.resultCallback = OnAdResult;
            }
            Advertisement.Show(placementID, options);
        }
    }

    private void OnAdResult(ShowResult result)
    {
        switch (result)
        {
            case ShowResult.Finished:
                Debug.Log("AD was shown successfully and played throughout");
                break;
            case ShowResult.Skipped:
                Debug.Log("AD was shown successfully and skipped");
                break;
            case ShowResult.Failed:
                Debug.Log("AD display failed");
                break;
        }
    }
}
