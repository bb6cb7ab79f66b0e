/*
 * Starts a level when its button is clicked. It turns the level number shown on the button into a
 * zero-based level id and fades into the Level scene.
 */
using UnityEngine;
using Quarafen.Game.Utils;
using Quarafen.Game.Transition;
using Quarafen.Game.Manager;

public class MainLevelClick : MonoBehaviour {

	public void OnLevelClick() {
		tk2dTextMesh primary = this.gameObject.GetComponentInChildren<tk2dTextMesh>();
		// The child text must be a plain integer, or int.Parse throws.
		int primaryLevel = int.Parse (primary.text) ;

		// Button labels start at 1, so label 1 selects level id 0.
		GameConfig.currentLevelId = primaryLevel - 1;
		FadeColorTransition transition = new FadeColorTransition () {nextScene = "Level", duration = 0.5f};
		TransitionKit.instance.transitionWithDelegate(transition);
	}
}
