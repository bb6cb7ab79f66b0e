/*
 * Places a rectangular water region in the shared Farseer world, positioned relative to this
 * object's transform. OnEnable builds the bounds from the transform plus StartPoint and EndPoint,
 * creates a WaterController with the density, drag values and world gravity, and registers it.
 * UpdateNewPosition and SetVelocity adjust the live controller, and disabling removes it.
 */
using FarseerPhysics.Collision;
using FarseerPhysics.Dynamics;
using Microsoft.Xna.Framework;
using UnityEngine;

[AddComponentMenu("FarseerUnity/Controllers/FSWater Component")]
public class FSWaterComponent : MonoBehaviour
{
    public Vector2 StartPoint;
    public Vector2 EndPoint;
    public float Density = 2;
    public float LinearDragCoef = 0.987f;
    public float RotationalDragCoef = 0.987f;

    protected AABB aabb;
    protected FarseerPhysics.Controllers.WaterController waterController;

    void Start()
    {
        
    }

    void OnEnable()
    {
        Vector3 position = transform.position;

        // Example: transform at (5, 2), StartPoint (-1, -3) and EndPoint (1, 0) give bounds from
        // (4, -1) to (6, 2).
        FVector2 newStartPoint = new FVector2(position.x + StartPoint.x, position.y + StartPoint.y);
        FVector2 newEndPoint = new FVector2(position.x + EndPoint.x, position.y + EndPoint.y);
        aabb = new AABB(newStartPoint, newEndPoint);
        
        waterController = new FarseerPhysics.Controllers.WaterController(aabb,
            Density, LinearDragCoef, RotationalDragCoef, FSWorldComponent.PhysicsWorld.Gravity);

        FSWorldComponent.PhysicsWorld.AddController(waterController);

        waterController.handlerBody = this.handlerBodyInWater;
        waterController.preHandler = this.preHandlerBodyInWater;
    }

    void OnDisable()
    {
        // Removing the controller on disable means each OnEnable registers a fresh one, so
        // re-enabling does not leave the old region active.
        OnDestroy();
    }

    public void UpdateNewPosition()
    {
        Vector3 position = transform.position;

        FVector2 newStartPoint = new FVector2(position.x + StartPoint.x, position.y + StartPoint.y);
        FVector2 newEndPoint = new FVector2(position.x + EndPoint.x, position.y + EndPoint.y);

        aabb.LowerBound = newStartPoint;
        aabb.UpperBound = newEndPoint;

        if (waterController != null)
        {
            // The new bounds go into the aabb field and are then assigned to Container so the
            // controller sees the moved region; without a controller only the field changes.
            waterController.Container = aabb;
        }
    }

    public void SetVelocity(FVector2 newVelocity)
    {
        if (waterController.Velocity != newVelocity)
        {
            waterController.Velocity.X = newVelocity.X;
            waterController.Velocity.Y = newVelocity.Y;
        }
    }
    
    void Update()
    {
    }

    private void preHandlerBodyInWater()
    {
    }

    private void handlerBodyInWater(Body body)
    {
        if (body == null || body.UserData == null)
        {
            return;
        }
    }

    void OnDestroy()
    {
        FSWorldComponent.PhysicsWorld.RemoveController(waterController);
    }

    void OnDrawGizmos()
    {
        Vector3 position = transform.position;

        Vector3 startPoint = position;
        Vector3 point1 = position;
        Vector3 point2 = position;
        Vector3 endPoint = position;

        Gizmos.color = Color.red;

        startPoint.x += StartPoint.x;
        startPoint.y += StartPoint.y;

        // The corners are start, (start x, end y), end and (end x, start y), joined into a closed
        // red outline.
        point1.x += StartPoint.x;
        point1.y += EndPoint.y;

        point2.x += EndPoint.x;
        point2.y += EndPoint.y;

        endPoint.x += EndPoint.x;
        endPoint.y += StartPoint.y;

        Gizmos.DrawLine(startPoint, point1);
        Gizmos.DrawLine(point1, point2);
        Gizmos.DrawLine(point2, endPoint);
        Gizmos.DrawLine(endPoint, startPoint);
    }
}
