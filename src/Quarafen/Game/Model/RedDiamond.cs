/*
 * Counts the diamond once, only for the fire player. While it is uncollected, each update walks
 * the body's contact list. The first touching, enabled contact with such a player raises the
 * level's red count, plays a sound and hides the sprite. Init clears the flag and shows the sprite
 * again.
 */
using UnityEngine;
using FarseerPhysics.Collision;
using FarseerPhysics.Dynamics;
using FarseerPhysics.Dynamics.Contacts;
using Quarafen.Game.Level;
using Quarafen.Game.Manager;

namespace Quarafen.Game.Model
{
	public class RedDiamond : BaseObject
	{
		
		public bool isCollected = false;
		public GameObject spriteRef;
		
		//-----------------------------------------------------
		public override void Init()
		{
			base.Init();
			isCollected = false;
	
			if (spriteRef != null)
			{
				spriteRef.SetActive(true);
			}
		}
		
		public override void UpdateEvent()
		{
			base.UpdateEvent();
			if (!isCollected)
			{
				// Contacts in the list can exist while shapes do not touch, so both IsTouching and
				// Enabled are required.
				for( ContactEdge c = fsBody.PhysicsBody.ContactList; c != null; c = c.Next )
				{
					if (c.Contact.IsTouching() && c.Contact.Enabled && c.Other.UserData is Player)
	        		{
	            		Player player = (Player)c.Other.UserData;
	            		if (player != null && player.isFireBoy)
						{
							// Guards the counter and the sound so several touching contacts in one
							// step add and play only once.
							if (!isCollected) 
							{
								int collected = LevelBase.Instance.collectedRedDiamond;
								collected += 1;
								LevelBase.Instance.SetCollectedRed(collected);

								if (SoundKit.instance != null)
								{
									SoundKit.instance.playOneShot(SoundPool.Instance.diamond, 1.0f);
								}
							}
							// Once set, later updates skip the contact scan entirely.
							isCollected = true;
							if (spriteRef != null)
							{
								spriteRef.SetActive(false);
							}
						}
	        		}
				}
			}
		}
	}
}
