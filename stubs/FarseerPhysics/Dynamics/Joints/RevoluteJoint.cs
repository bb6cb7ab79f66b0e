// A stand-in for the Farseer Physics library's Dynamics.Joints.RevoluteJoint: body B turns about an anchor fixed on body A, with a motor and angle limits.
using System;
using FarseerPhysics.Common;
using Microsoft.Xna.Framework;

namespace FarseerPhysics.Dynamics.Joints
{
    /// <summary>
    /// Body B (when dynamic) is driven by this joint: its angle is its only freedom, its position
    /// follows from the anchor. Gravity, forces, contact pushes and contact impulses on B become
    /// turning about the anchor. Body A is taken as fixed (the game joins to static ground).
    /// </summary>
    public class RevoluteJoint : FarseerJoint
    {
        private float _motorImpulse;

        public RevoluteJoint(Body bodyA, Body bodyB, FVector2 localAnchorA, FVector2 localAnchorB) : base(bodyA, bodyB)
        {
            LocalAnchorA = localAnchorA;
            LocalAnchorB = localAnchorB;
            ReferenceAngle = bodyB.Rotation - bodyA.Rotation;
        }

        public FVector2 LocalAnchorA { get; set; }
        public FVector2 LocalAnchorB { get; set; }

        /// <summary>B's angle relative to A when the joint was made.</summary>
        public float ReferenceAngle { get; set; }

        public bool MotorEnabled { get; set; }

        /// <summary>Target turning speed of B in rad/s (positive: counter-clockwise).</summary>
        public float MotorSpeed { get; set; }

        /// <summary>Largest torque (N·m) the motor uses; zero means the motor does nothing.</summary>
        public float MaxMotorTorque { get; set; }

        public bool LimitEnabled { get; set; }
        public float LowerLimit { get; set; }
        public float UpperLimit { get; set; }

        /// <summary>Radians B has turned relative to A since the joint was made.</summary>
        public float JointAngle => BodyB.Rotation - BodyA.Rotation - ReferenceAngle;

        public override FVector2 WorldAnchorA => BodyA.GetWorldPoint(LocalAnchorA);

        public override FVector2 WorldAnchorB => BodyB.GetWorldPoint(LocalAnchorB);

        public void SetLimits(float lower, float upper)
        {
            LowerLimit = lower;
            UpperLimit = upper;
        }

        private float InertiaAboutAnchor => BodyB.Inertia + BodyB.SolverMass * (BodyB.WorldCenter - WorldAnchorA).LengthSquared();

        private float Limited(float angle) => LimitEnabled ? Math.Max(LowerLimit, Math.Min(UpperLimit, angle)) : angle;

        private void SetAngle(float angle)
        {
            float rotation = BodyA.Rotation + ReferenceAngle + angle;
            BodyB.SetTransform(WorldAnchorA - FarseerMath.Rotate(LocalAnchorB, rotation), rotation);
        }

        private void SetTurning(float w)
        {
            BodyB.SetVelocityInternal(FarseerMath.Cross(w, BodyB.Position - WorldAnchorA), w);
        }

        internal override void InitStep()
        {
            _motorImpulse = 0f;
        }

        internal override bool Drives(Body body) => CanDrive(body);

        internal override bool IntegrateDrivenVelocity(float dt, FVector2 gravity)
        {
            FVector2 r = BodyB.WorldCenter - WorldAnchorA;
            FVector2 force = gravity * BodyB.SolverMass + BodyB.Force;
            SetTurning(BodyB.AngularVelocity + FarseerMath.Cross(r, force) * dt / InertiaAboutAnchor);
            return true;
        }

        internal override bool IntegrateDrivenPosition(float dt)
        {
            SetAngle(JointAngle + BodyB.AngularVelocity * dt);
            return true;
        }

        internal override void SolveVelocity(float dt)
        {
            if (!Drives(BodyB))
            {
                return;
            }
            float inertia = InertiaAboutAnchor;
            float w = BodyB.AngularVelocity;
            if (MotorEnabled)
            {
                float old = _motorImpulse;
                float max = MaxMotorTorque * dt;
                _motorImpulse = FarseerMath.Clamp(old + inertia * (MotorSpeed - w), -max, max);
                w += (_motorImpulse - old) / inertia;
            }
            if (LimitEnabled)
            {
                float angle = JointAngle;
                w = Math.Max(Math.Min(w, (UpperLimit - angle) / dt), (LowerLimit - angle) / dt);
            }
            SetTurning(w);
        }

        internal override void SolvePosition()
        {
            if (Drives(BodyB))
            {
                SetAngle(Limited(JointAngle));
            }
        }

        /// <summary>True when a turn of the sign of turn would go past a limit already reached.</summary>
        private bool AtLimit(float turn)
        {
            return LimitEnabled && ((turn > 0f && JointAngle >= UpperLimit - 1e-3f) || (turn < 0f && JointAngle <= LowerLimit + 1e-3f));
        }

        internal override float DrivenInvMass(FVector2 point, FVector2 direction)
        {
            float c = FarseerMath.Cross(point - WorldAnchorA, direction);
            return AtLimit(c) ? 0f : c * c / InertiaAboutAnchor;
        }

        internal override FVector2 DrivenVelocityAt(FVector2 point) => FarseerMath.Cross(BodyB.AngularVelocity, point - WorldAnchorA);

        /// <summary>An impulse into a reached limit is taken by the limit, as DrivenInvMass says.</summary>
        internal override void DrivenImpulse(FVector2 point, FVector2 impulse)
        {
            float c = FarseerMath.Cross(point - WorldAnchorA, impulse);
            if (AtLimit(c))
            {
                return;
            }
            SetTurning(BodyB.AngularVelocity + c / InertiaAboutAnchor);
        }

        internal override void DrivenMove(FVector2 point, FVector2 impulse)
        {
            SetAngle(Limited(JointAngle + FarseerMath.Cross(point - WorldAnchorA, impulse) / InertiaAboutAnchor));
        }
    }
}
