/*
 * Base class for mirrors. It sets isMirror in StartEvent, and LightBeamer's ray loop reflects off
 * any body with that flag set.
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
namespace Quarafen.Game.Model
{
    public class MirrorObject : Button {
		public override void StartEvent() {
			// Subclasses that override StartEvent must call this base, or their bodies stop the
			// beam instead of reflecting it.
			base.StartEvent();
			isMirror = true;
		}

		public override void UpdateEvent() {
			base.UpdateEvent();
		}
	}
}
