/*
 * Keeps a tk2d camera centred on the midpoint between the fireBoy and waterGirl objects. It zooms
 * out when they drift apart and zooms in when they come close. Init must run first: it sets the
 * zoom range and the x/y bounds from the level's original camera size and places the camera. After
 * that, each Update recentres the camera through calculateNewCamera and steps the zoom, keeping
 * LevelBase.Instance.zoomFactor and the camera's ZoomFactor equal.
 */
using Quarafen.Game.Level;
using UnityEngine;

namespace Quarafen.Game.Camera
{
    public class CameraController : MonoBehaviour
    {
        private const float distanceBottom = 6.4f;
        public bool cameraFollowsPlayer;
        private Vector3 velocity = Vector3.zero;
        public float zoomMaxFactor;
        public float zoomMinFactor;
        public float distanceMaxBetweenPlayer;
        public float xMin;
        public float xMax;
        public float yMin;
        public float yMax;
        private tk2dCamera tk2dCamera;
        private Vector3 lastTargetPosition;
        private bool adjust;

        void Start()
        {
            tk2dCamera = GetComponent<tk2dCamera>();
        }

        public void Init()
        {
            cameraFollowsPlayer = true;
            zoomMaxFactor = 1.1f;
            LevelBase level = LevelBase.Instance;
            level.zoomFactor = zoomMaxFactor;
            // With orgCameraHeight 10 this gives 10 / 16.4 ≈ 0.61, and the y bounds become ±8.2.
            zoomMinFactor = level.orgCameraHeight / (level.orgCameraHeight + distanceBottom);
            yMin = -0.5f * (level.orgCameraHeight + distanceBottom);
            yMax = 0.5f * (level.orgCameraHeight + distanceBottom);
            // Dividing by zoomMinFactor widens the x bounds. For example, width 16 with
            // zoomMinFactor 0.61 gives about ±13.1.
            xMin = -0.5f * level.orgCameraWidth / zoomMinFactor;
            xMax = 0.5f * level.orgCameraWidth / zoomMinFactor;
            distanceMaxBetweenPlayer =
                Mathf.Sqrt(level.orgCameraWidth * level.orgCameraWidth + level.orgCameraHeight * level.orgCameraHeight);

            lastTargetPosition = level.MidOfPlayer;
            // Keeps the camera's own z so recentring never changes its depth.
            lastTargetPosition.z = transform.position.z;

            if (tk2dCamera == null)
            {
                tk2dCamera = GetComponent<tk2dCamera>();
            }

            if (tk2dCamera != null)
            {
                tk2dCamera.ZoomFactor = zoomMaxFactor;
                tk2dCamera.transform.position = calculateNewCamera(level.cameraWidth, level.cameraHeight,
                    lastTargetPosition);
            }
        }

        /// <summary>
        /// Builds a w by h rectangle around testCenter and clamps the left and bottom edges only
        /// from below and the right and top edges only from above. It returns the midpoint of the
        /// clamped edges. Example: w 10, centre x -12, xMin -13 gives edges -17→-13 and -7, so x
        /// becomes -10.
        /// </summary>
        private Vector3 calculateNewCamera(float w, float h, Vector3 testCenter)
        {
            LevelBase level = LevelBase.Instance;
            Vector3 c = new Vector3();
            float nx1 = -0.5f * w + testCenter.x;
            float nx2 = 0.5f * w + testCenter.x;
            float ny1 = -0.5f * h + testCenter.y;
            float ny2 = 0.5f * h + testCenter.y;

            nx1 = Mathf.Clamp(nx1, xMin, nx1);
            nx2 = Mathf.Clamp(nx2, nx2, xMax);

            ny1 = Mathf.Clamp(ny1, yMin, ny1);
            ny2 = Mathf.Clamp(ny2, ny2, yMax);
            c.z = testCenter.z;
            c.x = (nx1 + nx2) * 0.5f;
            c.y = (ny1 + ny2) * 0.5f;
            return c;
        }

        // Update is called once per frame
        void Update()
        {
            adjust = false;

            if (!cameraFollowsPlayer)
            {
                return;
            }

            LevelBase level = LevelBase.Instance;

            if (tk2dCamera == null)
            {
                return;
            }

            if (level == null)
            {
                return;
            }

            if (level.fireBoy == null)
            {
                return;
            }

            if (level.waterGirl == null)
            {
                return;
            }

            Vector3 targetMidOfPlay = level.MidOfPlayer;
            targetMidOfPlay.z = transform.position.z;
            transform.position = calculateNewCamera(level.cameraWidth, level.cameraHeight, targetMidOfPlay);
            // Stores the clamped camera position, not the raw midpoint.
            lastTargetPosition = transform.position;

            float camLengthDiagonal =
                Mathf.Sqrt(level.cameraWidth * level.cameraWidth + level.cameraHeight * level.cameraHeight);
            float dist = Vector3.Distance(level.fireBoy.transform.position, level.waterGirl.transform.position);
            float zoomChange = level.zoomFactor;
            // Thresholds scale with the current view. For a 16 by 10 view (diagonal ≈ 18.87), a
            // distance above 8.49 lowers the zoom and one below 3.77 raises it, by 0.003 per
            // frame, so the rate follows frame rate.
            if (dist > 0.45f * camLengthDiagonal)
            {
                zoomChange = level.zoomFactor - 0.003f;
            }
            else if (dist < 0.2f * camLengthDiagonal)
            {
                zoomChange = level.zoomFactor + 0.003f;
            }

            // Keeps the zoom between the value computed in Init and 1.1.
            zoomChange = Mathf.Clamp(zoomChange, zoomMinFactor, zoomMaxFactor);
            level.zoomFactor = zoomChange;
            tk2dCamera.ZoomFactor = zoomChange;
        }
    }
}
