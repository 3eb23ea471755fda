/*
 * Switches the owner between battle modes held in the owner's parameters. Setup subscribes to
 * parameter changes and writes the starting values: Normal mode and avoid-HP 1. ModeChange starts
 * a MonsterStateModeChange that uses the skill in slot SkillNo. OnModeChange then stores the new
 * mode, sets avoid-HP to 0 and changes the defence data. Changes to the avoid-HP parameter are
 * passed on to the owner as its instant-death target HP.
 */
using UnityEngine;

public class MonsterBehaviourChangeMode : MonsterBehaviour
{
    protected const string PARAM_KEY_BATTLE_MODE = "PK_Mode";
    protected const string PARAM_KEY_AVOID_INSTANT_DEATH_HP = "PK_AvoidHp";

    private enum eBattleMode
    {
        Normal,
        Serious,
    }

    public MonsterBehaviourChangeMode(Monster owner) : base(owner)
    {
    }

    /// <summary> 切り替わるスキルのslot番号。1始まり </summary>
    public int SkillNo { get; set; }

    public override BehaviourType GetBehaviourType()
    {
        return BehaviourType.ChangeMode;
    }

    public override void Setup()
    {
        owner.OnParameterChanged += this.OnParameterChangedImpl;

        // 戦闘行動モードを条件とするAIで条件が始めに登録されてしまうのでここで初期値を設定する
        owner.SetParameter<int>(PARAM_KEY_BATTLE_MODE, (int)eBattleMode.Normal);
        owner.SetParameter<int>(PARAM_KEY_AVOID_INSTANT_DEATH_HP, 1);
    }

    public override void OnDestroy()
    {
        owner.OnParameterChanged -= this.OnParameterChangedImpl;

        base.OnDestroy();
    }

    /// <summary>
    /// モード切り替え状態になる。
    /// </summary>
    /// <param name="mode"></param>
    public void ModeChange(int mode)
    {
        // Requests are ignored when the owner is dead or already in the requested mode.
        if (owner.IsDead() || owner.GetParameter<int>(PARAM_KEY_BATTLE_MODE) == mode)
        {
            return;
        }

        int skillId = owner.GetEnemySkillId(SkillNo);

        // slot未登録、モード切り替え用のスキルが入ってない。
        if (skillId <= 0)
        {
            return;
        }

        MonsterStateModeChange state = new MonsterStateModeChange(owner);
        state.Setup(mode, skillId, 0f);
        // The state is set up with the target mode and skill before it is handed to the owner's
        // state context.
        owner.StateContext.SetState(state, true);
    }

    public void OnModeChange(int id)
    {
        if (owner.IsDead())
        {
            return;
        }

        owner.SetParameter<int>(PARAM_KEY_BATTLE_MODE, id);
        owner.SetParameter<int>(PARAM_KEY_AVOID_INSTANT_DEATH_HP, 0);

        // 防御力の変更.
        owner.SetupDefenceDataParam(id);
    }

    #region コールバック登録実装

    /// <summary>
    /// パラメータ変更 コールバック.
    /// </summary>
    /// <param name="key">キー.</param>
    /// <param name="value">値.</param>
    void OnParameterChangedImpl(string key, object value)
    {
        // Only the avoid-HP key is handled, and its value must be a boxed int for the cast to
        // succeed. Other keys are ignored.
        switch (key)
        {
            case PARAM_KEY_AVOID_INSTANT_DEATH_HP: owner.SetAvoidInstantDeathTargetHp((int)value); break;
        }
    }

    #endregion
}
