// A stand-in for the Farseer Physics library's Collision.Shapes: Shape, PolygonShape and CircleShape (a circle is handled as a 12-sided polygon).
using System;
using System.Collections.Generic;
using FarseerPhysics.Common;
using Microsoft.Xna.Framework;

namespace FarseerPhysics.Collision.Shapes
{
    public abstract class Shape
    {
        /// <summary>Mass per square metre; read again whenever the body's mass is needed.</summary>
        public float Density;

        /// <summary>The convex outline in body coordinates, counter-clockwise.</summary>
        internal abstract List<FVector2> GetLocalPolygon();

        /// <summary>Area, centroid and second moment about the body origin, per unit density.</summary>
        internal void ComputeMass(out float area, out FVector2 centroid, out float inertia)
        {
            List<FVector2> v = GetLocalPolygon();
            area = 0f;
            centroid = FVector2.Zero;
            inertia = 0f;
            for (int i = 0; i < v.Count; i++)
            {
                FVector2 e1 = v[i];
                FVector2 e2 = v[(i + 1) % v.Count];
                float d = FarseerMath.Cross(e1, e2);
                float triangleArea = 0.5f * d;
                area += triangleArea;
                centroid += triangleArea / 3f * (e1 + e2);
                inertia += (0.25f / 3f) * d * (e1.X * e1.X + e2.X * e1.X + e2.X * e2.X + e1.Y * e1.Y + e2.Y * e1.Y + e2.Y * e2.Y);
            }
            if (area > 1e-9f)
            {
                centroid = centroid / area;
            }
        }
    }

    public class PolygonShape : Shape
    {
        private readonly List<FVector2> _vertices;

        /// <summary>
        /// Copies the points (a convex polygon of either winding), kept counter-clockwise and without
        /// repeated points or corners where the outline goes straight on.
        /// </summary>
        public PolygonShape(Vertices vertices, float density)
        {
            Density = density;
            _vertices = new List<FVector2>(vertices);
            if (new Vertices(_vertices).GetSignedArea() < 0f)
            {
                _vertices.Reverse();
            }
            for (int i = 0; i < _vertices.Count && _vertices.Count > 3; i++)
            {
                FVector2 a = _vertices[(i + _vertices.Count - 1) % _vertices.Count];
                FVector2 b = _vertices[i];
                FVector2 c = _vertices[(i + 1) % _vertices.Count];
                if (Math.Abs(FarseerMath.Cross(b - a, c - b)) <= 1e-6f * (b - a).Length() * (c - b).Length())
                {
                    _vertices.RemoveAt(i);
                    i = -1;
                }
            }
        }

        internal override List<FVector2> GetLocalPolygon() => _vertices;
    }

    public class CircleShape : Shape
    {
        private const int Sides = 12;
        private float _radius;
        private FVector2 _position;
        private List<FVector2> _polygon;

        public CircleShape(float radius, float density)
        {
            Density = density;
            _radius = radius;
        }

        /// <summary>Centre offset in body coordinates.</summary>
        public FVector2 Position
        {
            get { return _position; }
            set { _position = value; _polygon = null; }
        }

        internal override List<FVector2> GetLocalPolygon()
        {
            if (_polygon == null)
            {
                // Turned half a step so that the lowest side is flat.
                _polygon = new List<FVector2>();
                for (int i = 0; i < Sides; i++)
                {
                    double angle = (i + 0.5) * 2.0 * Math.PI / Sides;
                    _polygon.Add(new FVector2(_position.X + _radius * (float)Math.Cos(angle), _position.Y + _radius * (float)Math.Sin(angle)));
                }
            }
            return _polygon;
        }
    }
}
