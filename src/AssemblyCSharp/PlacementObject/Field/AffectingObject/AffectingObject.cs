/*
 * Base behaviour for placed objects that repeatedly act on characters inside their trigger.
 * OnTriggerEnter adds a character to m_TargetParams when its CharacterPusher collider enters
 * (players only unless IsIgnoreCharacter is overridden), and OnTriggerExit removes it. Update runs
 * Attack each frame, which prunes destroyed, inactive or returning entries and, once per
 * m_IntervalTime per entry, calls Affect on targets that pass IsAffectTarget or
 * ThroughAttackPlayer on those that don't. Subclasses supply behaviour through the empty virtual
 * hooks, and the list is the state shared between the trigger callbacks and the loop.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class AffectingObject : PlacementObject
{
	[System.Serializable]
	// 攻撃対象のパラメータ登録用構造体
	public class TargetParam{
		public Character chara;
		/// <summary>
		/// Set once from the character; it is null when the character is not a Player, which is how
		/// later code tells players apart.
		/// </summary>
		public readonly Player player;
		public float attackStartTime;
		
		// 属性エフェクトが展開されてるか
		public bool affectStatus;
		
		public TargetParam( Character c, float t ){
			chara = c;
			player = c as Player;
			attackStartTime = t;
		}
	}
	
	// 攻撃間隔
	protected float m_IntervalTime = 1.0f;
	// 対象リスト
	[SerializeField]
	protected List< TargetParam > m_TargetParams = new List< TargetParam >();

	// Player以外を無視するか
	protected virtual bool IsIgnoreCharacter {
		// With true, OnTriggerEnter and OnTriggerExit drop any character that is not a Player.
		get { return true; }
	}
	
	// 攻撃対象のパラメータ検索
	protected TargetParam FindTargetParam( System.Predicate< TargetParam > match )
	{
		return m_TargetParams.Find( match );
	}
	
	//----------------------------------------------
	//! @brief	メインループ
	//----------------------------------------------
	protected override void Update()
	{
		base.Update();
		Attack();	// 攻撃判定
	}
	
	//----------------------------------------------
	//! @brief	状態更新
	//----------------------------------------------
	protected void UpdateAffectStatus()
	{
		// Count is read once, so the hooks reached from here must not add or remove entries.
		for (int i = 0, count = m_TargetParams.Count; i < count; i++) {
			UpdateAffectStatus(m_TargetParams[i]);
		}
	}
	
	//----------------------------------------------
	//! @brief	状態更新
	//----------------------------------------------
	protected void UpdateAffectStatus( TargetParam tParam )
	{
		// 属性攻撃の対象か
		bool preStatus = tParam.affectStatus;
		// affectStatus holds the result of the previous call, so OnAffectStatusChanged fires only
		// on a transition, such as false to true.
		tParam.affectStatus = IsAffectTarget( tParam );
		
		// もし変わっていたらイベント実行
		if( preStatus != tParam.affectStatus ){
			OnAffectStatusChanged( tParam );
		}
	}
	
	//----------------------------------------------
	//! @brief	範囲攻撃
	//----------------------------------------------
	protected virtual void Attack()
	{
		int idx = 0;
		// Count is re-read on each pass because TryRemoveChara can shrink the list.
		while( idx < m_TargetParams.Count ){
			TargetParam tParam = m_TargetParams[idx];
			Character	c = tParam.chara;
			
			// キャラの破棄チェック
			if( TryRemoveChara( idx, tParam ) ){
				// idx is not advanced, because RemoveAt shifted the next entry into this slot.
				continue;
			}
			
			// Advanced before the remaining checks so that each continue below moves on to the
			// next entry.
			idx++;
			
			// 該当キャラに対する判定時間のチェック
			if( Time.time - GetAttackStartTime( c ) < m_IntervalTime ){
				continue;
			}
			
			// 属性攻撃の対象ではないとき
			if( !IsAffectTarget( tParam ) ){
				ThroughAttackPlayer( tParam );
				continue;
			}
			
			// 実際の処理
			Affect( tParam );
			// Restarts this entry's interval from the current time.
			SetAttackStartTime( c );
		}
	}
	
	//----------------------------------------------
	/*!
	 * @brief		破棄チェック
	 * @param[in]	idx		配列インデックス
	 * @param[in]	tParam	参照対象のTargetParam
	 */
	//----------------------------------------------
	private bool TryRemoveChara( int idx, TargetParam tParam )
	{
		if( tParam == null ){
			return false;
		}
		
		// キャラが破棄、非アクティブならリストから除外する
		// プレイヤーが帰還中ならリストから除外する
		if( tParam.chara == null ||
			!tParam.chara.gameObject.activeInHierarchy ||
			( tParam.player != null && tParam.player.IsReturning ) ){
			// Removal goes through RemoveAttackPlayer so the weapon event is unsubscribed and
			// OnTargetLeave runs.
			RemoveAttackPlayer( idx );
			return true;
		}
		
		return false;
	}
	
	//----------------------------------------------
	/*!
	 * @brief		属性攻撃対称か取得
	 * @memo		保護レベルviirtual
	 * @param[in]	c	判定するキャラクターの参照
	 */
	//----------------------------------------------
	protected virtual bool IsAffectTarget( Character chara )
	{
		// OnTriggerEnter uses this overload on the bare character before any entry exists; the
		// TargetParam overload is the one rechecked on every Attack pass.
		return true;
	}
	
	//----------------------------------------------
	/*!
	 * @brief		属性攻撃対称か取得
	 * @memo		保護レベルvirtual
	 * @param[in]	tParam	参照するTargetParamデータ
	 */
	//----------------------------------------------
	protected virtual bool IsAffectTarget( TargetParam tParam )
	{
		if( tParam == null ){return false;}
		
		// chara is dereferenced without a check; in Attack, TryRemoveChara has already removed
		// entries whose character is null.
		var c = tParam.chara;
		if( c.IsNoDamage ){return false;}
		if( c.IsSkillPlaying ){return false;}

		// 死亡時は当たらない
		if( c.IsDead() ){return false;}

		return true;
	}
	
	//----------------------------------------------
	/*!
	 * @brief		攻撃当たり判定処理
	 * @param[in]	tParam	参照するTargetParamデータ
	 */
	//----------------------------------------------
	protected virtual void Affect( TargetParam tParam )
	{
	}
	
	//----------------------------------------------
	/*!
	 * @brief		攻撃当たり判定（成功時）
	 * @param[in]	tParam	参照するTargetParamデータ
	 */
	//----------------------------------------------
	protected virtual void OnTargetEnter( TargetParam tParam )
	{
	}
	
	//----------------------------------------------
	/*!
	 * @brief		攻撃当たり判定（失敗時）
	 * @param[in]	tParam	参照するTargetParamデータ
	 */
	//----------------------------------------------
	protected virtual void OnTargetLeave( TargetParam tParam )
	{
	}
	
	//----------------------------------------------
	/*!
	 * @brief		状況チェック成功・失敗時
	 * @param[in]	tParam	参照するTargetParamデータ
	 */
	//----------------------------------------------
	protected virtual void OnAffectStatusChanged( TargetParam tParam )
	{
	}
	
	//----------------------------------------------
	/*!
	 * @brief		衝突判定
	 */
	//----------------------------------------------
	protected override void OnTriggerEnter( Collider collider )
	{
		base.OnTriggerEnter( collider );
		
		//----------------------------------------------
		// キャラクター
		//----------------------------------------------
		if( collider.gameObject.layer == LayerMask.NameToLayer("CharacterPusher") ){
			// Characters are recognised through the CharacterPushListener on their pusher
			// collider, which refers back to the owning character.
			CharacterPushListener pushListener = collider.gameObject.GetComponent<CharacterPushListener>();
			if( pushListener != null && pushListener.parentChara != null ){
				var c = pushListener.parentChara;
				
				// 設定されている条件でない場合は何もしない
				if( !IsAffectTarget( c ) ){return;}

                // Player以外を無視する
                if (IsIgnoreCharacter) {
                    Player pl = c as Player;
                    if (pl == null) {
                        return;
                    }
                }
				
				// AddAttackPlayer ignores a character that is already listed, so repeated enters
				// do not create duplicates.
				AddAttackPlayer( c );	// リストに追加
				Attack();				// 追加時に一発当てる
			}
		}
	}
	
	//----------------------------------------------
	/*!
	 * @brief		衝突判定
	 */
	//----------------------------------------------
	private void OnTriggerExit( Collider collider )
	{
		//----------------------------------------------
		// キャラクター
		//----------------------------------------------
		if( collider.gameObject.layer == LayerMask.NameToLayer("CharacterPusher") ){
			CharacterPushListener pushListener = collider.gameObject.GetComponent<CharacterPushListener>();
			if( pushListener != null && pushListener.parentChara != null ){
				Character c = pushListener.parentChara;
				
                // Player以外を無視する
                if (IsIgnoreCharacter) {
                    Player pl = c as Player;
                    if (pl == null) {
                        return;
                    }
                }
                // Only the first match is removed; AddAttackPlayer keeps at most one entry per
                // character.
                for (int i = 0; i < m_TargetParams.Count; ++i) {
                    Character target = m_TargetParams[i].chara;
                    if (target == c) {
                        RemoveAttackPlayer(i);
                        break;
                    }
                }
			}
		}
	}
	
	//----------------------------------------------
	/*!
	 * @brief		攻撃による回避処理開始時間を取得
     * @param       c   キャラの参照
	 */
	//----------------------------------------------
	public float GetAttackStartTime( Character c )
	{
		// Returns the start time of the last matching entry, or 0 when the character is not
		// listed.
		float result = 0;
		for( int i = 0; i < m_TargetParams.Count; ++i ) {
			TargetParam param = m_TargetParams[i];
			if( param.chara == c ){
				result = param.attackStartTime;
			}
		}
		return result;
	}
	
	//----------------------------------------------
	/*!
	 * @brief		攻撃による回避処理開始時間を設定
	 */
	//----------------------------------------------
	public void SetAttackStartTime( Character c )
	{
		// Only the first matching entry is reset.
		for( int i = 0; i < m_TargetParams.Count; ++i ) {
			TargetParam param = m_TargetParams[i];
			if( param.chara == c ){
				ResetTimer(param);
				break;
			}
		}
	}
	
	//----------------------------------------------
	/*!
	 * @brief		攻撃ログをリセット
	 * @param[in]	tParam	参照するTargetParamデータ
	 */
	protected void ResetTimer( TargetParam tParam )
	{
		tParam.attackStartTime = Time.time;
	}

	//----------------------------------------------
	/*!
	 * @brief		攻撃プレイヤーリストに追加
	 */
	//----------------------------------------------
	protected virtual bool AddAttackPlayer( Character c )
	{
		for( int i = 0; i < m_TargetParams.Count; ++i ) {
			if( m_TargetParams[i].chara == c ){
				// For a duplicate, nothing is added and OnTargetEnter is not raised.
				return false;
			}
		}

		// 追加
		TargetParam param = new TargetParam(c, Time.time);
		if( param.player != null ){
			// Removing the handler before adding it keeps a single subscription even if this
			// player was already subscribed.
			param.player.OnChangeSubWeaponType -= OnChangeSubWeaponType;
			param.player.OnChangeSubWeaponType += OnChangeSubWeaponType;
		}

		// The new entry's start time is the current Time.time, so its first Affect comes one
		// m_IntervalTime later; for example, entering at t=3.0 with the default interval gives the
		// first hit at t=4.0 or after.
		m_TargetParams.Add(param);
		
		// リストに入った時のイベント
		OnTargetEnter( param );
		
		return true;
	}
	
	//----------------------------------------------
	/*!
	 * @brief		攻撃プレイヤーリストから削除
	 */
	//----------------------------------------------
	protected virtual void RemoveAttackPlayer( int index )
	{
		TargetParam param = m_TargetParams[index];
		
		// Unsubscribes before removal so a player that has left no longer reaches
		// OnChangeSubWeaponType here.
		if( param != null && param.player != null )
		{
			param.player.OnChangeSubWeaponType -= OnChangeSubWeaponType;
		}
		
		m_TargetParams.RemoveAt( index );
		// Raised after removal, so the hook sees the list without this entry.
		OnTargetLeave( param );
	}
	
	//----------------------------------------------
	/*!
	 * @brief		攻撃が通り抜ける
	 */
	//----------------------------------------------
	protected virtual void ThroughAttackPlayer( TargetParam tParam )
	{
	}
	
	//----------------------------------------------
	/*!
	 * @brief		サブ武器の変更イベント
	 * @param[in]	player		プレイヤー
	 * @param[in]	weaponNo	武器No.
	 * @param[in]	weaponLevel	武器の覚醒レベル
	 */
	//----------------------------------------------
	protected virtual void OnChangeSubWeaponType( Player player, int weaponNo, int weaponLevel )
	{
	}

}
