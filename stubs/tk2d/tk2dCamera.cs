// A stand-in for the 2D Toolkit's camera: native resolution, pixels per meter and zoom, kept in step
// with the Camera on its object (orthographic size = native height / 2 / pixels per meter / zoom).
using System;
using UnityEngine;

[Serializable]
public class tk2dCameraSettings
{
    public float orthographicPixelsPerMeter = 32f;
}

public class tk2dCamera : MonoBehaviour
{
    static tk2dCamera instance;

    [SerializeField] tk2dCameraSettings cameraSettings = new tk2dCameraSettings();
    [SerializeField] float zoomFactor = 1f;

    public int nativeResolutionWidth = 1136;
    public int nativeResolutionHeight = 640;

    // The last one awakened.
    public static tk2dCamera Instance { get { return instance; } }

    public tk2dCameraSettings CameraSettings { get { return cameraSettings; } }

    public float ZoomFactor
    {
        get { return zoomFactor; }
        set
        {
            zoomFactor = value;
            UpdateCamera();
        }
    }

    void Awake()
    {
        instance = this;
        UpdateCamera();
    }

    void UpdateCamera()
    {
        Camera camera = GetComponent<Camera>();
        float pixelsPerMeter = cameraSettings.orthographicPixelsPerMeter;
        if (camera != null && pixelsPerMeter > 0f && zoomFactor > 0f)
        {
            camera.orthographicSize = nativeResolutionHeight / 2f / pixelsPerMeter / zoomFactor;
        }
    }
}
