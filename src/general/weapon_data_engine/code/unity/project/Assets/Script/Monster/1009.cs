/*
 * Controls a monster that lays a sticky damage area, flees from its target and keeps a flee flag
 * set for a fixed time. Update binds the AI's IsEscaped flag once it is available and clears it
 * again 3 seconds after it becomes true. Animation events create the area (CreateSlowArea), start
 * its damage loop (ApplyWebDamage) and destroy it (DestroySlowArea). OnActionEnd also erases the
 * area, and the WebDamage coroutine stops once EAngleArea is null. Escape picks a goal with
 * getEscapePosition and moves there using path finding.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;


public class Monster_1009 : MiddleMonster {

	/// <summary>
	/// Seconds the IsEscaped flag stays set before Update clears it.
	/// </summary>
	private const float	EscapeTime = 3.0f;

	/// <summary>
	/// Current sticky area; null means there is no area, which also ends the WebDamage loop.
	/// </summary>
	private AngleArea EAngleArea;
	private EnemyAIController enemyAIController;
	private AISystem.BoolParameter isEscapedAIParameter;
	private float escapeTimer;
	// ダメージを受けた敵のリスト
	private List<Character> DamagedCharacters = new List<Character>();

	protected override void	Awake()
	{
		base.Awake();

		this.RotateSpeed		= 3.0f;
	}

	protected override void	Start()
	{
		base.Start();

		this.enemyAIController = this.controller as EnemyAIController;

	}

	protected override void	Update()
	{
		base.Update();

		// Retries on each frame until both the controller and the IsEscaped parameter are found,
		// then starts with the flag and the timer cleared.
		if ( null == this.enemyAIController || null == this.isEscapedAIParameter ) {
			this.enemyAIController = this.controller as EnemyAIController;
			if ( null != this.enemyAIController && null != this.enemyAIController.aiRuntimeController ) {
				this.isEscapedAIParameter = (AISystem.BoolParameter)this.enemyAIController.aiRuntimeController.controller.GetParameter( "IsEscaped" );
				this.escapeTimer	= 0.0f;
				this.isEscapedAIParameter.Value = false;
				if( this.IsAlive() == true )this.Idle(false);

			}
		}

		// 逃げ判定
		if ( null != this.isEscapedAIParameter
			&& this.isEscapedAIParameter.Value
			&& this.escapeTimer < EscapeTime ) {
			// Counts 3D delta time only while the flag is set; at 0.02 seconds per frame, the flag
			// clears after 150 frames.
			this.escapeTimer	+= TimeManager.I.DeltaTime3D;

			// 逃げる時間が終わったら初期化
			if ( this.escapeTimer >= EscapeTime ) {
				this.escapeTimer = 0.0f;
				this.isEscapedAIParameter.Value = false;
				if( this.IsAlive() == true )this.Idle(false);
			} 
		}
		
	}

	protected override void	SetupShadow()
	{
		// Shadow bones are collected once, and later calls reuse the list.
		if ( this.shadows.Count == 0 ) {
			// 本体側の影になるべく近い位置
			string[]	shadowParts	=
				new string[]{
					"Head",
					"Hip",
					"tail3",
					"Hand_L",
					"Hand_R1",
					"Needle",
					"ForeArm2_L",
					"ForeArm2_R1",
					"ForeArm3_L",
					"ForeArm3_R1"
				};
			
			SearchShadows( shadowParts, this.myTransform, ref this.shadows );
		}
		
		base.SetupShadow( 0.75f, false, false );
	}

	// 粘着エリア生成
	public void CreateSlowArea(object[] args){
		DamagedCharacters.Clear();	// ダメージを受けた敵のリストを初期化
		// Event arguments are size adjust, radius and angle, in that order.
		float adjust_size = (float)args[0];
		float radius = (float)args[1];
		float angle = (float)args[2];
		this.EAngleArea = this.CreateAngleArea( adjust_size ,radius, angle , Color.white);
	}

	// 粘着エリアダメージ判定
	public void ApplyWebDamage(object[] args){
		float attackDuration = (float)args[0];
		float collisionInterval = (float)args[1];
		// attackDuration matters only the first time the AttackCollision is created on the area.
		StartCoroutine( this.WebDamage( attackDuration ,collisionInterval) );
	}

	// 粘着エリア破棄
	public void DestroySlowArea(){
		if ( null != this.EAngleArea ) Destroy( this.EAngleArea.gameObject );
		this.EAngleArea = null;
	}

	private IEnumerator WebDamage(float attackDuration, float collisionInterval){
		// Each pass waits half an interval, checks, waits the other half and restarts, so with an
		// interval of 1.0 the checks fall at 0.5, 1.5 and 2.5 seconds and so on.
		yield return new WaitForSeconds( collisionInterval * 0.5f );
		if (this.EAngleArea != null) {
			// The character list excludes the owner, and stage objects are filtered to other
			// teams.
			List<Character>	chars = this.EAngleArea.GetCharactersInside( ( StageObject owner, StageObject chara ) => owner.gameObject != chara.gameObject );
			List<StageObject>	objs = this.EAngleArea.GetStageObjectsInside( this.EAngleArea.FilterOtherTeamId );
			AttackCollision ac = this.EAngleArea.GetComponent<AttackCollision>();
			// The AttackCollision is added to the area once and reused by later passes.
			if( ac == null ){
				ac = this.EAngleArea.gameObject.AddComponent<AttackCollision>();
				ac.SetupAttacker(this);
				ac.attack.IsFlying = true;
				ac.SetCollisionData( attackDuration , this.AttackValue , this.Hit );
			}
			// When there is a current attack, the hit data follows its first hit entry.
			if( currentAttack != null ) ac.hit = currentAttack.hitDatas[0];
			foreach ( Character chara in chars ) {
				if (!DamagedCharacters.Contains(chara))
				{
					DamagedCharacters.Add(chara);
					chara.BeHurt( chara.GetWeakPointTransform( this ).gameObject , ac );
				}
			}
			// Stage objects, unlike characters, are not tracked and take damage on every pass.
			foreach ( StageObject obj in objs ) {
				DamageData	damageData	= ac.CreateDamageData( obj.defence );
				obj.Damage( damageData );
			}
			yield return new WaitForSeconds( collisionInterval * 0.5f );
			// A new coroutine continues the loop, and the loop ends when EAngleArea is null at the
			// check.
			StartCoroutine( this.WebDamage( attackDuration, collisionInterval ) );
		}
	}

	public override float	GetRunSpeed()
	{
		// For example, a coefficient of 1.25 gives a run speed of 6.0.
		return	4.8f * this.MoveSpeedCoefficient;
	}

	public void	Escape()
	{
		// With no target there is nothing to flee from, so the monster idles.
		if ( null == this.TargetObject ) {
			this.Idle( false );
			return;
		}
		CharacterStateMoveToPos setState = new CharacterStateMoveToPos( this );
		//逃げる位置決め
		setState.goalPosition	= this.getEscapePosition();
		setState.IsForcedRun	= true;
		setState.IsUsePathFinding	= true;
		this.StateContext.SetState( setState );
	}

	//インチキみたいな複雑な関数。
	//たとえば壁が一面だけに設置された場所でこのモンスターが出たなとき、
	//1回の回転リトライで一番遠い位置＋少しだけ近づいた位置くらいが決まる
	private Vector3	getEscapePosition()
	{
		// Rotates in 30-degree steps about Y, which gives 12 rays at 0 to 330 degrees.
		Quaternion rot = Quaternion.Euler( 0, 30.0f, 0 );

		//一番遠い位置を格納する変数
		float	MaxRange		= 0;
		// 30度刻みで360度まで調べる
		float	Angle		= 0;
		// ベクトルの一時格納
		Vector3	vec		= this.myTransform.forward;
		//モンスターの命令でその後動くことになる位置
		Vector3	moveLength	= Vector3.zero;

		while ( Angle < 360.0f ) {
			Ray	ray = new Ray( this.myTransform.position , vec );
			RaycastHit	rayHit = new RaycastHit();
			// The first direction with no hit within 15 units wins at once as a 15-unit move,
			// since forward and its rotations are unit vectors.
			if ( !Physics.Raycast( ray , out rayHit , 15.0f ) ) {
				moveLength	= vec * 15;//, スピード全開で逃げるよ。
				break;
			}

			Vector3 lengthVec = rayHit.point - this.myTransform.position;
			//一番遠い位置ならデプス格納
			if ( MaxRange < lengthVec.sqrMagnitude ){
				MaxRange	= lengthVec.sqrMagnitude;
				moveLength	= lengthVec;
			}

			vec	= rot * vec;
			Angle += 30.0f;
		}

		//調べた中での最大値なので、それよりちょっと手前を命令位置にしちゃう。
		float	coefficient = Random.Range( 0.3f , 0.8f );

		// Scaling x and z by 0.3 to 0.8 and y by zero gives a flat goal short of the wall, so 10
		// units becomes 3 to 8 units.
		moveLength.Scale( new Vector3( coefficient , 0 , coefficient ) );

		return	myTransform.position + moveLength;
	}

	public void	LookToTarget()
	{
		if ( null == this.TargetObject ) {
			return;
		}

		// ターゲットの方向を向かなかいと近づかないので向く
		Vector3	direction	= this.TargetObject.myTransform.position - this.myTransform.position;
		CharacterStateRotate setState = new CharacterStateRotate( this );
		// A margin of 10 lets the rotation stop once it is close enough to the target direction.
		setState.TargetRotate		= Util.LookRotation( direction );
		setState.IsStopWhenLookToTarget	= true;
		setState.Margin				= 10.0f;
		this.StateContext.SetState( setState );
	}

	public override void	OnActionEnd( ActionSkillTable.Data skill )
	{
		base.OnActionEnd( skill );

		if ( null != this.EAngleArea ) {
			// Erases the area at once, and nulling the field also stops WebDamage at its next
			// check.
			this.EraseAngleArea( this.EAngleArea , 0.0f );
			this.EAngleArea = null;
		}
	}

}
