using UnityEngine;
using System.Collections;

namespace Quarafen.Game.Transition
{
	/// <summary>
	/// Fades to a colour, loads nextScene when one is given, then fades back once the scene is ready.
	/// Without a scene it waits in the colour until readyToNextScene is set, as restart and save-me do.
	/// </summary>
	public class FadeColorTransition : TransitionKitDelegate
	{
		public Color fadeToColor = Color.black;
		public float duration = 0.5f;
		public string nextScene;

		#region TransitionKitDelegate

		public Shader shaderForTransition()
		{
			return Shader.Find("Quarafen/Transitions/FadeColor");
		}


		public Mesh meshForDisplay() {
			return null;
		}

		public IEnumerator onScreenObscured(TransitionKit transitionKit)
		{
			transitionKit.material.color = fadeToColor;
			transitionKit.transitionKitCamera.clearFlags = CameraClearFlags.Nothing;

			yield return transitionKit.StartCoroutine(transitionKit.tickProgressPropertyInMaterial(duration, false));

			if (!string.IsNullOrEmpty(nextScene))
			{
				Application.LoadLevel(nextScene);
				yield return transitionKit.StartCoroutine(transitionKit.waitForLevelToLoad(nextScene));
			}
			else
			{
				while (!transitionKit.readyToNextScene) {
					yield return null;
				}
			}

			yield return transitionKit.StartCoroutine(transitionKit.tickProgressPropertyInMaterial(duration, true));
		}

		#endregion
	}
}
