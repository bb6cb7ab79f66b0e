/*
 * Builds a mirror that gets its starting rotation from direction and otherwise behaves like
 * MirrorObject.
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
	public class MirrorMoving : MirrorObject {
		public Direction direction;
		
		public override void Setting() {
			base.Setting();
			Vector3 _rotation =  transform.rotation.eulerAngles;
			// Left sets z to 90 and Right sets it to 0; any other direction keeps the scene
			// rotation.
			switch (direction) {
				case Direction.Left:
					_rotation.z = 90;
					transform.rotation = Quaternion.Euler(_rotation); break;
				case Direction.Right:
					_rotation.z = 0;
					transform.rotation = Quaternion.Euler(_rotation); break;
			}
		}

		public override void Restart() {
			base.Restart();
		}
	}
}
