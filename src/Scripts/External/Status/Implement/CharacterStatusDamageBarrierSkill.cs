
/// <summary>
/// スキル用バリアステータス.
/// </summary>
public class CharacterStatusDamageBarrierSkill : CharacterStatusDamageBarrierBase
{
	/// <summary>
	/// ダメージを受ける回数.
	/// </summary>
	private int					hitCount = 0;
	
	/// <summary>
	/// ダメージを受けた時に発行するアクション.
	/// </summary>
	private System.Action		damageAction = null;

    /// <summary>
    /// ステータス設定.
    /// </summary>
    /// <param name="owner">対象キャラ.</param>
    /// <param name="hit">被ダメージ情報.</param>
    public override void Setup(Character owner, AttackTable.HitData hit)
    {
        // -1 is kept when num2 is not positive. UpdateTimer below skips the countdown while timer
        // is zero or less.
        int timer = -1;
        if (hit.num2 > 0) timer = hit.num2;

        base.Setup(owner, hit, timer);

        statusId = (int)Refer.Status.DamageBarrierSkill;

        // Num0 is truncated. A non-positive count leaves hitCount at 0, so the first hit ends the
        // barrier and passes damage.
        int hitCount = (int)hit.Num0;
        if (hitCount > 0)
        {
            this.hitCount = hitCount;
        }
    }
	
	/// <summary>
	/// ダメージを受けた時の処理.
	/// </summary>
	/// <param name="damage">ダメージ情報.</param>
	/// <returns>ダメージ無効フラグ - 2でダメージ無効.</returns>
	public override int OnDamage(DamageData damage)
	{
		// Each hit uses one charge and fires the action. With a count of 2, the first hit returns
		// 2 and the second returns 1 and ends the status.
		if (0 < this.hitCount)
		{
			--this.hitCount;
			Util.SafeInvoke(this.damageAction);
		}
		
		if (this.hitCount <= 0)
		{
			this.End();
			return 1; // ダメージを通す
		}
		
		return 2;
	}

    /// <summary>
    /// ステータス終了判定.
    /// </summary>
    protected override void UpdateTimer()
    {
        if (this.timer <= 0.0f)
            return;

        base.UpdateTimer();
    }

    /// <summary>
    /// 状態がBADかどうかを返す
    /// </summary>
    /// <returns>状態がBADだったら:true / BADじゃなかったら:false</returns>
    public override bool IsBad()
    {
        return false;
    }

	/// <summary>
	/// アクションのセット.
	/// </summary>
	/// <param name="action">設定したいアクション.</param>
	public void SetDamageAction(System.Action action)
	{
		this.damageAction = action;
	}
	
	/// <summary>
	/// 受ける回数を増やす.
	/// </summary>
	/// <returns><c>true</c>, if hit count was added, <c>false</c> otherwise.</returns>
	/// <param name="add">加算する数.</param>
	public bool AddHitCount(int add)
	{
		// Adding to an exhausted barrier does not revive it. A negative add that brings the count
		// to 0 or less ends it.
		if (this.hitCount > 0)
		{
			this.hitCount += add;
		}
		 
		if (this.hitCount <= 0)
		{
			this.End();
			return false;
		}

        return true;
	}

    /// <summary>
    /// キャンセル可能かどうか
    /// </summary>
    public override bool IsCancel()
    {
        return false;
    }
}
