/*
 * Carries a monster's angry-expression state across the co-op link and rebuilds it on the
 * receiving side. ToPacket reads the duration and motion name from the state and uses StageManager
 * to turn the owner object into a stage object id. ToState does the reverse: it looks the monster
 * up by dest_object_id, constructs MonsterStateAngryExpression and passes both values to Setup.
 * Both directions depend on the StageManager singleton to map between objects and ids.
 */
using System;


/// <summary>
/// モンスター怒り表情ステートを表現する
/// </summary>
[StatePacketAttribute(typeof(MonsterStateAngryExpression),       typeof(Coop_Model_MonsterStateAngryExpression.Converter))]
public class Coop_Model_MonsterStateAngryExpression : Coop_Model_StatePacket
{
    /// <summary>怒り表情を続ける時間  </summary>
    public float angryTime;
    /// <summary>発動モーションの名前</summary>
    public string actionName;


    public Coop_Model_MonsterStateAngryExpression()
    {
        // The packet type is set in the constructor, so every instance carries the
        // angry-expression type, including the one built in ToPacket.
        packet_type = PACKET_TYPE.MONSTER_ANGRYEXPRESSION;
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
            // This is a direct cast, so it throws if the converter is handed a packet of a
            // different class.
            Coop_Model_MonsterStateAngryExpression angryExpressionPacket = (Coop_Model_MonsterStateAngryExpression)packet;

            Monster monster = (Monster)Singleton<StageManager>.I.GetStageObject(packet.dest_object_id);
            MonsterStateAngryExpression newState = new MonsterStateAngryExpression(monster);

            //怒り表情ステートのパラメータをセットアップします。
            newState.Setup(angryExpressionPacket.angryTime, angryExpressionPacket.actionName);
            return newState;

        }

		/// <summary>
		/// ステートからパケットへの変換
		/// </summary>
		/// <param name="state">ステート</param>
		/// <returns>変換されたパケット</returns>
		public Coop_Model_StatePacket ToPacket(IState state)
		{
            MonsterStateAngryExpression angryExpressionState = (MonsterStateAngryExpression)state;

            Coop_Model_MonsterStateAngryExpression newPacket = new Coop_Model_MonsterStateAngryExpression();
            newPacket.angryTime = angryExpressionState.AngryTime;
            newPacket.actionName = angryExpressionState.ActionName;
            newPacket.dest_object_id = Singleton<StageManager>.I.GetStageObjectId(angryExpressionState.owner);

            return newPacket;
		}
	}

}
