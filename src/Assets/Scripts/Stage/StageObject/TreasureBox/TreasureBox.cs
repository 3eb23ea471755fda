/*
 * Handles a breakable treasure chest on the stage. A player attack collision (not from a puppet or
 * a PumpkinBombHeal), the HitReaction overrides and a TREASUREBOX_CRUSH coop packet all lead to
 * HitReaction(collider, isRequiredSync). Unless the in-game box is already opened, that call
 * notifies StageManager and calls Death with a TreasureBoxStateCrush. The crush state plays the
 * open animations and sound, disables the collider, shrinks the box with iTween, and ends once
 * OnCompleteScale sets isBreaked. SetupItems marks the box opened and drops each treasure entry,
 * and the score overrides read scoreKey1 and scoreVal1 from the box data.
 */
using UnityEngine;

public class TreasureBox : PlacementObject
{
    private float timer = 0;
    public InGameManager.TreasureBox inGameTreasureBox;
    /// <summary>
    /// Set only by OnCompleteScale; TreasureBoxStateCrush.IsEnd returns it.
    /// </summary>
    public bool isBreaked = false;

    public int treasureId = -1;

    public TreasureBoxSpawnPoint.SaveData CreateSaveData()
	{
		// Snapshots name, event id, world transform and treasureId into a spawn point save record.
		TreasureBoxSpawnPoint.SaveData data = new TreasureBoxSpawnPoint.SaveData();
		data.name		= this.name;
		data.eventID	= this.EventID;
		data.position	= this.myTransform.position;
		data.rotation	= this.myTransform.rotation;
		data.scale		= this.myTransform.localScale;
        data.treasureId = this.treasureId;
		return data;
	}


    protected override void Awake()
    {
        base.Awake();
        // The state context is replaced before the idle state is set, so the idle state goes into
        // the treasure box context.
        StateContext = new TreasureBoxStateContext();

        // 状態設定
        this.StateContext.SetState(new PlacementObjectStateIdle(this),true);
    }

    protected override void Start()
    {
        // The crush state calls DoUpdateGraphs on this component, so it is added before base.Start
        // if the prefab lacks it.
        var graph = GetComponent<DynamicGridObstacle>();
        if (graph == null)
        {
            gameObject.AddComponent<DynamicGridObstacle>();
        }
        base.Start();
    }

    /// <summary>
    ///     エネミーヒット処理
    /// </summary>
    /// <param name="collider">接触したPlayerのヒットコリジョン</param>
    protected override void OnTriggerEnter(Collider collider)
    {
        int layer = collider.gameObject.layer;

        // Only the PlayerAction layer reacts; other layers entering the trigger are ignored.
        if (layer == LayerMask.NameToLayer("PlayerAction"))
        {
            // プレイヤー攻撃への反応
            AttackCollision ac = collider.gameObject.GetComponent<AttackCollision>();

            if (ac == null || ac.Attacker == null || ac.Attacker.IsPuppet)
            {
                return;
            }

            PumpkinBombHeal pumpkinbombheal = ac.gameObject.GetComponent<PumpkinBombHeal>();
            if (pumpkinbombheal != null)
            {
                return;
            }

            HitReaction(collider, true);
        }
    }

	public override Vector3 GetWeakPointPosition(StageObject attacker)
	{
        // Raises the weak point 0.5 units above the base position.
        return base.GetWeakPointPosition(attacker) + Vector3.up * 0.5f;
	}
    protected override void HitReaction(Collider collider)
    {
        HitReaction(collider, true);
    }

    protected override void HitReaction(AttackCollision ac)
    {
        // The attack collision is not used; this follows the same path as a collider hit.
        HitReaction(null, true);
    }
    /// <summary>
    /// isRequiredSync is passed to Death; the coop packet path passes false.
    /// </summary>
    protected virtual void HitReaction(Collider collider, bool isRequiredSync = true)
    {
        //逃走処理
        if (inGameTreasureBox.isOpened == true)
        {
            return;
        }

        Singleton<StageManager>.I.OnOpenTreasureBox(this);
        
        IsTargetable = false;

        // 爆発ヒットエフェクトが全体描画対象だったら、それを代わりに再生する。
		int effectId = -1;

		if (Singleton<GlobalDataManager>.I.m_Config.IsRenderingAll)
			effectId = 111;

        Death(effectId, new TreasureBoxStateCrush(this), isRequiredSync);
    }

    protected override void SetupItems(int hp, int sp)
    {
        // hp and sp are ignored. The isOpened guard means the treasure list drops items at most
        // once per in-game box.
        if (this.inGameTreasureBox != null && this.inGameTreasureBox.isOpened == false)
        {
            this.inGameTreasureBox.isOpened = true;

            for (int i = 0; i < this.inGameTreasureBox.data.treasureDatas.Count; i++)
            {
                QuestGenerateModel.Stage.TreasureBox.TreasureData treasureData = this.inGameTreasureBox.data.treasureDatas[i];

                if (treasureData == null)
                {
                    continue;
                }

                // Each non-null entry's id is recorded in the result before its item is dropped.
                Singleton<InGameManager>.I.result.openTreasureIds.Add(treasureData.id);
                SetupItems(0, 0, (Refer.ItemType)treasureData.dropId, treasureData.dropNum, treasureData.cardId, 1, treasureData.weaponId, treasureData.ornamentId, treasureData.itemId, treasureData.passiveItemId, treasureData.randomDropGroupId, 0, 0);
            }
        }
    }

    public class TreasureBoxStateCrush : PlacementObjectStateCrush
    {
        public TreasureBoxStateCrush(PlacementObject p) : base(p) { }
        /// <summary>
        /// Overridden with an empty body, so the base OnEnter does not run.
        /// </summary>
        public override void OnEnter(IState prev_state)
        {
        }
        public override void Start()
        {
            base.Start();
			Singleton<SoundManager>.I.Play(SoundManager.SE.treasure, false);

            owner.animation.PlayQueued("OPEN");
            owner.animation.PlayQueued("OPEN_IDLE");

            // Disables the box collider and refreshes the grid obstacle so the graph reflects the
            // change.
            owner.GetComponent<BoxCollider>().enabled = false;
            owner.GetComponent<DynamicGridObstacle>().DoUpdateGraphs();
            // After a 1 s delay the local scale shrinks to zero over 0.5 s with easeInBack; iTween
            // then calls OnCompleteScale, which sets isBreaked and lets IsEnd return true.
            iTween.ScaleTo(owner.gameObject, iTween.Hash("scale", Vector3.zero, "delay", 1f, "time", 0.5f, "islocal", true, "oncomplete", "OnCompleteScale", "easetype", iTween.EaseType.easeInBack));
            this.isIgnoreScaleDestroyEffect = true;
        }

        public override bool IsEnd()
        {
            return (owner as TreasureBox).isBreaked;
        }
    }

    private void OnCompleteScale()
    {
        isBreaked = true;
    }

    public override float GetTimeAttackScoreValue()
    {
        // スコア計算に制限時間の加算値を追加
        if (this.inGameTreasureBox != null
            && this.inGameTreasureBox.data != null
            && this.inGameTreasureBox.data.scoreKey1 == 1)
        {
            // With scoreKey1 equal to 1, scoreVal1 is scaled by 0.001, so 5000 gives 5.
            return this.inGameTreasureBox.data.scoreVal1 * 0.001f;
        }
        return base.GetTimeAttackScoreValue();
    }
    public override bool CheckScoreValueType1(int value_type)
    {
        if (this.inGameTreasureBox != null
            && this.inGameTreasureBox.data != null
            && this.inGameTreasureBox.data.scoreKey1 == value_type)
        {
            // Inside this branch the comparison is already true, so the method returns true.
            return this.inGameTreasureBox.data.scoreKey1 == value_type;
        }
        return base.CheckScoreValueType1(value_type);
    }

    /// <summary>
    /// スコア値の設定
    /// </summary>
    public override int GetScoreValue1_1(int value_type)
    {
        if (this.inGameTreasureBox != null
            && this.inGameTreasureBox.data != null
            && this.inGameTreasureBox.data.scoreKey1 == value_type)
        {
            return this.inGameTreasureBox.data.scoreVal1;
        }
        return base.GetScoreValue1_1(value_type);
    }
    /// <summary>
    /// 破壊時のスコア取得
    /// </summary>
    public override int GetScoreDestroyValue(int value_type)
    {
        // The destroy score uses the same lookup as GetScoreValue1_1.
        return GetScoreValue1_1(value_type);
    }
	/// <summary>
	/// 宝箱を壊す。
	/// </summary>
	/// <param name="model">送られてきたパケット</param>
	public override bool HandleCoopEvent(Coop_Model_Base model)
	{
		switch (model.packet_type)
		{
			// A crush packet breaks the box locally with sync off and reports the packet as
			// handled.
			case PACKET_TYPE.TREASUREBOX_CRUSH:
				// 同期が必要ないなら壊す。
				HitReaction(null, false);
				return true;
		}

		return base.HandleCoopEvent(model);
	}
}
