/*
 * Builds the level-select screen: one button per level, five to a page side by side, pages one
 * screen width apart, plus a row of eight page dots with a highlighted dot for the current page.
 * The unlocked count comes from the saved BREAKED_LEVEL_KEY. Levels below it get numbered active
 * buttons and the rest get inactive ones. Buttons are created once, on first enable, at zero
 * scale, and InAnimation and OutAnimation grow or shrink them. Later enables only reset the holder
 * position and move the page dot.
 */
using UnityEngine;
using System.Collections.Generic;
using Quarafen.Game.Manager;

[AddComponentMenu("Quarafen/Main/ArrangeLevel")]
public class MainArrangeLevel : MonoBehaviour {
	
	public GameObject prefabCircle1;
	public GameObject prefabCircle2;
	public GameObject prefabButtonActive;
	public GameObject prefabButtonDeactive;
	public GameObject prefabCommingSoon;
	public GameObject holderIndicator;
	public int currentPage;
	public float distance;
	public bool isArranged;
	public bool isAnimated;
	
	/// <summary>
	/// Despite the name, holds both active and inactive buttons, so both are scaled by the
	/// animations; the coming-soon object is not in it.
	/// </summary>
	public List<GameObject> activeButtonList;
	/// <summary>
	/// Current-page dot, created once by ResetCurrentPage and only moved afterwards.
	/// </summary>
	private GameObject newCircle2;
	
	void Start () {
		
	}
	
	void OnEnable() {
		if (!isArranged) {
			ArrangeLevel ();
			isArranged = true;
		} else {
			transform.localPosition = new Vector3(0.0f, -0.8f, 0.0f);
			int breakedLevel = PlayerPrefs.GetInt(GameConfig.BREAKED_LEVEL_KEY, 1);
			// Page of the furthest unlocked level: levels 1 to 5 are page 0 and 6 to 10 are page
			// 1. The decrement keeps an exact multiple such as 10 on page 1 rather than 2.
			currentPage = breakedLevel / 5;
			if (breakedLevel % 5 == 0 & currentPage > 0) currentPage --;
			ResetCurrentPage();
		}
	}
	
	// Update is called once per frame
	void Update () {
		
	}
	
	// set default pos and dis
	void ArrangeLevel() {
		holderIndicator.SetActive(true);
		// Screen width in world units, used as the horizontal distance between pages.
		float w = tk2dCamera.Instance.nativeResolutionWidth/ tk2dCamera.Instance.CameraSettings.orthographicPixelsPerMeter;
		activeButtonList.Clear ();
		
		int breakedLevel = PlayerPrefs.GetInt(GameConfig.BREAKED_LEVEL_KEY, 1);
		currentPage = breakedLevel / 5;
		if (breakedLevel % 5 == 0 & currentPage > 0) currentPage --;
		for (int index = 0; index < breakedLevel; index++) {
			int page = index / 5;
			int idx = index % 5;
			// Shifts slots 0..4 to -2..2 so the middle button of a page sits at x 0.
			idx -= 2;
			
			GameObject buttonActive = Instantiate(prefabButtonActive) as GameObject;
			buttonActive.transform.parent = gameObject.transform;
			TextMeshObserver textMesh = buttonActive.GetComponentInChildren<TextMeshObserver>();
			textMesh.text = string.Empty + (index + 1);
			// For example, index 7 with currentPage 0 is page 1, slot 0, so x is one screen width
			// to the right, off screen until that page is shown.
			buttonActive.transform.localPosition = new Vector3(idx * distance + (page - currentPage) * w, 0.0f, 0.0f);
			// Starts invisible; InAnimation scales it up.
			buttonActive.transform.localScale = new Vector3(0, 0, 0);
			activeButtonList.Add(buttonActive);
		}
		
		// If breakedLevel reaches TOTAL_LEVEL this loop adds nothing.
		for (int index = breakedLevel; index < GameConfig.TOTAL_LEVEL; index++) {
			int page = index / 5;
			int idx = index % 5;
			idx -= 2;
			
			GameObject buttonDeactive = Instantiate(prefabButtonDeactive) as GameObject;
			buttonDeactive.transform.parent = gameObject.transform;
			buttonDeactive.transform.localPosition = new Vector3(idx * distance + (page - currentPage) * w, 0.0f, 0.0f);
			buttonDeactive.transform.localScale = new Vector3(0, 0, 0);
			activeButtonList.Add(buttonDeactive);
		}
		
		GameObject comming = Instantiate(prefabCommingSoon) as GameObject;
		comming.transform.parent = gameObject.transform;
		// Placed in the centre slot of page 7.
		comming.transform.localPosition = new Vector3(0 * distance + (7 - currentPage) * w, 0.0f, 0.0f);
		

		int totalCircles = 8;
		int centerCircles = totalCircles / 2;
		for (int index = 0; index < totalCircles; index++){
			GameObject circle1 = Instantiate(prefabCircle1) as GameObject;
			circle1.transform.parent = holderIndicator.transform;
			if (totalCircles % 2 == 0) {
				// With an even count the dots are centred by a half-step offset: for 8 dots, x
				// runs from -3.5 to 3.5.
				circle1.transform.localPosition = new Vector3((index - (centerCircles - 0.5f)) * 1.0f, -2.0f, 0.0f);
			}else {
				circle1.transform.localPosition = new Vector3((index - centerCircles) * 1.0f, -2.0f, 0.0f);
			}
		}

		ResetCurrentPage();
	}
	
	public void ResetCurrentPage() {
		int totalCircles = 8;
		int centerCircles = totalCircles / 2;
		if (newCircle2 == null) {
			newCircle2 = Instantiate(prefabCircle2) as GameObject;
			newCircle2.transform.parent = holderIndicator.transform;
		}
		if (totalCircles % 2 == 0) {
			// Uses the same formula as the dots so the highlight lands on dot currentPage; page 1,
			// for example, sits at x -2.5.
			newCircle2.transform.localPosition = new Vector3((currentPage - (centerCircles - 0.5f)) * 1.0f, -2.0f, 0.0f);
		}else {
			newCircle2.transform.localPosition = new Vector3((currentPage - centerCircles) * 1.0f, -2.0f, 0.0f);
		}
	}
	
	public void InAnimation() {
		holderIndicator.SetActive (true);
		foreach(GameObject child in activeButtonList) {
			// Each button tweens to full size over 0.3 seconds.
			LeanTween.scale(child, new Vector3(1.0f, 1.0f, 0.0f), 0.3f).setLoopOnce();
		}
	}
	public void OutAnimation() {
		holderIndicator.SetActive (false);
		foreach(GameObject child in activeButtonList) {
			LeanTween.scale(child, new Vector3(0.0f, 0.0f, 0.0f), 0.3f).setLoopOnce();
		}
	}

}
