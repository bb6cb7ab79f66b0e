// Drives the game the way the host starts it: scenes built by the host's code, frames run by the
// engine stand-in.
using System;
using System.Collections.Generic;
using System.IO;
using Host;
using Microsoft.Xna.Framework;
using Quarafen.Game.Model;
using Quarafen.Game.Transition;
using Quarafen.Game.Level;
using Quarafen.Game.Manager;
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
                Program.Register();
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
            Assert.True(Until(() => TransitionKit.instance.transitionKitCamera == null, 120));
        }

        public static T Find<T>() where T : UnityEngine.Object
        {
            UnityEngine.Object[] found = Resources.FindObjectsOfTypeAll(typeof(T));
            return found.Length > 0 ? (T)found[0] : null;
        }

        // A tap on a UI button: its message is sent during the next frame's updates, as the UI does.
        public static void Tap(Component target, string message, object value = null)
        {
            if (finger == null)
            {
                finger = new GameObject("Finger").AddComponent<Finger>();
            }
            finger.taps.Add(() =>
            {
                if (value == null) target.SendMessage(message); else target.SendMessage(message, value);
            });
            Engine.Frame();
        }

        static Finger finger;

        class Finger : MonoBehaviour
        {
            public readonly List<Action> taps = new List<Action>();

            void Update()
            {
                foreach (Action tap in taps.ToArray())
                {
                    tap();
                }
                taps.Clear();
            }
        }

        // A key held for one frame.
        public static void Press(KeyCode key)
        {
            Input.SetKey(key, true);
            Engine.Frame();
            Input.SetKey(key, false);
        }

        // Behind the check: the Level scene built for a level (1-based) and its map drawn.
        public static LevelBase ToLevel(int number)
        {
            ToMenu();
            GameConfig.currentLevelId = number - 1;
            Engine.LoadScene(Scenes.Level);
            Assert.True(Until(() => LevelBase.Instance != null && LevelBase.Instance.waterDoor != null, 60));
            Frames(5);
            return LevelBase.Instance;
        }

        public static void Put(Player player, float x, float y)
        {
            player.fsBody.PhysicsBody.SetTransform(new FVector2(x, y), 0f);
            player.fsBody.PhysicsBody.LinearVelocity = FVector2.Zero;
            Frames(1);
        }

        public static string Text(GameObject label)
        {
            return label.GetComponent<tk2dTextMesh>().text;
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
