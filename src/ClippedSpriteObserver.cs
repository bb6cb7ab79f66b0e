/*
 * Asks ResourceManager for a clipped sprite, then in the ready callback applies color, sorting
 * layer and clip rectangle before flagging the object as rendered.
 */
using UnityEngine;
using FarseerPhysics.Collision;
using FarseerPhysics.Dynamics;
using FarseerPhysics.Dynamics.Contacts;
using Microsoft.Xna.Framework;

public class ClippedSpriteObserver : BaseObserver
{
	public string spriteName;
	public Rect clipRect;
	
	public override void StartEvent()
	{
		
		base.StartEvent();
		
		ResourceManager.Instance.SetClippedSprite(gameObject, collectionName, spriteName, spriteScaleRatio, delegate() {
			tk2dClippedSprite selfSprite = gameObject.GetComponent<tk2dClippedSprite>();
			selfSprite.color = color;
			ResourceManager.SetSortingLayer(gameObject, sortingName, sortingOrder);
			selfSprite.ClipRect = clipRect;
			// Set inside the callback, so the flag waits until the sprite really exists.
			isRendered = true;
		});
	}
}
