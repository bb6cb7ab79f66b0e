// The prefabs, blank placeholders carrying the components the scripts look up, registered under
// the paths they are loaded from.
using UnityEngine;

namespace Host
{
    public static partial class Prefabs
    {
        /// <summary>
        /// Each call registers a builder under its path rather than a built object. The menu
        /// prefabs come first, then the level and mechanism prefabs.
        /// </summary>
        public static void Register()
        {
            Resources.Register("Prefab/Menu/LevelButton", () =>
            {
                GameObject button = Sprited("LevelButton", "MainCollection", "level_button");
                button.AddComponent<MainLevelClick>();
                // The level button's label starts as "1".
                Scenes.Text(Scenes.Child(button, "Label"), "1");
                return button;
            });
            Resources.Register("Prefab/Menu/LockedButton", () => Sprited("LockedButton", "MainCollection", "level_locked"));
            Resources.Register("Prefab/Menu/CommingSoon", () => Sprited("CommingSoon", "MainCollection", "comming_soon"));
            Resources.Register("Prefab/Menu/Dot", () => Sprited("Dot", "MainCollection", "dot"));
            Resources.Register("Prefab/Menu/DotCurrent", () => Sprited("DotCurrent", "MainCollection", "dot_current"));
            RegisterLevel();
            RegisterMechanisms();
        }

        /// <summary>
        /// Creates a named object with a SpriteObserver for the given collection and sprite; most
        /// prefab builders start from it and add their components.
        /// </summary>
        static GameObject Sprited(string name, string collection, string sprite)
        {
            GameObject go = new GameObject(name);
            Scenes.Sprite(go, collection, sprite);
            return go;
        }
    }
}
