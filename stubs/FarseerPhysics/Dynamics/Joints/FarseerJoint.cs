// A stand-in for the Farseer Physics library's Dynamics.Joints.FarseerJoint, the base of all joints between two bodies.
using Microsoft.Xna.Framework;

namespace FarseerPhysics.Dynamics.Joints
{
    public abstract class FarseerJoint
    {
        protected FarseerJoint(Body bodyA, Body bodyB)
        {
            BodyA = bodyA;
            BodyB = bodyB;
            Enabled = true;
        }

        public Body BodyA { get; set; }
        public Body BodyB { get; set; }

        /// <summary>When false (the default) the two joined bodies never touch each other.</summary>
        public bool CollideConnected { get; set; }

        public bool Enabled { get; set; }

        public object UserData { get; set; }

        public abstract FVector2 WorldAnchorA { get; }
        public abstract FVector2 WorldAnchorB { get; }

        /// <summary>Called once per step before the velocity passes.</summary>
        internal virtual void InitStep()
        {
        }

        internal abstract void SolveVelocity(float dt);

        internal abstract void SolvePosition();

        /// <summary>True when this joint moves body (its dynamic body B) in place of free motion.</summary>
        internal virtual bool Drives(Body body) => false;

        /// <summary>Integrates the driven body's velocity from gravity and forces; false leaves it to the world.</summary>
        internal virtual bool IntegrateDrivenVelocity(float dt, FVector2 gravity) => false;

        /// <summary>Integrates the driven body's pose; false leaves it to the world.</summary>
        internal virtual bool IntegrateDrivenPosition(float dt) => false;

        internal virtual float DrivenInvMass(FVector2 point, FVector2 direction) => 0f;

        internal virtual FVector2 DrivenVelocityAt(FVector2 point) => FVector2.Zero;

        internal virtual void DrivenImpulse(FVector2 point, FVector2 impulse)
        {
        }

        internal virtual void DrivenMove(FVector2 point, FVector2 impulse)
        {
        }

        /// <summary>The common test for the two driving joints.</summary>
        internal bool CanDrive(Body body)
        {
            return Enabled && body == BodyB && BodyA != BodyB && BodyB.BodyType == BodyType.Dynamic && BodyB.Enabled
                && BodyA.World != null && BodyA.Enabled;
        }
    }
}
