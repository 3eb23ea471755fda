/*
 * Collects hits on the same victim from the same attacking team into one on-screen damage font. It
 * keeps per-hit totals for the physical and element parts, plus a hit count. Records are reused
 * from a list. AddDamage picks the matching valid record, or else the first invalid one, or else a
 * new one. A record becomes free again when its font calls NotifyRelease. In the shown code,
 * records are only ever added to the list, never removed from it. Static helpers borrow pooled
 * fonts and markers and convert 3D world positions to 2D UI positions by way of screen
 * coordinates.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 集計済みダメージフォントを扱うクラス
/// ターゲット毎にデータ保持
/// </summary>
public class DamageDataAggregator
{
    private const int DATA_POOL_CAPACITY_DEFAULT = 128;

    /// <summary>
    /// One aggregation slot. It is valid while a font is shown for the pair formed by the victim ID
    /// and attackerTeamId.
    /// </summary>
    public class VictimData : IDamageFontOwner
    {
        public int ID;
        public int attackerTeamId = 0;
        public bool isValid = false;

        public DamageDataAggregator.Entity normalEntity;
        public DamageDataAggregator.Entity elementEntity;
        
        /// <summary>
        /// When this is true, the next hit fixes the colour types of both entities.
        /// </summary>
        bool firstDamage;

        AggregateDamageFont damageFont;

        /// <summary>
        /// Called through the font-owner interface. It clears the record, so the next AddDamage can
        /// reuse it for any victim.
        /// </summary>
        void IDamageFontOwner.NotifyRelease()
        {
            Clear();
        }

        public AggregateDamageFont GetDamageFont()
        {
            return damageFont;
        }

        /// <summary>
        /// Only marks the record as valid. The aggregator argument is not stored.
        /// </summary>
        public void SetOwner(DamageDataAggregator aggr)
        {
            this.isValid = true;
        }

        public void InitializeData()
        {
            normalEntity = new DamageDataAggregator.Entity();
            elementEntity = new DamageDataAggregator.Entity();
            normalEntity.Init();
            elementEntity.Init();
            firstDamage = true;
        }

        /// <summary>
        /// Resets both totals, drops the font reference and frees the slot. The colour type is left
        /// as it was, but firstDamage makes the next hit set it again.
        /// </summary>
        void Clear()
        {
            normalEntity.Init();
            elementEntity.Init();
            this.damageFont = null;
            this.ID = 0;
            this.isValid = false;
            this.firstDamage = true;
        }
        
        public void AddDamage(UI_IngameDamageFont.DamageFontParam normalDamage)
        {
            AddDamage(normalDamage, null);
        }

        public void AddDamage(UI_IngameDamageFont.DamageFontParam normalDamage, UI_IngameDamageFont.DamageFontParam elementDamage)
        {
            // On the first hit, the element entity takes the normal hit's colour type when the hit
            // has no element part.
            if (firstDamage)
            {
                normalEntity.SetType(normalDamage.fontColorType);
                if (elementDamage != null)
                {
                    elementEntity.SetType(elementDamage.fontColorType);
                }
                else
                {
                    elementEntity.SetType(normalDamage.fontColorType);
                }
                firstDamage = false;
            }
            // The physical part always adds to the total. The element part adds only when present.
            normalEntity.AddDamage(normalDamage.damage_value);
            if (elementDamage != null)
            {
                // A different element colour type restarts the element total. Fire hits of 100 and
                // 150 followed by an ice hit of 80 show 80 with a count of 1.
                if (!this.elementEntity.IsType(elementDamage.fontColorType))
                {
                    this.elementEntity.Init();
                    this.elementEntity.SetType(elementDamage.fontColorType);
                }
                this.elementEntity.AddDamage(elementDamage.damage_value);
            }

            this.ShowDamage(normalDamage, elementDamage);
        }

        private void ShowDamage(UI_IngameDamageFont.DamageFontParam normalDamage, UI_IngameDamageFont.DamageFontParam elementDamage)
        {
            // The font is borrowed on the first hit and bound to this record, and later hits
            // update the same font.
            if (damageFont == null)
            {
                damageFont = DamageDataAggregator.CreateAggregateDamageText();
                damageFont.SetOwner(this);
            }

            Vector3 pos = Singleton<CameraManager>.I.root3D.camera.WorldToScreenPoint(normalDamage.fontStartPosition);

            // 画面左端か右端に位置するとき、フォント表示が画面外にはみ出さないように調整
            float halfDamageFontWidth = damageFont.GetWidth() * 0.5f;
            // Clamps the projected x so half the font's width stays on the panel. With width 200
            // and panelWidth 960, x is kept in the range 100 to 860, so 30 becomes 100.
            if (pos.x < halfDamageFontWidth)
            {
                pos.x = halfDamageFontWidth;
            }
            else if ((damageFont.panelWidth - halfDamageFontWidth) < pos.x)
            {
                pos.x = damageFont.panelWidth - halfDamageFontWidth;
            }
            // The anchor passed to SetupNormal uses the clamped point without offset2D and gets z
            // = -0.05. The font's own position adds offset2D and uses z = 0.
            Vector3 worldOffset = Singleton<CameraManager>.I.root2D.camera.ScreenToWorldPoint(pos);
            worldOffset.z = -0.05f;

            // ダメージ表示開始位置にオフセット加算
            pos += normalDamage.offset2D;
            pos = Singleton<CameraManager>.I.root2D.camera.ScreenToWorldPoint(pos);
            pos.z = 0f;

            damageFont.transform.position = pos;
            damageFont.transform.localScale = Vector3.one;

            damageFont.SetupNormal(
                normalEntity.currentDamage,
                worldOffset,
                normalDamage.attacker_pos,
                normalDamage.offset2D,
                normalDamage.damageEfficacy,
                normalDamage.fontColorType,
                normalDamage.isDigitAggregate,
                normalDamage.isCriticalAggregate,
                normalDamage.attackerTeamId
            );

            if (elementDamage != null)
            {
                damageFont.SetupElement(
                    elementEntity.currentDamage,
                    elementDamage.damageEfficacy,
                    elementDamage.fontColorType,
                    elementDamage.isDigitAggregate,
                    elementDamage.attackerTeamId
                );
            }

            // The hit counter appears only from the second hit on.
            if (normalEntity.hitCount >= 2)
            {
                damageFont.SetupHitCounter(normalEntity.hitCount);
            }
        }
    }

    /// <summary>
    /// Running totals for one colour type. Init and InitCount reset the totals but keep the colour
    /// type.
    /// </summary>
    public class Entity
    {
        public int hitCount;
        public int currentDamage;
        DamageFontBase.ColorType colorType;

        public void SetType(DamageFontBase.ColorType _type)
        {
            colorType = _type;
        }

        public bool IsType(DamageFontBase.ColorType _type)
        {
            return colorType == _type;
        }

        public void Init()
        {
            InitCount();
        }

        public void InitCount()
        {
            hitCount = 0;
            currentDamage = 0;
        }

        public void AddDamage(int damageValue)
        {
            // The sum uses plain int addition, with no overflow check.
            this.currentDamage += damageValue;
            this.hitCount += 1;
        }
    }

    List<VictimData> m_data;

    /// <summary>
    /// Use this instead of the constructor, so the record list exists before AddDamage uses it.
    /// </summary>
    public static DamageDataAggregator Create()
    {
        DamageDataAggregator ret = new DamageDataAggregator();
        ret.Initialize();
        return ret;
    }

    private void Initialize()
    {
        if (m_data == null)
        {
            m_data = new List<VictimData>(DATA_POOL_CAPACITY_DEFAULT);
        }
    }

    /// <summary>
    /// ダメージを追加する
    /// </summary>
    public void AddDamage(UI_IngameDamageFont.DamageFontParam param, UI_IngameDamageFont.DamageFontParam elementParam)
    {
        int victimId = param.victimId;

        VictimData currentData = null;
        VictimData freeData = null;

        // The loop stops at the first valid record matching both the victim and the attacking
        // team. It remembers the earliest invalid record seen before that point, to reuse if no
        // match is found.
        for (int i = 0; i < m_data.Count; ++i)
        {
            //ダメージを受けていて、ターゲット対象IDが一致して、アタッカーチームIDが同じなら
            if (m_data[i].isValid && m_data[i].ID == victimId && param.attackerTeamId == m_data[i].attackerTeamId)
            {
                currentData = m_data[i];
                break;
            }
            //有効になっていない対象なら
            if (freeData == null && !m_data[i].isValid)
            {
                freeData = m_data[i];
            }
        }

        if (currentData == null)
        {
            if (freeData == null)
            {
                // A new record needs InitializeData to create its entities. A reused record keeps
                // the entities that Clear reset.
                currentData = new VictimData();
                currentData.InitializeData();
                m_data.Add(currentData);
            }
            else
            {

                currentData = freeData;
            }
            currentData.ID = victimId;
            currentData.attackerTeamId = param.attackerTeamId;
            // Marking the record valid here means the same pair will match on later calls.
            currentData.SetOwner(this);

        }

        currentData.AddDamage(param, elementParam);
    }

    /// <summary>
    /// 指定アタッカーチームが指定ターゲットに与えたダメージフォントを探す
    /// </summary>
    public AggregateDamageFont FindDamageFont(int victimId,int attackerTeamId)
    {
        // Uses the same matching rule as AddDamage. It returns null when there is no record, or
        // when the record has not yet created its font.
        VictimData data = m_data.Find((VictimData d) => d.isValid && d.ID == victimId && d.attackerTeamId == attackerTeamId);
        return (data == null) ? null : data.GetDamageFont();
    }

    public static AggregateDamageFont CreateAggregateDamageText()
    {
        // The font comes from the object pool rather than a fresh Instantiate. It is given the UI
        // panel width and parented under damageFontRoot.
        CachedObject co = Singleton<CachedObjectManager>.I.
            BorrowObject(Resources.Load("Common/Prefabs/AggregateDamageFont") as GameObject);
        AggregateDamageFont damageText = co.GetComponent<AggregateDamageFont>();
        
        var offsetX = Singleton<InGameManager>.I.InGameUI.panelWidth;
        damageText.panelWidth = offsetX;
        damageText.transform.parent = Singleton<InGameManager>.I.InGameUI.damageFontRoot;

        return damageText;
    }

    public static DamageFont CreateDamageText(UI_IngameDamageFont.DamageFontParam param)
    {
        CachedObject co = Singleton<CachedObjectManager>.I.
            BorrowObject(Resources.Load("Common/Prefabs/DamageFont") as GameObject);
        DamageFont damageText = co.GetComponent<DamageFont>();

        var offsetX = Singleton<InGameManager>.I.InGameUI.panelWidth;
        damageText.panelWidth = offsetX;
        damageText.transform.parent = Singleton<InGameManager>.I.InGameUI.damageFontRoot;

        // Uses the same edge clamping as ShowDamage. Here offset2D is not added to the position
        // but is passed to Setup.
        Vector3 offset = Singleton<CameraManager>.I.root3D.camera.WorldToScreenPoint(param.fontStartPosition);

        float halfDamageFontWidth = damageText.GetWidth() * 0.5f;
        if (offset.x < halfDamageFontWidth)
        {
            offset.x = halfDamageFontWidth;
        }
        else if ((offsetX - halfDamageFontWidth) < offset.x)
        {
            offset.x = offsetX - halfDamageFontWidth;
        }
        Vector3 worldOffset = Singleton<CameraManager>.I.root2D.camera.ScreenToWorldPoint(offset);
        worldOffset.z = -0.05f;

        offset = Singleton<CameraManager>.I.root2D.camera.ScreenToWorldPoint(offset);
        offset.z = 0;

        damageText.transform.position = offset;
        damageText.transform.localScale = Vector3.one;

        damageText.Setup(
            param.isPlus,
            param.damage_value,
            worldOffset,
            param.attacker_pos,
            param.offset2D,
            param.damageEfficacy,
            param.fontColorType,
            param.isDigitAggregate,
            param.attackerTeamId);
        
        return damageText;
    }

    public static GameObject DrawCritical(Vector3 position)
    {
        Vector3 fixedPos = position;
        // Caps the world height at 5 before projecting, so markers from tall hit points are drawn
        // as if from y = 5.
        if (fixedPos.y > 5)
        {
            fixedPos.y = 5;
        }

        CachedObject pool = Singleton<CachedObjectManager>.I.
            BorrowObject(Resources.Load("Common/Prefabs/CriticalFont") as GameObject);

        GameObject criticalObj = pool.gameObject;

        criticalObj.transform.parent = Singleton<InGameManager>.I.InGameUI.damageFontRoot;

        Vector3 localpos = Singleton<CameraManager>.I.root2D.camera.ScreenToWorldPoint(Singleton<CameraManager>.I.root3D.camera.WorldToScreenPoint(fixedPos));
        localpos.z = -0.06f;

        criticalObj.transform.position = localpos;

        return criticalObj;
    }

    public static GameObject DrawWeakResistFont(Vector3 position, DamageData.WeakResistType weakResistType, Refer.WeaponAttribute attribute)
    {
        // Any type other than Weak loads the resist prefab.
        string assetPath = "Common/Prefabs/" + ((weakResistType == DamageData.WeakResistType.Weak) ? "WeakFont" : "ResistFont");

        CachedObject pool = Singleton<CachedObjectManager>.I.BorrowObject(Resources.Load(assetPath) as GameObject);
        WeakResistFont weakResistFont = pool.GetComponent<WeakResistFont>();
        GameObject obj = weakResistFont.gameObject;

        obj.transform.parent = Singleton<InGameManager>.I.InGameUI.damageFontRoot;
        Vector3 localpos = Singleton<CameraManager>.I.root2D.camera.ScreenToWorldPoint(Singleton<CameraManager>.I.root3D.camera.WorldToScreenPoint(position));
        localpos.z = -0.06f;

        obj.transform.position = localpos;

        weakResistFont.SetWeaponAttributeIcon(attribute);

        return obj;
    }
}
