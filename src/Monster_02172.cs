using System.Linq;
using UnityEngine;

/// <summary>
/// 攻撃担当（本体）
/// </summary>
public class Monster_2172 : ObjectMonster {
	#region Properties

	/// <summary>
	/// AIDefence Action 前に実行するActionObjectの名前配列
	/// </summary>
	private static readonly string[] execActionObjectName = new string[] {
		"SetTargetable",
		"SetHitMode",
		"SetNodeActive",
		"Visible",
		"SetupRotateSpeed",
		"Setup"
	};

	/// <summary>
	/// AIDefence Action 前に実行するActionObjectの名前配列を取得します。
	/// </summary>
	/// <returns></returns>
	public override string[] ForceExecActionObjectName()
	{
		return execActionObjectName;
	}
	#endregion //Properties

	#region MemberField

	/// <summary>
	/// 部分破壊、保護の振る舞い
	/// </summary>
	protected MonsterBehaviourPartial m_behaviourPartial;

	#endregion MemberField

	#region OverrideProtecteMethod

	/// <summary>
	/// パラメータ関連が有効になっているかの判定
	/// </summary>
	protected override bool IsEnableStatus {
		get { return true; }
	}

	/// <summary>
	/// 本体かどうか
	/// </summary>
	public override bool IsMainBody {
		get { return true; }
	}

	/// <summary>
	/// パーツのBackAttack: 無効
	/// </summary>
	protected override bool BackAttack(Player p, AttackTable.HitData hit)
	{
		// Back attacks never count against this body.
		return false;
	}

	protected override void Awake()
	{
		// Set after base.Awake so the Large size overrides whatever base assigns.
		base.Awake();

		// サイズをボスに
		sizeType = SizeType.Large;
	}

	/// <summary>
	/// 初期化
	/// </summary>
	protected override void Start()
	{
		base.Start();

		// 設定
		Setup();
	}
	#endregion //OverrideProtecteMethod

	#region OverrideMethod

	/// <summary>
	/// 行動パターンの作成
	/// </summary>
	public override void SetupBehaviour()
	{
		base.SetupBehaviour();

		// 行動挙動の作成
		m_behaviourPartial = CreateBehaviour(MonsterBehaviour.BehaviourType.Partial) as MonsterBehaviourPartial;
	}

	/// <summary>
	/// 親モンスターをセット
	/// </summary>
	public override bool SetParentMonster(Monster parent, Transform parentTransform)
	{
		// ビヘイビアのパーツモンスター制御用
		if (m_behaviourPartial != null)
		{
			m_behaviourPartial.SetParentMonster(parent);
		}
		// Always returns true, even when no partial behaviour exists. parentTransform is ignored.
		return true;
	}
	#endregion //OverrideMethod

	#region PrivateMethod

	/// <summary>
	/// 設定
	/// StageEnemyDataにより初期化
	/// </summary>
	private void Setup()
	{
		// 親のクラスタIDが同じであれば設定する
		Monster_2169 parent =
			CharacterManager.I.GetEnemiesFromGroup(-1).
			FindAll(c => c.stageEnemyData.data.clusterId == stageEnemyData.data.clusterId).
			OfType<Monster_2169>().FirstOrDefault();

		// The parent is the first Monster_2169 from group -1 with the same clusterId. If none is
		// found, no parent is set.
		if (parent != null) {
			SetParentMonster(parent, null);
		}
	}
	#endregion //PrivateMethod
}
