/*
 * Contract for a TransitionKit delegate: supplies a shader and a mesh, plus a coroutine that
 * receives the TransitionKit.
 */
using UnityEngine;
using System.Collections;

namespace Quarafen.Game.Transition
{
	public interface TransitionKitDelegate
	{
		Shader shaderForTransition();
		Mesh meshForDisplay();
		IEnumerator onScreenObscured (TransitionKit transitionKit);
	}
}
