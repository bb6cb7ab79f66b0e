// The Level scene: the main camera first (the level reads tk2dCamera.Instance in Awake), the UI
// camera with its panels, the level with its cover, the physics world and the touch controls.
using System.Collections.Generic;
using Quarafen.Game.Camera;
using Quarafen.Game.Level;
using Quarafen.Game.Model;
using UnityEngine;

namespace Host
{
    public static partial class Scenes
    {
        /// <summary>
        /// Scene name for the gameplay scene; Scenes.Register pairs it with BuildLevel.
        /// </summary>
        public const string Level = "Level";

        static void BuildLevel()
        {
            // Camera gives the object the MainCamera tag as well as the name, and sets it at z =
            // -10.
            GameObject main = Camera("MainCamera");
            main.AddComponent<tk2dCamera>();
            main.AddComponent<CameraController>();

            // The UI camera gets the UICamera tag, and its Camera component is the one the jump
            // button uses as its collider camera.
            GameObject ui = Camera("UICamera");
            // Half the native 640 px height at 32 px per meter, so the A button at x = 15 is on screen.
            ui.GetComponent<UnityEngine.Camera>().orthographicSize = 10;
            // Each CameraUI field points at a bare named child of the UI camera; the diamond
            // counters and the tutorial guides sit one level deeper, under their own panels.
            CameraUI hud = ui.AddComponent<CameraUI>();
            hud.buttonPause = Child(ui, "ButtonPause");
            hud.pauseController = Child(ui, "Pause");
            hud.saveMeController = Child(ui, "SaveMe");
            hud.failController = Child(ui, "Fail");
            hud.completeController = Child(ui, "Complete");
            hud.diamondController = Child(ui, "Diamonds");
            hud.textRedDiamond = Child(hud.diamondController, "Red");
            // Both counters start with the text "0/0" in the shared font from Scenes.Text.
            Text(hud.textRedDiamond, "0/0");
            hud.textBlueDiamond = Child(hud.diamondController, "Blue");
            Text(hud.textBlueDiamond, "0/0");
            hud.tutorialController = Child(ui, "Tutorial");
            hud.guideDpad = Child(hud.tutorialController, "GuideDpad");
            hud.guideButton = Child(hud.tutorialController, "GuideButton");
            // The Mode toggle hangs off the UI camera and starts on, while the Speaker toggle is
            // nested under the pause panel and keeps its default state.
            hud.modeController = Child(ui, "Mode").AddComponent<tk2dUIToggleButton>();
            hud.modeController.IsOn = true;
            hud.speakerController = Child(hud.pauseController, "Speaker").AddComponent<tk2dUIToggleButton>();

            hud.leftController = Child(ui, "Dpad");
            hud.leftController.AddComponent<VCDPadBase>();
            hud.rightController = Child(ui, "A");
            // The local z of 10 cancels the UI camera's z of -10, so the button ends up at world
            // (15, -7, 0) when the camera stays at its origin.
            hud.rightController.transform.localPosition = new Vector3(15, -7, 10);
            hud.rightController.AddComponent<Collider>();
            VCButton2dToolKit jump = hud.rightController.AddComponent<VCButton2dToolKit>();
            jump.colliderCamera = ui.GetComponent<UnityEngine.Camera>();
            // The two state children carry the button_a and button_a_pressed sprites.
            jump.upStateObject = Child(hud.rightController, "Up");
            Sprite(jump.upStateObject, "MainCollection", "button_a");
            jump.pressedStateObject = Child(hud.rightController, "Pressed");
            Sprite(jump.pressedStateObject, "MainCollection", "button_a_pressed");

            GameObject levelObject = new GameObject("Level");
            LevelBase level = levelObject.AddComponent<LevelBase>();
            // Unity's inspector would hand this serialized list over empty rather than null, so
            // the scene sets an empty one.
            level.listOfObj = new List<BaseObject>();
            // Two separate Material instances, so a change made to one does not carry over to the
            // other.
            level.lineMaterial = new Material(Shader.Find("Sprites/Default"));
            level.ropeMaterial = new Material(Shader.Find("Sprites/Default"));
            level.coverRef = new GameObject("Cover");
            // The cover's renderer takes the Quarafen/DarkLight shader through sharedMaterial.
            level.coverRef.AddComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Quarafen/DarkLight"));

            // The physics world object is created last, after the level object.
            new GameObject("World").AddComponent<FSWorldComponent>();
        }
    }
}
