// A stand-in for the Farseer Physics library's Dynamics.Fixture (a shape attached to a body), Category (collision bits) and BodyType.
using System;
using System.Collections.Generic;
using FarseerPhysics.Collision;
using FarseerPhysics.Collision.Shapes;
using FarseerPhysics.Common;
using Microsoft.Xna.Framework;

namespace FarseerPhysics.Dynamics
{
    /// <summary>
    /// Fixtures carry a shape's friction, restitution, sensor flag and collision bits, and cache
    /// its world outline, edge normals and bounds until the body's pose changes; Category here has
    /// no None member, unlike the library's Category, where None is zero.
    /// </summary>
    [Flags]
    public enum Category
    {
        Cat1 = 1 << 0, Cat2 = 1 << 1, Cat3 = 1 << 2, Cat4 = 1 << 3, Cat5 = 1 << 4, Cat6 = 1 << 5, Cat7 = 1 << 6, Cat8 = 1 << 7,
        Cat9 = 1 << 8, Cat10 = 1 << 9, Cat11 = 1 << 10, Cat12 = 1 << 11, Cat13 = 1 << 12, Cat14 = 1 << 13, Cat15 = 1 << 14, Cat16 = 1 << 15,
        Cat17 = 1 << 16, Cat18 = 1 << 17, Cat19 = 1 << 18, Cat20 = 1 << 19, Cat21 = 1 << 20, Cat22 = 1 << 21, Cat23 = 1 << 22, Cat24 = 1 << 23,
        Cat25 = 1 << 24, Cat26 = 1 << 25, Cat27 = 1 << 26, Cat28 = 1 << 27, Cat29 = 1 << 28, Cat30 = 1 << 29, Cat31 = 1 << 30,
        All = int.MaxValue
    }

    /// <summary>
    /// Only two body types exist in this stub; the library also has Kinematic.
    /// </summary>
    public enum BodyType
    {
        Static,
        Dynamic
    }

    public class Fixture
    {
        private static int _nextId;

        private readonly List<FVector2> _worldVertices = new List<FVector2>();
        private readonly List<FVector2> _worldNormals = new List<FVector2>();
        private int _poseVersion = -1;
        private AABB _aabb;

        internal Fixture(Body body, Shape shape)
        {
            Body = body;
            Shape = shape;
            FixtureId = ++_nextId;
            Friction = 0.2f;
            CollisionCategories = Category.Cat1;
            CollidesWith = Category.All;
        }

        public Body Body { get; internal set; }
        public Shape Shape { get; internal set; }
        public float Restitution { get; set; }
        public float Friction { get; set; }
        public bool IsSensor { get; set; }
        public Category CollisionCategories { get; set; }
        public Category CollidesWith { get; set; }

        /// <summary>Creation order; the older fixture of a pair is a contact's FixtureA.</summary>
        internal int FixtureId { get; private set; }

        /// <summary>Per edge: true when another fixture of the same body has the same edge reversed (a seam inside the body).</summary>
        internal bool[] InternalEdges { get; set; }

        internal List<FVector2> WorldVertices
        {
            get { Refresh(); return _worldVertices; }
        }

        /// <summary>Outward unit normal of edge i (from vertex i to vertex i+1).</summary>
        internal List<FVector2> WorldNormals
        {
            get { Refresh(); return _worldNormals; }
        }

        internal AABB Aabb
        {
            get { Refresh(); return _aabb; }
        }

        internal bool Accepts(Fixture other) => (CollisionCategories & other.CollidesWith) != 0 && (other.CollisionCategories & CollidesWith) != 0;

        /// <summary>
        /// Casts input's ray against this fixture's polygon. A ray that starts inside the polygon does
        /// not hit it. Fraction is of Point1→Point2; Normal is the outward normal of the edge hit.
        /// </summary>
        public bool RayCast(out RayCastOutput output, ref RayCastInput input, int childIndex)
        {
            // childIndex is ignored here, while the library passes it on to the shape to pick one
            // child of a chain shape.
            output = new RayCastOutput();
            List<FVector2> v = WorldVertices;
            List<FVector2> n = WorldNormals;
            FVector2 d = input.Point2 - input.Point1;
            float lower = 0f;
            float upper = input.MaxFraction;
            int index = -1;
            for (int i = 0; i < v.Count; i++)
            {
                float numerator = FVector2.Dot(n[i], v[i] - input.Point1);
                float denominator = FVector2.Dot(n[i], d);
                if (denominator == 0f)
                {
                    if (numerator < 0f)
                    {
                        return false;
                    }
                }
                else if (denominator < 0f && numerator < lower * denominator)
                {
                    lower = numerator / denominator;
                    index = i;
                }
                else if (denominator > 0f && numerator < upper * denominator)
                {
                    upper = numerator / denominator;
                }
                if (upper < lower)
                {
                    return false;
                }
            }
            if (index < 0)
            {
                return false;
            }
            output.Fraction = lower;
            output.Normal = n[index];
            return true;
        }

        private void Refresh()
        {
            if (_poseVersion == Body.PoseVersion)
            {
                return;
            }
            _poseVersion = Body.PoseVersion;
            _worldVertices.Clear();
            _worldNormals.Clear();
            FVector2 lower = new FVector2(float.MaxValue, float.MaxValue);
            FVector2 upper = new FVector2(float.MinValue, float.MinValue);
            foreach (FVector2 local in Shape.GetLocalPolygon())
            {
                FVector2 w = Body.GetWorldPoint(local);
                _worldVertices.Add(w);
                lower = new FVector2(Math.Min(lower.X, w.X), Math.Min(lower.Y, w.Y));
                upper = new FVector2(Math.Max(upper.X, w.X), Math.Max(upper.Y, w.Y));
            }
            for (int i = 0; i < _worldVertices.Count; i++)
            {
                FVector2 e = _worldVertices[(i + 1) % _worldVertices.Count] - _worldVertices[i];
                FVector2 normal = new FVector2(e.Y, -e.X);
                normal.Normalize();
                _worldNormals.Add(normal);
            }
            _aabb = new AABB(lower, upper);
        }
    }
}
