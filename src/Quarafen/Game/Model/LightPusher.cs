/*
 * Builds a light receiver that the beamer switches on when a beam of its colour ends on it.
 * Setting turns the sprite to face its direction. UpdateEvent compares isOn with the value seen on
 * the previous frame and plays a sound only on an off-to-on change.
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

namespace Quarafen.Game.Model { 
	public class LightPusher : Button {
		public Direction direction;
		private bool lastState;
		public override void AwakeEvent() {
			base.AwakeEvent();
		}

		public override void StartEvent() {
			base.StartEvent();
		}

		public override void Setting() {
		
			base.Setting();
			Vector3 _rotation =  transform.rotation.eulerAngles;
			// This mapping differs from the beamer's: Top is 0 degrees here but 90 in LightBeamer.
			switch (direction) {
				case Direction.Top:
					_rotation.z = 0;
					transform.rotation = Quaternion.Euler(_rotation); break;
				case Direction.Bottom:
					_rotation.z = 180;
					transform.rotation = Quaternion.Euler(_rotation); break;
				case Direction.Left:
					_rotation.z = 90;
					transform.rotation = Quaternion.Euler(_rotation); break;
				case Direction.Right:
					_rotation.z = 270;
					transform.rotation = Quaternion.Euler(_rotation); break;
			}
		}

		public override void UpdateEvent() {
			base.UpdateEvent();
			// lastState starts false, so a pusher that is already on in its first frame still
			// plays the sound once.
			if (lastState != isOn) {
				if (isOn) {
					if (SoundKit.instance != null)
					{
						SoundKit.instance.playOneShot(SoundPool.Instance.lightPusher, 1.0f);
					}
				}
				lastState = isOn;
			}
		}
	}
}
