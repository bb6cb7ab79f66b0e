// A stand-in for the Virtual Controls touch kit's analog joystick base: a moving part that follows a
// captured touch within range of its origin.
using System.Collections.Generic;
using UnityEngine;

public abstract class VCAnalogJoystickBase : VCCollideableObject
{
    public GameObject movingPart;
    public GameObject basePart;
    public bool measureDeltaRelativeToCenter;
    public bool positionAtTouchLocation;
    public bool hideMovingPart;
    // How far, in world units, the moving part may go from its origin.
    public float range = 1f;

    protected Vector3 _touchOrigin;
    protected Vector3 _movingPartOrigin;
    protected Vector2 _touchOriginScreen;
    protected bool _visible;
    protected bool _movingPartVisible;
    protected List<Behaviour> _visibleBehaviourComponents;
    // The touch this joystick follows, from the frame Colliding accepts it until it is released.
    protected VCTouchWrapper _touch;

    bool initialized;

    protected override bool Init()
    {
        if (!base.Init())
        {
            return false;
        }
        if (movingPart == null || basePart == null || _colliderCamera == null)
        {
            VCUtils.DestroyWithError(gameObject, "movingPart, basePart and a camera are needed!  Destroying this gameObject.");
            return false;
        }
        return true;
    }

    protected abstract void InitOriginValues();
    protected abstract void ProcessTouch(VCTouchWrapper tw);
    protected abstract void SetVisible(bool visible, bool forceUpdate);

    protected virtual void SetPosition(GameObject go, Vector3 vec)
    {
        go.transform.localPosition = vec;
    }

    // Puts the moving part at its origin plus the touch's move from _touchOriginScreen (in world
    // units, cut to range).
    protected virtual void UpdateDelta()
    {
        Vector3 from = _colliderCamera.ScreenToWorldPoint(_touchOriginScreen);
        Vector3 to = _colliderCamera.ScreenToWorldPoint(_touch.position);
        Vector2 offset = new Vector2(to.x - from.x, to.y - from.y);
        if (offset.magnitude > range)
        {
            offset = range > 0f ? offset * (range / offset.magnitude) : Vector2.zero;
        }

        Transform parent = movingPart.transform.parent;
        Vector3 origin = parent != null ? parent.TransformPoint(_movingPartOrigin) : _movingPartOrigin;
        Vector3 target = origin + (Vector3)offset;
        SetPosition(movingPart, parent != null ? parent.InverseTransformPoint(target) : target);
    }

    void Start()
    {
        initialized = Init();
        if (!initialized)
        {
            return;
        }
        InitOriginValues();
        SetVisible(true, true);
    }

    // A released touch lets the moving part go back to its origin; with no touch held, the first
    // that Colliding accepts is taken and given to ProcessTouch; a held touch moves the stick.
    void Update()
    {
        if (!initialized)
        {
            return;
        }
        if (_touch != null && !_touch.Active)
        {
            _touch = null;
            SetPosition(movingPart, _movingPartOrigin);
        }
        if (_touch == null)
        {
            foreach (VCTouchWrapper touch in VCTouchController.Instance.touches)
            {
                if (Colliding(touch))
                {
                    _touch = touch;
                    ProcessTouch(touch);
                    SetVisible(true, false);
                    break;
                }
            }
        }
        if (_touch != null)
        {
            UpdateDelta();
        }
    }
}
