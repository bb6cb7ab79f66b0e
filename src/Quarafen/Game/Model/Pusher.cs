/*
 * A button that turns on when its own prismatic joint is pushed in past a small threshold. Each
 * UpdateEvent reads the joint translation and sets isOn to match, playing a press sound only on
 * the change from off to on. Setting resets it to off, and Init gives the body its collision
 * filter.
 */
using UnityEngine;
using Quarafen.Game.Manager;

namespace Quarafen.Game.Model
{
    public class Pusher : Button
    {
        public FSPrismaticJointComponent joint;
		/// <summary>
		/// Translation threshold: the pusher counts as pressed once the joint has moved more than
		/// 0.05 units in the negative direction.
		/// </summary>
		private float delta = -0.05f;
        
        public override void AwakeEvent()
        {
            base.AwakeEvent();
        }

        public override void Setting()
        {
            base.Setting();
            isOn = false;
        }

        public override void StartEvent()
        {
            base.StartEvent();
        }

        public override void Init()
        {
            base.Init();

            if (fsBody != null) 
            { 
                fsBody.PhysicsBody.CollisionCategories = FarseerPhysics.Dynamics.Category.Cat12;
                // Unlike Platform's mask, this one includes Cat12 and leaves out only Cat11.
                fsBody.PhysicsBody.CollidesWith =
                    FarseerPhysics.Dynamics.Category.Cat1 |
                    FarseerPhysics.Dynamics.Category.Cat2 |
                    FarseerPhysics.Dynamics.Category.Cat3 |
                    FarseerPhysics.Dynamics.Category.Cat4 |
                    FarseerPhysics.Dynamics.Category.Cat5 |
                    FarseerPhysics.Dynamics.Category.Cat6 |
                    FarseerPhysics.Dynamics.Category.Cat7 |
                    FarseerPhysics.Dynamics.Category.Cat8 |
                    FarseerPhysics.Dynamics.Category.Cat9 |
                    FarseerPhysics.Dynamics.Category.Cat10 |
                    FarseerPhysics.Dynamics.Category.Cat12 |
                    FarseerPhysics.Dynamics.Category.Cat13 |
                    FarseerPhysics.Dynamics.Category.Cat14 |
                    FarseerPhysics.Dynamics.Category.Cat15 |
                    FarseerPhysics.Dynamics.Category.Cat16 |
                    FarseerPhysics.Dynamics.Category.Cat17 |
                    FarseerPhysics.Dynamics.Category.Cat18 |
                    FarseerPhysics.Dynamics.Category.Cat19 |
                    FarseerPhysics.Dynamics.Category.Cat20 |
                    FarseerPhysics.Dynamics.Category.Cat21 |
                    FarseerPhysics.Dynamics.Category.Cat22 |
                    FarseerPhysics.Dynamics.Category.Cat23 |
                    FarseerPhysics.Dynamics.Category.Cat24 |
                    FarseerPhysics.Dynamics.Category.Cat25 |
                    FarseerPhysics.Dynamics.Category.Cat26 |
                    FarseerPhysics.Dynamics.Category.Cat27 |
                    FarseerPhysics.Dynamics.Category.Cat28 |
                    FarseerPhysics.Dynamics.Category.Cat29 |
                    FarseerPhysics.Dynamics.Category.Cat30 |
                    FarseerPhysics.Dynamics.Category.Cat31;
            }
        }

        public override void UpdateEvent()
        {
            base.UpdateEvent();
            if(joint == null){
                return;
            }

            if(joint.joint == null){
                return;
            }

            // A translation exactly equal to delta matches neither test and stays not pressed.
            bool result = false;

            if(joint.joint.JointTranslation < delta){
                result = true;
            }

            if(joint.joint.JointTranslation > delta){
                result = false;
            }

            // Example: a translation of -0.1 while off sets isOn and plays the sound once. Moving
            // back to -0.02 clears isOn with no sound, and the next press plays it again.
            if(!isOn && result){
                if (SoundKit.instance != null)
                {
                    SoundKit.instance.playOneShot(SoundPool.Instance.pusher, 1f);
                }

                isOn = result;
            }

            if(isOn && !result){
                isOn = result;
            }
        }
    }
}
