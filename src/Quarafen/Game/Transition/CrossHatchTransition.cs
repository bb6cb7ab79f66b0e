/*
 * Runs a cross-hatch screen transition through TransitionKit, with no shader settings beyond its
 * length. onScreenObscured switches the kit camera to clear with a solid color and deactivates the
 * ResourceManager singleton when one exists. If nextScene is named, it loads that scene and waits
 * for it. It then snapshots the result with captureScreen and gives it to the material as
 * _NextTex. The kit's progress ticker then runs for duration seconds.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.SceneManagement;

namespace Quarafen.Game.Transition
{
    public class CrossHatchTransition : TransitionKitDelegate
    {
        public float duration = 0.50f;


        public string nextScene;
        public bool hasLoadingScene;

        /// <summary>
        /// Renders every camera not tagged LoadingCamera into one screen-sized render texture, in
        /// Camera.allCameras order, so later cameras draw over earlier ones. The result is copied
        /// into a new RGB24 texture that the caller keeps, while the temporary render texture is
        /// destroyed.
        /// </summary>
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

        public Shader shaderForTransition()
        {
            return Shader.Find("Quarafen/Transitions/CrossHatch");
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

            Texture2D nextTexture = this.captureScreen();
            nextTexture.name = "screen2";

            transitionKit.material.SetTexture("_NextTex", nextTexture);



            yield return transitionKit.StartCoroutine(transitionKit.tickProgressPropertyInMaterial(duration, false));
        }

        #endregion
    }
}
