/*
 * Builds a platform that hangs from an anchor by a rope. Setting places the anchor offsetAnchor
 * above the platform, scales the rope and platform sprites, and makes the anchor a static sensor
 * body at that spot. StartEvent records the platform-to-anchor distance, and each UpdateEvent
 * turns the rope and moves it to the anchor so it follows the swinging platform.
 */
using FarseerPhysics.Dynamics;
using FarseerPhysics.Factories;
using FarseerPhysics.Common;
using Quarafen.Game;
using Quarafen.Game.Manager;
using Quarafen.Game.Level;
using UnityEngine;
using Microsoft.Xna.Framework;
using Vectrosity;

namespace Quarafen.Game.Model
{
	public class HangingPlatform : BaseObject {
		public GameObject anchor;
		public GameObject rope;
		public FSDistanceJointComponent distanceJoint;
		public float defaultLength;
		public float offsetAnchor;
		public float sizePlatform;

		public override void AwakeEvent() {
			base.AwakeEvent();
			Debug.Log("HangingPlatform AwakeEvent");
		}

		public override void Setting() {
			base.Setting();
			Debug.Log("HangingPlatform Setting");
			if (anchor != null) {
				// Only the y coordinate changes, so the anchor sits straight above the platform.
				anchor.transform.position = new Vector3(transform.position.x, transform.position.y + offsetAnchor, transform.position.z);
				// Both sprites are scaled by their size divided by 4; for example an offsetAnchor
				// of 8 gives a rope y scale of 2.
				float _scaleRope = offsetAnchor / 4.0f;
				float _scalePlat = sizePlatform / 4.0f;
				rope.transform.localScale = new Vector3(1, _scaleRope, 0);
				transform.localScale = new Vector3(_scalePlat, 1, 0);
			}
			FSBodyComponent _anchorBody = anchor.getOrAddComponent<FSBodyComponent>();
			_anchorBody.Type = BodyType.Static;
			_anchorBody.isSensor = true;
			if (_anchorBody != null && _anchorBody.PhysicsBody != null) {
				Debug.Log("set position");
				_anchorBody.PhysicsBody.SetTransform(new FVector2(anchor.transform.position.x, anchor.transform.position.y), 0);
			}
		}

		public override void StartEvent() {
			base.StartEvent();
			if (anchor != null) {
				// Straight-line distance between the platform and the anchor at start.
				defaultLength = Vector3.Distance(transform.position, anchor.transform.position);
			}
		}

		public override void UpdateEvent() {
			base.UpdateEvent();
			if (fsBody != null && distanceJoint != null) {

				// The angle from the anchor to the platform, turned by 90 degrees; a platform
				// straight below gives atan2(-d, 0) = -90, so the rope gets z = 0.
				float _angle = Mathf.Atan2(transform.position.y - anchor.transform.position.y, transform.position.x - anchor.transform.position.x) * Mathf.Rad2Deg + 90;
				Vector3 _rotationRope = rope.transform.rotation.eulerAngles;
				_rotationRope.z = _angle;
				rope.transform.rotation = Quaternion.Euler(_rotationRope);
				rope.transform.position = anchor.transform.position;
			}
		}

	}
}
