/*
 * Adapts the analog joystick base to 2D Toolkit sprites. Init requires a collider and finds the
 * tk2dSprite on the moving part. Touches are hit-tested against a bounding box. Visibility is set
 * by activating or deactivating sprite game objects. The touch origin is kept in two forms through
 * the collider camera: a screen point, and either a viewport or a world point.
 */
using UnityEngine;
using System.Collections.Generic;

public class VCAnalogJoystick2dToolKit : VCAnalogJoystickBase {
	
	protected tk2dSprite _movingPartSprite;
	
	protected override bool Init() {
		if (!base.Init()) return false;
		
		// Without a collider, the object is destroyed and false is returned, so setup stops here.
		if (_collider == null) 
		{
			VCUtils.DestroyWithError(gameObject,"No collider attached to colliderGameObject!  Destroying this gameObject.");
			return false;
		}
		
		_movingPartSprite = movingPart.GetComponent<tk2dSprite>();
		// Falls back to a child sprite when the moving part itself has none.
		if (_movingPartSprite == null) _movingPartSprite = movingPart.GetComponentInChildren<tk2dSprite>();
		
		return true;
	}
	
	private void GetTk2dSprite()
	{
		_movingPartSprite = movingPart.GetComponent<tk2dSprite>();
		if (_movingPartSprite == null) _movingPartSprite = movingPart.GetComponentInChildren<tk2dSprite>();
	}
	
	protected override void InitOriginValues() 
	{
		Debug.Log("InitOriginValues _colliderCamera: " + _colliderCamera.name);
		// Here the origin is a viewport point; ProcessTouch overwrites it with a world point.
		_touchOrigin = _colliderCamera.WorldToViewportPoint(movingPart.transform.position);
		_touchOriginScreen = _colliderCamera.WorldToScreenPoint(movingPart.transform.position);
		_movingPartOrigin = movingPart.transform.localPosition;
	}
	
	protected override bool Colliding(VCTouchWrapper tw) 
	{
		if (!tw.Active) return false;
		
		return AABBContains(tw.position);
	}
	
	protected override void ProcessTouch(VCTouchWrapper tw)
	{
		// In centre mode, the delta is measured from the moving part; otherwise, it is measured
		// from the touch's own position.
		if (measureDeltaRelativeToCenter) 
		{	
			_touchOrigin = movingPart.transform.position;
			_touchOriginScreen = _colliderCamera.WorldToScreenPoint(movingPart.transform.position);
		} 
		else 
		{		
			_touchOrigin = _colliderCamera.ScreenToWorldPoint(tw.position);
			_touchOriginScreen.x = tw.position.x;
			_touchOriginScreen.y = tw.position.y;	
		}
		
		// Both parts move under the touch but keep their own world z. The new local origin then
		// keeps the moving part's earlier local z.
		if (positionAtTouchLocation) 
		{
			float originalZ = movingPart.transform.localPosition.z;
			
			Vector3 wv = _touchOrigin;
			wv.z = basePart.transform.position.z;
			basePart.transform.position = wv;
			
			wv.z = movingPart.transform.position.z;
			movingPart.transform.position = wv;
			
			_movingPartOrigin.Set(movingPart.transform.localPosition.x,movingPart.transform.localPosition.y,originalZ);
		}
	}
	
	protected override void SetVisible(bool visible, bool forceUpdate) 
	{
		if (!forceUpdate && _visible == visible) return;
		
		// The list of base sprites is built on the first call and reused after that.
		if (_visibleBehaviourComponents == null) _visibleBehaviourComponents = new List<Behaviour>(basePart.GetComponentsInChildren<tk2dSprite>());
		foreach (Behaviour b in _visibleBehaviourComponents) b.gameObject.SetActive(visible);
		
		_movingPartVisible = visible && !hideMovingPart;
		GetTk2dSprite();
		if (_movingPartSprite != null) _movingPartSprite.gameObject.SetActive(_movingPartVisible);
	
		_visible = visible;
	}
	
	protected override void SetPosition(GameObject go, Vector3 vec) 
	{
		// Only x and y change; the object's current local z is kept.
		go.transform.localPosition = new Vector3(vec.x, vec.y, go.transform.localPosition.z);
	}
	
	protected override void UpdateDelta() 
	{
		base.UpdateDelta();
	}
}
