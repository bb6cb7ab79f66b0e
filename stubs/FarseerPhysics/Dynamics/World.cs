// A stand-in for the Farseer Physics library's Dynamics.World: holds bodies, joints and controllers, steps them, finds contacts, casts rays and queries boxes.
using System;
using System.Collections.Generic;
using FarseerPhysics.Collision;
using FarseerPhysics.Collision.Shapes;
using FarseerPhysics.Controllers;
using FarseerPhysics.Dynamics.Contacts;
using FarseerPhysics.Dynamics.Joints;
using Microsoft.Xna.Framework;

namespace FarseerPhysics.Dynamics
{
    /// <summary>
    /// Units are metres, kilograms and seconds. A step: controllers; then, in sub-steps of at most
    /// 1/30 s: contacts are found, velocities get gravity and forces, joints and contacts are solved
    /// on velocities (8 passes), bodies move, and overlaps and joint positions are corrected (3 passes).
    /// </summary>
    public class World
    {
        /// <summary>Contacts count as touching while the outlines are less than this apart.</summary>
        private const float TouchSlop = 0.005f;
        /// <summary>Overlap left uncorrected, so that resting contacts stay touching.</summary>
        private const float LinearSlop = 0.005f;
        private const float MaxCorrection = 0.2f;
        private const int VelocityIterations = 8;
        private const int PositionIterations = 3;
        private const float MaxSubStep = 1f / 30f;

        private readonly Dictionary<long, Contact> _contacts = new Dictionary<long, Contact>();
        private readonly List<Controller> _controllers = new List<Controller>();

        public FVector2 Gravity;

        public World(FVector2 gravity)
        {
            Gravity = gravity;
            BodyList = new List<Body>();
            JointList = new List<FarseerJoint>();
        }

        public List<Body> BodyList { get; private set; }

        internal List<FarseerJoint> JointList { get; private set; }

        internal void AddBodyInternal(Body body)
        {
            body.World = this;
            BodyList.Add(body);
        }

        /// <summary>Removes body, its contacts and the joints attached to it. Removing twice does nothing.</summary>
        public void RemoveBody(Body body)
        {
            if (body == null || body.World != this)
            {
                return;
            }
            foreach (FarseerJoint joint in body.JointList.ToArray())
            {
                RemoveJoint(joint);
            }
            DestroyContacts(body);
            BodyList.Remove(body);
            body.World = null;
        }

        public void AddJoint(FarseerJoint joint)
        {
            if (JointList.Contains(joint))
            {
                return;
            }
            JointList.Add(joint);
            joint.BodyA.JointList.Add(joint);
            joint.BodyB.JointList.Add(joint);
        }

        /// <summary>Removing a joint that is not in the world does nothing.</summary>
        public void RemoveJoint(FarseerJoint joint)
        {
            if (joint == null || !JointList.Remove(joint))
            {
                return;
            }
            joint.BodyA.JointList.Remove(joint);
            joint.BodyB.JointList.Remove(joint);
        }

        public void AddController(Controller controller)
        {
            if (!_controllers.Contains(controller))
            {
                _controllers.Add(controller);
                controller.World = this;
            }
        }

        /// <summary>Removing null or a controller not in the world does nothing.</summary>
        public void RemoveController(Controller controller)
        {
            if (controller != null && _controllers.Remove(controller))
            {
                controller.World = null;
            }
        }

        /// <summary>Advances dt seconds; with dt of zero only the contacts are brought up to date.</summary>
        public void Step(float dt)
        {
            if (dt <= 0f)
            {
                Collide();
                return;
            }
            foreach (Controller controller in _controllers.ToArray())
            {
                controller.Update(dt);
            }
            int steps = Math.Min(8, (int)Math.Ceiling(dt / MaxSubStep - 1e-4f));
            steps = Math.Max(1, steps);
            for (int i = 0; i < steps; i++)
            {
                Solve(dt / steps);
            }
            foreach (Body body in BodyList)
            {
                body.Force = FVector2.Zero;
            }
        }

        private void Solve(float dt)
        {
            Collide();

            foreach (Body body in BodyList)
            {
                if (body.BodyType != BodyType.Dynamic || !body.Enabled)
                {
                    continue;
                }
                body.ResetMassData();
                FarseerJoint driver = body.Driver;
                if (driver == null || !driver.IntegrateDrivenVelocity(dt, Gravity))
                {
                    FVector2 v = body.LinearVelocity + (Gravity + body.Force * body.InvMass) * dt;
                    body.SetVelocityInternal(v, body.FixedRotation ? 0f : body.AngularVelocity);
                }
            }

            List<Contact> solid = new List<Contact>();
            foreach (Contact contact in _contacts.Values)
            {
                if (contact.Touching && contact.Enabled && !contact.IsSensor)
                {
                    PrepareContact(contact);
                    solid.Add(contact);
                }
            }
            foreach (FarseerJoint joint in JointList)
            {
                joint.InitStep();
            }
            for (int i = 0; i < VelocityIterations; i++)
            {
                foreach (FarseerJoint joint in JointList)
                {
                    if (joint.Enabled)
                    {
                        joint.SolveVelocity(dt);
                    }
                }
                foreach (Contact contact in solid)
                {
                    SolveContactVelocity(contact, dt);
                }
            }

            foreach (Body body in BodyList)
            {
                if (body.BodyType == BodyType.Static || !body.Enabled)
                {
                    continue;
                }
                FarseerJoint driver = body.BodyType == BodyType.Dynamic ? body.Driver : null;
                if (driver == null || !driver.IntegrateDrivenPosition(dt))
                {
                    body.SetTransform(body.Position + body.LinearVelocity * dt, body.Rotation + (body.FixedRotation ? 0f : body.AngularVelocity * dt));
                }
            }

            List<KeyValuePair<Fixture, Fixture>> pairs = FindPairs(true);
            for (int i = 0; i < PositionIterations; i++)
            {
                foreach (KeyValuePair<Fixture, Fixture> pair in pairs)
                {
                    Contact contact;
                    if (_contacts.TryGetValue(Key(pair.Key, pair.Value), out contact) && !contact.Enabled)
                    {
                        continue;
                    }
                    ResolveOverlap(pair.Key, pair.Value);
                }
                foreach (FarseerJoint joint in JointList)
                {
                    if (joint.Enabled)
                    {
                        joint.SolvePosition();
                    }
                }
            }
        }

        private static long Key(Fixture a, Fixture b) => ((long)a.FixtureId << 32) | (uint)b.FixtureId;

        /// <summary>A fixture's bounding box, for the sweep along x in FindPairs.</summary>
        private struct Proxy
        {
            public Fixture Fixture;
            public float MinX;
            public float MinY;
            public float MaxX;
            public float MaxY;
        }

        private readonly List<Proxy> _proxies = new List<Proxy>();

        /// <summary>
        /// Fixture pairs whose boxes overlap: different bodies, one of them dynamic, both enabled,
        /// categories accepted both ways, not joined by a joint that keeps them apart; the contact's
        /// FixtureA comes first. solidOnly leaves out sensors.
        /// </summary>
        private List<KeyValuePair<Fixture, Fixture>> FindPairs(bool solidOnly)
        {
            _proxies.Clear();
            foreach (Body body in BodyList)
            {
                if (!body.Enabled)
                {
                    continue;
                }
                foreach (Fixture fixture in body.FixtureList)
                {
                    if (solidOnly && fixture.IsSensor)
                    {
                        continue;
                    }
                    AABB box = fixture.Aabb;
                    _proxies.Add(new Proxy
                    {
                        Fixture = fixture,
                        MinX = box.LowerBound.X - TouchSlop,
                        MinY = box.LowerBound.Y - TouchSlop,
                        MaxX = box.UpperBound.X,
                        MaxY = box.UpperBound.Y
                    });
                }
            }
            _proxies.Sort((p, q) => p.MinX.CompareTo(q.MinX));

            List<KeyValuePair<Fixture, Fixture>> pairs = new List<KeyValuePair<Fixture, Fixture>>();
            for (int i = 0; i < _proxies.Count; i++)
            {
                Proxy p = _proxies[i];
                Body b1 = p.Fixture.Body;
                for (int j = i + 1; j < _proxies.Count && _proxies[j].MinX <= p.MaxX; j++)
                {
                    Proxy q = _proxies[j];
                    Body b2 = q.Fixture.Body;
                    if (b1 == b2 || (b1.BodyType != BodyType.Dynamic && b2.BodyType != BodyType.Dynamic)
                        || q.MinY > p.MaxY || p.MinY > q.MaxY
                        || !p.Fixture.Accepts(q.Fixture) || JoinedApart(b1, b2))
                    {
                        continue;
                    }
                    pairs.Add(ComesFirst(p.Fixture, q.Fixture)
                        ? new KeyValuePair<Fixture, Fixture>(p.Fixture, q.Fixture)
                        : new KeyValuePair<Fixture, Fixture>(q.Fixture, p.Fixture));
                }
            }
            return pairs;
        }

        /// <summary>
        /// Whether a is a contact's FixtureA: as in the library, a polygon comes before a circle;
        /// otherwise the older fixture comes first.
        /// </summary>
        private static bool ComesFirst(Fixture a, Fixture b)
        {
            bool aCircle = a.Shape is CircleShape;
            bool bCircle = b.Shape is CircleShape;
            return aCircle == bCircle ? a.FixtureId < b.FixtureId : bCircle;
        }

        private static bool JoinedApart(Body a, Body b)
        {
            foreach (FarseerJoint joint in a.JointList)
            {
                if (!joint.CollideConnected && ((joint.BodyA == a && joint.BodyB == b) || (joint.BodyA == b && joint.BodyB == a)))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>Brings the contact lists up to date: new touching pairs are added, ended ones removed.</summary>
        private void Collide()
        {
            foreach (Contact contact in _contacts.Values)
            {
                contact.Seen = false;
            }
            foreach (KeyValuePair<Fixture, Fixture> pair in FindPairs(false))
            {
                Manifold manifold = Narrowphase.Collide(pair.Key, pair.Value);
                if (manifold.Gap >= TouchSlop)
                {
                    continue;
                }
                long key = Key(pair.Key, pair.Value);
                Contact contact;
                if (!_contacts.TryGetValue(key, out contact))
                {
                    contact = new Contact(pair.Key, pair.Value);
                    _contacts.Add(key, contact);
                    Link(contact.NodeA, pair.Key.Body);
                    Link(contact.NodeB, pair.Value.Body);
                }
                contact.Manifold = manifold;
                contact.Touching = true;
                contact.Enabled = true;
                contact.Seen = true;
            }
            List<Contact> ended = new List<Contact>();
            foreach (Contact contact in _contacts.Values)
            {
                if (!contact.Seen)
                {
                    ended.Add(contact);
                }
            }
            ended.ForEach(DestroyContact);
        }

        private static void Link(ContactEdge edge, Body body)
        {
            edge.Prev = null;
            edge.Next = body.ContactList;
            if (body.ContactList != null)
            {
                body.ContactList.Prev = edge;
            }
            body.ContactList = edge;
        }

        /// <summary>Takes the edge out of body's list; its Next is left, so a loop walking the list goes on.</summary>
        private static void Unlink(ContactEdge edge, Body body)
        {
            if (edge.Prev != null)
            {
                edge.Prev.Next = edge.Next;
            }
            if (edge.Next != null)
            {
                edge.Next.Prev = edge.Prev;
            }
            if (body.ContactList == edge)
            {
                body.ContactList = edge.Next;
            }
        }

        private void DestroyContact(Contact contact)
        {
            contact.Touching = false;
            _contacts.Remove(Key(contact.FixtureA, contact.FixtureB));
            Unlink(contact.NodeA, contact.FixtureA.Body);
            Unlink(contact.NodeB, contact.FixtureB.Body);
        }

        internal void DestroyContacts(Body body)
        {
            List<Contact> contacts = new List<Contact>();
            for (ContactEdge edge = body.ContactList; edge != null; edge = edge.Next)
            {
                contacts.Add(edge.Contact);
            }
            contacts.ForEach(DestroyContact);
        }

        private void PrepareContact(Contact contact)
        {
            contact.NormalImpulse = 0f;
            contact.TangentImpulse = 0f;
            FVector2 point = contact.Manifold.Center;
            FVector2 normal = contact.Manifold.Normal;
            float approach = FVector2.Dot(contact.FixtureB.Body.VelocityAt(point) - contact.FixtureA.Body.VelocityAt(point), normal);
            float restitution = Math.Max(contact.FixtureA.Restitution, contact.FixtureB.Restitution);
            contact.VelocityBias = approach < -1f ? -restitution * approach : 0f;
        }

        /// <summary>Stops the bodies moving into each other at the contact, with friction along it.</summary>
        private static void SolveContactVelocity(Contact contact, float dt)
        {
            Body a = contact.FixtureA.Body;
            Body b = contact.FixtureB.Body;
            FVector2 point = contact.Manifold.Center;
            FVector2 normal = contact.Manifold.Normal;
            float w = a.InvMassAt(point, -normal) + b.InvMassAt(point, normal);
            if (w == 0f)
            {
                return;
            }
            float speed = FVector2.Dot(b.VelocityAt(point) - a.VelocityAt(point), normal);
            float target = Math.Max(contact.VelocityBias, -Math.Max(contact.Manifold.Separation, 0f) / dt);
            float total = Math.Max(contact.NormalImpulse + (target - speed) / w, 0f);
            FVector2 impulse = normal * (total - contact.NormalImpulse);
            contact.NormalImpulse = total;
            a.ApplyImpulseAt(point, -impulse);
            b.ApplyImpulseAt(point, impulse);

            FVector2 tangent = new FVector2(-normal.Y, normal.X);
            float wt = a.InvMassAt(point, -tangent) + b.InvMassAt(point, tangent);
            if (wt == 0f)
            {
                return;
            }
            float friction = (float)Math.Sqrt(contact.FixtureA.Friction * contact.FixtureB.Friction);
            float slide = FVector2.Dot(b.VelocityAt(point) - a.VelocityAt(point), tangent);
            float maxFriction = friction * contact.NormalImpulse;
            float totalTangent = Math.Max(-maxFriction, Math.Min(maxFriction, contact.TangentImpulse - slide / wt));
            impulse = tangent * (totalTangent - contact.TangentImpulse);
            contact.TangentImpulse = totalTangent;
            a.ApplyImpulseAt(point, -impulse);
            b.ApplyImpulseAt(point, impulse);
        }

        /// <summary>Pushes two overlapping solid fixtures apart along the normal, shared by how easily each moves.</summary>
        private static void ResolveOverlap(Fixture fa, Fixture fb)
        {
            Manifold m = Narrowphase.Collide(fa, fb);
            float correction = Math.Min(-(m.Separation + LinearSlop), MaxCorrection);
            if (m.Gap >= 0f || correction <= 0f)
            {
                return;
            }
            FVector2 point = m.Center;
            float w = fa.Body.InvMassAt(point, -m.Normal) + fb.Body.InvMassAt(point, m.Normal);
            if (w == 0f)
            {
                return;
            }
            FVector2 impulse = m.Normal * (correction / w);
            fa.Body.MoveAt(point, -impulse);
            fb.Body.MoveAt(point, impulse);
        }

        /// <summary>
        /// Calls callback(fixture, point, normal, fraction) for fixtures that the segment point1→point2
        /// hits. The callback's answer is the new end of the ray as a fraction: -1 ignores this
        /// fixture, 0 stops, the fraction clips the ray there, 1 goes on to the full length.
        /// </summary>
        public void RayCast(Func<Fixture, FVector2, FVector2, float, float> callback, FVector2 point1, FVector2 point2)
        {
            RayCastInput input = new RayCastInput { Point1 = point1, Point2 = point2, MaxFraction = 1f };
            foreach (Body body in BodyList.ToArray())
            {
                if (!body.Enabled || body.World != this)
                {
                    continue;
                }
                foreach (Fixture fixture in body.FixtureList.ToArray())
                {
                    FVector2 end = point1 + (point2 - point1) * input.MaxFraction;
                    AABB box = fixture.Aabb;
                    AABB ray = new AABB(new FVector2(Math.Min(point1.X, end.X), Math.Min(point1.Y, end.Y)),
                        new FVector2(Math.Max(point1.X, end.X), Math.Max(point1.Y, end.Y)));
                    RayCastOutput output;
                    if (!AABB.TestOverlap(ref box, ref ray) || !fixture.RayCast(out output, ref input, 0))
                    {
                        continue;
                    }
                    FVector2 point = point1 + (point2 - point1) * output.Fraction;
                    float value = callback(fixture, point, output.Normal, output.Fraction);
                    if (value == 0f)
                    {
                        return;
                    }
                    if (value > 0f)
                    {
                        input.MaxFraction = value;
                    }
                }
            }
        }

        /// <summary>
        /// The nearest fixture that the segment from→to hits, or null. Sensor fixtures are passed
        /// through: they are pickups, rivers, doors and anchors, and a light beam (LightBeamer) must
        /// cross them to reach mirrors and receivers, which are solid. A fixture the segment starts
        /// inside or on (a mirror the beam has just bounced off) is not hit.
        /// </summary>
        public Fixture RayCastOne(FVector2 from, FVector2 to)
        {
            Fixture nearest = null;
            RayCast((fixture, point, normal, fraction) =>
            {
                if (fixture.IsSensor || fraction < 1e-5f)
                {
                    return -1f;
                }
                nearest = fixture;
                return fraction;
            }, from, to);
            return nearest;
        }

        /// <summary>Calls callback for each fixture whose bounding box overlaps aabb, until it answers false.</summary>
        public void QueryAABB(Func<Fixture, bool> callback, ref AABB aabb)
        {
            foreach (Body body in BodyList.ToArray())
            {
                if (!body.Enabled || body.World != this)
                {
                    continue;
                }
                foreach (Fixture fixture in body.FixtureList.ToArray())
                {
                    AABB box = fixture.Aabb;
                    if (AABB.TestOverlap(ref box, ref aabb) && !callback(fixture))
                    {
                        return;
                    }
                }
            }
        }
    }
}
