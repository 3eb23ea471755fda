/*
 * Runs a staged boss that clamps its HP at 65% of max and sends NextStageChangeAction when a next
 * stage exists. It heals itself when it kills a non-helper character, by an amount set in
 * per-mille of max HP. It ignores damage while untargetable and sends StageChange on death.
 */
using System.Linq;
using UnityEngine;

public class Monster_2062 : BossMonster
{
    private string[] execActionObjectName = new string[] {"StageChange"};      // 死亡時に同時メッセージ送信を行う設定
    //!< 場からプレイヤーを消す残り体力
    private const float LimitHpRate = 0.65f;
    /// <summary>
    /// Stays 0 when there is no next stage, which turns off the clamp in AddHp.
    /// </summary>
    private int LimitHp;

    //!< プレイヤーを消した時に回復を行う
    private HealData killPlayerHealData;

    /// <summary>
    /// コルーチンスタート.
    /// </summary>
    protected override void Start()
    {
        base.Start();

        // ビヘイビア登録.
        this.behaviours.Clear();

        // Behaviours are cleared first, so StageChange is the only behaviour this boss has.
        this.behaviourStageChange = CreateBehaviour(MonsterBehaviour.BehaviourType.StageChange) as MonsterBehaviourStageChange;

        // 次ステージがあったら次ステージ行動に切り替えても良い残り体力計算
        if (this.behaviourStageChange.IsChangeNextStage())
        {
            // For example, a MaxHp of 10000 gives a limit of 6500.
            this.LimitHp = Util.Ftoi((float)this.MaxHp * LimitHpRate);
        }

        // プレイヤーを消した時の回復
        int healHp = Util.Ftoi((float)this.MaxHp * Mathf.Max(0, this.stageEnemyData.data.val2 * 0.001f));
        if (0 < healHp)
        {
            this.killPlayerHealData = new HealData(healHp, true, this, Refer.AttackTarget.Myself, false, false, true);
        }
    }

    /// <summary>
    /// 更新.
    /// </summary>
    protected override void Update()
    {
        base.Update();
    }

    protected override void SetupShadow()
    {
        if (this.shadows.Count == 0)
        {
            string[] srcTbl = { "Root" };	// 検索
            SearchShadows(srcTbl, this.myTransform, ref this.shadows);	// 検索
        }

        base.SetupShadow(1.5f, false, false);
    }

    /// <summary>
    /// ダメージを受けることが可能かどうか
    /// </summary>
    protected override bool IsDamageableState(GameObject hitObj, AttackCollision ac)
    {
        if (!this.IsTargetable)
        {
            return false;
        }

        return base.IsDamageableState(hitObj, ac);
    }

    //!< プレイヤーキル時の回復
    /// <summary>
    /// プレイヤーキル時の回復処理
    /// </summary>
    public override void OnKillGain(Character character)
    {
        // Kills of helper characters never heal.
        if (CharacterManager.I.IsHelper(character)) {
            return;
        }

        if (this.killPlayerHealData != null)
        {
            this.Heal(this.killPlayerHealData);
        }
    }

    // HPの増減
    /// <summary>
    /// HPの増減
    /// 次ステージへの遷移判定も行う
    /// </summary>
    /// <returns>The hp.</returns>
    /// <param name="num">Number.</param>
    /// <param name="forceHeal">If set to <c>true</c> force heal.</param>
    public override int AddHp(int num, bool forceHeal = false, bool isStopRecoveryLimiter = false)
    {
        base.AddHp(num, forceHeal);
        
        // Only damage (num < 0) that leaves HP under the limit triggers this. With a limit of
        // 6500, HP 6600 and num -300, HP would become 6300; it is set back to 6500 and the message
        // is sent. Any later hit that goes under the limit does the same again.
        if (0 < this.LimitHp && num < 0 && this.Hp < this.LimitHp)
        {
            this.Hp = this.LimitHp;
            // 場からプレイヤーを消して次ステージ遷移
            OnMessageTrriger("NextStageChangeAction");
        }
        // Returns the requested change, not the amount base.AddHp applied.
        return num;
    }

    /// <summary>
    /// 死亡時に同時に送られるメッセージの定義.
    /// </summary>
    /// <returns>送信するメッセージ配列</returns>
    public override string[] ForceExecActionObjectName()
    {
        return this.execActionObjectName;
    }
}
