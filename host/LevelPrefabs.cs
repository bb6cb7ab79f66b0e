// The level's core prefabs: ground and river pieces (art only, the level builds their bodies),
// the two players, their doors and diamonds, and the text guide.
using Quarafen.Game.Model;
using UnityEngine;

namespace Host
{
    public static partial class Prefabs
    {
        /// <summary>
        /// The name is built inside the loop body so that each lambda captures its own string. If a
        /// lambda read piece, the for loop's single variable, every river prefab would see 4 once
        /// the loop had ended.
        /// </summary>
        static void RegisterLevel()
        {
            foreach (string square in new[] { "Square_(1)", "Square_(-1)", "Square_(-2)", "Square_(-3)", "Square_(-4)" })
            {
                string name = square;
                // Each ground prefab has a sprite with the same name as the prefab itself.
                Resources.Register("Prefab/" + name, () => Sprited(name, "GameCollection", name));
            }
            foreach (string river in new[] { "FireRiver", "WaterRiver", "BlackRiver" })
            {
                for (int piece = 1; piece <= 3; piece++)
                {
                    // For example, "FireRiver" and piece 2 give "FireRiver02", which serves as
                    // both the path suffix and the sprite name; the two loops make nine river
                    // prefabs.
                    string name = river + "0" + piece;
                    Resources.Register("Prefab/" + name, () => Sprited(name, "GameCollection", name));
                }
            }
            // The two players differ only in name and sprite collection.
            Resources.Register("Prefab/FireBoyNew", () => PlayerPrefab("FireBoyNew", "PlayerCollection"));
            Resources.Register("Prefab/WaterGirlNew", () => PlayerPrefab("WaterGirlNew", "Player2Collection"));
            // The second argument names the door's starting clip, which must be one of the clip
            // names that Art puts into the animation library.
            Resources.Register("Prefab/FireDoor", () => Door<FireDoor>("FireDoor", "Fire_Door_Close"));
            Resources.Register("Prefab/WaterDoor", () => Door<WaterDoor>("WaterDoor", "Water_Door_Close"));
            Resources.Register("Prefab/BlueDiamond", () => Diamond<BlueDiamond>("BlueDiamond"));
            Resources.Register("Prefab/RedDiamond", () => Diamond<RedDiamond>("RedDiamond"));
            // The guide is a bare object whose text observer starts empty.
            Resources.Register("Prefab/TextGuide", () =>
            {
                GameObject guide = new GameObject("TextGuide");
                Scenes.Text(guide, "");
                return guide;
            });
        }

        /// <summary>
        /// Adds a shape of the given size and returns it, so callers can place it through
        /// shape.transform; the mechanism builders use it too.
        /// </summary>
        public static FSShapeComponent Box(GameObject go, float width, float height)
        {
            FSShapeComponent shape = go.AddComponent<FSShapeComponent>();
            shape.Size = new Vector2(width, height);
            return shape;
        }

        /// <summary>
        /// Adds the model component and sets the body type and sensor flag it starts with, then
        /// returns the model so its other fields can be filled.
        /// </summary>
        static T Body<T>(GameObject go, FarseerPhysics.Dynamics.BodyType type, bool sensor) where T : BaseObject
        {
            T model = go.AddComponent<T>();
            model.initBodyType = type;
            model.isSensor = sensor;
            return model;
        }

        /// <summary>
        /// The observer plays the named clip from the single Art.Animations library, using the
        /// given sprite collection.
        /// </summary>
        static AnimatorObserver Animated(GameObject go, string collection, string clip)
        {
            AnimatorObserver observer = go.AddComponent<AnimatorObserver>();
            observer.collectionName = collection;
            observer.sortingName = "Default";
            observer.animationLib = Art.Animations;
            observer.animationName = clip;
            return observer;
        }

        /// <summary>
        /// A dynamic, solid body of 0.8 by 1.2. Index i in holderMc and headerMc belongs to the
        /// same pose, and legsMc is left as an empty array rather than null.
        /// </summary>
        static GameObject PlayerPrefab(string name, string collection)
        {
            GameObject go = new GameObject(name);
            Box(go, 0.8f, 1.2f);
            Player player = Body<Player>(go, FarseerPhysics.Dynamics.BodyType.Dynamic, false);
            player.holderMc = new GameObject[5];
            player.headerMc = new GameObject[5];
            player.legsMc = new GameObject[0];
            // This order fixes the indices: for example, index 4 is Walk, with the sprite "Walk"
            // on the pose and "Walk_head" on its Head child.
            string[] poses = { "Idle", "Fall", "Rise", "Fly", "Walk" };
            for (int i = 0; i < poses.Length; i++)
            {
                player.holderMc[i] = Sprited(poses[i], collection, poses[i]);
                player.holderMc[i].transform.parent = go.transform;
                player.headerMc[i] = Scenes.Child(player.holderMc[i], "Head");
                Scenes.Sprite(player.headerMc[i], collection, poses[i] + "_head");
            }
            // The Dead child plays the "Dead" clip, and the indicator child shows the indicator
            // sprite from the player's own collection.
            player.deadMc = Scenes.Child(go, "Dead");
            Animated(player.deadMc, collection, "Dead");
            player.indicatorMc = Sprited("Indicator", collection, "indicator");
            player.indicatorMc.transform.parent = go.transform;
            return go;
        }

        /// <summary>
        /// A static sensor whose shape sits on an Area child 1.2 high by 1.8, raised by 0.9, so
        /// that its bottom edge meets the door's origin (0.9 - 1.8 / 2 = 0).
        /// </summary>
        static GameObject Door<T>(string name, string clip) where T : BaseObject
        {
            GameObject go = new GameObject(name);
            Body<T>(go, FarseerPhysics.Dynamics.BodyType.Static, true);
            Box(Scenes.Child(go, "Area"), 1.2f, 1.8f).transform.localPosition = new Vector3(0, 0.9f, 0);
            Animated(go, "GameCollection", clip);
            GameObject exit = Scenes.Child(go, "Exit");
            Animated(exit, "GameCollection", "Exit");
            GameObject error = Sprited("Error", "GameCollection", "door_error");
            error.transform.parent = go.transform;
            // Reflection is used because T is known here only as BaseObject. Both door types need
            // public fields with exactly these names; otherwise GetField returns null and SetValue
            // throws.
            typeof(T).GetField("exitRef").SetValue(go.GetComponent<T>(), exit);
            typeof(T).GetField("errorRef").SetValue(go.GetComponent<T>(), error);
            return go;
        }

        /// <summary>
        /// A static 0.8-square sensor whose sprite child uses the diamond's own name, and whose
        /// spriteRef is set by reflection like the door's fields.
        /// </summary>
        static GameObject Diamond<T>(string name) where T : BaseObject
        {
            GameObject go = new GameObject(name);
            Box(go, 0.8f, 0.8f);
            T diamond = Body<T>(go, FarseerPhysics.Dynamics.BodyType.Static, true);
            GameObject sprite = Sprited("Sprite", "GameCollection", name);
            sprite.transform.parent = go.transform;
            typeof(T).GetField("spriteRef").SetValue(diamond, sprite);
            return go;
        }
    }
}
