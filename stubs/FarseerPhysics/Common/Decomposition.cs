// A stand-in for the Farseer Physics library's Common.Decomposition: BayazitDecomposer and CDTDecomposer split a simple polygon into convex pieces (here by ear clipping, then merging).
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace FarseerPhysics.Common.Decomposition
{
    /// <summary>
    /// Farseer's Bayazit method chooses its own cuts between reflex corners, so for the same
    /// outline the number and shape of the pieces can differ from the ones merged here.
    /// </summary>
    public static class BayazitDecomposer
    {
        /// <summary>
        /// Convex pieces (counter-clockwise, at most 8 vertices each) covering the polygon, whichever
        /// way it winds. Triangles from ear clipping are merged across diagonals while the union stays
        /// convex, so no point is added on an edge.
        /// </summary>
        public static List<Vertices> ConvexPartition(Vertices vertices) => EarClipper.Partition(vertices, true);
    }

    /// <summary>
    /// Farseer names this decomposer for a constrained Delaunay triangulation, which avoids thin
    /// triangles where it can; ear clipping makes no such choice, so these triangles can be thinner
    /// and shaped differently from the library's, though together they cover the same outline.
    /// </summary>
    public static class CDTDecomposer
    {
        /// <summary>Triangles (counter-clockwise) covering the polygon, whichever way it winds.</summary>
        public static List<Vertices> ConvexPartition(Vertices vertices) => EarClipper.Partition(vertices, false);
    }

    internal static class EarClipper
    {
        private const int MaxPolygonVertices = 8;

        public static List<Vertices> Partition(Vertices input, bool merge)
        {
            List<FVector2> points = Clean(input);
            List<Vertices> result = new List<Vertices>();
            if (points.Count < 3)
            {
                return result;
            }

            List<List<int>> pieces = Triangulate(points);
            if (merge)
            {
                Merge(points, pieces);
            }

            foreach (List<int> piece in pieces)
            {
                Vertices v = new Vertices();
                foreach (int index in piece)
                {
                    v.Add(points[index]);
                }
                result.Add(v);
            }
            return result;
        }

        /// <summary>Copy without repeated and collinear points, counter-clockwise.</summary>
        private static List<FVector2> Clean(Vertices input)
        {
            List<FVector2> points = new List<FVector2>();
            foreach (FVector2 p in input)
            {
                if (points.Count == 0 || (p - points[points.Count - 1]).LengthSquared() > 1e-12f)
                {
                    points.Add(p);
                }
            }
            while (points.Count > 1 && (points[0] - points[points.Count - 1]).LengthSquared() <= 1e-12f)
            {
                points.RemoveAt(points.Count - 1);
            }

            bool removed = true;
            while (removed && points.Count >= 3)
            {
                removed = false;
                for (int i = 0; i < points.Count && points.Count >= 3; i++)
                {
                    FVector2 prev = points[(i + points.Count - 1) % points.Count];
                    FVector2 next = points[(i + 1) % points.Count];
                    FVector2 e1 = points[i] - prev;
                    FVector2 e2 = next - points[i];
                    float cross = FarseerMath.Cross(e1, e2);
                    if (Math.Abs(cross) <= 1e-6f * (float)Math.Sqrt(e1.LengthSquared() * e2.LengthSquared()))
                    {
                        points.RemoveAt(i);
                        removed = true;
                        i--;
                    }
                }
            }

            if (new Vertices(points).GetSignedArea() < 0f)
            {
                points.Reverse();
            }
            return points;
        }

        private static List<List<int>> Triangulate(List<FVector2> points)
        {
            List<List<int>> triangles = new List<List<int>>();
            List<int> ring = new List<int>();
            for (int i = 0; i < points.Count; i++)
            {
                ring.Add(i);
            }

            while (ring.Count > 3)
            {
                int ear = -1;
                int flat = -1;
                int fallback = 0;
                float fallbackCross = float.MinValue;
                for (int i = 0; i < ring.Count && ear < 0; i++)
                {
                    int before = (i + ring.Count - 1) % ring.Count;
                    int after = (i + 1) % ring.Count;
                    FVector2 a = points[ring[before]];
                    FVector2 b = points[ring[i]];
                    FVector2 c = points[ring[after]];
                    float cross = FarseerMath.Cross(b - a, c - b);
                    if (cross > fallbackCross)
                    {
                        fallbackCross = cross;
                        fallback = i;
                    }
                    if (Math.Abs(cross) <= 1e-9f && flat < 0)
                    {
                        flat = i;
                    }
                    if (cross <= 0f)
                    {
                        continue;
                    }

                    // No other corner may lie in the ear; one at the tip's place (the polygon
                    // touching itself there) forbids it too.
                    bool empty = true;
                    for (int j = 0; j < ring.Count && empty; j++)
                    {
                        FVector2 p = points[ring[j]];
                        if (j == i || j == before || j == after || ((p == a || p == c) && p != b))
                        {
                            continue;
                        }
                        empty = p != b && !InTriangle(p, a, b, c);
                    }
                    if (empty)
                    {
                        ear = i;
                    }
                }

                // A polygon that is not simple may have no clean ear: a flat corner is dropped, or
                // else the most convex corner is cut, so that the loop always ends.
                if (ear < 0)
                {
                    ear = flat >= 0 ? flat : fallback;
                }

                int prevIndex = ring[(ear + ring.Count - 1) % ring.Count];
                int nextIndex = ring[(ear + 1) % ring.Count];
                FVector2 pa = points[prevIndex];
                FVector2 pb = points[ring[ear]];
                FVector2 pc = points[nextIndex];
                if (FarseerMath.Cross(pb - pa, pc - pb) > 0f)
                {
                    triangles.Add(new List<int> { prevIndex, ring[ear], nextIndex });
                }
                ring.RemoveAt(ear);
            }

            FVector2 t0 = points[ring[0]];
            FVector2 t1 = points[ring[1]];
            FVector2 t2 = points[ring[2]];
            if (FarseerMath.Cross(t1 - t0, t2 - t1) > 0f)
            {
                triangles.Add(new List<int>(ring));
            }
            return triangles;
        }

        private static bool InTriangle(FVector2 p, FVector2 a, FVector2 b, FVector2 c)
        {
            return FarseerMath.Cross(b - a, p - a) >= 0f
                && FarseerMath.Cross(c - b, p - b) >= 0f
                && FarseerMath.Cross(a - c, p - c) >= 0f;
        }

        /// <summary>Hertel-Mehlhorn: joins two pieces over a shared diagonal while the result is convex.</summary>
        private static void Merge(List<FVector2> points, List<List<int>> pieces)
        {
            bool merged = true;
            while (merged)
            {
                merged = false;
                for (int i = 0; i < pieces.Count; i++)
                {
                    for (int j = i + 1; j < pieces.Count; j++)
                    {
                        List<int> union = TryJoin(points, pieces[i], pieces[j]);
                        if (union != null)
                        {
                            pieces[i] = union;
                            pieces.RemoveAt(j);
                            j = i;
                            merged = true;
                        }
                    }
                }
            }
        }

        private static List<int> TryJoin(List<FVector2> points, List<int> p, List<int> q)
        {
            for (int i = 0; i < p.Count; i++)
            {
                int a = p[i];
                int b = p[(i + 1) % p.Count];
                int k = q.IndexOf(b);
                if (k < 0 || q[(k + 1) % q.Count] != a)
                {
                    continue;
                }

                // p walked from b round to a, then q's points strictly between a and b.
                List<int> union = new List<int>();
                for (int n = 0; n < p.Count; n++)
                {
                    union.Add(p[(i + 1 + n) % p.Count]);
                }
                for (int n = 2; n < q.Count; n++)
                {
                    union.Add(q[(k + n) % q.Count]);
                }
                if (!IsConvex(points, union))
                {
                    return null;
                }
                DropStraightCorners(points, union);
                return union.Count <= MaxPolygonVertices ? union : null;
            }
            return null;
        }

        /// <summary>Removes corners where the outline goes straight on (left where two diagonals were joined).</summary>
        private static void DropStraightCorners(List<FVector2> points, List<int> polygon)
        {
            for (int i = 0; i < polygon.Count && polygon.Count > 3; i++)
            {
                FVector2 a = points[polygon[(i + polygon.Count - 1) % polygon.Count]];
                FVector2 b = points[polygon[i]];
                FVector2 c = points[polygon[(i + 1) % polygon.Count]];
                if (Math.Abs(FarseerMath.Cross(b - a, c - b)) <= 1e-6f * (b - a).Length() * (c - b).Length())
                {
                    polygon.RemoveAt(i);
                    i = -1;
                }
            }
        }

        private static bool IsConvex(List<FVector2> points, List<int> polygon)
        {
            for (int i = 0; i < polygon.Count; i++)
            {
                FVector2 a = points[polygon[i]];
                FVector2 b = points[polygon[(i + 1) % polygon.Count]];
                FVector2 c = points[polygon[(i + 2) % polygon.Count]];
                if (FarseerMath.Cross(b - a, c - b) < -1e-6f)
                {
                    return false;
                }
            }
            return true;
        }
    }
}
