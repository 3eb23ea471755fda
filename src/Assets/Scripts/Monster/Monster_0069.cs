/*
 * Drives a monster that patrols a stage route and hands its route and target data to the AI
 * runtime. Start sets the route id from the spawn data, picks an index-stepping rule and rewinds
 * the route index, then tries to fetch the AI parameters. Route points come from StageManager for
 * routeId. SetNextMoveTarget and SetNextMoveTargetPos read the point at moveTargetIndex, then
 * advance the index through the GetNextTargetIndex delegate chosen by SetupMoveType. Update
 * retries the AI hookup until the runtime exists, and while the TargetCharacter parameter exists
 * it copies the current Character target into it every frame.
 */
using UnityEngine;

/// <summary>
/// 0069：見回りゴーレム
/// </summary>
public class Monster_0069 : LowMonster {

	/// <summary>
	/// When the parameter stored under this key is true, PlayMotionRun plays the real run motion;
	/// otherwise it plays the walk motion.
	/// </summary>
	private const string PARAM_KEY_ENABLE_RUN = "paramKey_EnableRun";			// ActionItem : モンスターパラメータ設定 設定キー

	/// <summary>
	/// Only SetNextMoveTarget sets this; while it is non-null, GetTargetPosition returns its
	/// position instead of the base result.
	/// </summary>
	PlacementObject moveTarget = null;				//	目的地
	/// <summary>
	/// Index of the next route point to read. Each read advances it through GetNextTargetIndex, and
	/// ResetMovePos sets it back to 0.
	/// </summary>
	int moveTargetIndex;						//	目的地配列のindex
	int routeId;								//	ルートID
	PlacementObjComp_Move.MoveType moveType;	//	動作モード
	/// <summary>
	/// Direction for the Repeat rule only: false steps forward through the points, true steps
	/// backward.
	/// </summary>
	bool isRepeatReturn = false;				//	往復を今から戻らなければならないフラグ

	/// <summary>
	/// AIランタイム
	/// </summary>
	AIRuntimeController aiRuntimeController = null;

	/// <summary>
	/// AIパラメータ
	/// </summary>
	AISystem.Vector3Parameter aiParamTargetPos = null;
	/// <summary>
	/// Both parameters stay null until FetchAIParam finds the controller, the runtime and a
	/// parameter of that name.
	/// </summary>
	AISystem.GameObjectParameter aiParamTargetCharacter = null;

	protected override void Start () {
		base.Start();

		Setup();

		FetchAIParam();
	}

	/// <summary>
	/// 初期設定
	/// </summary>
	protected void Setup()
	{
		//	パラメータを反映
		SetupRouteId(stageEnemyData == null ? -1 : stageEnemyData.spawnPointId);
		// The explicit 1 takes the type >= 0 branch, so the stage data's val2 is never consulted
		// from here.
		SetupMoveType(1);
		ResetMovePos();
		UpdateSensorAreaForSneak();
	}

	public override void SetupBehaviour()
	{
		base.SetupBehaviour();

		// 移動速度処理をアタッチ
		behaviourMoveSpeed = this.CreateBehaviour(MonsterBehaviour.BehaviourType.MoveSpeed) as MonsterBehaviourMoveSpeed;
	}

	/// <summary>
	/// 待機位置リセット
	/// </summary>
	private void ResetMovePos()
	{
		moveTargetIndex = 0;
		isRepeatReturn = false;
	}

	protected override void Update () {
		base.Update();

		// Once the runtime is found, FetchAIParam stops being called, so its parameter seeding
		// happens a single time.
		if (aiRuntimeController == null)
		{
			FetchAIParam();
		}

		if (aiParamTargetCharacter != null)
		{
			// The as cast yields null for targets that are not a Character, so those clear the
			// parameter just as having no target does.
			Character target = TargetObject as Character;
			if (target != null)
			{
				aiParamTargetCharacter.Value = target.gameObject;
			}
			else
			{
				aiParamTargetCharacter.Value = null; // 敵未発見の場合は NULL を渡す
			}
		}
	}

	public override void Death()
	{
		SetVisibleSensorArea(false);
		base.Death();
	}

	/// <summary>
	/// 挙動に必要なパラメータをAI側から取得します
	/// </summary>
	private void FetchAIParam()
	{
		// 行動制御部分からdiを行います
		EnemyAIController aiController = this.controller as EnemyAIController;
        
		if (aiController == null)
		{
			return;
		}

		this.aiRuntimeController = aiController.aiRuntimeController;
		// まだ準備が整っていないので、次回のアップデートで試行する
		if (this.aiRuntimeController == null)
		{
			return;
		}
                
		// A missing parameter passes through the cast as null; a parameter of another type would
		// throw InvalidCastException.
		this.aiParamTargetPos = (AISystem.Vector3Parameter)this.aiRuntimeController.controller.GetParameter("MoveTargetPos");
		if (this.aiParamTargetPos != null)
		{
			// Seeds the move target with the current position, so the AI's first destination is
			// where the monster already stands.
			this.aiParamTargetPos.Value = this.myTransform.position;
		}

		this.aiParamTargetCharacter = (AISystem.GameObjectParameter)this.aiRuntimeController.controller.GetParameter("TargetCharacter");
		if (this.aiParamTargetCharacter != null)
		{
			this.aiParamTargetCharacter.Value = null;
		}
	}

	/// <summary>
	/// ルート情報設定
	/// </summary>
	public void SetupRouteId(int id = -1)
	{
		// A negative id falls back to the stage data's val1. Setup passes -1 when stageEnemyData
		// is null, so neither branch runs and routeId keeps its previous value.
		if(id >= 0){
			routeId = id;
		} else if(stageEnemyData != null){
			routeId = stageEnemyData.data.val1;
		}
	}

	/// <summary>
	/// 動作モード設定
	/// </summary>
	public void SetupMoveType(int type = -1)
	{
		if(type >= 0){
			moveType = (PlacementObjComp_Move.MoveType)type;
		} else if(stageEnemyData != null){
			moveType = (PlacementObjComp_Move.MoveType)stageEnemyData.data.val2;
		}
		// Any value outside the three listed modes falls back to the Repeat rule.
		switch(moveType){
			case PlacementObjComp_Move.MoveType.Once:	GetNextTargetIndex = GetNextTargetIndex_Once;	break;
			case PlacementObjComp_Move.MoveType.Repeat:	GetNextTargetIndex = GetNextTargetIndex_Repeat;	break;
			case PlacementObjComp_Move.MoveType.Round:	GetNextTargetIndex = GetNextTargetIndex_Round;	break;
			default:									GetNextTargetIndex = GetNextTargetIndex_Repeat;	break;
		}
	}

	private void SetNextMoveTarget()
	{
		PlacementObject[] aryPoints = StageManager.I.GetRoutesPoints(routeId);
		// When there is no route or the index is past the end, the target and index stay
		// unchanged. The Once rule relies on this to stop at the last point.
		if(aryPoints != null && moveTargetIndex < aryPoints.Length){
			moveTarget = aryPoints[moveTargetIndex];
			moveTargetIndex = GetNextTargetIndex();
		}
	}

	private void SetNextMoveTargetPos()
	{
		PlacementObject[] aryPoints = StageManager.I.GetRoutesPoints(routeId);
		if(aryPoints != null && moveTargetIndex < aryPoints.Length){
			if(this.aiParamTargetPos != null)
			{
				this.aiParamTargetPos.Value = aryPoints[moveTargetIndex].myTransform.position;
			}
			moveTargetIndex = GetNextTargetIndex();
		}
	}

	public override Vector3 GetTargetPosition()
	{
		if(moveTarget != null){
			return moveTarget.myTransform.position;
		} else {
			return base.GetTargetPosition();
		}
	}

	/// <summary>
	/// Returns 0 until SetupMoveType replaces it with one of the rules below.
	/// </summary>
	System.Func< int > GetNextTargetIndex = ()=>{ return 0; };

	private int GetNextTargetIndex_Once()
	{
		// Never wraps. With 3 points the index runs 0, 1, 2, then 3, which fails the bounds check
		// in the callers.
		return moveTargetIndex + 1;
	}

	private int GetNextTargetIndex_Repeat()
	{
		PlacementObject[] aryPoints = StageManager.I.GetRoutesPoints(routeId);
		// With 3 points the index runs 0, 1, 2. From 2, ix becomes 3 > 2, so the direction flips
		// and ix is 1. It then goes 0, and from 0 ix becomes -1, flips again and gives 1. The full
		// order is 0, 1, 2, 1, 0, 1, 2…
		int ix = !isRepeatReturn ? moveTargetIndex + 1 : moveTargetIndex - 1;
		if(ix > aryPoints.Length - 1){
			isRepeatReturn = true;
			ix = aryPoints.Length - 2;
		} else if(ix < 0){
			isRepeatReturn = false;
			ix = 1;
		}
		return ix;
	}

	private int GetNextTargetIndex_Round()
	{
		PlacementObject[] aryPoints = StageManager.I.GetRoutesPoints(routeId);
		// Wraps with modulo. With 3 points, index 2 steps to (2+1) % 3 = 0.
		return (moveTargetIndex + 1) % aryPoints.Length;
	}

	public override void PlayMotionRun()
	{
		// ActionItem:モンスターパラメータ設定で指定されている場合のみ走る
		if (this.GetParameter<bool>(PARAM_KEY_ENABLE_RUN))
		{
			base.PlayMotionRun();
		}
		else
		{
			PlayMotionWalk();
		}
	}

	/// <summary>
	/// センサー色変更
	/// </summary>
	/// <param name="args">Arguments.</param>
	protected void ChangeSensorAreaColor(object[] args)
	{
		// Each argument must be a boxed float; any other boxed type makes the unboxing throw. new
		// Color(r, g, b) gives full alpha.
		float r = (float)args[0];
		float g = (float)args[1];
		float b = (float)args[2];
		SetSensorAreaColor(new Color(r, g, b));
	}
}
