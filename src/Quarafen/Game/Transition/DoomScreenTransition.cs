/*
 * Runs a DoomScreen shader transition in TransitionKit, handing the shader four tuning values and
 * a snapshot of the next scene. onScreenObscured writes the bar width, amplitude, noise and
 * frequency into the kit material and sets the kit camera to clear with a solid color. It
 * deactivates ResourceManager when present, and loads nextScene if one is named, waiting until it
 * is in. captureScreen then renders that scene into _NextTex, and the kit ticks progress for
 * duration seconds.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.SceneManagement;

namespace Quarafen.Game.Transition
{
    public class DoomScreenTransition : TransitionKitDelegate
    {
        public float duration = 0.50f;

        /// <summary>
        /// Sent with SetInt, so it reaches the shader as a whole number; the other three values go
        /// as floats.
        /// </summary>
        public int barWidth = 10;
        public float amplitude = 2.0f;
        public float noise = 0.2f;
        public float frequency = 1.0f;

        public string nextScene;
        public bool hasLoadingScene;

        Texture2D captureScreen()
        {
            RenderTexture renderTexture = new RenderTexture(UnityEngine.Screen.width, UnityEngine.Screen.height, 24);
            Texture2D blankTexture = new Texture2D(UnityEngine.Screen.width, UnityEngine.Screen.height, TextureFormat.RGB24, false);

            // Cameras tagged LoadingCamera are left out, so a loading overlay does not end up
            // baked into the snapshot.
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
            return Shader.Find("Quarafen/Transitions/DoomScreen");
        }


        public Mesh meshForDisplay()
        {
            return null;
        }

        public IEnumerator onScreenObscured(TransitionKit transitionKit)
        {
            transitionKit.material.SetInt("_BarWidth", barWidth);
            transitionKit.material.SetFloat("_Amplitude", amplitude);
            transitionKit.material.SetFloat("_Noise", noise);
            transitionKit.material.SetFloat("_Frequency", frequency);

            transitionKit.transitionKitCamera.clearFlags = CameraClearFlags.Color;

            if (ResourceManager.Instance != null)
            {
                ResourceManager.Instance.Deactive();
            }

            if (!string.IsNullOrEmpty(nextScene))
            {
                // Waiting on waitForLevelToLoad before the snapshot lets captureScreen render the
                // new scene rather than the old one.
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
