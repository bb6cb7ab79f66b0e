/*
 * Kills any player without isFireBoy that is touching the river's physics body, and fails the
 * level, by walking the body's contacts in UpdateEvent.
 */
using UnityEngine;
using Quarafen.Game.Level;
using Quarafen.Game.Manager;
using LitJson;

namespace Quarafen.Game.Model
{
    public class FireRiver : BaseObject
    {
        /// <summary>
        /// These four indices go to Player.Kill in the order left column, left row, right column,
        /// right row.
        /// </summary>
        public int rightColIndex = 0;

        public int rightRowIndex = 0;

        public int leftColIndex = 0;

        public int leftRowIndex = 0;

        public FireRiver()
            : base()
        {

        }

        override public void UpdateEvent()
        {
            base.UpdateEvent();

            for (FarseerPhysics.Dynamics.Contacts.ContactEdge contactEdge = fsBody.PhysicsBody.ContactList;
                 contactEdge != null; contactEdge = contactEdge.Next)
            {
                if (contactEdge.Contact.IsTouching() && contactEdge.Contact.Enabled && contactEdge.Other.UserData is Player)
                {
                    LevelBase inst = LevelBase.Instance;
                    Player player = (Player)contactEdge.Other.UserData;
                    // A fire player touches the river unharmed. Every other touching player
                    // triggers Kill and Fail once for each contact found in this pass.
                    if (player != null && !player.isFireBoy)
                    {
                        player.Kill(this.leftColIndex, this.leftRowIndex, this.rightColIndex, this.rightRowIndex);
                        if (inst != null)
                        {
                            inst.Fail();
                        }
                    }
                }
            }
        }

    }

}
