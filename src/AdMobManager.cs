/*
 * Initializes the ads SDK on Start, then loads a bottom smart banner and a rewarded video. Closing
 * a rewarded video starts a fresh load, so a later ShowRewardVideo has an ad once that load
 * completes. Other scripts use ShowRewardVideo and HideBanner.
 */
using UnityEngine;
using GoogleMobileAds.Api;
using System;

public class AdMobManager : MonoBehaviour
{
    BannerView bannerView;

    [HideInInspector]
    public RewardBasedVideoAd rewardBasedVideo;

    void Start()
    {
        string appId = "YOUR_ADMOB_APP_ID";
        MobileAds.Initialize(appId);

        this.rewardBasedVideo = RewardBasedVideoAd.Instance;
        rewardBasedVideo.OnAdClosed += HandleRewardBasedVideoClosed;

        RequestBanner();
        RequestRewardBasedVideo();
    }

    private void RequestBanner()
    {
        string adUnitId = "YOUR_BANNER_AD_UNIT_ID";

        bannerView = new BannerView(adUnitId, AdSize.SmartBanner, AdPosition.Bottom);

        // A saved adsRemoved flag hides the banner, but the load request below is still sent.
        bool adsRemoved = PlayerPrefsX.GetBool("adsRemoved", false);
        if (adsRemoved)
        {
            bannerView.Hide();
        }

        AdRequest request;

        // A stored npa of 0 (also the default when unset) or 1 adds the npa=1 extra; any other
        // stored value builds a plain request.
        if (PlayerPrefs.GetInt("npa", 0) == 0 || PlayerPrefs.GetInt("npa", 0) == 1)
        {
            request = new AdRequest.Builder()
                .AddExtra("npa", "1")
                .Build();
        }
        else
        {
            request = new AdRequest.Builder()
                .Build();
        }

        bannerView.LoadAd(request);
        bannerView.OnAdFailedToLoad += HandleOnAdFailedToLoad;
    }

    private void RequestRewardBasedVideo()
    {
        string adUnitId = "YOUR_REWARDED_AD_UNIT_ID";

        AdRequest request = new AdRequest.Builder()
            .Build();

        rewardBasedVideo.LoadAd(request, adUnitId);
    }

    public void ShowRewardVideo()
    {
        // Does nothing if no rewarded ad has finished loading.
        if (rewardBasedVideo.IsLoaded())
        {
            rewardBasedVideo.Show();
        }
    }

    public void HideBanner()
    {
        bannerView.Hide();
    }

    public void HandleOnAdFailedToLoad(object sender, AdFailedToLoadEventArgs args)
    {
        Debug.Log("HandleFailedToReceiveAd event received with message: " + args.Message);
    }

    public void HandleRewardBasedVideoClosed(object sender, EventArgs args)
    {
        // Reloads right after closing so the next show has an ad.
        RequestRewardBasedVideo();
    }

}
