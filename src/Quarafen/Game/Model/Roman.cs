using UnityEngine;
using FarseerPhysics.Collision;
using FarseerPhysics.Dynamics;
using FarseerPhysics.Dynamics.Contacts;
using Quarafen.Game.Level;

namespace Quarafen.Game.Model
{
	/// <summary>
	/// Block tilted 20 degrees one way at setup; any other direction keeps the placed rotation.
	/// </summary>
	public class Roman : BaseObject
	{
		public Direction initDirection;
		
		public override void Setting()
		{
			base.Setting();
	
			Vector3 obj = transform.rotation.eulerAngles;
			switch( initDirection )
			{
				// Left tilts counterclockwise by 20 degrees, Right by the same amount clockwise.
				case Direction.Left:
					obj.z = 20f;
					transform.rotation = Quaternion.Euler(obj);
					break;
				case Direction.Right:
					obj.z = -20f;
					transform.rotation = Quaternion.Euler(obj);
					break;
				default:
					// do nothing
					break;
			}
		}
	}
}
