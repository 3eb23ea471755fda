/// <summary>
/// A Monster_2013.SubMonster whose IsMainBody is always false, and whose overrides return stage
/// values relative to its own. The parent values are val1 - 1 and clusterId - 1, and the opposite
/// values are val1 + 1 and clusterId + 1, so a val1 of 11 gives 10 and 12. It names "L_pos" as its
/// parent bone. PlayEffectBroken stops the three broken effects and replays them, passing each
/// offset to PlayEffect and setting it again as LocalPosition on the returned controller.
/// </summary>
public class Monster_2018 : Monster_2013.SubMonster
{
	public override bool IsMainBody
	{
		get
		{
			return false;
		}
	}

	protected override void Awake()
	{
		base.Awake();
	}

	protected override void Start()
	{
		base.Start();
	}

	protected override void Update()
	{
		base.Update();
	}

	protected override void PlayEffectBroken()
	{
		StopEffectBroken();
		EffectController controller = PlayEffect( Monster.Effect.CastlemanBroken1, null,
			new UnityEngine.Vector3( -0.2f, 0.5f, 0.7f ) );
		controller.LocalPosition = new UnityEngine.Vector3( -0.2f, 0.5f, 0.7f );
		controller = PlayEffect( Monster.Effect.CastlemanBroken2, null,
			new UnityEngine.Vector3( -0.6f, 3.9f, 1.3f ) );
		controller.LocalPosition = new UnityEngine.Vector3( -0.6f, 3.9f, 1.3f );
		controller = PlayEffect( Monster.Effect.CastlemanBroken3, null,
			new UnityEngine.Vector3( -0.4f, 0.0f, 0.0f ) );
		controller.LocalPosition = new UnityEngine.Vector3( -0.4f, 0.0f, 0.0f );
	}

	protected override void StopEffectBroken()
	{
		StopEffect( Monster.Effect.CastlemanBroken1 );
		StopEffect( Monster.Effect.CastlemanBroken2 );
		StopEffect( Monster.Effect.CastlemanBroken3 );
	}

	protected override int GetStageDataParentMonsterVal1()
	{
		return stageEnemyData.data.val1 - 1;
	}
	protected override int GetStageDataOppositeMonsterVal1()
	{
		return stageEnemyData.data.val1 + 1;
	}
	protected override int GetStageDataParentMonsterClusterId()
	{
		return stageEnemyData.data.clusterId - 1;
	}
	protected override int GetStageDataOppositeMonsterClusterId()
	{
		return stageEnemyData.data.clusterId + 1;
	}
	protected override string GetParentBoneName()
	{
		return "L_pos";
	}
}
