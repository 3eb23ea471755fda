/// <summary>
/// Binds to a Monster_1074 parent by subscribing to its combination event in SetParentMonster and
/// unsubscribing in OnDestroy. Each event is relayed as the "OnStartCombinationSkill" message
/// trigger, so this child attacks together with its parent.
/// </summary>
public class Monster_1075 : MiddleMonster
{
	Monster_1074 parentMonster;

	// 強制的に表示、非表示処理などを実行するリスト.
	string[] execActionObjectName =
	{
		"SetShowRender", "SetHitMode", "SetTargetable", "EndCatch",
	};

	public override bool SetParentMonster( Monster parent, UnityEngine.Transform parentTransform )
	{
		base.SetParentMonster( parent, parentTransform );

		// The as-cast gives null for any other parent type, so there is no subscription and the
		// method returns false.
		parentMonster = parent as Monster_1074;
		if( parentMonster != null )
		{
			parentMonster.OnStartCombinationSkill += StartCombinationSkill;
		}
		
		return parentMonster != null;
	}

	protected override void OnDestroy()
	{
		if( parentMonster != null )
		{
			// Removing the handler stops the parent from calling back into a destroyed child.
			parentMonster.OnStartCombinationSkill -= StartCombinationSkill;
		}
		base.OnDestroy();
	}

	// 連続式本体の攻撃に応じて一緒に攻撃.
	void StartCombinationSkill( )
	{
		// NOTE: 壊されたらこっちも消えてしまう(終了してるかどうか).
		if (this != null)
		{
			// The guard above relies on Unity's overloaded equality, which treats a destroyed
			// object as null, so a destroyed child that is still subscribed does nothing.
			OnMessageTrriger( "OnStartCombinationSkill" );
		}
	}

	/// <summary>
	/// AIContorllerで参照を取得したくないオブジェクト名リスト(Animationのイベントで実行されるようになるもの).
	/// </summary>
	public override string[] ForceExecActionObjectName()
	{
		return execActionObjectName;
	}

}
