// A stand-in for the Farseer Unity wrapper's body component: builds its body on first use from the
// shapes on its object and children, copies the body's pose to the transform every Update and
// takes the body out of the world when destroyed.
using System.Collections.Generic;
using FarseerPhysics.Collision.Shapes;
using FarseerPhysics.Common;
using FarseerPhysics.Dynamics;
using Microsoft.Xna.Framework;
using UnityEngine;

public class FSBodyComponent : MonoBehaviour
{
    // Read when the body is made, as Type is.
    public BodyType Type = BodyType.Dynamic;
    public bool isSensor;
    public bool isBullet;
    Body body;

    public Body PhysicsBody
    {
        get
        {
            if (body == null)
            {
                Build();
            }
            return body;
        }
    }

    // Adopts a body made elsewhere.
    public void SetBody(Body newBody)
    {
        body = newBody;
        body.UserFSBodyComponent = this;
    }

    void Build()
    {
        body = new Body(FSWorldComponent.PhysicsWorld);
        body.UserFSBodyComponent = this;
        body.BodyType = Type;
        body.SetTransform(transform.position.Vector3ToFVector2(), transform.rotation.eulerAngles.z * Mathf.Deg2Rad);
        foreach (FSShapeComponent shape in Shapes(gameObject, new List<FSShapeComponent>()))
        {
            Fixture fixture = body.CreateFixture(MakeShape(shape));
            fixture.Friction = shape.Friction;
            fixture.Restitution = shape.Restitution;
            fixture.IsSensor = shape.IsSensor;
            fixture.CollisionCategories = shape.CollisionCategories;
            fixture.CollidesWith = shape.CollidesWith;
        }
        if (isSensor)
        {
            body.IsSensor = true;
        }
    }

    // The shapes of this object and of children that have no body of their own.
    static List<FSShapeComponent> Shapes(GameObject go, List<FSShapeComponent> found)
    {
        found.AddRange(go.GetComponents<FSShapeComponent>());
        foreach (Transform child in go.transform)
        {
            if (child.GetComponent<FSBodyComponent>() == null)
            {
                Shapes(child.gameObject, found);
            }
        }
        return found;
    }

    Shape MakeShape(FSShapeComponent shape)
    {
        Vertices points = new Vertices();
        if (shape.ShapeType == FSShapeType.Circle)
        {
            CircleShape circle = new CircleShape(shape.Radius * Mathf.Abs(shape.transform.lossyScale.x), shape.Density);
            circle.Position = ToBody(shape.transform.position);
            return circle;
        }
        if (shape.ShapeType == FSShapeType.Polygon && shape.Points != null)
        {
            foreach (Vector2 p in shape.Points)
            {
                points.Add(ToBody(shape.transform.TransformPoint(p)));
            }
        }
        else
        {
            float w = shape.Size.x * 0.5f;
            float h = shape.Size.y * 0.5f;
            points.Add(ToBody(shape.transform.TransformPoint(new Vector3(-w, -h, 0f))));
            points.Add(ToBody(shape.transform.TransformPoint(new Vector3(w, -h, 0f))));
            points.Add(ToBody(shape.transform.TransformPoint(new Vector3(w, h, 0f))));
            points.Add(ToBody(shape.transform.TransformPoint(new Vector3(-w, h, 0f))));
        }
        return new PolygonShape(points, shape.Density);
    }

    FVector2 ToBody(Vector3 world)
    {
        return body.GetLocalPoint(world.Vector3ToFVector2());
    }

    void Update()
    {
        if (body == null)
        {
            return;
        }
        Vector3 position = transform.position;
        transform.position = new Vector3(body.Position.X, body.Position.Y, position.z);
        Vector3 euler = transform.rotation.eulerAngles;
        euler.z = body.Rotation * Mathf.Rad2Deg;
        transform.rotation = Quaternion.Euler(euler);
    }

    void OnDestroy()
    {
        if (body != null && FSWorldComponent.PhysicsWorld != null)
        {
            FSWorldComponent.PhysicsWorld.RemoveBody(body);
        }
    }
}
