/*
 * Builds a mirror on a revolute joint that is set to one of four fixed angles, with its own
 * collision mask.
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
	public class MirrorInfinite : MirrorObject {
		public Direction direction;
		public FSRevoluteJointComponent joint;

		public override void Setting() {
			base.Setting();
			Vector3 _rotation =  transform.rotation.eulerAngles;
			// Left keeps the rotation from the scene; the other directions set z to 45, −45 or 90
			// degrees.
			switch (direction) {
				case Direction.Left:
					break;
				case Direction.Top:
					_rotation.z = 45;
					transform.rotation = Quaternion.Euler(_rotation); break;
				case Direction.Bottom:
					_rotation.z = -45;
					transform.rotation = Quaternion.Euler(_rotation); break;
				case Direction.Right:
					_rotation.z = 90;
					transform.rotation = Quaternion.Euler(_rotation); break;
				
			}
		}

		public override void Init() {
			base.Init();
			if (fsBody != null) {
				fsBody.PhysicsBody.CollisionCategories = Category.Cat12;
				// Cat11 and Cat12 are left out. Because Farseer checks both sides' masks, this
				// Cat12 body does not collide with other Cat12 bodies such as levers or mirrors of
				// this type.
				fsBody.PhysicsBody.CollidesWith = 
					Category.Cat1 | Category.Cat2 | Category.Cat3 | Category.Cat4 | Category.Cat5 |  Category.Cat6 |Category.Cat7 | Category.Cat8 | 
					Category.Cat9 | Category.Cat10 |
					Category. Cat13 | Category.Cat14 | Category.Cat15 | Category.Cat16 | Category.Cat17 | Category.Cat18 | 
					Category.Cat19 | Category.Cat20 | Category.Cat21 | Category.Cat22 | Category.Cat23 |
					Category.Cat24 | Category.Cat25 | Category.Cat26 | Category.Cat27 | Category.Cat28 | Category.Cat29 |
					Category.Cat30 | Category.Cat31;
			}
		}
	}
}
