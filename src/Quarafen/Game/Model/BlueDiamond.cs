/*
 * A collectible that counts toward the level's blue-diamond total. Until it is collected, it walks
 * its physics contacts each frame. A touching, enabled contact with a Player whose isFireBoy is
 * false raises LevelBase's counter by one, plays the diamond sound and hides the sprite. Init
 * clears the collected flag and shows the sprite again, so restarting the object makes it
 * collectible anew.
 */
using FarseerPhysics.Dynamics.Contacts;
using Quarafen.Game.Level;
using Quarafen.Game.Manager;
using UnityEngine;

namespace Quarafen.Game.Model
{
    public class BlueDiamond: BaseObject
    {
        public bool isCollected = false;

        public GameObject spriteRef = null;

        /// <summary>
        /// Restart calls Init, so this reset runs on every restart as well as on first start.
        /// </summary>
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
            // The outer check skips the scan once collected. The inner check stops a second
            // matching contact in the same frame from counting or sounding twice.
            if (!isCollected)
            {
                
                ContactEdge edge = fsBody.PhysicsBody.ContactList;
                while (edge != null)
                {
                    if (edge.Contact.IsTouching() && edge.Contact.Enabled)
                    {
                        if (edge.Other.UserData is Player)
                        {
                            LevelBase lv = LevelBase.Instance;
                            Player playerHit = (Player)edge.Other.UserData;
                            
                            // A fire-boy player passes through without collecting.
                            if (playerHit != null && !playerHit.isFireBoy)
                            {
                                if (!isCollected)
                                {
                                    // The count is read, incremented and written back through
                                    // SetCollectedBlue rather than changed in place.
                                    int newDiamond = lv.collectedBlueDiamond + 1;
                                    lv.SetCollectedBlue(newDiamond);

                                    // The sound is skipped when no SoundKit exists, but the count
                                    // still rises.
                                    if (SoundKit.instance != null)
                                    {
                                        SoundKit.instance.playOneShot(SoundPool.Instance.diamond, 1f);
                                    }
                                }
                                isCollected = true;

                                if (spriteRef != null)
                                {
                                    spriteRef.SetActive(false);
                                }

                            }
                        }
                    }

                    edge = edge.Next;
                }
            }
        }
    }
}
