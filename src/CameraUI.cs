/*
 * Level HUD controller: shows and hides the on-screen panels (D-pad, pause, save-me, fail,
 * complete, diamond counters, tutorial), turns button clicks into LevelBase state changes or
 * restarts, and leaves the level for the main menu or the next level. Panel visibility is plain
 * SetActive on inspector-assigned objects, and level actions go through the LevelBase.Instance
 * singleton. The speaker toggle writes the music and sound preferences, and OnEnable reads the
 * music one back, so the toggle shows the saved state each time the HUD is enabled. The player
 * toggle switches which of the two characters receives input.
 */
using UnityEngine;
using Quarafen.Game.Level;
using Quarafen.Game.Utils;
using Quarafen.Game.Transition;
using Quarafen.Game.Manager;

[AddComponentMenu("Quarafen/Level/CameraUI")]
public class CameraUI : MonoBehaviour {
	public GameObject leftController;
	public GameObject rightController;
	
	public GameObject buttonPause;
	public GameObject pauseController;
	public GameObject saveMeController;
	public GameObject failController;
	public GameObject completeController;
	public GameObject diamondController;
	public GameObject textRedDiamond;
	public GameObject textBlueDiamond;
	public GameObject guideDpad;
	public GameObject guideButton;
	public GameObject tutorialController;
	

	public tk2dUIToggleButton modeController;
	public tk2dUIToggleButton speakerController;

	/// <summary>
	/// Syncs the speaker toggle with the saved music flag, defaulting to on when nothing has been
	/// stored yet.
	/// </summary>
	void OnEnable() {
		bool soundIsOn = PlayerPrefsX.GetBool(GameConfig.ON_MUSIC_KEY, true);
		if (speakerController != null) {
			speakerController.IsOn = soundIsOn;
		}
	}

	
	/// <summary>
	/// Every call hides both guide overlays, whatever isVisible is; ShowTutorial relies on this and
	/// turns them back on afterwards.
	/// </summary>
	public void ShowDpad(bool isVisible) {
		leftController.SetActive(isVisible);
		rightController.SetActive(isVisible);

		if (guideDpad != null) guideDpad.SetActive(false);
		if (guideButton != null) guideButton.SetActive(false);
	}

	/// <summary>
	/// Shows the count as "collected/total", so 3 of 5 gives "3/5". A tk2dTextMesh on the object is
	/// preferred; only when there is none does it fall back to a TextMeshObserver, and with neither
	/// the call does nothing.
	/// </summary>
	public void SetRedDiamond(int numCollected, int total) {
		string text = string.Format("{0}/{1}", numCollected, total);
		if (textRedDiamond != null) {
			tk2dTextMesh textMesh = textRedDiamond.GetComponent<tk2dTextMesh>();
			if (textMesh == null) {
				TextMeshObserver textObserver = textRedDiamond.GetComponent<TextMeshObserver>();
				if (textObserver != null) textObserver.text = text;
			}else {
				textMesh.text = text;
			}
		}
	}

	/// <summary>
	/// Same lookup and fallback as SetRedDiamond, for the blue counter.
	/// </summary>
	public void SetBlueDiamond(int numCollected, int total) {
		string text =  string.Format("{0}/{1}", numCollected, total);
		if (textBlueDiamond != null) {
			tk2dTextMesh textMesh = textBlueDiamond.GetComponent<tk2dTextMesh>();
			if (textMesh == null) {
				TextMeshObserver textObserver = textBlueDiamond.GetComponent<TextMeshObserver>();
				if (textObserver != null) textObserver.text = text;
			}else {
				textMesh.text = text;
			}
		}
	}
	
	/// <summary>
	/// Showing the tutorial also shows the D-pad, and the guides are switched on after ShowDpad
	/// because ShowDpad turns them off. Hiding the tutorial leaves the D-pad as it was.
	/// </summary>
	public void ShowTutorial(bool isVisible) {
		if (tutorialController != null) tutorialController.SetActive(isVisible);
		if (isVisible) {
			ShowDpad(true);

			if (guideDpad != null) guideDpad.SetActive(true);
			if (guideButton != null) guideButton.SetActive(true);
		}
	}
	
	/// <summary>
	/// These Show methods have no null check, so their objects must be assigned in the inspector.
	/// </summary>
	public void ShowDiamondController(bool isVisible) {
		diamondController.SetActive(isVisible);
	}
	
	public void ShowPauseButton(bool isVisible) {
		buttonPause.SetActive(isVisible);
	}
	
	public void ShowPauseController(bool isVisible) {
		pauseController.SetActive(isVisible);
	}
	
	public void ShowCompleteController(bool isVisible) {
		completeController.SetActive(isVisible);
	}
	
	public void ShowSaveMeController(bool isVisible) {
		saveMeController.SetActive(isVisible);
	}
	
	public void ShowFailController(bool isVisible) {
		failController.SetActive(isVisible);
	}	
	
	void gotInOnClick() {
		LevelBase level = LevelBase.Instance;
		level.State = LevelState.PLAY;
	}

	void pauseOnClick() {
		LevelBase level = LevelBase.Instance;
		level.State = LevelState.PAUSE;
	}
	
	void playOnClick() {
		LevelBase level = LevelBase.Instance;
		level.State = LevelState.PLAY;
	}

	void restartOnClick() {
		LevelBase level = LevelBase.Instance;
		level.RestartLevel();
	}

	void saveMeYesOnClick() {
		LevelBase level = LevelBase.Instance;
		level.SaveMeLevel();
	}

	/// <summary>
	/// Declining the save-me offer sends the level straight to the failed state.
	/// </summary>
	void saveMeNoOnClick() {
		LevelBase level = LevelBase.Instance;
		level.State = LevelState.FAIL;
	}

	void guideLevel() {
		LevelBase level = LevelBase.Instance;
		// Does nothing when no level instance exists.
		if (level != null) AndroidUtils.Guide(level.groundData.id);
	}

	void menuOnClick() {

        // Time.timeScale is global and survives scene loads, so it is reset to normal speed before
        // leaving.
        Time.timeScale = 1f;

        FadeColorTransition basicTransition = new FadeColorTransition ();
		basicTransition.nextScene = "Main";
		basicTransition.duration = 0.5f;
		TransitionKit.instance.transitionWithDelegate (basicTransition);
        AndroidUtils.FaceNativeAdsHide();

        AdsManager adsManager = AdsManager.Instance;
        // The banner is hidden only if it was created and has finished loading.
        if (adsManager.bannerView != null && adsManager.isLoadedBanner) {
            adsManager.bannerView.Hide();  
        }
    }

	void menuNextClick() {

		Time.timeScale = 1f;
		// Saved unlock progress, defaulting to 1 when nothing is stored.
		int breakedLevel=PlayerPrefs.GetInt(GameConfig.BREAKED_LEVEL_KEY,1);
        GameConfig.currentLevelId++;
        // Progress advances only when the level just finished was the furthest unlocked one. With
        // breakedLevel 3 and currentLevelId going from 2 to 3, breakedLevel becomes 4 and is
        // saved. Replaying an earlier level leaves it unchanged.
        if (breakedLevel == GameConfig.currentLevelId) {
			breakedLevel++;

            // The saved value never goes past 35. Finishing the last level (id 34) makes
            // breakedLevel 36, which is not saved and sends the player to Main instead.
            if (breakedLevel <= GameConfig.MAX_LEVEL) {
                PlayerPrefs.SetInt (GameConfig.BREAKED_LEVEL_KEY, breakedLevel);	
            }
		}
		
		FadeColorTransition basicTransition = null;

        // Past MAX_LEVEL there is no next level to load, so the player returns to Main; otherwise
        // the Level scene reloads with the incremented currentLevelId.
        if (breakedLevel > GameConfig.MAX_LEVEL)
        {			
			basicTransition = new FadeColorTransition ();
			basicTransition.nextScene = "Main";
			basicTransition.duration = 0.5f;
			TransitionKit.instance.transitionWithDelegate (basicTransition);
			return;
		} else {

			basicTransition = new FadeColorTransition ();
			basicTransition.nextScene = "Level";
			basicTransition.duration = 0.5f;
			TransitionKit.instance.transitionWithDelegate (basicTransition);
		}
		
	}

	void OnSpeakerToggle(tk2dUIToggleButton button) {
		object[] objects= Resources.FindObjectsOfTypeAll(typeof(Texture2D));
        for (int number = objects.Length, i = 0; i < number; i++) {
            Debug.Log("texture " + (i + 1) + " : " + (objects[i] as Texture2D).name + "-wh:" + (objects[i] as Texture2D).width + "-" + ((Texture2D)objects[i]).height);
        }
        // One toggle drives both the music and the sound keys. Volume becomes 1 when on and 0 when
        // muted, and it is applied to the effects and to the background track if one exists.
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

    void playerToggle(tk2dUIToggleButton button) {
		LevelBase level = LevelBase.Instance;
		// While the level is in GUIDE state the toggle is forced back on, so fireBoy stays the
		// controlled character during the guide.
		if (level != null && level.State == LevelState.GUIDE) {
			button.IsOn = true;
		}

		if (SoundKit.instance != null) {
			SoundKit.instance.playOneShot(SoundPool.Instance.switchPlayer, 1.0f);
		}
		if (level != null) {
			// Exactly one character has control at a time: on selects fireBoy, off selects
			// waterGirl.
			if (button.IsOn) {
				level.fireBoy.setControl(true);
				level.waterGirl.setControl(false);
			}else {
				level.fireBoy.setControl(false);
				level.waterGirl.setControl(true);
			}
		}
	}
}
