/*
 * Sets up a standing counter that, on a successful counter slash, fires the attack from the
 * CounterVeil hit row that must follow this hit in the same attack entry. Setup stores that row
 * and plays a ground effect that turns with the owner. AddCounterVeil builds the collision and
 * calls BeHurt on every valid character. In co-op, the original or standalone owner broadcasts the
 * action and other copies replay it through OnCoopEvent. The static GetEffectIds lists the effect
 * ids this status can use.
 */
using UnityEngine;
using System.Collections.Generic;

public class CharacterStatusCounterDiffuser : CharacterStatusGoodStatus
{
	private int skillId;
	// 据え置き時のカウンターベイル
	private AttackTable.HitData counterVeilHitData = null;

	public void SetSkillId( int Id ) { skillId = Id; }

	private static readonly int CounterVeil = (int)Refer.Status.CounterVeil;

	public override void Setup( Character owner, AttackTable.HitData hit )
	{
		//　ステータスアップでなければ終了
		if( hit.effect != GetStatusId() ) {
			// If the hit is not this status, or has no following CounterVeil row, the method
			// returns before base setup.
			return;
		}
		
		//　実行中の攻撃ID
		List<AttackTable.HitData> hits = AttackTable.Datas[hit.attackId].hitDatas;
		int nextIndex = hit.orderId + 1;
		// For example, orderId 2 needs at least four hit rows to reach index 3.
		if( hits.Count <= nextIndex ) {
			return;
		}

		if( hits[nextIndex].effect != CounterVeil ) {
			return;
		}

		counterVeilHitData = hits[nextIndex];

		base.Setup( owner, hit );

		// ステータス用エフェクトの再生
		if( 0 < hit.statVal2 ) {
			// esn is kept so that OnEnable can replay the effect.
			esn = hit.statVal2;
			PlayEffect( esn );
		}
	}



	/// <summary>
	/// エフェクト再生
	/// </summary>
	protected override void PlayEffect( int id )
	{
		PlayEffectGroundNonScale( id );
		//　据え置きステータスは移動回転の影響を受ける
		if( effect != null ) {
			effect.isDependRotation = true;
		}
	}

	protected override void OnEnable()
	{
		if( 0 < esn) {
			PlayEffect( esn );
		}
	}

	protected override int GetStatusId()
	{
		return (int)Refer.Status.CounterDiffuser;
	}

	// 自身のカウンター斬りに成功するとここに来る
	public override void OnSuccessCounterSlash()
	{
		AddCounterVeil();
	}



	// アドオン分の追撃を行う
	private void AddCounterVeil()
	{
		//　「追撃」で発動する攻撃の生成
		AttackCollision ac = AttackCollision.CreateAttackBoxCollision( owner, owner.gameObject, counterVeilHitData, Vector3.zero, Vector3.zero, string.Empty, 0.1f );
		// counterVeilHitData is set only on a Setup that passes its checks.
		ac.skillId = skillId;
		
		//　生成した攻撃を全キャラクターにヒットさせる
		foreach( Character chara in CharacterManager.I.GetValidCharas() ) {
			// BeHurt runs on each valid character at its weak-point transform; which characters
			// actually take damage is up to BeHurt and the collision.
			chara.BeHurt( chara.GetWeakPointTransform().gameObject, ac );
		}

		if( CoopManager.IsSynchronize ) {
			// Only the original or standalone side sends, and OnCoopEvent rejects those sides, so
			// each copy fires the counter once.
			if( owner.IsOriginal || owner.IsStandalone ) {
				Coop_Model_SpecialActionBuff model = new Coop_Model_SpecialActionBuff(
					owner, GetStatusId() );

				model.actionType = Refer.SpecialActionType.Counter;
				CoopManager.I.SendInGameEventPacketBroadcast( model );
			}
		}
	}

	public override bool OnCoopEvent( Coop_Model_CharacterStatusEvent model )
	{
		if( !CoopManager.IsValid() || !CoopManager.I.IsCoop ) {
			return false;
		}

		Coop_Model_SpecialActionBuff specialActionModel =
			model as Coop_Model_SpecialActionBuff;

		if( specialActionModel == null ) {
			return false;
		}

		if( owner.IsOriginal || owner.IsStandalone ) {
			return false;
		}

		if( specialActionModel.actionType != Refer.SpecialActionType.Counter ) {
			return false;
		}

		AddCounterVeil();

		return true;
	}

	//=================================================================================
	//　カウンターディフューザー専用のバフエフェクト処理
	//=================================================================================
	public static void GetEffectIds( QuestGenerateModel.Attack.HitInfo hitInfo, List<int> ids ) {

		// For example, num1 = 100 and num2 = 3 add 100, 101 and 102, then 103 (miss) and 104
		// (betrayal). With num2 at zero or below, one counter id is assumed.
		int maxNum	 = 1;
		if( 0 < hitInfo.num2 ) {
			maxNum = hitInfo.num2;
		}

		// カウンター時
		if( 0 < hitInfo.num1 ) {
			int num = 0;
			for( num = 0; num < maxNum; ++num ) {
				ids.Add( hitInfo.num1 + num );
			}
			ids.Add( hitInfo.num1 + maxNum );		// 1体,複数体外したエフェクト
			ids.Add( hitInfo.num1 + maxNum + 1 );		// 裏切り
		}
		// 成功時
		if( 0 < hitInfo.statVal2 ) {
			ids.Add( hitInfo.statVal2 );
		}
	}

	//=================================================================================
	//　カウンターディフューザー専用のバフSE処理
	//=================================================================================
	public static void GetSeNameList( QuestGenerateModel.Attack.HitInfo hitInfo, List<string> o_seNameList ) {

	}
}
