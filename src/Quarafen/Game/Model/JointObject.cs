/*
 * Holds one flag, needDraw, set only through the constructor.
 */
using FarseerPhysics.Dynamics;
using FarseerPhysics.Factories;
using FarseerPhysics.Common;
using Quarafen.Game;
using Quarafen.Game.Manager;
using Quarafen.Game.Level;
using UnityEngine;
using Microsoft.Xna.Framework;
using Vectrosity;


namespace Quarafen.Game.Model {
	public class JointObject {
		public bool needDraw;

		public JointObject(bool needDraw) {
			this.needDraw = needDraw;
		}
	}
}
