// A stand-in for the Farseer Physics library's Dynamics.Contacts: Contact (one touching pair of fixtures) and ContactEdge (its entry in a body's ContactList).
using FarseerPhysics.Collision;
using FarseerPhysics.Common;
using Microsoft.Xna.Framework;

namespace FarseerPhysics.Dynamics.Contacts
{
    public class ContactEdge
    {
        public Contact Contact;
        /// <summary>The other body of the contact.</summary>
        public Body Other;
        public ContactEdge Prev;
        public ContactEdge Next;
    }

    public class Contact
    {
        internal Contact(Fixture fixtureA, Fixture fixtureB)
        {
            FixtureA = fixtureA;
            FixtureB = fixtureB;
            Enabled = true;
            NodeA = new ContactEdge { Contact = this, Other = fixtureB.Body };
            NodeB = new ContactEdge { Contact = this, Other = fixtureA.Body };
        }

        /// <summary>The older of the two fixtures, or the polygon when the other is a circle.</summary>
        public Fixture FixtureA { get; private set; }

        public Fixture FixtureB { get; private set; }

        /// <summary>Set to true again at every step; a disabled contact pushes nothing in that step.</summary>
        public bool Enabled { get; set; }

        public bool IsSensor => FixtureA.IsSensor || FixtureB.IsSensor;

        /// <summary>Edge in FixtureA's body's list (Other is B's body) and in FixtureB's body's list.</summary>
        internal ContactEdge NodeA { get; private set; }
        internal ContactEdge NodeB { get; private set; }

        internal bool Touching;
        internal bool Seen;

        /// <summary>Unit normal from A to B, separation (negative when overlapping), up to two points.</summary>
        internal Manifold Manifold;

        internal float NormalImpulse;
        internal float TangentImpulse;
        internal float VelocityBias;

        public bool IsTouching() => Touching;

        /// <summary>The unit normal pointing from FixtureA to FixtureB and the contact points in world coordinates.</summary>
        public void GetWorldManifold(out FVector2 normal, out FixedArray2<FVector2> points)
        {
            normal = Manifold.Normal;
            points = new FixedArray2<FVector2>();
            points.Value0 = Manifold.Point0;
            points.Value1 = Manifold.PointCount > 1 ? Manifold.Point1 : Manifold.Point0;
        }
    }
}
