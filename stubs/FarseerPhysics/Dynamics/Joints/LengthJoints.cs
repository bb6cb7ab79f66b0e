// A stand-in for the Farseer Physics library's Dynamics.Joints DistanceJoint, RopeJoint and PulleyJoint: joints that hold lengths between anchor points.
using Microsoft.Xna.Framework;

namespace FarseerPhysics.Dynamics.Joints
{
    /// <summary>Shared work of the length joints: impulses and pushes along the line through two anchors.</summary>
    internal static class LengthConstraint
    {
        /// <summary>Stops the anchors moving apart or together; pullOnly stops only their moving apart.</summary>
        public static void HoldRate(Body a, FVector2 pA, Body b, FVector2 pB, bool pullOnly)
        {
            FVector2 u = FVector2.Normalize(pB - pA);
            float w = a.InvMassAt(pA, -u) + b.InvMassAt(pB, u);
            float rate = FVector2.Dot(u, b.VelocityAt(pB) - a.VelocityAt(pA));
            if (w == 0f || u == FVector2.Zero || (pullOnly && rate <= 0f))
            {
                return;
            }
            FVector2 impulse = u * (-rate / w);
            a.ApplyImpulseAt(pA, -impulse);
            b.ApplyImpulseAt(pB, impulse);
        }

        /// <summary>Moves the bodies so that the anchors are length apart (with pullOnly, only when further).</summary>
        public static void HoldLength(Body a, FVector2 pA, Body b, FVector2 pB, float length, bool pullOnly)
        {
            FVector2 u = FVector2.Normalize(pB - pA);
            float w = a.InvMassAt(pA, -u) + b.InvMassAt(pB, u);
            float error = (pB - pA).Length() - length;
            if (w == 0f || u == FVector2.Zero || (pullOnly && error <= 0f))
            {
                return;
            }
            FVector2 impulse = u * (-error / w);
            a.MoveAt(pA, -impulse);
            b.MoveAt(pB, impulse);
        }
    }

    /// <summary>A rod: the anchors stay Length apart.</summary>
    public class DistanceJoint : FarseerJoint
    {
        public DistanceJoint(Body bodyA, Body bodyB, FVector2 localAnchorA, FVector2 localAnchorB) : base(bodyA, bodyB)
        {
            LocalAnchorA = localAnchorA;
            LocalAnchorB = localAnchorB;
            Length = (WorldAnchorB - WorldAnchorA).Length();
        }

        public float Length { get; set; }

        public FVector2 LocalAnchorA { get; set; }
        public FVector2 LocalAnchorB { get; set; }

        public override FVector2 WorldAnchorA => BodyA.GetWorldPoint(LocalAnchorA);

        public override FVector2 WorldAnchorB => BodyB.GetWorldPoint(LocalAnchorB);

        internal override void SolveVelocity(float dt)
        {
            LengthConstraint.HoldRate(BodyA, WorldAnchorA, BodyB, WorldAnchorB, false);
        }

        internal override void SolvePosition()
        {
            LengthConstraint.HoldLength(BodyA, WorldAnchorA, BodyB, WorldAnchorB, Length, false);
        }
    }

    /// <summary>A rope: the anchors are never more than MaxLength apart.</summary>
    public class RopeJoint : FarseerJoint
    {
        public RopeJoint(Body bodyA, Body bodyB, FVector2 localAnchorA, FVector2 localAnchorB) : base(bodyA, bodyB)
        {
            LocalAnchorA = localAnchorA;
            LocalAnchorB = localAnchorB;
            MaxLength = (WorldAnchorB - WorldAnchorA).Length();
        }

        public float MaxLength { get; set; }

        public FVector2 LocalAnchorA { get; set; }
        public FVector2 LocalAnchorB { get; set; }

        public override FVector2 WorldAnchorA => BodyA.GetWorldPoint(LocalAnchorA);

        public override FVector2 WorldAnchorB => BodyB.GetWorldPoint(LocalAnchorB);

        internal override void SolveVelocity(float dt)
        {
            if ((WorldAnchorB - WorldAnchorA).Length() >= MaxLength - 0.005f)
            {
                LengthConstraint.HoldRate(BodyA, WorldAnchorA, BodyB, WorldAnchorB, true);
            }
        }

        internal override void SolvePosition()
        {
            LengthConstraint.HoldLength(BodyA, WorldAnchorA, BodyB, WorldAnchorB, MaxLength, true);
        }
    }

    /// <summary>
    /// A rope from A's anchor over GroundAnchorA and GroundAnchorB to B's anchor:
    /// LengthA + Ratio * LengthB stays as it was when made, so one side rises as the other falls.
    /// </summary>
    public class PulleyJoint : FarseerJoint
    {
        public FVector2 GroundAnchorA;
        public FVector2 GroundAnchorB;

        public PulleyJoint(Body bodyA, Body bodyB, FVector2 groundAnchorA, FVector2 groundAnchorB, FVector2 localAnchorA, FVector2 localAnchorB, float ratio)
            : base(bodyA, bodyB)
        {
            LocalAnchorA = localAnchorA;
            LocalAnchorB = localAnchorB;
            GroundAnchorA = groundAnchorA;
            GroundAnchorB = groundAnchorB;
            Ratio = ratio;
            LengthA = (WorldAnchorA - groundAnchorA).Length();
            LengthB = (WorldAnchorB - groundAnchorB).Length();
        }

        /// <summary>Length of A's side when the joint was made.</summary>
        public float LengthA { get; set; }

        /// <summary>Length of B's side when the joint was made.</summary>
        public float LengthB { get; set; }

        public float Ratio { get; set; }

        public FVector2 LocalAnchorA { get; set; }
        public FVector2 LocalAnchorB { get; set; }

        public override FVector2 WorldAnchorA => BodyA.GetWorldPoint(LocalAnchorA);

        public override FVector2 WorldAnchorB => BodyB.GetWorldPoint(LocalAnchorB);

        internal override void SolveVelocity(float dt)
        {
            Solve(false);
        }

        internal override void SolvePosition()
        {
            Solve(true);
        }

        private void Solve(bool position)
        {
            FVector2 pA = WorldAnchorA;
            FVector2 pB = WorldAnchorB;
            FVector2 uA = FVector2.Normalize(pA - GroundAnchorA);
            FVector2 uB = FVector2.Normalize(pB - GroundAnchorB);
            float w = BodyA.InvMassAt(pA, uA) + Ratio * Ratio * BodyB.InvMassAt(pB, uB);
            if (w == 0f)
            {
                return;
            }
            float error = position
                ? (pA - GroundAnchorA).Length() + Ratio * (pB - GroundAnchorB).Length() - (LengthA + Ratio * LengthB)
                : FVector2.Dot(uA, BodyA.VelocityAt(pA)) + Ratio * FVector2.Dot(uB, BodyB.VelocityAt(pB));
            float impulse = -error / w;
            if (position)
            {
                BodyA.MoveAt(pA, uA * impulse);
                BodyB.MoveAt(pB, uB * (Ratio * impulse));
            }
            else
            {
                BodyA.ApplyImpulseAt(pA, uA * impulse);
                BodyB.ApplyImpulseAt(pB, uB * (Ratio * impulse));
            }
        }
    }
}
