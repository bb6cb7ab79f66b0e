/*
 * Wraps a Farseer rope joint, which caps the distance between two anchor points, as a Unity
 * component. InitJoint converts each body's anchor from the inspector fields into body-local
 * coordinates, creates the joint in the shared physics world, and tags it with a JointObject built
 * from needDraw. OnDrawGizmos draws the rope in the editor, and RemoveJoint takes the joint back
 * out of the world.
 */
using UnityEngine;
using Microsoft.Xna.Framework;
using FarseerPhysics.Dynamics.Joints;
using FarseerPhysics.Factories;
using FarseerPhysics.Dynamics;
using Quarafen.Game.Model;


[AddComponentMenu("FarseerUnity/Dynamics/Joints/Rope Joint Component")]
public class FSRopeComponent : FSJointComponent
{
    public RopeJoint joint;
    public GameObject localPointA;
    public GameObject localPointB;
    public float maxLength;
    public bool needDraw;
    public Vector3 localVectorAInWorld = new Vector3();
    public Vector3 localVectorBInWorld = new Vector3();

    public override void InitJoint()
    {
        base.InitJoint();

        FVector2 localAnchorA = FVector2.Zero;
        FVector2 localAnchorB = FVector2.Zero;

        // A zero vector counts as unset and leaves the anchor at the body origin; any other value
        // is treated as a world point and converted into that body's local frame.
        if (localVectorAInWorld != UnityEngine.Vector3.zero)
        {
            FVector2 worldAnchorA = FSHelper.Vector3ToFVector2(localVectorAInWorld);
            localAnchorA = _BodyA.PhysicsBody.GetLocalPoint(worldAnchorA);
        }
        if (localVectorBInWorld != UnityEngine.Vector3.zero)
       
        {
            FVector2 worldAnchorB = FSHelper.Vector3ToFVector2(localVectorBInWorld);
            localAnchorB = _BodyB.PhysicsBody.GetLocalPoint(worldAnchorB);
        }

        // The anchor objects are checked after the vectors, so when both are given for a body, the
        // object's position wins.
        if (localPointA != null)
        {
            FVector2 worldAnchorA = FSHelper.Vector3ToFVector2(localPointA.transform.position);
            localAnchorA = _BodyA.PhysicsBody.GetLocalPoint(worldAnchorA);
        }
        if (localPointB != null)
        {
            FVector2 worldAnchorB = FSHelper.Vector3ToFVector2(localPointB.transform.position);
            localAnchorB = _BodyB.PhysicsBody.GetLocalPoint(worldAnchorB);
        }

        joint = JointFactory.CreateRopeJoint(FSWorldComponent.PhysicsWorld, _BodyA.PhysicsBody, _BodyB.PhysicsBody, localAnchorA, localAnchorB);

        // A zero or negative value keeps whatever MaxLength the factory set.
        if (maxLength > 0)
        {
            joint.MaxLength = maxLength;
        }
        joint.UserData = new JointObject(needDraw);

    }

    public override void OnDrawGizmos()
    {
        base.OnDrawGizmos();
        if (_BodyA == null || _BodyB == null)//_BodyB can't be null
        {
            return;
        }
        Gizmos.color = Color.cyan;
        // Each endpoint is the anchor object if one is assigned, otherwise the body's transform;
        // the four tests cover every combination, so exactly one line is drawn.
        if (localPointA == null && localPointB == null)
        {
            Gizmos.DrawLine(_BodyA.transform.position, _BodyB.transform.position);
        }
        if (localPointA != null && localPointB != null)
        {
            Gizmos.DrawLine(localPointA.transform.position, localPointB.transform.position);
        }
        if (localPointA != null && localPointB == null)
        {
            Gizmos.DrawLine(localPointA.transform.position, _BodyB.transform.position);
        }
        if (localPointA == null && localPointB != null)
        {
            Gizmos.DrawLine(_BodyA.transform.position, localPointB.transform.position);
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
