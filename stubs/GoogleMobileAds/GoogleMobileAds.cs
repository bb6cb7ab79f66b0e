// A stand-in for the Google Mobile Ads plugin (3.x API): no ad ever loads. LoadAd raises
// OnAdFailedToLoad with "No fill" at once; Show, Hide and Destroy do nothing.
using System;

namespace GoogleMobileAds.Api
{
    public enum AdPosition
    {
        Top
    }

    public class AdSize
    {
        public static readonly AdSize SmartBanner = new AdSize();

        AdSize()
        {
        }
    }

    public class AdRequest
    {
        public const string TestDeviceSimulator = "SIMULATOR";

        public class Builder
        {
            public Builder AddTestDevice(string deviceId)
            {
                return this;
            }

            public AdRequest Build()
            {
                return new AdRequest();
            }
        }
    }

    public class AdFailedToLoadEventArgs : EventArgs
    {
        public string Message { get; set; }
    }

    public class BannerView
    {
        // Never raised, so its handlers are not kept.
        public event EventHandler<EventArgs> OnAdLoaded { add { } remove { } }
        public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;

        public BannerView(string adUnitId, AdSize adSize, AdPosition position)
        {
        }

        public void LoadAd(AdRequest request)
        {
            AdService.NoFill(this, OnAdFailedToLoad);
        }

        public void Show() { }
        public void Hide() { }
        public void Destroy() { }
    }

    public class InterstitialAd
    {
        // Never raised, so its handlers are not kept.
        public event EventHandler<EventArgs> OnAdLoaded { add { } remove { } }
        public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;

        public InterstitialAd(string adUnitId)
        {
        }

        public void LoadAd(AdRequest request)
        {
            AdService.NoFill(this, OnAdFailedToLoad);
        }

        public bool IsLoaded()
        {
            return false;
        }

        public void Show() { }
        public void Destroy() { }
    }

    static class AdService
    {
        internal static void NoFill(object ad, EventHandler<AdFailedToLoadEventArgs> failed)
        {
            if (failed != null)
            {
                failed(ad, new AdFailedToLoadEventArgs { Message = "No fill" });
            }
        }
    }
}
