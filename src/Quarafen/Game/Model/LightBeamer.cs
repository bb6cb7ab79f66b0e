/*
 * Casts a light beam from the beamer's position in a fixed direction and bounces it off mirrors.
 * UpdateEvent ray-casts in the physics world and reflects each time it hits an object whose
 * isMirror is set. It stores the path in listOfIntersect, copies it into the 18-slot listPoint,
 * and draws it with a Vectrosity line. It records the final hit object in lastObj. A coroutine
 * started in Init reads lastObj every frame to switch a matching LightPusher on, or to switch the
 * buttonRef buttons off.
 */
using System.Collections;
using System.Collections.Generic;
using FarseerPhysics.Collision;
using FarseerPhysics.Dynamics;
using FarseerPhysics.Factories;
using FarseerPhysics.Common;
using Quarafen.Game;
using Quarafen.Game.Manager;
using Quarafen.Game.Level;
using UnityEngine;
using Microsoft.Xna.Framework;
using Vectrosity;

namespace Quarafen.Game.Model
{
	public class LightBeamer : NodeObject {
		public Direction direction;
		private FVector2 normalLight;
		private IEnumerator checkPath;
		private VectorLine laserLine;
		public Button[] buttonRef;
		public List<FVector2> listOfIntersect;
		public GameObject lastObj;

		public override void AwakeEvent() {
			base.AwakeEvent();
		}

		public override void StartEvent() {
			base.StartEvent();
			// Beamers are not mirrors, so a beam that hits another beamer stops there.
			isMirror = false;
		}

		public override void Setting() {
			base.Setting();
			// These rotations match normalLight in Init: Top is 90 degrees and (0,1), Right is 0
			// and (1,0).
			Vector3 _rotation =  transform.rotation.eulerAngles;
			switch (direction) {
				case Direction.Top:
					_rotation.z = 90;
					transform.rotation = Quaternion.Euler(_rotation); break;
				case Direction.Bottom:
					_rotation.z = 270;
					transform.rotation = Quaternion.Euler(_rotation); break;
				case Direction.Right:
					_rotation.z = 0;
					transform.rotation = Quaternion.Euler(_rotation); break;
				case Direction.Left:
					_rotation.z = 180;
					transform.rotation = Quaternion.Euler(_rotation); break;
			}
		}

		public override void Init() {
			base.Init();
			switch (direction) {
				case Direction.Bottom: normalLight = new FVector2(0, -1);break;
				case Direction.Left:normalLight = new FVector2(-1, 0); break;
				case Direction.Right:normalLight = new FVector2(1, 0); break;
				case Direction.Top: normalLight = new FVector2(0, 1); break;
			}
			if (listOfIntersect == null) {
				listOfIntersect = new List<FVector2>();
			}
			// The line has 18 points, so a beam path holds at most 18 points, counting its start.
			listPoint = new Vector3[18];

			// Keeping the enumerator makes sure a repeated Init does not start a second coroutine.
			if (checkPath == null) {
				checkPath = checkLastChild();
				StartCoroutine(checkPath);
			}
		}

		/// <summary>
		/// Runs once per frame after yield; a receiver of matching colour is switched on, any other
		/// final hit, or none, switches all buttonRef off.
		/// </summary>
		private IEnumerator checkLastChild() {
			while (true) {
				yield return null;
				if (buttonRef != null) {
					NodeObject finalChild = lastObj != null ? lastObj.GetComponent<NodeObject>() : null;
					if (finalChild != null) {
						if (finalChild is LightPusher) {
							LightPusher _finalPusher = finalChild as LightPusher;
							// A matching hit sets the pusher's own isOn. It does not switch the
							// buttonRef entries on.
							if (_finalPusher.color == color) {
								_finalPusher.isOn = true;
							} else {
								if (buttonRef != null) {
									for (int i = 0; i < buttonRef.Length; i++) {
										if (buttonRef[i] != null) {
											buttonRef[i].isOn = false;
										}
									}
								}
							}
						} else {
							if (buttonRef != null) {
								for (int i = 0; i < buttonRef.Length; i++) {
									if (buttonRef[i] != null) {
										buttonRef[i].isOn = false;
									}
								}
							}
						}
					} else {
						if (buttonRef != null) {
							for (int i = 0; i < buttonRef.Length; i++) {
								if (buttonRef[i] != null) {
									buttonRef[i].isOn = false;
								}
							}
						}
					}
				}
			}
		}

		public override void UpdateEvent() {
			base.UpdateEvent();
			LevelBase _levelGame = LevelBase.Instance;
			if (_levelGame == null) {
				return;
			}
			bool _end = false;
			Fixture _fixture = null;
			RayCastInput _input;
			_input = new RayCastInput();
			RayCastOutput _output;

			// The start is moved 0.01 units along the beam. The end is one orgCameraWidth further
			// along.
			FVector2 _lightStart = new FVector2(transform.position.x  + 0.01f * normalLight.X, transform.position.y + 0.01f * normalLight.Y);
			FVector2 _lightEnd = new FVector2(transform.position.x + _levelGame.orgCameraWidth * normalLight.X, transform.position.y + _levelGame.orgCameraWidth * normalLight.Y);

			if (listOfIntersect != null) {
				listOfIntersect.Clear();
				listOfIntersect.Add(_lightStart);
			}

			float _fraction = 1;
			// Keeps bouncing while each hit is a mirror; the loop ends on the first non-mirror hit,
			// on no hit at all, or once the path fills the line's points.
			do {
				_fixture = FSWorldComponent.PhysicsWorld.RayCastOne(_lightStart, _lightEnd);
				if (_fixture != null) {
					_input.Point1 = _lightStart;
					_input.Point2 = _lightEnd;
					_input.MaxFraction = 1;
					// Casting against the hit fixture alone gives the exact fraction along the
					// segment and the surface normal needed for the reflection.
					_fixture.RayCast(out _output, ref _input, 0);
					_fraction =  _output.Fraction;
					// The hit point is start + fraction × (end − start); for example, a start of
					// (0,0), an end of (10,0) and a fraction of 0.5 give (5,0).
					FVector2 _lightIntersect = new FVector2(_lightStart.X + _fraction * (_lightEnd.X - _lightStart.X), _lightStart.Y + _fraction * (_lightEnd.Y - _lightStart.Y));
					// If the loop stops on the point limit, lastObj is the last mirror hit rather
					// than a target.
					lastObj = _fixture.Body.UserFSBodyComponent.gameObject;
					_end = true;
					
					if (lastObj != null) {
						BaseObject _mirrorObj = lastObj.GetComponent<BaseObject>();
						if (_mirrorObj != null && _mirrorObj.isMirror) {
							_end = false;
							FVector2 _view = new FVector2(_lightEnd.X - _lightStart.X, _lightEnd.Y - _lightStart.Y);
							// The reflected vector is v − 2(v·n)n. A view of (10,0) on a 45°
							// mirror with normal (−0.707,0.707) gives (0,10). The next segment
							// therefore runs upward from the hit point and is as long as the
							// previous full segment.
							var _reflection = FVector2.Reflect(_view, _output.Normal);
							_reflection = FVector2.Add(_reflection, _lightIntersect);
							_lightStart.X = _lightIntersect.X;
							_lightStart.Y = _lightIntersect.Y;
							_lightEnd.X = _reflection.X;
							_lightEnd.Y = _reflection.Y;
						}
					}
					listOfIntersect.Add(_lightIntersect);
				}
				else {
					lastObj = null;
					_end = true;
				}
			} while(!_end && listOfIntersect.Count < listPoint.Length);

			// The loop keeps the count at or below 18. Every slot is first filled with the last
			// point, so any unused slots lie on the end point and draw no extra segments. For
			// example, three points leave slots 3 to 17 on the third one.
			if (listOfIntersect.Count <= listPoint.Length) {
				for (int i = 0; i < listPoint.Length; i++) {
					listPoint[i] = listOfIntersect[listOfIntersect.Count - 1].FVector2ToVector3();
				}
				for (int i = 0; i < listOfIntersect.Count; i++) {
					listPoint[i] = listOfIntersect[i].FVector2ToVector3();
				}
			}
			if (laserLine == null) {
				// The colour is chosen from mirrorColor only when the line is first made. A later
				// change to mirrorColor does not recolour it.
				laserLine = new VectorLine("LaserLine", listPoint, _levelGame.lineMaterial, _levelGame.lineWidth, LineType.Continuous);
				switch (mirrorColor) {
					case (TypeColor.Purple) : laserLine.SetColor(_levelGame.color1);break;
					case (TypeColor.Green) : laserLine.SetColor(_levelGame.color2);break;
					case (TypeColor.White) : laserLine.SetColor(_levelGame.color3);break;
					case (TypeColor.Red) : laserLine.SetColor(_levelGame.color4);break;
					case (TypeColor.Blue) : laserLine.SetColor(_levelGame.color5);break;
					case (TypeColor.Yellow) : laserLine.SetColor(_levelGame.color6);break;
				}
                laserLine.sortingLayerID = 2;
                laserLine.sortingOrder = 4;
				laserLine.points3 = listPoint;
			}else {
				laserLine.points3 = listPoint;
			}
			// The line is redrawn every frame from the new point list.
			laserLine.Draw3D();

		}
	}
}
