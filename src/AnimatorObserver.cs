/*
 * Binds an animated sprite to the object at start, applies sorting and scale, and plays it when
 * isPlay is set. SetAnimation later swaps the clip by name within the same collection and library.
 */
using UnityEngine;

public class AnimatorObserver : BaseObserver
{
	public string animationLib = "";
	public string animationName = "";
	public bool isPlay = false;
	
	public override void StartEvent()
	{		
		base.StartEvent();
	
		var animator = ResourceManager.Instance.SetAnimatorSprite(gameObject, collectionName, animationLib, animationName);
		ResourceManager.SetSortingLayer(gameObject, sortingName, sortingOrder);

		if (animator != null)
		{
			if (isPlay) 
			{
				animator.Play();
			}
			animator.Sprite.scale = spriteScaleRatio;
			// Marked rendered only when an animator came back, so a failed lookup keeps
			// RenderingChecker waiting on this object.
			isRendered = true;
		}
		else
		{
			Debug.Log("AnimatorObserver NULL " + name);
		}
	}
	
	public void SetAnimation(string _name, bool _isPlay)
	{
		animationName = _name;
		var animator = ResourceManager.Instance.SetAnimatorSprite(gameObject, collectionName, animationLib, _name);
		if (_isPlay && animator != null) 
		{
			animator.Play();
		}
	}
}
