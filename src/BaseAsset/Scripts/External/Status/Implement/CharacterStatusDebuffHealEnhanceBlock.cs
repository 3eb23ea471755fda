/// <summary>
/// 回復状態阻害.
/// </summary>
public class CharacterStatusDebuffHealEnhanceBlock : CharacterStatusDebuffBase
{
	public enum EEffectID{
		ePlayEffect    = 8369,
		bHealOnlyEffect = 17632,
		bEnhanceOnlyEffect = 17633,
	}

	/// <summary>
	/// statVal1 selects what is blocked: 0 blocks both, 1 only heal, 2 only enhance.
	/// </summary>
	public enum BlockTarget : int
	{
		HEAL_AND_ENHANCE = 0,
		HEAL,
		ENHANCE,
	}

	private BlockTarget blockTarget;

    /// <summary>
    /// ステータス設定.
    /// </summary>
    /// <param name="owner">対象キャラ.</param>
    /// <param name="hit">被ダメージ情報.</param>
    public override void Setup(Character owner, AttackTable.HitData hit)
	{
		// A null owner returns before any setup, leaving the status unconfigured.
		if (owner == null) return;

		// hit is dereferenced here, so it must not be null.
		int effectid = CharacterStatusDebuffHealEnhanceBlock.GetEffectId (hit.statVal1);

		base.Setup(owner, hit, effectid );

		statusId = 173;


		// An undefined statVal1 such as 5 leaves blockTarget at its default HEAL_AND_ENHANCE, and
		// GetEffectId likewise gives ePlayEffect.
		if (System.Enum.IsDefined (typeof(BlockTarget), hit.statVal1))
		{
			this.blockTarget = (BlockTarget)System.Enum.ToObject (typeof(BlockTarget), hit.statVal1);
		}
	}

	/// <summary>
	/// Both BlockableHeal and BlockableEnhance return true for HEAL_AND_ENHANCE.
	/// </summary>
	public bool BlockableHeal()
	{
		return this.blockTarget == BlockTarget.HEAL_AND_ENHANCE || this.blockTarget == BlockTarget.HEAL;
	}
	public bool BlockableEnhance()
	{
		return this.blockTarget == BlockTarget.HEAL_AND_ENHANCE || this.blockTarget == BlockTarget.ENHANCE;
	}

	/// <summary>
	/// キャンセル可能かどうか.
	/// </summary>
	public override bool IsCancel()
	{
		// This debuff cannot be cancelled.
		return false;
	}

	/// <summary>
	/// エフェクトを取得する.
	/// </summary>
	/// <param name="_statVal1">State value1.</param>
	public static int GetEffectId(int _statVal1)
	{
		int effectid = 0;
		switch (_statVal1)
		{
		case 0:
			effectid = (int)CharacterStatusDebuffHealEnhanceBlock.EEffectID.ePlayEffect;
			break;
		case 1:
			effectid = (int)CharacterStatusDebuffHealEnhanceBlock.EEffectID.bHealOnlyEffect;
			break;
		case 2:
			effectid = (int)CharacterStatusDebuffHealEnhanceBlock.EEffectID.bEnhanceOnlyEffect;
			break;
		default:
			effectid = (int)CharacterStatusDebuffHealEnhanceBlock.EEffectID.ePlayEffect;
			break;
		}

		return effectid;
	}
}
