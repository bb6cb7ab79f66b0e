/*
 * Exit door for the non-fire player. Each update scans contacts with players. A non-fire player
 * opens the door only when every blue diamond is collected; otherwise the error marker shows for
 * that frame. A change of open state plays the open or close clip and a door sound. Init and
 * Restart rewind the door and the exit animation to their first frames.
 */
using UnityEngine;
using FarseerPhysics.Collision;
using FarseerPhysics.Dynamics;
using FarseerPhysics.Dynamics.Contacts;
using Quarafen.Game.Level;
using Quarafen.Game.Manager;
using Quarafen.Game;

namespace Quarafen.Game.Model
{
	public class WaterDoor : BaseObject
	{
		public bool isOpen;
		public GameObject exitRef;
		public GameObject errorRef;
		/// <summary>
		/// Channel of the door sound now playing; its completion handler clears it.
		/// </summary>
		SoundKit.SKSound channel;
		
		//-----------------------------------------------------
		public override void Init()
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
			
			tk2dSpriteAnimator _animator = GetComponent<tk2dSpriteAnimator>();
			if (_animator != null)
			{
				// Shows the open clip's first frame without playing it. If that clip is already
				// the default, or the name is missing (-1), only the frame is reset.
				if (!_animator.IsPlaying("Water_Door_Open"))
				{
					int clipId = _animator.GetClipIdByName("Water_Door_Open");
					if (_animator.DefaultClipId != clipId && clipId != -1)
					{
						_animator.DefaultClipId = clipId;
						tk2dSpriteAnimationClip clip = _animator.Library.clips[clipId];						
						_animator.SetSprite(clip.frames[0].spriteCollection, clip.frames[0].spriteId);						
						_animator.StopAndResetFrame();
					}
					else
					{
						_animator.StopAndResetFrame();
					}
				}
			}
		}
	
		public override void Restart()
		{
			base.Restart();
			// The exit animation is rewound and the exit object is left hidden.
			exitRef.SetActive(true);
			tk2dSpriteAnimator _animator = exitRef.GetComponent<tk2dSpriteAnimator>();
			if (_animator != null)
			{
				_animator.StopAndResetFrame();
			}
			exitRef.SetActive(false);
		}
		
		/// <summary>
		/// When exitRef has no animator, setting isPlay only takes effect if that observer's
		/// StartEvent has not run yet.
		/// </summary>
		public void ExitDoor()
		{
			if (exitRef != null)
			{
				exitRef.SetActive(true);
				tk2dSpriteAnimator _animator = exitRef.GetComponent<tk2dSpriteAnimator>();
				if (_animator != null)
				{	
					if (!_animator.Playing)
					{
						_animator.Play();
					}
				}	
				else
				{
					AnimatorObserver observer = exitRef.GetComponent<AnimatorObserver>();
					if (observer != null)
					{
						observer.isPlay = true;
					}
				}
			}	
		}
		
		void StopSound()
		{
			if (channel != null && !channel.isStoped)
			{
				channel.audioSource.volume = 0f;
				channel.setCompletionHandler( delegate {
					channel.audioSource.volume = 1f;
					channel.isStoped = false;						
					channel = null;
				});
				channel.stop();
			}
		}
		
		void PlaySound()
		{
			// A sound still running is stopped before the next one starts.
			StopSound();
			if (SoundKit.instance != null)
			{
				AudioClip clip = SoundPool.Instance.door;
				channel = SoundKit.instance.playSoundInTime(clip, clip.length*0.6f, 1f);
			}
		}
		
		
		public override void UpdateEvent()
		{
			base.UpdateEvent();
			// Recomputed every frame, so the door closes as soon as no qualifying player touches
			// it.
			bool result = false;
			
			
			if (fsBody == null)
			{
				return;
			}
			
			if (fsBody.PhysicsBody == null)
			{
				return;
			}
			
			if (errorRef != null)
			{
				errorRef.SetActive(false);
			}

			for( ContactEdge c = fsBody.PhysicsBody.ContactList; c != null; c = c.Next )
			{
				if (c.Contact.IsTouching() && c.Contact.Enabled && c.Other.UserData is Player)
        		{
            		LevelBase level = LevelBase.Instance;
            		Player player = (Player)c.Other.UserData;
            		if (player != null && !player.isFireBoy)
					{
						// With 3 of 4 blue diamonds collected, the error marker shows and result
						// stays false.
						if (level.collectedBlueDiamond != level.totalBlueDiamond)
						{
							if (errorRef != null)
							{
								errorRef.SetActive(true);
							}
						}
						else
						{
							result = true;
						}
					}
        		}
			}
			
			tk2dSpriteAnimator _animator = null;
			int clipId = -1;
			// Acts only on the change from closed to open, so the clip and sound start once rather
			// than on every frame the player stands there.
			if (!isOpen && result)
			{
				isOpen = result;
				
				_animator = GetComponent<tk2dSpriteAnimator>();
				if (_animator != null)
				{
					if (!_animator.IsPlaying("Water_Door_Open"))
					{
						clipId = _animator.GetClipIdByName("Water_Door_Open");
						if (_animator.DefaultClipId != clipId && clipId != -1)
						{
							_animator.DefaultClipId = clipId;
							tk2dSpriteAnimationClip clip = _animator.Library.clips[clipId];						
							_animator.SetSprite(clip.frames[0].spriteCollection, clip.frames[0].spriteId);						
							_animator.Play(clip);
						}
						else
						{
							_animator.Play();
						}
						
						PlaySound();
					}
				}
			}
			
			if (isOpen && !result)
			{
				isOpen = result;
				
				_animator = GetComponent<tk2dSpriteAnimator>();
				if (_animator != null)
				{
					if (!_animator.IsPlaying("Water_Door_Close"))
					{
						clipId = _animator.GetClipIdByName("Water_Door_Close");
						if (_animator.DefaultClipId != clipId && clipId != -1)
						{
							_animator.DefaultClipId = clipId;
							tk2dSpriteAnimationClip clip = _animator.Library.clips[clipId];						
							_animator.SetSprite(clip.frames[0].spriteCollection, clip.frames[0].spriteId);						
							_animator.Play(clip);
						}
						else
						{
							_animator.Play();
						}
						
						PlaySound();
					}
					
				}
			}
		}
	}
}
