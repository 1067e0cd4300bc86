/*
 * Moves one camera between a zoomed-out view and zoomed-in views, tweening position, rotation and
 * orthographic size with DOTween. The zoomed-out preset comes from MapCameraManager and is picked
 * by the screen's aspect ratio. Zoom calls update GameView and, when asked, set a GameManager
 * animation state first and the final state in the tween's completion callback. While zoomed in,
 * InitiateMove records a start position, Move offsets the camera from it within a ground-plane
 * rectangle, and Update decays the last step as inertia. In edit mode, Update instead reapplies
 * the zoom-out preset whenever the aspect ratio changes.
 */
using Assets.Code.View;
using DG.Tweening;
using System;
using UnityEngine;

namespace Assets.Code.Manager
{
    /// <summary>
    /// OnEnable and Update also run in the editor, which is why Update branches on
    /// Application.isPlaying.
    /// </summary>
    [ExecuteInEditMode]
    public class CameraManager : MonoBehaviour
    {
        /// <summary>
        /// Set in OnEnable, so the most recently enabled instance is the one returned.
        /// </summary>
        public static CameraManager Instance;

        public Camera Camera;

        /// <summary>
        /// The x of these corners bounds world x and their y bounds world z, as used in
        /// ClampPosition.
        /// </summary>
        public Vector2 BoundingAreaBottomLeft;
        public Vector2 BoundingAreaTopRight;

        [Header("Camera presets - Zoom Out are in MapCameraManager")]
        public CameraPreset ZoomInPreset;

        /// <summary>
        /// Set true by ZoomIn and ZoomTo and false by ZoomOut; ZoomOut and Move do nothing while it
        /// is false.
        /// </summary>
        private bool _isZoomed = false;

        [Header("Zoom & Move parameters")]
        public float DurationZoom = 0.2f;
        public Ease EaseTypeZoom = Ease.InOutSine;
        /// <summary>
        /// Added to the world z of each zoom-in target in GetCameraZoomInPosition2D.
        /// </summary>
        public float DeltaYZoomIn = -40;
        /// <summary>
        /// Multiplies the drag distance, which is measured as a fraction of the screen; x is also
        /// scaled by the aspect correction in Move.
        /// </summary>
        public Vector2 SpeedCamera = new Vector2(0.03f, 0.1f);

        private Vector3 _initialCameraPosition = Vector3.zero;

        [Header("Bounding Area")]
        public bool BoundInArea = true;

        [Header("Inertia")]
        public float InertiaMaxDuration = 1;

        /// <summary>
        /// Holds the camera's displacement from the latest Move; Update keeps applying it while it
        /// decays.
        /// </summary>
        Vector3 _inertia = Vector3.zero;
        float _inertiaDuration;

        /// <summary>
        /// Starts at 0, so the first edit-mode Update always reapplies the zoom-out preset.
        /// </summary>
        private float _lastScreenRatio = 0f;

        private void OnEnable()
        {
            Instance = this;
        }

        private void Awake()
        {
            Application.targetFrameRate = 30;
            // Snaps the camera to the zoom-out preset at startup; if no preset is found, the
            // camera is left as it is.
            ResolutionScreenChange(MapCameraManager.Instance);
        }

        public void Update()
        {
            if (Application.isPlaying)
            {
                // Inertia runs only in the ZoomIn state, above 0.1 magnitude and before
                // InertiaMaxDuration has passed; otherwise the timer resets so the next drag
                // decays from the start.
                if (GameManager.Instance.State == GameState.ZoomIn && _inertia.magnitude > 0.1f && _inertiaDuration < InertiaMaxDuration)
                {
                    // Lerp toward zero scales inertia by (1 - elapsed/max): with a max of 1, at
                    // 0.5 s each frame halves it, and on the first frame it is unchanged.
                    _inertia = Vector3.Lerp(_inertia, Vector3.zero, _inertiaDuration / InertiaMaxDuration);
                    Camera.transform.position = ClampPosition(Camera.transform.position + _inertia);
                    _inertiaDuration += Time.smoothDeltaTime;
                }
                else
                    _inertiaDuration = 0;
            }
            else
            {
                // Check resolution change
                var newRatio = (float)Camera.main.pixelWidth / (float)Camera.main.pixelHeight;
                if (newRatio != _lastScreenRatio)
                {
                    ResolutionScreenChange(MapCameraManager.Instance);
                    _lastScreenRatio = newRatio;
                }
            }
        }

        /// <summary>
        /// Toggle zoom
        /// </summary>
        /// <param name="position">Position on the screen in pixel</param>
        public void ToggleZoom(Vector2 position)
        {
            // Toggling always passes changeState true, so GameManager moves through the animation
            // states.
            if (_isZoomed)
                ZoomOut(true);
            else
                ZoomIn(position, true);
        }

        /// <summary>
        /// Zoom out camera
        /// </summary>
        /// <param name="changeState">Change Game state ?</param>
        public void ZoomOut(bool changeState = true)
        {
            // GameView is updated and _isZoomed cleared right away, before the tween; the final
            // ZoomOut state is set only once the tween completes.
            if (_isZoomed)  // Change state only if we are in ZoomIn
            {
                GameView.Instance.HideCityNames();
                GameView.Instance.SetUIVisible();
                GameView.Instance.SetBackButtonVisibility(false);
                GameView.Instance.SetScreenBorderVisibility(false);
                if (changeState)
                    GameManager.Instance.SetState(GameState.ZoomOut_Anim);
                _isZoomed = false;
                InterpolateZoom(GetZoomOutPreset(), true, () =>
                {                    
                    if (changeState)
                        GameManager.Instance.SetState(GameState.ZoomOut);
                });
            }
        }

        /// <summary>
        /// Compute the camera position from 3D or 2D position
        /// </summary>
        /// <param name="position">Hit object position</param>
        /// <returns>Camera position</returns>
        public Vector3 GetCameraZoomInPosition3D(Vector3 position, bool with2DProjection)
        {
            // We raycast down to the ground to send camera longitude and lattitude on objects
            RaycastHit hit;

            // Casts straight down from 10 units above the point, up to 100 units. The hit's x and
            // z come back as a Vector2 widened to (x, z, 0), which ZoomIn turns back into (x, z).
            if (Physics.Raycast(position + new Vector3(0f, 10f, 0f), new Vector3(0f, -1f, 0f), out hit, 100))
            {
                var hitPosition = hit.point;

                if (with2DProjection)
                    return GetCameraZoomInPosition2D(new Vector2(hitPosition.x, hitPosition.z));
                else
                    return new Vector2(hitPosition.x, hitPosition.z);
            }

            // If nothing is hit, the result is the origin.
            return Vector2.zero;
        }

        public Vector3 GetCameraZoomInPosition2D(Vector2 position)
        {
            // Example: position (10, 50) with DeltaYZoomIn -40 gives (10, preset y, 10), then
            // clamped to the bounding area.
            return ClampPosition(new Vector3(position.x, ZoomInPreset.Position.y, position.y + DeltaYZoomIn));
        }

        /// <summary>
        /// Zoom to position and 3D, raycast down to get position to the ground
        /// </summary>
        /// <param name="position">Position in 3 dimension</param>
        public void ZoomInTo3DPoint(Vector3 position)
        {
            // Passing false leaves the GameManager state alone and runs no completion action.
            ZoomIn(GetCameraZoomInPosition3D(position, false), false);
        }

        /// <summary>
        /// Zoom in camera
        /// </summary>
        /// <param name="position">The camera will zoom on the screen pixel/object position</param>
        /// <param name="changeState">Change Game state ? Don't with map game board</param>
        public void ZoomIn(Vector2? position = null, bool changeState = true)
        {
            Action actionAfterZoomIn = null;
            if (changeState)
                actionAfterZoomIn = () =>
                    {
                        if (changeState)
                            GameManager.Instance.SetState(GameState.ZoomIn);
                    };
            
            ZoomIn(position, changeState, actionAfterZoomIn);
        }

        /// <summary>
        /// Writes the new target into ZoomInPreset, so the preset keeps the last zoom-in position.
        /// </summary>
        public void ZoomIn(Vector2? position, bool changeState, Action actionAfterZoomIn)
        {
            if (changeState)
                GameManager.Instance.SetState(GameState.ZoomIn_Anim);
            _isZoomed = true;
            bool changePosition = true;

            // With no position, only rotation and orthographic size are tweened and the camera
            // keeps its place.
            if (position != null)
                ZoomInPreset.Position = GetCameraZoomInPosition2D(position.Value);
            else
                changePosition = false;

            GameView.Instance.ShowCityNames();
            GameView.Instance.SetUIInvisible();            

            InterpolateZoom(ZoomInPreset, changePosition, actionAfterZoomIn);
        }

        /// <summary>
        /// Zoom in specified position
        /// </summary>
        /// <param name="cameraPreset">Position to show</param>
        /// <param name="callAfterZoom">Action executed after zoom</param>
        public void ZoomTo(CameraPreset cameraPreset, Action callAfterZoom = null)
        {
            // Unlike ZoomIn, this leaves the GameManager state unchanged and shows the back button
            // and screen border.
            _isZoomed = true;
            GameView.Instance.ShowCityNames();
            GameView.Instance.SetUIInvisible();
            GameView.Instance.SetBackButtonVisibility(true);
            GameView.Instance.SetScreenBorderVisibility(true);
            InterpolateZoom(cameraPreset, true, callAfterZoom);
        }

        /// <summary>
        /// All three tweens share duration and ease, so the size tween's completion also marks the
        /// end of the move and rotation. It then hides a visible objectives picker unless the state
        /// is now ZoomOut.
        /// </summary>
        private void InterpolateZoom(CameraPreset zoomEnd, bool changePosition = true, Action callAfterZoom = null)
        {
            if (changePosition)
                Camera.transform.DOMove(zoomEnd.Position, DurationZoom).SetEase(EaseTypeZoom);
            Camera.transform.DORotate(zoomEnd.Rotation, DurationZoom).SetEase(EaseTypeZoom);
            Camera.DOOrthoSize(zoomEnd.FOV, DurationZoom).SetEase(EaseTypeZoom).OnComplete(() =>{
                if (callAfterZoom != null)
                    callAfterZoom();
                if (GameView.Instance.ui.PickerObjectives.IsVisible && 
                    GameManager.Instance.State != GameState.ZoomOut)
                     GameView.Instance.ui.PickerObjectives.Hide();
            });
        }

        /// <summary>
        /// Must be called when a drag starts: Move offsets from this stored position, not from the
        /// current one.
        /// </summary>
        public void InitiateMove()
        {
            _initialCameraPosition = Camera.transform.position;
        }

        /// <summary>
        /// Clamps x and z on their own and keeps y; for example, x = -5 with a bottom-left x of 0
        /// becomes 0.
        /// </summary>
        private Vector3 ClampPosition(Vector3 position)
        {
            // Bound camera in an area
            if (BoundInArea)
            {
                var newX = Mathf.Min(Mathf.Max(position.x, BoundingAreaBottomLeft.x), BoundingAreaTopRight.x);
                var newY = Mathf.Min(Mathf.Max(position.z, BoundingAreaBottomLeft.y), BoundingAreaTopRight.y);
                position = new Vector3(newX, position.y, newY);
            }

            return position;
        }

        public void Move(Vector2 deltaPosition)
        {
            if (_isZoomed)
            {
                // Compares the screen aspect with 4:3; at 1920x1080 it is about 1.33, which speeds
                // up horizontal drags on wider screens.
                var fixHeight = (float)Screen.width / (float)Screen.height / (1024f / 768f);
                // The delta is treated as the total drag since InitiateMove. Example: 512 px on a
                // 1024 px wide screen gives 0.5 × SpeedCamera.x × fixHeight in x.
                var newPos = _initialCameraPosition + new Vector3(deltaPosition.x / Screen.width * SpeedCamera.x * fixHeight, 0, deltaPosition.y / Screen.height * SpeedCamera.y);

                newPos = ClampPosition(newPos);

                // Stores this frame's step so Update can carry it on once dragging stops.
                _inertia = newPos - Camera.transform.position;

                Camera.transform.position = newPos;
            }
        }

        public void ResolutionScreenChange(MapCameraManager mapCameraManager)
        {
            // Does nothing while the component is disabled or when no main camera exists.
            if (this.enabled && Camera.main != null)
            {
                var zoomOutPreset = GetZoomOutPreset(mapCameraManager);

                if (zoomOutPreset != null)
                {
                    Camera.transform.position = zoomOutPreset.Position;
                    Camera.transform.rotation = UnityEngine.Quaternion.Euler(zoomOutPreset.Rotation);
                    Camera.orthographicSize = zoomOutPreset.FOV;
                }
            }
        }

        public bool IsWide()
        {
            float ratio = (float)Camera.main.pixelWidth / (float)Camera.main.pixelHeight;
            // Maps the aspect linearly from 4:3 (0) to 16:9 (1). For example, 16:10 = 1.6 gives
            // (1.6 - 1.333) / 0.444 ≈ 0.6, so it counts as wide.
            float percent = Mathf.Clamp01((ratio - (1024f / 768)) / ((1920f / 1080) - (1024f / 768)));

            return percent > 0.5f;
        }

        public CameraPreset GetZoomOutPreset(MapCameraManager mapCameraManager = null)
        {
            // Falls back to the singleton; if that is also null, it logs a warning and returns
            // null.
            if (mapCameraManager == null)
                mapCameraManager = MapCameraManager.Instance;

            if (mapCameraManager == null)
            {
                Debug.LogWarning("La scène Map n'est pas chargée");
                return null;
            }

            return IsWide() ? mapCameraManager.ZoomOutPresetWide : mapCameraManager.ZoomOutPresetDefault;
        }
    }
}
