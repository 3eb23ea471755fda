/*
 * Runs a middle monster protected by a barrier that counts hits. Start reads barrier life from
 * val1 when appear is 0, otherwise from clusterId, and reads the downtime from val2; ResetGurd
 * then raises the barrier. Damage zeroes hits while the barrier stands unless they would empty it,
 * and EvaluateDamageData subtracts the hits and drops the barrier on a shield break. Update
 * rebuilds the barrier after the downtime, and UpdateGurdEffect swaps the colored effect as life
 * falls. Warp moves the monster in a step move toward the target or in a random direction.
 */
using UnityEngine;

public class Monster_1021 : MiddleMonster
{
	enum GurdStatus
	{
		Green,
		Yellow,
		Red,
		WaitForGurd,
	}
	
	private const float barrierBreakIntervalTime	= 2.0f;
	
	private GurdStatus gurdStatus = GurdStatus.WaitForGurd;
	private AISystem.BoolParameter isBarrierParameter	= null;
	private int barrierLife					= 0;
	private int barrierMaxLife				= 5;
	private float nonBarrierTime					= 0f;
	/// <summary>
	/// Seconds without a barrier before Update rebuilds it; val2 overrides this when positive.
	/// </summary>
	private float nonBarrierMaxTime					= 3f;
	private int yellowGurdTime				= 0;
	private int redGurdTime					= 0;
	/// <summary>
	/// While true, Damage zeroes hits that don't empty barrierLife.
	/// </summary>
	private bool isBarrier					= true;
	
	EffectController gurdEffect	= null;
	Transform gurdTrans			= null;
	AIRuntimeController aiRuntimeController = null;

	//初期化する
	protected override void Awake()
	{
		base.Awake ();
	}
	
	// Use this for initialization
	protected override void Start()
	{
		base.Start ();
		gurdTrans = SearchTransform ("Root");
		if(stageEnemyData.data.appear == 0){
			barrierMaxLife = stageEnemyData.data.val1;
		}
		else{
			barrierMaxLife = stageEnemyData.data.clusterId;
		}
		//val2が秒数
		if(stageEnemyData.data.val2 > 0){
			nonBarrierMaxTime = stageEnemyData.data.val2;
		}
		
		ResetGurd(barrierMaxLife);
		
		EnemyAIController aiController = controller as EnemyAIController;
		if( null != aiController ) {
			aiRuntimeController = aiController.aiRuntimeController;
			if( null != aiRuntimeController ) {
			}
		}
	}
	
	private void ResetGurd(int maxLife) {
		barrierLife = maxLife;
		isBarrier = true;
		nonBarrierTime = 0;
		gurdStatus = GurdStatus.Green;
		// Thresholds for the effect colors: with max 5, yellow applies at life 3 or less and red
		// at 1 or less.
		yellowGurdTime = Mathf.FloorToInt( barrierMaxLife * 0.6f );
		redGurdTime = Mathf.FloorToInt( barrierMaxLife * 0.2f );

		StopEffect( gurdEffect );
		gurdEffect = PlayEffectGurd(Monster.Effect.GreenGuard);
	}
	
	private EffectController PlayEffectGurd( Monster.Effect effect ) {
		return PlayEffectGurd( (int)effect );
	}
	
	private EffectController PlayEffectGurd( int id ) {
		if( false == Singleton<EffectManager>.IsValid() ) {
			return null;
		}
		
		if( null == gurdTrans ) {
			// Falls back to the monster's own transform when Root wasn't found.
			gurdTrans = myTransform;
		}
	
		EffectController controller = Singleton<EffectManager>.I.Create(id, gurdTrans);
		if( null == controller ) {
			return null;
		}
		controller.Parent = gurdTrans;
		controller.LocalPosition = Vector3.zero;
		controller.LocalRotation = Quaternion.identity;
		controller.LocalScale = Vector3.one;
		return controller;
	}

	protected override void Update()
	{
		base.Update();
		
		if( isBarrier == false && IsDead() == false ) {
			nonBarrierTime += Singleton<TimeManager>.I.DeltaTime3D;
			// Rebuilds only after the downtime has strictly passed, and only while alive.
			if(nonBarrierMaxTime < nonBarrierTime){
				ResetGurd(barrierMaxLife);
			}
		}
		
		// Late AI setup: once the runtime appears, the monster is shown, hits are enabled and it
		// idles.
		if( null == aiRuntimeController ) {
			EnemyAIController aiController = controller as EnemyAIController;
			if( null != aiController ) {
				aiRuntimeController = aiController.aiRuntimeController;
				
				if( null != aiRuntimeController ) {
					SetShowRender(true);
					SetHitMode(true);
					Idle(false);
				}
			}
		}
		UpdateGurdEffect();
	}

	
	private void UpdateGurdEffect() {
		if (isBarrier == false || IsDead()) {
			return;
		}
		// One step per frame: green turns yellow, and only a later frame can turn yellow red, so a
		// large drop spreads over two frames.
		if(barrierLife > yellowGurdTime && gurdStatus == GurdStatus.WaitForGurd) {
			gurdStatus = GurdStatus.Green;
			StopEffect( gurdEffect );
			gurdEffect = PlayEffectGurd(1950);
		}
		else if( barrierLife <= yellowGurdTime && gurdStatus == GurdStatus.Green ) {
			gurdStatus = GurdStatus.Yellow;
			StopEffect( gurdEffect );
			gurdEffect = PlayEffectGurd(1951);
		}
		else if( barrierLife <= redGurdTime && gurdStatus == GurdStatus.Yellow ) {
			gurdStatus = GurdStatus.Red;
			StopEffect( gurdEffect );
			gurdEffect = PlayEffectGurd(1952);
		}
	}

	//ダメージを受ける
	public override int Damage( DamageData damage )
	{
		int damageAdjustHitNum = GetDtBarrierAttackNum(damage);
		if( isBarrier && null != damage.Attacker ) {
			// Example: life 2 and a hit count of 3 from GetDtBarrierAttackNum breaks the barrier
			// on the owning instance; otherwise the hit is guarded and deals nothing. Hits without
			// an attacker bypass the barrier.
			if( barrierLife <= damageAdjustHitNum && ( IsOriginal || IsStandalone ) ) {
				//バリアを壊す時はシールドブレイクとヒット数は関係なしに　ダメージで破壊
				damage.IsShieldBreak = true;
			} else {
				damage.DamageValue = 0;
				damage.ElementDamageValue = 0;
				damage.IsGuard = true;
			}
		}
		return base.Damage(damage);
	}

	//ここでダメージ計算後の値が決定
	protected override int EvaluateDamageData( DamageData damage )
	{
		int damageAdjustHitNum = GetDtBarrierAttackNum(damage);
		// Life is clamped at zero, so 2 minus 3 leaves 0.
		barrierLife = barrierLife - damageAdjustHitNum > 0 ? barrierLife - damageAdjustHitNum: 0;
		// Only a shield-break hit takes the barrier down and starts the downtime.
		if( damage.IsShieldBreak ) {
			damage.shieldBreakEffectId = 1869;
			isBarrier = false;
			nonBarrierTime = 0;
			StopEffect( gurdEffect );
			gurdEffect = null;
		}
		return base.EvaluateDamageData(damage);
	}
	
	//ボス２第１形態用のバリア破壊演出再生
	public void BreakGuard(int efId)
	{
		// Drops the barrier and starts the downtime like a shield break, playing the given effect.
		isBarrier = false;
		nonBarrierTime = 0;
		PlayEffect( efId , name, Vector3.zero );
		StopEffect( gurdEffect );
	}
	
	//瞬間移動
	public void Warp( bool isTarget ) {
		MonsterStateWarp state = new MonsterStateWarp(this);
		state.startAnimationName	= "anm_11021006";
		state.endAnimationName		= "anm_11021007";
		state.moveTime				= 2f;
		// Speed is twice the 2-second move time, so 4.
		state.moveSpeed				= state.moveTime * 2f;
		state.stepMove				= true;
		if( isTarget && TargetObject != null ) {
			Vector3 toTarget = TargetObject.myTransform.position - myTransform.position;
			state.moveDirection = toTarget.normalized;
			// Toward the target, x or z is scaled by a random 0 to 1 with even odds: (0.6,0,0.8)
			// with x scaled by 0.5 becomes (0.3,0,0.8). Without a target, the direction is random
			// on the horizontal plane.
			if( Random.Range( 0f, 1f ) >= 0.5f ) {
				state.moveDirection.x *= Random.Range( 0f, 1f );
			} else {
				state.moveDirection.z *= Random.Range( 0f, 1f );
			}
		} else {
			state.moveDirection = Quaternion.AngleAxis( Random.Range( 0f, 360f ) , Vector3.up ) * Vector3.forward;
		}
		// The chosen direction is flattened to the ground plane.
		state.moveDirection.y = 0;
		StateContext.SetState(state);
	}

	public override void OnWarpStartAnimationBegin()
	{
		PlayEffect( Monster.Effect.DarkTeacherWarpStart, name, Vector3.zero );
		base.OnWarpStartAnimationBegin();
		
	}

	//オンデストロイ
	protected override void OnDestroy() {
		// Stops the barrier effect before base teardown.
		StopEffect(gurdEffect);
		base.OnDestroy ();
	}

}
