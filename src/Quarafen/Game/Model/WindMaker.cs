/*
 * Fan that pushes players inside a box reaching out from it. Setting rotates the object for its
 * direction, stretches the wind sprite, fixes the box in world space and sets the first on state.
 * While on, each update queries the world for awake, non-static bodies in the box, keeping each
 * body once by id. Player bodies get a force from the inverse distance to the far edge, capped,
 * scaled by box size and pulsed by a sine of a frame counter. Their velocity is then damped.
 */
using System.Collections.Generic;
using UnityEngine;
using FarseerPhysics.Collision;
using FarseerPhysics.Dynamics;
using FarseerPhysics.Dynamics.Contacts;
using Microsoft.Xna.Framework;
using Quarafen.Game.Level;
using Quarafen.Game.Manager;

namespace Quarafen.Game.Model
{
	public class WindMaker : BaseObject
	{
		private const float HEIGHT_OF_WIND = 4.06667f;
		private const float SCALE_OF_WIND = 5.5f;
		private const int FORCE_LEN = 10;
		private const int FORCE_SCALE = 16;
		
		public Vector2 LocalLower;
		public Vector2 LocalUpper;
		protected AABB aabb;
		private int timeCount;
		private bool _isOn;
		public GameObject windRef;
		public GameObject windHeadRef;
		public Button buttonRef;
		public Direction direction;
		public float size;
		SoundKit.SKSound channel;
		public bool initState;
		/// <summary>
		/// Bodies found in the box this frame, keyed by BodyId so a body with several fixtures is
		/// pushed once.
		/// </summary>
		private Dictionary<int, Body> _uniqueBodies = new Dictionary<int, Body>();
		
		/// <summary>
		/// Reading has side effects. With a button, the state is recomputed as button state equal
		/// to initState. The wind sprites, the animator and the sound then follow that state.
		/// UpdateEvent reads it every frame.
		/// </summary>
		public bool IsOn
		{
			get
			{
				if (buttonRef != null)
				{
					_isOn = (buttonRef.isOn == initState);
				}
				
				if (_isOn)
				{
					windRef.SetActive(true);
					windHeadRef.SetActive(true);
				}
				else
				{
					windRef.SetActive(false);
					windHeadRef.SetActive(false);
				}
				
				tk2dSpriteAnimator _animator = GetComponent<tk2dSpriteAnimator>();
				if (_isOn)
				{
					if (_animator != null && !_animator.Playing)
					{
						_animator.Play();
					}
					PlaySound();
				}
				else
				{
					if (_animator != null)
					{
						_animator.StopAndResetFrame();
					}
					StopSound();
				}
				return _isOn;
			}
			// Turning on shows only windRef; windHeadRef appears on the getter's next read.
			set
			{
				_isOn = value;
				if (_isOn)
				{
					windRef.SetActive(true);
				}
				else
				{
					windRef.SetActive(false);
					windHeadRef.SetActive(false);
				}
			}
		}
		
		public override void StartEvent()
		{
			base.StartEvent();
			timeCount = 0;
		}
		
		public override void Restart()
		{
			base.Restart();
			Setting();
		}
		
		public override void Setting()
		{
			base.Setting();
			
			Vector3 angle = transform.rotation.eulerAngles;
			// Example: size 11 gives a y scale of 2 and a box length of about 8.13.
			float scaleY = size / SCALE_OF_WIND;
			float length = size * HEIGHT_OF_WIND / SCALE_OF_WIND;
			
			switch( direction )
			{
				case Direction.Top:
					LocalLower = new Vector2(-0.7f, 0f);
					LocalUpper = new Vector2(0.7f, length);
					if (windRef != null)
					{
						windRef.transform.localScale = new Vector3(1f, scaleY, 1f);
					}
					if (windHeadRef != null)
					{
						windHeadRef.transform.position = new Vector3(windRef.transform.position.x, windRef.transform.position.y + length, 1f);
					}
					break;
				case Direction.Right:
					angle.z = 270f;
					transform.rotation = Quaternion.Euler(angle);
					LocalLower = new Vector2(0f, -0.7f);
					LocalUpper = new Vector2(length, 0.7f);
					if (windRef != null)
					{
						windRef.transform.localScale = new Vector3(1f, scaleY, 1f);
					}
					if (windHeadRef != null)
					{
						windHeadRef.transform.position = new Vector3(windRef.transform.position.x + length, windRef.transform.position.y, 1f);
					}
					break;
				case Direction.Left:
					angle.z = 90f;
					transform.rotation = Quaternion.Euler(angle);
					LocalLower = new Vector2(-length, -0.7f);
					LocalUpper = new Vector2(0f, 0.7f);
					if (windRef != null)
					{
						windRef.transform.localScale = new Vector3(1f, scaleY, 1f);
					}
					if (windHeadRef != null)
					{
						windHeadRef.transform.position = new Vector3(windRef.transform.position.x - length, windRef.transform.position.y, 1f);
					}
					break;
				case Direction.Bottom:
					angle.z = 180f;
					transform.rotation = Quaternion.Euler(angle);
					LocalLower = new Vector2(-0.7f, -length);
					LocalUpper = new Vector2(0.7f, 0f);
					if (windRef != null)
					{
						windRef.transform.localScale = new Vector3(1f, scaleY, 1f);
					}
					if (windHeadRef != null)
					{
						windHeadRef.transform.position = new Vector3(windRef.transform.position.x, windRef.transform.position.y - length, 1f);
					}
					break;
			}
			
			// A negative size flips the length and lands here, e.g. size -5.5 gives about -4.07
			// for Top.
			if (LocalLower.x > LocalUpper.x || LocalLower.y > LocalUpper.y)
			{
				throw new UnityException("LowerPoint must be less than UpperPoint");
			}
			
			// Fixed from the current position, so the box does not follow the object until Setting
			// runs again.
			Vector3 pos = transform.position;
			FVector2 lower = new FVector2(pos.x + LocalLower.x, pos.y + LocalLower.y);
			FVector2 upper = new FVector2(pos.x + LocalUpper.x, pos.y + LocalUpper.y);
			aabb = new AABB(lower, upper);
			
			// Goes through the setter; without a button the fan is forced on.
			IsOn = false;
			if (buttonRef == null)
			{
				IsOn = true;
			}
		}
		
		void OnDisable()
		{
		}
		
		void OnDestroy()
		{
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
			if (SoundKit.instance != null)
			{
				AudioClip clip = SoundPool.Instance.wind;
				if (channel == null)
				{
					channel = SoundKit.instance.playSound(clip);
					channel.setCompletionHandler( delegate {
						channel.audioSource.volume = 1f;
						channel.isStoped = false;
						channel = null;
					});
				}
			}
		}
		
		public override void UpdateEvent()
		{
			base.UpdateEvent();
			
			if (FSWorldComponent.PhysicsWorld == null)
			{
				return;
			}
			
			_uniqueBodies.Clear();
			
			if (!IsOn)
			{
				return;
			}
			
			FSWorldComponent.PhysicsWorld.QueryAABB( fixture => {
				// Returning true keeps the query going; static and sleeping bodies are skipped.
				if (fixture.Body.IsStatic || !fixture.Body.Awake)
				{
					return true;
				}
				if (!_uniqueBodies.ContainsKey(fixture.Body.BodyId))
				{
					_uniqueBodies.Add(fixture.Body.BodyId, fixture.Body);
				}
				return true;
			}, ref aabb);
			
			// Wraps back to 1 instead of overflowing.
			timeCount++;
			if (timeCount >= int.MaxValue)
			{
				timeCount = 1;
			}
			
			foreach (KeyValuePair<int, Body> pair in _uniqueBodies)
			{
				Body body = pair.Value;
				if (body.UserFSBodyComponent != null && body.UserData is Player)
				{
					FVector2 force = FVector2.Zero;
					switch( direction )
					{
						case Direction.Top:
							// Push falls off with distance to the far edge, capped at 0.4; Bottom
							// measures to the lower bound, its far edge.
							force = new FVector2(0f, Mathf.Min(1f / Mathf.Abs(body.Position.Y - aabb.UpperBound.Y), 0.4f));
							break;
						case Direction.Bottom:
							force = new FVector2(0f, -Mathf.Min(1f / Mathf.Abs(body.Position.Y - aabb.LowerBound.Y), 0.4f));
							break;
						case Direction.Left:
							// Left measures to the lower bound and Right to the upper bound, each
							// its far edge.
							force = new FVector2(-Mathf.Min(1f / Mathf.Abs(body.Position.X - aabb.LowerBound.X), 0.4f), 0f);
							break;
						case Direction.Right:
							force = new FVector2(Mathf.Min(1f / Mathf.Abs(body.Position.X - aabb.UpperBound.X), 0.4f), 0f);
							break;
					}
					
					// Factor is extent times 10 plus 16 times (sin(timeCount/10)+1), with integer
					// division, so the phase changes every 10 frames. Example for a Top box 8.13
					// long with a body 5 from the far edge at timeCount 30: y force 0.2. The
					// factor is 81.3 + 16*(sin 3 + 1), about 99.6, so the push is about 19.9. The
					// x part stays 0.
					force.X = force.X * (Mathf.Abs(aabb.UpperBound.X - aabb.LowerBound.X) * 10f + FORCE_SCALE * (Mathf.Sin(timeCount / FORCE_LEN) + 1f));
					force.Y = force.Y * (Mathf.Abs(aabb.UpperBound.Y - aabb.LowerBound.Y) * 10f + FORCE_SCALE * (Mathf.Sin(timeCount / FORCE_LEN) + 1f));
					body.ApplyForce(force);
					// Cuts velocity by 5% on each frame a player is in the wind, damping the
					// motion the force builds.
					body.LinearVelocity = new FVector2(body.LinearVelocity.X * 0.95f, body.LinearVelocity.Y * 0.95f);
				}
			}
		}
		
		/// <summary>
		/// Draws the box outline in red in the editor from the current position and local bounds.
		/// </summary>
		void OnDrawGizmos()
		{
			Vector3 pos = transform.position;
			Vector3 lowerLeft = pos;
			Vector3 upperLeft = pos;
			Vector3 upperRight = pos;
			Vector3 lowerRight = pos;
			
			Gizmos.color = Color.red;
			
			lowerLeft.x += LocalLower.x;
			lowerLeft.y += LocalLower.y;
			upperLeft.x += LocalLower.x;
			upperLeft.y += LocalUpper.y;
			upperRight.x += LocalUpper.x;
			upperRight.y += LocalUpper.y;
			lowerRight.x += LocalUpper.x;
			lowerRight.y += LocalLower.y;
			
			Gizmos.DrawLine(lowerLeft, upperLeft);
			Gizmos.DrawLine(upperLeft, upperRight);
			Gizmos.DrawLine(upperRight, lowerRight);
			Gizmos.DrawLine(lowerRight, lowerLeft);
		}
	}
}
