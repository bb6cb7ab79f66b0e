/*
 * Startup loader: caps the frame rate at 60 and loads the named collections through
 * ResourceManager while an interstitial ad is requested, then opens the Main scene with a circle
 * transition. Earlier ResourceManager callbacks are cleared, and this scene's callbacks are
 * registered, before the loading coroutine starts.
 */
using UnityEngine;
using Quarafen.Game.Transition;
using Quarafen.Game.Utils;
using Quarafen.Game.Manager;

[AddComponentMenu("Quarafen/Main/LoadingInitialize")]
public class LoadingInitialize : MonoBehaviour {

	// Use this for initialization
	void Start () {
		Application.targetFrameRate = 60;

		string[] initCollections = {
			"MainCollection",
			"GameCollection",
			"FontCollection",
			"PlayerCollection",
			"Player2Collection"
		};

		// Clears previously registered callbacks so only this scene's handlers run.
		ResourceManager.Instance.ClearAllEvent ();
		ResourceManager.Instance.loadedFinish = FinishJob;
		ResourceManager.Instance.checkingAds = CheckingAdsJob;

		StartCoroutine (ResourceManager.Instance.LoadingJobWithAds (initCollections, 1.0f, InitAdsJob, 0.5f, 5f));
	}
	
	private void FinishJob () {

		CircleOpeningTransition basicTransition = new CircleOpeningTransition ();
		basicTransition.nextScene = "Main";
		basicTransition.duration = 1.0f;
		basicTransition.smoothstep = 0.5f;
		basicTransition.opening = true;


		TransitionKit.instance.onTransitionComplete = FinishTransitionJob;
		TransitionKit.instance.transitionWithDelegate (basicTransition);
	}

	void FinishTransitionJob() {
		
	}

	/// <summary>
	/// Copies whether the interstitial has loaded into ResourceManager.hasAds; skipped when either
	/// singleton is missing.
	/// </summary>
	void CheckingAdsJob () {
		AdsManager adsManager = AdsManager.Instance;
		ResourceManager resourceManager = ResourceManager.Instance;
		if (adsManager != null && resourceManager != null) {
			resourceManager.hasAds = adsManager.isLoadedInterstitialAd;
		}
	}

	void InitAdsJob () {
		AdsManager adsManager = AdsManager.Instance;
		if (adsManager != null) {

			adsManager.LoadInterstitialAd();
		}
	}
}
