/*
 * Kills any player that touches this object. Each frame it walks the physics body's contact list.
 * For every touching, enabled contact whose other body carries a Player, it calls Kill with the
 * four grid indices and then fails the current level.
 */
using Quarafen.Game.Level;
using tk2dSpriteAnimatorExtend;
using UnityEngine;

namespace Quarafen.Game.Model
{
    public class BlackRiver: BaseObject
    {
        public int rightColIndex = 0;
        public int rightRowIndex = 0;
        public int leftColIndex = 0;
        public int leftRowIndex = 0;

        public override void UpdateEvent()
        {
            base.UpdateEvent();
            FarseerPhysics.Dynamics.Contacts.ContactEdge edge = fsBody.PhysicsBody.ContactList;

            while (edge != null)
            {
                if (edge.Contact.IsTouching() && edge.Contact.Enabled)
                {
                    if (edge.Other.UserData is Player)
                    {
                        LevelBase lv = LevelBase.Instance;
                        Player playerHit = (Player)edge.Other.UserData;
                        if (playerHit != null)
                        {
							// No flag is kept, so this runs again on every frame that the contact
							// lasts.
							playerHit.Kill (leftColIndex, leftRowIndex, rightColIndex, rightRowIndex);
                            if (lv != null)
                            {
                                lv.Fail();
                            }
                        }
                    }
                }
                edge = edge.Next;
            }
        }
    }
}
