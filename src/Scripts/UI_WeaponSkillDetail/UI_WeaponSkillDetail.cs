/*
 * Builds and lays out a skill detail panel for one weapon and, when asked, for the dedicated
 * accessories of the unit holding it. Open stores the weapon, unit and close callback, then Setup
 * hides every detail item, rebuilds the weapon, custom and accessory skill lists, and shows one
 * item per skill. The weapon and accessory items are then spaced evenly inside fixed heights. The
 * nested Skill class carries the per-skill data and the color and icon lookups the items use. A
 * centered-page callback swaps the left and right arrows as the user scrolls between the weapon
 * page and the accessory page.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class UI_WeaponSkillDetail : MonoBehaviour
{
    [SerializeField]
    private UISprite m_SpriteBG;

    /// <summary>
    /// Rebuilt by SetupSkills on every Open; holds the four weapon skills that pair by index with
    /// m_SKillDetailItems.
    /// </summary>
    private List<Skill> m_Skills = new List<Skill>();

    [SerializeField]
    private List<UI_WeaponSkillDetailItem> m_SKillDetailItems = new List<UI_WeaponSkillDetailItem>();

    /// <summary>
    /// Set by Open before Setup runs; the skill builders and OpenWeaponSkillDetail read these
    /// fields instead of taking arguments.
    /// </summary>
    private WeaponModel.Param m_Weapon;
    private UnitModel.Param m_Unit;
    private Action m_OnClose;
    /// <summary>
    /// Passed unchanged to every UI_WeaponSkillDetailItem.Setup call.
    /// </summary>
    private bool m_ForceNoDetailFlag;

    // アクセサリ情報
    [SerializeField]
    private GameObject m_ObjAccessoryWindow;
    [SerializeField]
    private UICenterOnChild m_UICenterOfChild;
    [SerializeField]
    private UISprite m_SpriteArrowL;
    [SerializeField]
    private UISprite m_SpriteArrowR;
    [SerializeField]
    private UIScrollView m_ScrollView;
    /// <summary>
    /// Equals the unit's accessory list only when Open was asked to show accessories and a unit was
    /// given; otherwise it is an empty list, so Setup builds both accessory skill sets from blank
    /// parameters.
    /// </summary>
    private List<AccessoryModel.Param> m_accessories = new List<AccessoryModel.Param>();
    private List<Skill> m_AccessorySkills = new List<Skill>();
    /// <summary>
    /// Filled only by appending, so SetupSkills must clear it before SetupAccessorySkill runs
    /// again.
    /// </summary>
    private List<Skill> m_Accessory2Skills = new List<Skill>(); // 専用装備2
    [SerializeField]
    private List<UI_WeaponSkillDetailItem> m_AccessorySkillDetailItems = new List<UI_WeaponSkillDetailItem>();
    [SerializeField]
    private List<UI_WeaponSkillDetailItem> m_Accessory2SkillDetailItems = new List<UI_WeaponSkillDetailItem>();

    /// <summary>武器カスタムスキルデータ情報</summary>
    private List<Skill> m_WeaponCustomSkills = new List<Skill>();
    /// <summary>武器カスタムスキルDetailItem情報</summary>
    [SerializeField]
    private List<UI_WeaponCustomDetailItem> m_WeaponCustomDetailItems = new List<UI_WeaponCustomDetailItem>();

    /// <summary>
    /// Values are matched by name against child object names of the form "Page Weapon" and "Page
    /// Accessory" in OnCenterOfChild.
    /// </summary>
    enum Page
    {
        Weapon,
        Accessory,
    }

    /// <summary>
    /// Holds one display row: weapon, custom-slot or accessory skill. Each builder fills only the
    /// fields its source provides; the rest keep their defaults.
    /// </summary>
    public class Skill
    {
        public Int32 Type;
        public Int32 Id;
        public String Name;
        public String Desc;
        /// <summary>
        /// Cost shown to the player after passive adjustment; BaseSp is the cost before it. Without
        /// a unit both hold the raw table value, and the accessory builders leave both at 0.
        /// </summary>
        public Int32 Sp;
        public Int32 BaseSp;
        public bool IsSpReduction;
        public float ReductRatio;
        public Int32 ColorType;
        public Int32 TargetType;
        public Int32 AdvancedJobLevel;

        /// <summary>関連するスキルのグループIDであり、暗転状態の色指定に使います。</summary>
        public Int32 MainGroup;

        /// <summary>武器カスタムスキルスロットのLv</summary>
        public Int32 CustomSlotLv;
        /// <summary>武器カスタムスキルスロットのMaxLv</summary>
        public Int32 CustomSlotMaxLv = 1;
		/// <summary>次LvまでのExp</summary>
		public int needExp;
		/// <summary>
		/// 武器カスタムスキルスロットのロック状態
		/// </summary>
		public WeaponModel.CustomSkillLockStatus CustomLockStatus;

        public Skill()
        {
        }

        /// <summary>
        /// 武器カスタムスキルデータ群を生成します。
        /// </summary>
        /// <param name="weaponModel"></param>
        /// <param name="unitModel">Skill with SP cost to be affected by unit.</param>
        public static System.Collections.Generic.IEnumerable<Skill> CreateCustomSkills(
            WeaponModel.Param weaponModel, UnitModel.Param unitModel = null)
        {
            Skill[] skills = new Skill[WeaponModel.Combine.SLOT_COUNT];
            WeaponModel.Combine wcom = weaponModel.Combine;
            int maxSlotLv = weaponModel.GetMaxCombineLv() / WeaponModel.Combine.SLOT_COUNT;

            Skill skill0 = new Skill();
            // With no unit, reduction is off and costs stay at the raw csSp values; with a unit,
            // Sp gets the passive-skill adjustment on top of GetNeedSp, which alone gives BaseSp.
            skill0.IsSpReduction = unitModel != null ? unitModel.SkillIsSpCostResuction : false;
            skill0.ReductRatio = unitModel != null ? unitModel.SkillSpCostReductionRate : 0.0f;
            skill0.Type = wcom.csType1;
            skill0.Id = wcom.csId1;
            skill0.Name = wcom.csName1;
            skill0.Desc = wcom.csDesc1;
            skill0.Sp = unitModel != null
                ? unitModel.GetSPCostWithPassiveSkill(
                    unitModel.GetNeedSp(
                        wcom.csSp1, wcom.csSpType1, unitModel.ExceedSP(0), unitModel.ExceedSP(0)))
                : wcom.csSp1;
            skill0.BaseSp = unitModel != null
                ? unitModel.GetNeedSp(
                    wcom.csSp1, wcom.csSpType1, unitModel.ExceedSP(0), unitModel.ExceedSP(0))
                : wcom.csSp1;
            skill0.ColorType = wcom.csDType1;
            // Slot index 0 here pairs with csType1 and the other "1" fields; slots 1 and 2 below
            // follow the same pattern.
            skill0.CustomSlotLv = wcom.GetSlotLv(0);
            skill0.CustomSlotMaxLv = maxSlotLv;
			skill0.needExp = weaponModel.GetNextRequiredCombineExp(0);
            skill0.AdvancedJobLevel = wcom.csAdvancedJobLevel1;
            skill0.CustomLockStatus = wcom.GetLockStatus(0);
            skills[0] = skill0;

            Skill skill1 = new Skill();
            skill1.IsSpReduction = unitModel != null ? unitModel.SkillIsSpCostResuction : false;
            skill1.ReductRatio = unitModel != null ? unitModel.SkillSpCostReductionRate : 0.0f;
            skill1.Type = wcom.csType2;
            skill1.Id = wcom.csId2;
            skill1.Name = wcom.csName2;
            skill1.Desc = wcom.csDesc2;
            skill1.Sp = unitModel != null
                ? unitModel.GetSPCostWithPassiveSkill(
                    unitModel.GetNeedSp(
                        wcom.csSp2, wcom.csSpType2, unitModel.ExceedSP(0), unitModel.ExceedSP(0)))
                : wcom.csSp2;
            skill1.BaseSp = unitModel != null
                ? unitModel.GetNeedSp(
                    wcom.csSp2, wcom.csSpType2, unitModel.ExceedSP(0), unitModel.ExceedSP(0))
                : wcom.csSp2;
            skill1.ColorType = wcom.csDType2;
            skill1.CustomSlotLv = wcom.GetSlotLv(1);
            skill1.CustomSlotMaxLv = maxSlotLv;
			skill1.needExp = weaponModel.GetNextRequiredCombineExp(1);
            skill1.AdvancedJobLevel = wcom.csAdvancedJobLevel2;
            skill1.CustomLockStatus = wcom.GetLockStatus(1);
            skills[1] = skill1;

            Skill skill2 = new Skill();
            skill2.IsSpReduction = unitModel != null ? unitModel.SkillIsSpCostResuction : false;
            skill2.ReductRatio = unitModel != null ? unitModel.SkillSpCostReductionRate : 0.0f;
            skill2.Type = wcom.csType3;
            skill2.Id = wcom.csId3;
            skill2.Name = wcom.csName3;
            skill2.Desc = wcom.csDesc3;
            skill2.Sp = unitModel != null
                ? unitModel.GetSPCostWithPassiveSkill(
                    unitModel.GetNeedSp(
                        wcom.csSp3, wcom.csSpType3, unitModel.ExceedSP(0), unitModel.ExceedSP(0)))
                : wcom.csSp3;
            skill2.BaseSp = unitModel != null
                ? unitModel.GetNeedSp(
                    wcom.csSp3, wcom.csSpType3, unitModel.ExceedSP(0), unitModel.ExceedSP(0))
                : wcom.csSp3;
            skill2.ColorType = wcom.csDType3;
            skill2.CustomSlotLv = wcom.GetSlotLv(2);
            skill2.CustomSlotMaxLv = maxSlotLv;
			skill2.needExp = weaponModel.GetNextRequiredCombineExp(2);
            skill2.AdvancedJobLevel = wcom.csAdvancedJobLevel3;
            skill2.CustomLockStatus = wcom.GetLockStatus(2);
            skills[2] = skill2;

            return skills;
        }

        /// <summary>
        /// 武器カスタムスキルスロットの画像名を返します。
        /// </summary>
        /// <param name="slotIndex"></param>
        /// <param name="slotLv"></param>
        public static string GetCustomSlotIconName(int slotIndex, int slotLv)
        {
            if(slotLv <= 0)
            {
                // スキルスロットが未開放
                return "icon_skill_non";
            }

            if(slotLv <= 1)
                return "icon_skill" + (slotIndex + 1); // 基本アイコン

            return string.Format("icon_skill{0}_{1}", slotIndex + 1, slotLv);
        }

        /// <summary>
        /// 武器カスタムスキル用のアクションスキル色データ列。
        /// </summary>
        readonly static Color[] s_dispAutoSkillColors = new Color[] {
            new Color( 1.0f,        1.0f,       1.0f, 1.0f),
            new Color( 0.7058824f,  0.039215688f,  0.039215688f, 1.0f),
            new Color( 0.039215688f,  0.039215688f,  0.78431374f, 1.0f),
            new Color( 1.0f,     0.3764706f,   0.0f , 1.0f),
            new Color(      1.0f,   0.2f, 0.59607846f, 1.0f),
        };

        /// <summary>
        /// デメリットスキルのグループ名表示色取得。
        /// </summary>
        readonly static Color[] dispAutoSkillDemeritGroupColors = new Color[]
        {
            new Color(0.90588236f, 0.13333334f, 1.0f, 1.0f),
            new Color(0.90588236f, 0.13333334f, 1.0f, 1.0f),
        };

        /// <summary>
        /// Returns the table color when Within accepts displayType as an index and the caller's
        /// default color otherwise, so unknown types keep the item's own color.
        /// </summary>
        public static Color GetAutoSkillNameColor(int displayType, Color defaultColor)
        {
            if(s_dispAutoSkillColors.Within(displayType)) return s_dispAutoSkillColors[displayType];
            return defaultColor;
        }

        public Color GetAutoSkillNameColor(Color defaultColor)
        {
            return GetAutoSkillNameColor(ColorType, defaultColor);
        }

        /// <summary>
        /// デメリットスキルのグループ名表示色取得。
        /// </summary>
        public static Color GetAutoSkillDemeritGroupColor(int advancedJobLv, Color defaultColor)
        {
            if (dispAutoSkillDemeritGroupColors.Within(advancedJobLv))
            {
                return dispAutoSkillDemeritGroupColors[advancedJobLv];
            }
            return defaultColor;
        }

        public Color GetAutoSkillDemeritGroupColor(Color defaultColor)
        {
            return GetAutoSkillDemeritGroupColor(AdvancedJobLevel, defaultColor);
        }
    }


	/// <summary>
	/// Subscribes once so that centering a page updates the arrows; OnDestroy removes the same
	/// handler.
	/// </summary>
	void Awake()
	{
		if (m_UICenterOfChild != null)
		{
			m_UICenterOfChild.onStart += OnCenterOfChild;
		}
	}
	

	void OnDestroy()
	{
		if (m_UICenterOfChild)
		{
			m_UICenterOfChild.onStart -= OnCenterOfChild;
		}
	}

    /// <summary>
    /// Accessory mode needs both isShowAccessory and a non-null unit. In that mode the accessory
    /// window, the right arrow and the scroll view turn on. The left arrow always starts hidden,
    /// because the view opens on the weapon page.
    /// </summary>
    public void Open(WeaponModel.Param weapon, UnitModel.Param unit = null, bool forceNoDetail = false, Action onComplete = null, bool isShowAccessory = false)
	{
		m_Unit = unit;
		m_Weapon = weapon;
		if (isShowAccessory && m_Unit != null)
		{
			m_accessories = m_Unit.Accessories;
		}
		else
		{
			m_accessories = new List<AccessoryModel.Param>();
		}
        m_OnClose = onComplete;
        m_ForceNoDetailFlag = forceNoDetail;
		bool acsFlag = isShowAccessory && unit != null;
		if (m_ObjAccessoryWindow != null) 	{ m_ObjAccessoryWindow.SetActive(acsFlag); }
		if (m_SpriteArrowL != null) 		{ m_SpriteArrowL.gameObject.SetActive(false); }
		if (m_SpriteArrowR != null) 		{ m_SpriteArrowR.gameObject.SetActive(acsFlag); }
		if (m_ScrollView != null) 			{ m_ScrollView.enabled = acsFlag; }
        Setup();
    }

    /// <summary>
    /// Order matters: InitSkillDetailItems hides every item first, so only items that receive a
    /// skill reappear. SetupSkills clears the accessory lists before SetupAccessorySkill appends to
    /// them; swapping these calls would leave skills from the previous Open in place.
    /// </summary>
    private void Setup()
    {
        // 初期化
        InitSkillDetailItems();
        // スキルリストを作成
        SetupSkills();
		// 専用装備1
		AccessoryModel.Param acs1 = Util.Size(m_accessories) < 1 ? new AccessoryModel.Param() : m_Unit.Accessories[0];
		SetupAccessorySkill(m_AccessorySkills, acs1, m_Unit);
		// 専用装備2
		AccessoryModel.Param acs2 = Util.Size(m_accessories) < 2 ? new AccessoryModel.Param() : m_Unit.Accessories[1];
		SetupAccessorySkill(m_Accessory2Skills, acs2, m_Unit);

        // スキル情報を更新
        SetupSkillDetailItems();

		// 専用装備
		SetupAccessorySkillDetailItems(m_AccessorySkillDetailItems, m_AccessorySkills);
		SetupAccessorySkillDetailItems(m_Accessory2SkillDetailItems, m_Accessory2Skills);

        // 武器カスタムスキル情報を更新
        SetupCustomSkillDetailItems();
    }

    /// <summary>
    /// Only runs the callback given to Open; nothing here hides or destroys the panel.
    /// </summary>
    private void Close()
    {
        if (m_OnClose != null)
        {
            m_OnClose();
        }
	}

    public void ForceClose()
    {
        Close();
    }

    /// <summary>
    /// 表示オブジェクトの初期化
    /// </summary>
    private void InitSkillDetailItems()
    {
        foreach (var item in m_SKillDetailItems)
        {
            if (item != null)
            {
                item.Setup(null, false);
                item.gameObject.SetActive(false);
            }
        }
        foreach (var item in m_AccessorySkillDetailItems)
        {
            if (item != null)
            {
                item.Setup(null, false);
                item.gameObject.SetActive(false);
            }
        }
        foreach (var item in m_Accessory2SkillDetailItems)
        {
            if (item != null)
            {
                item.Setup(null, false);
                item.gameObject.SetActive(false);
            }
        }

        // スキル初期化
        for (int i = 0, count = m_WeaponCustomDetailItems.Count; i < count; i++)
        {
            UI_WeaponCustomDetailItem item = m_WeaponCustomDetailItems[i];
            if(item != null)
            {
                item.Setup(i, null, UI_WeaponCustomDetailItem.DisplayType.None);
                item.gameObject.SetActive(false);
            }
        }
   }

    /// <summary>
    /// Shows one item per weapon skill, then stacks the visible items downward from y 0. The
    /// leftover height in 270 is shared equally between them. For example, four 60-high items use
    /// 240, so space is 30 / 4 = 7 with integer division, and the items sit at 0, 67, 134 and 201.
    /// </summary>
    private void SetupSkillDetailItems()
    {
        foreach (var skill in m_Skills.Select((v, i) => new { v, i }))
        {
            // Skills beyond the number of serialized items are dropped without display.
            if (m_SKillDetailItems.Count > skill.i)
            {
                var item = m_SKillDetailItems[skill.i];
				if (item != null)
				{
					item.gameObject.SetActive(true);
					item.Setup(skill.v, m_ForceNoDetailFlag);
				}
            }
        }

        const int BASE_HEIGHT = 270;
        int itemSpace = 0;
        int itemCount = 0;
        m_SKillDetailItems.ForEach(x =>
        {
            if (x != null && x.gameObject.activeSelf)
            {
                itemSpace += x.ItemHeight;
                itemCount++;
            }
        });

        // If the item heights add up to more than 270, space turns negative and the items are
        // drawn overlapping.
        int space = (BASE_HEIGHT - itemSpace) / itemCount;
        int y = 0;
        foreach (var item in m_SKillDetailItems)
        {
            if (item != null && item.gameObject.activeSelf)
            {
                item.transform.localPosition = Vector3.down * y;
                y += item.ItemHeight + space;
            }
        }
    }

	/// <summary>
	/// Same layout as the weapon items but inside 180 units. It returns early when no item is
	/// active, and items past the skill count stay hidden from InitSkillDetailItems.
	/// </summary>
	private void SetupAccessorySkillDetailItems(List<UI_WeaponSkillDetailItem> items, List<Skill> skills)
	{
        for (int i = 0; i < skills.Count; i++)
        {
            var skill = skills[i];
            if (items.Count > i)
            {
                var item = items[i];
				if (item != null)
				{
					item.gameObject.SetActive(true);
					item.Setup(skill, m_ForceNoDetailFlag);
				}
            }
        }
		
        const int BASE_HEIGHT = 180;
        int itemSpace = 0;
		int itemCount = 0;
		items.ForEach(x =>
		{
            if (x != null && x.gameObject.activeSelf)
            {
                itemSpace += x.ItemHeight;
				itemCount++;
            }
        });
		if (itemCount <= 0)	{ return; }
		
        int space = (BASE_HEIGHT - itemSpace) / itemCount;
        int y = 0;
        foreach (var item in items)
        {
            if (item != null && item.gameObject.activeSelf)
            {
                item.transform.localPosition = Vector3.down * y;
                y += item.ItemHeight + space;
            }
        }
	}

    /// <summary>
    /// Custom items stay hidden from InitSkillDetailItems when the combine system is closed, and
    /// SetupSkills leaves m_WeaponCustomSkills empty in that case.
    /// </summary>
    private void SetupCustomSkillDetailItems()
    {
        // 武器カスタムシステム未開放の場合はここで終了。
        if(! Singleton<GlobalDataManager>.I.isWeaponCombineOpen) return;

        // 現状、スキル数は数値が固定です
        for(int i = 0; i < m_WeaponCustomSkills.Count; i++)
        {
            Skill skill = m_WeaponCustomSkills[i];
            if(skill != null && m_WeaponCustomDetailItems.Count > i)
            {
                UI_WeaponCustomDetailItem item = m_WeaponCustomDetailItems[i];
                if(item != null)
                {
                    item.gameObject.SetActive(true);
                    item.Setup(i, skill, UI_WeaponCustomDetailItem.DisplayType.WeaponDetail);
                }
            }
        }
    }

    /// <summary>
    /// Always returns exactly four skills, read from the weapon's ws fields 1 to 4 in order. A
    /// unit, when given, adds SP reduction data and the unit-adjusted costs.
    /// </summary>
    public static List<Skill> CreateWeaponSkills(WeaponModel.Param weapon, UnitModel.Param unit = null)
    {
        var skillList = new List<Skill>();

        var skill0 = new Skill();
        skill0.IsSpReduction = unit != null ? unit.SkillIsSpCostResuction : false;
        skill0.ReductRatio = unit != null ? unit.SkillSpCostReductionRate : 0f;
        skill0.Type = weapon.wsType1;
        // Only the first skill gets this treatment: a type of 0 is shown as type 1.
        if (skill0.Type == 0) skill0.Type = 1;
        skill0.Id = weapon.wsId1;
        skill0.Name = weapon.wsName1;
        skill0.Desc = weapon.wsDesc1;
        skill0.Sp = unit != null ? unit.GetSPCostWithPassiveSkill(unit.GetNeedSp(weapon.wsSp1, weapon.wsSpType1, unit.ExceedSP(0), unit.ExceedSP(0))) : weapon.wsSp1;
        skill0.BaseSp = unit != null ? unit.GetNeedSp(weapon.wsSp1, weapon.wsSpType1, unit.ExceedSP(0), unit.ExceedSP(0)) : weapon.wsSp1;
        skill0.ColorType = weapon.wsDType1;
        skill0.AdvancedJobLevel = weapon.wsAdvancedJobLevel1;
        skillList.Add(skill0);
        

        var skill1 = new Skill();
        skill1.IsSpReduction = unit != null ? unit.SkillIsSpCostResuction : false;
        skill1.ReductRatio = unit != null ? unit.SkillSpCostReductionRate : 0f;
        skill1.Type = weapon.wsType2;
        skill1.Id = weapon.wsId2;
        skill1.Name = weapon.wsName2;
        skill1.Desc = weapon.wsDesc2;
        skill1.Sp = unit != null ? unit.GetSPCostWithPassiveSkill(unit.GetNeedSp(weapon.wsSp2, weapon.wsSpType2, unit.ExceedSP(0), unit.ExceedSP(0))) : weapon.wsSp2;
        skill1.BaseSp = unit != null ? unit.GetNeedSp(weapon.wsSp2, weapon.wsSpType2, unit.ExceedSP(0), unit.ExceedSP(0)) : weapon.wsSp2;
        skill1.ColorType = weapon.wsDType2;
        skill1.AdvancedJobLevel = weapon.wsAdvancedJobLevel2;
        skillList.Add(skill1);

        var skill2 = new Skill();
        skill2.IsSpReduction = unit != null ? unit.SkillIsSpCostResuction : false;
        skill2.ReductRatio = unit != null ? unit.SkillSpCostReductionRate : 0f;
        skill2.Type = weapon.wsType3;
        skill2.Id = (Int32)weapon.wsId3;
        skill2.Name = weapon.wsName3;
        skill2.Desc = weapon.wsDesc3;
        skill2.Sp = unit != null ? unit.GetSPCostWithPassiveSkill(unit.GetNeedSp(weapon.wsSp3, weapon.wsSpType3, unit.ExceedSP(0), unit.ExceedSP(0))) : weapon.wsSp3;
        skill2.BaseSp = unit != null ? unit.GetNeedSp(weapon.wsSp3, weapon.wsSpType3, unit.ExceedSP(0), unit.ExceedSP(0)) : weapon.wsSp3;
        skill2.ColorType = weapon.wsDType3;
        skill2.AdvancedJobLevel = weapon.wsAdvancedJobLevel3;
        skillList.Add(skill2);

        var skill3 = new Skill();
        skill3.IsSpReduction = unit != null ? unit.SkillIsSpCostResuction : false;
        skill3.ReductRatio = unit != null ? unit.SkillSpCostReductionRate : 0f;
        skill3.Type = weapon.wsType4;
        skill3.Id = (Int32)weapon.wsId4;
        skill3.Name = weapon.wsName4;
        skill3.Desc = weapon.wsDesc4;
        skill3.Sp = unit != null ? unit.GetSPCostWithPassiveSkill(unit.GetNeedSp(weapon.wsSp4, weapon.wsSpType4, unit.ExceedSP(0), unit.ExceedSP(0))) : weapon.wsSp4;
        skill3.BaseSp = unit != null ? unit.GetNeedSp(weapon.wsSp4, weapon.wsSpType4, unit.ExceedSP(0), unit.ExceedSP(0)) : weapon.wsSp4;
        skill3.ColorType = weapon.wsDType4;
        skill3.AdvancedJobLevel = weapon.wsAdvancedJobLevel4;
        skillList.Add(skill3);
        return skillList;
    }

    /// <summary>
    /// Both accessory lists are only cleared here; SetupAccessorySkill refills them afterwards. The
    /// weapon list is replaced outright, and the custom list is refilled only when the combine
    /// system is open.
    /// </summary>
    private void SetupSkills()
    {
		if (m_AccessorySkills == null)	{ m_AccessorySkills = new List<Skill>(); }
		m_AccessorySkills.Clear();
		if (m_Accessory2Skills == null)	{ m_Accessory2Skills = new List<Skill>(); }
		m_Accessory2Skills.Clear();

        m_Skills = CreateWeaponSkills(m_Weapon, m_Unit);

        if(m_WeaponCustomSkills == null) m_WeaponCustomSkills = new List<Skill>();
        m_WeaponCustomSkills.Clear();
        if(Singleton<GlobalDataManager>.I.isWeaponCombineOpen)
        {
            m_WeaponCustomSkills.AddRange (Skill.CreateCustomSkills(m_Weapon, m_Unit));
        }
    }
	
	/// <summary>
	/// Appends exactly three skills to skillList without clearing it. A dedicated variant is looked
	/// up by the unit card's cId only when both unit and Card are present. The dedicated branch
	/// sets neither AdvancedJobLevel nor MainGroup, so both stay 0; neither branch sets Sp or
	/// BaseSp.
	/// </summary>
	public static void SetupAccessorySkill(List<Skill> skillList, AccessoryModel.Param acs, UnitModel.Param unit)
	{
		AccessoryModel.DedicatedAccessory acsd = null;
		if(unit != null && unit.Card != null)
		{
			acsd = acs.IsDedicatedAccessory(unit.Card.cId);
		}
        if (acsd != null)
        {
            var skill1 = new Skill();
            skill1.IsSpReduction = unit != null ? unit.SkillIsSpCostResuction : false;
            skill1.ReductRatio = unit != null ? unit.SkillSpCostReductionRate : 0f;
			skill1.Type = acsd.sType1;
			skill1.Id = acsd.sId1;
			skill1.Name = acsd.sName1;
			skill1.Desc = acsd.sDesc1;
            // A dedicated skill that the accessory already holds is drawn with color type 3
            // instead of its table color.
            if(acs.bHasDedicatedAccessorySkill(acsd.sId1))
            {
                skill1.ColorType = 3;
            }
            else
            {
                skill1.ColorType = acsd.sDType1;
            }
            skillList.Add(skill1);
            
            var skill2 = new Skill();
            skill2.IsSpReduction = unit != null ? unit.SkillIsSpCostResuction : false;
            skill2.ReductRatio = unit != null ? unit.SkillSpCostReductionRate : 0f;
			skill2.Type = acsd.sType2;
			skill2.Id = acsd.sId2;
			skill2.Name = acsd.sName2;
			skill2.Desc = acsd.sDesc2;
            if(acs.bHasDedicatedAccessorySkill(acsd.sId2))
            {
                skill2.ColorType = 3;
            }
            else
            {
                skill2.ColorType = acsd.sDType2;
            }
            skillList.Add(skill2);

            var skill3 = new Skill();
            skill3.IsSpReduction = unit != null ? unit.SkillIsSpCostResuction : false;
            skill3.ReductRatio = unit != null ? unit.SkillSpCostReductionRate : 0f;
			skill3.Type = acsd.sType3;
			skill3.Id = (Int32)acsd.sId3;
			skill3.Name = acsd.sName3;
			skill3.Desc = acsd.sDesc3;
            if(acs.bHasDedicatedAccessorySkill((int)acsd.sId3))
            {
                skill3.ColorType = 3;
            }
            else
            {
                skill3.ColorType = acsd.sDType3;
            }
            skillList.Add(skill3);
        }
        else
        {
            var skill1 = new Skill();
            skill1.IsSpReduction = unit != null ? unit.SkillIsSpCostResuction : false;
            skill1.ReductRatio = unit != null ? unit.SkillSpCostReductionRate : 0f;
			skill1.Type = acs.sType1;
			skill1.Id = acs.sId1;
			skill1.Name = acs.sName1;
			skill1.Desc = acs.sDesc1;
			skill1.ColorType = acs.sDType1;
			skill1.AdvancedJobLevel = acs.sAdvancedJobLevel1;
			skill1.MainGroup = acs.sMainGroup1;
			skillList.Add(skill1);

			var skill2 = new Skill();
            skill2.IsSpReduction = unit != null ? unit.SkillIsSpCostResuction : false;
            skill2.ReductRatio = unit != null ? unit.SkillSpCostReductionRate : 0f;
			skill2.Type = acs.sType2;
			skill2.Id = acs.sId2;
			skill2.Name = acs.sName2;
			skill2.Desc = acs.sDesc2;
			skill2.ColorType = acs.sDType2;
			skill2.AdvancedJobLevel = acs.sAdvancedJobLevel2;
			skill2.MainGroup = acs.sMainGroup2;
			skillList.Add(skill2);

			var skill3 = new Skill();
            skill3.IsSpReduction = unit != null ? unit.SkillIsSpCostResuction : false;
            skill3.ReductRatio = unit != null ? unit.SkillSpCostReductionRate : 0f;
			skill3.Type = acs.sType3;
			skill3.Id = (Int32)acs.sId3;
			skill3.Name = acs.sName3;
			skill3.Desc = acs.sDesc3;
			skill3.ColorType = acs.sDType3;
			skill3.AdvancedJobLevel = acs.sAdvancedJobLevel3;
			skill3.MainGroup = acs.sMainGroup3;
			skillList.Add(skill3);
		}
	}

    /// <summary>
    /// Only the first weapon skill is opened. With a unit, the detail gets the passive-adjusted
    /// cost and the GetNeedSp cost; without one, both are the raw wsSp1.
    /// </summary>
    private void OpenWeaponSkillDetail()
    {
        if (m_Weapon != null)
        {
            UI_ActionSkillDetail.Skill skill = null;

			var weaponParam = m_Weapon;

			if (m_Unit != null)
			{
				var needSp = m_Unit.GetNeedSp(weaponParam.wsSp1, weaponParam.wsSpType1, m_Unit.ExceedSP(0), m_Unit.ExceedSP(0));
				skill = new UI_ActionSkillDetail.Skill(weaponParam.wsName1, m_Unit.GetSPCostWithPassiveSkill(needSp), needSp, weaponParam.wsDesc1);
			}
			else
			{
				skill = new UI_ActionSkillDetail.Skill(weaponParam.wsName1, weaponParam.wsSp1, weaponParam.wsSp1, weaponParam.wsDesc1);
			}

            if (skill != null)
            {
                Singleton<OutGameManager>.I.Menu.OpenActionSkillDetail(skill, false, null, null);
			}
        }
    }
	
    /// <summary>
    /// Dispatch is by GameObject name: only "Button WeaponSkillDetail" opens the action skill
    /// detail, and any other button routed here closes the panel.
    /// </summary>
    public void OnButton(GameObject buttonObj)
    {
        switch (buttonObj.name)
        {
            case "Button WeaponSkillDetail":
                OpenWeaponSkillDetail();
                break;

            default:
                Close();
                break;
        }
    }
	
	/// <summary>
	/// Child names containing "Page " are stripped of that text and parsed as a Page value.
	/// Enum.Parse throws for names that leave anything other than Weapon or Accessory, so page
	/// objects must follow that naming. Other children are ignored.
	/// </summary>
	private void OnCenterOfChild(GameObject centeredObject)
	{
		if (centeredObject.name.Contains("Page "))
		{
			string str = centeredObject.name.Replace("Page ", string.Empty);
			Page page = (Page)Enum.Parse(typeof(Page), str);
			switch (page)
			{
				case Page.Weapon:
					if (m_SpriteArrowL != null) { m_SpriteArrowL.gameObject.SetActive(false); }
					if (m_SpriteArrowR != null) { m_SpriteArrowR.gameObject.SetActive(true); }
				break;
				case Page.Accessory:
					if (m_SpriteArrowL != null) { m_SpriteArrowL.gameObject.SetActive(true); }
					if (m_SpriteArrowR != null) { m_SpriteArrowR.gameObject.SetActive(false); }
				break;
			}
		}
	}
}
