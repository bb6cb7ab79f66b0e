// A stand-in for the Farseer Physics library's Factories.JointFactory: makes joints and adds them to the world.
using FarseerPhysics.Dynamics;
using FarseerPhysics.Dynamics.Joints;
using Microsoft.Xna.Framework;

namespace FarseerPhysics.Factories
{
    public static class JointFactory
    {
        /// <summary>B slides along axis (world direction, made unit length); A's anchor is where B's anchor is now.</summary>
        public static PrismaticJoint CreatePrismaticJoint(World world, Body bodyA, Body bodyB, FVector2 localAnchorB, FVector2 axis)
        {
            FVector2 localAnchorA = bodyA.GetLocalPoint(bodyB.GetWorldPoint(localAnchorB));
            PrismaticJoint joint = new PrismaticJoint(bodyA, bodyB, localAnchorA, localAnchorB, bodyA.GetLocalVector(axis));
            world.AddJoint(joint);
            return joint;
        }

        /// <summary>B turns about worldAnchor, a point in world coordinates taken now on both bodies.</summary>
        public static RevoluteJoint CreateRevoluteJoint(World world, Body bodyA, Body bodyB, FVector2 worldAnchor)
        {
            RevoluteJoint joint = new RevoluteJoint(bodyA, bodyB, bodyA.GetLocalPoint(worldAnchor), bodyB.GetLocalPoint(worldAnchor));
            world.AddJoint(joint);
            return joint;
        }

        /// <summary>A rod between the two local anchors (by default the body origins), as long as they are apart now.</summary>
        public static DistanceJoint CreateDistanceJoint(World world, Body bodyA, Body bodyB, FVector2 localAnchorA = default(FVector2),
            FVector2 localAnchorB = default(FVector2))
        {
            DistanceJoint joint = new DistanceJoint(bodyA, bodyB, localAnchorA, localAnchorB);
            world.AddJoint(joint);
            return joint;
        }

        /// <summary>A rope between the two local anchors; MaxLength is how far apart they are now.</summary>
        public static RopeJoint CreateRopeJoint(World world, Body bodyA, Body bodyB, FVector2 localAnchorA, FVector2 localAnchorB)
        {
            RopeJoint joint = new RopeJoint(bodyA, bodyB, localAnchorA, localAnchorB);
            world.AddJoint(joint);
            return joint;
        }

        /// <summary>Ground anchors in world coordinates, body anchors local; the lengths are taken now.</summary>
        public static PulleyJoint CreatePulleyJoint(World world, Body bodyA, Body bodyB, FVector2 groundAnchorA, FVector2 groundAnchorB,
            FVector2 localAnchorA, FVector2 localAnchorB, float ratio)
        {
            PulleyJoint joint = new PulleyJoint(bodyA, bodyB, groundAnchorA, groundAnchorB, localAnchorA, localAnchorB, ratio);
            world.AddJoint(joint);
            return joint;
        }

        /// <summary>As above, with the ropes tied to the body origins.</summary>
        public static PulleyJoint CreatePulleyJoint(World world, Body bodyA, Body bodyB, FVector2 groundAnchorA, FVector2 groundAnchorB, float ratio)
        {
            return CreatePulleyJoint(world, bodyA, bodyB, groundAnchorA, groundAnchorB, FVector2.Zero, FVector2.Zero, ratio);
        }
    }
}
