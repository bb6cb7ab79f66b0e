/*
 * Builds a slider that a player can push along a prismatic joint, turning a linked mirror as it
 * moves. Setting limits the travel to ±length/2. It caches the mirror's revolute joint and body,
 * and the body's starting rotation. Each UpdateEvent looks for a player touching the slider and
 * turns the mirror body to match the slider's translation. It then runs the slider motor only
 * while the player pushes toward it.
 */
using FarseerPhysics.Dynamics;
using FarseerPhysics.Dynamics.Contacts;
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
	public class MirrorSlider : BaseObject {
		public float length;
		public float shift;
		public FSPrismaticJointComponent sliderJoint;
		public Button buttonRef;

		private FSRevoluteJointComponent mirrorJoint;
		private FSBodyComponent bodyB;
		private float radB;

		public override void AwakeEvent() {
			base.AwakeEvent();
		}

		public override void Setting() {
			base.Setting();
			if (sliderJoint != null) {
				// The limits centre the travel on the joint origin; for example, a length of 4
				// allows −2 to 2.
				sliderJoint.enableLimit = true;
                sliderJoint.lowerLimit = -length * 0.5f;
                sliderJoint.upperLimit = length * 0.5f;
			}
			if (mirrorJoint == null) {
				mirrorJoint = buttonRef.GetComponent<FSRevoluteJointComponent>();
			}
			if (bodyB == null) {
				bodyB = buttonRef.GetComponent<FSBodyComponent>();
				// The starting rotation is read once, so later turns are added to the original
				// angle rather than to each other.
				radB = bodyB.PhysicsBody.Rotation;
			}
		}
		public override void StartEvent() {
			base.StartEvent();
		}

		public override void Restart() {
			// Setting runs before the base restart, so the limits are set again when the level
			// restarts.
			Setting();
			base.Restart();
		}

		public override void UpdateEvent() {
			base.UpdateEvent();
			if (fsBody == null || sliderJoint == null) {
				return;
			}
			LevelBase _levelGame = LevelBase.Instance;
			bool _detecting = false;
			Player _playerPusher = null;
			// Only contacts that are both touching and enabled count. If several players touch the
			// slider, the last one found in the list is used.
			for (ContactEdge _edgeContact = fsBody.PhysicsBody.ContactList; _edgeContact != null; _edgeContact = _edgeContact.Next) {
                if (_edgeContact.Contact.IsTouching() && _edgeContact.Contact.Enabled) {
                    if (_edgeContact.Other.UserData is Player) {
                        _playerPusher = (Player)_edgeContact.Other.UserData;
						if (_playerPusher != null) {
							_detecting = true;
						}
                    }
                }
            }
			if (sliderJoint != null && mirrorJoint != null) {
				float _jointAngle = Mathf.Round(mirrorJoint.joint.JointAngle);
				// _state uses the absolute translation, while the rotation below uses the signed
				// one.
				float _state = (Mathf.Abs(sliderJoint.joint.JointTranslation) / length) * -Mathf.PI * 0.5f + shift;
				if (_state != _jointAngle) {
					if (bodyB != null) {
						// The rotation is translation/length × −π/2 + shift, added to radB. With a
						// length of 4 and a shift of 0, a translation of 2 gives −π/4, so the
						// mirror moves within ±45° of its start.
						float _rad = (sliderJoint.joint.JointTranslation / length) * -Mathf.PI * 0.5f + shift;
						bodyB.PhysicsBody.SetTransform(bodyB.PhysicsBody.Position, _rad + radB);
					}
				}
			}
			// The motor is stopped every frame, so the slider moves only on frames in which a push
			// is detected.
			sliderJoint.SetMotorSpeed(0);
			if (_detecting && _playerPusher != null) {
				// A player on the right who presses left pushes the slider at +15, and a player on
				// the left who presses right pushes it at −15.
				if (_playerPusher.transform.position.x > transform.position.x && _playerPusher.left) {
					sliderJoint.SetMotorSpeed(15.0f);
				}
				else if (_playerPusher.transform.position.x < transform.position.x && _playerPusher.right) {
					sliderJoint.SetMotorSpeed(-15.0f);
				}
			}
		}
	}
}
