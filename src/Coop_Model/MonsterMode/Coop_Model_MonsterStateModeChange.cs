/*
 * Serializes a monster's behaviour-mode change so that remote clients can rebuild the same
 * MonsterStateModeChange. The packet carries a mode id, a motion name, a rotation and a skill id.
 * ToPacket fills all four from the state, and ToState chooses which Setup overload to call based
 * on whether a skill id was given. In both directions the target monster is found through
 * StageManager using dest_object_id.
 */
using System;
using UnityEngine;

/// <summary>
/// モンスターの行動モード変更用のステートを表現する
/// </summary>
[StatePacketAttribute(typeof(MonsterStateModeChange), typeof(Coop_Model_MonsterStateModeChange.Converter))]
public class Coop_Model_MonsterStateModeChange : Coop_Model_StatePacket
{
    /// <summary>行動モードの種類 </summary>
    public int modeId;
    /// <summary>強制再生したいモーション名 </summary>
    public string actionName;
    /// <summary>モンスターの回転 </summary>
    public float rotation;

    /// <summary>
    /// 使用したスキルのID 強制ID指定ができるように。
    /// -1 なら通常のランダム選出 
    /// </summary>
    public int skillId = -1;

    /// <summary>
    /// 行動モード
    /// </summary>
    public int ModeId
    {
        get { return modeId; }
        set { modeId = value; }
    }

    /// <summary>
    /// モーション名
    /// </summary>
    public string ActionName
    {
        get { return actionName; }
        set { actionName = value; }
    }

    /// <summary>
    /// 回転角度
    /// </summary>
    public float Rotation
    {
        get { return rotation; }
        set { rotation = value; }
    }

    /// <summary>
    /// 使用したスキルのID
    /// </summary>
    public int SkillId
    {
        get { return skillId; }
        set { skillId = value; }
    }

    public Coop_Model_MonsterStateModeChange()
    {
        packet_type = PACKET_TYPE.MONSTER_MODECHANGE;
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
            Coop_Model_MonsterStateModeChange modeChangePacket = (Coop_Model_MonsterStateModeChange)packet;

            Monster monster = (Monster)Singleton<StageManager>.I.GetStageObject(packet.dest_object_id);
            MonsterStateModeChange newState = new MonsterStateModeChange(monster);

            // A skill id of -1 is the field default and means no skill was forced, so the motion
            // name is used instead. For example, SkillId 5 with ModeId 2 calls Setup(2, 5,
            // Rotation) and ignores the packet's ActionName, while SkillId -1 calls Setup(2,
            // ActionName, Rotation).
            if (modeChangePacket.SkillId != -1)
            {
                //スキルIDで指定された時は、行動モードIDも含めて指定する
                newState.Setup(modeChangePacket.ModeId, modeChangePacket.SkillId, modeChangePacket.Rotation);
            }
            else
            {
                //行動モード変更ステートを要求するパケットでしかない
                newState.Setup(modeChangePacket.ModeId, modeChangePacket.ActionName, modeChangePacket.Rotation);
            }

            return newState;
		}

		/// <summary>
		/// ステートからパケットへの変換
		/// </summary>
		/// <param name="state">ステート</param>
		/// <returns>変換されたパケット</returns>
		public Coop_Model_StatePacket ToPacket(IState state)
        {
            MonsterStateModeChange modeChangeState = (MonsterStateModeChange)state;
            
            Coop_Model_MonsterStateModeChange newPacket = new Coop_Model_MonsterStateModeChange();
            newPacket.ModeId = modeChangeState.ModeId();
            newPacket.ActionName = modeChangeState.ActionName();
            newPacket.Rotation = modeChangeState.RotationAngle();
            // SkillId is copied even when it is -1 so that the receiver's ToState can tell the two
            // Setup forms apart. The other three values come from accessor methods on the state,
            // not from properties.
            newPacket.SkillId = modeChangeState.SkillId;
            newPacket.dest_object_id = Singleton<StageManager>.I.GetStageObjectId(modeChangeState.owner);
            return newPacket;
		}
	}
}
