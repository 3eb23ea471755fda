/// <summary>
/// 行動速度mdpデバフ.
/// </summary>
public class CharacterStatusDebuffSprDown : CharacterStatusDebuffBase
{
	public enum EEffectID{
		ePlayEffect    = 6200,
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

		statusId = 150;

		if (this.owner == null)
		{
			return;
		}

		// Only players receive the speed parameter; other owners just keep the base status.
		Player player = this.owner as Player;
		
		if (player == null)
		{
			return;
		}

		// A positive attackSprDown means this instance already registered, so it updates instead.
		if( this.param.attackSprDown > 0 )
		{
			player.BuffParams.UpdateParam(this.statusId,this.param);
		}
		else
		{
			// val is converted with Util.Ftoi: val 15 gives 15.
			param.attackSprDown = Util.Ftoi( this.val );
			player.BuffParams.RegisterParam(this.statusId,this.param);
		}
	}

	/// <summary>
	/// ステータス終了時.
	/// </summary>
	protected override void OnDestroy()
	{
		if (this.owner != null)
		{	
			Player player = this.owner as Player;
			
			if (player != null)
			{
				// Removes the registration made in Setup before the base cleanup.
				player.BuffParams.RemoveParam(this.statusId);
			}
		}

		base.OnDestroy();
	}
}
