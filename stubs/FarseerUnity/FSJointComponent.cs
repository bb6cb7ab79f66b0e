// A stand-in for the Farseer Unity wrapper's joint components: the base finds the two bodies from
// ComponentA and ComponentB (B defaulting to its own object) and builds the joint at the end of
// its first frame, after the level has set ComponentA.
using System.Collections;
using FarseerPhysics.Dynamics.Joints;
using FarseerPhysics.Factories;
using UnityEngine;

public class FSJointComponent : MonoBehaviour
{
    public GameObject ComponentA;
    public GameObject ComponentB;
    public bool CollideConnected;
    public FarseerJoint baseJoint;
    protected FSBodyComponent _BodyA;
    protected FSBodyComponent _BodyB;

    IEnumerator Start()
    {
        yield return new WaitForEndOfFrame();
        InitJoint();
    }

    public virtual void InitJoint()
    {
        if (ComponentB == null)
        {
            ComponentB = gameObject;
        }
        _BodyA = ComponentA != null ? ComponentA.GetComponent<FSBodyComponent>() : null;
        _BodyB = ComponentB.GetComponent<FSBodyComponent>();
    }

    public virtual void RemoveJoint()
    {
        if (baseJoint != null && FSWorldComponent.PhysicsWorld != null)
        {
            FSWorldComponent.PhysicsWorld.RemoveJoint(baseJoint);
        }
        baseJoint = null;
    }

    public virtual void Update()
    {
    }

    public virtual void OnDrawGizmos()
    {
    }

    protected bool Ready
    {
        get { return _BodyA != null && _BodyB != null; }
    }
}

// Body B turns around a world anchor (an anchor object, else body B's origin), driven by its
// motor within its limits (degrees).
public class FSRevoluteJointComponent : FSJointComponent
{
    public RevoluteJoint joint;
    public GameObject anchor;
    public bool enableLimit;
    public float lowerLimit;
    public float upperLimit;
    public bool MotorEnabled;
    public float MotorSpeed;
    public float maxMotorTorque = 1000f;

    public override void InitJoint()
    {
        base.InitJoint();
        if (!Ready)
        {
            return;
        }
        Vector3 point = anchor != null ? anchor.transform.position : _BodyB.transform.position;
        joint = JointFactory.CreateRevoluteJoint(FSWorldComponent.PhysicsWorld, _BodyA.PhysicsBody, _BodyB.PhysicsBody, point.Vector3ToFVector2());
        joint.CollideConnected = CollideConnected;
        joint.LimitEnabled = enableLimit;
        joint.SetLimits(lowerLimit * Mathf.Deg2Rad, upperLimit * Mathf.Deg2Rad);
        joint.MaxMotorTorque = maxMotorTorque;
        joint.MotorEnabled = MotorEnabled;
        joint.MotorSpeed = MotorSpeed;
        baseJoint = joint;
    }

    public void SetMotorSpeed(float newSpeed)
    {
        MotorSpeed = newSpeed;
        if (joint != null)
        {
            joint.MotorSpeed = newSpeed;
        }
    }
}

// Body B keeps its distance to body A's anchor point (a world point, else body A's origin).
public class FSDistanceJointComponent : FSJointComponent
{
    public DistanceJoint joint;

    public override void InitJoint()
    {
        base.InitJoint();
        if (!Ready)
        {
            return;
        }
        joint = JointFactory.CreateDistanceJoint(FSWorldComponent.PhysicsWorld, _BodyA.PhysicsBody, _BodyB.PhysicsBody);
        joint.CollideConnected = CollideConnected;
        baseJoint = joint;
    }
}

// Two bodies hang from two ground anchors; one goes down as the other goes up.
public class FSPulleyJointComponent : FSJointComponent
{
    public PulleyJoint joint;
    public Transform GroundAnchorA;
    public Transform GroundAnchorB;
    public float ratio = 1f;

    public override void InitJoint()
    {
        base.InitJoint();
        if (!Ready || GroundAnchorA == null || GroundAnchorB == null)
        {
            return;
        }
        joint = JointFactory.CreatePulleyJoint(FSWorldComponent.PhysicsWorld, _BodyA.PhysicsBody, _BodyB.PhysicsBody,
            GroundAnchorA.position.Vector3ToFVector2(), GroundAnchorB.position.Vector3ToFVector2(), ratio);
        joint.CollideConnected = CollideConnected;
        baseJoint = joint;
    }
}
