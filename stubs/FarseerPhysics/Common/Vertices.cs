// A stand-in for the Farseer Physics library's Common.Vertices (a list of points forming a polygon) and Common.FixedArray2<T>.
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace FarseerPhysics.Common
{
    public class Vertices : List<FVector2>
    {
        public Vertices()
        {
        }

        public Vertices(IEnumerable<FVector2> vertices) : base(vertices)
        {
        }

        /// <summary>Signed area: positive when the points wind counter-clockwise.</summary>
        internal float GetSignedArea()
        {
            float area = 0f;
            for (int i = 0; i < Count; i++)
            {
                FVector2 a = this[i];
                FVector2 b = this[(i + 1) % Count];
                area += a.X * b.Y - b.X * a.Y;
            }
            return area * 0.5f;
        }
    }

    /// <summary>Two values, reached as Value0/Value1.</summary>
    public struct FixedArray2<T>
    {
        public T Value0;
        public T Value1;
    }
}
