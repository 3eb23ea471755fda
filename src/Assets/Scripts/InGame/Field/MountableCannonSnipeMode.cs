/*
 * Puts the player into a first-person aiming mode on a mounted cannon. Start moves the player onto
 * the cannon, hides the player model, snaps the camera to the cannon's point-of-view transform and
 * shows the snipe UI. Touch drags then build up clamped rotation offsets, which Update applies on
 * top of the POV rotation each frame. End restores the camera, player visibility and UI.
 * StartSnipeMode must run before Update, Shoot or EndSnipeMode, because it fills the POV and UI
 * fields.
 */
using UnityEngine;

public class MountableCannonSnipeMode : ISnipeMode, ISnipeCameraUpdater
{
    private const float CAM_ROTATE_SPEED = 10.0f;

    private Player m_player;
    private MountableCannon m_cannon;
    private UI_InGameSnipe m_uiSnipe;
    private Vector3 m_rotateAngles;
    private Transform m_povTrans;

    public MountableCannonSnipeMode(Player player, MountableCannon cannon)
    {
        m_player = player;
        m_cannon = cannon;
    }

    bool ISnipeMode.IsStatusValid()
    {
        return m_player != null && m_cannon != null;
    }

    void ISnipeMode.StartSnipeMode()
    {
        // Warp player.
        Vector3 playerPos = m_player.myTransform.position;
        Vector3 cannonPos = m_cannon.myTransform.position;
        Vector3 cannonRot = m_cannon.myTransform.eulerAngles;
        // Takes the cannon's x and z but keeps the player's own height; the facing copies only the
        // cannon's yaw.
        m_player.myTransform.position = new Vector3(cannonPos.x, playerPos.y, cannonPos.z);
        m_player.myTransform.eulerAngles = new Vector3(0f, cannonRot.y, 0f);
        m_player.TargetRotate = m_player.myTransform.rotation;
        m_player.Idle();

        // Reset the controller state.
        UserController uc = m_player.controller as UserController;
        uc.NormalAttackIndex = 0;
        uc.IsInvokeNextRolling = false;
        uc.ResetCharge(false);

        // Acquire snipe UI.
        Singleton<InGameManager>.I.InGameUI.AcquireCannonSnipe();
        m_uiSnipe = Singleton<InGameManager>.I.InGameUI.cannonSnipe;

        // Update.
        m_rotateAngles = Vector3.zero;
        // Must be set before StartSnipeModeCamera, which reads m_povTrans.
        m_povTrans = m_cannon.GetPOV();

        // Change the camera to POV mode.
        StartSnipeModeCamera();

        // Show UI.
        m_uiSnipe.gameObject.SetActive(true);
    }

    void ISnipeMode.EndSnipeMode()
    {
        // Undo POV mode.
        EndSnipeModeCamera();

        // Hide UI.
        m_uiSnipe.gameObject.SetActive(false);
    }

    void ISnipeCameraUpdater.Update(FieldCamera fieldCamera)
    {
        if (m_povTrans == null) {
            return;
        }

        var trans = fieldCamera.transform;
        // Multiplying on the right applies the offset in the POV's local space.
        var newRotation = m_povTrans.rotation * Quaternion.Euler(m_rotateAngles);
        trans.position = m_povTrans.position;
        // Position snaps to the POV but rotation eases: at 0.016 s per frame, t is 0.16, so the
        // camera closes about 16% of the remaining angle each frame.
        trans.rotation = Quaternion.Lerp(trans.rotation,
                                         newRotation,
                                         CAM_ROTATE_SPEED * Singleton<TimeManager>.I.DeltaTime3D);
        fieldCamera.ClearZoomSpeed();
    }

    bool ISnipeMode.IsControllable()
    {
        return m_cannon.IsControllable();
    }

    void ISnipeMode.HandleTouch(float xDiff, float yDiff)
    {
        // Confusion inverts the input.
        if (m_player.IsConfusion()) {
            xDiff = -xDiff;
            yDiff = -yDiff;
        }

        // Modify amounts
        m_cannon.TweakDiffAngles(ref xDiff, ref yDiff);

        // Apply rotation.
        UpdatePlayerDirection(xDiff, yDiff);
    }

    bool ISnipeMode.IsShootable()
    {
        return m_cannon.IsShootable();
    }

    void ISnipeMode.Shoot()
    {
        var fieldCamera = Singleton<CameraManager>.I.root3DFieldCamera;
        if (fieldCamera == null) {
            return;
        }
        // Fires from the camera's current pose, so the shot follows the view, including any easing
        // lag.
        m_cannon.Shoot(m_player, fieldCamera.transform.position, fieldCamera.transform.rotation);
        m_uiSnipe.Shake();
    }

    private void StartSnipeModeCamera()
    {
        var fieldCamera = Singleton<CameraManager>.I.root3DFieldCamera;
        if (fieldCamera == null) {
            return;
        }
        m_player.SetVisible(false);
        var trans = fieldCamera.transform;
        trans.position = m_povTrans.position;
        trans.rotation = m_povTrans.rotation;
        fieldCamera.StartSnipeMode(this);
    }

    private void EndSnipeModeCamera()
    {
        var fieldCamera = Singleton<CameraManager>.I.root3DFieldCamera;
        if (fieldCamera == null) {
            return;
        }
        fieldCamera.EndSnipeMode();
        m_player.SetVisible(true);
    }

    private void UpdatePlayerDirection(float xDiff, float yDiff)
    {
        // Horizontal drag becomes yaw about y, and vertical drag becomes pitch about x. On a 1000
        // px wide screen, a 100 px drag gives 1 degree.
        var m = new Vector3(yDiff / (Screen.width * 0.1f), xDiff / (Screen.width * 0.1f), 0.0f);
        // The offset is accumulated and then clamped, so it stays within the cannon's limits.
        m_rotateAngles = m_cannon.ClampAngles(m_rotateAngles + m);
    }
}
