/*
 * Shows one rune-drive font sprite that pops up at a 3D world position in the 2D UI, rises, then
 * fades out and hides itself. Init configures the sprite, hides the object, parents it under the
 * in-game damage font root and builds two EasyAnim tweens. The appear tween moves the sprite to
 * local y 100 and scale one over 0.4 seconds. Its completion starts the disappear tween, which
 * moves the sprite to y 120 over 0.5 seconds while fading alpha and then deactivates the object.
 * StartAnim may be called again on the same instance because ResetAnim first stops both tweens and
 * restores the start pose. Update ticks both tweens each frame.
 */
using UnityEngine;
using System;

public class UI_InGameRuneDriveFont : MonoBehaviour
{
  public const string FONT_PATH = "InGame/RuneDrive/UI_InGameRuneDriveFont.prefab";

  /// <summary>
  /// The child sprite that the tweens move, scale and fade; looked up again in StartAnim if it is
  /// still null.
  /// </summary>
  private UISprite fontSprite;
  /// <summary>
  /// An optional child texture that is used when the requested name is not in the sprite's atlas.
  /// </summary>
  private UITexture fontTexture;

  public void Init(UIAtlas atlas, string spriteName)
  {
    // スプライト設定
    fontSprite = GetComponentInChildren<UISprite>();
    // Init must run before StartAnim, because the tweens and the parenting are only set up here.
    fontTexture = GetComponentInChildren<UITexture>();
    SetAtlasSprite(atlas, spriteName);

    gameObject.SetActive(false);

    // Reparents under the damage font root kept by InGameManager.
    transform.parent = Singleton<InGameManager>.I.InGameUI.damageFontRoot;

    // move
    m_AnimSpriteAppear = new EasyAnim(
      fontSprite.gameObject,
      Vector3.up * 100f,
      Vector3.one,
      true,
      0.4f,
      null,
      OnCompleteMove
      );

    // erase
    m_AnimSpriteDisappear = new EasyAnim(
      fontSprite.gameObject,
      Vector3.up * 120f,
      null,
      true,
      0.5f,
      OnUpdateErase,
      OnCompleteErase
      );
  }

  private EasyAnim m_AnimSpriteAppear = null;
  private EasyAnim m_AnimSpriteDisappear = null;

  /// <summary>
  /// Both tweens return at once while ended, so ticking them every frame costs little when idle.
  /// </summary>
  void Update()
  {
    if (m_AnimSpriteDisappear != null)
    {
      m_AnimSpriteDisappear.UpdateAnim();
    }
    if (m_AnimSpriteAppear != null)
    {
      m_AnimSpriteAppear.UpdateAnim();
    }
  }

  #region sprite methods

  /// <summary>
  /// スプライトをセットする.
  /// </summary>
  /// <param name="spriteName">スプライト名.</param>
  private void SetSprite(string spriteName)
  {
    if (fontSprite != null)
    {
      // スプライト
      fontSprite.spriteName = spriteName;
      fontSprite.MakePixelPerfect();

      // テクスチャがあるならセット
      if (fontTexture != null)
      {
        // The texture is cleared first, so a name that the atlas holds leaves no leftover texture
        // from an earlier call.
        fontTexture.mainTexture = null;

        // Only names missing from the sprite's atlas fall back to a texture loaded through
        // ResourceManager, using the path that UI_InGameRuneDrive.CreateTextureFullPath builds.
        if ((fontSprite.atlas.GetSprite(spriteName) == null))
        {
          fontTexture.mainTexture =
            Singleton<ResourceManager>.I.Load(UI_InGameRuneDrive.CreateTextureFullPath(spriteName))
            as Texture;
          fontTexture.MakePixelPerfect();
        }

      }
    }
  }

  /// <summary>
  /// アトラスとスプライトをセットする
  /// </summary>
  /// <param name="atlas">スプライトのアトラス</param>
  /// <param name="spriteName">スプライト名</param>
  private void SetAtlasSprite(UIAtlas atlas, string spriteName)
  {
    if (fontSprite != null)
    {
      fontSprite.atlas = atlas;
      fontSprite.spriteName = spriteName;
      fontSprite.MakePixelPerfect();
    }
  }

  #endregion

  private void ResetAnim(Vector3 startWorldPos)
  {
    if (m_AnimSpriteAppear != null)
    {
      // End always runs the completion callback, so ending the appear tween here starts the
      // disappear tween through OnCompleteMove, and the next End stops it again and hides the
      // object; after both calls nothing is running.
      m_AnimSpriteAppear.End();
    }
    if (m_AnimSpriteDisappear != null)
    {
      m_AnimSpriteDisappear.End();
    }

    // The world point is projected to the screen through the 3D camera and back into world space
    // through the 2D UI camera, so the popup appears over the 3D position.
    Vector3 startScreenPos = Singleton<CameraManager>.I.root3D.camera.WorldToScreenPoint(startWorldPos);
    Vector3 startPos = Singleton<CameraManager>.I.root2D.camera.ScreenToWorldPoint(startScreenPos);
    // A fixed z places the popup at one depth in the UI regardless of the projected value.
    startPos.z = -0.05f;

    transform.position = startPos;

    // Progress 0 restores alpha to 1 after an earlier fade.
    OnUpdateErase(0f);

    fontSprite.transform.localPosition = Vector3.up * 60f;
    // The sprite starts at local y 60 with zero height, so the appear tween grows it to full scale
    // while it rises from 60 to 100.
    fontSprite.transform.localScale = new Vector3(1f,0f,1f);

    
  }

  public void StartAnim(Vector3 startWorldPos, string name)
  {
    if (fontSprite == null)
    {
      fontSprite = GetComponentInChildren<UISprite>();
    }

    SetSprite(name);

    ResetAnim(startWorldPos);

    // Activation comes after ResetAnim, whose End calls deactivate the object through
    // OnCompleteErase.
    gameObject.SetActive(true);

    if (m_AnimSpriteAppear != null)
    {
      m_AnimSpriteAppear.Start();
    }

    // The root scale is set to 0.75 each time; the tweens change only the child sprite.
    transform.localScale = Vector3.one * 0.75f;
  }

  private void OnCompleteMove()
  {
    // Rotation is reset before the fade starts.
    transform.rotation = Quaternion.identity;

    if (m_AnimSpriteDisappear != null)
    {
      m_AnimSpriteDisappear.Start();
    }
  }

  private void OnUpdateErase(float value)
  {
    // Only the alpha changes: progress 0.3 gives alpha 0.7, and progress 1 makes the sprite fully
    // transparent.
    fontSprite.color = new Color(fontSprite.color.r
        , fontSprite.color.g
        , fontSprite.color.b
        , 1f-value);
  }

  private void OnCompleteErase()
  {
    gameObject.SetActive(false);
  }
  
  /// <summary>
  /// 時間経過処理補助クラス
  /// </summary>
  public class EasyAnim
  {
    private GameObject m_Target = null; // 対象GameObject
    /// <summary>
    /// A null goal leaves that property untouched during the tween.
    /// </summary>
    private Vector3? m_GoalPos = null; // 最終位置
    private Vector3? m_GoalScale = null; // 最終スケール
    private bool m_IsLocal = false; // trueで localPositionやlocalScaleを処理
    private float m_Time = 0f; // 時間
    private System.Action<float> m_OnUpdate = null; // 事前処理用コールバック
    private System.Action m_OnComplete = null; // 終了時コールバック

    /// <summary>
    /// One scratch vector is shared by UpdatePosition and UpdateScale; each writes the result to
    /// the transform before the other reuses it.
    /// </summary>
    private Vector3 m_TmpVector = Vector3.zero; // 計算用バッファ
    private Vector3 m_StartPos = Vector3.zero; // 初期化時のtransform位置
    private Vector3 m_StartScale = Vector3.zero; // 初期化時のtransformスケール
    private float m_SpendTime = 0f; // 経過時間
    private bool m_IsEnd = false; // 終了判定

    /// <summary>
    /// コンストラクタ
    /// </summary>
    /// <param name="target">対象gameObject</param>
    /// <param name="goalPos">最終位置</param>
    /// <param name="goalScale">最終スケール</param>
    /// <param name="isLocal">trueの場合はlocaPosition, localScaleを操作する</param>
    /// <param name="time">移動時間</param>
    /// <param name="onUpdate">経過コールバック</param>
    /// <param name="onComplete">終了コールバック</param>
    public EasyAnim(GameObject target, Vector3? goalPos, Vector3? goalScale, bool isLocal, float time, System.Action<float> onUpdate, System.Action onComplete)
    {
      Setup(target, goalPos, goalScale, isLocal, time, onUpdate, onComplete);
    }

    /// <summary>
    /// 経過割合.
    /// </summary>
    /// <value>The spend percent.</value>
    private float SpendPercent
    {
      // Progress is elapsed time over duration and is not clamped, so with a 0.4 duration a final
      // tick at 0.41 seconds gives 1.025 just before End.
      get { return m_SpendTime / m_Time; }
    }

    /// <summary>
    /// 終了しているか.
    /// </summary>
    /// <value><c>true</c> if this instance is end; otherwise, <c>false</c>.</value>
    public bool IsEnd
    {
      get { return m_IsEnd; }
    }

    /// <summary>
    /// パラメータ設定.
    /// </summary>
    /// <param name="target">対象gameObject</param>
    /// <param name="goalPos">最終位置</param>
    /// <param name="goalScale">最終スケール</param>
    /// <param name="isLocal">trueの場合はlocaPosition, localScaleを操作する</param>
    /// <param name="time">移動時間</param>
    /// <param name="onUpdate">経過コールバック</param>
    /// <param name="onComplete">終了コールバック</param>
    public void Setup(GameObject target, Vector3? goalPos, Vector3? goalScale, bool isLocal, float time, System.Action<float> onUpdate, System.Action onComplete)
    {
      m_Target = target;
      m_GoalPos = goalPos;
      m_GoalScale = goalScale;
      m_IsLocal = isLocal;
      m_Time = time;
      m_OnUpdate = onUpdate;
      m_OnComplete = onComplete;

      m_SpendTime = 0f;
      // A new setup starts in the ended state, so UpdateAnim does nothing until Start is called.
      m_IsEnd = true;
    }

    /// <summary>
    /// 処理開始.
    /// </summary>
    public void Start()
    {
      if (m_Target == null)
      {
        return;
      }

      // Start values are taken from the target as it is at Start, so the tween eases from wherever
      // the transform was left.
      m_StartPos = m_IsLocal ? m_Target.transform.localPosition : m_Target.transform.position;
      m_StartScale = m_Target.transform.localScale;
      m_SpendTime = 0f;
      m_IsEnd = false;
    }

    /// <summary>
    /// 更新
    /// </summary>
    public void UpdateAnim()
    {
      if (m_IsEnd)
      {
        return;
      }

      // Time advances with the UI delta of TimeManager.
      m_SpendTime += Singleton<TimeManager>.I.DeltaTimeUI;

      // 割合
      var per = SpendPercent;

      // 位置更新
      UpdatePosition(per);

      // スケール更新
      UpdateScale(per);

      // コールバック
      Util.SafeInvoke(m_OnUpdate, per);

      // End runs on the tick that reaches the duration, after that tick's position, scale and
      // callback updates.
      if (m_SpendTime >= m_Time)
      {
        End();
      }
    }

    /// <summary>
    /// 処理終了.
    /// </summary>
    public void End()
    {
      m_IsEnd = true;
      Util.SafeInvoke(m_OnComplete);
    }

    /// <summary>
    /// 位置更新.
    /// </summary>
    /// <param name="per">割合(0～1)</param>
    private void UpdatePosition(float per)
    {
      if (m_GoalPos == null)
      {
        return;
      }

      // 移動処理.
      m_TmpVector.x = Util.EaseOutQuad(m_StartPos.x, (float)m_GoalPos.Value.x, per);
      m_TmpVector.y = Util.EaseOutQuad(m_StartPos.y, (float)m_GoalPos.Value.y, per);
      m_TmpVector.z = Util.EaseOutQuad(m_StartPos.z, (float)m_GoalPos.Value.z, per);

      if (m_IsLocal)
      {
        m_Target.transform.localPosition = m_TmpVector;
      }
      else
      {
        m_Target.transform.position = m_TmpVector;
      }
    }

    /// <summary>
    /// スケール更新.
    /// </summary>
    /// <param name="per">割合(0～1)</param>
    private void UpdateScale(float per)
    {
      if (m_GoalScale == null)
      {
        return;
      }

      // 移動処理.
      m_TmpVector.x = Util.EaseOutQuad(m_StartScale.x, (float)m_GoalScale.Value.x, per);
      m_TmpVector.y = Util.EaseOutQuad(m_StartScale.y, (float)m_GoalScale.Value.y, per);
      m_TmpVector.z = Util.EaseOutQuad(m_StartScale.z, (float)m_GoalScale.Value.z, per);

      m_Target.transform.localScale = m_TmpVector;
    }

  }

}
