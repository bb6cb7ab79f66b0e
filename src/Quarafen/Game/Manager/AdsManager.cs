/*
 * Keeps one persistent manager for a banner and an interstitial from the Google Mobile Ads SDK.
 * The load calls create the ad objects and send test-device requests. The SDK's loaded and failed
 * events set the two public flags that showInterstitial and other code read. A loaded banner is
 * hidden, then shown only in certain level states read from LevelBase.Instance.
 */
using System;
using GoogleMobileAds.Api;
using Quarafen.Game.Level;
using UnityEngine;

namespace Quarafen.Game.Manager
{
	public class AdsManager : MonoBehaviour
	{
		/// <summary>
		/// Set by the first instance to wake; cleared on application quit, so Instance then returns
		/// null.
		/// </summary>
		private static AdsManager _instance;
		public BannerView bannerView;

		public bool isLoadedBanner;

		public bool isLoadedInterstitialAd;

		public InterstitialAd interstitialAd;

		private void Awake()
		{
			// The first instance registers itself; a later one destroys its own game object, so
			// Instance keeps pointing at the first.
			if (_instance == null) {
				_instance = this;
			} else if (_instance != this) {
				UnityEngine.Object.Destroy (base.gameObject);
			}
			UnityEngine.Object.DontDestroyOnLoad (base.gameObject);
		}

		private void OnApplicationQuit()
		{
			_instance = null;
		}

		public void LoadBanner()
		{
			string adUnitId = "YOUR_BANNER_AD_UNIT_ID";

            Debug.Log("Load Banner");

			// The view is built once and reused, so its handlers are attached only once; each
			// later call sends a fresh request to the same view.
			if (bannerView == null) {
				bannerView = new BannerView (adUnitId, AdSize.SmartBanner, AdPosition.Top);

				bannerView.OnAdLoaded += this.bannerView_AdLoaded;

				bannerView.OnAdFailedToLoad += this.bannerView_AdFailedToLoad;
			}

            AdRequest request = new AdRequest.Builder ().AddTestDevice (AdRequest.TestDeviceSimulator)
                .AddTestDevice ("YOUR_TEST_DEVICE_ID_1")
                .AddTestDevice ("YOUR_TEST_DEVICE_ID_2")
                .Build ();
            
            // Load the banner with the request.
            bannerView.LoadAd (request);
        }

		public void LoadInterstitialAd()
		{
			string adUnitId = "YOUR_INTERSTITIAL_AD_UNIT_ID";

			// A new interstitial is built only while none is marked loaded, and the one it
			// replaces is destroyed. The loaded handler sets the flag.
			if (!isLoadedInterstitialAd) {
				if (interstitialAd != null) {
					interstitialAd.Destroy ();
				}
				interstitialAd = new InterstitialAd (adUnitId);
				interstitialAd.OnAdLoaded += this.interstitial_AdLoaded;
				interstitialAd.OnAdFailedToLoad += this.interstitial_AdFailedToLoad;

				Debug.Log("Load InterstitialAd");

				AdRequest request = new AdRequest.Builder ().AddTestDevice (AdRequest.TestDeviceSimulator)
					.AddTestDevice ("YOUR_TEST_DEVICE_ID_1")
					.AddTestDevice ("YOUR_TEST_DEVICE_ID_2")
					.Build ();

				// Load the interstitial with the request.
				interstitialAd.LoadAd (request);
			}
		}

		private void interstitial_AdFailedToLoad (object sender, AdFailedToLoadEventArgs e)
		{
			isLoadedInterstitialAd = false;
			print ("BEM Show InterstitialAd failed " + e.Message);
		}

		private void interstitial_AdLoaded (object sender, EventArgs e)
		{
			print ("Loaded InterstitialAd successful");
			isLoadedInterstitialAd = true;
		}

		public void showInterstitial ()
		{
			// The SDK's IsLoaded and the flag must both agree. Clearing the flag before Show makes
			// the next LoadInterstitialAd build a new interstitial and destroy this one.
			if (interstitialAd != null && interstitialAd.IsLoaded () && isLoadedInterstitialAd) {
				isLoadedInterstitialAd = false;
				interstitialAd.Show ();
			}
		}

		private void bannerView_AdLoaded (object sender, EventArgs e)
		{
			// The banner is hidden first and shown again only when a level exists and is paused,
			// failed or complete, or is loading with groundData.is_banner set; with no level it
			// stays hidden.
			isLoadedBanner = true;

			if (bannerView != null) {
				bannerView.Hide ();
			}
			LevelBase instance = LevelBase.Instance;

            if (instance != null) {
				if (instance.State == LevelState.PAUSE 
					|| instance.State == LevelState.FAIL 
					|| instance.State == LevelState.COMPLETE) 
				{
					if (bannerView != null) {
						bannerView.Show ();
					}
				} else if (instance.State == LevelState.LOADING && instance.groundData.is_banner && bannerView != null) {
					bannerView.Show ();
				}
			}

            Debug.Log("Loaded Banner successful");
        }

		private void bannerView_AdFailedToLoad (object sender, AdFailedToLoadEventArgs e)
		{
			isLoadedBanner = false;
			print ("BEM Loaded Banner failed " + e.Message);
		}

		private void OnDestroy()
		{
			// Releases the SDK ad objects this manager created.
			if (bannerView != null) {
				bannerView.Destroy ();
			}
			if (interstitialAd != null) {
				interstitialAd.Destroy ();
			}
		}

		public static AdsManager Instance { get { return _instance; } }
	}
}
