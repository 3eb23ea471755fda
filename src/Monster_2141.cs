//--------------------------------------------------------------------------------
// Monster_2141.cs
//--------------------------------------------------------------------------------
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Monster_2141 : BossMonster
{
	/// <summary>
	/// ファンネルのリスト
	/// </summary>
	private List<Monster_2142> funnelList = new List<Monster_2142>();

	/// <summary>
	/// シールドのリスト
	/// </summary>
	private List<Monster_2147> shieldList = new List<Monster_2147>();

	/// <summary>
	/// 名称で実行できるアクションのオブジェクト名
	/// </summary>
	public override string[] ForceExecActionObjectName()
	{
		return execActionObjectName;
	}

	/// <summary>
	/// ジャンプ中か
	/// </summary>
	private bool isJumping;
	readonly private int[] CatchAttackActionIds = { 7, 8 };
	readonly private int JumpAttackActionId = 6;

	/// <summary>
	/// ステージオブジェクトの名称
	/// </summary>
	private readonly string[] StageOjbNames = new string[] {
		"stage_00", "stage_00", "star", "obj", "planet_00", "Model_Tanuki_A", "Model_Tanuki_B", "Model_Tanuki_C", "Model_Tanuki_D", "parts_01",
		"parts_02", "parts_03", "body_01", "danngo_niku", "daruma_mesh_00", "daruma_mesh_01", "daruma_mesh_02", "rose", "star_mesh_01", "star_mesh_02",
		"star_mesh_03", "star_mesh_04", "star_mesh_05"
	};

	/// <summary>
	/// 対象のマテリアル
	/// </summary>
	private PlacementObjectCustomMaterial field;

	/// <summary>
	/// マテリアルの切り替えパラメータ名
	/// </summary>
	private readonly string MaterialParamName = "_Switcher";

	/// <summary>
	/// マテリアルの色パラメータ名
	/// </summary>
	private readonly string MaterialColorName = "_TintColor";

	/// <summary>
	/// マテリアル変更開始時の色
	/// </summary>
	private readonly Color StartMaterialChangeColor = Color.white;

	/// <summary>
	/// マテリアル変更後の色
	/// </summary>
	private Color materialChangeColor;

	/// <summary>
	/// ファンネルの生成数
	/// </summary>
	private int currentSpawnCount;

	// 現在の回転率
	private float currentAcceleration;

	// 現在の回転モード
	private RotateActionStateBase currentRotateState;

	/// <summary>
	/// 次に生成するファンネルのキー
	/// </summary>
	private int currentFunnelKeyId = 1;

	/// <summary>
	/// ファンネルのクラスタID
	/// </summary>
	private readonly int FunnelClusterId = 1;

	/// <summary>
	/// ファンネルの生成位置
	/// </summary>
	private readonly string[] FunnelRootName = new string[] { "Summon_pos1", "Summon_pos2", "Summon_pos3", "Summon_pos4" };

	// アクションのゲームオブジェクトの名称
	// 名称で検索して特定の行動だけ発動できる
	protected string[] execActionObjectName = new string[] {
			"SpawnFunnel",
			"OnStartBeam",
			"OnStartDecelerationRotate",
			"OnStartConstantRotate",
			"OnStartAccelerationRotate",
			"モンスター召喚",
			"モンスター召喚 Param設定",
			"モンスター召喚 Node設定"
	};


	/// <summary>
	/// 回転アクションの状態
	/// </summary>
	abstract private class RotateActionStateBase
	{
		protected Monster_2141 owner;
		abstract public void Rotation();

		public RotateActionStateBase(Monster_2141 owner)
		{
			this.owner = owner;
		}
	}

	private class AccelerationRotateActionState : RotateActionStateBase
	{
		private float acceleration;

		public AccelerationRotateActionState(Monster_2141 owner, float acceleration) : base(owner)
		{
			this.acceleration = acceleration;
		}

		public override void Rotation()
		{
			owner.currentAcceleration += acceleration * Singleton<TimeManager>.I.DeltaTime3D;
			owner.myTransform.AddEulerAnglesY(owner.currentAcceleration);
		}
	}

	private class ConstantRotateActionState : RotateActionStateBase
	{
		public ConstantRotateActionState(Monster_2141 owner) : base(owner)
		{
		}

		public override void Rotation()
		{
			owner.myTransform.AddEulerAnglesY(owner.currentAcceleration);
		}
	}

	private class DecelerationRotateActionState : RotateActionStateBase
	{
		private float deceleration;

		public DecelerationRotateActionState(Monster_2141 owner, float deceleration) : base(owner)
		{
			this.deceleration = deceleration;
		}

		public override void Rotation()
		{
			if (owner.currentAcceleration <= 0)
			{
				owner.OnEndActionRotate();
			}

			owner.currentAcceleration -= deceleration * Singleton<TimeManager>.I.DeltaTime3D;
			owner.myTransform.AddEulerAnglesY(owner.currentAcceleration);
		}
	}

	/// <summary>
	/// スタート
	/// </summary>
	protected override void Start()
	{
		base.Start();

		SetHitMode( false );
		EnableForceLookTargetOjbect_this( 0f );
		EnableForceCameraInvalidSkillProduction( true );
		controller.targetMode = ControllerBase.TargetMode.OwnerHandling;
		IsNonTarget			= true;
		IsTargetable		= false;

		List<StageObject> stages	= Singleton<StageManager>.I.stageObjects;
		int count	= Util.Size( stages );
		for( int i = 0; i < count; i++ )
		{
			PlacementObjectCustomMaterial obj	= stages[i] as PlacementObjectCustomMaterial;
			if( obj == null )
			{
				continue;
			}
			field		= obj;
			field.SetupTargetMaterial( StageOjbNames );
			field.ChangeMaterialParamater( MaterialParamName, 0f );
			field.ChangeMaterialParamater( MaterialColorName, Color.white );
			break;
		}
		if( field == null )
		{
#if UNITY_EDITOR && DEBUG
			Log.Error( "Error!!, Monster NID:2141, Not Found Stage. Stage Setting Missing. Check Quest DB" );
#endif
		}
	}

	/// <summary>
	/// ファンネルを生成
	/// </summary>
	public void SpawnFunnel()
	{
		if( currentSpawnCount >= FunnelRootName.Length )
		{
			return;
		}
		SpawnEnemy( currentFunnelKeyId, FunnelClusterId, FunnelRootName[currentSpawnCount] );
		currentFunnelKeyId++;
		currentSpawnCount++;
	}

	/// <summary>
	/// 敵を生成
	/// </summary>
	/// <param name="key"></param>
	/// <param name="clusterId"></param>
	/// <param name="root"></param>
	private void SpawnEnemy(int key, int clusterId, string root)
	{
		// 回転を初期化
		Vector3 previousRotation = myTransform.localEulerAngles;
		myTransform.localEulerAngles = Vector3.zero;
		SetupPopEnemyParam(key, clusterId);
		SetPopEnemyParamTransform(key, root);
		PopEnemyWithPopEnemyParam(key);

		// 回転を元に戻す
		myTransform.localEulerAngles = previousRotation;
	}

	/// <summary>
	/// ファンネルをセットする
	/// </summary>
	public void SetFunnel(Monster_2142 funnel)
	{
		int listCount = Util.Size(funnelList);
		if (listCount >= 1)
		{
			funnel.rotateAngle = funnelList[0].rotateAngle;
		}

		funnelList.Add(funnel);
	}

	/// <summary>
	/// ファンネルが死亡する
	/// </summary>
	private void FunnelDeath()
	{
		int funnelListSize = Util.Size(funnelList);
		for (int i = 0; i < funnelListSize; i++)
		{
			funnelList[i].Death();
		}
	}

	/// <summary>
	/// シールドをセット
	/// </summary>
	public void SetShield(Monster_2147 shield)
	{
		shieldList.Add(shield);
	}

	/// <summary>
	/// シールドが死亡
	/// </summary>
	private void ShieldDeath()
	{
		int shieldListSize = Util.Size(shieldList);
		for (int i = 0; i < shieldListSize; i++)
		{
			shieldList[i].Death();
		}
	}

	/// <summary>
	/// ビーム開始（ファンネル）
	/// </summary>
	public void OnStartBeam()
	{
		int count = Util.Size( funnelList );
		for( int i = 0; i < count; ++i )
		{
			funnelList[i].StartBeam();
		}
	}

	/// <summary>
	/// シールド回復処理
	/// </summary>
	public void OnShieldAllRecovery()
	{
		int count = Util.Size( shieldList );
		for( int i = 0; i < count; ++i )
		{
			shieldList[i].RecoveryShield();
		}
	}

	/// <summary>
	/// ステージチェンジ
	/// </summary>
	public void OnChangeStage( object[] args )
	{
		float time						= (float)args[0];
		Vector3 color					= (Vector3)args[1];
		materialChangeColor				= new Color( color.x, color.y, color.z, 1 );
		StartCoroutine( OnUpdateMaterialParam( time, materialChangeColor ) );
	}

	/// <summary>
	/// マテリアルのパラメータを時間経過で変更する
	/// </summary>
	private IEnumerator OnUpdateMaterialParam( float duration, Color targetColor )
	{
		duration						= Mathf.Max( 0.1f, duration );
		float time						= 0;
		float oneTimeValue				= ( 1f / (float)duration );

		while( time <= duration )
		{
			time						+= Singleton<TimeManager>.I.DeltaTime3D;
			float value					= oneTimeValue * time;
			value						= Mathf.Clamp( value, 0, 1f );
			field.ChangeMaterialParamater( MaterialParamName, value );
			Color color					= StartMaterialChangeColor - ( StartMaterialChangeColor - materialChangeColor ) * ( time / duration );
			field.ChangeMaterialParamater( MaterialColorName, color );
			yield return null;
		}
	}

	/// <summary>
	/// 有効なプレイヤーからランダムにターゲットを選び直す
	/// </summary>
	public void RandamReTarget()
	{
		if( !IsOriginal && !IsStandalone )
		{
			return;
		}

		controller.targetMode = ControllerBase.TargetMode.OwnerHandling;

		// プレイヤー
		List<Player> validPlayers	= new List<Player>();
		Player[] players	= Singleton<InGameManager>.I.players;
		for( int i = 0; i < players.Length; ++i )
		{
			if( players[i] == null )
			{
				continue;
			}
			
			bool isValid	= true;
			isValid			&= players[i].gameObject.activeSelf;
			isValid			&= !players[i].IsDead();
			isValid			&= !players[i].IsStealth();
			if( isValid )
			{
				validPlayers.Add( players[i] );
			}
		}
		
		if( validPlayers != null && validPlayers.Count > 0 )
		{
			int index	= UnityEngine.Random.Range( 0, validPlayers.Count );
			this.SetTargetObject( validPlayers[index] );
		}
	}

	/// <summary>
	/// 自己管理のターゲットを返す
	/// </summary>
	public override StageObject GetHandlingTargetObject()
	{
		// 自己管理なのでアクセスされない想定だが
		// 万が一…という事でgetterだけオーバーライド
		return TargetObject;
	}

	/// <summary>
	/// バックアタックは無効
	/// </summary>
	protected override bool BackAttack(Player p, AttackTable.HitData hit)
	{
		return false;
	}

	/// <summary>
	/// ダメージ
	/// </summary>
	public override int Damage(DamageData damage)
	{
		// ジャンプ中は無敵
		if (isJumping)
		{
			return 0;
		}

		return base.Damage(damage);
	}

	/// <summary>
	/// 死亡
	/// </summary>
	public override void Death()
	{
		// 死亡のタイミングで基本の回転してない状態に戻す
		OnEndActionRotate();
		base.Death();

		FunnelDeath();
		ShieldDeath();
	}

	/// <summary>
	/// ダメージを受けられる状態か
	/// </summary>
	protected override bool IsDamageableState(UnityEngine.GameObject hitObj, AttackCollision ac)
	{

		return false;
	}

	/// <summary>
	/// アクション時
	/// </summary>
	public override void OnActionStart(ActionSkillTable.Data skill)
	{
		base.OnActionStart(skill);

		for (int i = 0; i < CatchAttackActionIds.Length; i++)
		{
			if (skill.skillId == GetEnemySkillId(CatchAttackActionIds[i] - 1))
			{
				controller.targetMode = ControllerBase.TargetMode.NearEnemyCheckCatch;
			}
		}
	}

	/// <summary>
	/// スキル終了
	/// </summary>
	public override void OnActionEnd(ActionSkillTable.Data skill)
	{
		base.OnActionEnd(skill);
		controller.targetMode = ControllerBase.TargetMode.OwnerHandling;
	}

	/// <summary>
	/// ジャンプ開始
	/// </summary>
	public void JumpStart()
	{
		isJumping = true;
	}

	/// <summary>
	/// ジャンプ終了
	/// </summary>
	public void JumpEnd()
	{
		isJumping = false;
	}

	/// <summary>
	/// 回転開始
	/// </summary>
	protected override void UpdateRotation()
	{
		if (currentRotateState != null)
		{
			currentRotateState.Rotation();
		}
		else
		{
			base.UpdateRotation();
		}
	}

	/// <summary>
	/// アクション加速回転
	/// </summary>
	public void OnStartAccelerationRotate( float acc )
	{
		currentRotateState = new AccelerationRotateActionState( this, acc );
	}

	/// <summary>
	/// アクション定速回転
	/// </summary>
	public void OnStartConstantRotate()
	{
		currentRotateState = new ConstantRotateActionState( this );
	}

	/// <summary>
	/// アクション減速回転
	/// </summary>
	public void OnStartDecelerationRotate( float dec )
	{
		currentRotateState = new DecelerationRotateActionState( this, dec );
	}

	/// <summary>
	/// アクション回転終了
	/// </summary>
	public void OnEndActionRotate()
	{
		currentRotateState = null;
	}

	public override bool IsMimicry( Character finder )
	{
		if( this.GetParameter<bool>( PARAM_KEY_IS_MIMICRY ) )
		{
			return true;
		}

		return base.IsMimicry( finder );
	}

	public override bool IsStealth()
	{
		if( this.GetParameter<bool>( PARAM_KEY_IS_STEALTH ) )
		{
			return true;
		}

		return base.IsStealth();
	}

	// 擬態・ステルス判定のパラメータキー
	const string PARAM_KEY_IS_MIMICRY		= "ParameterKey_IsMimicry";
	const string PARAM_KEY_IS_STEALTH		= "ParameterKey_IsStealth";
}
