// Drives the game the way the host starts it: scenes built by the host's code, frames run by the
// engine stand-in.
using System;
using System.IO;
using Host;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    public static class Play
    {
        static bool registered;

        public static void Fresh()
        {
            Engine.Reset();
            if (!registered)
            {
                registered = true;
                Art.Register();
                Prefabs.Register();
                Scenes.Register();
            }
        }

        public static void Frames(int count)
        {
            for (int i = 0; i < count; i++)
            {
                Engine.Frame();
            }
        }

        public static bool Until(Func<bool> done, int maxFrames)
        {
            for (int i = 0; i < maxFrames && !done(); i++)
            {
                Engine.Frame();
            }
            return done();
        }

        // From the start to the menu; the package check refuses on its first frame there.
        public static void ToMenu()
        {
            Fresh();
            Engine.LoadScene(Scenes.Loading);
            Assert.True(Until(() => Application.loadedLevelName == Scenes.Main, 60 * 10));
            Frames(2);
        }

        public static T Find<T>() where T : UnityEngine.Object
        {
            UnityEngine.Object[] found = Resources.FindObjectsOfTypeAll(typeof(T));
            return found.Length > 0 ? (T)found[0] : null;
        }

        // A key held for one frame.
        public static void Press(KeyCode key)
        {
            Input.SetKey(key, true);
            Engine.Frame();
            Input.SetKey(key, false);
        }

        // What the game writes to standard output while the action runs.
        public static string Output(Action action)
        {
            TextWriter was = Console.Out;
            StringWriter output = new StringWriter();
            Console.SetOut(output);
            try
            {
                action();
            }
            finally
            {
                Console.SetOut(was);
            }
            return output.ToString();
        }
    }
}
