/*
 * Runs the FadeTextureColor shader transition, driven by TransitionKit's material.
 * onScreenObscured sets the material's main color and the _ColorPhase value, clears the kit camera
 * to a solid color, and deactivates ResourceManager when it exists. It loads nextScene if named
 * and waits for it. captureScreen then gives the loaded scene's frame to the shader as _NextTex,
 * and the kit ticks progress for duration seconds.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.SceneManagement;

namespace Quarafen.Game.Transition
{
    public class FadeTextureColorTransition : TransitionKitDelegate
    {
        public float duration = 0.50f;

        /// <summary>
        /// Assigned through Material.color, which writes the shader's _Color property; the default
        /// is opaque white.
        /// </summary>
        public Color color = Color.white;

        /// <summary>
        /// Written to _ColorPhase unchanged; no clamping happens here, so the shader gets whatever
        /// value the field holds.
        /// </summary>
        public float colorPhase = 0.4f;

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

            // ReadPixels reads from the active render texture, so it is set first; the rect of
            // Screen.width by Screen.height at offset 0,0 copies the whole frame, for example 1920
            // by 1080 pixels on such a screen.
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
            return Shader.Find("Quarafen/Transitions/FadeTextureColor");
        }


        public Mesh meshForDisplay()
        {
            return null;
        }

        public IEnumerator onScreenObscured(TransitionKit transitionKit)
        {
            transitionKit.material.color = color;
            transitionKit.material.SetFloat("_ColorPhase", colorPhase);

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
