using System;
using System.Collections;
using UnityEngine;

namespace Quarafen.Game.Transition
{
	/// <summary>
	/// Runs one TransitionKitDelegate at a time on an object kept across scene loads. Its camera and
	/// material exist only while a transition runs.
	/// </summary>
	public class TransitionKit : MonoBehaviour
	{
		private static TransitionKit _instance;

		public Action onTransitionComplete;
		/// <summary>
		/// Cleared when a transition starts. The new scene sets it once it is drawn, and the reveal
		/// waits for it.
		/// </summary>
		public bool readyToNextScene;
		public UnityEngine.Camera transitionKitCamera;
		public Material material;
		public Mesh displayMesh;

		public static TransitionKit instance {
			get {
				if (_instance == null) {
					GameObject go = new GameObject ("TransitionKit");
					DontDestroyOnLoad (go);
					_instance = go.AddComponent<TransitionKit> ();
				}
				return _instance;
			}
		}

		public void transitionWithDelegate (TransitionKitDelegate transitionKitDelegate)
		{
			readyToNextScene = false;

			GameObject cameraObject = new GameObject ("TransitionKitCamera");
			cameraObject.transform.parent = transform;
			transitionKitCamera = cameraObject.AddComponent<UnityEngine.Camera> ();
			transitionKitCamera.depth = float.MaxValue;

			displayMesh = transitionKitDelegate.meshForDisplay ();
			material = new Material (transitionKitDelegate.shaderForTransition ());
			gameObject.getOrAddComponent<MeshRenderer> ().material = material;

			StartCoroutine (runTransition (transitionKitDelegate));
		}

		/// <summary>
		/// Removes only its own camera, so a transition started meanwhile keeps its camera and material.
		/// </summary>
		private IEnumerator runTransition (TransitionKitDelegate transitionKitDelegate)
		{
			UnityEngine.Camera ownCamera = transitionKitCamera;
			yield return StartCoroutine (transitionKitDelegate.onScreenObscured (this));

			Destroy (ownCamera.gameObject);
			if (transitionKitCamera == ownCamera) {
				transitionKitCamera = null;
				material = null;
				displayMesh = null;
			}

			if (onTransitionComplete != null) {
				onTransitionComplete ();
			}
		}

		public IEnumerator waitForLevelToLoad (string level)
		{
			while (Application.loadedLevelName != level || !readyToNextScene) {
				yield return null;
			}
		}

		/// <summary>
		/// Moves _Progress from 0 to 1 over duration seconds, or from 1 to 0 when reversed.
		/// </summary>
		public IEnumerator tickProgressPropertyInMaterial (float duration, bool reverse)
		{
			float elapsed = 0f;
			while (elapsed < duration) {
				elapsed += Time.deltaTime;
				float step = Mathf.Clamp (elapsed / duration, 0f, 1f);
				material.SetFloat ("_Progress", reverse ? 1f - step : step);
				yield return null;
			}
		}
	}
}
