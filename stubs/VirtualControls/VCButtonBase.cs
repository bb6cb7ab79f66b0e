// A stand-in for the Virtual Controls touch kit's buttons: VCButtonBase and VCButtonWithBehaviours.
using System.Collections.Generic;
using UnityEngine;

public abstract class VCButtonBase : VCCollideableObject
{
    static readonly List<VCButtonBase> instances = new List<VCButtonBase>();

    bool pressed;
    bool touchHeld;
    bool initialized;

    // Set by the host or a test, or by a touch inside the button; a change calls ShowPressedState.
    public bool Pressed
    {
        get { return pressed; }
        set
        {
            if (pressed == value)
            {
                return;
            }
            pressed = value;
            ShowPressedState(value);
        }
    }

    // The live button whose GameObject has this name, or null.
    public static VCButtonBase GetInstance(string name)
    {
        foreach (VCButtonBase button in instances)
        {
            if (button != null && button.gameObject.name == name)
            {
                return button;
            }
        }
        return null;
    }

    protected abstract void ShowPressedState(bool pressed);

    void Awake()
    {
        instances.Add(this);
    }

    void OnDestroy()
    {
        instances.Remove(this);
    }

    void Start()
    {
        initialized = Init();
        if (initialized)
        {
            ShowPressedState(pressed);
        }
    }

    // A touch that Colliding accepts presses the button; when none does any more, it is released.
    // Presses set directly are left alone.
    void Update()
    {
        if (!initialized)
        {
            return;
        }
        bool touching = false;
        foreach (VCTouchWrapper touch in VCTouchController.Instance.touches)
        {
            if (touch.Active && Colliding(touch))
            {
                touching = true;
                break;
            }
        }
        if (touching != touchHeld)
        {
            touchHeld = touching;
            Pressed = touching;
        }
    }
}

public abstract class VCButtonWithBehaviours : VCButtonBase
{
    public GameObject upStateObject;
    public GameObject pressedStateObject;

    protected Behaviour _upBehaviour;
    protected Behaviour _pressedBehavior;

    protected override bool Init()
    {
        if (!base.Init())
        {
            return false;
        }
        InitBehaviours();
        return true;
    }

    // The first Behaviour on each state object, if any.
    protected virtual void InitBehaviours()
    {
        if (upStateObject != null)
        {
            _upBehaviour = upStateObject.GetComponent<Behaviour>();
        }
        if (pressedStateObject != null)
        {
            _pressedBehavior = pressedStateObject.GetComponent<Behaviour>();
        }
    }

    // Enables the pressed behaviour and disables the up one while pressed, the other way when not.
    protected override void ShowPressedState(bool pressed)
    {
        if (_upBehaviour != null)
        {
            _upBehaviour.enabled = !pressed;
        }
        if (_pressedBehavior != null)
        {
            _pressedBehavior.enabled = pressed;
        }
    }
}
