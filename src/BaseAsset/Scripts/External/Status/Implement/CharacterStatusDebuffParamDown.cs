/// <summary>
/// パラメータダウン.
/// </summary>
public class CharacterStatusDebuffParamDown : CharacterStatusDebuffBase
{
	public enum EEffectID{
		ePlayEffect    = 7440,
	}

	/// <summary>
	/// 武器パラメータ（）.
	/// </summary>
	private BuffParamData.Param param = new BuffParamData.Param();

	/// <summary>
	/// ステータス設定.
	/// </summary>
	/// <param name="owner">対象キャラ.</param>
	/// <param name="hit">被ダメージ情報.</param>
	public override void Setup(Character owner, AttackTable.HitData hit)
	{
		base.Setup(owner, hit, (int)EEffectID.ePlayEffect);

		statusId = 164;

		if (this.owner == null)
		{
			return;
		}

		Character character = this.owner;
		
		if (character == null)
		{
			return;
		}

		// A negative sum means this instance already filled param in an earlier setup, so the
		// existing registration is updated with the same values.
		if( this.param.atkUpRate + this.param.defUpRate + this.param.hitUpRate < 0.0f )
		{
			this.owner.BuffParams.UpdateParam(this.statusId,this.param);
		}
		else
		{
			// Each rate is minus val percent: val 20 gives -0.2.
			this.param.atkUpRate = -1.0f * this.val * 0.01f;
			this.param.defUpRate = -1.0f * this.val * 0.01f;
			this.param.hitUpRate = -1.0f * this.val * 0.01f;

			this.owner.BuffParams.RegisterParam(this.statusId,this.param);
		}
	}

	/// <summary>
	/// ステータス終了時.
	/// </summary>
	protected override void OnDestroy()
	{
		if (this.owner != null)
		{	
			Character character = this.owner;
			
			if (character != null)
			{
				// Removes the entry registered under statusId before the base cleanup.
				character.BuffParams.RemoveParam(this.statusId);
			}
		}

		base.OnDestroy();
	}
}
