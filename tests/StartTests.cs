/*
 * Boot from the Loading scene: it loads every art collection, fills the progress bar, waits on the
 * interstitial ad check and then opens Main, where the package check quits one frame later. The ad
 * check ends by timeout unless AdsManager reports a loaded interstitial first, which the second
 * test sets by hand after 60 frames.
 */
using Host;
using Quarafen.Game.Manager;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class StartTests
    {
        [Fact]
        public void LoadingScreenLoadsTheCollectionsWaitsForTheAdCheckAndOpensTheMenu()
        {
            Play.Fresh();
            Engine.LoadScene(Scenes.Loading);
            // Output is captured across the whole wait, up to 600 frames, because the ad messages
            // are written before Main loads.
            string output = Play.Output(() => Play.Until(() => Application.loadedLevelName == Scenes.Main, 60 * 10));

            Assert.Equal(Scenes.Main, Application.loadedLevelName);
            foreach (string name in Art.Collections)
            {
                Assert.NotNull(ResourceManager.Instance.GetCollection(name));
            }
            Assert.Equal(1f, ResourceManager.Instance.progressBar.Value);
            // No interstitial loads here, so the check times out and the show attempt fails with
            // no fill, leaving the flag false.
            Assert.Contains("TimeOut", output);
            Assert.Contains("BEM Show InterstitialAd failed No fill", output);
            Assert.False(AdsManager.Instance.isLoadedInterstitialAd);
            Assert.Equal(0, Engine.exceptionCount);
        }

        [Fact]
        public void ALoadedInterstitialEndsTheAdCheckBeforeItsTimeout()
        {
            Play.Fresh();
            Engine.LoadScene(Scenes.Loading);
            string output = Play.Output(() =>
            {
                // Setting the flag 60 frames in ends the check with Has Ads and no timeout
                // message.
                Play.Frames(60);
                AdsManager.Instance.isLoadedInterstitialAd = true;
                Play.Until(() => Application.loadedLevelName == Scenes.Main, 60 * 10);
            });

            Assert.Contains("Has Ads", output);
            Assert.DoesNotContain("TimeOut", output);
        }

        [Fact]
        public void PackageCheckRefusesTheStandInPhoneAndQuits()
        {
            Play.Fresh();
            Engine.LoadScene(Scenes.Loading);
            Play.Until(() => Application.loadedLevelName == Scenes.Main, 60 * 10);
            // Reaching Main does not quit yet; only the next frame logs the package name and
            // requests the quit.
            Assert.False(Engine.quitRequested);

            string output = Play.Output(() => Engine.Frame());

            Assert.Contains("getPackageName ===============: " + AndroidJavaObject.PackageName, output);
            Assert.True(Engine.quitRequested);
        }
    }
}
