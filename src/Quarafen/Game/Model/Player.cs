/*
 * Controls a player character on a Farseer body. Each UpdateEvent reads the on-screen pad into
 * left, right and up, finds the most upward-facing contact normal, and chooses which of five
 * sprite holders to show. It then applies walking, braking and jump forces along the surface under
 * the player. The Kill variants stop that loop by clearing alive, swapping the sprite for the
 * death animation and removing the body; the grid variant also looks up a respawn cell, which
 * SaveMe later uses to restore the body and sprite. Restart revives the player and hands control
 * only to the one marked isFireBoy, and Finish removes control and hides the sprites.
 */
using UnityEngine;
using Microsoft.Xna.Framework;
using FarseerPhysics.Dynamics;
using FarseerPhysics.Common;
using System;
using FarseerPhysics.Dynamics.Contacts;
using Quarafen.Game.Manager;

namespace Quarafen.Game.Model
{
    public class Player : BaseObject
    {
        /// <summary>
        /// Not a force: the jump sets the vertical velocity directly to this value.
        /// </summary>
        public const float UP_FORCE = 11;
        /// <summary>
        /// Length of the surface-tangent force applied while walking.
        /// </summary>
        public const float LR_FORCE = 17;
        /// <summary>
        /// Compared against the vertical part of the walking force, not against a velocity. Slopes
        /// whose tangent gives a Y between 0 and 12 get the extra ACCELERATION push.
        /// </summary>
        public const float UP_MAX_VELOCITY = 12;
        /// <summary>
        /// Walking force is added only while the speed in the walking direction is below this
        /// value, so no more force is added once the horizontal speed reaches 6.
        /// </summary>
        public const float LR_HALF_VELOCITY = 6;
        public const float ACCELERATION = 8;

        /// <summary>
        /// UpdateEvent and the kill and restart methods index holderMc 0 to 4 directly, so it needs
        /// at least five entries. headerMc needs at least five as well, since indices 3 and 4 are
        /// rotated.
        /// </summary>
        public GameObject[] holderMc;
        public GameObject[] headerMc;
        public GameObject[] legsMc;
        public GameObject deadMc;
        public GameObject indicatorMc;

        /// <summary>
        /// alive gates UpdateEvent, which reads fsBody without a null check; every Kill method
        /// clears it in the same step that removes the body.
        /// </summary>
        public bool alive = true;
        public bool control = true;

        /// <summary>
        /// Restart gives control only to the player with this set and turns on the level's mode
        /// controller for it.
        /// </summary>
        public bool isFireBoy = true;

        public bool left;
        public bool right;
        public bool up;
        public bool allowjump;
        /// <summary>
        /// Latches after a jump until up is released, so holding the button gives one jump rather
        /// than one per frame.
        /// </summary>
        public bool prohibjump;
        public bool finish;

        /// <summary>
        /// Respawn point, filled only by the grid Kill when a checkpoint matches. Otherwise it
        /// keeps its previous value, which is the zero vector if it was never set.
        /// </summary>
        protected Vector3 saveMePosition;

        public override void Init()
        {
            base.Init();

            if(fsBody != null)
            {
                fsBody.PhysicsBody.FixedRotation = true;
            }

            if(alive && deadMc != null)
            {
                deadMc.SetActive(false);
            }

            finish = false;
        }

        /// <summary>
        /// Runs once; later calls do nothing. The finish flag also makes UpdateEvent hide every
        /// sprite at the end of each frame while the body keeps simulating.
        /// </summary>
        public void Finish()
        {
            if(!finish)
            {
                finish = true;
                setControl(false);
            }
        }

        public void setControl(bool value)
        {
            control = value;
            // The indicator is shown exactly when this player has control.
            if(indicatorMc != null)
            {
                indicatorMc.SetActive(control);
            }
        }

        public void Kill()
        {
            if(alive)
            {
                // Clearing alive first makes repeated kills do nothing and stops UpdateEvent
                // before the body is removed.
                alive = false;
                if(deadMc != null)
                {
                    if(SoundKit.instance != null)
                    {
                        SoundKit.instance.playOneShot(SoundPool.Instance.die, 1f);
                    }

                    holderMc[0].SetActive(false);
                    holderMc[1].SetActive(false);
                    holderMc[2].SetActive(false);
                    holderMc[3].SetActive(false);
                    holderMc[4].SetActive(false);
                    deadMc.SetActive(true);

                    // Prefers a tk2d animator and starts it only if it is not already playing;
                    // without one, it falls back to flagging an AnimatorObserver.
                    tk2dSpriteAnimator anim = deadMc.GetComponent<tk2dSpriteAnimator>();

                    if(anim != null)
                    {
                        if(!anim.Playing)
                        {
                            anim.Play();
                        }
                    }else
                    {
                        AnimatorObserver observer = deadMc.GetComponent<AnimatorObserver>();

                        if(observer != null)
                        {
                            observer.isPlay = true;
                        }
                    }
                }

                // RemoveFsBody runs even without a death sprite, so a killed player no longer
                // takes part in physics.
                RemoveFsBody();
            }
        }

        public void Kill(int leftCol, int leftRow, int rightCol, int rightRow)
        {
            if(alive)
            {
                alive = false;
                if(deadMc != null)
                {
                    if(SoundKit.instance != null)
                    {
                        SoundKit.instance.playOneShot(SoundPool.Instance.die, 1f);
                    }

                    holderMc[0].SetActive(false);
                    holderMc[1].SetActive(false);
                    holderMc[2].SetActive(false);
                    holderMc[3].SetActive(false);
                    holderMc[4].SetActive(false);
                    deadMc.SetActive(true);

                    tk2dSpriteAnimator anim = deadMc.GetComponent<tk2dSpriteAnimator>();

                    if(anim != null)
                    {
                        if(!anim.Playing)
                        {
                            anim.Play();
                        }
                    }else
                    {
                        AnimatorObserver observer = deadMc.GetComponent<AnimatorObserver>();

                        if(observer != null)
                        {
                            observer.isPlay = true;
                        }
                    }
                }

                Level.LevelBase _levelBase = Level.LevelBase.Instance;

                if(fsBody != null && _levelBase != null)
                {
                    // river_checkpoint starts with a count, followed by groups of four values: the
                    // row and column to match, then the spawn row and spawn column. Entry i lives
                    // at indices i*4+1 to i*4+4.
                    int count = _levelBase.groundData.river_checkpoint[0];

                    for(int i = 0; i < count; ++i)
                    {
                        Debug.Log("_levelBase.groundData.river_checkpoint[i*4+1]: " + _levelBase.groundData.river_checkpoint[i * 4 + 1]);
                        Debug.Log("_levelBase.groundData.river_checkpoint[i*4+2]: " + _levelBase.groundData.river_checkpoint[i * 4 + 2]);
                        // Only rightRow and rightCol are compared. There is no break, so if
                        // several groups match, the last one wins.
                        if(
                            _levelBase.groundData.river_checkpoint[i * 4 + 1] == rightRow &&
                            _levelBase.groundData.river_checkpoint[i * 4 + 2] == rightCol
                        ){
                            int spawnRow = _levelBase.groundData.river_checkpoint[i * 4 + 3];
                            int spawnCol = _levelBase.groundData.river_checkpoint[i * 4 + 4];

                            // Centre of the spawn cell. Rows count from the top, so Y is flipped
                            // against the grid height. Example: with bottomLeft (0,0), 1 unit
                            // cells, 20 rows, spawn row 3 and spawn column 5, the point is (5.5,
                            // 17.5).
                            float posX = _levelBase.bottomLeft.x + (spawnCol + 0.5f) * _levelBase.widthBox;
                            float posY = _levelBase.bottomLeft.y + (_levelBase.groundData.row - spawnRow + 0.5f) * _levelBase.heightBox;

                            saveMePosition = new Vector3(posX, posY, 0f);
                        }
                    }
                }

                RemoveFsBody();
            }
        }

        public void SaveMe()
        {
            // Keeps the Z from initPosition, so only X and Y come from the saved respawn point.
            transform.position = new Vector3(saveMePosition.x, saveMePosition.y, initPosition.z);
            Vector3 euler = transform.rotation.eulerAngles;
            euler.z = initRotation;
            transform.rotation = Quaternion.Euler(euler);

            // Kill removed the body, so it is re-added and given the type and flags recorded at
            // start-up before the user data and fixed rotation are set again.
            fsBody = UnityExtensions.getOrAddComponent<FSBodyComponent>(gameObject);

            if(fsBody == null)
            {
                Debug.Log(string.Format("Object name {0} has no FSBodyComponent", gameObject.name));
            }

            fsBody.Type = initBodyType;
            fsBody.isSensor = isSensor;
            fsBody.isBullet = isBullet;
            if(fsBody != null)
            {
                fsBody.PhysicsBody.UserData = this;
            }

            if(fsBody != null)
            {
                fsBody.PhysicsBody.FixedRotation = true;
            }

            if(alive && deadMc != null)
            {
                deadMc.SetActive(false);
            }

            finish = false;
            // alive is set before the sprite block, so that block always runs when deadMc exists.
            alive = true;

            // Shows the death sprite only long enough to rewind its animation to the first frame,
            // then hides it. The holders stay hidden until the next UpdateEvent picks a pose.
            if(alive && deadMc != null)
            {
                holderMc[0].SetActive(false);
                holderMc[1].SetActive(false);
                holderMc[2].SetActive(false);
                holderMc[3].SetActive(false);
                holderMc[4].SetActive(false);
                deadMc.SetActive(true);

                tk2dSpriteAnimator anim = deadMc.GetComponent<tk2dSpriteAnimator>();

                if(anim != null)
                {
                    anim.StopAndResetFrame();
                }

                deadMc.SetActive(false);
            }

            if(indicatorMc != null)
            {
                indicatorMc.SetActive(control);
            }
        }

        /// <summary>
        /// A silent kill: no sound and no death animation, with every sprite hidden, before the
        /// body is removed.
        /// </summary>
        public void KillToRestart()
        {
            if(alive)
            {
                alive = false;
                if(deadMc != null)
                {
                    holderMc[0].SetActive(false);
                    holderMc[1].SetActive(false);
                    holderMc[2].SetActive(false);
                    holderMc[3].SetActive(false);
                    holderMc[4].SetActive(false);
                    deadMc.SetActive(false);
                }

                RemoveFsBody();
            }
        }

        public override void Restart()
        {
            base.Restart();

            alive = true;

            if(alive && deadMc != null)
            {
                holderMc[0].SetActive(false);
                holderMc[1].SetActive(false);
                holderMc[2].SetActive(false);
                holderMc[3].SetActive(false);
                holderMc[4].SetActive(false);
                deadMc.SetActive(true);

                tk2dSpriteAnimator anim = deadMc.GetComponent<tk2dSpriteAnimator>();

                if(anim != null)
                {
                    anim.StopAndResetFrame();
                }

                deadMc.SetActive(false);
            }

            // Control defaults to off, and only the isFireBoy player gets it back.
            control = false;

            if(isFireBoy)
            {
                control = true;
                Level.LevelBase _levelBase = Level.LevelBase.Instance;

                if(_levelBase != null)
                {
                    // There is no null check here, so the level must have cameraUI and its
                    // modeController assigned.
                    _levelBase.cameraUI.modeController.IsOn = true;
                }
            }

            if(indicatorMc != null)
            {
                indicatorMc.SetActive(control);
            }
        }

        public override void UpdateEvent()
        {
            if(!alive)
            {
                return;
            }

            Level.LevelBase _levelBase = Level.LevelBase.Instance;
            // During the GUIDE state the player reads no input, and its pose and forces are left
            // as they were.
            if(_levelBase != null && _levelBase.State == Level.LevelState.GUIDE)
            {
                return;
            }

            CheckInput();

            // All five holders are hidden every frame, and exactly one is shown again below unless
            // the player is finished.
            holderMc[0].SetActive(false);
            holderMc[1].SetActive(false);
            holderMc[2].SetActive(false);
            holderMc[3].SetActive(false);
            holderMc[4].SetActive(false);

            allowjump = false;

            // Starts at zero, so only contacts whose normal has a positive Y can replace it. With
            // no such contact, max stays (0,0), which the code below treats as airborne.
            FVector2 max = new FVector2(0f, 0f);

            for(ContactEdge ce = fsBody.PhysicsBody.ContactList; ce != null; ce = ce.Next)
            {
                // Sensor contacts, disabled contacts and contacts that are not yet touching are
                // skipped, so triggers cannot count as ground.
                if(ce.Contact.IsTouching() && ce.Contact.Enabled && !ce.Contact.IsSensor)
                {
                    FVector2 normal;
                    FixedArray2<FVector2> points;
                    ce.Contact.GetWorldManifold(out normal, out points);

                    if(normal.Y > max.Y)
                    {
                        max.X = normal.X;
                        max.Y = normal.Y;
                    }
                }
            }

            // A normal Y above 0.2 counts as ground, so surfaces up to about 78 degrees from flat
            // allow jumping; a flat floor with normal (0,1) passes easily.
            if(max.Y > 0.2f)
            {
                allowjump = true;
            }

            if(!allowjump)
            {
                // Airborne poses: fast horizontal flight, beyond 2 in either direction, takes
                // priority over rising or falling, which need a vertical speed beyond 3.
                if(fsBody.PhysicsBody.LinearVelocity.X < -2f)
                {
                    holderMc[3].SetActive(true);
                    holderMc[3].transform.localScale = new Vector3(-1f, 1f, 0f);

                    Vector3 subeuler = headerMc[3].transform.rotation.eulerAngles;

                    // The velocity is mirrored for the left-flipped sprite, so the airborne pose tilts
                    // along the direction of flight.
                    subeuler.z = Mathf.Atan2(-fsBody.PhysicsBody.LinearVelocity.Y, fsBody.PhysicsBody.LinearVelocity.X) * Mathf.Rad2Deg - 180f;
                    headerMc[3].transform.rotation = Quaternion.Euler(subeuler);
                }
                else if(fsBody.PhysicsBody.LinearVelocity.X > 2f)
                {
                    holderMc[3].SetActive(true);
                    holderMc[3].transform.localScale = new Vector3(1f, 1f, 0f);

                    Vector3 subeuler = headerMc[3].transform.rotation.eulerAngles;
                    // Tilts toward the flight path; a velocity of (4, 4) gives 45 degrees.
                    subeuler.z = Mathf.Atan2(fsBody.PhysicsBody.LinearVelocity.Y, fsBody.PhysicsBody.LinearVelocity.X) * Mathf.Rad2Deg;

                    headerMc[3].transform.rotation = Quaternion.Euler(subeuler);
                }
                else if(fsBody.PhysicsBody.LinearVelocity.Y > 3f)
                {
                    holderMc[2].SetActive(true);
                }
                else if(fsBody.PhysicsBody.LinearVelocity.Y < -3f)
                {
                    holderMc[1].SetActive(true);
                }
                else if(!right && !left)
                {
                    holderMc[0].SetActive(true);
                }
                else if(right)
                {
                    holderMc[4].SetActive(true);
                    holderMc[4].transform.localScale = new Vector3(1f, 1f, 0f);
                }
                else if(left)
                {
                    holderMc[4].SetActive(true);
                    holderMc[4].transform.localScale = new Vector3(-1f, 1f, 0f);
                }
                else
                {
                    holderMc[0].SetActive(true);
                }
            }
            else if(right || left)
            {
                if(right)
                {
                    holderMc[4].SetActive(true);
                    holderMc[4].transform.localScale = new Vector3(1f, 1f, 0f);
                    Vector3 subeuler = headerMc[4].transform.rotation.eulerAngles;

                    // Aligns the walking pose with the slope. A flat normal (0,1) gives 90 - 90 =
                    // 0 degrees, and a normal (-0.6, 0.8) gives about 126.87 - 90 = 36.87 degrees.
                    // The left case mirrors this to -36.87 with the flipped sprite.
                    subeuler.z = Mathf.Atan2(max.Y, max.X) * Mathf.Rad2Deg - 90;
                    headerMc[4].transform.rotation = Quaternion.Euler(subeuler);
                }
                else if(left)
                {
                    holderMc[4].SetActive(true);
                    holderMc[4].transform.localScale = new Vector3(-1f, 1f, 0f);
                    Vector3 subeuler = headerMc[4].transform.rotation.eulerAngles;

                    subeuler.z = -Mathf.Atan2(max.Y, max.X) * Mathf.Rad2Deg + 90;
                    headerMc[4].transform.rotation = Quaternion.Euler(subeuler);
                }

            }
            else
            {
                holderMc[0].SetActive(true);
            }

            FVector2 normalWall;

            // right wins when both directions are held, since left is checked only in the else
            // branch.
            if(right && fsBody.PhysicsBody.LinearVelocity.X < LR_HALF_VELOCITY)
            {
                if(max.X == 0f && max.Y == 0f)
                {
                    max = new FVector2(0, 1);
                    // (max.Y, -max.X) is the contact normal turned a quarter turn clockwise, which
                    // is the surface direction to the right. In the air, max is replaced by (0,1),
                    // giving a flat push of (17, 0).
                    normalWall = new FVector2(max.Y * LR_FORCE, -max.X * LR_FORCE);
                    
                }else
                {
                    normalWall = new FVector2(max.Y * LR_FORCE, -max.X * LR_FORCE);
                    
                    // Example: a normal of (-0.6, 0.8) gives (13.6, 10.2). Since 10.2 lies between
                    // 0 and 12, the X part grows to 21.6.
                    if(normalWall.Y > 0 && normalWall.Y < UP_MAX_VELOCITY)
                    {
                        normalWall.X += ACCELERATION;
                    }

                    if(normalWall.Y > 24f)
                    {
                        normalWall.Y = 0;
                    }
                }

                // Pushing against the current motion triples the horizontal part so the player
                // turns around faster; a flat push of 17 becomes 51.
                if(fsBody.PhysicsBody.LinearVelocity.X < 0)
                {
                    normalWall.X *= 3f;
                }
                fsBody.PhysicsBody.ApplyForce(normalWall);
            }
            else if(left)
            {
                if(fsBody.PhysicsBody.LinearVelocity.X > -LR_HALF_VELOCITY)
                {
                    if(max == FVector2.Zero)
                    {
                        max = new FVector2(0, 1);
                        // Mirror of the right case: the normal turned a quarter turn
                        // anticlockwise, pointing along the surface to the left.
                        normalWall = new FVector2(-max.Y * LR_FORCE, max.X * LR_FORCE);
                        
                    }else
                    {
                        normalWall = new FVector2(-max.Y * LR_FORCE, max.X * LR_FORCE);

                        if(normalWall.Y > 0f && normalWall.Y < UP_MAX_VELOCITY)
                        {
                            normalWall.X -= ACCELERATION;
                        }

                        if(normalWall.Y > 24f)
                        {
                            normalWall.Y = 0;
                        }
                    }

                    if(fsBody.PhysicsBody.LinearVelocity.X > 0f)
                    {
                        normalWall.X *= 3;
                    }

                    fsBody.PhysicsBody.ApplyForce(normalWall);
                }
            }
            
            // With no direction held, a braking force of six times the horizontal speed opposes
            // the motion; a speed of 3 gives a force of -18. This also applies in the air.
            if(!right && !left)
            {
                if(fsBody.PhysicsBody.LinearVelocity.X != 0f)
                {
                    fsBody.PhysicsBody.ApplyForce(new FVector2(-fsBody.PhysicsBody.LinearVelocity.X * 6, 0));
                }
            }

            // A jump needs ground from this frame's contacts, no active latch and the button held.
            if(allowjump && !prohibjump && up)
            {
                prohibjump = true;

                if(SoundKit.instance != null)
                {
                    SoundKit.instance.playOneShot(SoundPool.Instance.jump, 1f);
                }

                fsBody.PhysicsBody.ApplyLinearImpulse(new FVector2(0f, 0.5f));
                // Setting the vertical velocity directly to UP_FORCE gives the same jump speed
                // whatever the vertical speed was before.
                fsBody.PhysicsBody.LinearVelocity = new FVector2(fsBody.PhysicsBody.LinearVelocity.X, UP_FORCE);
            }

            if(!up)
            {
                prohibjump = false;
            }

            // Runs after pose selection, so a finished player is hidden even though forces were
            // applied this frame.
            if(finish)
            {
                holderMc[0].SetActive(false);
                holderMc[1].SetActive(false);
                holderMc[2].SetActive(false);
                holderMc[3].SetActive(false);
                holderMc[4].SetActive(false);
                if(deadMc != null)
                {
                    deadMc.SetActive(false);
                }
            }
        }

        private void CheckInput()
        {
            // The flags are cleared on every call, so without control all three stay false and
            // UpdateEvent only brakes.
            left = false;
            right = false;
            up = false;


            if(control)
            {
                // Looks up the pad and the A button by name on each call; if one is missing, its
                // flags stay false.
                VCDPadBase _dpad = VCDPadBase.GetInstance("Dpad");
                VCButtonBase _a = VCButtonBase.GetInstance("A");


                if(_dpad) {
                    if(_dpad.Left) {
                        left = true;
                    }
                    if(_dpad.Right) {
                        right = true;
                    }
                }

                if(_a != null) {
                    if(_a.Pressed) {
                        up = true;
                    }
                }
            }
        }
    }
}
