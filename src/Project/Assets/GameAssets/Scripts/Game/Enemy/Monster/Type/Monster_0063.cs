/*
 * A stationary catcher that cannot move, turn, be pushed, be knocked back or be attracted. After
 * its action ends, Update releases a held character whose HP reaches 0 and counts down a 60 second
 * lifetime. It zeroes its own HP when nothing is held, or, under AI type DependOwner, when the
 * parent monster is dead.
 */
using UnityEngine;

/// <summary>
/// ボム花火
/// </summary>
public class Monster_0063 : LowMonster
{
	private enum AiType
	{
		DependOwner = 0,
	}
	/// <summary>
	/// Set true on the first action end; the lifetime and death checks do nothing before that.
	/// </summary>
	private bool isAppealActionEnd = false;
	Monster parentMonster = null;
	private float lifeTime = 60f;

	public override bool IsAttractEnabled
	{
		get
		{
			return ( false );
		}
	}

	protected override void Awake()
	{
		base.Awake();
		CreateTelepoCollision();
	}

	protected override void Start()
	{
		base.Start();

		RotateSpeed = 0f;
	}

	/// <summary>
	/// 押されるか
	/// </summary>
	public override bool IsEnablePush()
	{
		return ( false );
	}

	protected override bool IsKnockBackMove()
	{
		return false;
	}

	public override float GetWalkSpeed()
	{
		return ( 0.0f );
	}

	public override float GetRunSpeed()
	{
		return ( 0.0f );
	}

	/// <summary>
	/// 親のモンスタをセットする
	/// </summary>
	public override bool SetParentMonster( Monster parent, Transform parentTransform )
	{
		parentMonster = parent;
		return base.SetParentMonster( parent, parentTransform );
	}

	protected override void Update()
	{
		base.Update();
		UpdateCatch();
		UpdateLifeTime();
		CheckDeath();
	}

	public override void OnActionEnd( ActionSkillTable.Data skill )
	{
		base.OnActionEnd( skill );
		isAppealActionEnd = true;
	}

	/// <summary>
	/// Empty, so base release handling at action end is skipped; the hold ends through UpdateCatch
	/// or UpdateLifeTime instead.
	/// </summary>
	protected override void OnActionEndRelease( ActionSkillTable.Data skill )
	{
	}

	/// <summary>
	/// 拘束中のパラメータを取得する
	/// </summary>
	protected CatchParam GetCatchParam()
	{
		//１引数用処理
		if( catchParams.Count <= 0 ) {
			return ( null );
		}
		// Only the first catch parameter, and in UpdateCatch only its first character, are
		// considered.
		var param = catchParams[0];
		if( param == null || param.Characters.Count == 0 ) {
			return ( null );
		}
		return ( param );
	}

	/// <summary>
	/// 拘束の管理を行う
	/// </summary>
	protected virtual void UpdateCatch()
	{
		var catchParam = GetCatchParam();
		if( catchParam == null ) {
			return;
		}
		var character = catchParam.Characters[0];
		if( character != null && character.Hp <= 0 ) {
			catchParam.ReleaseAll();
		}
	}

	private void UpdateLifeTime()
	{
		//攻撃後のみ有効
		if( isAppealActionEnd == false ) {
			return;
		}

		// Example: 60 seconds after the action ends the hold is released, and CheckDeath then
		// finds nobody held and sets HP to 0.
		lifeTime -= Singleton<TimeManager>.I.DeltaTime3D;
		if( lifeTime < 0.0f ) {
			var catchParam = GetCatchParam();
			if( catchParam == null ) {
				return;
			}
			catchParam.ReleaseAll();
		}
	}

	private void SetLifeTimer( float time )
	{
		lifeTime = time;
	}

	private void CheckDeath()
	{
		//攻撃実行中は親関係無し
		if( isAppealActionEnd == false ) {
			return;
		}

		//親が死んだら起爆
		if( MonsterAi == (int)AiType.DependOwner ) {
			//nullの時は状態を作らないためこれで対応
			if( parentMonster != null && parentMonster.Hp <= 0 ) {
				Hp = 0;
			}
		}
		//拘束失敗したら起爆
		if( catchParams.Count <= 0 || catchParams[0].Characters.Count == 0 ) {
			Hp = 0;
		}
	}
}
