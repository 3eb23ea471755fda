//--------------------------------------------------------------------------------
// Monster_2142.cs
//--------------------------------------------------------------------------------
using UnityEngine;


/// <summary>
/// 回転するファンネル
/// </summary>
public class Monster_2142 : RotateFunnel
{
	/// <summary>
	/// 回転速度
	/// </summary>
	protected override float GetRotateAngleSpeed
	{
		get { return monsterData.speed; }
	}

	/// <summary>
	/// 初期化
	/// </summary>
	protected override void Awake()
	{
		base.Awake();

		sizeType			= SizeType.Large;
	}

	/// <summary>
	/// ビームを撃つ
	/// </summary>
	public void StartBeam()
	{
		// EnemyAIControllerにキャスト
		AIRuntimeController aiRuntimeController = null;
		EnemyAIController controller = this.controller as EnemyAIController;
		if( controller != null )
		{
			aiRuntimeController = controller.aiRuntimeController;
		}

		// AIControllerが無ければ抜ける
		if( aiRuntimeController == null )
		{
			return;
		}

		// AIパラメータ
		AISystem.BoolParameter param = (AISystem.BoolParameter)aiRuntimeController.controller.GetParameter( "canBeam" );
		if( param == null )
		{
#if UNITY_EDITOR
			Debug.LogWarning( "AIがインスタンス化されてるから、敵設定間違ってるかも、StartBeamはキーは" );
#endif
			return;
		}

		// ビーム発射可
		param.Value = true;
	}

	public override bool SetParentMonster( Monster parent, Transform parentTransform )
	{
		if( parent is Monster_2141 )
		{
			Monster_2141 master	= parent as Monster_2141;
			master.SetFunnel( this );
		}

		return base.SetParentMonster( parent, parentTransform );
	}
}
