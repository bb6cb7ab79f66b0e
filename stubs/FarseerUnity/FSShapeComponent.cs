// A stand-in for the Farseer Unity wrapper's shape component: a box, circle or polygon in the
// object's local space, with the fixture values its body gives it.
using FarseerPhysics.Dynamics;
using UnityEngine;

public enum FSShapeType
{
    Box,
    Circle,
    Polygon
}

public class FSShapeComponent : MonoBehaviour
{
    public FSShapeType ShapeType = FSShapeType.Box;
    // Box size and circle radius in local units, scaled with the object.
    public Vector2 Size = Vector2.one;
    public float Radius = 0.5f;
    public Vector2[] Points;
    public float Density = 1f;
    public float Friction = 0.2f;
    public float Restitution;
    public bool IsSensor;
    public Category CollisionCategories = Category.Cat1;
    public Category CollidesWith = Category.All;
}
