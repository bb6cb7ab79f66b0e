/*
 * Runs the FadeTextureFlash shader transition in TransitionKit, setting a color and three flash
 * values before swapping in a snapshot of the next scene. onScreenObscured writes those values
 * into the kit material, sets the kit camera to clear with a solid color, and deactivates
 * ResourceManager when present. It loads nextScene if named and waits for it to finish.
 * captureScreen then renders the new scene into _NextTex, and the coroutine waits on the kit's
 * progress ticker for duration seconds.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.SceneManagement;

namespace Quarafen.Game.Transition
{
    public class FadeTextureFlashTransition : TransitionKitDelegate
    {
        public float duration = 0.50f;

        /// <summary>
        /// Goes to the shader through Material.color, that is, its _Color property.
        /// </summary>
        public Color color = Color.white;

        /// <summary>
        /// This field and the next two are sent as floats to _FlashPhase, _FlashIntensity and
        /// _FlashZoomEffect, in that order, with no range checks here.
        /// </summary>
        public float flashPhase = 0.4f;

        public float flashIntensity = 2.0f;

        public float flashZoomEffect = 0.5f;

        public string nextScene;
        public bool hasLoadingScene;

        Texture2D captureScreen()
        {
            // RGB24 has no alpha channel, so the snapshot passed to the shader is fully opaque.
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

            // Both are cleared so the main camera and later rendering draw to the screen again.
            UnityEngine.Camera.main.targetTexture = null;
            RenderTexture.active = null;

            UnityEngine.Object.Destroy(renderTexture);

            return blankTexture;
        }

        #region TransitionKitDelegate

        public Shader shaderForTransition()
        {
            return Shader.Find("Quarafen/Transitions/FadeTextureFlash");
        }


        public Mesh meshForDisplay()
        {
            return null;
        }

        public IEnumerator onScreenObscured(TransitionKit transitionKit)
        {

            transitionKit.material.color = color;
            transitionKit.material.SetFloat("_FlashPhase", flashPhase);
            transitionKit.material.SetFloat("_FlashIntensity", flashIntensity);
            transitionKit.material.SetFloat("_FlashZoomEffect", flashZoomEffect);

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
