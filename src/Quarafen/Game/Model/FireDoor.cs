/*
 * Runs the exit door that opens for the fire player. Each UpdateEvent checks the door body's
 * physics contacts for a touching Player with isFireBoy set, and treats the door as passable only
 * when the level's collected red diamonds equal its total. When that result changes from closed to
 * open or back, the matching tk2d clip and the door sound start. Init and Restart put the door,
 * the exit effect and the error marker back in their reset state, and ExitDoor plays the exit
 * effect.
 */
using UnityEngine;
using Quarafen.Game.Level;
using Quarafen.Game.Manager;
using LitJson;

namespace Quarafen.Game.Model
{
    public class FireDoor: BaseObject
    {
        /// <summary>
        /// Last state the door was put in; each update compares it with the contact result, so the
        /// clip and sound start only when the state changes.
        /// </summary>
        public bool isOpen = false;

        public GameObject exitRef;

		public GameObject errorRef;

        /// <summary>
        /// Door sound that is playing now, or null; the completion handler set in StopSound clears
        /// it.
        /// </summary>
        private SoundKit.SKSound channel;
        
        public FireDoor() : base()
        {

        }

        override public void Init()
        {
            base.Init();

            isOpen = false;

            if (exitRef != null)
            {
                exitRef.SetActive(false);
            }

            if (errorRef != null)
            {
				errorRef.SetActive(false);
            }

			// Shows the open clip's first frame without playing it. If the clip exists and is not
			// already the default, it becomes the default and its frame 0 is drawn before the
			// reset.
			tk2dSpriteAnimator anim = this.GetComponent<tk2dSpriteAnimator>();
			if (anim != null && !anim.IsPlaying("Fire_Door_Open"))
			{
				int clipId = anim.GetClipIdByName("Fire_Door_Open");
				if (anim.DefaultClipId != clipId && clipId != -1) {
					anim.DefaultClipId = clipId;
					
					tk2dSpriteAnimationClip clip = anim.Library.clips[clipId];
					anim.SetSprite (clip.frames [0].spriteCollection, clip.frames [0].spriteId);
					anim.StopAndResetFrame ();
				}
				else {
                    anim.StopAndResetFrame();
				}
			}
        }

        private void StopSound()
        {
            if (channel != null && !channel.isStoped)
            {
                // The channel is muted at once; the completion handler then restores volume 1,
                // clears the stopped flag and drops this door's reference.
                channel.audioSource.volume = 0;
                channel.setCompletionHandler(() =>
                {
                    channel.audioSource.volume = 1;
                    channel.isStoped = false;
                    channel = null;
                });
                channel.stop();
            }
        }

        private void PlaySound()
        {
            StopSound();
            if (SoundKit.instance != null)
            {
                AudioClip clip = SoundPool.Instance.door;
                // Passes 60% of the door clip's length, e.g. 1.2 for a 2-second clip.
                channel = SoundKit.instance.playSoundInTime(clip, clip.length * 0.6f, 1f);
            }
        }

        public override void Restart()
        {
            base.Restart();
            // The exit effect is switched on just long enough to reset its animator frame, then
            // hidden again.
            exitRef.SetActive(true);
            tk2dSpriteAnimator anim = exitRef.GetComponent<tk2dSpriteAnimator>();
            if (anim != null)
            {
                anim.StopAndResetFrame();
            }
            exitRef.SetActive(false);
        }

        public void ExitDoor()
        {
            if (exitRef != null)
            {
                exitRef.SetActive(true);
                tk2dSpriteAnimator anim = exitRef.GetComponent<tk2dSpriteAnimator>();
                if (anim != null)
                {
                    if (!anim.Playing)
                    {
                        anim.Play();
                    }
                }
                else
                {
                    // Without a tk2d animator, the effect is started through the AnimatorObserver
                    // flag instead.
                    AnimatorObserver observer = exitRef.GetComponent<AnimatorObserver>();
                    if (observer != null)
                    {
                        observer.isPlay = true;
                    }
                }
            }
        }
        
        override public void UpdateEvent()
        {
            base.UpdateEvent();
			
			bool exitStatus = false;

            if (fsBody == null)
            {
                return;
            }
            
			if (fsBody.PhysicsBody == null)
			{
				return;
			} 

            // Hidden on every update, so the error marker stays visible only while a fire player
            // touches the door without all red diamonds.
            if (errorRef != null)
            {
                errorRef.SetActive(false);
            }
            
            for (FarseerPhysics.Dynamics.Contacts.ContactEdge contactEdge = fsBody.PhysicsBody.ContactList;
                 contactEdge != null; contactEdge = contactEdge.Next)
            {
                if (contactEdge.Contact.IsTouching() && contactEdge.Contact.Enabled && contactEdge.Other.UserData is Player)
                {
                LevelBase inst = LevelBase.Instance;
                Player player = (Player)contactEdge.Other.UserData;
                    if (player != null && player.isFireBoy)
                    {
                        // For example, 3 of 5 red diamonds shows the error marker and leaves
                        // exitStatus false, while 5 of 5 sets it true.
                        if (inst.collectedRedDiamond != inst.totalRedDiamond)
                        {
                            if (errorRef != null)
                            {
                                errorRef.SetActive(true);
                            }
						}
                        else
                        {
							exitStatus = true;
						}
					}
				}
			}

			tk2dSpriteAnimator anim;
			int clipId;
          
			// isOpen changes even when the animator is missing or the open clip is already
			// playing; the clip and sound start only when neither is true.
			if (!isOpen && exitStatus) {
				isOpen = exitStatus;
				anim = this.GetComponent<tk2dSpriteAnimator>();
				if (anim != null && !anim.IsPlaying("Fire_Door_Open")) {
					clipId = anim.GetClipIdByName("Fire_Door_Open");
					if (anim.DefaultClipId != clipId && clipId != -1) {
						anim.DefaultClipId = clipId;
						
						tk2dSpriteAnimationClip clip = anim.Library.clips[clipId];
						anim.SetSprite(clip.frames[0].spriteCollection, clip.frames[0].spriteId);

						anim.Play (clip);
					}
					else {
						anim.Play();
					}

                    PlaySound();
				}
            }

			// Once no qualifying player is touching, the door closes the same way with the close
			// clip.
			if (isOpen && !exitStatus) {
				isOpen = exitStatus;
				anim = this.GetComponent<tk2dSpriteAnimator>();
				if (anim != null && !anim.IsPlaying("Fire_Door_Close")) {
					clipId = anim.GetClipIdByName("Fire_Door_Close");
					if (anim.DefaultClipId != clipId && clipId != -1) {
						anim.DefaultClipId = clipId;
						
						tk2dSpriteAnimationClip clip = anim.Library.clips[clipId];
						anim.SetSprite (clip.frames [0].spriteCollection, clip.frames [0].spriteId);
						anim.Play(clip);
					}
					else {
						anim.Play();
					}

                    PlaySound();
				}
			}
        }
    }
}
