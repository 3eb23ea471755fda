/*
 * Sets up a field attack from hit data: field effect id, tick time and field count. After the base
 * setup, it clears existing fields and fills each empty slot with a ShadowCloneShootBulletField on
 * a new field effect. When statVal1 is 1, it registers a flying buff on a Player under this status
 * id, which OnDestroy removes.
 */
using UnityEngine;

using AttackData = AttackTable.HitData;

public class CharacterStatusShootBulletField : CharacterStatusAttackInsideField
{
	private BuffParamData.Param param = null;
	
    public override void Setup( Character owner, AttackData hit )
	{
		// 領域展開エフェクトのID
		fieldEffectId = (hit.Num0 <= 0) ? 0 : ((int)hit.Num0);
		// 着弾エフェクトのID
		int shootEffectId = fieldEffectId + 1;
		// フィールドダメージの時間（tick）
		fieldEffectTime = (int)hit.Num1;
		// 領域展開を行う弾丸足数
		SettingFieldNum( hit.num2 );

		// 領域展開中のキャラのAction動作(true:空中静止のみ)
		bool isHoverOnly = hit.statVal1 == 1 ? true : false;

		base.Setup( owner, hit, 0 );

		this.statusId = 161; // 結界

		// 事前に生成されたフィールド効果を削除する
		AllDestroyField();

        // 初期ステータスをセットする
        for (int i = 0, max = GetFieldNum(); i < max; ++i)
        {
            if (null == shadowCloneField [i])
            {
				EffectController eff = CreateEffect (fieldEffectId);
				ShadowCloneShootBulletField.Builder builder = new ShadowCloneShootBulletField.Builder();
				builder.SetOwner ( owner )
					.SetId( i )
						.SetEffectController (eff)
							.SetSkillId (skillId);
				builder.SetShootBulletId (hit.value)
				.SetShootEffectId (shootEffectId);

				ShadowCloneShootBulletField ShadowClone = builder.AddComponentTo (eff.gameObject);
                
				ShadowClone.Setup(hit.attackId, hit.orderId+1);
				shadowCloneField[i] = ShadowClone;
            }
        }

		//Actionの動作を停止
		if (isHoverOnly) {
			UpdateParameter ();
		}

	}

	public override bool IsCancel()
	{
		return false;
	}

	/// <summary>
	/// Removes any earlier registration before registering the same param object again, so each
	/// status id keeps a single entry.
	/// </summary>
	private void UpdateParameter()
	{
		if( null != this.owner )
		{
			Player player = this.owner as Player;
			if( null != player ){
				if (param != null){
					player.BuffParams.RemoveParam( this.statusId );
				}else{
					param = new BuffParamData.Param();
				}
				param.flying = true;
				player.BuffParams.RegisterParam( this.statusId, param );
			}
		}
	}

	protected override void OnDestroy()
	{
		if( null != this.owner )
		{
			Player player = this.owner as Player;
			if( null != player ){
				player.BuffParams.RemoveParam( this.statusId );
			}
		}

		base.OnDestroy();
	}
}
