/*
 * Drives one rune node icon: it holds a RuneDriveParam, picks the icon and mark sprites from it,
 * and shows a countdown gauge only on the home node. Init sets sprites, layout styles and an
 * optional PuniAnim before use. Open and Close start timed transitions to the large or small
 * NodeStyle, which UpdateAnimation advances each frame and snaps to the final layout when the
 * timer runs out. Left-side layouts are mirrored copies of the styles with x negated, and
 * OnChangeFriendIconSide switches between them. While opening, the PuniAnim sprite slides from the
 * origin toward the open position.
 */
using UnityEngine;
using System;

public class UI_InGameRuneDriveNode : MonoBehaviour
{

  [Serializable]
  public class NodeStyle
  {
    public Vector3 pos;
    public float scale = 1f;
    public float animTime;

    public NodeStyle()
    {
      
    }
    /// <summary>
    /// Copies the fields so the left variants can negate pos.x without changing the source styles;
    /// the right-side styles keep references to the objects passed in.
    /// </summary>
    public NodeStyle(NodeStyle src)
    {
      this.pos = src.pos;
      this.scale = src.scale;
      this.animTime = src.animTime;
    }
  }

  [Serializable]
  public class NodestyleInfo
  {
    public NodeStyle smallInfo;
    public NodeStyle largeInfo;
  }

  public class PuniAnim
  {
    public UISpriteAnimation puniAnim;
    public Vector3 startPos;
    public Vector3 endPos;
    public Vector3 startPosLeft;
    public Vector3 endPosLeft;

    public PuniAnim(UISpriteAnimation anim)
    {
      puniAnim = anim;
    }
    public void Open()
    {
      if (puniAnim != null)
      {
        // Open restarts the sprite animation from the start position, and Close hides it and puts
        // it back there.
        puniAnim.Reset();
        puniAnim.gameObject.SetActive(true);
        puniAnim.transform.localPosition = startPos;
      }
    }

    public void Close()
    {
      if (puniAnim != null)
      {
        puniAnim.gameObject.SetActive(false);
        puniAnim.Reset();
        puniAnim.transform.localPosition = startPos;
      }
    }

    public Vector3 GetStartPos(bool isLeft)
    {
      return isLeft == false ? startPos : startPosLeft;
    }
    public Vector3 GetEndPos(bool isLeft)
    {
      return isLeft == false ? endPos : endPosLeft;
    }

    /// <summary>
    /// Points the sprite along the path from start to end: start (0,0) and end (0,50) give atan2 90
    /// degrees plus 90, so z is 180; x and y rotation become 0.
    /// </summary>
    public void UpdateAngleZ(bool isLeft)
    {
      if (puniAnim != null)
      {
        Vector3 angle = new Vector3();
        var qua = puniAnim.transform.rotation;
        var start = (Vector2)GetStartPos(isLeft);
        var end = (Vector2)GetEndPos(isLeft);
        var x = end.x - start.x;
        var y = end.y - start.y;
        var d = Mathf.Atan2(y, x) * Mathf.Rad2Deg + 90f;
        angle.z = d;
        puniAnim.transform.eulerAngles = angle;
      }
    }
  }

  /// <summary>
  /// Opening and Closing last while the timer runs; UpdateAnimation then snaps to the final layout
  /// and sets Open or Close.
  /// </summary>
  private enum AnimState
  {
    Open,
    Close,
    Opening,
    Closing,
  }

  private NodeStyle m_SmallStyle;
  private NodeStyle m_LargeStyle;
  private NodeStyle m_SmallStyleLeft;
  private NodeStyle m_LargeStyleLeft;

  /// <summary>
  /// Target style of the current or last transition; stays null until Open, Close or an immediate
  /// variant runs.
  /// </summary>
  private NodeStyle m_NextStyle;

  /// <summary>
  /// Counts down from the target style's animTime to zero.
  /// </summary>
  private float m_AnimTimer = 0f;

  private AnimState m_AnimState = AnimState.Close;

  /// <summary>
  /// Selects the mirrored left styles and PuniAnim positions.
  /// </summary>
  private bool m_IsLeft = false;

  private PuniAnim m_PuniAnim = null;

  #region serialize

  [SerializeField]
  private UISprite m_RuneSprite;
  [SerializeField]
  private UISprite m_MarkSprite;
  [SerializeField]
  private UISlider m_GaugeSlider;
  [SerializeField]
  private UISprite m_RuneFrame;

  #endregion

  private bool m_IsHomeNode = false;

  public UISprite RuneSprite
  {
    get { return m_RuneSprite; }
  }

  public bool IsHomeNode
  {
    get { return m_IsHomeNode; }
  }

  private RuneDriveParam m_RunePower;

  public RuneDriveParam RunePower
  {
    get {
      return m_RunePower;
    }
  }

  public int CurrentRuneId
  {
    get
    {
      // A missing parameter reads as rune id 0.
      return RunePower == null ? 0 : RunePower.Id;
    }
  }

  public bool IsEquipped
  {
    get
    {
      return (m_RunePower != null) && (m_RunePower.IsEquipped);
    }
  }

  public void Setup(RuneDriveParam runePower)
  {
    m_RunePower = runePower;
    UpdateIconSprite();
    
  }

  public void Init(NodestyleInfo _style,PuniAnim puniAnim, UIAtlas uiAtlas,bool isHomeNode)
  {
    // The home flag is set before InitSprites because that call decides from it whether the gauge
    // slider is shown.
    m_IsHomeNode = isHomeNode;
    InitSprites(uiAtlas);
    if (_style != null)
    {
      SetupNodeStyleInfo(_style);
    } 
    if (puniAnim != null)
    {
      m_PuniAnim = puniAnim;
      m_PuniAnim.startPos = Vector3.zero;
      m_PuniAnim.startPosLeft = Vector3.zero;
      // Requires the styles to be set, either by the style argument here or by an earlier
      // SetupNodeStyleInfo; the PuniAnim end stops at 92.5% of the open position.
      m_PuniAnim.endPos = m_LargeStyle.pos * 0.925f;
      m_PuniAnim.endPosLeft = m_LargeStyleLeft.pos * 0.925f;
      m_PuniAnim.UpdateAngleZ(m_IsLeft);
    }

  }

  void Update()
  {
    UpdateAnimation();
  }

  public void UpdateGauge(float per)
  {
    // Shows the remaining part: per 0.25 gives a slider value of 0.75.
    m_GaugeSlider.value = 1f - per;
  }


  private void UpdateAnimation()
  {
    if (m_AnimTimer > 0f)
    {
      // Uses the 3D delta time of TimeManager when it exists, otherwise Unity's frame delta.
      m_AnimTimer -= Singleton<TimeManager>.IsValid() ? Singleton<TimeManager>.I.DeltaTime3D : Time.deltaTime;

      // Progress is 1 minus remaining over total: animTime 0.2 with 0.05 left gives 0.75.
      UpdateView(1f - (m_AnimTimer / m_NextStyle.animTime));
      return;
    }

    // Runs only after the timer reaches zero, so a transition always ends with an exact snap to
    // the target style.
    switch (m_AnimState)
    {
      case AnimState.Open:
      case AnimState.Close:
        break;
      case AnimState.Opening:
        Open_Immediate();
        break;
      case AnimState.Closing:
        Close_Immediate();
        break;
    }
  }

  public void SetupNodeStyleInfo(NodestyleInfo _style)
  {
    this.m_SmallStyle = _style.smallInfo;
    this.m_LargeStyle = _style.largeInfo;
    // Only the left variants are copied, because their pos.x is negated.
    this.m_SmallStyleLeft = new NodeStyle(_style.smallInfo);
    this.m_SmallStyleLeft.pos.x *= -1;
    this.m_LargeStyleLeft = new NodeStyle(_style.largeInfo);
    this.m_LargeStyleLeft.pos.x *=-1;
  }

  private void UpdateView(float delta)
  {
    // Each frame eases from the node's current scale and position rather than from fixed start
    // values.
    transform.localScale = (Vector2)(Vector2.one * Util.EaseOutQuad(transform.localScale.x, m_NextStyle.scale, delta));

    float x = Util.EaseOutQuad(transform.localPosition.x, m_NextStyle.pos.x, delta);
    float y = Util.EaseOutQuad(transform.localPosition.y, m_NextStyle.pos.y, delta);
    float z = Util.EaseOutQuad(transform.localPosition.z, m_NextStyle.pos.z, delta);

    // The current z position is kept.
    transform.localPosition = new Vector3(x, y, transform.localPosition.z);

    // The PuniAnim sprite moves only during Opening, interpolating linearly from its start to its
    // end position.
    if (m_PuniAnim != null && m_AnimState == AnimState.Opening)
    {
      Vector3 tmp = Vector3.zero;
      
      tmp.x = Mathf.Lerp(m_PuniAnim.GetStartPos(m_IsLeft).x, m_PuniAnim.GetEndPos(m_IsLeft).x, delta);
      tmp.y = Mathf.Lerp(m_PuniAnim.GetStartPos(m_IsLeft).y, m_PuniAnim.GetEndPos(m_IsLeft).y, delta);
      m_PuniAnim.puniAnim.transform.localPosition = tmp;
    }
  }

  private void UpdateView_Immediate()
  {
    if (m_NextStyle != null)
    {
      transform.localScale = (Vector2)(Vector2.one * m_NextStyle.scale);
      transform.localPosition = m_NextStyle.pos;
    }
  }
  

  public void Open()
  {
    m_NextStyle = GetLargeStyle();
    // The timer starts at the style's animTime, so a zero animTime makes the next Update snap at
    // once.
    m_AnimTimer = m_NextStyle.animTime;
    SetState(AnimState.Opening);
    if (m_PuniAnim != null)
    {
      m_PuniAnim.Open();  
    }
    
  }

  public void Open_Immediate()
  {
    m_NextStyle = GetLargeStyle();
    m_AnimTimer = 0f;
    SetState(AnimState.Open);
    UpdateView_Immediate();
  }

  public void Close()
  {
    m_NextStyle = GetSmallStyle();
    // Close skips the timer when no small style is set, leaving Closing to be finished by
    // UpdateAnimation.
    if (m_NextStyle != null)
    {
      m_AnimTimer = m_NextStyle.animTime;
    }
    SetState(AnimState.Closing);
    if (m_PuniAnim != null)
    {
      m_PuniAnim.Close();  
    }
  }

  public void Close_Immediate()
  {
    m_NextStyle = GetSmallStyle();
    m_AnimTimer = 0f;
    SetState(AnimState.Close);
    UpdateView_Immediate();
  }

  public void OnChangeFriendIconSide(bool isLeft)
  {
    m_IsLeft = isLeft;
    // Switching sides snaps the node closed with the style for the new side and turns the PuniAnim
    // sprite to the new direction.
    Close_Immediate();
    if (m_PuniAnim != null)
    {
      m_PuniAnim.UpdateAngleZ(m_IsLeft);
    }
  }

  private NodeStyle GetSmallStyle()
  {
    return m_IsLeft == false ? m_SmallStyle : m_SmallStyleLeft;
  }
  private NodeStyle GetLargeStyle()
  {
    return m_IsLeft == false ? m_LargeStyle : m_LargeStyleLeft;
  }
  private void SetState(AnimState _state)
  {
    m_AnimState = _state;
  }


  /// <summary>
  /// 所持ルーン能力をセットしてアイコンを更新
  /// </summary>
  public void UpdateIconSprite()
  {
    bool isEmpty = false;

    int runeId = CurrentRuneId;

    if (m_IsHomeNode == false)
    {
      // A non-home node shows as empty when its rune is equipped or its id is negative, and its
      // mark is hidden in that case.
      isEmpty = (IsEquipped == true || runeId < 0);
      if (m_MarkSprite != null)
      {
        m_MarkSprite.gameObject.SetActive(!isEmpty);
      }
    }
    else
    {
      // A home node shows the mark only for a positive id, and ids below 1 show as id 0.
      m_MarkSprite.gameObject.SetActive(runeId > 0);
      if (runeId < 1)
      {
        runeId = 0;
      }
    }

    if (isEmpty)
    {
      // An empty node uses the sprite name for id -1.
      runeId = -1;
    }

    SetIconSpriteName(RuneDriveParam.GetSpriteName(runeId));
  }

  /// <summary>
  /// アイコン更新
  /// </summary>
  /// <param name="name"></param>
  public void SetIconSpriteName(string name)
  {
    if (m_RuneSprite != null) m_RuneSprite.spriteName = name;
  }

  #region init method

  private void InitSprites(UIAtlas atlas)
  {
    SetAtlasSprite(m_RuneSprite, atlas);
    SetAtlasSprite(m_MarkSprite, atlas, "rune_mark");
    SetAtlasSprite(m_RuneFrame, atlas, "rune_base_03");
    if (m_GaugeSlider != null)
    {
      var guageObj = m_GaugeSlider.transform.GetComponent<UISprite>();
      SetAtlasSprite( guageObj, atlas, "rune_cristal_0001");
      // The slider's own sprite becomes its foreground; the gauge starts full and is active only
      // on the home node.
      m_GaugeSlider.foregroundWidget = guageObj;
      m_GaugeSlider.value = 1f;
      m_GaugeSlider.gameObject.SetActive(IsHomeNode);
    }

    // The mark starts visible until UpdateIconSprite decides otherwise.
    if (m_MarkSprite != null) m_MarkSprite.gameObject.SetActive(true);
  }

  /// <summary>
  /// With the default empty name, the rune sprite gets its atlas now and its icon later from
  /// UpdateIconSprite.
  /// </summary>
  private void SetAtlasSprite(UISprite uiSprite,UIAtlas atlas, string spriteName = "")
  {
    if (uiSprite != null)
    {
      uiSprite.atlas = atlas;
      uiSprite.spriteName = spriteName;
    }
  }

  #endregion

}
