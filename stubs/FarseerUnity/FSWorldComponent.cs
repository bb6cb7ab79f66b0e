// A stand-in for the Farseer Unity wrapper's world component: makes the physics world in Awake and
// steps it every Update with the frame's time.
using FarseerPhysics.Dynamics;
using Microsoft.Xna.Framework;
using UnityEngine;

public class FSWorldComponent : MonoBehaviour
{
    public static World PhysicsWorld;

    public Vector2 Gravity = new Vector2(0f, -9.8f);

    void Awake()
    {
        PhysicsWorld = new World(new FVector2(Gravity.x, Gravity.y));
    }

    void Update()
    {
        if (Time.deltaTime > 0f)
        {
            PhysicsWorld.Step(Time.deltaTime);
        }
    }
}
