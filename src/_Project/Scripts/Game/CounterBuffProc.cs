/*
 * Holds a character's counter-style buffs and, when a matching trigger type arrives, builds attack
 * collisions and applies them to that character. Init binds the owner and empties the list. Each
 * SetCounterBuff call adds one entry and re-sorts the list by priority. OnBuffStart walks the
 * sorted list and plays every entry whose trigger type matches. Init must run before the first
 * OnBuffStart, because PlayBuff uses the owner it stores.
 */
using static Refer;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// カウンター攻撃パラメータ
/// </summary>
public class CounterBuffParam
{
    /// <summary>
    /// 操作キャラクター
    /// </summary>
    private Character owner;

    /// <summary>
    /// バフ情報
    /// </summary>
    private List<BuffParam> buffParam = new List<BuffParam>();

    /// <summary>
    /// バフ条件
    /// </summary>
    private bool IsCounterBuff { get; set; }

    public CounterBuffParam()
    {
    }

    /// <summary>
    /// Clears entries from any earlier setup, so a reused instance starts with no buffs and
    /// OnBuffStart does nothing until SetCounterBuff is called again.
    /// </summary>
    public void Init(Character chara)
    {
        owner = chara;
        IsCounterBuff = false;
        buffParam.Clear();
    }

    public void SetCounterBuff(PassiveSkill.SpecialActionBuffParam inParam)
    {
        IsCounterBuff = true;
        // Copies the input into a new private entry; order slots beyond the input's array length
        // keep the constructor's -1 and are skipped later.
        BuffParam buffParam = new BuffParam();
        buffParam.skillId = inParam.skillId;
        buffParam.attackId = inParam.attackId;
        buffParam.priority = inParam.priority;
        for (int i = 0; i < inParam.orderNos.Length; i++)
        {
            buffParam.orderNos[i] = inParam.orderNos[i];
        }
        buffParam.subType = inParam.subType;
        this.buffParam.Add(buffParam);

        // Sorts ascending by priority, so priorities 3 then 1 play as 1 then 3; List.Sort is not
        // stable, so equal priorities have no fixed order.
        this.buffParam.Sort((BuffParam a, BuffParam b) =>
        {
            return a.priority - b.priority;
        });
    }

    public void OnBuffStart(SpecialActionType subType)
    {
        // True only once at least one buff has been added since the last Init.
        if (IsCounterBuff)
        {
            PlayBuff(subType);
        }
    }

    private void PlayBuff(SpecialActionType subType)
    {
        foreach (BuffParam buff in buffParam)
        {
            // Entries whose attackId is missing from AttackTable.Datas, or whose trigger type
            // differs, are skipped without error.
            if (AttackTable.Datas.ContainsKey(buff.attackId) && subType == buff.subType)
            {
                AttackTable.Data ad = AttackTable.Datas[buff.attackId];
                foreach (int orderNo in buff.orderNos)
                {
                    // -1 marks an unused slot, as filled in by the BuffParam constructor.
                    if (orderNo < 0)
                    {
                        continue;
                    }
                    AttackCollision ac = AttackCollision.CreateAttackBoxCollision(
                        this.owner,
                        this.owner.gameObject,
                        ad,
                        orderNo,
                        Vector3.zero,
                        Vector3.zero,
                        string.Empty,
                        0.1f);
                    // A null collision skips only this slot; the remaining order numbers are still
                    // tried.
                    if (ac != null)
                    {
                        ac.skillId = buff.skillId;
                        // The collision goes to the owner's own BeHurt, with the owner's game
                        // object as the source.
                        owner.BeHurt(this.owner.gameObject, ac);
                    }
                }
            }
        }
    }

    private class BuffParam
    {
        /// <summary>
        /// スキルID
        /// </summary>
        public int skillId;

        /// <summary>
        /// 攻撃ID
        /// </summary>
        public int attackId;

        /// <summary>
        /// 優先順位
        /// </summary>
        public int priority;

        /// <summary>
        /// 発生条件
        /// </summary>
        public SpecialActionType subType;

        /// <summary>
        /// 攻撃発生設定順
        /// </summary>
        public int[] orderNos = new int[3];

        public BuffParam()
        {
            skillId = 0;
            attackId = 0;
            // -1 sorts ahead of any entry with priority 0 or higher.
            priority = -1;

            for (int i = 0; i < orderNos.Length; i++)
            {
                orderNos[i] = -1;
            }
        }
    }
}
