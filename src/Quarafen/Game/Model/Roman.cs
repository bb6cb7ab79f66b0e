/*
 * At setup, tilts the object 20 degrees about z, positive for Left and negative for Right. Any
 * other direction keeps the rotation it already has.
 */
using UnityEngine;
using FarseerPhysics.Collision;
using FarseerPhysics.Dynamics;
using FarseerPhysics.Dynamics.Contacts;
using Quarafen.Game.Level;

namespace Quarafen.Game.Model
{
	public class Roman : BaseObject
	{
		public Direction initDirection;
		
		public override void Setting()
		{
			base.Setting();
	
			Vector3 angle = transform.rotation.eulerAngles;
			switch( initDirection )
			{
				case Direction.Left:
					angle.z = 20f;
					transform.rotation = Quaternion.Euler(angle);
					break;
				case Direction.Right:
					angle.z = -20f;
					transform.rotation = Quaternion.Euler(angle);
					break;
				default:
					// do nothing
					break;
			}
		}
	}
}
