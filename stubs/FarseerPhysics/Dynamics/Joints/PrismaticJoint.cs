// A stand-in for the Farseer Physics library's Dynamics.Joints.PrismaticJoint: body B slides along an axis fixed on body A, with a motor and travel limits.
using System;
using FarseerPhysics.Common;
using Microsoft.Xna.Framework;

namespace FarseerPhysics.Dynamics.Joints
{
    /// <summary>
    /// Body B (when dynamic) is driven by this joint: it keeps its angle relative to A and stays on
    /// the axis line through its anchor; gravity, forces and contacts move it only along the axis.
    /// Body A is taken as fixed (the game joins to static ground).
    /// </summary>
    public class PrismaticJoint : FarseerJoint
    {
        private FVector2 _localXAxis;
        private float _motorImpulse;

        /// <summary>axis is in A's frame and is made unit length.</summary>
        public PrismaticJoint(Body bodyA, Body bodyB, FVector2 localAnchorA, FVector2 localAnchorB, FVector2 axis) : base(bodyA, bodyB)
        {
            LocalAnchorA = localAnchorA;
            LocalAnchorB = localAnchorB;
            LocalXAxis = axis;
            ReferenceAngle = bodyB.Rotation - bodyA.Rotation;
        }

        public FVector2 LocalAnchorA { get; set; }
        public FVector2 LocalAnchorB { get; set; }
        public float ReferenceAngle { get; set; }

        public FVector2 LocalXAxis
        {
            get { return _localXAxis; }
            set { _localXAxis = FVector2.Normalize(value); }
        }

        public bool MotorEnabled { get; set; }

        /// <summary>Target speed of B along the axis, m/s.</summary>
        public float MotorSpeed { get; set; }

        /// <summary>Largest force (N) the motor uses; zero means the motor does nothing.</summary>
        public float MaxMotorForce { get; set; }

        public bool LimitEnabled { get; set; }
        public float LowerLimit { get; set; }
        public float UpperLimit { get; set; }

        /// <summary>Metres B's anchor has moved along the axis from A's anchor (zero when made).</summary>
        public float JointTranslation => FVector2.Dot(WorldAnchorB - WorldAnchorA, Axis);

        public override FVector2 WorldAnchorA => BodyA.GetWorldPoint(LocalAnchorA);

        public override FVector2 WorldAnchorB => BodyB.GetWorldPoint(LocalAnchorB);

        public void SetLimits(float lower, float upper)
        {
            LowerLimit = lower;
            UpperLimit = upper;
        }

        private FVector2 Axis => BodyA.GetWorldVector(_localXAxis);

        private float Limited(float translation) => LimitEnabled ? Math.Max(LowerLimit, Math.Min(UpperLimit, translation)) : translation;

        private void SetTranslation(float translation)
        {
            float rotation = BodyA.Rotation + ReferenceAngle;
            FVector2 anchorB = WorldAnchorA + Axis * translation;
            BodyB.SetTransform(anchorB - FarseerMath.Rotate(LocalAnchorB, rotation), rotation);
        }

        internal override void InitStep()
        {
            _motorImpulse = 0f;
        }

        internal override bool Drives(Body body) => CanDrive(body);

        internal override void SolveVelocity(float dt)
        {
            if (!Drives(BodyB))
            {
                return;
            }
            FVector2 axis = Axis;
            float mass = BodyB.SolverMass;
            float speed = FVector2.Dot(BodyB.LinearVelocity, axis);
            if (MotorEnabled)
            {
                float old = _motorImpulse;
                float max = MaxMotorForce * dt;
                _motorImpulse = FarseerMath.Clamp(old + mass * (MotorSpeed - speed), -max, max);
                speed += (_motorImpulse - old) / mass;
            }
            if (LimitEnabled)
            {
                float translation = JointTranslation;
                speed = Math.Max(Math.Min(speed, (UpperLimit - translation) / dt), (LowerLimit - translation) / dt);
            }
            BodyB.SetVelocityInternal(axis * speed, 0f);
        }

        internal override void SolvePosition()
        {
            if (Drives(BodyB))
            {
                SetTranslation(Limited(JointTranslation));
            }
        }

        /// <summary>True when a push along the axis (sign of along) would go past a limit already reached.</summary>
        private bool AtLimit(float along)
        {
            return LimitEnabled && ((along > 0f && JointTranslation >= UpperLimit - 1e-3f) || (along < 0f && JointTranslation <= LowerLimit + 1e-3f));
        }

        internal override float DrivenInvMass(FVector2 point, FVector2 direction)
        {
            float a = FVector2.Dot(Axis, direction);
            return AtLimit(a) ? 0f : a * a / BodyB.SolverMass;
        }

        internal override FVector2 DrivenVelocityAt(FVector2 point) => BodyB.LinearVelocity;

        /// <summary>An impulse into a reached limit is taken by the limit, as DrivenInvMass says.</summary>
        internal override void DrivenImpulse(FVector2 point, FVector2 impulse)
        {
            FVector2 axis = Axis;
            if (AtLimit(FVector2.Dot(axis, impulse)))
            {
                return;
            }
            float speed = FVector2.Dot(BodyB.LinearVelocity, axis) + FVector2.Dot(axis, impulse) / BodyB.SolverMass;
            BodyB.SetVelocityInternal(axis * speed, 0f);
        }

        internal override void DrivenMove(FVector2 point, FVector2 impulse)
        {
            SetTranslation(Limited(JointTranslation + FVector2.Dot(Axis, impulse) / BodyB.SolverMass));
        }
    }
}
