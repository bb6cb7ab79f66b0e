// The scenes, built in code the way the editor lays them out, with only the objects and
// inspector values the scripts look up or bind.
using System.Collections.Generic;
using System.Reflection;
using Quarafen.Game.Manager;
using UnityEngine;

namespace Host
{
    public static partial class Scenes
    {
        /// <summary>
        /// The scene names serve as keys for Engine.AddScene, and Program compares them with
        /// Application.loadedLevelName.
        /// </summary>
        public const string Loading = "Loading";
        public const string Main = "Main";

        /// <summary>
        /// Pairs each scene name with the builder that lays it out; the Level name and builder are
        /// declared with the Level scene.
        /// </summary>
        public static void Register()
        {
            Engine.AddScene(Loading, BuildLoading);
            Engine.AddScene(Main, BuildMain);
            Engine.AddScene(Level, BuildLevel);
        }

        /// <summary>
        /// Creates a new named object and parents it to the given object.
        /// </summary>
        public static GameObject Child(GameObject parent, string name)
        {
            GameObject child = new GameObject(name);
            child.transform.parent = parent.transform;
            return child;
        }

        /// <summary>
        /// The object's name and tag are the same string, so a lookup by tag finds it. It sits at z
        /// = -10 and has a plain Camera component.
        /// </summary>
        static GameObject Camera(string tag)
        {
            GameObject camera = new GameObject(tag);
            camera.tag = tag;
            camera.transform.position = new Vector3(0, 0, -10);
            camera.AddComponent<UnityEngine.Camera>();
            return camera;
        }

        /// <summary>
        /// Lays out the loading screen: a plain main camera, a resource manager holding its loading
        /// camera and progress bar, and the ads, sound and initializer objects.
        /// </summary>
        static void BuildLoading()
        {
            Camera("MainCamera");

            GameObject manager = new GameObject("ResourceManager");
            ResourceManager resources = manager.AddComponent<ResourceManager>();
            resources.DontDestroy = true;
            Child(manager, "LoadingCamera").AddComponent<UnityEngine.Camera>().tag = "LoadingCamera";
            // Program reads this bar's Value each frame and logs every change.
            resources.progressBar = Child(manager, "ProgressBar").AddComponent<tk2dUIProgressBar>();

            new GameObject("AdsManager").AddComponent<AdsManager>();
            SoundPool pool = new GameObject("SoundPool").AddComponent<SoundPool>();
            // Every public AudioClip field of SoundPool gets a silent clip named after the field,
            // and other field types are skipped. Fields whose names start with "music" get 60 s
            // clips and the rest 1 s; through Art.Clip, a 60 s clip at 44100 Hz holds 2,646,000
            // samples.
            foreach (FieldInfo field in typeof(SoundPool).GetFields())
            {
                if (field.FieldType == typeof(AudioClip))
                {
                    field.SetValue(pool, Art.Clip(field.Name, field.Name.StartsWith("music") ? 60f : 1f));
                }
            }
            new GameObject("SoundKit").AddComponent<SoundKit>();
            new GameObject("LoadingInitialize").AddComponent<LoadingInitialize>();
        }

        /// <summary>
        /// Lays out the main menu: a tk2d camera, items that move between two positions, a hidden
        /// level holder, and a checker that watches the item sprites.
        /// </summary>
        static void BuildMain()
        {
            Camera("MainCamera").AddComponent<tk2dCamera>();
            // Collects the SpriteObserver of each MenuItem. The six calls below fill it before
            // RenderingChecker gets it, so bundleCount comes out as 6.
            List<BaseObserver> sprites = new List<BaseObserver>();

            MainInitialize menu = new GameObject("MainInitialize").AddComponent<MainInitialize>();
            menu.List = new List<MainInOutAnimation>
            {
                MenuItem("Title", new Vector3(0, 5, 0), new Vector3(0, 15, 0), sprites),
                MenuItem("Play", new Vector3(0, -2, 0), new Vector3(0, -15, 0), sprites),
                MenuItem("Rate", new Vector3(-12, -7, 0), new Vector3(-25, -7, 0), sprites),
                MenuItem("Speaker", new Vector3(12, -7, 0), new Vector3(25, -7, 0), sprites)
            };
            // Index 3 is the Speaker item, so the toggle goes on that object.
            menu.speakerTog = menu.List[3].gameObject.AddComponent<tk2dUIToggleButton>();
            // The arrows wait off screen and slide in when there is a page to go to.
            menu.backPage = MenuItem("BackPage", new Vector3(-25, 0, 0), new Vector3(-15, 0, 0), sprites);
            menu.nextPage = MenuItem("NextPage", new Vector3(25, 0, 0), new Vector3(15, 0, 0), sprites);

            // The holder is lowered by 0.8, places its buttons 5 apart and starts inactive. The
            // prefab paths it loads are registered in Prefabs.Register, which Program.Register
            // runs before Scenes.Register.
            GameObject holder = new GameObject("LevelHolder");
            holder.transform.localPosition = new Vector3(0, -0.8f, 0);
            MainArrangeLevel levels = holder.AddComponent<MainArrangeLevel>();
            levels.distance = 5f;
            levels.activeButtonList = new List<GameObject>();
            // The indicator holder is a separate object that starts hidden.
            levels.holderIndicator = new GameObject("Indicator");
            levels.holderIndicator.SetActive(false);
            levels.prefabButtonActive = Resources.Load<GameObject>("Prefab/Menu/LevelButton");
            levels.prefabButtonDeactive = Resources.Load<GameObject>("Prefab/Menu/LockedButton");
            levels.prefabCommingSoon = Resources.Load<GameObject>("Prefab/Menu/CommingSoon");
            levels.prefabCircle1 = Resources.Load<GameObject>("Prefab/Menu/Dot");
            levels.prefabCircle2 = Resources.Load<GameObject>("Prefab/Menu/DotCurrent");
            holder.SetActive(false);
            menu.levelHolder = levels;

            RenderingChecker checker = new GameObject("RenderingChecker").AddComponent<RenderingChecker>();
            checker.observers = sprites;
            checker.bundleCount = sprites.Count;
        }

        /// <summary>
        /// Places the item at its starting position and gives it a MainCollection sprite with the
        /// item's own name. Its observer goes into the shared list, and the target position goes on
        /// its MainInOutAnimation.
        /// </summary>
        static MainInOutAnimation MenuItem(string name, Vector3 position, Vector3 destination, List<BaseObserver> sprites)
        {
            GameObject item = new GameObject(name);
            item.transform.position = position;
            sprites.Add(Sprite(item, "MainCollection", name));
            MainInOutAnimation move = item.AddComponent<MainInOutAnimation>();
            move.destinationPosition = destination;
            return move;
        }

        /// <summary>
        /// Binds the object to a sprite by collection and sprite name on the Default sorting layer,
        /// and returns the observer so callers can collect it.
        /// </summary>
        public static SpriteObserver Sprite(GameObject go, string collection, string sprite)
        {
            SpriteObserver observer = go.AddComponent<SpriteObserver>();
            observer.collectionName = collection;
            observer.spriteName = sprite;
            observer.sortingName = "Default";
            return observer;
        }

        /// <summary>
        /// The text always uses FontCollection and the Art.Font font, and starts with the given
        /// string.
        /// </summary>
        public static TextMeshObserver Text(GameObject go, string text)
        {
            TextMeshObserver observer = go.AddComponent<TextMeshObserver>();
            observer.collectionName = "FontCollection";
            observer.fontName = Art.Font;
            observer.sortingName = "Default";
            observer.text = text;
            return observer;
        }
    }
}
