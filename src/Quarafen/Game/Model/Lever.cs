/*
 * Builds a two-sided lever on a motorised revolute joint. Setting drives the motor toward the side
 * opposite initDirection and shows the off sprite. Each UpdateEvent latches the motor to whichever
 * side the joint angle has passed, and it takes the lever's on state from that side. A sound plays
 * only when the lever goes from off to on.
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
	public class Lever : Button {
		public Direction initDirection;
		public FSRevoluteJointComponent joint;
		public GameObject OnRef;
		public GameObject OffRef;
		private float delta = 0.05f;
		public override void AwakeEvent() {
			base.AwakeEvent();
		}

		public override void Setting() {
			base.Setting();
			setIsOn(false);
			// Left starts at +3 and Right at -3; the lever turns on once the motor ends up at the
			// opposite sign.
			if (initDirection ==  Direction.Left) {
				if (joint != null) {
					joint.MotorSpeed = 3.0f;
				}
			}
			else if (initDirection == Direction.Right){
				if (joint != null) {
					joint.MotorSpeed = -3.0f;
				}
			}
			joint.MotorEnabled = true;
		}

		public override void Init() {
			base.Init();
			if (fsBody != null) {
				// Cat11 is the only category from 1 to 31 left out of this mask.
				fsBody.PhysicsBody.CollisionCategories = Category.Cat12;
				fsBody.PhysicsBody.CollidesWith = 
					Category.Cat1 | Category.Cat2 | Category.Cat3 | Category.Cat4 | Category.Cat5 |  Category.Cat6 |Category.Cat7 | Category.Cat8 | 
					Category.Cat9 | Category.Cat10 |
					Category.Cat12|Category. Cat13 | Category.Cat14 | Category.Cat15 | Category.Cat16 | Category.Cat17 | Category.Cat18 | 
					Category.Cat19 | Category.Cat20 | Category.Cat21 | Category.Cat22 | Category.Cat23 |
					Category.Cat24 | Category.Cat25 | Category.Cat26 | Category.Cat27 | Category.Cat28 | Category.Cat29 |
					Category.Cat30 | Category.Cat31;
			}
		}

		public override void Restart() {
			base.Restart();
			// Setting runs again after the base restart, so the motor direction and the off sprite
			// reset.
			Setting();
		}
		public override void StartEvent() {
			base.StartEvent();
		}

		/// <summary>
		/// The sprites are swapped only when both references are set, but isOn is stored in every
		/// case.
		/// </summary>
		private void setIsOn(bool _value) {
			if (_value) {
				if (OnRef != null && OffRef != null) {
					OnRef.SetActive( true );
					OffRef.SetActive( false );
				}
			}
			else {
				if (OnRef != null && OffRef != null) {
					OnRef.SetActive( false );
					OffRef.SetActive( true );
				}
			}
			isOn = _value;
		}

		public override void UpdateEvent() {
			base.UpdateEvent();
			bool _state = false;

			if (joint != null) {
                

				// Past 0.05 rad either way, the motor is pushed further toward that side. Inside
				// the band the previous speed stays, so the lever holds its last side.
				if (joint.joint.JointAngle > delta) {
					
					joint.SetMotorSpeed(3.0f);
				}
				if (joint.joint.JointAngle < -delta) {
					joint.SetMotorSpeed(-3.0f);
				}

				// For example, a Left lever starts at +3; once the angle drops below -0.05 the
				// speed becomes -3 and _state is true.
				if (joint.MotorSpeed == -3.0f && initDirection == Direction.Left) {
					_state = true;
				}
				if (joint.MotorSpeed ==  3.0f && initDirection == Direction.Right) {
					_state = true;
				}
				if (!isOn && _state) {
					if (SoundKit.instance != null)
					{
						SoundKit.instance.playOneShot(SoundPool.Instance.lever, 1.0f);
					}
					setIsOn(_state);
				}
				if (isOn && !_state) {
					setIsOn(_state);
				}
			}
		}
	}
}
