/*
 * Adds a child link to BaseObject. LightBeamer derives from this class, and its hit check looks up
 * this component on the final object.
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
	public class NodeObject : BaseObject {
		public NodeObject child;

	}
}
