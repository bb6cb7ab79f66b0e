/*
 * Runs the Dreamy shader transition through TransitionKit using only a length and a target scene.
 * onScreenObscured clears the kit camera to a solid color and deactivates ResourceManager if an
 * instance exists. It optionally loads nextScene and waits for it, then snapshots the screen with
 * captureScreen into the material's _NextTex. Last it yields to the kit's progress ticker, which
 * is given duration seconds.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.SceneManagement;

namespace Quarafen.Game.Transition
{
    public class DreamyTransition : TransitionKitDelegate
    {

        /// <summary>
        /// Passed as the progress ticker's length in seconds; the default is half a second.
        /// </summary>
        public float duration = 0.50f;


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

            RenderTexture.active = renderTexture;
            blankTexture.ReadPixels(new Rect(0, 0, UnityEngine.Screen.width, UnityEngine.Screen.height), 0, 0);
            blankTexture.Apply();

            UnityEngine.Camera.main.targetTexture = null;
            RenderTexture.active = null;

            // The render texture only holds the frame until ReadPixels has copied it, so it is
            // destroyed here; the returned Texture2D is the one the material keeps.
            UnityEngine.Object.Destroy(renderTexture);

            return blankTexture;
        }

        #region TransitionKitDelegate

        public Shader shaderForTransition()
        {
            return Shader.Find("Quarafen/Transitions/Dreamy");
        }


        public Mesh meshForDisplay()
        {
            return null;
        }

        public IEnumerator onScreenObscured(TransitionKit transitionKit)
        {
            // Set before any load, so the kit camera clears to a solid color each frame while
            // scenes change.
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

            Texture2D nextTexture = this.captureScreen();
            nextTexture.name = "screen2";

            transitionKit.material.SetTexture("_NextTex", nextTexture);

            yield return transitionKit.StartCoroutine(transitionKit.tickProgressPropertyInMaterial(duration, false));
        }

        #endregion
    }
}
