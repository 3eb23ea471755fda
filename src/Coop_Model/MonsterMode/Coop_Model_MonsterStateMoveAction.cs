/*
 * Syncs a monster's skill-driven movement state over the network using only the skill id and the
 * owner's stage object id. ToPacket reads SkillId from the state and resolves the owner through
 * StageManager. ToState finds the monster by dest_object_id, builds MonsterStateMoveAction and
 * hands the id to Setup.
 */
using System;
using UnityEngine;

/// <summary>
/// モンスターのスキルによる移動をするステートを表現する
/// </summary>
[StatePacketAttribute(typeof(MonsterStateMoveAction), typeof(Coop_Model_MonsterStateMoveAction.Converter))]
public class Coop_Model_MonsterStateMoveAction : Coop_Model_StatePacket
{
    /// <summary>使用したスキルのID </summary>
    public int skillId = -1;

    /// <summary>
    /// 使用したスキルのID
    /// </summary>
    public int SkillId
    {
        get { return skillId; }
        set { skillId = value; }
    }

    public Coop_Model_MonsterStateMoveAction()
    {
        packet_type = PACKET_TYPE.MONSTER_MOVEACTION;
    }

    /// <summary>
    /// パケットからステートへの変換を行う実装クラス
    /// </summary>
    public class Converter : IStatePacketConverter
	{
		/// <summary>
		/// パケットからステートへの変換
		/// </summary>
		/// <param name="packet">パケット</param>
		/// <returns>変換されたステート</returns>
		public IState ToState(Coop_Model_StatePacket packet)
		{
            Coop_Model_MonsterStateMoveAction moveActionPacket = (Coop_Model_MonsterStateMoveAction)packet;

            Monster monster = (Monster)Singleton<StageManager>.I.GetStageObject(packet.dest_object_id);
            MonsterStateMoveAction newState = new MonsterStateMoveAction(monster);

            // Setup is called every time, so a packet whose skillId was never set passes the
            // default -1 through unchanged.
            newState.Setup(moveActionPacket.SkillId);
            return newState;
        }

		/// <summary>
		/// ステートからパケットへの変換
		/// </summary>
		/// <param name="state">ステート</param>
		/// <returns>変換されたパケット</returns>
		public Coop_Model_StatePacket ToPacket(IState state)
		{
            MonsterStateMoveAction moveActionState = (MonsterStateMoveAction)state;

            Coop_Model_MonsterStateMoveAction newPacket = new Coop_Model_MonsterStateMoveAction();
            // Unlike the mode-change packet, this one has no fallback payload; the skill id is the
            // state's only data.
            newPacket.SkillId = moveActionState.SkillId;
            newPacket.dest_object_id = Singleton<StageManager>.I.GetStageObjectId(moveActionState.owner);
            return newPacket;
		}
	}
}
