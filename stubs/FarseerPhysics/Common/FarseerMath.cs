// A stand-in for the Farseer Physics library's math helpers (Common.MathUtils), internal to the stand-in: cross products and rotations.
using System;
using Microsoft.Xna.Framework;

namespace FarseerPhysics.Common
{
    internal static class FarseerMath
    {
        public static float Cross(FVector2 a, FVector2 b) => a.X * b.Y - a.Y * b.X;

        /// <summary>Velocity of a point at offset r from a centre turning at w rad/s.</summary>
        public static FVector2 Cross(float w, FVector2 r) => new FVector2(-w * r.Y, w * r.X);

        public static FVector2 Rotate(FVector2 v, float angle)
        {
            float c = (float)Math.Cos(angle);
            float s = (float)Math.Sin(angle);
            return new FVector2(c * v.X - s * v.Y, s * v.X + c * v.Y);
        }

        public static float Clamp(float value, float low, float high) => value < low ? low : (value > high ? high : value);
    }
}
