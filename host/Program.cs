// The start: registers the scenes and the placeholder assets, loads the loading screen and runs
// frames until the game quits, or until the frame cap so that the run always ends. It writes what
// a player would see change: the loading bar, the scene, its sprites set.
using UnityEngine;

namespace Host
{
    public static class Program
    {
        public const int FrameCap = 60 * 60 * 5;

        public static int Main(string[] args)
        {
            Start();
            int frames = 0;
            float bar = -1f;
            string scene = null;
            bool drawn = false;
            while (frames < FrameCap && Engine.Run(1) == 1)
            {
                frames++;
                ResourceManager resources = ResourceManager.Instance;
                if (resources != null && resources.progressBar != null && resources.progressBar.Value != bar)
                {
                    bar = resources.progressBar.Value;
                    Debug.Log("Host: loading bar at " + Mathf.RoundToInt(bar * 100) + "%");
                }
                if (Application.loadedLevelName != scene)
                {
                    scene = Application.loadedLevelName;
                    drawn = false;
                    Debug.Log("Host: scene " + scene + " loaded");
                }
                if (!drawn && scene != Scenes.Loading && AllRendered())
                {
                    drawn = true;
                    Debug.Log("Host: scene " + scene + " has its sprites set");
                }
            }
            Debug.Log("Host: " + frames + " frames, " + (Engine.quitRequested ? "the game quit" : "frame cap reached"));
            return 0;
        }

        public static void Start()
        {
            Register();
            Engine.LoadScene(Scenes.Loading);
        }

        public static void Register()
        {
            Art.Register();
            Prefabs.Register();
            Scenes.Register();
        }

        static bool AllRendered()
        {
            foreach (Object observer in Resources.FindObjectsOfTypeAll(typeof(BaseObserver)))
            {
                if (!((BaseObserver)observer).isRendered)
                {
                    return false;
                }
            }
            return true;
        }
    }
}
