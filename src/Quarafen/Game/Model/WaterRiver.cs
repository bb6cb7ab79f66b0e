/*
 * Kills the fire player on contact. Any touching, enabled contact between the river and a fire
 * player calls Kill with the river's left and right column and row indices. It then fails the
 * level if one exists.
 */
using UnityEngine;
using FarseerPhysics.Collision;
using FarseerPhysics.Dynamics;
using FarseerPhysics.Dynamics.Contacts;
using Quarafen.Game.Level;

namespace Quarafen.Game.Model
{
	public class WaterRiver : BaseObject
	{
		public int rightColIndex;
		public int rightRowIndex;
		public int leftColIndex;
		public int leftRowIndex;
	
		public override void UpdateEvent()
		{
			base.UpdateEvent();
	
			for( ContactEdge c = fsBody.PhysicsBody.ContactList; c != null; c = c.Next )
			{
				if (c.Contact.IsTouching() && c.Contact.Enabled && c.Other.UserData is Player)
        		{
					LevelBase level = LevelBase.Instance;
            		Player player = (Player)c.Other.UserData;
					if (player != null && player.isFireBoy)
					{
						player.Kill( leftColIndex, leftRowIndex, rightColIndex, rightRowIndex);
						if( level != null )
						{
							level.Fail();
						}
					}
        		}
			}
		}
	}
}
