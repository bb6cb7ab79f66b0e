/*
 * Wraps a Farseer prismatic joint as a Unity component. InitJoint reads the inspector fields,
 * builds the joint between the two bodies prepared by the base class, and also hands it to the
 * base as baseJoint. The slide axis runs from body A to body B unless useWorldAxis supplies a
 * fixed world axis. SetMotorSpeed changes the motor at runtime, OnDrawGizmos draws the axis in the
 * editor, and RemoveJoint takes the joint back out of the shared physics world.
 */
using UnityEngine;
using Microsoft.Xna.Framework;
using FarseerPhysics.Dynamics.Joints;
using FarseerPhysics.Factories;
using FarseerPhysics.Dynamics;


[AddComponentMenu("FarseerUnity/Dynamics/Joints/Prismatic Joint Component")]
public class FSPrismaticJointComponent : FSJointComponent
{
    public PrismaticJoint joint;
    public bool useWorldAxis;
    public Vector2 worldAxis;
    public GameObject localPointB;
    public bool enableLimit;
    public float lowerLimit;
    public float upperLimit;
    public bool enableMotor;
    public float motorSpeed;
    public float maxMotorForce;
    public float Frequency = 60;
    public override void InitJoint()
    {
        base.InitJoint();
        if (_BodyA == null || _BodyB == null)//_BodyB can't be null
        {
            return;
        }

        //设置关节滑动方向
        float axisAngle = Mathf.Atan2(_BodyB.PhysicsBody.Position.Y - _BodyA.PhysicsBody.Position.Y, _BodyB.PhysicsBody.Position.X - _BodyA.PhysicsBody.Position.X);
        FVector2 axis = new FVector2(Mathf.Cos(axisAngle), Mathf.Sin(axisAngle));

        // The world axis replaces the computed one component by component without being
        // normalised, so its length reaches the factory unchanged.
        if (useWorldAxis)
        {
            axis.X = worldAxis.x;
            axis.Y = worldAxis.y;
        }

        // Without an anchor object, B's anchor stays at its body origin; otherwise the object's
        // world position is converted into B's local frame.
        FVector2 localAnchorB = FVector2.Zero;
        if (localPointB != null)
        {
            FVector2 worldAnchorB = FSHelper.Vector3ToFVector2(localPointB.transform.position);
            localAnchorB = _BodyB.PhysicsBody.GetLocalPoint(worldAnchorB);
        }

        //创建关节
        joint = JointFactory.CreatePrismaticJoint(FSWorldComponent.PhysicsWorld, _BodyA.PhysicsBody, _BodyB.PhysicsBody,localAnchorB, axis);
        joint.CollideConnected = CollideConnected;

        //关节限制
        joint.LimitEnabled = enableLimit;
        //马达
        joint.MotorEnabled = enableMotor;

        //限制值
        joint.SetLimits(lowerLimit, upperLimit);

        //马达值
        joint.MaxMotorForce = maxMotorForce;
        joint.MotorSpeed = motorSpeed;

        baseJoint = joint;
    }


    public void SetMotorSpeed(float newSpeed)
    {
        // Before InitJoint has created the joint, the call does nothing and the motorSpeed field
        // keeps its old value.
        if (joint != null)
        {
            motorSpeed = newSpeed;
            joint.MotorSpeed = newSpeed;
        }
    }

    public override void Update()
    {
        base.Update();
    }

    public override void OnDrawGizmos()
    {
        base.OnDrawGizmos();

        if (_BodyA == null || _BodyB == null)//_BodyB can't be null
        {
            return;
        }

        Gizmos.color = Color.red;
        if (useWorldAxis)
        {
            // The line runs from the anchor to the anchor plus worldAxis, so its length matches
            // the axis length; an axis of (0, 2) draws a two-unit line.
            float world_length = 1;
           
            if (localPointB == null)
            {
                Vector3 point = new Vector3(_BodyB.transform.position.x + worldAxis.x * world_length, _BodyB.transform.position.y + worldAxis.y * world_length, _BodyB.transform.position.z);
                
                Gizmos.DrawLine(point, _BodyB.transform.position);
            }
            else
            {
                Vector3 point = new Vector3(localPointB.transform.position.x + worldAxis.x * world_length, localPointB.transform.position.y + worldAxis.y * world_length, localPointB.transform.position.z);

                Gizmos.DrawLine(point, localPointB.transform.position);
            }
        }
        else
        {
            // With no world axis, the line from A to B shows the same direction that InitJoint
            // derives for the axis.
            Gizmos.DrawLine(_BodyA.transform.position, _BodyB.transform.position);
        }
    }

    public override void RemoveJoint()
    {
        base.RemoveJoint();
        if (joint != null)
        {
            FSWorldComponent.PhysicsWorld.RemoveJoint(joint);
        }
    }
}
