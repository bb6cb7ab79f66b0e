/*
 * Drives a 2D Toolkit button's look by switching between up and pressed state objects, found
 * through their SpriteObserver components, and hit-tests touches against a bounding box.
 */
using UnityEngine;

public class VCButton2dToolKit : VCButtonWithBehaviours {
	
	protected override bool Init() {
		
		return base.Init();
	}
	
	protected override void InitBehaviours() 
	{
		if (upStateObject != null) _upBehaviour = upStateObject.GetComponent<SpriteObserver>();
		if (pressedStateObject != null) _pressedBehavior = pressedStateObject.GetComponent<SpriteObserver>();
	}	
	
	protected override void ShowPressedState(bool pressed) 
	{
		// Activates the state object for the given state and deactivates the other one; missing
		// ones are skipped.
		if (pressed) {
			if (_upBehaviour != null) _upBehaviour.gameObject.SetActive(false);
			if (_pressedBehavior != null) _pressedBehavior.gameObject.SetActive(true);
		} else {
			if (_upBehaviour != null) _upBehaviour.gameObject.SetActive(true);
			if (_pressedBehavior != null) _pressedBehavior.gameObject.SetActive(false);
		}
	}
	
	protected override bool Colliding(VCTouchWrapper tw) {
		return AABBContains(tw.position);
	}
}
