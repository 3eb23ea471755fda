/*
 * Carries a monster's circling move between peers as a state packet. ToPacket copies every
 * MoveCirculateParam setting from a MonsterStateMoveCirculate, plus the owner's stage object id,
 * into a new packet. ToState looks the character up by dest_object_id, reuses or adds a
 * MoveCirculateParam component on it, overwrites all its fields and wraps it in a new state.
 */
using UnityEngine;

/// <summary>
/// モンスターのターゲットを軸に回る移動ステートを表現する
/// </summary>
[StatePacketAttribute(typeof(MonsterStateMoveCirculate), typeof(Coop_Model_MonsterMoveCirculate.Converter))]
public class Coop_Model_MonsterMoveCirculate : Coop_Model_StatePacket
{
	public bool isRight;
	public float moveTime;
	public float moveSpeed;
	public float radius;
	public bool isRotationSlerp;
	public Vector3 centerPos;
	public bool isTargetPos;

	public Coop_Model_MonsterMoveCirculate()
	{
		packet_type = PACKET_TYPE.MONSTER_MOVE_CIRCULATE;
	}

	/// <summary>
	/// パケットからステートへの変換を行う実装クラス
	/// </summary>
	public class Converter : IStatePacketConverter
	{
		public IState ToState(Coop_Model_StatePacket packet)
		{
			Coop_Model_MonsterMoveCirculate model = (Coop_Model_MonsterMoveCirculate)packet;
			Character chara = (Character)Singleton<StageManager>.I.GetStageObject(packet.dest_object_id);

			// The param lives as a component on the character's object. Repeated packets therefore
			// reuse one component, and each packet overwrites the previous values instead of
			// adding another component.
			MoveCirculateParam param = chara.gameObject.GetComponent<MoveCirculateParam>();
			if (param == null)
			{
				param = chara.gameObject.AddComponent<MoveCirculateParam>();
			}
			// Owner is set again each time, so a reused component always points at the character
			// just looked up.
			param.Owner = chara;
			param.IsRight = model.isRight;
			param.MoveTime = model.moveTime;
			param.MoveSpeed = model.moveSpeed;
			param.Radius = model.radius;
			param.IsRotationSlerp = model.isRotationSlerp;
			param.CenterPos = model.centerPos;
			param.IsTargetPos = model.isTargetPos;

			return new MonsterStateMoveCirculate(chara, param);
		}

		public Coop_Model_StatePacket ToPacket(IState state)
		{
			MonsterStateMoveCirculate moveState = (MonsterStateMoveCirculate)state;
			MoveCirculateParam param = moveState.Param;
			Coop_Model_MonsterMoveCirculate model = new Coop_Model_MonsterMoveCirculate();
			model.isRight = param.IsRight;
			model.moveTime = param.MoveTime;
			model.moveSpeed = param.MoveSpeed;
			model.radius = param.Radius;
			model.isRotationSlerp = param.IsRotationSlerp;
			model.centerPos = param.CenterPos;
			model.isTargetPos = param.IsTargetPos;
			model.dest_object_id = Singleton<StageManager>.I.GetStageObjectId(moveState.owner);
			return model;
		}
	}
}
