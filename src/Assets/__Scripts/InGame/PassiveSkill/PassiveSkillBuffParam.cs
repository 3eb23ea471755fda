/*
 * Holds the buff parameter sets and effect id for one character and applies them as statuses. Init
 * binds the owner and resets the list, AddBuffParam appends entries, and OnBuffStart applies them.
 * When co-op sync is on and isSync is true, OnBuffStart first broadcasts each entry to other
 * clients. Then, if any entry was added since Init, it spawns the effect on the owner and passes
 * each entry to GenerateBuff. GenerateBuff builds an AttackTable.HitData from an entry, picks the
 * targets, and adds the resulting status to each target that may receive it. GetEffectIds
 * separately collects the effect ids a skill definition refers to.
 */
using System.Collections.Generic;

public class PassiveSkillBuffParam
{
    public class BuffParam
    {
        /// <summary>
        /// GenerateBuff only handles Myself and Friends; any other target value gives an empty
        /// target list, so the entry does nothing.
        /// </summary>
        public int        target          = (int)Refer.AttackTarget.Myself;
        public int        effectId;
        public int        effect;
        public int        value;
        public int        num0;
        public int        num1;
        public int        num2;

        //テンションゲイン上昇値
        public int        statGain;
        public int        statVal1;
        public int        statVal2;

        /// <summary>
        /// Copied into HitData.barrierEffect only when effect is OWN_BARRIER.
        /// </summary>
        public int extentionVal1;
    }

    Character         owner;
    int                 effectId;
    List<BuffParam>     buffParam = new List<BuffParam>();

    /// <summary>
    /// Becomes true on the first AddBuffParam after Init and gates both effect creation and buff
    /// application; entries added through the list returned by GetBuffParam do not set it.
    /// </summary>
    bool                IsSetParam
    {
        get;
        set;
    }

    public void Init(Character chara, int effectId)
    {
        owner  = chara;
        IsSetParam = false;
        this.effectId = effectId;
        // Clearing lets a reused instance start empty instead of keeping entries from its previous
        // setup.
        this.buffParam.Clear();
    }

    public void AddBuffParam(BuffParam param)
    {
        this.buffParam.Add(param);
        this.IsSetParam = true;
    }

    public void OnBuffStart(bool isSync = true, bool isDuplicate = false)
    {
        // Packets go out before local application and regardless of IsSetParam; an empty list
        // sends nothing.
        if (CoopManager.IsSynchronize)
        {
            if (isSync)
            {
                foreach (var param in buffParam)
                {
                    Coop_Model_Buff buff = new Coop_Model_Buff(param);
                    // Lets receiving clients resolve which stage object the buff belongs to.
                    buff.dest_object_id = Singleton<StageManager>.I.GetStageObjectId(owner);
                    Singleton<CoopManager>.I.SendInGameEventPacketBroadcast<Coop_Model_Buff>(buff);
                }
            }
        }


        if (IsSetParam)
        {
            // An effectId of 0 or less means no visual effect; the buffs are still generated.
            if (Singleton<EffectManager>.IsValid() && effectId > 0 && owner != null)
            {
                Singleton<EffectManager>.I.Create(effectId, owner.transform);
            }

            foreach (BuffParam param in this.buffParam)
            {
                PassiveSkillBuffParam.GenerateBuff(owner, param, isDuplicate);
            }
        }
    }

    /// <summary>
    /// Same local application as OnBuffStart with isDuplicate true, but with no network send and no
    /// effect spawn.
    /// </summary>
    public void OnBuffDuplicateStart()
    {
        if (IsSetParam)
        {
            foreach (BuffParam param in this.buffParam)
            {
                PassiveSkillBuffParam.GenerateBuff(owner, param, true);
            }
        }
    }

    //エフェクト取得
    public static void GetEffectIds(List<int> nums, List<int> ids, string addInfo)
    {
        // nums needs at least two entries, and five when nums[1] is OWN_BARRIER; only a positive
        // nums[0] is collected.
        if (0 < nums[0]) ids.Add(nums[0]);
        ids.Add(6239);

        switch (nums[1])
        {
            case (int)Refer.Status.OWN_BARRIER:
                {
                    QuestGenerateModel.Attack.HitInfo info = new QuestGenerateModel.Attack.HitInfo();
                    info.num1 = nums[3];
                    info.num2 = nums[4];

                    int setPoint    = 0;
                    int addCount    = 0;
                    int addSetPoint = 0;
                    int pattern     = -1;
                    // pattern stays -1 unless the parser sets it, and it is passed on as is.
                    PassiveSkill.ParseSongDiffuserAddInfo1(addInfo, ref setPoint, ref addCount, ref addSetPoint, ref pattern);

                    CharacterStatusSongDiffuser.GetEffectIds(ids, info, pattern);
                }
                break;
        }
    }

    public static void GenerateBuff(Character owner, BuffParam buff, bool isDuplication = false)
    {
        // A dead owner applies nothing to anyone, including friends.
        if (owner.IsDead())
        {
            return;
        }

        AttackTable.HitData hit = new AttackTable.HitData();
        hit.attackId = -1;
        hit.target = buff.target;
        hit.type = 1;	// 割合で効くバフ（テーブルに無いステータスと同じ）
        hit.effect = buff.effect;
        hit.value = buff.value;
        hit.num0 = buff.num0;
        hit.num1 = buff.num1;
        hit.num2 = buff.num2;

        // The barrier-specific values are copied only for OWN_BARRIER and stay at HitData's
        // defaults otherwise.
        if (hit.effect == (int)Refer.Status.OWN_BARRIER)
        {
            hit.statGain     = buff.statGain;
            hit.statVal1     = buff.statVal1;
            hit.statVal2     = buff.statVal2;
            hit.barrierEffect = buff.extentionVal1;
        }

        List<Character> targets = new List<Character>(4);

        switch (hit.target)
        {
            case (int)Refer.AttackTarget.Myself:
                targets.Add(owner);
                break;
            case (int)Refer.AttackTarget.Friends:
                // Replaces the preallocated list with the manager's list of active friends.
                targets = Singleton<CharacterManager>.I.GetActiveFriends();
                break;
        }

        for (int c = 0; c < Util.Size(targets); c++)
        {
            Character target = targets[c];
            if (target.IsDead() || target.IsPredactionUnableAct())
            {
                continue;
            }

            // With duplication, a target that already holds a status of this kind is skipped, so
            // that status is neither replaced nor stacked.
            if (isDuplication)
            {
                // ステータス重複の場合ステータス追加をしない
                CharacterStatus cs = target.GetStatus((Refer.Status)hit.effect);
                if (cs != null)
                {
                    continue;
                }
            }

            CharacterStatus status = target.SetupStatusImpl(owner, hit);
            // A blocked status is dropped before the null check, so nothing is added.
            if (target.BlockGoodStatus(status))
            {
                continue;
            }

            if (status != null)
            {
                target.AddStatus(status);
            }
        }
    }

    /// <summary>
    /// Returns the live list rather than a copy, so changes to it affect later OnBuffStart calls.
    /// </summary>
    public List<BuffParam> GetBuffParam()
    {
        return this.buffParam;
    }
}
