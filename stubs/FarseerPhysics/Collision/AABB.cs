// A stand-in for the Farseer Physics library's Collision.AABB, RayCastInput and RayCastOutput.
using Microsoft.Xna.Framework;

namespace FarseerPhysics.Collision
{
    /// <summary>An axis-aligned box from LowerBound (minimum x, y) to UpperBound (maximum x, y).</summary>
    public struct AABB
    {
        public FVector2 LowerBound;
        public FVector2 UpperBound;

        public AABB(FVector2 lower, FVector2 upper)
        {
            LowerBound = lower;
            UpperBound = upper;
        }

        public bool Contains(ref FVector2 point)
        {
            return point.X >= LowerBound.X && point.X <= UpperBound.X
                && point.Y >= LowerBound.Y && point.Y <= UpperBound.Y;
        }

        public static bool TestOverlap(ref AABB a, ref AABB b)
        {
            return a.LowerBound.X <= b.UpperBound.X && b.LowerBound.X <= a.UpperBound.X
                && a.LowerBound.Y <= b.UpperBound.Y && b.LowerBound.Y <= a.UpperBound.Y;
        }
    }

    /// <summary>A ray from Point1 towards Point2, ending at MaxFraction of that segment.</summary>
    public struct RayCastInput
    {
        public FVector2 Point1;
        public FVector2 Point2;
        public float MaxFraction;
    }

    /// <summary>Where a ray hit: Fraction of Point1→Point2, and the surface's outward unit Normal.</summary>
    public struct RayCastOutput
    {
        public float Fraction;
        public FVector2 Normal;
    }
}
