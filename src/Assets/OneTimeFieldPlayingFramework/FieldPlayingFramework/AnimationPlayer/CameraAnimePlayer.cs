/*
 * Drives a Camera found among this object's children from an animated GameObject, and defers to
 * other players registered in CameraManager. SetAnim registers the object, then Play snapshots the
 * camera and the StageManager obliqueness and starts the Animation. Each LateUpdate then copies
 * the animated object's pose onto the camera, reading clip planes and field of view from its
 * scale. A player does not write while another enabled, playing player has a higher Priority. When
 * the animation ends with auto destroy on, or the component is destroyed, OnDestroy unregisters
 * it, destroys the animated object and, unless turned off, restores the snapshot.
 */
using UnityEngine;
using System.Collections.Generic;

public class CameraAnimePlayer : MonoBehaviour
{
    // Camera管理
    private Camera targetCamera;
    /// <summary>
    /// Gate for LateUpdate: false after Awake, SetAnim and Stop, and true only after Play.
    /// </summary>
    private bool IsStart { get; set; }

    // アニメーション再生用データ
    private GameObject currentData;
    private Animation currentAnim;

    // Camera情報バックアップ
    private float backupNear = 0f;
    /// <summary>
    /// Filled by Play and written back by ReturnBackCameraTransform, so a restore returns the
    /// camera to its state at the last Play call.
    /// </summary>
    private float backupFar  = 0f;
    private float backupFov  = 0f;
    private Vector3 backupPosition  = Vector3.zero;
    private Quaternion backupRotation = Quaternion.identity;
    private Vector3 backupScale = Vector3.one;
    private Vector2 backupObliqueness = Vector2.zero;

    // Camera 管理設定
    private bool isReturnBackCameraTransform  = true;
    /// <summary>
    /// Both default to true, and the write-only properties below are the only way to change them.
    /// </summary>
    private bool isAutoDestroy                = true;

    /// <summary>
    /// 破棄時にカメラのTransform情報を戻すか
    /// </summary>
    public bool IsReturnBackCameraTransform {
        set {
            isReturnBackCameraTransform = value;
        }
    }
    
    /// <summary>
    /// アニメーション終了後に自動破棄設定
    /// </summary>
    public bool IsAutoDestroy {
        set {
            isAutoDestroy = value;
        }
    }

    /// <summary>
    /// 現在の再生ステータス（優先度実行設定）
    /// </summary>
    public float Priority 
    {
        // Compared in CheckPriority, where a strictly higher value on another playing player
        // suppresses this one. Awake sets it to 1.
        get;
        set;
    }

    /// <summary>
    /// 開始処理
    /// </summary>
    void Awake ()
    {
        Priority = 1.0f;
        // GetComponentInChildren also checks this object itself.
        this.targetCamera = this.GetComponentInChildren<Camera>();
        IsStart = false;
    }

    /// <summary>
    /// アニメーションデータを登録
    /// </summary>
    /// <param name="anime_obj">Anime_obj.</param>
    public void SetAnim(GameObject anime_obj)
    {
        currentData = anime_obj;
        // Stopping at once keeps the clip from running before Play. A null anime_obj throws here.
        currentAnim = currentData.GetComponent<Animation>();

        // カメラアニメーションの停止.
        if (currentAnim != null) {
            currentAnim.Stop();
        }

        IsStart = false;
    }

    /// <summary>
    /// 再生
    /// </summary>
    public void Play ()
    {
        // MEMO:UnityEditor上でカメラのパラメータを変更しつつ、シーン再生すると
        // 大幅にパラメータが切り替わるため、この位置でLock/Backupをとります.
        backupPosition = this.targetCamera.transform.position;
        backupRotation = this.targetCamera.transform.rotation;
        backupScale = this.targetCamera.transform.localScale;
        backupNear = this.targetCamera.nearClipPlane;
        backupFar  = this.targetCamera.farClipPlane;
        backupFov  = this.targetCamera.fieldOfView;
		backupObliqueness = StageManager.I.baseObliqueness;
        
        // カメラアニメーションの再生.
        if(currentAnim != null) {
            currentAnim.Play();
        }

        IsStart = true;
    }

    /// <summary>
    /// 停止
    /// </summary>
    public void Stop()
    {
        // Stopping does not restore the camera, which keeps the last pose applied until
        // ReturnBackCameraTransform or OnDestroy runs.
        IsStart = false;

        // カメラアニメーションの停止と巻き戻し.
        if(currentAnim != null) {
            currentAnim.Stop();
            currentAnim.Rewind();
        }
    }

    /// <summary>
    /// アニメーションの反映処理
    /// </summary>
    void LateUpdate ()
    {
        // 非開始時は処理を行わない.
        if(IsStart == false) {
            return;
        }

        // If the animated object was destroyed elsewhere, this component removes itself, and
        // OnDestroy then restores the camera if set to.
        if (currentData == null) {
            Destroy(this);
            return;
        }

        // 優先度の確認.
        if (CheckPriority() == false) {
            // A suppressed player also skips the auto destroy check below, so it stays alive while
            // outranked.
            return;
        }
       
        // カメラのアニメの反映. 
        this.targetCamera.transform.position   = currentData.transform.position;
        // The extra 180 degree turn about Y makes the camera face opposite the animated object's
        // forward axis.
        this.targetCamera.transform.rotation   = currentData.transform.rotation * Quaternion.Euler(0f, 180f, 0f);
        // Scale carries lens data: a scale of (0.3, 1000, 60) gives near 0.3, far 1000 and field
        // of view 60.
        this.targetCamera.camera.nearClipPlane = currentData.transform.localScale.x;
        this.targetCamera.camera.farClipPlane  = currentData.transform.localScale.y;
        this.targetCamera.camera.fieldOfView   = currentData.transform.localScale.z;
        // Obliqueness is zeroed on every applied frame, and the value saved by Play comes back in
        // ReturnBackCameraTransform.
        StageManager.I.baseObliqueness      = Vector2.zero;

        // アニメーション終了後に自動破棄設定であれば、オブジェクトを開放する.
        if (this.isAutoDestroy) {
            // This check comes after applying, so the final sampled frame reaches the camera
            // before removal.
            if(this.IsPlaying() == false) {
				Destroy(this);
			}
        }
    }

    /// <summary>
    /// 再生中か
    /// </summary>
    /// <returns><c>true</c>, if playing was ised, <c>false</c> otherwise.</returns>
    public bool IsPlaying ()
    {
        // 再生データが存在しない場合は処理しない.
        if (this.currentData == null || this.currentData.animation == null) {
            // Also false when the animated object has no Animation component.
            return false;
        }

        return this.currentData.animation.isPlaying;
    }

    /// <summary>
    /// アクティブかどうか
    /// MEMO:アニメーション終了後の非アクティブで破棄を行うパターン用.
    /// </summary>
    public bool IsActive ()
    {
        return this.currentData.activeInHierarchy;
    }
    
    /// <summary>
    /// 背景カメラのTransform情報を戻します.
    /// MEMO:一部、カメラのアニメーションによって、位置やパースなどのパラメータを変更することが可能であるため、
    /// カメラの挙動に不自然さが出て場合は、当メソッドを実行し、オリジナルの値に戻してあげてください。
    /// </summary>
    public void ReturnBackCameraTransform()
    {
        this.targetCamera.transform.position = backupPosition;
        this.targetCamera.transform.rotation = backupRotation;
        this.targetCamera.transform.localScale = backupScale;
        this.targetCamera.nearClipPlane = backupNear;
        this.targetCamera.farClipPlane = backupFar;
        this.targetCamera.fieldOfView = backupFov;
        // Obliqueness is restored only while a StageManager instance is valid, but the camera
        // values are always written.
        if(StageManager.IsValid())
		{
			StageManager.I.baseObliqueness = backupObliqueness;
		}
    }

    /// <summary>
    /// 優先度の確認
    /// </summary>
    private bool CheckPriority ()
    {
        List<CameraAnimePlayer> potList = CameraManager.I.CameraAnimationList;
        // With no list, every player passes.
        if (potList == null) {
            return true;
        }

        // 現在の優先度と比較.
        for (int i = 0; i < potList.Count; i++)
        {
            CameraAnimePlayer pot = potList[i];

            if (pot == null) {
                continue;
            }

            // 自分自身であれば処理をスキップ.
            if (pot == this) {
                continue;
            }

            // 無効化されていれば処理を実行しない.
            if (pot.enabled == false) {
                continue;
            }

            // 再生中でなければ処理を実行しない.
            if (pot.IsPlaying() == false) {
                continue;
            }
            
            // リストに登録されている対象のほうが優先度が高ければ該当処理は実行しない.
            if (this.Priority < pot.Priority) {
                // Equal priorities do not block, so two players with the same Priority both write
                // in the same frame.
                return false;
            }
        }

        return true;
    }

    /// <summary>
    /// 破棄された場合の処理.
    /// </summary>
    void OnDestroy()
    {
        // Unregistering first means other players' CheckPriority no longer sees this one.
        CameraManager.I.CameraAnimationListRemove(this);

        // ゲームオブジェクトが登録されている場合は破棄.
        if (this.currentData != null) {
            // The animated object belongs to this player and is destroyed with it.
            Destroy(this.currentData);
            this.currentData = null;
        }

        // Transform情報を戻す設定であれば処理を行う.
        if (isReturnBackCameraTransform) {
            // カメラの位置を初期状態に戻す.
            this.ReturnBackCameraTransform();
        }
    }

    /// <summary>
    /// スクリーン座標系からゲーム座標系への変換.
    /// </summary>
    /// <returns>The to stage position.</returns>
    /// <param name="touchPos">Touch position.</param>
    public Vector3 ConvertTouchPosToStagePos(Vector2 touchPos)
    {
        // ScreenToWorldPoint takes z as the distance in front of the camera. Using the camera's
        // height puts the point, for example, 10 units out for a camera at y 10, and the result is
        // then flattened onto y 0.
        Vector3 pos = new Vector3(touchPos.x, touchPos.y, targetCamera.transform.position.y);
        Vector3 tmp = targetCamera.ScreenToWorldPoint(pos);
        tmp.y       = 0.0f;

        return tmp;
    }
}
