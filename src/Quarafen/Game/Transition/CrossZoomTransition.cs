/*
 * Plays the CrossZoom shader transition: the kit material gets the strength setting, the next
 * scene is loaded if named, and a snapshot of it becomes the shader's _NextTex input.
 * onScreenObscured calls captureScreen only after any load has finished. It then yields to
 * TransitionKit's progress ticker for duration seconds, so the coroutine ends only when the ticker
 * does.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.SceneManagement;

namespace Quarafen.Game.Transition
{
    public class CrossZoomTransition : TransitionKitDelegate
    {
        public float duration = 0.50f;

        public float strength = 0.4f;

        public string nextScene;
        public bool hasLoadingScene;

        Texture2D captureScreen()
        {
            RenderTexture renderTexture = new RenderTexture(UnityEngine.Screen.width, UnityEngine.Screen.height, 24);
            Texture2D blankTexture = new Texture2D(UnityEngine.Screen.width, UnityEngine.Screen.height, TextureFormat.RGB24, false);

            foreach (UnityEngine.Camera camera in UnityEngine.Camera.allCameras)
            {
                if (camera.tag.Equals("LoadingCamera"))
                {
                    continue;
                }
                camera.targetTexture = renderTexture;
                camera.Render();
                camera.targetTexture = null;
            }

            // ReadPixels copies from whichever render texture is active, so the capture target
            // must be made active first; Apply then uploads the copied pixels so the shader can
            // sample them.
            RenderTexture.active = renderTexture;
            blankTexture.ReadPixels(new Rect(0, 0, UnityEngine.Screen.width, UnityEngine.Screen.height), 0, 0);
            blankTexture.Apply();

            // Clearing the active render texture afterwards sends later rendering and reads back
            // to the screen.
            UnityEngine.Camera.main.targetTexture = null;
            RenderTexture.active = null;

            UnityEngine.Object.Destroy(renderTexture);

            return blankTexture;
        }

        #region TransitionKitDelegate

        public Shader shaderForTransition()
        {
            return Shader.Find("Quarafen/Transitions/CrossZoom");
        }


        public Mesh meshForDisplay()
        {
            return null;
        }

        public IEnumerator onScreenObscured(TransitionKit transitionKit)
        {
            transitionKit.material.SetFloat("_Strength", strength);

            transitionKit.transitionKitCamera.clearFlags = CameraClearFlags.Color;

            if (ResourceManager.Instance != null)
            {
                ResourceManager.Instance.Deactive();
            }

            if (!string.IsNullOrEmpty(nextScene))
            {
                Application.LoadLevel(nextScene);
                yield return transitionKit.StartCoroutine(transitionKit.waitForLevelToLoad(nextScene));
            }
            // With a null or empty nextScene no load happens, so this snapshot shows the scene
            // that was already open.
            Texture2D nextTexture = this.captureScreen();
            nextTexture.name = "screen2";

            transitionKit.material.SetTexture("_NextTex", nextTexture);

            yield return transitionKit.StartCoroutine(transitionKit.tickProgressPropertyInMaterial(duration, false));
        }

        #endregion
    }
}
