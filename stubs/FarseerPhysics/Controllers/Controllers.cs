// A stand-in for the Farseer Physics library's Controllers: Controller (run by the world each step) and the Unity port's WaterController.
using System;
using FarseerPhysics.Collision;
using FarseerPhysics.Dynamics;
using Microsoft.Xna.Framework;

namespace FarseerPhysics.Controllers
{
    public abstract class Controller
    {
        public World World { get; internal set; }

        /// <summary>Called by World.Step before the bodies move.</summary>
        public virtual void Update(float dt)
        {
        }
    }

    /// <summary>
    /// A body of water: each step calls preHandler, then, for each non-static body whose position is
    /// inside Container, calls handlerBody and pulls its velocity towards Velocity (the water's flow)
    /// by LinearDragCoefficient per second (its spin towards zero by RotationalDragCoefficient).
    /// Buoyancy lifts it by Density times the area of its shapes against Gravity.
    /// </summary>
    public class WaterController : Controller
    {
        public AABB Container;
        public float Density;
        public float LinearDragCoefficient;
        public float RotationalDragCoefficient;
        public FVector2 Gravity;

        /// <summary>The water's own velocity (a field, so that Velocity.X can be set).</summary>
        public FVector2 Velocity;

        public Action<Body> handlerBody;
        public Action preHandler;

        public WaterController(AABB container, float density, float linearDragCoefficient, float rotationalDragCoefficient, FVector2 gravity)
        {
            Container = container;
            Density = density;
            LinearDragCoefficient = linearDragCoefficient;
            RotationalDragCoefficient = rotationalDragCoefficient;
            Gravity = gravity;
        }

        public override void Update(float dt)
        {
            if (preHandler != null)
            {
                preHandler();
            }
            if (World == null)
            {
                return;
            }
            float linear = Math.Min(1f, LinearDragCoefficient * dt);
            float angular = Math.Min(1f, RotationalDragCoefficient * dt);
            foreach (Body body in World.BodyList.ToArray())
            {
                FVector2 position = body.Position;
                if (body.IsStatic || !body.Enabled || body.World == null || !Container.Contains(ref position))
                {
                    continue;
                }
                if (handlerBody != null)
                {
                    handlerBody(body);
                }
                float area = 0f;
                foreach (Fixture fixture in body.FixtureList)
                {
                    float shapeArea;
                    FVector2 centroid;
                    float inertia;
                    fixture.Shape.ComputeMass(out shapeArea, out centroid, out inertia);
                    area += shapeArea;
                }
                body.ApplyForce(Gravity * (-Density * area));
                body.LinearVelocity += (Velocity - body.LinearVelocity) * linear;
                body.AngularVelocity -= body.AngularVelocity * angular;
            }
        }
    }
}
