/*
 * Fills a fixed set of monster slots from quest monster data and shows, for each one, its name,
 * race text, an element-tinted header, weak and resist icons laid out in a grid, and an
 * abnormal-status label. Setup first calls DestroyIcon, so icons from an earlier call are removed
 * before new ones are built. It then fills each slot in order and ends by starting
 * LoadMonsterIcon, which loads monster textures one at a time after Setup returns. OnButton
 * switches every slot between its status panel and its info panel, using m_ShowStatus, which Setup
 * resets to true.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using static Refer;

public class UI_MonsterInfoListMonthly : UI_MonsterInfoListItem
{
    /// <summary>
    /// Slots wired in the inspector; their length caps how many monsters are shown, and any extra
    /// entries in the data are ignored.
    /// </summary>
    public MonsterInfo[] m_MonsterInfo;

    /// <summary>
    /// Kept after Setup returns because the icon-loading coroutine reads it later.
    /// </summary>
    private QuestModel.Param.MonsterInfo[] m_infos;
    /// <summary>
    /// When true, the next OnButton press shows the status panels and hides the info panels.
    /// </summary>
    private bool m_ShowStatus = true;

    //アイコンはDestroyでとばす
    protected override void DestroyIcon()
    {
        // Destroys every non-null icon in both lists, then clears the lists. The clear matters
        // because Setup uses each list's Count as the next grid cell, so layout starts again at
        // cell zero.
        for (int i = 0; i < m_MonsterInfo.Length; i++)
        {
            for (int j = 0; j < m_MonsterInfo[i].m_weakIconList.Count; j++)
            {
                UI_MonsterInfoListItemIcon icon = m_MonsterInfo[i].m_weakIconList[j];
                if (icon != null)
                {
                    Destroy(icon.gameObject);
                }
            }

            for (int k = 0; k < m_MonsterInfo[i].m_blockIconList.Count; k++)
            {
                UI_MonsterInfoListItemIcon icon = m_MonsterInfo[i].m_blockIconList[k];
                if (icon != null)
                {
                    Destroy(icon.gameObject);
                }
            }
            m_MonsterInfo[i].m_weakIconList.Clear();
            m_MonsterInfo[i].m_blockIconList.Clear();
        }
    }

    //セットアップ
    public void Setup(QuestModel.Param.MonsterInfo[] info, int iconMaxNum = 5, float iconSpace = 42f)
    {
        RaceNameMasterModel.Param raceMaster = Singleton<GlobalDataManager>.I.m_RaceNameMaster;
        m_infos = info;
        m_ShowStatus = true;

        //一旦全部消す
        DestroyIcon();

        // Slots are filled by index. Once i reaches m_MonsterInfo.Length the loop stops, so with 4
        // slots and 6 monsters only the first 4 monsters are shown.
        for (int i = 0; i < info.Length; i++)
        {
            if (m_MonsterInfo.Length <= i)
            {
                break;
            }
            m_MonsterInfo[i].m_LabelName.text = m_infos[i].name;
            m_MonsterInfo[i].m_iconMaxNum = iconMaxNum;
            m_MonsterInfo[i].m_iconSpace = iconSpace;

            if (m_MonsterInfo[i].m_LabelRace != null)
            {
                // Lineage IDs come first, then tribe IDs, joined by the COMMON_SLASH message. For
                // example, lineage [2] and tribe [7] give name(2), then the slash message, then
                // name(7). When both lists are empty, the text is race name 0.
                List<int> raceType = new List<int>();
                raceType.AddRange(m_infos[i].lineage);
                raceType.AddRange(m_infos[i].tribe);
                if (raceType.Count <= 0)
                {
                    m_MonsterInfo[i].m_LabelRace.text = raceMaster.GetRaceName(0);
                }
                else
                {
                    for (int j = 0; j < raceType.Count; j++)
                    {
                        if (j == 0)
                        {
                            m_MonsterInfo[i].m_LabelRace.text = raceMaster.GetRaceName(raceType[j]);
                        }
                        else
                        {
                            m_MonsterInfo[i].m_LabelRace.text += Singleton<MessageManager>.I.GetMessage(Message.Common_msg.COMMON_SLASH);
                            m_MonsterInfo[i].m_LabelRace.text += raceMaster.GetRaceName(raceType[j]);
                        }
                    }
                }
            }
            // Any value outside 0..5 falls back to 0, so -1 or 6 become 0. The result indexes
            // m_raceBaseColor and picks the header sprite: 3 gives "m_info_title_base_03".
            int elementType = (m_infos[i].elementType < 0 || m_infos[i].elementType >= 6) ? 0: m_infos[i].elementType;
            m_MonsterInfo[i].m_SpriteRace.color = m_raceBaseColor[elementType];
            m_MonsterInfo[i].m_SpriteNameBase.spriteName = "m_info_title_base_" + elementType.ToString("D2");
            // Only element 5 overrides the name label colour here; no other branch sets it.
            if (elementType == 5)
            {
                m_MonsterInfo[i].m_LabelName.color = new Color32(0x65, 0x45, 0x31, 0xff);
            }

            //必要な属性だけ表示
            WeaponAttributeBlock weaponBlock = info[i].WeaponBlock;
            AttributeBlock elementBlock = info[i].ElementBlock;

            // Both counts use GetResistanceList(30) from whichever blocks exist, and a missing
            // block counts as 0.
            int registCount = weaponBlock != null ? weaponBlock.GetResistanceList(30).Count : 0;
            int resistCount = elementBlock != null ? elementBlock.GetResistanceList(30).Count : 0;

            // When the two counts reach 8 together (for example 5 weapon plus 3 element), every
            // list below is requested with 31 instead of its usual argument of 0 or 30.
            bool isOver8 = (registCount + resistCount) >= 8;
            int iconOver8Walue = 0;
            if (isOver8)
            {
                iconOver8Walue = 31;
            }

            if (weaponBlock != null)
            {

                //弱点
                List<int> weakList = weaponBlock.GetWeakPointList(isOver8 ? iconOver8Walue : 0);
                for (int j = 0; j < weakList.Count; j++)
                {
                    // Icon n goes to column n % iconMaxNum and row n / iconMaxNum, with rows 49
                    // units apart downward. With 5 per row and spacing 42, the seventh icon (Count
                    // 6) lands at x = 42, y = -49. Count is read before Add, so each icon takes
                    // the next free cell.
                    float offsetX = m_MonsterInfo[i].m_weakIconList.Count % m_MonsterInfo[i].m_iconMaxNum * iconSpace;
                    float offsetY = m_MonsterInfo[i].m_weakIconList.Count / m_MonsterInfo[i].m_iconMaxNum * -49f;
                    UI_MonsterInfoListItemIcon weakIcon = GetWeaponAttributeIcon((WeaponAttribute)weakList[j], m_MonsterInfo[i].m_ObjWeakParent.transform, offsetX, offsetY);
                    m_MonsterInfo[i].m_weakIconList.Add(weakIcon);
                }

                //耐性
                List<int> resistList = weaponBlock.GetResistanceList(isOver8 ? iconOver8Walue : 30);
                for (int j = 0; j < resistList.Count; j++)
                {
                    float offsetX = m_MonsterInfo[i].m_blockIconList.Count % m_MonsterInfo[i].m_iconMaxNum * iconSpace;
                    float offsetY = m_MonsterInfo[i].m_blockIconList.Count / m_MonsterInfo[i].m_iconMaxNum * -49f;
                    UI_MonsterInfoListItemIcon resistIcon = GetWeaponAttributeIcon((WeaponAttribute)resistList[j], m_MonsterInfo[i].m_ObjResistParent.transform, offsetX, offsetY);
                    m_MonsterInfo[i].m_blockIconList.Add(resistIcon);
                }
            }

            if (elementBlock != null)
            {
                // Element weaknesses are split by IsElementIconLastJudge: a true result puts the
                // icon in the weak row, and anything else puts it in the resist row with the last
                // argument set to true. Absorb icons come next, then element resistances, so the
                // resist row keeps that order after the weapon resistances.
                List<int> weakList = elementBlock.GetWeakPointList(isOver8 ? iconOver8Walue : 0);
                for (int j = 0; j < weakList.Count; j++)
                {
                    ElementType element = (ElementType)weakList[j];
                    if (IsElementIconLastJudge(m_infos[i], element))
                    {
                        CreateRegistIcon(m_MonsterInfo[i].m_weakIconList, m_MonsterInfo[i].m_ObjWeakParent.transform, element, false);
                    }
                    else
                    {
                        CreateRegistIcon(m_MonsterInfo[i].m_blockIconList, m_MonsterInfo[i].m_ObjResistParent.transform, element, true);
                    }

                }
                //吸収
                CreateElementAbsorptList(m_infos[i], i);

                List<int> resistList = elementBlock.GetResistanceList(isOver8 ? iconOver8Walue : 30);
                for (int j = 0; j < resistList.Count; j++)
                {
                    CreateRegistIcon(m_MonsterInfo[i].m_blockIconList, m_MonsterInfo[i].m_ObjResistParent.transform, (ElementType)resistList[j], false);
                }
            }
            //ステータス表示部作成
            SetStatusBlockLabel(m_infos[i], i);
        }
        //モンスターアイコンセット
        StartCoroutine(LoadMonsterIcon());
    }
    
    //アイコンロード
    private IEnumerator LoadMonsterIcon()
    {
        // Loading runs sequentially, because each load is yielded on before the next one starts.
        // Secret monsters are skipped, which leaves their texture unchanged.
        for (int i = 0; i < m_infos.Length && i < m_MonsterInfo.Length; i++)
        {
            if (m_infos[i].isSecret)
            {
                continue;
            }
            yield return StartCoroutine(Singleton<ResourceManager>.I.LoadAsync(
                GetMonsterIconPath(m_infos[i].id),
                this,
                (asset) =>
                {
                    //ポップアップ表示などですでに存在していない場合は破棄
                    if (this == null)
                    {
                        return;
                    }
                    // The texture is assigned only when both the result and its asset exist;
                    // otherwise the slot keeps whatever texture it had.
                    if (asset != null && asset.asset != null)
                    {
                        m_MonsterInfo[i].m_TextureIcon.mainTexture = asset.asset as Texture2D;
                    }
                }
            )
            );
        }
    }

    //吸収アイコン生成
    private void CreateElementAbsorptList(QuestModel.Param.MonsterInfo info, int index)
    {
        // Adds one resist-row icon for each element whose absorb value is positive, always in the
        // order fire, water, thunder, dark, light. A null info adds nothing.
        if (info == null)
        {
            return;
        }
        if (info.fireAbsorpt > 0)
        {
            CreateRegistIcon(m_MonsterInfo[index].m_blockIconList, m_MonsterInfo[index].m_ObjResistParent.transform, ElementType.Fire, true);
        }

        if (info.waterAbsorpt > 0)
        {
            CreateRegistIcon(m_MonsterInfo[index].m_blockIconList, m_MonsterInfo[index].m_ObjResistParent.transform, ElementType.Water, true);
        }

        if (info.thunderAbsorpt > 0)
        {
            CreateRegistIcon(m_MonsterInfo[index].m_blockIconList, m_MonsterInfo[index].m_ObjResistParent.transform, ElementType.Thunder, true);
        }

        if (info.blackAbsorpt > 0)
        {
            CreateRegistIcon(m_MonsterInfo[index].m_blockIconList, m_MonsterInfo[index].m_ObjResistParent.transform, ElementType.Dark, true);
        }

        if (info.whiteAbsorpt > 0)
        {
            CreateRegistIcon(m_MonsterInfo[index].m_blockIconList, m_MonsterInfo[index].m_ObjResistParent.transform, ElementType.Light, true);
        }
    }

    /// <summary>
    /// ステータス異常の作成
    /// </summary>
    private void SetStatusBlockLabel(QuestModel.Param.MonsterInfo info, int index)
    {
        if (info == null)
        {
            return;
        }
        // Builds a comma-separated label with stun first when faint > 0, then each enabled
        // abnormal state by name. For example, faint 1 with two states gives stun, comma, state A,
        // comma, state B. A null info leaves the label unchanged.
        List<int> enableStatus = info.EnableAbnormalState;
        string label = string.Empty;
        if (info.faint > 0)
        {
            label += Singleton<MessageManager>.I.GetMessage(Message.Common_msg.STATUS_STAN);
            // The comma after stun is added only when more states follow, so stun alone produces
            // no trailing comma.
            if (enableStatus.Count > 0)
            {
                label += Singleton<MessageManager>.I.GetMessage(Message.Common_msg.CMN_COMMA);
            }
        }
        for (int i = 0; i < enableStatus.Count; i++)
        {
            AbnormalState state = (AbnormalState)enableStatus[i];
            if (i > 0)
            {
                label += Singleton<MessageManager>.I.GetMessage(Message.Common_msg.CMN_COMMA);
            }
            label += GetStatusName(state);
        }
        m_MonsterInfo[index].m_LabelStatus.text = label;
    }


    /// <summary>
    /// ステータス表示と通常表示のON・OFF
    /// </summary>
    /// <param name="btn"></param>
    public void OnButton(GameObject btn)
    {
        // A null sender is ignored and the flag is not flipped.
        if (btn == null)
        {
            return;
        }
        // On the first press (flag true) status panels turn on and info panels off; the flag then
        // flips, so the next press reverses this. Every slot is toggled, including slots that
        // Setup did not fill.
        for (int i = 0; i < m_MonsterInfo.Length; i++)
        {
            m_MonsterInfo[i].m_status.SetActive(!m_ShowStatus);
            m_MonsterInfo[i].m_info.SetActive(m_ShowStatus);
        }
        m_ShowStatus = !m_ShowStatus;
    }


	// InfoList :
	[System.Serializable]
	public class MonsterInfo
	{
        /// <summary>
        /// One inspector-wired slot holding a monster's labels, sprites, icon parents and the two
        /// panels that OnButton toggles.
        /// </summary>
        public UILabel m_LabelName;
        public UITexture m_TextureIcon;
        public UILabel m_LabelRace;
        public UISprite m_SpriteRace;
        public UILabel m_LabelStatus;
        public UILabel m_LabelOther;
        public UISprite m_SpriteNameBase;
        public UISprite m_SpriteWindowBase;
        public GameObject m_ObjWeakParent;
        public GameObject m_ObjResistParent;
        public GameObject m_ObjBlocak;
        public GameObject m_ObjStatus;
        public GameObject m_status;
        public GameObject m_info;

        /// <summary>
        /// Holds every weak icon created for this slot, both weapon and element, so DestroyIcon can
        /// remove them and Setup can place the next one by Count.
        /// </summary>
        [HideInInspector]
        public List<UI_MonsterInfoListItemIcon> m_weakIconList = new List<UI_MonsterInfoListItemIcon>();

        [HideInInspector]
        public List<UI_MonsterInfoListItemIcon> m_blockIconList = new List<UI_MonsterInfoListItemIcon>();

        /// <summary>
        /// These defaults are overwritten by each Setup call with its iconMaxNum and iconSpace
        /// arguments.
        /// </summary>
        [HideInInspector]
        public int m_iconMaxNum = 5;

        [HideInInspector]
        public float m_iconSpace = 42f;
	}
}
