/*
 * Builds a plain sprite through ResourceManager, throwing when the manager is absent. Its ready
 * callback sets sorting, the color when a tk2dSprite exists, and the rendered flag.
 */
using UnityEngine;

public class SpriteObserver : BaseObserver
{
	public string spriteName;
	
	public override void StartEvent()
	{
		base.StartEvent();
		
		if (ResourceManager.Instance == null)
		{
			throw new UnityException("ResourceManager.Instance NULL");
		}
		
		ResourceManager.Instance.SetSprite(gameObject, collectionName, spriteName, spriteScaleRatio, delegate() {
			ResourceManager.SetSortingLayer(gameObject, sortingName, sortingOrder);
			tk2dSprite selfSprite = gameObject.GetComponent<tk2dSprite>();
			if (selfSprite != null)
			{
				selfSprite.color = color;
			}
			isRendered = true;
		});
	}
}
