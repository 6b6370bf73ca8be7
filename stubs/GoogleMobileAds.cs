// Stand-in for the mobile ads plugin and its ad service, which can't be had here: no network; an
// interstitial shown is a line on the console and one more in the count.
using System;
using GoogleMobileAds.Api;
using GoogleMobileAds.Common;

namespace GoogleMobileAds.Api
{
    public class AdSize
    {
    }

    public class AdRequest
    {
    }
}

namespace GoogleMobileAds
{
    /// <summary>The ad service's side of one interstitial ad unit.</summary>
    public class InterstitialClient : IGoogleMobileAdsInterstitialClient
    {
        public static int adsShown;
        string adUnitId;
        bool loaded;

        public void CreateInterstitialAd(string adUnitId)
        {
            this.adUnitId = adUnitId;
            loaded = false;
        }

        public void LoadAd(AdRequest request) => loaded = adUnitId != null;

        public bool IsLoaded() => loaded;

        public void ShowInterstitial()
        {
            adsShown++;
            loaded = false;
            Console.WriteLine("Interstitial shown: " + adUnitId);
        }

        public void DestroyInterstitial()
        {
            adUnitId = null;
            loaded = false;
        }
    }
}

/// <summary>Gives the application's one interstitial manager.</summary>
public static class EasyGoogleMobileAds
{
    static readonly InterstitialManager interstitialManager = new InterstitialManager();

    public static InterstitialManager GetInterstitialManager() => interstitialManager;
}

/// <summary>Prepares an interstitial and shows it when one is loaded, then loads the next.</summary>
public class InterstitialManager
{
    readonly IGoogleMobileAdsInterstitialClient client = new GoogleMobileAds.InterstitialClient();

    public void PrepareInterstitial(string adUnitId)
    {
        client.CreateInterstitialAd(adUnitId);
        client.LoadAd(new AdRequest());
    }

    public void ShowInterstitial()
    {
        if (client.IsLoaded())
        {
            client.ShowInterstitial();
            client.LoadAd(new AdRequest());
        }
    }
}
