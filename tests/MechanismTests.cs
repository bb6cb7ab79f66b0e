using System.Linq;
using Microsoft.Xna.Framework;
using Quarafen.Game.Level;
using Quarafen.Game.Manager;
using Quarafen.Game.Model;
using UnityEngine;
using Vectrosity;
using Xunit;

namespace Tests
{
    // Level 2 (dark, with ads) holds the lever, pusher, wind, pulley, hanging platform and boxes;
    // level 3 the beams and mirrors. Cells are 4/3 units; the numbers below are where their data
    // puts things.
    public class MechanismTests
    {
        static readonly Vector3 OnPusher = new Vector3(-0.67f, -6.6f, 0f);
        static readonly Vector3 WaterHome = new Vector3(8.67f, -7.4f, 0f);

        static void Walk(bool right, int frames)
        {
            VCDPadBase pad = VCDPadBase.GetInstance("Dpad");
            pad.Right = right;
            pad.Left = !right;
            Play.Frames(frames);
            pad.Right = pad.Left = false;
        }

        static void Put(Player player, Vector3 at)
        {
            Play.Put(player, at.x, at.y);
        }

        static void Near(float expected, float actual, float within = 0.05f)
        {
            Assert.InRange(actual, expected - within, expected + within);
        }

        static Platform PlatformOf<T>(LevelBase level) where T : Button
        {
            return level.listOfObj.OfType<Platform>().Single(p => p.refButton1 is T);
        }

        static T Coloured<T>(LevelBase level, TypeColor color) where T : BaseObject
        {
            return level.buttons.Cast<BaseObject>().Concat(level.listOfObj).OfType<T>().Single(o => o.color == color);
        }

        static void Path(LightBeamer beamer, params float[] xy)
        {
            Assert.Equal(xy.Length / 2, beamer.listOfIntersect.Count);
            for (int i = 0; i < beamer.listOfIntersect.Count; i++)
            {
                Near(xy[2 * i], beamer.listOfIntersect[i].X);
                Near(xy[2 * i + 1], beamer.listOfIntersect[i].Y);
            }
        }

        [Fact]
        public void ADarkLevelShowsItsCoverPlaysTheDarkMusicAndLightsThePlayersAndWhatIsOn()
        {
            LevelBase level = Play.ToLevel(2);
            Material cover = level.coverRef.GetComponent<MeshRenderer>().material;
            float size = level.coverRef.transform.localScale.x;
            System.Func<Vector3, Vector2> light = p => new Vector2((p.x + size / 2) / size, (p.y + size / 2) / size);

            Assert.True(level.coverRef.activeSelf);
            Assert.Equal("UI", level.coverRef.GetComponent<Renderer>().sortingLayerName);
            Assert.Same(SoundPool.Instance.musicInGameDark, SoundKit.instance.backgroundSound.audioSource.clip);
            Vector4 players = cover.GetVector("_Center1");
            Near(light(level.fireBoy.transform.position).x, players.x, 0.005f);
            Near(light(level.waterGirl.transform.position).y, players.w, 0.005f);
            Assert.Equal(Vector4.zero, cover.GetVector("_Center2"));

            Put(level.waterGirl, OnPusher);
            Play.Frames(30);

            Vector4 lit = cover.GetVector("_Center2");
            Near(light(PlatformOf<Pusher>(level).transform.position).y, lit.y, 0.005f);
            Near(light(Play.Find<WindMaker>().transform.position).x, lit.z, 0.005f);
            Assert.Equal(Vector4.zero, cover.GetVector("_Center3"));
            Assert.Equal(0, Engine.exceptionCount);
        }

        // The stand-in ad service never fills: the level asks at start and restart, and COMPLETE
        // shows nothing.
        [Fact]
        public void AnAdsLevelStartsRestartsAndCompletesWithoutShowingAnAd()
        {
            LevelBase level = null;
            string start = Play.Output(() => level = Play.ToLevel(2));
            Assert.True(level.groundData.is_ads);
            Assert.Equal(2, start.Split("Load InterstitialAd").Length - 1);
            Assert.Contains("Load InterstitialAd", Play.Output(() =>
            {
                Play.Tap(level.cameraUI, "restartOnClick");
                Play.Frames(90);
            }));

            Play.Put(level.fireBoy, 16.67f, -7.3f);
            Play.Put(level.waterGirl, 18f, -7.3f);
            Play.Frames(170);

            Assert.Equal(LevelState.COMPLETE, level.State);
            Assert.True(level.cameraUI.completeController.activeSelf);
            Assert.False(Play.Find<AdsManager>().isLoadedInterstitialAd);
            Assert.Equal(0, Engine.exceptionCount);
        }

        [Fact]
        public void ALeverPushedOverStaysOnAndMovesItsPlatformUntilPushedBack()
        {
            LevelBase level = Play.ToLevel(2);
            Lever lever = level.buttons.OfType<Lever>().Single();
            Platform platform = PlatformOf<Lever>(level);
            float rest = platform.transform.position.y;
            Assert.True(lever.OffRef.activeSelf);

            Walk(true, 90);
            Play.Frames(60);

            Assert.True(lever.isOn);
            Assert.True(lever.OnRef.activeSelf);
            Assert.False(lever.OffRef.activeSelf);
            Near(rest - 2f, platform.transform.position.y);

            Play.Put(level.fireBoy, -9.5f, -7.4f);
            Walk(false, 60);
            Play.Frames(90);

            Assert.False(lever.isOn);
            Assert.True(lever.OffRef.activeSelf);
            Near(rest, platform.transform.position.y);
            Assert.Equal(0, Engine.exceptionCount);
        }

        [Fact]
        public void APusherIsOnWhileAPlayerStandsOnIt()
        {
            LevelBase level = Play.ToLevel(2);
            Pusher pusher = level.buttons.OfType<Pusher>().Single();

            Put(level.waterGirl, OnPusher);
            Play.Frames(60);
            Assert.True(pusher.isOn);
            Assert.InRange(pusher.joint.joint.JointTranslation, -0.41f, -0.35f);

            Put(level.waterGirl, WaterHome);
            Play.Frames(30);
            Assert.False(pusher.isOn);
        }

        [Fact]
        public void APlatformSlidesToItsLimitWhileItsButtonIsOnAndBackWhenOff()
        {
            LevelBase level = Play.ToLevel(2);
            Platform lift = PlatformOf<Pusher>(level);
            float rest = lift.transform.position.y;
            Assert.True(lift.offState.activeSelf);

            Put(level.waterGirl, OnPusher);
            Play.Frames(120);
            Near(rest + 3f, lift.transform.position.y);
            Assert.True(lift.onState.activeSelf);
            Assert.False(lift.offState.activeSelf);

            Put(level.waterGirl, WaterHome);
            Play.Frames(120);
            Near(rest, lift.transform.position.y);
            Assert.True(lift.offState.activeSelf);
        }

        [Fact]
        public void BeamsBendAtMirrorsLightReceiversOfTheirColourAndTheSliderTurnsItsMirror()
        {
            LevelBase level = Play.ToLevel(3);
            LightBeamer red = Coloured<LightBeamer>(level, TypeColor.Red);
            LightBeamer green = Coloured<LightBeamer>(level, TypeColor.Green);
            LightPusher top = Coloured<LightPusher>(level, TypeColor.Red);
            LightPusher bottom = Coloured<LightPusher>(level, TypeColor.Blue);
            LightPusher side = Coloured<LightPusher>(level, TypeColor.Green);
            MirrorInfinite mirror = level.buttons.OfType<MirrorInfinite>().Single();
            MirrorSlider slider = Play.Find<MirrorSlider>();
            RotMirror gate = Play.Find<RotMirror>();

            // Green: down from the ceiling, off the moving wedge, under the flat rotating mirror.
            Path(green, 4f, 7.99f, 4f, -0.73f, 14.47f, -0.73f);
            Assert.True(side.isOn);
            // Red: into the upright mirror and straight back to its beamer.
            Path(red, -14.66f, 0f, -7.38f, 0f, -14.37f, 0f);
            Assert.False(top.isOn);

            // Pushed left to its end, the slider turns the mirror to 45 degrees: red goes up to the
            // red receiver, which turns the rotating mirror upright across the green beam.
            Walk(false, 90);
            Play.Frames(30);

            Near(1.5f, slider.sliderJoint.joint.JointTranslation);
            Near(45f, mirror.transform.rotation.eulerAngles.z, 0.5f);
            Path(red, -14.66f, 0f, -7.4f, 0f, -7.4f, 7.8f);
            Assert.True(top.isOn);
            Near(270f, gate.transform.rotation.eulerAngles.z, 0.5f);
            Assert.True(gate.onState.activeSelf);
            Assert.Same(green.gameObject, green.lastObj);
            Assert.False(side.isOn);

            // Pushed right to its other end: 135 degrees, red goes down to the blue receiver.
            Play.Put(level.fireBoy, -5.5f, -7.4f);
            Walk(true, 90);
            Play.Frames(30);

            Near(135f, mirror.transform.rotation.eulerAngles.z, 0.5f);
            Assert.Same(bottom.gameObject, red.lastObj);
            Assert.False(bottom.isOn);
            Assert.False(top.isOn);
            Assert.True(gate.offState.activeSelf);
            Assert.True(side.isOn);
            Assert.Equal(0, Engine.exceptionCount);
        }

        [Fact]
        public void WindPushesAPlayerInItsAreaWhileItsButtonIsOn()
        {
            LevelBase level = Play.ToLevel(2);
            WindMaker wind = Play.Find<WindMaker>();
            Play.Put(level.waterGirl, 4.67f, -7.3f);
            Play.Frames(30);
            float floor = level.waterGirl.transform.position.y;
            Assert.False(wind.windRef.activeSelf);

            Put(level.fireBoy, OnPusher);
            Play.Frames(60);
            Assert.True(wind.windRef.activeSelf);
            Assert.True(level.waterGirl.transform.position.y > floor + 1f);

            Play.Put(level.fireBoy, -16.67f, -7.4f);
            Play.Frames(150);
            Assert.False(wind.windRef.activeSelf);
            Near(floor, level.waterGirl.transform.position.y);
        }

        [Fact]
        public void PulleyBodiesMoveAgainstEachOtherAndTheHangingPlatformHangsWithTheirRopesDrawn()
        {
            LevelBase level = Play.ToLevel(2);
            Pulley pulley = Play.Find<Pulley>();
            HangingPlatform hanging = Play.Find<HangingPlatform>();
            Play.Frames(90);

            float fall = 4f - pulley.body1.transform.position.y;
            Assert.True(fall > 1.5f);
            Near(4f + fall, pulley.body2.transform.position.y);
            VectorLine rope = VectorLine.lastDrawn;
            Assert.Equal("RopeLine", rope.name);
            GameObject[] knots = { pulley.body1, pulley.anchor1, pulley.anchor2, pulley.body2 };
            for (int i = 0; i < knots.Length; i++)
            {
                Near(knots[i].transform.position.x, rope.points3[i].x);
                Near(knots[i].transform.position.y, rope.points3[i].y);
            }

            Play.Put(level.waterGirl, 15.33f, 5f);
            Play.Frames(60);
            Vector3 anchor = hanging.anchor.transform.position;
            Near(anchor.x, hanging.transform.position.x);
            Near(anchor.y - 3f, hanging.transform.position.y);
            Assert.True(level.waterGirl.transform.position.y > hanging.transform.position.y);
            Assert.Equal(anchor, hanging.rope.transform.position);
            Near(0f, hanging.rope.transform.rotation.eulerAngles.z, 0.5f);
        }

        [Fact]
        public void BoxesTheRomanBlockAndTheBallArePlacedAsTheDataSaysAndGoBackOnRestart()
        {
            LevelBase level = Play.ToLevel(2);
            MovingBox box = Play.Find<MovingBox>();
            Roman roman = Play.Find<Roman>();
            BaseObject ball = level.listOfObj.Single(o => o.GetType() == typeof(BaseObject));
            Near(-6.67f, box.transform.position.x);
            Near(-8f, box.transform.position.y);
            Near(-3.33f, roman.transform.position.x);
            Near(20f, roman.transform.rotation.eulerAngles.z, 0.5f);
            Near(1.33f, ball.transform.position.x);

            Play.Put(level.fireBoy, -9f, -7.4f);
            Walk(true, 45);
            Assert.True(box.transform.position.x > -6.17f);

            Play.Tap(level.cameraUI, "restartOnClick");
            Play.Frames(90);
            Near(-6.67f, box.transform.position.x);
            Near(-3.33f, roman.transform.position.x);
            Near(20f, roman.transform.rotation.eulerAngles.z, 0.5f);
            Near(1.33f, ball.transform.position.x);
            Assert.Equal(0, Engine.exceptionCount);
        }

        [Fact]
        public void ATextGuideShowsItsTextAndColourWhereTheDataPutsIt()
        {
            Play.ToLevel(1);
            TextMeshObserver guide = Resources.FindObjectsOfTypeAll(typeof(TextMeshObserver)).Cast<TextMeshObserver>()
                .Single(o => o.text == "Fire takes red, water takes blue");
            tk2dTextMesh mesh = guide.GetComponent<tk2dTextMesh>();

            Assert.Equal("Fire takes red, water takes blue", mesh.text);
            Assert.Equal(new Color(1f, 0.8f, 0.2f), mesh.color);
            Near(-14.67f, guide.transform.position.x);
            Near(-0.67f, guide.transform.position.y);
        }

        [Fact]
        public void ALeverFlipsOnlyOnceTurnedPastItsDeadZone()
        {
            LevelBase level = Play.ToLevel(2);
            Lever lever = level.buttons.OfType<Lever>().Single();
            FarseerPhysics.Dynamics.Body stick = lever.fsBody.PhysicsBody;
            Play.Tap(level.cameraUI, "pauseOnClick");

            float[] angles = { -0.04f, -0.06f, 0.04f, 0.06f };
            bool[] on = { false, true, true, false };
            for (int i = 0; i < angles.Length; i++)
            {
                stick.SetTransform(stick.Position, angles[i]);
                Play.Frames(1);
                Assert.Equal(on[i], lever.isOn);
            }
        }

        [Fact]
        public void APlatformDrivesTowardItsDirectionWhileOnAndBackWhileOff()
        {
            LevelBase level = Play.ToLevel(2);
            Platform platform = PlatformOf<Pusher>(level);
            Direction[] directions = { Direction.Right, Direction.Left };
            float[] onSpeed = { 2f, -2f };
            for (int i = 0; i < directions.Length; i++)
            {
                platform.direction = directions[i];
                platform.Setting();
                Put(level.waterGirl, OnPusher);
                Play.Frames(20);
                Assert.Equal(onSpeed[i], platform.joint.motorSpeed);
                Put(level.waterGirl, WaterHome);
                Play.Frames(20);
                Assert.Equal(-onSpeed[i], platform.joint.motorSpeed);
            }
        }

        [Fact]
        public void ARotatingMirrorRestsAtItsAngleWhileOffAndTurnsToItsOtherLimitWhileOn()
        {
            Play.ToLevel(3);
            RotMirror gate = Play.Find<RotMirror>();
            Button button = new GameObject("Switch").AddComponent<Button>();
            gate.refButton1 = button;
            gate.initAngle = 30f;
            gate.Setting();

            Play.Frames(40);
            Near(30f, gate.transform.rotation.eulerAngles.z, 0.5f);

            button.isOn = true;
            Play.Frames(40);
            Near(300f, gate.transform.rotation.eulerAngles.z, 0.5f);
            Assert.True(gate.onState.activeSelf);
        }

        [Fact]
        public void ABeamLightsOnlyAReceiverOfItsOwnColour()
        {
            LevelBase level = Play.ToLevel(3);
            LightPusher receiver = Coloured<LightPusher>(level, TypeColor.Green);
            foreach (TypeColor color in new[] { TypeColor.Green, TypeColor.Red })
            {
                receiver.color = color;
                receiver.isOn = false;
                Play.Frames(2);
                Assert.Equal(color == TypeColor.Green, receiver.isOn);
            }
        }
    }
}
