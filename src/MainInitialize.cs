/*
 * Runs the main menu: it restores the saved sound and music settings, starts the menu music, and
 * switches between the menu items and a horizontally paged level selector. The play and back
 * handlers animate the menu list and the level holder in opposite directions, then use
 * waitTimeFunc to change the holder's active state once the 0.3 second animations end. Page arrows
 * and the hardware Escape key all act on levelHolder.currentPage, which runs from 0 to 7, and on
 * its isAnimated flag.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Quarafen.Game.Manager;
using Quarafen.Game.Utils;
using Quarafen.Game.Transition;

public class MainInitialize : MonoBehaviour {
	
	/// <summary>
	/// Bound to a native function linked into the app itself, which receives a ConfigStruct holding
	/// a title and a message.
	/// </summary>
	[DllImport("__Internal")]
	public static extern void showAlertMessage(ref ConfigStruct conf);

	public struct ConfigStruct
	{
		public string title;
		public string message;
	}

	private const float PAUSE_DELAY = 0.5f;
	/// <summary>
	/// Menu elements that animate out when the level holder comes in, and back in when it leaves.
	/// </summary>
	public List<MainInOutAnimation> List;
	public MainArrangeLevel levelHolder;
	public MainInOutAnimation nextPage;
	public MainInOutAnimation backPage;

	public tk2dUIToggleButton speakerTog;

	public GameObject backImg;
	public GameObject fireImg;
	public GameObject waterImg;

	/// <summary>
	/// Holds the most recently started delay coroutine from waitTimeFunc.
	/// </summary>
	private IEnumerator waitTime;
	float timePasue;

	// Use this for initialization
	void Start () {
        AndroidUtils.checkSignature();

		// Both settings default to on when no value has been saved, so a first launch plays sound
		// and music at full volume.
		float soundVolume = PlayerPrefsX.GetBool(GameConfig.ON_SOUND_KEY, true) ? 1f : 0f;
		float musicVolume = PlayerPrefsX.GetBool(GameConfig.ON_MUSIC_KEY, true) ? 1f : 0f;
		
		if (SoundKit.instance != null) {
			if (SoundKit.instance.backgroundSound != null) {
				SoundKit.instance.backgroundSound.audioSource.volume = musicVolume;
			}

			SoundKit.instance.soundEffectVolume = soundVolume;
			SoundKit.instance.playBackgroundMusic(SoundPool.Instance.musicMenu, musicVolume, true);
		}

		if(speakerTog != null) {
			speakerTog.IsOn = true;
		}

		// The one speaker toggle follows only the music setting; the sound setting is read but
		// does not affect the toggle.
		if(musicVolume == 0 && speakerTog != null) {
			speakerTog.IsOn = false;
		}

		// Multiplying by 1f forces float division, since 1024 / 768 in integers would give 1. A
		// 4:3 screen gives 1.333, which is below 1.35 and sets distance to 4; a 16:9 screen gives
		// 1.78 and keeps the default.
		float aspectRatio = 1f * Screen.width / Screen.height;
		if (aspectRatio < 1.35f) {
			levelHolder.distance = 4f;
		}
	}

	void Update() {
		if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.WindowsEditor) {
			if (Input.GetKeyDown (KeyCode.Escape)) {
				Debug.Log ("KeyCode.Escape");
				// Escape steps back from the level selector when it is showing and exits the game
				// from the menu; nothing happens if levelHolder is not assigned.
				if (levelHolder != null) {
					if(levelHolder.gameObject.activeSelf) {
						OnBackClick();
					}
					else {
						AndroidUtils.ExitGame ();
					}
				}
			}
		}
	}

	private void OnPlayClick() {
		if(List != null) {
			foreach(MainInOutAnimation item in List) {
				item.InAnimation(0.3f);
			}

			// The holder is activated only after the 0.3 second menu animation ends, so both sets
			// of elements are not on screen at once.
			waitTime = waitTimeFunc(0.3f, delegate {
				levelHolder.gameObject.SetActive(true);
				levelHolder.InAnimation();

				// Pages run from 0 to 7. The back arrow comes in unless the page is the first, and
				// the next arrow unless it is the last.
				if(levelHolder.currentPage == 0 && backPage != null) {
					backPage.OutAnimation(0.3f);
				} else if(backPage != null) {
					backPage.InAnimation(0.3f);
				}
				
				if(levelHolder.currentPage == 7 && nextPage != null) {
					nextPage.OutAnimation(0.3f);
				} else if(nextPage != null) {
					nextPage.InAnimation(0.3f);
				}
			});
			StartCoroutine(waitTime);
		}
	}

	private void OnBackClick() {
		if(List != null) {
			foreach(MainInOutAnimation item in List) {
				item.OutAnimation(0.3f);
			}

			if(backPage != null) {
				backPage.OutAnimation(0.3f);
			}

			if(nextPage != null) {
				nextPage.OutAnimation(0.3f);
			}

			levelHolder.OutAnimation();
			// The holder is deactivated only after its out animation has had 0.3 seconds to play.
			waitTime = waitTimeFunc(0.3f, delegate {
				levelHolder.gameObject.SetActive(false);
			});
			StartCoroutine(waitTime);
		}
	}

	private void OnRateClick() {
        AndroidUtils.RateGame();
	}
	
	private void OnNextPageClick() {
		// A page click during a slide is ignored, so currentPage and the holder's position cannot
		// drift apart.
		if (levelHolder.isAnimated) {
			return;
		}
		
		// One page is one screen width in world units: a native width of 960 pixels at 100 pixels
		// per meter gives 9.6.
		float distanceScene = tk2dCamera.Instance.nativeResolutionWidth / tk2dCamera.Instance.CameraSettings.orthographicPixelsPerMeter;
		int indexPage = levelHolder.currentPage + 1;
		if (indexPage <= 7) {
			levelHolder.isAnimated = true;
			levelHolder.currentPage ++;
			// Sliding left by one screen width brings the next page into view; from page 2 the
			// holder ends on page 3.
			float position = levelHolder.gameObject.transform.localPosition.x - distanceScene;
			// isAnimated is cleared only when the 0.5 second tween completes.
			LeanTween.moveLocalX (levelHolder.gameObject, position, 0.5f).setLoopOnce ().setOnComplete (delegate {
				levelHolder.isAnimated = false;
			});
			if(levelHolder.currentPage == 7 && nextPage != null) {
				nextPage.OutAnimation(0.3f);
			}

			if(backPage != null) {
				backPage.InAnimation(0.3f);
			}
			
			levelHolder.ResetCurrentPage();
		}
	}

	private void OnSpeakerToggle(tk2dUIToggleButton button) {
		// The single toggle writes both keys, so music and sound effects are always saved
		// together.
		PlayerPrefsX.SetBool(GameConfig.ON_MUSIC_KEY, button.IsOn);
		PlayerPrefsX.SetBool(GameConfig.ON_SOUND_KEY, button.IsOn);
		
		float volume = button.IsOn ? 1f : 0f;
		if (SoundKit.instance != null) {
			SoundKit.instance.soundEffectVolume = volume;
			if (SoundKit.instance.backgroundSound != null) {
				SoundKit.instance.backgroundSound.audioSource.volume = volume;
			}
		}
	}

	private void OnBackPageClick() {
		if (levelHolder.isAnimated) {
			return;
		}
		
		float distanceScene = tk2dCamera.Instance.nativeResolutionWidth / tk2dCamera.Instance.CameraSettings.orthographicPixelsPerMeter;
		int indexPage = levelHolder.currentPage - 1;
		if (indexPage >= 0) {
			levelHolder.isAnimated = true;
			levelHolder.currentPage --;
			// Sliding right by one screen width brings back the previous page.
			float position = levelHolder.gameObject.transform.localPosition.x + distanceScene;
			LeanTween.moveLocalX (levelHolder.gameObject, position, 0.5f).setLoopOnce ().setOnComplete (delegate {
				levelHolder.isAnimated = false;
			});

			if(levelHolder.currentPage == 0 && backPage != null) {
				backPage.OutAnimation(0.3f);
			}
			
			if(nextPage != null) {
				nextPage.InAnimation(0.3f);
			}
			
			levelHolder.ResetCurrentPage();
		}
	}

	/// <summary>
	/// Hàm đếm thời gian thực hiện chức năng (action) sau một khoảng thời gian (duration) trì hoãn.
	/// </summary>
	private IEnumerator waitTimeFunc(float duration, Action action) {
		float time = 0f;
		// Elapsed time is summed from Time.deltaTime, so the wait follows scaled time. The check
		// comes after at least one frame, so even a duration of 0 waits one frame.
		while (time <= duration) {
			yield return null;
			time += Time.deltaTime;
		}

		if (action != null) {
			action();
		}
	}
}
