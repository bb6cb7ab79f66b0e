/*
 * Runs the plain FadeTexture shader transition in TransitionKit, with no shader settings besides
 * the next-scene texture. onScreenObscured clears the kit camera to a solid color and deactivates
 * ResourceManager if one exists. When a name is given, it loads nextScene and waits for it. It
 * then snapshots the screen with captureScreen and sets the result as _NextTex. Finally it yields
 * until the kit's progress ticker has run for duration seconds.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.SceneManagement;

namespace Quarafen.Game.Transition
{
    public class FadeTextureTransition : TransitionKitDelegate
    {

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

            UnityEngine.Object.Destroy(renderTexture);

            return blankTexture;
        }

        #region TransitionKitDelegate

        /// <summary>
        /// Shader.Find returns null when the shader is not included in the build, so this name must
        /// match a shader that is.
        /// </summary>
        public Shader shaderForTransition()
        {
            return Shader.Find("Quarafen/Transitions/FadeTexture");
        }


        public Mesh meshForDisplay()
        {
            return null;
        }

        public IEnumerator onScreenObscured(TransitionKit transitionKit)
        {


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

            // The name is only a label; each captureScreen call creates a fresh texture, and the
            // material keeps a reference to it.
            Texture2D nextTexture = this.captureScreen();
            nextTexture.name = "screen2";

            transitionKit.material.SetTexture("_NextTex", nextTexture);



            yield return transitionKit.StartCoroutine(transitionKit.tickProgressPropertyInMaterial(duration, false));
        }

        #endregion
    }
}
