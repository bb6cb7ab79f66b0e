// A stand-in for the Virtual Controls touch kit's base of touchable controls: a collider object
// seen through a camera.
using UnityEngine;

public abstract class VCCollideableObject : MonoBehaviour
{
    // Set by the host: the object whose Collider is the touch area (this object when unset) and
    // the camera that shows it (Camera.main when unset).
    public GameObject colliderObject;
    public Camera colliderCamera;

    protected Camera _colliderCamera;
    protected Collider _collider;

    protected virtual bool Init()
    {
        _colliderCamera = colliderCamera != null ? colliderCamera : Camera.main;
        GameObject area = colliderObject != null ? colliderObject : gameObject;
        _collider = area.GetComponent<Collider>();
        return true;
    }

    protected abstract bool Colliding(VCTouchWrapper tw);

    // The collider's area is a box centred on its object's world position, as wide and high as
    // that object's lossy scale (x and y); the point is tested against the box's corners as
    // _colliderCamera puts them on the screen, edges included.
    protected bool AABBContains(Vector2 screenPoint)
    {
        if (_collider == null || _colliderCamera == null)
        {
            return false;
        }
        Transform t = _collider.transform;
        Vector3 half = t.lossyScale * 0.5f;
        Vector3 a = _colliderCamera.WorldToScreenPoint(t.position - half);
        Vector3 b = _colliderCamera.WorldToScreenPoint(t.position + half);
        return screenPoint.x >= Mathf.Min(a.x, b.x) && screenPoint.x <= Mathf.Max(a.x, b.x)
            && screenPoint.y >= Mathf.Min(a.y, b.y) && screenPoint.y <= Mathf.Max(a.y, b.y);
    }
}
