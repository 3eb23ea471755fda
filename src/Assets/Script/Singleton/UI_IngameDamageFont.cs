/*
 * Shows floating damage numbers. Create adds this component to a new GameObject under the given
 * parent and calls Init once. Init builds the aggregator and an offset table, then reads the three
 * aggregation flags from the global config when it is available. DrawDamageText hands each hit to
 * DrawDamageText_Impl. With aggregation off, that method creates the main number at once, plus an
 * element number shifted right. With aggregation on, special colours are drawn directly and all
 * other hits go to the aggregator as a main/sub pair. Critical and weak/resist labels are drawn
 * directly, raised by a caller-given height.
 */
using UnityEngine;

public class UI_IngameDamageFont : MonoBehaviour
{

  /// <summary>
  /// 防衛対象でダメージ数字を出すためのオフセットベクトルキャッシュ用.
  /// </summary>
  private Vector3 OffsetBaseVector = new Vector3(0.0f, -20.0f, 0.0f);

  /// <summary>
  /// 防衛対象でダメージ数字を順次ずらして出すためのオフセット数.
  /// </summary>
  private int OffsetCount = 5;

  /// <summary>
  /// 防衛対象でダメージ数字を出すためのオフセット単位ベクトル.
  /// </summary>
  private Vector3 OffsetUnitVector = new Vector3( 0, -16.0f, 0.05f);
  /// <summary>
  /// 生成済みかどうか.
  /// </summary>
  private bool Initialized = false;

  /// <summary>
  /// オフセットベクトルキャッシュ.
  /// </summary>
  private Vector3[] OffsetVectors;

  /// <summary>
  /// オフセットベクトルのキャッシュ数.
  /// </summary>
  private int OffsetVectorCount;

  /// <summary>
  /// Default false. Init copies these from the config, or callers set them through the SetEnable
  /// methods; the non-aggregate path ignores the critical flag.
  /// </summary>
  private bool m_DoAggregate = false;
  private bool m_doCriticalAggregate = false;
  private bool m_doDigitAggregate = false;

  /// <summary>
  /// Settings for one number, passed to DamageDataAggregator.CreateDamageText or bundled into
  /// AddDamage; isPlus marks the secondary element value.
  /// </summary>
  public class DamageFontParam
  {
    public int victimId;
    public bool isPlus;
    public bool isWeakElement;
    public bool isRegistElement;
    public int damage_value;
    public Vector3 fontStartPosition;
    public Vector3 attacker_pos;
    public Vector3 offset2D;
    public DamageData.Efficacy damageEfficacy;
    public DamageFontBase.ColorType fontColorType;
    public bool isDigitAggregate;
    public bool isCriticalAggregate;

    public int attackerTeamId;
  }

  /// <summary>
  /// Built lazily by CreateAggregator; while null, aggregated hits are dropped and FindDamageFont
  /// returns null.
  /// </summary>
  private DamageDataAggregator m_Aggregator;

  /// <summary>
  /// ダメージフォント制御のインスタンスを生成する
  /// </summary>
  public static UI_IngameDamageFont Create(Transform parent)
  {
    // ゲームオブジェクト生成
    GameObject obj = new GameObject("DamageFontFactory", typeof(UI_IngameDamageFont));
    // The parent is set before Init, so Init already runs with the object in its final hierarchy.
    obj.transform.parent = parent;

    // コンポーネント追加
    UI_IngameDamageFont damageFontFactory = obj.GetComponent<UI_IngameDamageFont>();

    // Passing the type to the GameObject constructor adds the component, so this lookup normally
    // finds it; Init runs only when it does.
    if (damageFontFactory != null)
    {
      damageFontFactory.Init();
    }

    return damageFontFactory;
  }

  public void SetEnableAggretation(bool enable)
  {
    m_DoAggregate = enable;
  }

  public void SetEnableCriticalAggregation(bool enable)
  {
    m_doCriticalAggregate = enable;
  }

  public void SetEnableDigitAggregation(bool enable)
  {
    m_doDigitAggregate = enable;
  }

  /// <summary>
  /// 初期化.
  /// </summary>
  private void Init()
  {
    // Repeated calls return here, so the table and aggregator are not rebuilt and the config is
    // not reread.
    if (Initialized == true)
    {
      // 初期化ずみ.
      return;
    }
    CreateAggregator();
    CreateInitialOffsetVector(OffsetCount, OffsetUnitVector);

    // If the manager or its config is missing, the flags keep their current values (false unless a
    // setter ran).
    if (Singleton<GlobalDataManager>.IsValid()
      && Singleton<GlobalDataManager>.I.m_Config != null)
    {
      SetEnableAggretation(Singleton<GlobalDataManager>.I.m_Config.doAggregateDamage);
      SetEnableCriticalAggregation(Singleton<GlobalDataManager>.I.m_Config.doAggregateCriticalDamage);
      SetEnableDigitAggregation(Singleton<GlobalDataManager>.I.m_Config.doAggregateDamageDigit);
    }

    Initialized = true;
  }

  private void CreateAggregator()
  {
    // Keeps an existing aggregator, so calling this again does not discard collected damage.
    if (m_Aggregator == null)
    {
      m_Aggregator = DamageDataAggregator.Create();
    }
  }

  /// <summary>
  /// 初期オフセットベクトル生成.
  /// </summary>
  /// <param name="count">オフセットベクトル数.</param>
  /// <param name="plus_vec">オフセットベクトル加算値.</param>
  private void CreateInitialOffsetVector(int count, Vector3 plus_vec)
  {
    Vector3 start_pos = OffsetBaseVector;
    // GetOffsetVector wraps indexes modulo this count, so the count must be above zero.
    OffsetVectors = new Vector3[count];
    for (int i = 0; i < count; ++i)
    {
      OffsetVectors[i] = start_pos + (plus_vec * i);
    }
    OffsetVectorCount = count;
  }

  /// <summary>
  /// ダメージフォントの表示位置取得.
  /// </summary>
  /// <param name="color_type">フォント色.</param>
  /// <param name="played_cout">同条件追加数.</param>
  private Vector3 GetPivotPos(DamageFontBase.ColorType color_type, int played_cout)
  {
    Vector3 result = Vector3.zero;
    // The first five colour types all share the base offset. ToEnemy and any other type instead
    // cycle through the table, so repeated numbers do not overlap.
    switch (color_type)
    {
      case DamageFontBase.ColorType.ToUser:
      case DamageFontBase.ColorType.Bee_Infest:
      case DamageFontBase.ColorType.Poison:
      case DamageFontBase.ColorType.Burning:
      case DamageFontBase.ColorType.Judgment:// 防衛対象
        result = OffsetBaseVector;
        break;
      case DamageFontBase.ColorType.ToEnemy:
      default: // 通常
        // 重ならないようにオフセットごとに返す
        result = GetOffsetVector(played_cout);
        break;
    }
    return result;
  }

  /// <summary>
  /// オフセットの単位ベクトル取得.
  /// </summary>
  /// <param name="index">加算数.</param>
  private Vector3 GetOffsetVector(int index)
  {
    if (Initialized == false
    || OffsetVectors == null)
    {
      return OffsetBaseVector;
    }
    // Wraps the index onto the table: index 7 with 5 slots gives slot 2, (0,-52,0.1).
    int adjust = index % OffsetVectorCount;
    return OffsetVectors[adjust];
  }


  /// <summary>
  /// Returns null when no aggregator exists; otherwise returns the aggregator's result for this
  /// victim and attacker team.
  /// </summary>
  public AggregateDamageFont FindDamageFont(int victimId, int attackerTeamId)
  {
    if (m_Aggregator == null)
    {
      return null;
    }

    return m_Aggregator.FindDamageFont(victimId, attackerTeamId);
  }

  /// <summary>
	/// 数字表示.
	/// </summary>
	/// <param name="damage_value">ダメージ値.</param>
	/// <param name="font_color_type">フォントカラー.</param>
    /// <param name="element_value">属性ダメージ値.</param>
    /// <param name="element_type">属性タイプ.</param>
	/// <param name="base_position">表示基準座標.　数字はこの高さから表示される.</param>
	/// <param name="attacker_position">ダメージ発動座標.背景用に渡す.</param>
	/// <param name="damage_efficacy">通常/会心/急所 指定する.</param>
    /// <param name="victim_info">被害対象の情報</param>
    public void DrawDamageText(int damage_value, DamageFontBase.ColorType font_color_type, int element_value, Refer.ElementType element_type,
                               Vector3 base_position, Vector3 attacker_position, DamageData.Efficacy damage_efficacy, DamageData.VictimInfo victim_info,
                               int attackerTeamId)
    {

        // Public entry point; all work happens in DrawDamageText_Impl.
        DrawDamageText_Impl(damage_value, font_color_type, element_value, element_type, base_position, attacker_position, damage_efficacy, victim_info, attackerTeamId);
    }

  /// <summary>
  /// 数字実体表示.
  /// </summary>
  /// <param name="damage_value">ダメージ値.</param>
  /// <param name="font_color_type">フォントカラー.</param>
  /// <param name="element_value">属性ダメージ値.</param>
  /// <param name="element_type">属性タイプ.</param>
  /// <param name="base_position">表示基準座標.　数字はこの高さから表示される.</param>
  /// <param name="attacker_position">ダメージ発動座標.背景用に渡す.</param>
  /// <param name="damage_efficacy">通常/会心/急所 指定する.</param>
  /// <param name="victim_info">被害対象の情報</param>
  private void DrawDamageText_Impl(int damage_value, DamageFontBase.ColorType font_color_type, int element_value, Refer.ElementType element_type,
                                   Vector3 base_position, Vector3 attacker_position, DamageData.Efficacy damage_efficacy, DamageData.VictimInfo victim_info,
                                   int attackerTeamId)
  {
    // Non-aggregated path: each hit spawns its own number(s) immediately.
    if (!m_DoAggregate)
    {
      DamageFontParam fontParam = new DamageFontParam();
      fontParam.damage_value = damage_value;
      fontParam.fontStartPosition = base_position;
      fontParam.attacker_pos = attacker_position;
      // No 2D shift for the main number; only the element number below gets one.
      fontParam.offset2D = Vector3.zero;
      fontParam.damageEfficacy = damage_efficacy;
      fontParam.fontColorType = font_color_type;
      fontParam.victimId = victim_info.victimID;
      fontParam.isDigitAggregate = m_doDigitAggregate;
      fontParam.attackerTeamId = attackerTeamId;

      DamageFont damageFont = DamageDataAggregator.CreateDamageText(fontParam);
      // An element number appears only for a positive element value; zero or negative shows the
      // main number alone.
      if (element_value > 0)
      {
        // Places the element number half the main number's reported width to the right, so the two
        // sit side by side.
        Vector3 offset_pos = new Vector3(damageFont.GetWidth() * 0.5f, 0, 0);
        fontParam = new DamageFontParam();
        fontParam.isPlus = true;
        fontParam.damage_value = element_value;
        fontParam.fontStartPosition = base_position;
        fontParam.attacker_pos = attacker_position;
        fontParam.offset2D = offset_pos;
        fontParam.damageEfficacy = DamageData.Efficacy.Normal;
        // Uses the element's colour; element types without a mapping fall back to the main
        // number's colour.
        fontParam.fontColorType = ParseElementToColor(element_type, font_color_type);
        fontParam.victimId = victim_info.victimID;
        fontParam.isDigitAggregate = m_doDigitAggregate;
        fontParam.attackerTeamId = attackerTeamId;

        DamageDataAggregator.CreateDamageText(fontParam);
      }
    }
    else
    {
      // Aggregated path; if no aggregator exists, nothing is drawn for this hit.
      if (m_Aggregator != null)
      {
        DamageFontParam fontParam = new DamageFontParam();
        fontParam.damage_value = damage_value;
        fontParam.fontStartPosition = base_position;
        fontParam.attacker_pos = attacker_position;
        fontParam.offset2D = OffsetBaseVector;
        fontParam.damageEfficacy = damage_efficacy;
        fontParam.fontColorType = font_color_type;
        fontParam.victimId = victim_info.victimID;
        fontParam.isDigitAggregate = m_doDigitAggregate;
        // Only the aggregated main number carries the critical-aggregation flag; the element
        // sub-number never sets it.
        fontParam.isCriticalAggregate = m_doCriticalAggregate;
        fontParam.attackerTeamId = attackerTeamId;

        DamageFontParam mainFont = fontParam;

        // Special colour types skip the aggregator and are drawn directly, and their element value
        // is not shown.
        if (DamageFontBase.IsSpecialColorType(font_color_type))
        {
          DamageDataAggregator.CreateDamageText(mainFont);
        }
        else
        {
          if (element_value > 0)
          {
            // 通常属性
            fontParam = new DamageFontParam();
            fontParam.isPlus = true;
            fontParam.damage_value = element_value;
            fontParam.fontStartPosition = base_position;
            fontParam.attacker_pos = attacker_position;
            fontParam.offset2D = OffsetBaseVector;
            fontParam.damageEfficacy = DamageData.Efficacy.Normal;
            fontParam.fontColorType = ParseElementToColor(element_type, font_color_type);
            fontParam.victimId = victim_info.victimID;
            fontParam.isDigitAggregate = m_doDigitAggregate;
            fontParam.attackerTeamId = attackerTeamId;

            DamageFontParam subFont = fontParam;
            // Main and element values go in as one pair, so the aggregator can combine them
            // together.
            m_Aggregator.AddDamage(mainFont, subFont);
          }
          else
          {
            // Without element damage the pair has a null sub-entry.
            m_Aggregator.AddDamage(mainFont, null);
          }
        }
      }
    }
  }

  /// <summary>
  /// 会心描画.
  /// </summary>
  public void DrawCriticalText(Vector3 base_position, float height)
  {
    // Lifts the critical label straight up by height in world units above base_position.
    DamageDataAggregator.DrawCritical(base_position + Vector3.up * height );
  }

  /// <summary>
  /// 弱点/耐性 描画.
  /// </summary>
  public void DrawWeakResistText(Vector3 base_position, float height,
                                 DamageData.WeakResistType weak_resist,
                                 Refer.WeaponAttribute weapon_attribute)
  {
    DamageDataAggregator.DrawWeakResistFont(base_position + Vector3.up * height, weak_resist, weapon_attribute);
  }
  /// <summary>
  /// Maps the five element types to their own colours; every other element type returns
  /// default_color_type.
  /// </summary>
  public static DamageFontBase.ColorType ParseElementToColor(Refer.ElementType element_type,
                                                              DamageFontBase.ColorType default_color_type = DamageFontBase.ColorType.ToEnemy)
  {
    DamageFontBase.ColorType result = default_color_type;

    switch (element_type)
    {
      case Refer.ElementType.Fire: result = DamageFontBase.ColorType.Fire; break;
      case Refer.ElementType.Water: result = DamageFontBase.ColorType.Water; break;
      case Refer.ElementType.Thunder: result = DamageFontBase.ColorType.Thunder; break;
      case Refer.ElementType.Dark: result = DamageFontBase.ColorType.Dark; break;
      case Refer.ElementType.Light: result = DamageFontBase.ColorType.Light; break;
    }
    return result;
  }
}
