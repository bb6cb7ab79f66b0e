/*
 * Wipes from the current view to a snapshot of the next scene along a configurable direction,
 * using TransitionKit's material. onScreenObscured first sets the kit camera to clear with a solid
 * color and writes the smoothness and direction into the shader. It then deactivates
 * ResourceManager if it exists, and loads nextScene when one is given, waiting for it.
 * captureScreen snapshots the loaded scene into _NextTex, and the kit's progress ticker runs for
 * duration seconds.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.SceneManagement;

namespace Quarafen.Game.Transition
{
    public class DirectionalWipeTransition : TransitionKitDelegate
    {
        public float duration = 0.50f;

        public float smoothness = 0.2f;

        /// <summary>
        /// Sent unchanged as the shader's _Direction vector; the default (1, 1, 0, 0) gives x and y
        /// equal weight and leaves z and w at zero.
        /// </summary>
        public Vector4 direction = new Vector4(1, 1, 0, 0);

        public string nextScene;
        public bool hasLoadingScene;

        Texture2D captureScreen()
        {
            // Sized to the current screen in pixels, with a 24-bit depth buffer so cameras can
            // depth-test while rendering into it.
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

            UnityEngine.Object.Destroy(renderTexture);

            return blankTexture;
        }

        #region TransitionKitDelegate

        public Shader shaderForTransition()
        {
            return Shader.Find("Quarafen/Transitions/DirectionalWipe");
        }


        public Mesh meshForDisplay()
        {
            return null;
        }

        public IEnumerator onScreenObscured(TransitionKit transitionKit)
        {
            transitionKit.transitionKitCamera.clearFlags = CameraClearFlags.Color;

            transitionKit.material.SetFloat("_Smoothness", smoothness);
            transitionKit.material.SetVector("_Direction", direction);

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
