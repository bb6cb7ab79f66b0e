// A stand-in for the Farseer Physics library's polygon collision (Collision.Collision.CollidePolygons): separating axes between two convex outlines.
using System.Collections.Generic;
using FarseerPhysics.Common;
using FarseerPhysics.Dynamics;
using Microsoft.Xna.Framework;

namespace FarseerPhysics.Collision
{
    internal struct Manifold
    {
        public FVector2 Normal;
        /// <summary>Gap along the chosen normal (negative: depth of overlap).</summary>
        public float Separation;
        /// <summary>Largest gap along any axis: the outlines overlap when it is negative.</summary>
        public float Gap;
        public int PointCount;
        public FVector2 Point0;
        public FVector2 Point1;

        /// <summary>Where position correction pushes: the middle of the points.</summary>
        public FVector2 Center => PointCount > 1 ? (Point0 + Point1) * 0.5f : Point0;
    }

    internal static class Narrowphase
    {
        /// <summary>
        /// Separating-axis test of two fixtures' world outlines. Gap is the largest gap along an edge
        /// normal (negative: the depth of overlap); Normal points from a to b. An axis that
        /// would push across a seam inside a body (an edge two fixtures of one body share) is not
        /// chosen as the normal while another axis is at hand.
        /// </summary>
        public static Manifold Collide(Fixture a, Fixture b)
        {
            List<FVector2> va = a.WorldVertices;
            List<FVector2> na = a.WorldNormals;
            List<FVector2> vb = b.WorldVertices;
            List<FVector2> nb = b.WorldNormals;

            float trueMax = float.MinValue;
            float bestA = float.MinValue;
            int edgeA = -1;
            for (int i = 0; i < va.Count; i++)
            {
                float s = MinProjection(na[i], va[i], vb);
                trueMax = System.Math.Max(trueMax, s);
                if (s > bestA && !IsSeam(na[i], a, b))
                {
                    bestA = s;
                    edgeA = i;
                }
            }
            float bestB = float.MinValue;
            int edgeB = -1;
            for (int j = 0; j < vb.Count; j++)
            {
                float s = MinProjection(nb[j], vb[j], va);
                trueMax = System.Math.Max(trueMax, s);
                if (s > bestB && !IsSeam(-nb[j], a, b))
                {
                    bestB = s;
                    edgeB = j;
                }
            }

            Manifold m = new Manifold();
            m.Gap = trueMax;
            if (edgeA < 0 && edgeB < 0)
            {
                for (int i = 0; i < va.Count; i++)
                {
                    float s = MinProjection(na[i], va[i], vb);
                    if (s > bestA)
                    {
                        bestA = s;
                        edgeA = i;
                    }
                }
            }

            bool flip = edgeB >= 0 && (edgeA < 0 || bestB > bestA + 0.0005f);
            List<FVector2> refV = flip ? vb : va;
            List<FVector2> refN = flip ? nb : na;
            List<FVector2> incV = flip ? va : vb;
            List<FVector2> incN = flip ? na : nb;
            int edge = flip ? edgeB : edgeA;
            m.Separation = flip ? bestB : bestA;
            FVector2 n = refN[edge];
            m.Normal = flip ? -n : n;

            // Incident edge: the one facing the reference edge most directly, clipped to its sides.
            int inc = 0;
            float minDot = float.MaxValue;
            for (int i = 0; i < incN.Count; i++)
            {
                float d = FVector2.Dot(n, incN[i]);
                if (d < minDot)
                {
                    minDot = d;
                    inc = i;
                }
            }
            FVector2 r1 = refV[edge];
            FVector2 r2 = refV[(edge + 1) % refV.Count];
            FVector2 tangent = r2 - r1;
            tangent.Normalize();
            FVector2 p1 = incV[inc];
            FVector2 p2 = incV[(inc + 1) % incV.Count];
            if (!Clip(ref p1, ref p2, tangent, FVector2.Dot(tangent, r1)) || !Clip(ref p1, ref p2, -tangent, -FVector2.Dot(tangent, r2)))
            {
                p1 = p2 = Deepest(n, incV);
            }
            float depthLimit = System.Math.Max(trueMax, 0f) + 0.01f;
            AddPoint(ref m, p1, n, r1, depthLimit);
            AddPoint(ref m, p2, n, r1, depthLimit);
            if (m.PointCount == 0)
            {
                FVector2 p = Deepest(n, incV);
                m.Point0 = p - n * (FVector2.Dot(n, p - r1) * 0.5f);
                m.PointCount = 1;
            }
            return m;
        }

        private static float MinProjection(FVector2 normal, FVector2 origin, List<FVector2> points)
        {
            float min = float.MaxValue;
            foreach (FVector2 p in points)
            {
                min = System.Math.Min(min, FVector2.Dot(normal, p - origin));
            }
            return min;
        }

        /// <summary>True when normal (from a to b) is the outward normal of a seam of a, or -normal one of b.</summary>
        private static bool IsSeam(FVector2 normal, Fixture a, Fixture b) => HasSeamNormal(a, normal) || HasSeamNormal(b, -normal);

        private static bool HasSeamNormal(Fixture f, FVector2 normal)
        {
            bool[] seams = f.InternalEdges;
            if (seams == null)
            {
                return false;
            }
            List<FVector2> n = f.WorldNormals;
            for (int i = 0; i < seams.Length && i < n.Count; i++)
            {
                if (seams[i] && FVector2.Dot(n[i], normal) > 0.9999f)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>Keeps the part of segment p1-p2 where dot(direction, p) >= offset.</summary>
        private static bool Clip(ref FVector2 p1, ref FVector2 p2, FVector2 direction, float offset)
        {
            float d1 = FVector2.Dot(direction, p1) - offset;
            float d2 = FVector2.Dot(direction, p2) - offset;
            if (d1 < 0f && d2 < 0f)
            {
                return false;
            }
            if (d1 < 0f)
            {
                p1 = p1 + (p2 - p1) * (d1 / (d1 - d2));
            }
            else if (d2 < 0f)
            {
                p2 = p2 + (p1 - p2) * (d2 / (d2 - d1));
            }
            return true;
        }

        private static FVector2 Deepest(FVector2 normal, List<FVector2> points)
        {
            FVector2 best = points[0];
            foreach (FVector2 p in points)
            {
                if (FVector2.Dot(normal, p) < FVector2.Dot(normal, best))
                {
                    best = p;
                }
            }
            return best;
        }

        /// <summary>Adds p, moved halfway to the reference surface, when it is within depthLimit of it.</summary>
        private static void AddPoint(ref Manifold m, FVector2 p, FVector2 normal, FVector2 surface, float depthLimit)
        {
            float s = FVector2.Dot(normal, p - surface);
            if (s > depthLimit || m.PointCount >= 2 || (m.PointCount == 1 && (m.Point0 - p).LengthSquared() < 1e-10f))
            {
                return;
            }
            FVector2 point = p - normal * (s * 0.5f);
            if (m.PointCount == 0)
            {
                m.Point0 = point;
            }
            else
            {
                m.Point1 = point;
            }
            m.PointCount++;
        }
    }
}
