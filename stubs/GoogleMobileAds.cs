/*
 * Stand-in for the Google Mobile Ads plugin (no ad service): banners and rewarded videos print what
 * they show and load, and a loaded video plays at once and grants its reward.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace GoogleMobileAds.Api
{
    public static class MobileAds
    {
        public static void Initialize(string appId)
        {
            Console.WriteLine("[ads] initialized for " + appId);
        }
    }

    public class AdRequest
    {
        internal Dictionary<string, string> extras = new Dictionary<string, string>();

        public class Builder
        {
            AdRequest request = new AdRequest();

            public Builder AddExtra(string key, string value)
            {
                request.extras[key] = value;
                return this;
            }

            public AdRequest Build() => request;
        }

        public override string ToString() => "{" + string.Join(", ", extras.Select(e => e.Key + "=" + e.Value)) + "}";
    }

    public enum AdSize
    {
        SmartBanner
    }

    public enum AdPosition
    {
        Bottom
    }

    public class AdFailedToLoadEventArgs : EventArgs
    {
        public string Message { get; set; }
    }

    public class CustomNativeEventArgs : EventArgs
    {
    }

    public class Reward : EventArgs
    {
        public string Type { get; set; }

        public double Amount { get; set; }
    }

    // Shown over the screen from the moment it is made; the latest banner is the one on screen.
    public class BannerView
    {
        public static BannerView Latest { get; private set; }

        public bool Shown { get; private set; }

        public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;

        /// <summary>
        /// Here a banner is shown as soon as it is made; in the plugin, it appears only once LoadAd
        /// has loaded an ad.
        /// </summary>
        public BannerView(string adUnitId, AdSize adSize, AdPosition position)
        {
            Shown = true;
            Latest = this;
            Console.WriteLine($"[ads] banner {adUnitId} shown at {position}");
        }

        public void Hide()
        {
            Shown = false;
            Console.WriteLine("[ads] banner hidden");
        }

        public void LoadAd(AdRequest request)
        {
            Console.WriteLine("[ads] banner loads with extras " + request);
        }
    }

    // One for the program, as in the plugin.
    public class RewardBasedVideoAd
    {
        public static RewardBasedVideoAd Instance { get; } = new RewardBasedVideoAd();

        bool loaded;

        public event EventHandler<Reward> OnAdRewarded;

        public event EventHandler<EventArgs> OnAdClosed;

        public void LoadAd(AdRequest request, string adUnitId)
        {
            // Here loading succeeds at once, with no request made.
            loaded = true;
            Console.WriteLine($"[ads] rewarded video {adUnitId} loaded with extras {request}");
        }

        public bool IsLoaded() => loaded;

        public void Show()
        {
            if (loaded)
            {
                loaded = false;
                Console.WriteLine("[ads] rewarded video plays to its end");
                // The reward here is always 1 of type "coins"; in the plugin, the reward comes
                // from the ad unit's settings.
                OnAdRewarded?.Invoke(this, new Reward { Type = "coins", Amount = 1 });
                OnAdClosed?.Invoke(this, EventArgs.Empty);
            }
        }
    }
}
