/*
 * A sand-pit trap that throws players out while its linked QuickSand reports a player being pulled
 * in. OnTriggerStay queues qualifying players in hitPlayers. Update then syncs isPlayerInside from
 * the QuickSand, toggles whether the trap can be targeted or attacked, drives the Hide/Appear
 * animations, damages and launches each queued player, and steps every active launch until it
 * expires. Together, blastedPlayers and hitPlayers keep a player from being caught again while
 * queued or in flight.
 */
using System.Collections.Generic;
using UnityEngine;

public class AntLion : BreakableObjectBase
{
	// アリジゴク挙動
	private class BlastData
	{
		private Player blastedPlayer;		//!< 追突されるプレイヤー
		private Vector3 blastVector;		//!< プレイヤーの追突ベクトル
		private float blastTimer;			//!< 追突処理したあからの経過時間

		//! 追突用の情報を登録する
		public void SetBlastData( Player p, Vector3 v )
		{
			blastedPlayer = p;
			blastVector = v;
			blastTimer = 0.0f;
		}

		public void UpdateBlastPlayer()
		{
			// Elapsed time comes from TimeManager's DeltaTime3D, so the push lasts BlastTime
			// (0.55) on that clock.
			blastTimer += Singleton< TimeManager >.I.DeltaTime3D;
			if( blastTimer <= BlastTime) {
				if( !(blastedPlayer.StateContext.CurrentState is CharacterStateDown) ) { //ダウン状態の場合、ダウン後に吹っ飛んでしまう
					// The velocity is written again on every frame of the blast rather than
					// applied once.
					blastedPlayer.PushVelocity = blastVector;
				}
			}
		}

		public bool DoesFinishBlasting()
		{
			if(blastTimer > BlastTime) {
				return true;
			}
			return false;
		}

		public bool IsPlayerMatch(Player p)
		{
			if(blastedPlayer == p) {
				return true;
			}
			return false;
		}
	}

	//! 追突イベントの準備
	private void BlastPlayer(Player player)
	{
		//! 吹っ飛ばしリストに追加登録
		BlastData blartData = CreateBlastData(player);
		blastedPlayers.Add(blartData);

		//! 攻撃する。専用のコリジョン用意すのもめんどくさいので、攻撃アトリビュートだけ拝借
		AttackCollision atkCollision = AttackCollision.CreateAttackBoxCollision( this, base.gameObject, attackData, 0, Vector3.zero, Vector3.zero, string.Empty, 0.1f );
		player.BeHurt( base.gameObject, atkCollision );

		//! アニメーターがある時に限る
		if( animator != null ) {
			animator.Play("Base Layer.Attack");
		}
	}

	//! プレイヤーを吹っ飛ばす方向を計算し、吹っ飛ばし物登録する
	private BlastData CreateBlastData(Player player)
	{
		//! 吹っ飛ばす力
		float blastPowerMax = BlastPowerMax;
		float blastPowerMin = BlastPowerMin;
		float blastPower = Random.Range(blastPowerMin, blastPowerMax);

		//! プレイヤーを吹っ飛ばす方向を計算
		float dist = (player.GetCenterPosition() - pos).sqrMagnitude;
		// sqrMagnitude is compared directly with 0.3, so a player whose centre is within about
		// 0.55 units of pos is thrown along their own facing instead of away from the trap.
		Vector3 hitVect = dist < 0.3f ? player.transform.forward.normalized : (player.GetCenterPosition() - pos).normalized;
		float xRatio = Mathf.Abs(blastPower / hitVect.x);
		float zRatio = Mathf.Abs(blastPower / hitVect.z);
		Vector3 blastVect = hitVect * Mathf.Min(xRatio, zRatio);
		blastVect = new Vector3(hitVect.x, 1.0f, hitVect.z);

		//! 吹っ飛ばしデータを生成
		BlastData blastData = new BlastData();
		// The resulting velocity is (hitVect.x, 1, hitVect.z) times BlastPowerValue; for example,
		// a player directly along +x gives (3, 3, 0).
		blastData.SetBlastData(player, blastVect * BlastPowerValue);
		return blastData;
	}

	//! プレイヤーが罠の三角形に入ったけど、もう吹き飛ばしリストに入っているか
	private bool IsContainedBlastedPlayer(Player p)
	{
		foreach(var cur in blastedPlayers) {
			if(cur.IsPlayerMatch(p)) {
				return true;
			}
		}
		return false;
	}
	
	/// <summary>
	/// Taken from localPosition in Start and used as the trap centre for launch directions.
	/// </summary>
	private Vector3			pos;							//!< 位置

	private const float		BlastPowerValue = 3.0f;		//!< 罠の乗ったプレイヤーを吹っ飛ばす力
	private const float		BlastPowerMin = 1.8f;		//!< 吹っ飛ばす	力の最低値
	private const float		BlastPowerMax = 3.0f;		//!< 吹っ飛ばす力の最高値
	private const float		BlastTime = 0.55f;			//!< 罠のプレイヤーを追突し続ける時間
	private const float		HitDistThreshold = 0.3f;	//!< 当たったと判定される面からの距離

	/// <summary>
	/// Stays unassigned when the spawn data lacks generateData or its atkId has no AttackTable
	/// entry.
	/// </summary>
	private AttackTable.Data attackData;
	private List<Player> hitPlayers = new List<Player>();				//!< 判定の取れたプレイヤーを保存する
	private List<BlastData> blastedPlayers = new List<BlastData>();		//!< 現在、吹き飛ばされているプレイヤーのリスト
	private bool isPlayerInside;			//!< プレイヤーが罠の三角形の中にいる
	/// <summary>
	/// Set by SetCorrespondedQuickSand; while it is null, isPlayerInside stays false and the trap
	/// never becomes targetable.
	/// </summary>
	private QuickSand correspondedQuickSand;//!< 呼び出しただれか
	
	//============================================================
	// MonoBehaviourMethod
	//============================================================
	public override void SetupQuestData(InGameManager.PlacementObject data)
	{
		base.SetupQuestData( data );
		
		InGameManager.PlacementObject pdata = baseData as InGameManager.PlacementObject;
		if( pdata == null ) {
            return;
        }
		// ID設定
		if ( pdata.generateData == null ) {
			string errLog = MessageManager.I.GetMessage( Message.Common_msg.HARDCODE_PLACEOBJ_ANTLION_DONT_SET_SPAWNID );
            return;
        }
		var atkId = pdata.generateData.atkId;
		if( !AttackTable.Datas.ContainsKey( atkId ) ) {
			string errLog = MessageManager.I.GetMessage( Message.Common_msg.HARDCODE_PLACEOBJ_ENCHANT_OBJ_ERR_ATTACK_MASTER );
            return;
        }
		attackData = AttackTable.Datas[ atkId ];
	}

	protected override void Start()
	{
		base.Start();
		pos = transform.localPosition;
		if( animator == null ) {
			string error = MessageManager.I.GetMessage( Message.Common_msg.HARDCODE_PLACEOBJ_ANTLION_DONT_ATTACH_ANIM );
		}
		SetCorrespondedQuickSand();
		isPlayerInside = false;
	}

	//----------------------------------------------
	//! @brief	メインループ
	//----------------------------------------------
	protected override void Update()
	{
		base.Update();
		if( correspondedQuickSand != null ) {
			// The QuickSand's attraction flag is the only source of isPlayerInside.
			isPlayerInside = correspondedQuickSand.IsPlayerAttracted;
		}

		//! プレイヤーとの当たり判定の切り替え
		SetToHitAttackable();


		//! アニメーションの更新
		UpdateAnimation();

		//! 接触したプレイヤーを吹き飛ばす
		foreach(var player in hitPlayers) {
			BlastPlayer(player);
		}
		// Cleared after processing so each queued player is launched once; OnTriggerStay can queue
		// that player again only after the blast ends.
		hitPlayers.Clear();

		//!< 現在の吹っ飛ばしリストを更新し、吹っ飛ばし時間を過ぎたら破棄
		for(int i = 0; i < blastedPlayers.Count;) {
			var blastData = blastedPlayers[i];
			blastData.UpdateBlastPlayer();
			if(blastData.DoesFinishBlasting()) {
				// i is not advanced after RemoveAt, because the next blast has moved into this
				// slot.
				blastedPlayers.RemoveAt(i);
			}
			else{
				++i;
			}
		}
	}

	//------------------------------------------------------------
	/*!
	 * @breif プレイヤーと罠が衝突するか
	 */
	//------------------------------------------------------------
	private void SetToHitAttackable()
	{
		// The trap can be targeted and damaged only while a player is being pulled in.
		IsTargetable = isPlayerInside;
		IsAttackable = isPlayerInside;
	}

	//------------------------------------------------------------
	/*!
	 * @breif プレイヤーの入った時のアニメーション
	 */
	//------------------------------------------------------------
	private void UpdateAnimation()
	{
		if( animator == null ) {return;}
		// Only the Hide-to-Appear and Attract-to-Hide transitions are forced; any other state is
		// left to the animator.
		if( isPlayerInside){
			AnimatorStateInfo state = animator.GetCurrentAnimatorStateInfo(0);
			if( state.IsName( "Base Layer.Hide" ) ) {
				animator.Play("Base Layer.Appear");
			}
		} else {
			AnimatorStateInfo state = animator.GetCurrentAnimatorStateInfo(0);
			if( state.IsName( "Base Layer.Attract" ) ) {
				animator.Play("Base Layer.Hide");
			}
		}
		return;
	}

	protected void OnTriggerStay(Collider collider)
	{
		// Contacts are ignored outside the stage's Playing state.
		if(Singleton< StageManager >.I.StateContext.CurrentState.GetID() != (int)StageManager.StateID.Playing) {
			return;
		}
		Player player = collider.gameObject.GetComponent< Player >();
		if(player == null) {return;}
		if( !player.controller.enabled ) {return;}
		if( player.IsNoDamage ) {return;}
		if( player.IsSkillPlaying ){ return; } // スキル中は強制的に無敵
		if( IsContainedBlastedPlayer( player ) || hitPlayers.Contains( player ) ) { return; }	// 吹っ飛んでる最中か
		// In co-op, players driven by a NetworkController are skipped, so only locally controlled
		// players are queued.
		if( Singleton< CoopManager >.I.IsCoop && player.controller is NetworkController ) { return; }	// ネットワーク系は無視
		// While the trap is in its Hide animation, it catches no one.
		if(animator != null && animator.GetCurrentAnimatorStateInfo(0).IsName("Base Layer.Hide") ) {
			return;
		}

		hitPlayers.Add(player);
	}
	
	// 攻撃を受けた際のアイテム取得イベントは発生させない。
	protected override void SetupItems() {}
	// 破壊成功時
	public override void PlayBreakEffect(){ }
	public override void PlayBreakSE() {}
	// 撃破判定
	public override void Death()
	{
		if( animator != null ) {
			// Freezes the animation in place and stops the linked QuickSand's animation before the
			// base death handling runs.
			animator.speed = 0;
		}
		if(correspondedQuickSand != null) {
			correspondedQuickSand.StopAnimation();
		}
		base.Death();
	}


	//! 呼び出す自分のクイックサンドを登録
	private void SetCorrespondedQuickSand()
	{
		List<StageEvent> events = Singleton< StageManager >.I.SearchEvents( EventID );
		if( events == null ) {
			string errLog = MessageManager.I.GetMessage( Message.Common_msg.HARDCODE_PLACEOBJ_ANTLION_DONT_FIND_ATTACH_OBJ );
            return;
        }
		// Exactly two events must share this EventID; otherwise no QuickSand is linked.
		if(2 != events.Count) {
			string errLog = MessageManager.I.GetMessage( Message.Common_msg.HARDCODE_PLACEOBJ_ANTLION_SET_MULTIPUL_STGOBJ );
            return;
        }
		foreach(var ev in events) {
			QuickSand quickSand = ev.gameObject.GetComponent< QuickSand >();
			if(quickSand != null) {
				// The first event that carries a QuickSand component is used.
				correspondedQuickSand = quickSand;
				break;
			}
		}
	}
}
