/*
 * Builds a sliced sprite through ResourceManager and, once it is ready, applies sorting, color,
 * size and anchor. It converts the border into the sprite's border values before marking it
 * rendered.
 */
using UnityEngine;
using FarseerPhysics.Collision;
using FarseerPhysics.Dynamics;
using FarseerPhysics.Dynamics.Contacts;
using Microsoft.Xna.Framework;

public class SlicedSpriteObserver : BaseObserver
{
	public string spriteName;
	
	public Vector2 dimessions;
	public tk2dBaseSprite.Anchor anchor;
	public Vector4 border;

	
	public override void StartEvent()
	{
		
		base.StartEvent();
		
		ResourceManager.Instance.SetSlicedSprite(gameObject, collectionName, spriteName, spriteScaleRatio, delegate() {
			tk2dSlicedSprite selfSprite = gameObject.GetComponent<tk2dSlicedSprite>();
			ResourceManager.SetSortingLayer(gameObject, sortingName, sortingOrder);
			selfSprite.color = color;
			selfSprite.dimensions = dimessions;
			selfSprite.anchor = anchor;			
			tk2dSpriteDefinition def = selfSprite.GetCurrentSpriteDef();
			var normalScale = def.boundsData[1];
			// Bounds size over texel size is the sprite's size in texels. So a 64-texel-wide
			// sprite with border.x 16 gets borderLeft 0.25. The x, y, z and w parts map to left,
			// right, top and bottom.
			Vector3 scales = new Vector3 (normalScale.x / def.texelSize.x, normalScale.y / def.texelSize.y, 1f);
			selfSprite.borderLeft = border.x / scales.x;
			selfSprite.borderRight = border.y / scales.x;
			selfSprite.borderTop = border.z / scales.y;
			selfSprite.borderBottom = border.w / scales.y;
			isRendered = true;
		});
	}
}
