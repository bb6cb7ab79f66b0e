// A stand-in for the Virtual Controls touch kit's D-pad: its directions are what the host or a
// test presses.
using System.Collections.Generic;
using UnityEngine;

public class VCDPadBase : MonoBehaviour
{
    static readonly List<VCDPadBase> instances = new List<VCDPadBase>();

    public bool Left { get; set; }
    public bool Right { get; set; }

    // The live D-pad whose GameObject has this name, or null.
    public static VCDPadBase GetInstance(string name)
    {
        foreach (VCDPadBase dpad in instances)
        {
            if (dpad != null && dpad.gameObject.name == name)
            {
                return dpad;
            }
        }
        return null;
    }

    void Awake()
    {
        instances.Add(this);
    }

    void OnDestroy()
    {
        instances.Remove(this);
    }
}
