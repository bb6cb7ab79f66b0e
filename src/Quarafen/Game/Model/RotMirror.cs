/*
 * Turns a mirror's physics body between two radian limits, driven by up to two buttons. Setting
 * puts the transform at initAngle, or 90 degrees more for Right, and derives the limits from the
 * direction. It also shows the matching on or off sprite. Each update then steps the body's
 * rotation by SPEED toward lowerLimit while on and toward upperLimit while off, clamping at the
 * limit.
 */
using UnityEngine;
using FarseerPhysics;
using FarseerPhysics.Dynamics;
using FarseerPhysics.Factories;

using Quarafen.Game;
using Quarafen.Game.Level;

namespace Quarafen.Game.Model
{
	public class RotMirror : MirrorObject
	{
		public Direction initDirection;
		private const float SPEED = 0.065f;
		public Button refButton1;
		public Button refButton2;
		public GameObject onState;
		public GameObject offState;
		public float upperLimit;
		public float lowerLimit;
		public float initAngle;
		
		/// <summary>
		/// On when either linked button is on. Without a first button it is always false, even if a
		/// second button is set.
		/// </summary>
		public bool isOn
		{
			get{
				bool returnValue = false;
				if ( refButton1 != null && refButton2 == null )
				{
					returnValue = refButton1.isOn;
				}
				
				if ( refButton1 != null && refButton2 != null )
				{
					returnValue = refButton1.isOn || refButton2.isOn;
				}
				
				return returnValue;
			}
		}
		
		public override void AwakeEvent()
		{
			base.AwakeEvent();
		}
		
		public override void Restart()
		{
			// The rotation, limits and sprites are re-derived before the base restart runs.
			Setting();
			base.Restart();
		}
	
		public override void Setting()
		{
			base.Setting();
			
			Vector3 angle = transform.rotation.eulerAngles;
			angle.z = initAngle;
			transform.rotation = Quaternion.Euler(angle);
			
			switch( initDirection )
			{
				case Direction.Left:
					// Limits are in radians and initAngle is in degrees from the inspector, so it
					// is converted; an initAngle of 0 gives Left a range of -pi/2 to 0.
					upperLimit = 0.0f + initAngle * Mathf.Deg2Rad;
					lowerLimit = -Mathf.PI/2 + initAngle * Mathf.Deg2Rad;
					break;
				case Direction.Right:
					angle.z = 90f + initAngle;
					transform.rotation = Quaternion.Euler(angle);
					upperLimit = Mathf.PI/2 + initAngle * Mathf.Deg2Rad;
					lowerLimit = 0.0f + initAngle * Mathf.Deg2Rad;
					break;
			}
			
			if (isOn) 
			{
				offState.SetActive(false);
				onState.SetActive(true);
			} 
			else 
			{
				offState.SetActive(true);
				onState.SetActive(false);
			}
		}
		
		public override void StartEvent()
		{
			base.StartEvent();
		}
		
		public override void Init()
		{
			base.Init();
		}
		
		public override void UpdateEvent()
		{
			base.UpdateEvent();
			
			if (refButton1 == null)
			{
				return;
			}
			
			// Rotation is in radians, like the limits. Example for Left with initAngle 0 while on:
			// -1.55 steps to -1.615 and is clamped to -pi/2 (about -1.5708).
			float angle = fsBody.PhysicsBody.Rotation; // get current angle of mirror
			if ( isOn )
			{
				if( angle > lowerLimit )
				{
					angle -= SPEED;
				}
				angle = Mathf.Max( angle, lowerLimit );					
				
				fsBody.PhysicsBody.SetTransform( fsBody.PhysicsBody.Position, angle );
				// switch sprite
				offState.SetActive(false);
				onState.SetActive(true);
				
			}
			else
			{
				if( angle < upperLimit )
				{
					angle += SPEED;
				}
				angle = Mathf.Min( angle, upperLimit );				

				fsBody.PhysicsBody.SetTransform( fsBody.PhysicsBody.Position, angle );
				// switch sprite
				offState.SetActive(true);
				onState.SetActive(false);
			}
		}
	}
}
