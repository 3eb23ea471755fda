/*
 * Runs the sniping view for adventure play. Starting hides the player and hands the field camera
 * to this object through StartSnipeMode(this), saving the camera's field of view and target;
 * ending restores both and shows the player. While active, the camera updater places the camera
 * just ahead of the player at a set height, looking along the player's forward. Horizontal touch
 * drags turn the player and vertical drags set a zoom speed. StartSnipeMode must run before
 * HandleTouch and EndSnipeMode, since it sets the zoom margin and the UI reference they use.
 */
using UnityEngine;

public class AdventureSnipeMode : ISnipeMode, ISnipeCameraUpdater {

    private const float SNIPE_FORWARD_COORDINATE = 0.2f;
    private const float MARGIN_FOR_ZOOM_CONTROL_COORDINATE = 0.05f;

    private static readonly Vector3 SnipeCameraOffset = new Vector3(0f, 0.65f, 0f);

    private Player m_Player;
    private UI_InGameSnipe m_UISnipe;
    private float m_ZoomControlMargin;
    private float m_SnipeZoomSpeed;

    private StageObject m_PrevLookTarget;
    private float m_PrevFovY;

    public AdventureSnipeMode(Player player) {
        m_Player = player;
    }

    bool ISnipeMode.IsStatusValid() {
        return Singleton<InGameManager>.IsValid() && Singleton<InGameManager>.I.InGameUI.snipe != null;
    }

    void ISnipeMode.StartSnipeMode() {
        // The drag dead zone is 5% of screen height, for example 54 pixels on a 1080-pixel screen.
        m_ZoomControlMargin = MARGIN_FOR_ZOOM_CONTROL_COORDINATE * Screen.height;
        m_UISnipe = Singleton<InGameManager>.I.InGameUI.snipe;
        StartSnipeModeCamera();
        m_UISnipe.gameObject.SetActive(true);
    }

    void ISnipeMode.EndSnipeMode() {
        EndSnipeModeCamera();
        m_UISnipe.gameObject.SetActive(false);
    }

    void ISnipeCameraUpdater.Update(FieldCamera fieldCamera) {
        if (m_Player != null) {
            // プレイヤーが向いてる方向にカメラを向ける
            Vector3 playerForward = m_Player.myTransform.forward;
            Vector3 position = m_Player.myTransform.position + playerForward * SNIPE_FORWARD_COORDINATE;
            // Dropping y and then adding the offset puts the camera at world height 0.65, whatever
            // the player's own height.
            position.y = 0;
            position += SnipeCameraOffset;
            fieldCamera.transform.position = position;
            fieldCamera.transform.rotation = Util.LookRotation(playerForward);
        }

        // ズーム
        fieldCamera.ClearZoomSpeed();
        // Zoom speed scaled by frame time moves the target field of view, kept within 15 to 60
        // degrees; a speed of 100 at 0.02 seconds adds 2 degrees.
        fieldCamera.endFovY = Mathf.Clamp(m_SnipeZoomSpeed * Time.deltaTime + fieldCamera.endFovY, 15f, 60f);
        fieldCamera.LerpFovY();

        // ズーム速度はリセット(Updateが呼ばれるのはタッチがあったタイミングなので有効時のみ値が反映される)
        m_SnipeZoomSpeed = 0;
    }

    bool ISnipeMode.IsControllable() {
        return m_Player != null && m_Player.StateContext != null && m_Player.StateContext.CurrentState != null &&
            m_Player.StateContext.CurrentState.GetID() != CharacterState.ID.MountedObject;
    }

    void ISnipeMode.HandleTouch(float xDiff, float yDiff) {
        // 混乱状態なら逆の方向にターゲットロック
        if (m_Player.IsConfusion()) {
            // Both axes flip, so turning and zooming go the opposite way.
            xDiff *= -1f;
            yDiff *= -1f;
        }

        UpdatePlayerDirection(xDiff);
        UpdateZoomSpeed(yDiff);
    }

    bool ISnipeMode.IsShootable() {
        IState currentState = m_Player.StateContext.CurrentState;
        return currentState != null && currentState.GetID() == CharacterState.ID.Idle;
    }

    void ISnipeMode.Shoot() {
        m_UISnipe.ExecuteSnipeSkill(m_Player);
    }

    private void StartSnipeModeCamera() {
        FieldCamera fieldCamera = Singleton<CameraManager>.I.root3DFieldCamera;
        // Without a field camera the player stays visible and nothing is saved.
        if (fieldCamera == null) {
            return;
        }

        m_Player.SetVisible(false);

        // ズーム
        fieldCamera.StartSnipeMode(this);

        // 情報を退避
        m_PrevFovY = fieldCamera.endFovY;
        m_PrevLookTarget = fieldCamera.TargetCharacter;
    }

    private void EndSnipeModeCamera() {
        FieldCamera fieldCamera = Singleton<CameraManager>.I.root3DFieldCamera;
        if (fieldCamera == null) {
            return;
        }

        fieldCamera.EndSnipeMode();

        // 退避した情報を戻してカメラ情報を再設定
        fieldCamera.TargetCharacter = m_PrevLookTarget;
        fieldCamera.endFovY = m_PrevFovY;
        fieldCamera.ApplyFovY();

        // プレイヤー表示
        m_Player.SetVisible(true);
    }

    /// <summary>
    /// プレイヤーの向きをスコープモードを有効にしたX座標変化量で回転する
    /// </summary>
    private void UpdatePlayerDirection(float xDiff) {
        // Drag becomes yaw relative to the current facing: on a 1920-pixel wide screen, 384 pixels
        // of drag turns the player 2 degrees.
        m_Player.TargetRotate = m_Player.myTransform.rotation * Quaternion.Euler(0f, xDiff / (Screen.width * 0.1f), 0f);
    }

    /// <summary>
    /// スコープモードを有効にしたY座標変化量でズームする
    /// </summary>
    private void UpdateZoomSpeed(float yDiff) {
        FieldCamera fieldCamera = Singleton<CameraManager>.I.root3DFieldCamera;
        // Drags shorter than the margin leave the previous zoom speed. Longer ones have the margin
        // taken off, so with a 54-pixel margin a drag of 80 gives speed 26 and a drag of -80 gives
        // -26.
        if (fieldCamera == null || Mathf.Abs(yDiff) < m_ZoomControlMargin) {
            return;
        }

        // 一定の距離まで動かした場合に比較的小さい速度となってしまうため、その分の速度差を足し込む
        yDiff -= Mathf.Sign(yDiff) * m_ZoomControlMargin;

        // ズーム値をスワイプした距離に応じて増加する
        m_SnipeZoomSpeed = yDiff;
    }
}
