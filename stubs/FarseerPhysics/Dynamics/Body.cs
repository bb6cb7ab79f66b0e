// A stand-in for the Farseer Physics library's Dynamics.Body: a rigid body with a pose, velocity, mass from its fixtures and a list of contacts.
using System;
using System.Collections.Generic;
using FarseerPhysics.Collision.Shapes;
using FarseerPhysics.Common;
using FarseerPhysics.Dynamics.Contacts;
using FarseerPhysics.Dynamics.Joints;
using Microsoft.Xna.Framework;

namespace FarseerPhysics.Dynamics
{
    public class Body
    {
        private static int _nextId;

        private BodyType _bodyType = BodyType.Static;
        private FVector2 _position;
        private float _rotation;
        private FVector2 _linearVelocity;
        private float _angularVelocity;
        private FVector2 _force;
        private bool _fixedRotation;
        private bool _enabled = true;
        private float _mass = 1f;
        private float _inertia = 1f;
        private FVector2 _localCenter;

        /// <summary>Unique number of this body.</summary>
        public int BodyId;

        /// <summary>Makes a static body at the origin and adds it to world.</summary>
        public Body(World world)
        {
            BodyId = ++_nextId;
            FixtureList = new List<Fixture>();
            JointList = new List<FarseerJoint>();
            world.AddBodyInternal(this);
        }

        internal World World { get; set; }

        /// <summary>Bumped on every change of pose, so fixtures know when to move their outlines.</summary>
        internal int PoseVersion { get; private set; }

        internal List<FarseerJoint> JointList { get; private set; }

        public List<Fixture> FixtureList { get; private set; }

        public object UserData { get; set; }

        public FSBodyComponent UserFSBodyComponent { get; set; }

        /// <summary>First edge of the list of this body's touching contacts (follow Next).</summary>
        public ContactEdge ContactList { get; internal set; }

        public BodyType BodyType
        {
            get { return _bodyType; }
            set
            {
                _bodyType = value;
                if (value == BodyType.Static)
                {
                    _linearVelocity = FVector2.Zero;
                    _angularVelocity = 0f;
                }
            }
        }

        public bool IsStatic => _bodyType == BodyType.Static;

        /// <summary>Bodies never sleep here.</summary>
        public bool Awake => true;

        /// <summary>A disabled body takes no part in the simulation and loses its contacts.</summary>
        public bool Enabled
        {
            get { return _enabled; }
            set
            {
                _enabled = value;
                if (!value && World != null)
                {
                    World.DestroyContacts(this);
                }
            }
        }

        public bool FixedRotation
        {
            get { return _fixedRotation; }
            set
            {
                _fixedRotation = value;
                if (value)
                {
                    _angularVelocity = 0f;
                }
            }
        }

        /// <summary>Sets (or reads, as "all fixtures are sensors") the sensor flag of every fixture.</summary>
        public bool IsSensor
        {
            get { return FixtureList.Count > 0 && FixtureList.TrueForAll(f => f.IsSensor); }
            set { FixtureList.ForEach(f => f.IsSensor = value); }
        }

        public Category CollisionCategories
        {
            set { FixtureList.ForEach(f => f.CollisionCategories = value); }
        }

        public Category CollidesWith
        {
            set { FixtureList.ForEach(f => f.CollidesWith = value); }
        }

        /// <summary>World position of the body origin, in metres.</summary>
        public FVector2 Position
        {
            get { return _position; }
            set { SetTransform(value, _rotation); }
        }

        /// <summary>Angle in radians, counter-clockwise.</summary>
        public float Rotation
        {
            get { return _rotation; }
            set { SetTransform(_position, value); }
        }

        public FVector2 LinearVelocity
        {
            get { return _linearVelocity; }
            set
            {
                if (_bodyType != BodyType.Static)
                {
                    _linearVelocity = value;
                }
            }
        }

        public float AngularVelocity
        {
            get { return _angularVelocity; }
            set
            {
                if (_bodyType != BodyType.Static && !_fixedRotation)
                {
                    _angularVelocity = value;
                }
            }
        }

        /// <summary>Density times area of the fixtures; 1 when that is zero, as in the library.</summary>
        public float Mass
        {
            get { ResetMassData(); return _mass; }
        }

        /// <summary>Mass as last worked out (the solver's copy; Mass works it out again).</summary>
        internal float SolverMass => _mass;

        /// <summary>Moment of inertia about the centre of mass.</summary>
        internal float Inertia => _inertia;

        internal FVector2 WorldCenter => GetWorldPoint(_localCenter);

        /// <summary>Inverse mass for the solver: zero unless the body is dynamic and enabled.</summary>
        internal float InvMass => _bodyType == BodyType.Dynamic && _enabled ? 1f / _mass : 0f;

        internal FVector2 Force
        {
            get { return _force; }
            set { _force = value; }
        }

        public void SetTransform(FVector2 position, float rotation)
        {
            _position = position;
            _rotation = rotation;
            PoseVersion++;
        }

        /// <summary>Force in newtons, applied over the next step (at the centre; no torque).</summary>
        public void ApplyForce(FVector2 force)
        {
            if (_bodyType == BodyType.Dynamic)
            {
                _force += force;
            }
        }

        /// <summary>Impulse in newton-seconds: changes the velocity at once by impulse / Mass.</summary>
        public void ApplyLinearImpulse(FVector2 impulse)
        {
            if (_bodyType == BodyType.Dynamic)
            {
                _linearVelocity += impulse * (1f / Mass);
            }
        }

        public Fixture CreateFixture(Shape shape)
        {
            Fixture fixture = new Fixture(this, shape);
            FixtureList.Add(fixture);
            MarkInternalEdges(fixture);
            ResetMassData();
            return fixture;
        }

        public FVector2 GetWorldPoint(FVector2 localPoint) => _position + FarseerMath.Rotate(localPoint, _rotation);

        public FVector2 GetLocalPoint(FVector2 worldPoint) => FarseerMath.Rotate(worldPoint - _position, -_rotation);

        internal FVector2 GetWorldVector(FVector2 localVector) => FarseerMath.Rotate(localVector, _rotation);

        internal FVector2 GetLocalVector(FVector2 worldVector) => FarseerMath.Rotate(worldVector, -_rotation);

        /// <summary>Changes the velocities without the checks of the public setters (solver use).</summary>
        internal void SetVelocityInternal(FVector2 linear, float angular)
        {
            _linearVelocity = linear;
            _angularVelocity = angular;
        }

        internal void ResetMassData()
        {
            float mass = 0f;
            FVector2 center = FVector2.Zero;
            float inertia = 0f;
            foreach (Fixture fixture in FixtureList)
            {
                float area;
                FVector2 centroid;
                float secondMoment;
                fixture.Shape.ComputeMass(out area, out centroid, out secondMoment);
                float m = fixture.Shape.Density * area;
                mass += m;
                center += m * centroid;
                inertia += fixture.Shape.Density * secondMoment;
            }
            if (mass > 0f)
            {
                center = center / mass;
                inertia -= mass * center.LengthSquared();
            }
            else
            {
                mass = 1f;
            }
            _mass = mass;
            _localCenter = center;
            _inertia = Math.Max(inertia, 0.01f * mass);
        }

        /// <summary>The revolute or prismatic joint that moves this body as its body B, or null.</summary>
        internal FarseerJoint Driver
        {
            get
            {
                foreach (FarseerJoint joint in JointList)
                {
                    if (joint.Drives(this))
                    {
                        return joint;
                    }
                }
                return null;
            }
        }

        // The four methods below are how contacts and joints move a body. A body driven by a revolute
        // or prismatic joint hands them to that joint, which turns them into rotation about the anchor
        // or travel along the axis; a free body moves its origin (contacts give it no spin).

        /// <summary>How far point moves along the unit direction per unit impulse there.</summary>
        internal float InvMassAt(FVector2 point, FVector2 direction)
        {
            if (InvMass == 0f)
            {
                return 0f;
            }
            FarseerJoint driver = Driver;
            return driver != null ? driver.DrivenInvMass(point, direction) : InvMass;
        }

        internal FVector2 VelocityAt(FVector2 point)
        {
            if (_bodyType == BodyType.Static || !_enabled)
            {
                return FVector2.Zero;
            }
            FarseerJoint driver = InvMass > 0f ? Driver : null;
            return driver != null ? driver.DrivenVelocityAt(point) : _linearVelocity;
        }

        internal void ApplyImpulseAt(FVector2 point, FVector2 impulse)
        {
            if (InvMass == 0f)
            {
                return;
            }
            FarseerJoint driver = Driver;
            if (driver != null)
            {
                driver.DrivenImpulse(point, impulse);
            }
            else
            {
                _linearVelocity += impulse * InvMass;
            }
        }

        /// <summary>Position correction: moves the body as an impulse at point would, at once.</summary>
        internal void MoveAt(FVector2 point, FVector2 impulse)
        {
            if (InvMass == 0f)
            {
                return;
            }
            FarseerJoint driver = Driver;
            if (driver != null)
            {
                driver.DrivenMove(point, impulse);
            }
            else
            {
                SetTransform(_position + impulse * InvMass, _rotation);
            }
        }

        /// <summary>
        /// Marks edges lying wholly along an edge of another fixture of this body that runs the other
        /// way (a seam inside the body), so that contacts never push across them.
        /// </summary>
        private void MarkInternalEdges(Fixture added)
        {
            List<FVector2> v = added.Shape.GetLocalPolygon();
            added.InternalEdges = new bool[v.Count];
            if (!(added.Shape is PolygonShape))
            {
                return;
            }
            foreach (Fixture other in FixtureList)
            {
                if (other == added || !(other.Shape is PolygonShape))
                {
                    continue;
                }
                List<FVector2> w = other.Shape.GetLocalPolygon();
                for (int i = 0; i < v.Count; i++)
                {
                    for (int j = 0; j < w.Count; j++)
                    {
                        FVector2 a = v[i];
                        FVector2 b = v[(i + 1) % v.Count];
                        FVector2 c = w[j];
                        FVector2 d = w[(j + 1) % w.Count];
                        added.InternalEdges[i] |= Covers(c, d, a, b);
                        other.InternalEdges[j] |= Covers(a, b, c, d);
                    }
                }
            }
        }

        /// <summary>True when segment a→b lies on segment c→d, which runs the opposite way.</summary>
        private static bool Covers(FVector2 c, FVector2 d, FVector2 a, FVector2 b)
        {
            FVector2 line = d - c;
            float lengthSquared = line.LengthSquared();
            if (lengthSquared < 1e-10f || FVector2.Dot(line, b - a) >= 0f)
            {
                return false;
            }
            float tolerance = 1e-4f * (float)Math.Sqrt(lengthSquared);
            float ta = FVector2.Dot(a - c, line) / lengthSquared;
            float tb = FVector2.Dot(b - c, line) / lengthSquared;
            return Math.Abs(FarseerMath.Cross(line, a - c)) <= tolerance && Math.Abs(FarseerMath.Cross(line, b - c)) <= tolerance
                && ta >= -1e-4f && ta <= 1f + 1e-4f && tb >= -1e-4f && tb <= 1f + 1e-4f;
        }
    }
}
