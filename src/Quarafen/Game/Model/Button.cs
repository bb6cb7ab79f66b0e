using UnityEngine;
using FarseerPhysics.Dynamics.Contacts;
using FarseerPhysics.Dynamics;
using Quarafen.Game.Level;
using FarseerPhysics.Common;
using tk2dSpriteAnimatorExtend;
using Quarafen.Game.Manager;

namespace Quarafen.Game.Model
{
    /// <summary>
    /// Adds only the isOn flag to NodeObject. Nothing in this class changes it.
    /// </summary>
    public class Button : NodeObject
    {
        //button is on when there is something on it and is off while nothing on it
        public bool isOn = false;
    }
}
