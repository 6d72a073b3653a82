/*
 * Forwards to AdsManager, so one finished game counts toward the ad threshold.
 */
using UnityEngine;
using UnityEngine.Advertisements;

using Renvevo;

public class MobileAdsHelper : MonoBehaviour {

    public void CallAdIncrement()
    {
        AdsManager.Instance.OnGameEnd();
    }
}
