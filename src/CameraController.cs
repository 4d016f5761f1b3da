/*
 * Positions, aims and zooms the camera rig that follows the player. Initialize finds the cameras
 * and the player, then AdjustCamera sets the rig's depth and seeds the shared offset vector.
 * LateUpdate eases the holder toward offset and then turns it toward the player. MoveX and
 * ChangeOffsetY edit offset, and ChangeFov tweens the main and world-UI cameras together; each
 * tween keeps its coroutine handle so a new call stops the one still running.
 */
using UnityEngine;
using System.Collections;

public class CameraController : Manager<CameraController> {
    #region Components
    internal Camera MainCamera { get; private set; }
    internal Camera UICamera { get; private set; }

    internal Camera WorldUICamera { get; private set; }

    private PlayerBehaviour playerBehaviour;
    private Transform cameraHolderTransform;
    #endregion

    #region Coroutines
    Coroutine fovCoroutine;
    Coroutine moveCoroutine;
    #endregion

    #region Curves
    [SerializeField]
    private AnimationCurve fovCurve;
    [SerializeField]
    private AnimationCurve moveCurve;
    #endregion

    #region Variable Fields
    [SerializeField]
    private float smoothSpeed;
    [SerializeField]
    private Vector3 offset;
    [SerializeField]
    private Vector3 zoomInOffset;
    #endregion

    #region Coroutine

    /// <summary>
    /// Must run before the first LateUpdate, which uses the holder and player found here. Expects
    /// the holder at child 0, the UI camera at child 1, and the world-UI camera two levels under
    /// the holder.
    /// </summary>
    internal void Initialize() {
        MainCamera = Camera.main;

        cameraHolderTransform = transform.GetChild(0);
        UICamera = transform.GetChild(1).GetComponent<Camera>();
        WorldUICamera = cameraHolderTransform.GetChild(0).GetChild(0).GetComponent<Camera>();
        playerBehaviour = GameObject.FindGameObjectWithTag("Player").GetComponent<PlayerBehaviour>();

        AdjustCamera();
    }

    /// <summary>
    /// Sets depth so a span of twice the player's range plus 4 fills the screen width: times
    /// height/width gives the visible height, and dividing by 2·tan(20°) gives the distance for a
    /// 40° vertical view. Example: range 5 at 1920×1080 gives 14 × 0.5625 = 7.875, then 7.875 /
    /// 0.728 ≈ 10.8, so z ≈ -10.8.
    /// </summary>
    private void AdjustCamera() {
        float worldDistance = (playerBehaviour.PlayerControl.PlayerRange * 2) + 4;

        float screenPixelDistance = (worldDistance / Screen.width) * Screen.height;

        screenPixelDistance /= 2f * Mathf.Tan(20f * Mathf.Deg2Rad);

        Vector3 initPos = cameraHolderTransform.position;
        initPos.z = -screenPixelDistance;
        cameraHolderTransform.position = offset = initPos;

        // Must follow the z assignment because GetOffsetY reads the holder's current z.
        ChangeOffsetY(-0.3f, 40f);

        cameraHolderTransform.position = offset;
    }

    /// <summary>
    /// Example with z = -10.8 and fov 40: tan 40° ≈ 0.839, so 10.8 - 4/0.839 ≈ 6.0, and viewportY
    /// -0.3 gives 6.0 × -0.3 × -0.5 ≈ 0.9.
    /// </summary>
    private float GetOffsetY(float viewportY, float fov) {
        float distance = -cameraHolderTransform.position.z;
        float screenHeight = Mathf.Tan(fov * Mathf.Deg2Rad);
        float adjustedDistance = distance - (4 / screenHeight);

        return (adjustedDistance * viewportY) * -0.5f;
    }

    private void LateUpdate() {
        // Eases localPosition toward offset alone; the hero's position is not added here.
        Vector3 smoothedPosition = Vector3.Lerp(cameraHolderTransform.localPosition, offset, smoothSpeed * Time.deltaTime);
        cameraHolderTransform.localPosition = smoothedPosition;

        LookAtPlayer();
    }

    public void MoveX(float posX, float duration) {
        if (moveCoroutine != null) {
            StopCoroutine(moveCoroutine);
        }
        moveCoroutine = StartCoroutine(MovingX(posX, duration));
    }

    private IEnumerator MovingX(float posX, float duration) {
        float startX = cameraHolderTransform.localPosition.x;
        Transform target = playerBehaviour.PlayerControl.PlayerTransform;
        float elapsed = 0f;
        while (elapsed < duration) {
            elapsed += Time.deltaTime;
            // LerpUnclamped lets curve values outside 0–1 overshoot posX.
            float newPosX = Mathf.LerpUnclamped(startX, posX, moveCurve.Evaluate(elapsed / duration));
            offset.x = newPosX;
            if (Manager<TournamentEnvironmentHandler>.Instance) {
                Manager<TournamentEnvironmentHandler>.Instance.UpdatePosition();
            }
            yield return null;
        }
    }

    /// <summary>
    /// Turns only in yaw toward a point one unit above the player, keeping the current pitch and
    /// zeroing roll.
    /// </summary>
    private void LookAtPlayer() {
        Transform player = playerBehaviour.PlayerControl.PlayerTransform;

        Vector3 desiredPosition = player.position + Vector3.up;
        Quaternion lookRotation = Quaternion.LookRotation(desiredPosition - cameraHolderTransform.position);
        Vector3 eulerAngles = lookRotation.eulerAngles;
        eulerAngles.x = cameraHolderTransform.transform.eulerAngles.x;
        eulerAngles.z = 0;
        lookRotation = Quaternion.Euler(eulerAngles);
        cameraHolderTransform.transform.rotation = lookRotation;
    }

    public void ChangeOffsetY(float offsetY, float fov) {
        offset.y = GetOffsetY(offsetY, fov);
    }

    public void ChangeFov(float fov, float duration) {
        if (fovCoroutine != null) {
            StopCoroutine(fovCoroutine);
        }
        // Applies the angle at once; the running tween was stopped first so it cannot overwrite
        // this value.
        if (duration <= 0) {
            MainCamera.fieldOfView = WorldUICamera.fieldOfView = fov;
        }
        else {
            fovCoroutine = StartCoroutine(ChangingFov(fov, duration));
        }
    }

    private IEnumerator ChangingFov(float fov, float duration) {
        float elapsed = 0f;
        float startFov = MainCamera.fieldOfView;

        while (elapsed < duration) {
            elapsed += Time.deltaTime;
            float newFov = Mathf.Lerp(startFov, fov, fovCurve.Evaluate(elapsed / duration));
            MainCamera.fieldOfView = WorldUICamera.fieldOfView = newFov;
            yield return null;
        }
    }
    #endregion

    internal void EnableWorldUICamera(bool enable) {
        WorldUICamera.enabled = enable;
    }

    internal void ZoomIn() {
        Transform player = playerBehaviour.PlayerControl.PlayerTransform;

        Vector3 desiredPosition = player.position + zoomInOffset;
        // Each call covers 40% of the world-space gap, so a 10-unit gap becomes 6.
        Vector3 smoothedPosition = Vector3.Lerp(cameraHolderTransform.position, desiredPosition, 0.4f);
        cameraHolderTransform.position = smoothedPosition;
    }
}
