// A stand-in for the Virtual Controls touch kit's helpers.
using UnityEngine;

public static class VCUtils
{
    // Logs the error and destroys the object at the end of the frame.
    public static void DestroyWithError(GameObject go, string message)
    {
        Debug.LogError(message);
        Object.Destroy(go);
    }
}
