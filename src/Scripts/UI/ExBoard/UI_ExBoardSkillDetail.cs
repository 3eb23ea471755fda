/*
 * Lists the overdrive skills set on a unit's ex board slots, one entry per board, each titled with
 * the slot numbers it occupies. Open stores the board model, the optional unit and the close
 * callback, then Setup runs three steps in order: reset every detail item and header, build
 * m_Skills from the slots, then bind m_Skills to the detail items and space them within a fixed
 * panel height. A board spanning several slots is followed around the ring in slotRoundIndex, and
 * the extra slots it covers are dropped from the list. Any button press only runs the close
 * callback.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// セッティングのオーバードライブスキルを開いて、装備中のオーバードライブスキルを確認できるUIの管理クラス。
/// バトルとラウンジで使用されます。
/// </summary>
public class UI_ExBoardSkillDetail : MonoBehaviour
{
    /// <summary>
    /// オーバードライブスキルの格納構造体
    /// </summary>
    private class SkillData
    {
        public UI_WeaponSkillDetail.Skill skill;
        public string title;
        public SkillData(UI_WeaponSkillDetail.Skill s, string t)
        {
            skill = s;
            title = t;
        }

    }

    [SerializeField]
    private UISprite m_SpriteBG;

    private UnitModel.Param m_Unit;
    private UnitExBoardModel m_ExBoard;
    private Action m_OnClose;

    private List<SkillData> m_Skills = new List<SkillData>(4);
    [SerializeField]
    private List<UI_WeaponSkillDetailItem> m_SkillDetailItems = new List<UI_WeaponSkillDetailItem>();
    [SerializeField]
    private List<UISprite> m_ObjectPartyHeaders = new List<UISprite>();

    /// <summary>
    /// Ring order used by GetSlotRoundIndex: stepping forward from a slot goes 0, 1, 3, 2 and back
    /// to 0.
    /// </summary>
    private int[] slotRoundIndex = new int[] { 0, 1, 3, 2 };

    private bool m_ForceNoDetailFlag = false;

    //---------------------------------------------
    //パブリックメソッド群

    /// <summary>
    /// 開く
    /// </summary>
    /// <param name="exboard">セットされているユニットを取り出すためのユニット</param>
    /// <param name="unit">ユニットのスキルを有効にしたい時に指定します。nullだと取得しない</param>
    /// <param name="onComplete">閉じるタイミングで取れる</param>
    public void Open(UnitExBoardModel exboard, UnitModel.Param unit = null, Action onComplete = null)
    {
        m_Unit = unit;
        m_ExBoard = exboard;
        m_OnClose = onComplete;

        //反映
        Setup();
    }
    //---------------------------------------------
    //privateメソッド群

    //実体
    private void Setup()
    {
        InitSkillDetailItems();

        SetupSkills();

        SetupSkillDetailItems();
    }
    /// <summary>
    /// アイテム詳細リストの初期化
    /// </summary>
    private void InitSkillDetailItems()
    {
        foreach (var item in m_SkillDetailItems)
        {
            if (item != null)
            {
                // Each item is cleared to no skill before being hidden, so none keeps data from an
                // earlier Open.
                item.Setup(null, false);
                item.gameObject.SetActive(false);
            }
        }
        foreach (var header in m_ObjectPartyHeaders)
            header.color = UnityEngine.Color.white;
    }
    /// <summary>
    /// スキル使用者のUIを更新する
    /// </summary>
    private void SetupSkillDetailItems()
    {
        for (int i = 0; i < m_SkillDetailItems.Count; i++)
        {
            if (i >= m_Skills.Count)
            {
                m_SkillDetailItems[i].gameObject.SetActive(false);
                continue;
            }

            var data = m_Skills[i];
            m_SkillDetailItems[i].gameObject.SetActive(true);
            var item = m_SkillDetailItems[i];
            item.gameObject.SetActive(true);
            item.Setup(data.skill, m_ForceNoDetailFlag);
            item.SetAutoTitle(data.title);
        }

        const int panelSize = 200;

        int itemSpace = 0;
        int itemCount = 0;
        m_SkillDetailItems.ForEach((x) => { if (x != null && x.gameObject.activeSelf) { itemSpace += x.ItemHeight; ++itemCount; } });
        if (itemCount <= 0)
            return;

        // Leftover height of the 200 panel is split into equal gaps: two items 60 high give (200 -
        // 120) / 2 = 40, placing them at y 0 and -100. Integer division drops the remainder, and a
        // total taller than the panel makes the gap negative.
        int space = (panelSize - itemSpace) / itemCount;
        int top = 0;
        foreach (var skillItem in m_SkillDetailItems)
        {
            if (skillItem != null && skillItem.gameObject.activeSelf)
            {
                skillItem.transform.localPosition = UnityEngine.Vector3.down * top;
                top += skillItem.ItemHeight + space;
            }
        }
    }
    /// <summary>
    /// スキルの情報をセットアップ
    /// </summary>
    private void SetupSkills()
    {
        if (m_ExBoard == null)
            return;

        m_Skills.Clear();

        List<int> removeIndexes = new List<int>(4);
        // One SkillData is added per slot in slot order, so before removal each list index equals
        // its slot index, which lets the removal loop below use slot numbers as list positions.
        for (var i = 0; i < UnitExBoardModel.SlotNum; i++)
        {
            var exboard = m_ExBoard.GetExBoard(i);

            UI_WeaponSkillDetail.Skill skill = new UI_WeaponSkillDetail.Skill();
            // SP cost reduction comes from the unit passed to Open; without a unit there is no
            // reduction and the rate is 0.
            skill.IsSpReduction = m_Unit != null ? m_Unit.SkillIsSpCostResuction : false;
            skill.ReductRatio = m_Unit != null ? m_Unit.SkillSpCostReductionRate : 0;
            if (exboard != null)
            {
				skill.Type = (int)exboard.fs1Type;
                skill.Id = (int)exboard.fs1Id;
                skill.Name = exboard.fs1Name;
                skill.Desc = exboard.fs1Desc;
				skill.ColorType = (int)exboard.fs1DType;
            }
			else
            {
                skill.Type = 0;
            }

            m_ObjectPartyHeaders[i].gameObject.SetActive(true);

            var headerText = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.EX_BOARD_PLATE);
            var exboards = new List<int>();
            exboards.Add(i + 1);
            // A board of Size n covers its own slot plus n - 1 more found by stepping around the
            // ring: a size-2 board in slot 1 also covers slot 3, its title ends in "2,4", and slot
            // 3 is queued for removal.
            var slots = (exboard == null ? 1 : exboard.Size);
            {
                for (int slot = 1; slot < slots; slot++)
                {
                    var index = GetSlotRoundIndex(i, slot);
                    removeIndexes.Add(index);
                    exboards.Add(index + 1);
                }
            }
            exboards.Sort((l, r) => l - r);
            for (var j = 0; j < exboards.Count; j++)
            {
                if (j == 0)
                    headerText += exboards[j];
                else
                    headerText += "," + exboards[j];
            }

            m_Skills.Add(new SkillData(skill, headerText));
        }

        // 既に表示しているスキルと被っていたら削除する
        removeIndexes.Sort((l, r) => l - r);
        // Removing from the highest index down keeps every smaller index valid as the list
        // shrinks.
        for(var i = removeIndexes.Count - 1; i >= 0; i--)
        {
            m_Skills.RemoveAt(removeIndexes[i]);
        }

        // 表示するものをタイトル順にソート
        m_Skills.Sort((l, r) => string.Compare(l.title, r.title));
    }

    /// <summary>
    /// カードスロットのIndexを取得
    /// </summary>
    /// <param name="start">基準となるIndex</param>
    /// <param name="add">移動量。左回りならプラス</param>
    /// <returns></returns>
    private int GetSlotRoundIndex(int start, int add)
    {
        // A start value not found in the ring leaves position 0. The wrap lets add be negative:
        // from slot 0, add -1 gives (0 - 1) % 4 = -1, wrapped to 3, which is slot 2.
        var index = 0;
        for (var i = 0; i < slotRoundIndex.Length; i++)
        {
            if (slotRoundIndex[i] == start)
                index = i;
        }

        var result = (index + add) % slotRoundIndex.Length;
        if (result < 0)
            result += slotRoundIndex.Length;

        return slotRoundIndex[result];
    }

    //---------------------------------------------
    //inspectorから呼ばれるメソッド
    public void OnButton(GameObject buttonObj)
    {
        // The switch has no cases of its own, so every button reaches Close.
        switch (buttonObj.name)
        {
            default:
                break;
        }

        Close();
    }

    //---------------------------------------------
    //その他

    private void Close()
    {
        // Only the callback given to Open runs here; this object is not deactivated by Close
        // itself.
        if (m_OnClose != null)
            m_OnClose();
    }
    public void ForceClose()
    {
        Close();
    }
}
