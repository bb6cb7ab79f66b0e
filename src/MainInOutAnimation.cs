/*
 * Slides an object between its starting position and destinationPosition with LeanTween, in world
 * or local space depending on isMoveLocal. Start records the starting position, so OutAnimation
 * returns to the right place only after Start has run. Each direction's flag ignores repeat calls
 * until its tween completes. The two flags are independent, so an in tween and an out tween can
 * run at the same time.
 */
using UnityEngine;

[AddComponentMenu("Quarafen/Main/InOutAnimation")]
public class MainInOutAnimation : MonoBehaviour {

	private Vector3 initPosition;
	public Vector3 destinationPosition;
	public bool isMoveLocal;
	public bool isInAnimation;
	public bool isOutAnimation;

	/// <summary>
	/// Captured in the same space the tweens use.
	/// </summary>
	void Start () {
		if (!isMoveLocal) {
			initPosition = transform.position;
		}else {
			initPosition = transform.localPosition;
		}
	}

	public void InAnimation(float duration) {
		if (!isInAnimation) {
			isInAnimation = true;
			if (!isMoveLocal) {
				LeanTween.move(gameObject, destinationPosition, duration).setLoopOnce().setOnComplete(OnInCompleteAnimation);
			}else {
				LeanTween.moveLocal(gameObject, destinationPosition, duration).setLoopOnce().setOnComplete(OnInCompleteAnimation);
			}
		}	
	}

	public void OutAnimation(float duration) {
		if (!isOutAnimation) {
			isOutAnimation = true;
			if (!isMoveLocal) {
				LeanTween.move(gameObject, initPosition, duration).setLoopOnce().setOnComplete(OnOutCompleteAnimation);
			}else {
				LeanTween.moveLocal(gameObject, initPosition, duration).setLoopOnce().setOnComplete(OnOutCompleteAnimation);
			}
		}
	}

	private void OnInCompleteAnimation() {
		isInAnimation = false;
	}

	private void OnOutCompleteAnimation() {
		isOutAnimation = false;
	}
}
