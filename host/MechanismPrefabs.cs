// The level's mechanisms: buttons (levers, pushers, light pushers, mirrors) and objects (platforms,
// sliders, beamers, boxes, wind makers, roman block, ball, hanging platform, pulley). Each is a blank
// placeholder with its model class, body shape, joint and the children its fields point at; one
// builder per family makes the six colours.
using System;
using FarseerPhysics.Dynamics;
using Quarafen.Game.Model;
using UnityEngine;

namespace Host
{
    public static partial class Prefabs
    {
        static void RegisterMechanisms()
        {
            for (int colour = 1; colour <= 6; colour++)
            {
                string suffix = "_0" + colour;
                Family("Lever" + suffix, LeverPrefab);
                Family("Pusher" + suffix, PusherPrefab);
                Family("LightPusher" + suffix, LightPusherPrefab);
                Family("MirrorInfinite" + suffix, MirrorInfinitePrefab);
                Family("RotMirror" + suffix, RotMirrorPrefab);
                Family("Slider" + suffix, SliderPrefab);
                Family("LightBeamer" + suffix, BeamerPrefab);
                Family("UpDownPlatform" + suffix, PlatformPrefab);
            }
            Family("MovingMirror", MovingMirrorPrefab);
            Family("MovingBox2", name => BoxPrefab(name, 1.2f));
            Family("MovingBox3", name => BoxPrefab(name, 2.4f));
            Family("WindMaker_01", WindMakerPrefab);
            Family("WindMaker_05", WindMakerPrefab);
            Family("Roman", RomanPrefab);
            Family("Ball", BallPrefab);
            Family("HangingPlatform", HangingPlatformPrefab);
            Family("Pulley", PulleyPrefab);
        }

        static void Family(string name, Func<string, GameObject> builder)
        {
            Resources.Register("Prefab/" + name, () => builder(name));
        }

        static GameObject SpriteChild(GameObject parent, string name, string sprite)
        {
            GameObject child = Sprited(name, "GameCollection", sprite);
            child.transform.parent = parent.transform;
            return child;
        }

        // The stick turns on a pin 0.1 cell into the floor; its motor tips it to a side.
        static GameObject LeverPrefab(string name)
        {
            GameObject go = Sprited(name, "GameCollection", name + "_base");
            GameObject stick = Scenes.Child(go, "Lever");
            Lever lever = stick.AddComponent<Lever>();
            Box(Scenes.Child(stick, "Handle"), 0.25f, 1.2f).transform.localPosition = new Vector3(0f, 0.6f, 0f);
            lever.OnRef = SpriteChild(stick, "On", name + "_on");
            lever.OffRef = SpriteChild(stick, "Off", name + "_off");
            lever.joint = stick.AddComponent<FSRevoluteJointComponent>();
            lever.joint.enableLimit = true;
            lever.joint.lowerLimit = -35f;
            lever.joint.upperLimit = 35f;
            // Weak enough for a walking player (17 N) to push it over.
            lever.joint.maxMotorTorque = 5f;
            return go;
        }

        // A plate held up by its motor; a player's weight (9.4 N) is more than the motor gives.
        static GameObject PusherPrefab(string name)
        {
            GameObject go = Sprited(name, "GameCollection", name);
            Pusher pusher = go.AddComponent<Pusher>();
            Box(go, 1.2f, 0.2f);
            pusher.joint = go.AddComponent<FSPrismaticJointComponent>();
            pusher.joint.useWorldAxis = true;
            pusher.joint.worldAxis = new Vector2(0f, 1f);
            pusher.joint.enableLimit = true;
            pusher.joint.lowerLimit = -0.4f;
            pusher.joint.enableMotor = true;
            pusher.joint.motorSpeed = 2f;
            pusher.joint.maxMotorForce = 5f;
            return go;
        }

        // Light receivers and mirrors are solid, as the beam passes through sensors.
        static GameObject LightPusherPrefab(string name)
        {
            GameObject go = Sprited(name, "GameCollection", name);
            Body<LightPusher>(go, BodyType.Static, false);
            Box(go, 1.2f, 0.4f);
            return go;
        }

        static GameObject MirrorInfinitePrefab(string name)
        {
            GameObject go = Sprited(name, "GameCollection", name);
            MirrorInfinite mirror = go.AddComponent<MirrorInfinite>();
            Box(go, 1.4f, 0.1f);
            mirror.joint = go.AddComponent<FSRevoluteJointComponent>();
            return go;
        }

        static GameObject RotMirrorPrefab(string name)
        {
            GameObject go = Sprited(name, "GameCollection", name);
            RotMirror mirror = Body<RotMirror>(go, BodyType.Static, false);
            Box(go, 1.4f, 0.1f);
            mirror.onState = SpriteChild(go, "On", name + "_on");
            mirror.offState = SpriteChild(go, "Off", name + "_off");
            return go;
        }

        // The slider runs along a track; pushed from the right it moves left (its axis), turning
        // the mirror it is linked to by up to a quarter turn each way.
        static GameObject SliderPrefab(string name)
        {
            GameObject go = Sprited(name, "GameCollection", name + "_track");
            GameObject knob = SpriteChild(go, "Slider", name);
            MirrorSlider slider = knob.AddComponent<MirrorSlider>();
            Box(Scenes.Child(knob, "Shape"), 1f, 0.8f).transform.localPosition = new Vector3(0f, 0.45f, 0f);
            slider.length = 3f;
            slider.sliderJoint = knob.AddComponent<FSPrismaticJointComponent>();
            slider.sliderJoint.useWorldAxis = true;
            slider.sliderJoint.worldAxis = new Vector2(-1f, 0f);
            slider.sliderJoint.enableMotor = true;
            slider.sliderJoint.maxMotorForce = 50f;
            return go;
        }

        static GameObject BeamerPrefab(string name)
        {
            GameObject go = Sprited(name, "GameCollection", name);
            // The editor gives a public array an empty one, and an empty button_ref keeps it.
            Body<LightBeamer>(go, BodyType.Static, false).buttonRef = new Button[0];
            Box(go, 0.6f, 0.6f);
            return go;
        }

        // A slab whose height the level scales to the data's size; the joint's axis and limits
        // come from Platform.Setting.
        static GameObject PlatformPrefab(string name)
        {
            GameObject go = new GameObject(name);
            Platform platform = go.AddComponent<Platform>();
            Box(go, 3f, 1f);
            platform.onState = SpriteChild(go, "On", name + "_on");
            platform.offState = SpriteChild(go, "Off", name + "_off");
            platform.joint = go.AddComponent<FSPrismaticJointComponent>();
            return go;
        }

        // A wedge standing on its origin, its long side facing up and right.
        static GameObject MovingMirrorPrefab(string name)
        {
            GameObject go = Sprited(name, "GameCollection", name);
            go.AddComponent<MirrorMoving>();
            FSShapeComponent shape = go.AddComponent<FSShapeComponent>();
            shape.ShapeType = FSShapeType.Polygon;
            shape.Points = new[] { new Vector2(-0.6f, 0f), new Vector2(0.6f, 0f), new Vector2(-0.6f, 1.2f) };
            return go;
        }

        static GameObject BoxPrefab(string name, float width)
        {
            GameObject go = Sprited(name, "GameCollection", name);
            go.AddComponent<MovingBox>();
            Box(Scenes.Child(go, "Shape"), width, 1.2f).transform.localPosition = new Vector3(0f, 0.6f, 0f);
            return go;
        }

        static GameObject WindMakerPrefab(string name)
        {
            GameObject go = new GameObject(name);
            WindMaker wind = Body<WindMaker>(go, BodyType.Static, true);
            Box(go, 1.4f, 0.3f);
            Animated(go, "GameCollection", "Wind");
            wind.windRef = SpriteChild(go, "Wind", "wind");
            wind.windHeadRef = SpriteChild(go, "WindHead", "wind_head");
            return go;
        }

        static GameObject RomanPrefab(string name)
        {
            GameObject go = new GameObject(name);
            GameObject block = SpriteChild(go, "Roman", name);
            block.AddComponent<Roman>();
            Box(block, 0.8f, 2.4f);
            return go;
        }

        static GameObject BallPrefab(string name)
        {
            GameObject go = Sprited(name, "GameCollection", name);
            go.AddComponent<BaseObject>();
            FSShapeComponent shape = go.AddComponent<FSShapeComponent>();
            shape.ShapeType = FSShapeType.Circle;
            shape.Radius = 0.5f;
            return go;
        }

        // The platform hangs from its anchor by a rod and a rope; the anchor and the rope sprite
        // are its siblings, so that scaling the platform leaves them alone.
        static GameObject HangingPlatformPrefab(string name)
        {
            GameObject go = new GameObject(name);
            GameObject slab = SpriteChild(go, "Platform", name);
            HangingPlatform platform = slab.AddComponent<HangingPlatform>();
            Box(slab, 4f, 0.4f);
            platform.anchor = SpriteChild(go, "Anchor", "anchor");
            platform.rope = SpriteChild(go, "Rope", "rope");
            platform.distanceJoint = slab.AddComponent<FSDistanceJointComponent>();
            platform.distanceJoint.ComponentA = platform.anchor;
            FSRopeComponent rope = slab.AddComponent<FSRopeComponent>();
            rope.ComponentA = platform.anchor;
            rope.needDraw = true;
            return go;
        }

        static GameObject PulleyPrefab(string name)
        {
            GameObject go = new GameObject(name);
            Pulley pulley = go.AddComponent<Pulley>();
            pulley.anchor1 = SpriteChild(go, "Anchor1", "pulley_wheel");
            pulley.anchor2 = SpriteChild(go, "Anchor2", "pulley_wheel");
            pulley.body1 = SpriteChild(go, "Body1", "pulley_box");
            Box(pulley.body1, 1f, 1f);
            pulley.body2 = SpriteChild(go, "Body2", "pulley_box");
            Box(pulley.body2, 1f, 1f);
            pulley.joint = go.AddComponent<FSPulleyJointComponent>();
            return go;
        }
    }
}
