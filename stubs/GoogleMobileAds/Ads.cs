// Stand-in for Google Mobile Ads: no ad network here. Showing or hiding the banner and showing an
// interstitial print a line; a rewarded video prints a line and pays the ad unit's reward, 30 hints.
using System;
using UnityEngine;

namespace GoogleMobileAds.Api
{
    public class Reward
    {
        public string Type;
        public double Amount;
    }

    public class BannerView
    {
        readonly string adUnitId;
        bool shown;
        public BannerView(string adUnitId) { this.adUnitId = adUnitId; }
        public void Show() { if (!shown) Engine.Log("[ad] banner shown " + adUnitId); shown = true; }
        public void Hide() { if (shown) Engine.Log("[ad] banner hidden " + adUnitId); shown = false; }
    }

    public class InterstitialAd
    {
        readonly string adUnitId;
        public InterstitialAd(string adUnitId) { this.adUnitId = adUnitId; }
        public void Show() { Engine.Log("[ad] interstitial " + adUnitId); }
    }

    public class RewardedAd
    {
        readonly string adUnitId;
        public RewardedAd(string adUnitId) { this.adUnitId = adUnitId; }
        public void Show(Action<Reward> onRewarded)
        {
            var reward = new Reward { Type = "hint", Amount = 30 };
            Engine.Log("[ad] rewarded video " + adUnitId + ": " + reward.Amount + " " + reward.Type);
            if (onRewarded != null) onRewarded(reward);
        }
    }
}
