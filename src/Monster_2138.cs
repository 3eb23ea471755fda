//--------------------------------------------------------------------------------
// Monster_2138.cs
//--------------------------------------------------------------------------------

/// <summary>
/// 2138: 破損可能なボス
/// ・一定ダメージを受けると破損状態となり、無敵・行動不可となる
/// ・一定時間ダメージを受けなければ「修復成功」、破損状態から回復する
/// ・「修復失敗」になった場合、一定でダメージを受けると死亡する
/// </summary>
public class Monster_2138 : BossMonster
{
	// ========================================
	// コンスト定義
	// ========================================

	// モードタイプ
	private const string PARAM_KEY_MODE_TYPE	= "ParameterKey_ModeType";

	// 修復失敗阻止ダメージ
	private const string PARAM_KEY_REPAIR_DAMAGE	= "ParameterKey_RepairDamage";

	// ノーダメージ率
	private const string PARAM_KEY_NO_DAMAGE	= "ParameterKey_NoDamage";

	// モードタイプ
	public enum ModeType
	{
		/// <summary>
		/// The mode parameter holds these as plain ints, DEFAULT 0 through REPAIR_FAILURE 4. Damage
		/// and OnParameterChanged_this both cast between that int and this enum, so reordering the
		/// members changes which stored number means which mode.
		/// </summary>
		DEFAULT,			// 通常
		BROKEN,				// 破損
		REPAIR,				// 修復中
		REPAIR_SUCCESS,		// 修復成功
		REPAIR_FAILURE,		// 修復失敗
	};

	// ========================================
	// private メンバ
	// ========================================

	// AI制御系
	private AIRuntimeController			m_aiRuntimeController			= null;

	// AIパラメータ(float)
	private AISystem.FloatParameter	m_aiParamRepairFailHpRate	= null;

	// AIパラメータ(bool)
	private AISystem.BoolParameter	m_aiParamIsSingleDeath		= null;

	// AIパラメータ(gameObject)
	private AISystem.GameObjectParameter		m_aiParamParent		= null;

	// 行動パーシャル
	protected MonsterBehaviourPartial		m_behaviourPartial;

	// 死亡時実行処理有効化
	private bool						m_isEnableDeath	= false;

	// ========================================
	// private メソッド
	// ========================================

	/// <summary>
	/// デストラクタ
	/// </summary>
	protected override void OnDestroy()
	{
		// 城破壊エフェクトの停止
		StopEffect( Monster.Effect.KingCastleBroken );

		// パラメータ変更イベントの解除
		OnParameterChanged -= OnParameterChanged_this;

		// The broken effect is stopped and the handler detached before base teardown, so no
		// parameter change reaches this object while it is being destroyed.
		base.OnDestroy();
	}

	/// <summary>
	/// スタート処理
	/// </summary>
	protected override void Start()
	{
		base.Start();

		// AIパラメータ取得
		FetchAIParam();

		// パラメータ変更イベントの登録
		OnParameterChanged += OnParameterChanged_this;

		// 死亡時実行処理有効化
		m_isEnableDeath	= true;

		// マテリアルチェンジ
		ChangeMaterial( false );
	}

	/// <summary>
	/// 行動をセットアップ
	/// </summary>
	public override void SetupBehaviour()
	{
		base.SetupBehaviour();
		// m_behaviourPartial stays null until this runs, which is why SetParentMonster checks it
		// before forwarding the parent.
		m_behaviourPartial = CreateBehaviour( MonsterBehaviour.BehaviourType.Partial ) as MonsterBehaviourPartial;
		behaviourAvoidInstantDeath = CreateBehaviour( MonsterBehaviour.BehaviourType.AvoidInstantDeath ) as MonsterBehaviourAvoidInstantDeath;
	}

	/// <summary>
	/// 親モンスターのセット
	/// </summary>
	public override bool SetParentMonster( Monster parent, UnityEngine.Transform parentTransform )
	{
		//------------------------------
		// 親子情報のセット
		//------------------------------
		// パーシャル
		if( m_behaviourPartial != null )
		{
			m_behaviourPartial.SetParentMonster( parent );
		}

		//------------------------------
		// AIパラメータのセット		
		//------------------------------
		// 親
		if( m_aiParamParent != null )
		{
			// The parent is written only if FetchAIParam has already found the Parent parameter. A
			// later fetch does not write it again.
			m_aiParamParent.Value = parent.gameObject;
		}

		//------------------------------
		// 死亡時の実行無効化
		//------------------------------
		m_isEnableDeath = false;

		// Marking the instance as a child turns off both Death overloads and lets
		// OnParameterChanged_this react to mode changes. Start sets the flag back to true, so
		// whichever of Start and this method runs last decides it, and ForceDeath also sets it to
		// true.
		return true;
	}

	/// <summary>
	/// Update処理
	/// </summary>
	protected override void Update()
	{
		base.Update();

		// AIパラメータが未取得の場合は取得を実行
		if( m_aiRuntimeController == null )
		{
			// FetchAIParam returns early while the controller is not an EnemyAIController or has
			// no runtime controller, so this retries every frame until one is found.
			FetchAIParam();
		}
	}

	/// <summary>
	/// ダメージ計算
	/// </summary>
	public override int Damage( DamageData damage )
	{
		// Base damage is applied first, and its result is both returned and, in repair mode, added
		// to the running total.
		int			damageValue	= base.Damage( damage );

		// 修復失敗のHP割合が有効かつ修復中モードの場合、修復失敗阻止ダメージの加算
		if( m_aiParamRepairFailHpRate != null && GetParameter<int>( PARAM_KEY_MODE_TYPE ) == (int)ModeType.REPAIR )
		{
			// The total is kept in a monster parameter rather than a field, and it is reset to 0
			// when the mode becomes BROKEN or REPAIR_FAILURE. Example: with MaxHp 5000 and
			// RepairFailHpRate 20, hits of 600 and 400 add up to 1000, and 1000 * 100 / 5000 = 20
			// reaches the rate, so OnFailedRepair is sent.
			int			totalDamage	= GetParameter<int>( PARAM_KEY_REPAIR_DAMAGE );

			// 修復失敗阻止ダメージの保存
			totalDamage	+= damageValue;
			SetParameterInt( PARAM_KEY_REPAIR_DAMAGE, totalDamage );

			// 修復失敗阻止ダメージの判定
			if( totalDamage * 100.0f / MaxHp >= m_aiParamRepairFailHpRate.Value )
			{
				// 破損状態に遷移
				OnMessageTrriger( "OnFailedRepair" );
			}
		}

		return	damageValue;
	}

	/// <summary>
	/// 死亡
	/// </summary>
	public override void Death( int skillId, StageObject attacker )
	{
		// 死亡時実行処理が無効なら抜ける
		if( !m_isEnableDeath )
		{
			// A child instance ignores death here and stays in the scene at any HP until
			// ForceDeath turns death back on.
			return;
		}

		//------------------------------
		// 死亡時処理
		//------------------------------
		// 城破壊エフェクトの停止
		StopEffectBroken();

		base.Death( skillId, attacker );
	}

	/// <summary>
	/// 死亡(スキルなし)
	/// </summary>
	public override void Death()
	{
		// 死亡時実行処理が無効なら抜ける
		if( !m_isEnableDeath )
		{
			// This is the same child guard as in the overload that takes a skill and an attacker.
			return;
		}

		//------------------------------
		// 死亡時処理
		//------------------------------
		// 城破壊エフェクトの停止
		StopEffectBroken();

		base.Death();
	}

	/// <summary>
	/// 強制死亡
	/// </summary>
	public override void ForceDeath( bool canDeath )
	{
		//---------------------
		// 戦闘データセット
		//---------------------
		// HP
		Hp = 0;

		//---------------------
		// 死亡時処理の実行
		//---------------------
		// 死亡時実行処理無効を解除
		m_isEnableDeath	= true;

		// HPが0では即死防止が発動するのでブロック
		SetAvoidInstantDeathTargetHp( 0 );

		// 死亡
		Death();
	}

	/// <summary>
	/// モンスターの誘発ダメージを弾を撃つ処理
	/// </summary>
	protected override void MonsterDropBulletOrdering( object[] args )
	{
		// 優先度付き
		MonsterDropBulletOrderingWithPriority( args );
	}

	/// <summary>
	/// 誘発ダメージの弾を撃つ処理が完了した
	/// </summary>
	protected override void OnMonsterDropBullet( BulletController bc, StageObject target )
	{
		// 対象がnullで無ければエフェクトを再生
		if( target != null )
		{
			// 追加エフェクト再生
			PlayEffect( 16483, target.myTransform, UnityEngine.Vector3.zero );
		}
	}

	// ========================================
	// プライベートメソッド
	// ========================================

	/// <summary>
	/// AIのパラメータ取得
	/// </summary>
	private void FetchAIParam()
	{
		// EnemyAIControllerにキャスト
		EnemyAIController		enemyAICtrl	= this.controller as EnemyAIController;
		if( enemyAICtrl == null )
		{
			return;
		}

		// AI制御取得
		m_aiRuntimeController	= enemyAICtrl.aiRuntimeController;

		//------------------------------
		// AIパラメータ取得
		//------------------------------
		// コントローラが未取得なら抜ける
		if( m_aiRuntimeController == null )
		{
			return;
		}

		// 修復失敗のHP割合(float)
		m_aiParamRepairFailHpRate	= m_aiRuntimeController.controller.GetParameter( "RepairFailHpRate" ) as AISystem.FloatParameter;
		// 単独死亡
		m_aiParamIsSingleDeath	= m_aiRuntimeController.controller.GetParameter( "isSingleDeath" ) as AISystem.BoolParameter;

		//------------------------------
		// 親情報
		//------------------------------
		m_aiParamParent	= m_aiRuntimeController.controller.GetParameter( "Parent" ) as AISystem.GameObjectParameter;
	}

	/// <summary>
	/// 破損中か？
	/// </summary>
	/// <returns>trueなら破損中</returns>
	public bool IsBroken()
	{
		// REPAIR mode pins HP at 1, so this returns true during repair as well as at HP 0.
		return ( Hp <= 1 );
	}

	// ========================================
	// コールバック
	// ========================================

	/// <summary>
	/// パラメータ変更通知
	/// </summary>
	private void OnParameterChanged_this( string key, object value )
	{
		switch( key )
		{
			case PARAM_KEY_MODE_TYPE:
				{
					// Mode changes are acted on only while death is off, that is, on instances
					// that went through SetParentMonster after Start and have not had ForceDeath.
					if( m_isEnableDeath )
					{
						break;
					}
					// The value must be a boxed int. DEFAULT and any unlisted number fall through
					// and do nothing.
					switch( (ModeType)(int)value )
					{
						case ModeType.BROKEN:		// 破損
						// BROKEN and REPAIR_FAILURE share one branch: the broken model is shown,
						// the effect restarts, the HP bar is hidden, the object becomes
						// untargetable, the instant-death guard target and defence key go to 0,
						// and the repair-damage total is cleared.
						case ModeType.REPAIR_FAILURE:
							{
								// マテリアル調整
								ChangeMaterial( true );

								// 破損エフェクト再生
								PlayEffectBroken();
								HideHpBar();
								IsTargetable	= false;	// ターゲットされないように
								SetAvoidInstantDeathTargetHp( 0 );
								SetupDefenceDataParam( 0 );

								// 修復失敗阻止ダメージを０にする
								SetParameterInt( PARAM_KEY_REPAIR_DAMAGE, 0 );
							}
							break;
						case ModeType.REPAIR:		// 修復中
							{
								// HPの設定
								IsTargetable	= true;	// ターゲットされるように
								// The object becomes targetable at HP 1, with the instant-death
								// guard target also at 1 and defence data on key 1. From now on,
								// damage taken adds to the repair-failure total in Damage.
								Hp				= 1;	// HPを1に設定
								SetAvoidInstantDeathTargetHp( 1 );
								SetupDefenceDataParam( 1 );
							}
							break;
						case ModeType.REPAIR_SUCCESS:	// 修復成功
							{
								// 全回復
								Hp				= MaxHp;
								SetAvoidInstantDeathTargetHp( 0 );

								// マテリアル調整
								ChangeMaterial( false );

								// 破損エフェクト停止
								StopEffectBroken();
								SetupDefenceDataParam( 0 );
							}
							break;
					}
				}
				break;
			case PARAM_KEY_NO_DAMAGE:
				{
					// The int is divided by 100, so 150 passes 1.5 to SetNoDamage, while 0 turns
					// no-damage off directly.
					float	no_dmg = (int)value / 100f;
					if( no_dmg != 0f )
					{
						SetNoDamage( no_dmg );
					}
					else
					{
						IsNoDamage		= false;
					}
				}
				break;
		}
	}

	/// <summary>
	/// マテリアルチェンジ
	/// </summary>
	private void ChangeMaterial( bool isBroken )
	{
		// 通常状態のマテリアルチェンジ
		SearchTransform( "body", false ).gameObject.TrySetActive( !isBroken );

		// 破損状態のマテリアルチェンジ
		SearchTransform( "body_break", false ).gameObject.TrySetActive( isBroken );
	}

	/// <summary>
	/// 防御データのIDを設定
	/// </summary>
	private void SetupDefenceDataParam( int id )
	{
		// 現在のキーを設定
		// ※AIParameterは0～9でそれぞれ別データになる
		// ※monsterDataには常に0が設定されているので
		// 　9番からのデータを取って来れるように現在のキーを個体ごとに保持する
		int	currentKey	= id;

		// ParameterID設定
		SetupDefenceDataParam( id, currentKey );

		// 現在のキーを設定
		SetDefenceDataParamCurrentKey( id );
	}

	/// <summary>
	/// 破損エフェクト再生
	/// </summary>
	private void PlayEffectBroken()
	{
		// 重複再生を防ぐ
		StopEffectBroken();
	
		// エフェクト再生
		PlayEffect( Monster.Effect.KingCastleBroken, null, UnityEngine.Vector3.zero );
	}

	/// <summary>
	/// 破損エフェクト停止
	/// </summary>
	private void StopEffectBroken()
	{
		// Shared by PlayEffectBroken, both Death overloads and the REPAIR_SUCCESS branch.
		StopEffect( Monster.Effect.KingCastleBroken );
	}
}
