/*
 * Buff status that shows its effect on both hands of a player, or once on the status transform of
 * any other owner. It also exposes fields of its hit data to callers. Setup clears existing
 * controllers, picks attach points (the _m hand transforms while a changer change is under way)
 * and runs base Setup with num0 as the effect id, so PlayEffect builds one controller per non-null
 * attach point. SetChangeEffectPosition swaps the attach points and Replay rebuilds the effects
 * there. The duration is the base time passed through the owner's GetBuffTime.
 */
using UnityEngine;

public class CharacterStatusAbnormalAcumulationEnchant : CharacterStatus {
	
	enum Attach
	{
		eLeft,
		eRight,
		eMax
	}
	
	/// <summary>
	/// Slot 0 is the left hand and slot 1 the right. Non-players use slot 0 only, with slot 1 left
	/// null.
	/// </summary>
	private Transform[] effectAttach = new Transform[(int)Attach.eMax];	// エフェクトをアタッチする場所
	private EffectController[] effectControllers = new EffectController[(int)Attach.eMax];
	private bool isDependEffect = true;
	
	public CharacterStatusAbnormalAcumulationEnchant()
	{

	}
	
	public override void Setup( Character owner, AttackTable.HitData hit )
	{
		// エフェクトの再生数を制御
		DestoryEffect();
		
		Player p = owner as Player;
		// プレイヤーならアタッチ位置を付け替え
		if (p != null)
		{
			//チェンジ中かどうか・
			if(p.IsChangingChanger()){
				effectAttach[0] = p.AttachHandL_m;
				effectAttach[1] = p.AttachHandR_m;
			}else{
				effectAttach[0] = p.AttachHandL;
				effectAttach[1] = p.AttachHandR;
			}
			isDependEffect = false;
		}
		else
		{
			// プレイヤー以外はそのまま
			effectAttach[0] = owner.statusTransform;
			effectAttach[1] = null;
			isDependEffect = true;
		}
	
		// num0 becomes the effect id. statusId is fixed to AbnormalAccumulationEnchant after base
		// Setup has run.
		base.Setup( owner, hit, hit.num0);
		statusId		= (int)Refer.Status.AbnormalAccumulationEnchant;
	}
	
	protected override void PlayEffect(int id)
	{
		if(!gameObject.activeInHierarchy){
			return ;
		}

		// エフェクト再生
		for( int i=0 ; i<(int)Attach.eMax ; ++i ){
			// Null slots are skipped, so a non-player owner gets a single effect. Live controllers
			// are reused rather than duplicated.
			if(effectAttach[i] != null )
			{
				if( effectControllers[i] == null || 
					effectControllers[i].IsDestroyed )
				{
						
					effectControllers[i] = Singleton<EffectManager>.I.Create(id, effectAttach[i]);
					
					if (effectControllers[i] != null){
						effectControllers[i].Parent = effectAttach[i];
						// isDependEffect is true only for non-players, who get zero offset and no
						// rotation following. Players get zero offset and identity local rotation
						// on the hand.
						if( isDependEffect ){
							effectControllers[i].LocalPosition   = Vector3.zero;
							effectControllers[i].LocalScale      = Vector3.one;
							effectControllers[i].isDependRotation= false;
						}else{
							effectControllers[i].LocalScale      	= Vector3.one * owner.GetRadius();
							effectControllers[i].LocalPosition    	= Vector3.zero;
							effectControllers[i].LocalRotation    	= Quaternion.identity;
							effectControllers[i].LocalScale      	= Vector3.one;
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// 無効化
	/// </summary>
	protected override void OnDisable()
	{
		DestoryEffect();
	}

	/// <summary>

	/// エフェクト破棄

	/// </summary>

	protected override void DestoryEffect()
	{
		for (int i=0; i<(int)Attach.eMax; ++i)
		{
			// Controllers are destroyed through EffectManager only while it exists. The slots are
			// cleared either way, so no stale reference remains.
			if (Singleton<EffectManager>.IsValid() && null != effectControllers[i])
			{
				Singleton<EffectManager>.I.Destroy(effectControllers[i]);
			}
			effectControllers[i] = null;
		}
	}

	/// <summary>

	/// 破棄

	/// </summary>

	protected override void OnDestroy()
	{
		// Releases both hand controllers and removes the status from the owner.
		DestoryEffect();
		
		// 所有者のステータス情報から削除
		if (owner != null)
		{
			owner.RemoveStatus(this);
		}
	}
	

	/// <summary>
	/// この一件のステータス付与は有効か
	/// </summary>
	/// <param name="skillId">Skill identifier.</param>
	public bool IsValidGrant( int skillId )
	{
		//	特技条件
		//  [0] : 通常攻撃中のみ	-> 0
		//	[1] : 特技中のみ		-> 1
		//	[-1]: 動作中全て		-> -1
		if( hit.statVal2 == 0 ){
			// 通常攻撃中にのみ
			if( owner.IsActionSkill( skillId ) ){
				// statVal2 0 rejects action skills and statVal2 1 rejects everything else. Any
				// other value, such as -1, always returns true.
				return false;
			}
		}else if( hit.statVal2 == 1 ) {
			// 特技中にのみ
			if( !owner.IsActionSkill( skillId ) ){
				return false;
			}
		}
		// それ以外は無条件にOK
		return true;
	}

	/// <summary>

	/// 種類

	/// </summary>

	public Refer.AbnormalState GetStatusType()
	{
		return (Refer.AbnormalState)hit.num2;
	}

	/// <summary>

	/// アクションスキルＩＤ

	/// </summary>

	public int GetActionId()
	{
		return hit.attackId;
	}

	/// <summary>

	/// Hitデータの先頭は attackId みたいで、、いみふ

	/// </summary>

	public int GetHitId()
	{
		// Returns orderId plus one, so orderId 0 gives 1.
		return hit.orderId + 1;
	}

	/// <summary>

	/// 増減ポイント

	/// </summary>

	public int GetStatusGain()
	{
		return hit.statVal1;
	}

	/// <summary>

	/// 悪い状態

	/// </summary>

	public override bool IsBad()
	{
		return false;
	}
	
	/// <summary>
	/// 有効減少時間
	/// </summary>
	protected override float GetEffectTime()
	{
		float baseTime = base.GetEffectTime();
		// The base time comes from Num1, or 10 when Num1 is -1 or hit is null, and is then
		// adjusted by the owner's GetBuffTime.
		return owner.GetBuffTime(baseTime);
	}

	/// <summary>
	///	エフェクトの出し方を変更する
	///	</summary>
	///	<param name="isChange">チェンジャーになっているかどうか.</param>
	public override void SetChangeEffectPosition( bool isChange )
	{
		base.SetChangeEffectPosition( isChange );
		if( owner != null ){
			Player p = owner as Player;

			// プレイヤーならアタッチ位置を付け替え
			if (p != null)
			{
				//チェンジ中かどうかで表示切替
				if(isChange){
					effectAttach[0] = p.AttachHandL_m;
					effectAttach[1] = p.AttachHandR_m;
				}else{
					effectAttach[0] = p.AttachHandL;
					effectAttach[1] = p.AttachHandR;
				}
				isDependEffect = false;
			}
			else
			{
				// プレイヤー以外はそのまま
				effectAttach[0] = owner.statusTransform;
				effectAttach[1] = null;
				isDependEffect = true;
			}		
		}
	}
		
	/// <summary>
	/// エフェクト再出現
	/// </summary>
	public override void Replay() 
	{
		// Unlike the base Replay, this rebuilds unconditionally at the current attach points. It
		// plays again only for a positive id.
		DestoryEffect();
		if(effectId > 0){
			PlayEffect(effectId);
		}
	}
}
