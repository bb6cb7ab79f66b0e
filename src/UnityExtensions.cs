using UnityEngine;

public static class UnityExtensions {

	/// <summary>
	/// Returns the object's component of type T, adding one when it has none.
	/// </summary>
	public static T getOrAddComponent<T>(this GameObject gameObject) where T : Component {
		T component = gameObject.GetComponent<T>();
		if (component == null) {
			component = gameObject.AddComponent<T>();
		}
		return component;
	}
}
