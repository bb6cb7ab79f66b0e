/*
 * Runs the game's components through the engine host frame by frame and checks what they leave
 * behind. It covers the sprite, text and animation observers fed from the resource cache, the
 * rendering checker that gates the next scene, cache loading, removal and unloading with their
 * progress reports, every scene transition, a Farseer water area, the touch button and stick,
 * native-call logging and the demo components. Each test first puts the host in a known state with
 * Play.ToMenu, Play.Fresh or Play.ToLevel. It then sets fields, advances with Play.Frames or
 * Play.Until, and asserts on components, on log text captured by Play.Output, or on
 * Engine.exceptionCount. Touches are placed with VCTouchController.Touch and lifted with Release,
 * and the controls read them on their next Update.
 */
using System.Collections.Generic;
using Host;
using Microsoft.Xna.Framework;
using Quarafen.Game.Level;
using Quarafen.Game.Transition;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class ComponentTests
    {
        /// <summary>
        /// Makes an observer on a new GameObject and gives it the same collection, sorting layer
        /// "UI", order 3 and red colour. The first test then checks that these values reach the
        /// sprite, the text mesh and their renderers.
        /// </summary>
        static T Add<T>(string name, string collection) where T : BaseObserver
        {
            T observer = new GameObject(name).AddComponent<T>();
            observer.collectionName = collection;
            observer.sortingName = "UI";
            observer.sortingOrder = 3;
            observer.color = Color.red;
            return observer;
        }

        [Fact]
        public void LoadersPutTheirSpriteTextOrAnimationFromTheCache()
        {
            Play.ToMenu();
            SpriteObserver sprite = Add<SpriteObserver>("Sprite", "GameCollection");
            sprite.spriteName = "star";
            SlicedSpriteObserver sliced = Add<SlicedSpriteObserver>("Sliced", "GameCollection");
            sliced.spriteName = "panel";
            // Size, anchor and border are set before any frame runs, so the sliced sprite is built
            // with them on its first pass.
            sliced.dimessions = new Vector2(64, 32);
            sliced.anchor = tk2dBaseSprite.Anchor.MiddleCenter;
            sliced.border = new Vector4(32, 64, 96, 128);
            ClippedSpriteObserver clipped = Add<ClippedSpriteObserver>("Clipped", "GameCollection");
            clipped.clipRect = new Rect(0, 0, 0.5f, 1);
            TextMeshObserver text = Add<TextMeshObserver>("Text", "FontCollection");
            text.fontName = Art.Font;
            text.text = "Hi";
            text.anchor = TextAnchor.MiddleCenter;
            text.maxChars = 10;
            text.lineSpacing = 0.5f;
            text.kerning = true;
            AnimatorObserver animated = Add<AnimatorObserver>("Animated", "GameCollection");
            animated.animationLib = Art.Animations;
            animated.animationName = "Wind";
            animated.isPlay = true;

            // One frame is enough for every observer to put its sprite, text or animation in place
            // from the cache.
            Play.Frames(1);

            tk2dSprite plain = sprite.GetComponent<tk2dSprite>();
            Assert.Equal("star", plain.CurrentSprite.name);
            Assert.Equal(Color.red, plain.color);
            Assert.Equal("UI", plain.renderer.sortingLayerName);
            Assert.Equal(3, plain.renderer.sortingOrder);
            tk2dSlicedSprite slices = sliced.GetComponent<tk2dSlicedSprite>();
            Assert.Equal(new Vector2(64, 32), slices.dimensions);
            Assert.Equal(tk2dBaseSprite.Anchor.MiddleCenter, slices.anchor);
            // The expected values are the border in texels times the texel size of 1/32 that every
            // sprite definition has here. For example, 32 / 32 = 1 and 128 / 32 = 4.
            Assert.Equal(new[] { 1f, 2f, 3f, 4f }, new[] { slices.borderLeft, slices.borderRight, slices.borderTop, slices.borderBottom });
            // The clip rect asked for half the width, 0 to 0.5, so the clipped sprite must report
            // a width of 0.5.
            Assert.Equal(0.5f, clipped.GetComponent<tk2dClippedSprite>().ClipRect.width);
            tk2dTextMesh mesh = text.GetComponent<tk2dTextMesh>();
            Assert.Equal("Hi", mesh.text);
            Assert.NotNull(mesh.font);
            Assert.Equal(TextAnchor.MiddleCenter, mesh.anchor);
            Assert.Equal(10, mesh.maxChars);
            Assert.Equal(0.5f, mesh.LineSpacing);
            Assert.True(mesh.kerning);
            Assert.Equal("UI", mesh.renderer.sortingLayerName);
            Assert.True(animated.GetComponent<tk2dSpriteAnimator>().IsPlaying("Wind"));
            // Every observer must also flag itself as rendered, which is what the rendering
            // checker reads.
            Assert.All(new BaseObserver[] { sprite, sliced, clipped, text, animated }, o => Assert.True(o.isRendered));
            Assert.Equal(0, Engine.exceptionCount);
        }

        [Fact]
        public void TheRenderingCheckerWaitsForTheLastBundleToo()
        {
            Play.ToMenu();
            List<BaseObserver> observers = new List<BaseObserver>();
            for (int i = 0; i < 5; i++)
            {
                // Five observers of the same sprite, handed to the checker in a list that is split
                // into bundles of two.
                observers.Add(Scenes.Sprite(new GameObject("Sprite" + i), "MainCollection", "dot"));
            }
            // The fifth observer sits alone in the last bundle. Its object is inactive, so its
            // components get no Update and it cannot flag itself as rendered.
            observers[4].gameObject.SetActive(false);
            RenderingChecker checker = new GameObject("Checker").AddComponent<RenderingChecker>();
            checker.observers = observers;
            checker.bundleCount = 2;
            // Cleared by hand so that a later true can only come from the checker.
            TransitionKit.instance.readyToNextScene = false;

            // Ten frames with the last bundle unrendered must not be enough to let the next scene
            // go.
            Play.Frames(10);
            Assert.False(TransitionKit.instance.readyToNextScene);

            // Once the fifth object is active again, three frames are allowed for it to render and
            // for the checker to see it.
            observers[4].gameObject.SetActive(true);
            Play.Frames(3);
            Assert.True(TransitionKit.instance.readyToNextScene);

            // Destroying the checker must log that textures were unloaded within one frame.
            UnityEngine.Object.Destroy(checker);
            Assert.Contains("Finish unload textures", Play.Output(() => Play.Frames(1)));
        }

        [Fact]
        public void TheCacheLoadsRemovesAndUnloadsCollections()
        {
            Play.ToMenu();
            ResourceManager cache = ResourceManager.Instance;
            Assert.False(ResourceManager.isShow());
            // The removal takes effect within one frame, and GetCollection then returns null.
            cache.RemoveCollection("GameCollection");
            Play.Frames(1);
            Assert.Null(cache.GetCollection("GameCollection"));

            bool finished = false;
            cache.ClearAllEvent();
            cache.loadedFinish = () => finished = true;
            string output = Play.Output(() =>
            {
                // The job runs as a coroutine on the scene's MainInitialize, with a second
                // argument of 0. Play.Until gives it at most 60 frames to call loadedFinish.
                Play.Find<MainInitialize>().StartCoroutine(cache.LoadingJob(new[] { "MainCollection", "GameCollection" }, 0f));
                Play.Until(() => finished, 60);
            });
            // While loading, the cache is shown and the sound-effect volume has been set to 0.
            Assert.True(ResourceManager.isShow());
            Assert.Equal(0f, SoundKit.instance.soundEffectVolume);
            // MainCollection was already cached and is only reported as existing, while the
            // removed GameCollection is added again.
            Assert.Contains("Exist Collection ---MainCollection", output);
            Assert.Contains("Add Collection ---GameCollection", output);
            Assert.NotNull(cache.GetCollection("GameCollection"));

            // An animator bound to GameCollection makes the removal below also log that
            // animation's removal.
            cache.SetAnimatorSprite(new GameObject("Animated"), "GameCollection", Art.Animations, "Wind");
            output = Play.Output(() =>
            {
                cache.RemoveCollection(new[] { "GameCollection", "FontCollection" });
                cache.UnloadTextures();
            });
            Assert.Null(cache.GetCollection("FontCollection"));
            Assert.Contains("Remove Animation: GameCollection", output);
            // Splitting on the marker gives one more piece than there are matches, so 3 means
            // three UnloadAsset lines.
            Assert.Equal(3, output.Split("UnloadAsset item").Length - 1);
            // A second unload finds nothing left to remove.
            Assert.Contains("needRemove.Count: 0", Play.Output(cache.UnloadTextures));
            cache.Deactive();
            Assert.False(ResourceManager.isShow());
        }

        [Fact]
        public void LoadingReportsEachKeysSliceAndItsProgressThenFinishesOnce()
        {
            Play.ToMenu();
            ResourceManager cache = ResourceManager.Instance;
            List<int> percents = new List<int>();
            int finished = 0;
            cache.ClearAllEvent();
            cache.loadedPercent = p => percents.Add(p);
            cache.loadedFinish = () => finished++;

            // Two keys, one of them unknown to the cache, loaded on the scene's coroutine host.
            Play.Find<MainInitialize>().StartCoroutine(cache.LoadingJob(new[] { "MainCollection", "Missing" }, 0f));
            Play.Frames(10);

            // Two keys share 100 in slices of 50. The first report marks the end of the first
            // key's slice, later reports rise within the second slice, and the last is 100 even
            // though that key is missing.
            Assert.Equal(50, percents[0]);
            Assert.True(percents.Count > 2);
            Assert.Equal(100, percents[percents.Count - 1]);
            for (int i = 1; i < percents.Count; i++)
            {
                Assert.True(percents[i] > percents[i - 1]);
            }
            // loadedFinish fires only once for the job, and the progress bar ends full at 1.
            Assert.Equal(1, finished);
            Assert.Equal(1f, cache.progressBar.Value);

            // Six slices of 100/6 added one by one would fall short of 100.
            Play.Find<MainInitialize>().StartCoroutine(cache.LoadingJobWithAds(new[] { "MainCollection", "A", "B", "C", "D", "E" }, 0f, null, 0f, 0f));
            // The six-key job must still finish within 60 frames, which raises the finish count to
            // 2.
            Play.Frames(60);
            Assert.Equal(2, finished);
        }

        [Fact]
        public void EveryTransitionLoadsItsSceneCapturesItAndPlaysItsProgress()
        {
            Play.ToMenu();
            // One of each transition kind, all leading to the main scene, run one after another
            // from the same menu.
            TransitionKitDelegate[] transitions =
            {
                new CircleOpeningTransition { nextScene = Scenes.Main }, new CrossHatchTransition { nextScene = Scenes.Main },
                new CrossZoomTransition { nextScene = Scenes.Main }, new DirectionalWipeTransition { nextScene = Scenes.Main },
                new DoomScreenTransition { nextScene = Scenes.Main }, new DreamyTransition { nextScene = Scenes.Main },
                new FadeTextureTransition { nextScene = Scenes.Main }, new FadeTextureColorTransition { nextScene = Scenes.Main },
                new FadeTextureFlashTransition { nextScene = Scenes.Main }, new LinearBlurTransition { nextScene = Scenes.Main },
                new FadeColorTransition { nextScene = Scenes.Main }
            };
            foreach (TransitionKitDelegate transition in transitions)
            {
                bool complete = false;
                TransitionKit.instance.onTransitionComplete = () => complete = true;
                MainInitialize before = Play.Find<MainInitialize>();
                TransitionKit.instance.transitionWithDelegate(transition);
                // Read just after the transition starts, so the checks after completion look at
                // the material this transition used.
                Material material = TransitionKit.instance.material;

                Assert.True(Play.Until(() => complete, 300));
                // Takes the shader name from the class name. For example, CircleOpeningTransition
                // gives "Quarafen/Transitions/CircleOpening".
                string name = transition.GetType().Name.Replace("Transition", "");
                Assert.Equal("Quarafen/Transitions/" + name, material.shader.name);
                // A new MainInitialize shows that the scene was loaded again, and the kit's camera
                // must be gone once the transition is done.
                Assert.NotSame(before, Play.Find<MainInitialize>());
                Assert.Null(TransitionKit.instance.transitionKitCamera);
                bool fadeColor = transition is FadeColorTransition;
                // Every transition ends with _Progress at 1 and a captured next-scene texture. The
                // colour fade is the exception: it ends at 0 and has no _NextTex.
                Assert.Equal(fadeColor ? 0f : 1f, material.GetFloat("_Progress"));
                Assert.Equal(fadeColor, material.GetTexture("_NextTex") == null);
            }
            Assert.Equal(0, Engine.exceptionCount);
        }

        [Fact]
        public void ALevelChosenDuringTheMenusRevealStillLoads()
        {
            Play.Fresh();
            Engine.LoadScene(Scenes.Loading);
            // The loading scene moves on to the main scene by itself; up to 600 frames are allowed
            // for that.
            Play.Until(() => Application.loadedLevelName == Scenes.Main, 600);
            Material reveal = TransitionKit.instance.material;
            // Waits until the menu's reveal has started but has not finished, so that the next
            // transition begins in the middle of it.
            Assert.True(Play.Until(() => reveal.GetFloat("_Progress") > 0.1f, 60));

            // Starting a transition to the level while the reveal is still running must load the
            // level and then remove the kit's camera.
            TransitionKit.instance.transitionWithDelegate(new FadeColorTransition { nextScene = Scenes.Level });

            Assert.True(Play.Until(() => Application.loadedLevelName == Scenes.Level, 120));
            Assert.True(Play.Until(() => TransitionKit.instance.transitionKitCamera == null, 120));
            Assert.Equal(0, Engine.exceptionCount);
        }

        [Fact]
        public void AWaterAreaFloatsLightBodiesSinksHeavyOnesAndPullsThemToItsFlowUntilDisabled()
        {
            Play.Fresh();
            new GameObject("World").AddComponent<FSWorldComponent>();
            // A light body of density 0.5 at x = -3 and a heavy one of density 3 at x = 3.
            FarseerPhysics.Dynamics.Body light = Floater(0.5f, -3f);
            FarseerPhysics.Dynamics.Body heavy = Floater(3f, 3f);
            FSWaterComponent water = new GameObject("Water").AddComponent<FSWaterComponent>();
            water.transform.position = new Vector3(30, 0, 0);
            // With the water at x = 30, an area from -10 to 10 around it lies far from both
            // bodies.
            water.StartPoint = new Vector2(-10, -10);
            water.EndPoint = new Vector2(10, 10);

            // Called after each move of the water object, so the area follows its new position.
            water.UpdateNewPosition();
            water.SetVelocity(new FVector2(3, 0));
            Play.Frames(30);
            // Out of the water, the light body gains no sideways speed from the flow of (3, 0).
            Assert.Equal(0f, light.LinearVelocity.X);

            water.transform.position = Vector3.zero;
            water.UpdateNewPosition();
            // Speeds are zeroed after the move so that the next checks measure only what the water
            // adds.
            light.LinearVelocity = heavy.LinearVelocity = FVector2.Zero;
            Play.Frames(30);
            // In the water, the light body is pushed along the flow and upward, and the heavy body
            // sinks.
            Assert.True(light.LinearVelocity.X > 1f);
            Assert.True(light.LinearVelocity.Y > 0f);
            Assert.True(heavy.LinearVelocity.Y < 0f);

            // Once its object is disabled, the water must stop pushing the body along the flow.
            water.gameObject.SetActive(false);
            light.LinearVelocity = FVector2.Zero;
            Play.Frames(10);
            Assert.Equal(0f, light.LinearVelocity.X);
        }

        /// <summary>
        /// A 1 x 1 box at height 0 with the given density, turned into a Farseer body whose physics
        /// body is returned for speed checks.
        /// </summary>
        static FarseerPhysics.Dynamics.Body Floater(float density, float x)
        {
            GameObject box = new GameObject("Box");
            box.transform.position = new Vector3(x, 0, 0);
            Prefabs.Box(box, 1, 1).Density = density;
            return box.AddComponent<FSBodyComponent>().PhysicsBody;
        }

        [Fact]
        public void TouchControlsSwapTheirSpritesAndTheStickFollowsATouch()
        {
            Play.ToLevel(1);
            VCButton2dToolKit jump = Play.Find<VCButton2dToolKit>();
            Play.Tap(LevelBase.Instance.cameraUI, "gotInOnClick");
            Play.Frames(1);
            Assert.True(jump.upStateObject.activeSelf);
            UnityEngine.Camera ui = jump.colliderCamera;
            Vector3 onScreen = ui.WorldToScreenPoint(jump.transform.position);
            // The button must appear on screen, or a touch at its point could not land on it.
            Assert.InRange(onScreen.x, 0f, Screen.width);
            // The touch stays down until it is released, so every Update of the button sees it as
            // active.
            VCTouchWrapper touch = VCTouchController.Touch(onScreen);
            Play.Frames(1);
            // A touch inside the button presses it and swaps the up-state object for the pressed
            // one.
            Assert.True(jump.Pressed);
            Assert.False(jump.upStateObject.activeSelf);
            Assert.True(jump.pressedStateObject.activeSelf);
            // Release removes the touch and marks it inactive, so the next Update finds no touch
            // and clears Pressed.
            VCTouchController.Release(touch);
            Play.Frames(1);
            Assert.False(jump.Pressed);

            VCAnalogJoystick2dToolKit stick = Stick(false);
            Vector3 target = new Vector3(0.3f, 0.2f, 0);
            // The first touch is on the stick at the world origin. With no touch held, the stick's
            // Update takes it and hands it to ProcessTouch.
            VCTouchController.Touch(ui.WorldToScreenPoint(new Vector3(0, 0, 0)));
            Play.Frames(1);
            // Lifting every finger makes the next Update drop the held touch and put the moving
            // part back at its origin before it looks for a new touch.
            VCTouchController.Release();
            // At (0.3, 0.2) the point is about 0.36 world units from the origin, under the default
            // range of 1. A move measured from there is not cut by UpdateDelta.
            VCTouchController.Touch(ui.WorldToScreenPoint(target));
            Play.Frames(2);
            Assert.Equal(0.3f, stick.movingPart.transform.position.x, 1);
        }

        /// <summary>
        /// Builds a 2 x 2 stick with a knob under its moving part and a ring under its base, then
        /// lets one frame run its Start.
        /// </summary>
        static VCAnalogJoystick2dToolKit Stick(bool hideMovingPart)
        {
            GameObject stick = new GameObject("Stick");
            stick.transform.localScale = new Vector3(2, 2, 1);
            // colliderObject is left unset, so Init takes this object's Collider as the touch
            // area.
            stick.AddComponent<Collider>();
            GameObject moving = Scenes.Child(stick, "Moving");
            Scenes.Child(moving, "Knob").AddComponent<tk2dSprite>();
            GameObject ring = Scenes.Child(stick, "Base");
            Scenes.Child(ring, "Ring").AddComponent<tk2dSprite>();
            VCAnalogJoystick2dToolKit joystick = stick.AddComponent<VCAnalogJoystick2dToolKit>();
            // Uses the level button's camera, so screen points made with that camera land on the
            // stick.
            joystick.colliderCamera = Play.Find<VCButton2dToolKit>().colliderCamera;
            joystick.movingPart = moving;
            joystick.basePart = ring;
            joystick.hideMovingPart = hideMovingPart;
            joystick.measureDeltaRelativeToCenter = true;
            // Start must run Init, InitOriginValues and SetVisible before the stick is used.
            // Without movingPart, basePart and a camera set beforehand, Init would destroy the
            // object.
            Play.Frames(1);
            return joystick;
        }

        [Fact]
        public void TheStickShowsItsBaseAndHidesItsKnobOnlyWhenAskedTo()
        {
            Play.ToLevel(1);

            VCAnalogJoystick2dToolKit shown = Stick(false);
            VCAnalogJoystick2dToolKit hidden = Stick(true);

            // Child 0 of each part is the Ring or the Knob sprite object. The base shows in both
            // sticks, and the knob hides only when hideMovingPart is set.
            Assert.True(shown.basePart.transform.GetChild(0).gameObject.activeSelf);
            Assert.True(shown.movingPart.transform.GetChild(0).gameObject.activeSelf);
            Assert.True(hidden.basePart.transform.GetChild(0).gameObject.activeSelf);
            Assert.False(hidden.movingPart.transform.GetChild(0).gameObject.activeSelf);
        }

        [Fact]
        public void TheLevelCallsThePhoneAndLogsNativeMessages()
        {
            LevelBase level = Play.ToLevel(1);

            Assert.Contains("Android: Guide(1)", Play.Output(() => Play.Tap(level.cameraUI, "guideLevel")));
            Play.Tap(level.cameraUI, "gotInOnClick");
            Assert.Contains("Android: FaceNativeAdsShow()", Play.Output(() => Play.Tap(level.cameraUI, "pauseOnClick")));
            Assert.Contains("Android: FaceNativeAdsHide()", Play.Output(() => Play.Tap(level.cameraUI, "playOnClick")));
            // SendMessage calls the level's handler by name, as a native side would, and the test
            // expects it to log the value it got.
            Assert.Contains("value: hello", Play.Output(() => level.SendMessage("receiveDataFromNative", "hello")));
        }

        [Fact]
        public void DemoComponentsReadLevelOneDriveAJointLayerAQuadAndScrollATexture()
        {
            Play.Fresh();
            new GameObject("World").AddComponent<FSWorldComponent>();
            new GameObject("Demo").AddComponent<DemoJson>();
            GameObject ground = new GameObject("Ground");
            Prefabs.Box(ground, 4, 1);
            // The ground is static, so the arm's motor turns the arm and not the ground.
            ground.AddComponent<FSBodyComponent>().Type = FarseerPhysics.Dynamics.BodyType.Static;
            GameObject arm = new GameObject("Arm");
            arm.transform.position = new Vector3(1, 0, 0);
            Prefabs.Box(arm, 2, 0.2f);
            arm.AddComponent<FSBodyComponent>();
            // A revolute joint from the arm to the ground with its motor on, which Test1 drives
            // while isOn is true.
            FSRevoluteJointComponent joint = arm.AddComponent<FSRevoluteJointComponent>();
            joint.ComponentA = ground;
            joint.MotorEnabled = true;
            Test1 test = arm.AddComponent<Test1>();
            test.joint = joint;
            test.isOn = true;
            GameObject quad = new GameObject("Quad");
            Renderer quadRenderer = quad.AddComponent<MeshRenderer>();
            quad.AddComponent<TestQuad>();
            UVAnimator scroller = quad.AddComponent<UVAnimator>();
            scroller.USpeed = 0.6f;
            // The texture scrolls at 0.6 per second in U and -1.5 per second in V.
            scroller.VSpeed = -1.5f;

            // Presses the demo's "Test JSON" button. The frames below run under Play.Output, so
            // all the logs are captured.
            GUI.Click("Test JSON");
            string output = Play.Output(() => Play.Frames(120));

            Assert.Contains("\"row\": 20", output);
            // The logs must show 20 and then 1 on consecutive lines, alongside the JSON row of 20.
            Assert.Contains("20" + System.Environment.NewLine + "1" + System.Environment.NewLine, output);
            Assert.Contains("angle in rad:", output);
            // The motor speed must end at 10, and the arm must have turned more than 0.1 rad.
            Assert.Equal(10f, joint.MotorSpeed);
            Assert.True(joint.joint.JointAngle > 0.1f);
            // TestQuad must put the quad's renderer on layer "UI" at order -1.
            Assert.Equal("UI", quadRenderer.sortingLayerName);
            Assert.Equal(-1, quadRenderer.sortingOrder);
            Vector2 offset = quadRenderer.material.mainTextureOffset;
            // If the 120 frames span two seconds, 0.6 per second reaches 1.2, and 0.2 is that
            // value with the whole 1 dropped. The V offset only has to stay within -1 to 1.
            Assert.Equal(0.2f, offset.x, 2);
            Assert.InRange(offset.y, -1f, 1f);
        }
    }
}
