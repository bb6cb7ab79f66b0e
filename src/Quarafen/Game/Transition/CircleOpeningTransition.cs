/*
 * Drives a circle-opening screen transition by feeding settings and a snapshot of the next scene
 * into the TransitionKit material. When the kit calls onScreenObscured, the smoothstep and opening
 * values go into the material. The next scene is then loaded and awaited if one is named.
 * captureScreen renders that scene into a texture that becomes _NextTex. Only after that texture
 * is set does the kit tick its progress property over duration seconds, so the capture must stay
 * after the load or the shader would get a frame of the old scene.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.SceneManagement;

namespace Quarafen.Game.Transition
{
	public class CircleOpeningTransition : TransitionKitDelegate
	{

		public float duration = 0.50f;

		public float smoothstep = 0.30f;

		/// <summary>
		/// Passed to the shader as an int, so true sends _Opening 1 and false sends 0.
		/// </summary>
		public bool opening;

		/// <summary>
		/// A null or empty name skips the load, and the snapshot then shows the scene already open.
		/// </summary>
		public string	nextScene;
		public bool		hasLoadingScene;

		Texture2D captureScreen() {
			RenderTexture renderTexture = new RenderTexture(UnityEngine.Screen.width, UnityEngine.Screen.height, 24);
			Texture2D blankTexture = new Texture2D(UnityEngine.Screen.width, UnityEngine.Screen.height, TextureFormat.RGB24, false);

			foreach (UnityEngine.Camera camera in UnityEngine.Camera.allCameras) {
				if (camera.tag.Equals ("LoadingCamera")) {
					continue;
				}
				camera.targetTexture = renderTexture;
				camera.Render ();
				camera.targetTexture = null;	
			}
				
			RenderTexture.active = renderTexture;
			blankTexture.ReadPixels(new Rect(0, 0, UnityEngine.Screen.width, UnityEngine.Screen.height), 0 ,0);
			blankTexture.Apply ();

			UnityEngine.Camera.main.targetTexture = null;
			RenderTexture.active = null;

			UnityEngine.Object.Destroy (renderTexture);

			return blankTexture;
		}

		#region TransitionKitDelegate

		public Shader shaderForTransition()
		{
			return Shader.Find("Quarafen/Transitions/CircleOpening");
		}


		public Mesh meshForDisplay() {
			return null;
		}

		public IEnumerator onScreenObscured(TransitionKit transitionKit)
		{
			transitionKit.material.SetFloat("_Smoothstep", smoothstep);
			if (opening) {
				transitionKit.material.SetInt("_Opening", 1);	
			} else {
				transitionKit.material.SetInt("_Opening", 0);	
			}


			transitionKit.transitionKitCamera.clearFlags = CameraClearFlags.Color;

			if (ResourceManager.Instance != null) {
				ResourceManager.Instance.Deactive ();	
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
