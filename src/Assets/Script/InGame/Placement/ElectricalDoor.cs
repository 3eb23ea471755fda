// ----------------------------------------------
// @file:   ElectricalDoor.cs
// @brief:  以前の動的なObstacleでは遠回りしかできなかったので
//          ということでひっそり密かに消えていた鉄格子と、遊泳中の謎竜、 岩を壊す少年
//          をこのデバフ付きの扉をつくることで延命措置
//          鉄格子はクエストf06-49 などで使用されている
// @date:   2014/06/27
// ----------------------------------------------

using UnityEngine;

/// <summary>
/// 密かに消えていた 電気ダメージ付きオブジェクトを生かす
/// </summary>
public class ElectricalDoor : Door
{
	/// <summary>
	/// Animator states played directly: Active when the door closes, InActive when it opens.
	/// </summary>
	static readonly int ACTIVE_HASH = Animator.StringToHash("Active");
	static readonly int IN_ACTIVE_HASH = Animator.StringToHash("InActive");

	Animator m_animator;

	InGameManager.Door m_doorData;

	/// <summary>
	/// Builds a box-shaped attack on the Hit child from the generate data's atk and atkId, so
	/// baseData must already be set. m_animator is assigned before base.Start because that may call
	/// Open for a door that starts open.
	/// </summary>
	protected override void Start() {
		m_animator = this.GetComponent<Animator>();

		var obj = transform.FindChild("Hit").gameObject;
		var collider = obj.GetComponent<BoxCollider>();
		var attack = obj.AddComponent<AttackCollision>();

		m_doorData = baseData as InGameManager.Door;

		attack.SetCollisionData(
			float.PositiveInfinity, //takingTime
			collider.center,    //center
			collider.size,    //size
			m_doorData.generateData.atk,//attack
			100	//hit_id persistent
		);

		attack.SetupAttacker(this);
		attack.attack.IsSurehit = true;
		attack.hit = AttackTable.Datas[m_doorData.generateData.atkId].hitDatas[0];

		base.Start();
	}

	/// <summary>
	/// Plays InActive even on a mirror, where base.Open then returns, and always passes false, so
	/// no dialog or sound comes with the change.
	/// </summary>
	public override void Open(bool withMessage)
	{
		if (m_animator != null)
		{
			m_animator.Play(IN_ACTIVE_HASH);
		}
		
		base.Open (false);

	}
	/// <summary>
	/// Plays Active, then closes without a message.
	/// </summary>
	public override void Close(bool withMessage)
	{
		if (m_animator != null)
		{
			m_animator.Play(ACTIVE_HASH);
		}
		
		base.Close (false);
	}

	/// <summary>
	/// Coop Event Handler
	/// </summary>
	/// <param name="model">Model.</param>
	public override bool HandleCoopEvent (Coop_Model_Base model)
	{
		// Packets bypass Open and Close, so the animator state is played here before the received
		// state is set.
		switch (model.packet_type) {
		case PACKET_TYPE.DOOR_OPEN: {
				//OPEN処理 ドアを開けた報告を受ける
				if (m_animator != null)
				{
					m_animator.Play(IN_ACTIVE_HASH);
				}
				Coop_Model_DoorOpen parsed = model as Coop_Model_DoorOpen;
				//Open後の位置にする エフェクトは出さない
				IState state = parsed.ToState ();
				StateContext.SetState (state, false);
			}
			break;
		case PACKET_TYPE.DOOR_CLOSE:
		{
			//CLOSE処理 ドアを閉じた報告を受ける
			if (m_animator != null)
			{
				m_animator.Play(ACTIVE_HASH);
			}
			Coop_Model_DoorClose parsed = model as Coop_Model_DoorClose;
			//Close後の位置にすぐに動かす エフェクトは出さない
			IState state = parsed.ToState ();
			StateContext.SetState (state, false);
		}
			break;
			
		default:
			return base.HandleCoopEvent (model);
		}
		
		//ハンドルしたらここにくる
		return true;
	}
}
