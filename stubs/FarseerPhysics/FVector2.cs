// A stand-in for Microsoft.Xna.Framework.FVector2, the 2D vector of the Farseer Physics Unity port: a mutable struct with X and Y fields.
using System;

namespace Microsoft.Xna.Framework
{
    public struct FVector2 : IEquatable<FVector2>
    {
        public float X;
        public float Y;

        public FVector2(float x, float y)
        {
            X = x;
            Y = y;
        }

        public static FVector2 Zero => new FVector2(0f, 0f);

        public float Length() => (float)Math.Sqrt(X * X + Y * Y);

        public float LengthSquared() => X * X + Y * Y;

        /// <summary>Makes this vector unit length; a zero vector stays zero.</summary>
        public void Normalize()
        {
            float length = Length();
            // The FVector2 of Farseer's port, like XNA's Vector2, divides by the length without
            // this check, so normalizing a zero vector gives NaN components there, while here it
            // stays zero.
            if (length > 0f)
            {
                X /= length;
                Y /= length;
            }
        }

        public static FVector2 Normalize(FVector2 value)
        {
            value.Normalize();
            return value;
        }

        public static float Dot(FVector2 a, FVector2 b) => a.X * b.X + a.Y * b.Y;

        public static FVector2 Add(FVector2 a, FVector2 b) => new FVector2(a.X + b.X, a.Y + b.Y);

        /// <summary>Mirrors vector about the line whose normal is normal (v - 2 (v.n) n), as XNA does.</summary>
        public static FVector2 Reflect(FVector2 vector, FVector2 normal)
        {
            float dot = 2f * Dot(vector, normal);
            return new FVector2(vector.X - dot * normal.X, vector.Y - dot * normal.Y);
        }

        public static FVector2 operator +(FVector2 a, FVector2 b) => new FVector2(a.X + b.X, a.Y + b.Y);

        public static FVector2 operator -(FVector2 a, FVector2 b) => new FVector2(a.X - b.X, a.Y - b.Y);

        public static FVector2 operator -(FVector2 a) => new FVector2(-a.X, -a.Y);

        public static FVector2 operator *(FVector2 a, float s) => new FVector2(a.X * s, a.Y * s);

        public static FVector2 operator *(float s, FVector2 a) => new FVector2(a.X * s, a.Y * s);

        public static FVector2 operator /(FVector2 a, float s) => new FVector2(a.X / s, a.Y / s);

        public static bool operator ==(FVector2 a, FVector2 b) => a.X == b.X && a.Y == b.Y;

        public static bool operator !=(FVector2 a, FVector2 b) => !(a == b);

        public bool Equals(FVector2 other) => this == other;

        public override bool Equals(object obj) => obj is FVector2 && this == (FVector2)obj;

        public override int GetHashCode() => X.GetHashCode() ^ (Y.GetHashCode() * 397);

        public override string ToString() => "{X:" + X + " Y:" + Y + "}";
    }
}
