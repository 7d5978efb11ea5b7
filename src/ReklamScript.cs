/*
 * Shows and hides ads through static methods. Each ad object is made on first use, then kept and
 * reused for the rest of the process.
 */
using System;
using GoogleMobileAds.Api;

/// <summary>
/// The game's ads: the banner, interstitials and the rewarded video.
/// </summary>
public static class ReklamScript
{
    static BannerView banner;
    static InterstitialAd interstitial;
    static RewardedAd rewarded;

    public static void BannerGoster()
    {
        if (banner == null)
            banner = new BannerView("ca-app-pub-banner");
        banner.Show();
    }

    public static void BannerGizle()
    {
        if (banner != null)
            banner.Hide();
    }

    public static void InsterstitialGoster()
    {
        if (interstitial == null)
            interstitial = new InterstitialAd("ca-app-pub-interstitial");
        interstitial.Show();
    }

    /// <summary>
    /// odulAlindi goes straight to the rewarded ad's Show, which calls it with the reward.
    /// </summary>
    public static void RewardedReklamGoster(Action<Reward> odulAlindi)
    {
        if (rewarded == null)
            rewarded = new RewardedAd("ca-app-pub-rewarded");
        rewarded.Show(odulAlindi);
    }
}
