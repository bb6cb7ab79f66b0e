/*
 * Tests of the main menu scene: the speaker toggle, the level pages opened by Play, paging with
 * the arrows, Escape and Back, Rate, and level spacing on a narrower screen. Each test starts from
 * a fresh boot through Play, drives the menu only by tapping its handlers by name and running
 * frames, then checks positions, stored PlayerPrefs keys, sound volumes and the Android calls the
 * game writes to standard output.
 */
using Host;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class MenuTests
    {
        /// <summary>
        /// One page of levels slides by this many units in x, 1136 / 32 = 35.5, and the paging
        /// tests compare holder positions against multiples of it.
        /// </summary>
        const float PageWidth = 1136f / 32f;

        /// <summary>
        /// Shared start for the paging tests: the menu with Play tapped and 45 frames given for the
        /// pages to finish opening, so page 0 is showing.
        /// </summary>
        static MainInitialize OpenPages()
        {
            Play.ToMenu();
            MainInitialize menu = Play.Find<MainInitialize>();
            Play.Tap(menu, "OnPlayClick");
            Play.Frames(45);
            return menu;
        }

        [Fact]
        public void SpeakerToggleStoresTheChoiceAndTheNextMenuReadsItBack()
        {
            Play.ToMenu();
            MainInitialize menu = Play.Find<MainInitialize>();
            // A fresh start has sound on and music at full volume, which is the state the toggle
            // then turns off.
            Assert.True(menu.speakerTog.IsOn);
            Assert.Equal(1f, SoundKit.instance.backgroundSound.audioSource.volume);

            // The toggle's state is set first and the toggle itself passed along with the message,
            // as a click on it would.
            menu.speakerTog.IsOn = false;
            Play.Tap(menu, "OnSpeakerToggle", menu.speakerTog);
            // Both keys are read with a default of true, so false here proves the handler wrote
            // them.
            Assert.False(PlayerPrefsX.GetBool("ON_MUSIC_KEY", true));
            Assert.False(PlayerPrefsX.GetBool("ON_SOUND_KEY", true));
            Assert.Equal(0f, SoundKit.instance.soundEffectVolume);
            Assert.Equal(0f, SoundKit.instance.backgroundSound.audioSource.volume);

            // Reloading Main builds a new menu, which has to take the toggle state and the silent
            // volumes from the stored keys rather than from the old objects.
            Engine.LoadScene(Scenes.Main);
            Play.Frames(1);
            menu = Play.Find<MainInitialize>();
            Assert.False(menu.speakerTog.IsOn);
            Assert.Equal(0f, SoundKit.instance.soundEffectVolume);
            Assert.Equal(0f, SoundKit.instance.backgroundSound.audioSource.volume);
        }

        [Fact]
        public void PlayShowsFiveLevelsAPageAndBackOrEscapeClosesThePages()
        {
            Play.ToMenu();
            // Three levels reached: all 35 buttons are laid out, but only three carry
            // MainLevelClick, the third labelled 3.
            PlayerPrefs.SetInt("BREAKED_LEVEL_KEY", 3);
            MainInitialize menu = Play.Find<MainInitialize>();
            Play.Tap(menu, "OnPlayClick");
            Play.Frames(45);

            foreach (MainInOutAnimation item in menu.List)
            {
                Assert.Equal(item.destinationPosition, item.transform.position);
            }
            MainArrangeLevel levels = menu.levelHolder;
            Assert.True(levels.gameObject.activeSelf);
            Assert.Equal(35, levels.activeButtonList.Count);
            Assert.Equal(new Vector3(1, 1, 0), levels.activeButtonList[0].transform.localScale);
            MainLevelClick[] unlocked = levels.GetComponentsInChildren<MainLevelClick>();
            Assert.Equal(3, unlocked.Length);
            Assert.Equal("3", unlocked[2].GetComponentInChildren<tk2dTextMesh>().text);
            Assert.Equal(new Vector3(-3.5f, -2f, 0), levels.holderIndicator.transform.GetChild(8).localPosition);
            Assert.Equal(9, levels.holderIndicator.transform.childCount);
            // On page 0 the back arrow is parked at x -25 and the next arrow sits at x 15; on a
            // later page the back arrow comes in to x -15.
            Assert.Equal(new Vector3(-25, 0, 0), menu.backPage.transform.position);
            Assert.Equal(new Vector3(15, 0, 0), menu.nextPage.transform.position);

            // Back closes the pages within 25 frames: the level holder is hidden, the second menu
            // item returns to (0, -2, 0) and the next arrow moves to x 25.
            Play.Tap(menu, "OnBackClick");
            Play.Frames(25);
            Assert.False(levels.gameObject.activeSelf);
            Assert.Equal(new Vector3(0, -2, 0), menu.List[1].transform.position);
            Assert.Equal(new Vector3(25, 0, 0), menu.nextPage.transform.position);

            // With eight levels reached the pages open straight on page 1, where level 8 is,
            // instead of page 0.
            PlayerPrefs.SetInt("BREAKED_LEVEL_KEY", 8);
            Play.Tap(menu, "OnPlayClick");
            Play.Frames(45);
            Assert.Equal(1, levels.currentPage);
            Assert.Equal(new Vector3(-15, 0, 0), menu.backPage.transform.position);
            Assert.Equal(new Vector3(15, 0, 0), menu.nextPage.transform.position);
            // Escape held for 40 frames closes the pages and must not reach the exit call; the key
            // is released before the single press that follows.
            string held = Play.Output(() =>
            {
                Input.SetKey(KeyCode.Escape, true);
                Play.Frames(40);
                Input.SetKey(KeyCode.Escape, false);
            });
            Assert.False(levels.gameObject.activeSelf);
            Assert.DoesNotContain("ExitGame", held);

            // One Escape frame on the plain menu asks the Android side to exit, seen only as the
            // logged call.
            string output = Play.Output(() => Play.Press(KeyCode.Escape));
            Assert.Contains("Android: ExitGame()", output);
        }

        [Fact]
        public void ArrowsSlideOnePageAtATime()
        {
            MainInitialize menu = OpenPages();
            MainArrangeLevel levels = menu.levelHolder;
            float start = levels.transform.localPosition.x;

            // One tap moves exactly one page; 40 frames let the slide finish, and x is compared to
            // three decimals since the slide ends on a float.
            Play.Tap(menu, "OnNextPageClick");
            Play.Frames(40);

            Assert.Equal(1, levels.currentPage);
            Assert.Equal(start - PageWidth, levels.transform.localPosition.x, 3);
            Assert.Equal(menu.backPage.destinationPosition, menu.backPage.transform.position);

            Play.Tap(menu, "OnBackPageClick");
            Play.Frames(40);
            Assert.Equal(0, levels.currentPage);
            Assert.Equal(start, levels.transform.localPosition.x, 3);
        }

        [Fact]
        public void PagesStopAtTheFirstAndTheLastAndIgnoreTapsWhileSliding()
        {
            MainInitialize menu = OpenPages();
            MainArrangeLevel levels = menu.levelHolder;
            float start = levels.transform.localPosition.x;

            // Back on page 0 does nothing: the holder stays exactly where it started.
            Play.Tap(menu, "OnBackPageClick");
            Play.Frames(40);
            Assert.Equal(0, levels.currentPage);
            Assert.Equal(start, levels.transform.localPosition.x);

            // The second tap lands 10 frames into the first slide and is ignored, so the pages end
            // on page 1, not 2.
            Play.Tap(menu, "OnNextPageClick");
            Play.Frames(10);
            Play.Tap(menu, "OnNextPageClick");
            Play.Frames(40);
            Assert.Equal(1, levels.currentPage);
            Assert.Equal(start - PageWidth, levels.transform.localPosition.x, 3);

            // Eight more taps from page 1 stop at page 7, the last one, where the next arrow is
            // parked at x 25; two decimals allow for error adding up over seven slides.
            for (int i = 0; i < 8; i++)
            {
                Play.Tap(menu, "OnNextPageClick");
                Play.Frames(40);
            }
            Assert.Equal(7, levels.currentPage);
            Assert.Equal(start - 7 * PageWidth, levels.transform.localPosition.x, 2);
            Assert.Equal(new Vector3(25, 0, 0), menu.nextPage.transform.position);
        }

        [Fact]
        public void RateAsksThePhoneToRateTheGame()
        {
            Play.ToMenu();
            MainInitialize menu = Play.Find<MainInitialize>();

            // Rate has no visible effect in the scene; its only sign is the logged Android call.
            string output = Play.Output(() => Play.Tap(menu, "OnRateClick"));

            Assert.Contains("Android: RateGame()", output);
        }

        [Fact]
        public void NarrowScreensGetALevelSpacingOfFour()
        {
            Play.ToMenu();
            // The resolution changes after the menu is already up, so Main is loaded again for a
            // new menu to be built on the 1024 by 768 screen.
            Screen.SetResolution(1024, 768, true);
            Engine.LoadScene(Scenes.Main);
            Play.Frames(1);

            Assert.Equal(4f, Play.Find<MainInitialize>().levelHolder.distance);
        }
    }
}
