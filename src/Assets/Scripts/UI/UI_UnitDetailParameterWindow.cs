/*
 * Parameter panel of the unit detail screen with two layouts. For the player's own unit it shows a
 * per-stat breakdown; for a helper it shows totals plus skill texts. Setup picks the layout from
 * isMine, moves the window and resizes the backgrounds to match, and fills the tribe text in the
 * rune-saber or the common variant. For an own unit, whether the ex-board is open for both the
 * card and the player selects the row set, parameters or parameters2, and that same set gets the
 * dedicated-weapon highlight. Love visibility is set per layout and then overridden by the card's
 * invalid-love flag.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class UI_UnitDetailParameterWindow : MonoBehaviour
{
    /// <summary>
    /// Indices into parameters, parameters2 and helperValues; Max is their element count.
    /// </summary>
    enum ParameterType
    {
         HP
        ,SP
        ,Atk
        ,Def
        ,Hit
        ,Agi
        ,Max
    }

    //---------------------------------------
    // アタッチ情報
    //---------------------------------------
    [SerializeField]
	private UIWidget[] bg;
    [SerializeField]
    private UILabel m_LabelName;
    [SerializeField]
    private UILabel m_LabelNickName;
    [SerializeField]
    private UI_UnitDetailParameterItem[] parameters = new UI_UnitDetailParameterItem[(int)ParameterType.Max];
    [SerializeField]
    private UI_UnitDetailParameterItem[] parameters2 = new UI_UnitDetailParameterItem[(int)ParameterType.Max];
    [SerializeField]
    private UILabel m_LabelBase;
    [SerializeField]
    private UILabel m_LabelWeapon;
    [SerializeField]
    private UILabel m_LabelTown;
    [SerializeField]
    private UILabel m_LabelAutoSkill1;
    [SerializeField]
    private UILabel m_LabelAutoSkill2;
    [SerializeField]
    private UILabel m_LabelBoard;

    [SerializeField]
    public GameObject loveRoot;
    [SerializeField]
    private GameObject mineRoot;
    [SerializeField]
    private GameObject mineRoot2;
    [SerializeField]
    private GameObject helperRoot;
    [SerializeField]
    private GameObject costRoot;
    /// <summary>
    /// Helper-layout stat labels, one per ParameterType, showing totals only.
    /// </summary>
    [SerializeField]
    private UILabel[] helperValues = new UILabel[(int)ParameterType.Max];
    [SerializeField]
    private UI_UnitDetailSkillWindow m_HelperDetaillSkillWindow;

    /// <summary>
    /// Not serialized. SetupTribeText assigns it from the active tribe label object, so it stays
    /// null until the first Setup.
    /// </summary>
    private UILabel m_LabelTribe;

    [SerializeField]
    private UISprite m_SpriteEvoPotential;

    [SerializeField]
    private GameObject m_runeSaberTribeRoot;
    [SerializeField]
    private GameObject m_runeSaberTribeLabel;
    [SerializeField]
    private GameObject m_runeSaberSlot;
    [SerializeField]
    private GameObject m_commonTribeRoot;
    [SerializeField]
    private GameObject m_commonTribeLabel;

    /// <summary>
    /// Helper stats use the enable color only when their skill bonus is above zero.
    /// </summary>
    Color colorSkillDesable = new Color(120 / 255.0f, (17 / 255.0f), (17 / 255.0f));
    Color colorSkillEnable = new Color(0 / 255.0f, (46 / 255.0f), 255f / 255.0f);

    // 協力者表示
    [SerializeField]
    private UILabel helperLeaderSkillName;
    [SerializeField]
    private UILabel helperLeaderSkillDesc;

    [SerializeField]
    private UILabel helperActionSkillName1;
    [SerializeField]
    private UILabel helperActionSkillDesc1;

    [SerializeField]
    private UILabel helperActionSkillName2;
    [SerializeField]
    private UILabel helperActionSkillDesc2;

	/// <summary>
	/// Every element of parameters, parameters2 and helperValues, and each helper skill label, must
	/// be assigned, since they are used without null checks.
	/// </summary>
	public void InitParam()
	{
		// -----------------------------------------
		// ヘッダ
		// -----------------------------------------
		m_LabelName.text = string.Empty;
        m_LabelNickName.text = string.Empty;

		// -----------------------------------------
		// プレイヤー情報
		// -----------------------------------------
		for( int i = 0; i < parameters.Length; ++i )
		{
            parameters[i].InitParam();
		}

        // -----------------------------------------
		// 協力者情報
		// -----------------------------------------
        for (int i = 0; i < parameters2.Length; ++i)
        {
            parameters2[i].InitParam();
        }

        foreach(var label in helperValues)
        {
            label.text = string.Empty;
        }

        helperLeaderSkillName.text = string.Empty;
        helperLeaderSkillDesc.text = string.Empty;

        helperActionSkillName1.text = string.Empty;
        helperActionSkillDesc1.text = string.Empty;

        helperActionSkillName2.text = string.Empty;
        helperActionSkillDesc2.text = string.Empty;
        // The tribe label is null before any Setup has run, hence the check.
        if (m_LabelTribe != null)
        {
            m_LabelTribe.text = string.Empty;
        }
    }

    /// <summary>
    /// 一般のインターフェース
    /// </summary>

    private void SetupCommonTribe(UnitModel.Param unit)
    {
        // Shows the common tribe area and hides the rune-saber one; the rune-saber method below
        // does the opposite, so exactly one is active.
        m_commonTribeRoot.SetActive(true);
        m_runeSaberTribeRoot.SetActive(false);

        if (m_commonTribeLabel != null)
        {
            SetupTribeText(m_commonTribeLabel, unit.Card.TribeNames);
        }
    }
    private void SetupRuneSaberTribe(UnitModel.Param unit)
    {
        m_commonTribeRoot.SetActive(false);
        m_runeSaberTribeRoot.SetActive(true);

        if (m_runeSaberTribeLabel != null)
        {
            SetupTribeText(m_runeSaberTribeLabel, unit.Card.TribeNames);
        }
    }

    /// <summary>
    /// セットアップ部分
    /// </summary>
    void SetupTribeText(GameObject tribleObj, List<string> tribe)
    {
        // Takes the UILabel from the given object. If there is none, m_LabelTribe is left null and
        // the text is not set.
        m_LabelTribe = tribleObj.GetComponent<UILabel>();
        if (m_LabelTribe == null)
        {
            return;
        }
        m_LabelTribe.text = string.Empty;
        if (tribe.Count > 0)
        {
            // Pairs each name with its index so a "、" goes before every name but the first; for
            // example, A, B, C gives "A、B、C", and an empty list leaves the text empty.
            foreach (var x in tribe.Select((v, i) => new { v, i }))
            {
                if (x.i != 0)
                {
                    m_LabelTribe.text += "、";
                }

                m_LabelTribe.text += x.v;
            }
        }
    }
    
    /// <summary>
    /// Has the given detail prefab set up the rune-saber slot, with icons only and no labels. It
    /// does nothing when no slot object is assigned.
    /// </summary>
    public void SetupRuneDriveSlotSprites(UI_RuneDriveSkillDetail detail, CardModel.Param card)
    {
        if (m_runeSaberSlot == null)
            return;

        var prefab = detail;
        var model = card;
        UI_RuneDriveSkillDetail.Param param = new UI_RuneDriveSkillDetail.Param();
        param.root = m_runeSaberSlot;
        param.setupIcon = true;
        param.setupLabel = false;
        prefab.SetupPrefab(model, param);
    }

    /// <summary>
    /// isMine selects the own or the helper layout. isSpecial hides love in the own layout. exInfo
    /// is only passed on to the helper skill window.
    /// </summary>
    public void Setup(UnitModel.Param unit, bool isMine, bool isSpecial, DeckUserCardDetailModel.UnitSkillExInfo exInfo)
    {
        // Name
        m_LabelName.text = UserInfoModel.GetMaskedName(unit.Name);
        m_LabelNickName.text = UserInfoModel.GetMaskedName(unit.Card.nickName);
        // Rune-saber cards use their own tribe area; every other weapon type uses the common one.
        if (unit.Card.WeaponType == Refer.WeaponType.RuneSaber)
        {
            SetupRuneSaberTribe(unit);
        }
        else
        {
            SetupCommonTribe(unit);
        }

        if (isMine)
        {
            //進化可能表示
            if (m_SpriteEvoPotential != null)
                m_SpriteEvoPotential.gameObject.SetActive(unit.Card.IsEnableShowEvolvPotential);

            // The own layout sits at y 270 with backgrounds 670 high; the helper layout uses 320
            // and 735.
            this.transform.localPosition = new Vector3(this.transform.localPosition.x, 270, this.transform.localPosition.z);

			// -----------------------------------------
			// BG設定(背景パーツ)
			// -----------------------------------------
			for( int i = 0; i < bg.Length; ++i )
			{
				bg[i].height = 670;
			}

			// -----------------------------------------
			// mine/helper
			// -----------------------------------------

            bool isExBoordSetup = unit.Card.IsOpenExBoardSlot && Singleton<GlobalDataManager>.I.m_Player.info.IsOpenExBoard;

            // Exactly one of the two own row roots is shown, chosen by whether both the card slot
            // and the player's ex-board are open.
            mineRoot.SetActive(!isExBoordSetup);
            mineRoot2.SetActive(isExBoordSetup);
			helperRoot.SetActive(false);
            // The cost area follows whether the player has weapon skills enabled.
            if (Singleton<GlobalDataManager>.I.m_Player.IsEnableWeaponSkill)
            {
                costRoot.SetActive(true);
            }
            else
            {
                // スキルオフの場合は消す
                costRoot.SetActive(false);
            }
            // -----------------------------------------
            // パラメータ表示
            // -----------------------------------------
            {
                // Each block writes to the row of the visible set. The base is card plus add, so
                // hp 1000 and addHp 50 show "1050". The skill value is set before the total so the
                // total is colored by this stat's skill bonus. HP and SP have no weapon value.
                UI_UnitDetailParameterItem value = !isExBoordSetup ? parameters[(int)ParameterType.HP] : parameters2[(int)ParameterType.HP];
                value.SetBaseValue(unit.Card.hp + unit.Card.addHp);
                value.SetTownValue(unit.TownAddHP);
                value.SetSkillValue(unit.SkillAddHP);
                value.SetTotalValue(unit.SkilledHP);
                value.SetBoardValue(unit.ExBoard.GetTotalHp); 
            }
            {
                UI_UnitDetailParameterItem value = !isExBoordSetup ? parameters[(int)ParameterType.SP] : parameters2[(int)ParameterType.SP];
                value.SetBaseValue(unit.Card.sp + unit.Card.addSp);
                value.SetTownValue(unit.TownAddSP);
                value.SetSkillValue(unit.SkillAddSP);
                value.SetTotalValue(unit.SkilledSP);
                value.SetBoardValue(unit.ExBoard.GetTotalSp);
            }
            {
                UI_UnitDetailParameterItem value = !isExBoordSetup ? parameters[(int)ParameterType.Atk] : parameters2[(int)ParameterType.Atk];
                value.SetBaseValue(unit.Card.atk + unit.Card.addAtk);
                value.SetWeaponValue(unit.Weapon.atk);
                value.SetTownValue(unit.TownAddAtk);
                value.SetSkillValue(unit.SkillAddAtk);
                value.SetTotalValue(unit.SkilledAtk);
                value.SetBoardValue(unit.ExBoard.GetTotalAtk);
            }
            {
                UI_UnitDetailParameterItem value = !isExBoordSetup ? parameters[(int)ParameterType.Def] : parameters2[(int)ParameterType.Def];
                value.SetBaseValue(unit.Card.def + unit.Card.addDef);
                value.SetWeaponValue(unit.Weapon.def);
                value.SetTownValue(unit.TownAddDef);
                value.SetSkillValue(unit.SkillAddDef);
                value.SetTotalValue(unit.SkilledDef);
                value.SetBoardValue(unit.ExBoard.GetTotalDef);
            }
            {
                UI_UnitDetailParameterItem value = !isExBoordSetup ? parameters[(int)ParameterType.Hit] : parameters2[(int)ParameterType.Hit];
                value.SetBaseValue(unit.Card.hit + unit.Card.addHit);
                value.SetWeaponValue(unit.Weapon.hit);
                value.SetTownValue(unit.TownAddHit);
                value.SetSkillValue(unit.SkillAddHit);
                value.SetTotalValue(unit.SkilledHit);
                value.SetBoardValue(unit.ExBoard.GetTotalHit);
            }
            {
                // Agi gets no board value and, below, no dedicated-weapon highlight.
                UI_UnitDetailParameterItem value = !isExBoordSetup ? parameters[(int)ParameterType.Agi] : parameters2[(int)ParameterType.Agi];
                value.SetBaseValue(unit.Card.agi + unit.Card.addAgi);
                value.SetWeaponValue(unit.Weapon.agi);
                value.SetTownValue(unit.TownAddAgi);
                value.SetSkillValue(unit.SkillAddAgi);
                value.SetTotalValue(unit.SkilledAgi);
            }

            // Only the visible row set is highlighted. Without a dedicated weapon all five rows
            // are cleared, so a highlight from an earlier unit does not remain.
            if (isExBoordSetup)
            {
                if (unit.Weapon.dedicatedWeapon != null)
                {
                    WeaponModel.DedicatedWeapon w = unit.Weapon.dedicatedWeapon;
                    parameters2[(int)ParameterType.HP].SetDedicatedWeapon(w.IsHpUp(unit.Card));
                    parameters2[(int)ParameterType.SP].SetDedicatedWeapon(w.IsSpUp(unit.Card));
                    parameters2[(int)ParameterType.Atk].SetDedicatedWeapon(w.IsAtkUp(unit.Card));
                    parameters2[(int)ParameterType.Def].SetDedicatedWeapon(w.IsDefUp(unit.Card));
                    parameters2[(int)ParameterType.Hit].SetDedicatedWeapon(w.IsHitUp(unit.Card));
                }
                else
                {
                    parameters2[(int)ParameterType.HP].SetDedicatedWeapon(false);
                    parameters2[(int)ParameterType.SP].SetDedicatedWeapon(false);
                    parameters2[(int)ParameterType.Atk].SetDedicatedWeapon(false);
                    parameters2[(int)ParameterType.Def].SetDedicatedWeapon(false);
                    parameters2[(int)ParameterType.Hit].SetDedicatedWeapon(false);
                }
            }
            else
            {
                if (unit.Weapon.dedicatedWeapon != null)
                {
                    WeaponModel.DedicatedWeapon w = unit.Weapon.dedicatedWeapon;
                    parameters[(int)ParameterType.HP].SetDedicatedWeapon(w.IsHpUp(unit.Card));
                    parameters[(int)ParameterType.SP].SetDedicatedWeapon(w.IsSpUp(unit.Card));
                    parameters[(int)ParameterType.Atk].SetDedicatedWeapon(w.IsAtkUp(unit.Card));
                    parameters[(int)ParameterType.Def].SetDedicatedWeapon(w.IsDefUp(unit.Card));
                    parameters[(int)ParameterType.Hit].SetDedicatedWeapon(w.IsHitUp(unit.Card));
                }
                else
                {
                    parameters[(int)ParameterType.HP].SetDedicatedWeapon(false);
                    parameters[(int)ParameterType.SP].SetDedicatedWeapon(false);
                    parameters[(int)ParameterType.Atk].SetDedicatedWeapon(false);
                    parameters[(int)ParameterType.Def].SetDedicatedWeapon(false);
                    parameters[(int)ParameterType.Hit].SetDedicatedWeapon(false);
                }
            }
            
            // LOVE
            if(isSpecial)
            {
                loveRoot.gameObject.SetActive(false);
            }
            else
            {
                loveRoot.gameObject.SetActive(true);
            }
        }
        else
		{
            //進化可能表示非表示
            if (m_SpriteEvoPotential != null)
                m_SpriteEvoPotential.gameObject.SetActive(false);

            // The helper layout hides both own row roots and the cost area.
            this.transform.localPosition = new Vector3(this.transform.localPosition.x, 320, this.transform.localPosition.z);

            // -----------------------------------------
			// BG設定(背景パーツ)
			// -----------------------------------------
			for( int i = 0; i < bg.Length; ++i )
			{
				bg[i].height = 735; 
			}

			// -----------------------------------------
			// mine/helper
			// -----------------------------------------
			mineRoot.SetActive(false);
            mineRoot2.SetActive(false);
            helperRoot.SetActive(true);
            costRoot.SetActive(false);
            // -----------------------------------------
            // パラメータ表示
            // -----------------------------------------
            helperValues[(int)ParameterType.HP].text = unit.SkilledHP.ToString();
            helperValues[(int)ParameterType.SP].text = unit.SkilledSP.ToString();
            helperValues[(int)ParameterType.Atk].text = unit.SkilledAtk.ToString();
            helperValues[(int)ParameterType.Def].text = unit.SkilledDef.ToString();
            helperValues[(int)ParameterType.Hit].text = unit.SkilledHit.ToString();

            helperValues[(int)ParameterType.Agi].text = unit.SkilledAgi.ToString();

            // A bonus of zero or less uses the disable color; only a positive bonus uses the
            // enable color.
            helperValues[(int)ParameterType.HP].color = unit.SkillAddHP <= 0 ? colorSkillDesable : colorSkillEnable;
            helperValues[(int)ParameterType.SP].color = unit.SkillAddSP <= 0 ? colorSkillDesable : colorSkillEnable;
            helperValues[(int)ParameterType.Atk].color = unit.SkillAddAtk <= 0 ? colorSkillDesable : colorSkillEnable;
            helperValues[(int)ParameterType.Def].color = unit.SkillAddDef <= 0 ? colorSkillDesable : colorSkillEnable;
            helperValues[(int)ParameterType.Hit].color = unit.SkillAddHit <= 0 ? colorSkillDesable : colorSkillEnable;
            helperValues[(int)ParameterType.Agi].color = unit.SkillAddAgi <= 0 ? colorSkillDesable : colorSkillEnable;

            // When a helper skill window is assigned it renders the skills, with null as its
            // second argument; otherwise the skill labels below are filled directly.
            if (m_HelperDetaillSkillWindow != null)
            {
                m_HelperDetaillSkillWindow.InitParam();
                m_HelperDetaillSkillWindow.Setup(unit, null, exInfo);
            }
            else
            {
                // リーダースキル
                helperLeaderSkillName.text = unit.Card.lsName;
                helperLeaderSkillDesc.text = unit.Card.lsDesc;

                // 特技スキル１
                {
					// These are NGUI bracket color tags. effectColor switches to a second tag only
					// when the SP cost reduction rate is positive, so reduced costs stand out.
					string format = "[78523A]";
                    string effectColor = ( unit.SkillSpCostReductionRate > 0 ) ? "[002Eff]" : format;
                    // The cost is the needed SP for skill 1's SP value and type, with ExceedSP(0)
                    // passed for both excess arguments, then adjusted by passive skills and
                    // truncated to an int.
                    int cost = (int)unit.GetSPCostWithPassiveSkill( 
                            unit.GetNeedSp( 
                                    (int)unit.Card.asSp1, (int)unit.Card.asSpType1
                                , unit.ExceedSP(0), unit.ExceedSP(0) 
                                )
                            );
                    // The template receives, in order, the base tag, the description, the effect
                    // tag and the cost.
                    string format2 = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.HARDCODE_UI_UNIT_DETAIL_DESCRIPTION);
                    // A missing name falls back to the no-skill message; a missing description
                    // leaves the text empty.
                    helperActionSkillName1.text = !string.IsNullOrEmpty(unit.Card.asName1) ? unit.Card.asName1 : Singleton<MessageManager>.I.GetMessage(Message.Common_msg.HUD_NOSKILL);
                    helperActionSkillDesc1.text = !string.IsNullOrEmpty(unit.Card.asDesc1) ? string.Format(format2, format, unit.Card.asDesc1, effectColor, cost) : string.Empty;
                }
				// 特技スキル２
				{
					// Skill 2 repeats the skill 1 steps with asSp2, asSpType2, asName2 and
					// asDesc2.
					string format = "[78523A]";
                    string effectColor = (unit.SkillSpCostReductionRate > 0) ? "[002Eff]" : format;
                    int cost = (int)unit.GetSPCostWithPassiveSkill( 
                            unit.GetNeedSp(
                                    (int)unit.Card.asSp2, (int)unit.Card.asSpType2
                                , unit.ExceedSP(0), unit.ExceedSP(0) 
                                )
                            );
                    string format2 = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.HARDCODE_UI_UNIT_DETAIL_DESCRIPTION);
                    helperActionSkillName2.text = !string.IsNullOrEmpty(unit.Card.asName2) ? unit.Card.asName2 : Singleton<MessageManager>.I.GetMessage(Message.Common_msg.HUD_NOSKILL);
                    helperActionSkillDesc2.text = !string.IsNullOrEmpty(unit.Card.asDesc2) ? string.Format(format2, format, unit.Card.asDesc2, effectColor, cost) : string.Empty;
                }
            }

            // LOVE
            loveRoot.gameObject.SetActive(false);
        }

        // Applied last, so this flag hides love in either layout.
        if (unit.Card.IsInvalidLoveFlg)
        {
            loveRoot.gameObject.SetActive(false);
        }
	}

	public void SetupWeapon( UnitModel.Param unit )
	{
		// A null unit returns at once.
		if( unit == null )
		{
			return;
		}

        Singleton<MessageManager>.I.GetMessage(Message.Common_msg.HUD_NOSKILL_L);
        Singleton<MessageManager>.I.GetMessage(Message.Common_msg.CMN_PASSIVE_SKILL);
    }

	private void Start()
    {
    }

    void Update()
    {
    }
}
