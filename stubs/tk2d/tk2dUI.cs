// A stand-in for the 2D Toolkit's UI toggle button and progress bar: they keep their state. The
// handlers a toggle would call are sent by the host or a test (SendMessage).
using UnityEngine;

public class tk2dUIToggleButton : MonoBehaviour
{
    [SerializeField] bool isOn;

    public bool IsOn
    {
        get { return isOn; }
        set { isOn = value; }
    }
}

public class tk2dUIProgressBar : MonoBehaviour
{
    [SerializeField] float percent;

    // 0..1
    public float Value
    {
        get { return percent; }
        set { percent = Mathf.Clamp01(value); }
    }
}
