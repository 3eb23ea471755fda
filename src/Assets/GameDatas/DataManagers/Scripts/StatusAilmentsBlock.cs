/*
 * Stores one resistance value per ailment in an array indexed by Refer.AbnormalState, plus a faint
 * value and three knockback values, and picks the ailment a target resists least. The constructor
 * sizes the array once from the enum. SetBlockValue and the AbnormalState overload of
 * GetBlockValue check indices against that size, while the Refer.Status overload reads fixed slot
 * numbers. Copy fills the block from another instance or from a MonsterTable.Data row.
 * GetWeakAbnormalState combines these values with the player's weakStat1 and weakStat2 lists and
 * the character's current statuses, and uses GetWeakPriority to break ties.
 */
using System;
using UnityEngine;

[Serializable]
public class StatusAilmentsBlock
{
    public int faint;
    /// <summary>
    /// One slot per AbnormalState value below 999, indexed by the enum value. It is allocated only
    /// in the constructor.
    /// </summary>
    private int[] blockValues;
    /// <summary>
    /// Fixed at three entries; both Copy overloads write indices 0 to 2.
    /// </summary>
    public int[] knockBack = new int[3];

    // コンストラクタ.
    public StatusAilmentsBlock ()
    {
        // Enum.GetValues returns values sorted by value, so the loop stops at the first value of
        // 999 or more. num ends as one past the largest value before that one: if that value is
        // 26, the array gets 27 slots.
        int num = 0;
        foreach (Refer.AbnormalState value in Enum.GetValues (typeof (Refer.AbnormalState)))
        {
            if ((int)value >= 999)
            {
                break;
            }
            num = (int)value + 1;
        }
        blockValues = new int[num];
    }

    // 耐性値の設定.
    public void SetBlockValue (Refer.AbnormalState abnormalState, int value)
    {
        // Out-of-range states are silently ignored rather than throwing.
        if (blockValues == null || blockValues.Length <= (int)abnormalState)
        {
            return;
        }
        blockValues[(int)abnormalState] = value;
    }
    
    // 耐性値の取得.
    public int GetBlockValue (Refer.AbnormalState abnormalState)
    {
        // The bound check uses the state as passed, before the aliasing below.
        if (blockValues == null || blockValues.Length <= (int)abnormalState)
        {
            return 0;
        }
        // DevilFreeze and SuperiorPoison read the Freeze and Poison slots, so values stored in
        // their own slots are never returned by this overload.
        if (abnormalState == Refer.AbnormalState.DevilFreeze)
        {
            abnormalState = Refer.AbnormalState.Freeze;
        }
        if (abnormalState == Refer.AbnormalState.SuperiorPoison)
        {
            abnormalState = Refer.AbnormalState.Poison;
        }
        return blockValues[(int)abnormalState];
    }

    // 引数で渡されたステータス異常に対する耐性値の取得.
    public int GetBlockValue (Refer.Status status)
    {
        // Each Status maps to a fixed slot number read directly from the array. The three switches
        // act as one, and any status not listed returns 0. SuperiorPoison shares slot 4 with
        // Poison, and DevilFreeze shares slot 6 with Freeze.
        switch (status)
        {
        case Refer.Status.SpeedDown:
            return blockValues[2];

        case Refer.Status.Poison:
            return blockValues[4];

        case Refer.Status.Sleep:
            return blockValues[8];

        case Refer.Status.SuperiorSleep:
            return blockValues[21];

        case Refer.Status.Conversion:
            return blockValues[16];

        case Refer.Status.TimeScale:
            return blockValues[18];

        case Refer.Status.ForcedCancelAttack:
            return blockValues[20];

        case Refer.Status.TimeStop:
            return blockValues[19];
        }

        switch (status)
        {
        case Refer.Status.Burning:
            return blockValues[1];

        case Refer.Status.Shock:
            return blockValues[3];

        case Refer.Status.DontMove:
            return blockValues[23];

        case Refer.Status.Darkness:
            return blockValues[5];

        case Refer.Status.Freeze:
            return blockValues[6];

        case Refer.Status.SuperiorBurning:
            return blockValues[22];

        case Refer.Status.Stickiness:
            return blockValues[15];
        }

        switch (status)
        {
        case Refer.Status.SuperiorPoison:
            return blockValues[4];

        case Refer.Status.SpPoison:
            return blockValues[7];

        case Refer.Status.Confusion:
            return blockValues[9];

        case Refer.Status.DevilFreeze:
            return blockValues[6];

        case Refer.Status.ChocolateCovered:
            return blockValues[11];

        case Refer.Status.HpSpControl:
            return blockValues[12];

        case Refer.Status.Infect:
            return blockValues[14];

        case Refer.Status.SkillBan:
            return blockValues[17];

        case Refer.Status.LockOn:
            return blockValues[24];

        case Refer.Status.Dominant:
            return blockValues[25];

        case Refer.Status.SuperiorFaint:
            return blockValues[26];
        }
        return 0;
    }

    // すべての異常耐性を無効にする.
    public void SetAllAbnormalStateInvalid ()
    {
        // When the array is missing, faint is left untouched as well. knockBack is never cleared
        // here.
        if (blockValues == null)
        {
            return;
        }
        faint = 0;
        for (int i = 0; i < blockValues.Length; i++)
        {
            blockValues[i] = 0;
        }
    }

    // Copy
    public void Copy (StatusAilmentsBlock _status)
    {
        // Loops over the source array's length and relies on both arrays having the same size,
        // which the shared constructor gives them. A null source throws.
        for (int i = 0; i < 3; i++)
        {
            knockBack[i] = _status.knockBack[i];
        }
        faint = _status.faint;
        for (int j = 0 ; j < _status.blockValues.Length; j++)
        {
            this.blockValues[j] = _status.blockValues[j];
        }
    }

    // Copy
    public void Copy (MonsterTable.Data data)
    {
        // Values go through SetBlockValue, so the slots of states not named below, such as Sleep,
        // keep whatever they already held.
        this.knockBack[0] = data.knockBack1;
        this.knockBack[1] = data.knockBack2;
        this.knockBack[2] = data.knockBack3;
        this.faint = data.faint;
        this.SetBlockValue (Refer.AbnormalState.Flame,          data.flame);
        this.SetBlockValue (Refer.AbnormalState.Slow,           data.slow);
        this.SetBlockValue (Refer.AbnormalState.Shock,          data.shock);
        this.SetBlockValue (Refer.AbnormalState.DontMove,       data.dontmove);
        this.SetBlockValue (Refer.AbnormalState.Poison,         data.poison);
        this.SetBlockValue (Refer.AbnormalState.Dark,           data.dark);
        this.SetBlockValue (Refer.AbnormalState.Freeze,         data.freeze);
        this.SetBlockValue (Refer.AbnormalState.Infect,         data.infect);
        this.SetBlockValue (Refer.AbnormalState.Stickiness,     data.stickiness);
        this.SetBlockValue (Refer.AbnormalState.TimeScale,      data.timescale);
        this.SetBlockValue (Refer.AbnormalState.TimeStop,       data.timestop);
        this.SetBlockValue (Refer.AbnormalState.ActionCancel,   data.actioncancel);
        this.SetBlockValue (Refer.AbnormalState.SuperiorSleep,  data.superiorsleep);
        this.SetBlockValue (Refer.AbnormalState.SuperiorFlame,  data.superiorflame);
        this.SetBlockValue (Refer.AbnormalState.LockOn,         data.lockon);
        this.SetBlockValue (Refer.AbnormalState.Dominant,       data.dominant);
        this.SetBlockValue (Refer.AbnormalState.SuperiorFaint,  data.superiorfaint);
    }

    // 最弱異常状態の取得.
    public Refer.AbnormalState GetWeakAbnormalState (Character chara, bool isSkipHavingState)
    {
        // result starts at None and minStat at int.MaxValue, so None is returned when no candidate
        // has a nonzero block value.
        Refer.AbnormalState result = Refer.AbnormalState.None;
        int                 minStat= int.MaxValue;
        Refer.AbnormalState[] arr  = InGameManager.I.AbnormalStateArray;
        foreach (Refer.AbnormalState abData in arr)
        {
            int value = 0;
            int value2 = 0;
            // A state is a candidate only if the player's weakStat1 or weakStat2 entry at its
            // index is nonzero. Indices past the end of either list read as 0.
            if (Singleton<GlobalDataManager>.I.m_Player.info.weakStat1.Count > (int)abData)
            {
                value = Singleton<GlobalDataManager>.I.m_Player.info.weakStat1[(int)abData];
            }
            if (Singleton<GlobalDataManager>.I.m_Player.info.weakStat2.Count > (int)abData)
            {
                value2 = Singleton<GlobalDataManager>.I.m_Player.info.weakStat2[(int)abData];
            }
            if (value == 0 && value2 == 0)
            {
                continue;
            }
            // TimeScale is never chosen.
            if (abData == Refer.AbnormalState.TimeScale)
            {
                continue;
            }
            // With isSkipHavingState, any state the character already has, through its matching
            // Status, is skipped. A null chara skips this check.
            if (isSkipHavingState && chara != null)
            {
                Refer.Status status = chara.AbnormalStateToStatus(abData);
                if (status != Refer.Status.None && chara.GetStatus(status) != null)
                {
                    continue;
                }
            }
            int blockValue = GetBlockValue(abData);
            // Forcing Freeze to int.MaxValue makes it a last resort. It equals the starting
            // minStat and wins the tie against None, priority 4 over 0, but any later finite
            // nonzero value replaces it.
            if (isSkipHavingState && abData == Refer.AbnormalState.Freeze)
            {
                blockValue = int.MaxValue;
            }
            // A zero block value is never picked. A lower value always wins, and an equal value
            // wins only with a strictly higher priority. Poison 30 replaces Slow 30 (priority 7
            // over 6) but not the reverse, whatever order the array lists them in.
            if (blockValue != 0 && blockValue <= minStat && (blockValue != minStat || CheckWeakPriority(abData, result)))
            {
                minStat = blockValue;
                result  = abData;
            }
        }
        return result;
    }

    /// <summary>
    /// The comparison is strict, so between equal priorities the state found first is kept.
    /// </summary>
    private bool CheckWeakPriority(Refer.AbnormalState after, Refer.AbnormalState befor)
    {
        int afterValue = GetWeakPriority(after);
        int beforValue = GetWeakPriority(befor);
        return afterValue > beforValue;
    }

    private int GetWeakPriority(Refer.AbnormalState target)
    {
        // Unlisted states, None included, get 0, the lowest priority.
        int  ret = 0;
        switch (target)
        {
        case Refer.AbnormalState.Poison:  ret = 7; break;
        case Refer.AbnormalState.Slow:    ret = 6; break;
        case Refer.AbnormalState.Flame:   ret = 5; break;
        case Refer.AbnormalState.Freeze:  ret = 4; break;
        case Refer.AbnormalState.Shock:   ret = 3; break;
        case Refer.AbnormalState.Dark:    ret = 2; break;
        case Refer.AbnormalState.Sleep:   ret = 1; break;
        default: ret = 0; break;
        }
        return ret;
    }
}
