/*
 * Holds at most one loaded rewarded ad and one interstitial from Fyber, requesting each at Start
 * and again after each is shown. Showing a rewarded ad takes it out of its slot and marks
 * isShowingAd until the ad ends. Its end is then raised as OnRewardedAdResult with the placement
 * that was asked for. Interstitials are limited by play time and a cooldown.
 */
using System;
using FyberPlugin;
using UnityEngine;

public class AdManager : MonoBehaviour
{
    public enum RewardedVideoResult
    {
        CLOSE_FINISHED,
        CLOSE_ABORTED,
        ERROR
    }

    public delegate void RewardedAdResult(string placementId, AdStatus status, RewardedVideoResult result);

    public static event RewardedAdResult OnRewardedAdResult;
    public static event Action OnRewardedAdRemoved;

    public static AdManager Instance;

    public string rewardedPlacementId = "Revive";
    public string outOfFlowRewardedPlacementId = "SkinAd";
    public string interstitialPlacementId = "GameOver";

    public float InterstitialMinPlayTime = 30;
    public float interstitialCooldown = 120;

    Ad rewardedAd;
    Ad interstitialAd;
    bool isShowingAd;
    float nextInterstitialTime;

    void Awake()
    {
        Instance = this;
    }

    void Start()
    {
        RequestRewardedAd();
        RequestInterstitialAd();
    }

    public bool CanShowRewardedAd()
    {
        return !isShowingAd;
    }

    public bool IsRewardedAdLoaded()
    {
        return rewardedAd != null;
    }

    public void RequestRewardedAd()
    {
        Fyber.Request(AdFormat.REWARDED_VIDEO, rewardedPlacementId, ad => rewardedAd = ad);
    }

    public void ShowRewardedAd()
    {
        ShowRewardedAd(rewardedPlacementId);
    }

    public void ShowOutOfFlowRewardedAd()
    {
        ShowRewardedAd(outOfFlowRewardedPlacementId);
    }

    // An ad that is no longer loaded is reported removed; a shown ad's end is reported, and the next one requested.
    void ShowRewardedAd(string placementId)
    {
        if (rewardedAd == null)
        {
            if (OnRewardedAdRemoved != null)
                OnRewardedAdRemoved();
            return;
        }

        Ad ad = rewardedAd;
        // The slot is cleared before the ad starts, so a second show before the next ad loads
        // raises OnRewardedAdRemoved instead.
        rewardedAd = null;
        isShowingAd = true;
        // The one loaded ad serves both placements. It takes the id of the placement asked for,
        // "Revive" or "SkinAd" by default.
        ad.PlacementId = placementId;

        ad.Start(result =>
        {
            isShowingAd = false;

            if (OnRewardedAdResult != null)
                OnRewardedAdResult(placementId, result.Status, result.Status == AdStatus.OK ? (RewardedVideoResult)Enum.Parse(typeof(RewardedVideoResult), result.Message) : RewardedVideoResult.ERROR);

            RequestRewardedAd();
        });
    }

    // Only after a game longer than InterstitialMinPlayTime, and not again within interstitialCooldown seconds.
    public bool CanShowInterstitialAd(float playTime)
    {
        // For example, after an interstitial shown at Time.time 100, nextInterstitialTime is 220.
        // A 45 s game ending at 200 then shows none, and one ending at 230 may.
        return playTime > InterstitialMinPlayTime && interstitialAd != null && !isShowingAd && Time.time >= nextInterstitialTime;
    }

    public void ShowInterstitialAd()
    {
        if (interstitialAd == null)
            return;

        Ad ad = interstitialAd;
        interstitialAd = null;
        nextInterstitialTime = Time.time + interstitialCooldown;
        ad.Start(result => RequestInterstitialAd());
    }

    void RequestInterstitialAd()
    {
        Fyber.Request(AdFormat.INTERSTITIAL, interstitialPlacementId, ad => interstitialAd = ad);
    }
}
