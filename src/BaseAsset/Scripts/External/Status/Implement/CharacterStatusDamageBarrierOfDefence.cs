
/// <summary>
/// 一定値以下のダメージを無効にするバリア状態.
/// </summary>
public class CharacterStatusDamageBarrierOfDefence : CharacterStatusDamageBarrier
{
    /// <summary>
    /// 防御力に対する無効化するダメージ比率.
    /// </summary>
    float invalidDamageRate;

    /// <summary>
    /// 無効化するダメージの上限値.
    /// </summary>
    int limitInvalidDamage;

    /// <summary>
    /// ステータス設定.
    /// </summary>
    /// <param name="owner">対象キャラ.</param>
    /// <param name="hit">被ダメージ情報.</param>
    public override void Setup(Character owner, AttackTable.HitData hit)
    {
        base.Setup(owner, hit);

        statusId = 100;
        // statVal1 is read in thousandths of the owner's defence: statVal1 500 gives a rate of
        // 0.5, so with defence 200 hits up to 100 damage are nullified.
        invalidDamageRate = hit.statVal1 * 0.001f;
        limitInvalidDamage = hit.statVal2;
    }

    /// <summary>
    /// 設定可能かどうかを返す.
    /// </summary>
    /// <returns>設定可能:true/不可:false</returns>
    /// <param name="hit">被ダメージ情報.</param>
    public override bool CanSetup(AttackTable.HitData hit)
    {
        return true;
    }

    /// <summary>
    /// ダメージを受けた時の処理.
    /// </summary>
    /// <param name="damage">ダメージ情報.</param>
    public override int OnDamage(DamageData damage)
    {
        if (damage != null)
        {
            int invalidDamage = Util.Ftoi(owner.defence.DefenseValue * invalidDamageRate);
            // A limit of zero or less means no cap. Otherwise the threshold is clamped: a
            // threshold of 100 with statVal2 60 becomes 60.
            if (0 < this.limitInvalidDamage)
            {
                invalidDamage = UnityEngine.Mathf.Min(this.limitInvalidDamage, invalidDamage);
            }

            int ownerDamage = this.owner.GetDamageDataValue(damage);

            // Damage equal to the threshold is still absorbed. The method returns 2 without
            // calling the base handler.
            if (!(ownerDamage > invalidDamage))
            {
                return 2;
            }
        }

        // A null damage, or damage above the threshold, goes to the base barrier's handling.
        return base.OnDamage(damage);
    }

		/// <summary>
		/// 状態を終了する.
		/// </summary>
		public override void End()
		{
			// Under synchronization the end is broadcast by an original or standalone owner, or by
			// a monster's mirror. Other mirrors only destroy the component locally.
			if (CoopManager.IsSynchronize)
			{
				if (this.owner.IsOriginal || this.owner.IsStandalone)
				{
					Coop_Model_StatusEnd data = new Coop_Model_StatusEnd(statusId);
					data.dest_object_id = Singleton<StageManager>.I.GetStageObjectId (owner);
					Singleton<CoopManager>.I.SendInGameEventPacketBroadcast<Coop_Model_StatusEnd>(data);		
				}
				else if (this.owner is Monster && this.owner.IsMirror)
				{
					Coop_Model_StatusEnd data = new Coop_Model_StatusEnd(statusId);
					data.dest_object_id = Singleton<StageManager>.I.GetStageObjectId (owner);
					Singleton<CoopManager>.I.SendInGameEventPacketBroadcast<Coop_Model_StatusEnd>(data);		
				}
			}
			
			// Destroy runs in every case, after any broadcast.
			UnityEngine.Object.Destroy(this);
		}
}
