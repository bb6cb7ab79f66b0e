// A stand-in for the Virtual Controls touch kit's touch controller and touch wrapper: the engine has
// no real touches, so the controller holds the touches that the host or a test gives.
using System.Collections.Generic;
using UnityEngine;

public class VCTouchWrapper
{
    // Screen point in pixels, origin at the bottom left; the host or a test may move it.
    public Vector2 position;

    internal VCTouchWrapper(Vector2 position)
    {
        this.position = position;
        Active = true;
    }

    // True from VCTouchController.Touch until the touch is released.
    public bool Active { get; internal set; }
}

public class VCTouchController : MonoBehaviour
{
    static VCTouchController instance;

    internal readonly List<VCTouchWrapper> touches = new List<VCTouchWrapper>();

    // Made on first need (the controls ask for it every Update) on its own GameObject, so it goes
    // with the scene like any object.
    public static VCTouchController Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new GameObject("VCTouchController").AddComponent<VCTouchController>();
            }
            return instance;
        }
    }

    // Puts a finger down at a screen point; it stays down until released.
    public static VCTouchWrapper Touch(Vector2 screenPosition)
    {
        VCTouchWrapper touch = new VCTouchWrapper(screenPosition);
        Instance.touches.Add(touch);
        return touch;
    }

    public static void Release(VCTouchWrapper touch)
    {
        touch.Active = false;
        if (instance != null)
        {
            instance.touches.Remove(touch);
        }
    }

    // Lifts every finger.
    public static void Release()
    {
        if (instance != null)
        {
            instance.ReleaseAll();
        }
    }

    void ReleaseAll()
    {
        foreach (VCTouchWrapper touch in touches)
        {
            touch.Active = false;
        }
        touches.Clear();
    }

    void OnDestroy()
    {
        ReleaseAll();
    }
}
