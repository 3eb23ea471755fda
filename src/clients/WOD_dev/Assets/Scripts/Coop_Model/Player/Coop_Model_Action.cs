/*
 * Carries a player's attack action state across the co-op link, extending the character-action
 * packet with values that only players use. Each converter direction first runs the shared helper
 * for the common parameters. It then copies the two rise rates, the charge mode, the funnel-attack
 * flag, the random value and the skill-voice flag. ToState finds the player by dest_object_id and
 * builds PlayerStateAction, while ToPacket resolves the owner back to an id through StageManager.
 */
using UnityEngine;

/// <summary>
/// プレイヤーが攻撃する状態を表現する
/// </summary>
[StatePacketAttribute(typeof(PlayerStateAction), typeof(Coop_Model_PlayerAction.PlayerActionConverter))]
public class Coop_Model_PlayerAction : Coop_Model_CharacterAction
{
    /// <summary>行動開始地点から一定時間で上昇させる上昇率 </summary>
    public float aur;
    /// <summary>行動開始地点から行動終了にかけて上昇させる上昇率 </summary>
    public float caur;
    /// <summary>ファンネル攻撃が有効か否か </summary>
    public bool funnelAttackEnable;

    /// <summary>実行時乱数値</summary>
    public int RandomValue;

    /// <summary>実行時SkillVoice有効フラグ</summary>
    public bool playSkillVoice;

    /// <summary>アクション発動時のチャージ状態</summary>
    public int acm = -1;

    public Coop_Model_PlayerAction()
    {
        packet_type = PACKET_TYPE.PLAYER_ACTION;
    }

    /// <summary>行動開始地点から一定時間で上昇させる上昇率 </summary>
    public float ActionUpRate
    {
        get { return aur; }
        set { aur = value; }
    }

    /// <summary>行動開始地点から行動終了にかけて上昇させる上昇率 </summary>
    public float ActionUpRateToTheEnd
    {
        get { return caur; }
        set { caur = value; }
    }
    /// <summary>アクション発動時のチャージ状態 </summary>
    public int ActionChargeMode
    {
        // acm starts at -1, so a packet that is never filled from a state reports -1 as its charge
        // mode.
        get { return acm; }
        set { acm = value; }
    }
    /// <summary>ファンネル攻撃が有効か否か </summary>
    public bool FunnelAttackEnable
    {
        get { return funnelAttackEnable; }
        set { funnelAttackEnable = value; }
    }


    /// <summary>
    /// パケットからステートへの変換を行う実装クラス
    /// </summary>
    public class PlayerActionConverter : IStatePacketConverter
    {
        /// <summary>
        /// パケットからステートへの変換
        /// </summary>
        /// <param name="packet">パケット</param>
        /// <returns>変換されたステート</returns>
        public IState ToState(Coop_Model_StatePacket packet)
        {
           
            Coop_Model_PlayerAction actionPacket = (Coop_Model_PlayerAction)packet;

            Player player = (Player)Singleton<StageManager>.I.GetStageObject(packet.dest_object_id);
            PlayerStateAction newState = new PlayerStateAction(player);

            // The shared parameters are applied before the player-specific ones. If the helper set
            // any of the properties below, the later assignments here would replace those values.
            SetPacketParamsToState(newState, actionPacket);
            
            newState.ActionUpRate = actionPacket.ActionUpRate;
            newState.ActionUpRateToTheEnd = actionPacket.ActionUpRateToTheEnd;
            newState.ActionChargeMode = actionPacket.ActionChargeMode;
            newState.FunnelAttackEnable = actionPacket.FunnelAttackEnable;
            // The sender's random value is copied into the state unchanged, so both sides hold the
            // same number.
            newState.RandomValue = actionPacket.RandomValue;
            newState.PlaySkillVoice = actionPacket.playSkillVoice;

            return newState;

        }

        /// <summary>
        /// ステートからパケットへの変換
        /// </summary>
        /// <param name="state">ステート</param>
        /// <returns>変換されたパケット</returns>
        public Coop_Model_StatePacket ToPacket(IState state)
        {
            PlayerStateAction action = (PlayerStateAction)state;

            Coop_Model_PlayerAction newPacket = new Coop_Model_PlayerAction();


            // The same split applies in this direction: the helper fills the common action fields,
            // and the lines that follow add the player-only values.
            SetStateParamsToPacket(newPacket, action);
            newPacket.ActionUpRate = action.ActionUpRate;
            newPacket.ActionUpRateToTheEnd = action.ActionUpRateToTheEnd;
            newPacket.ActionChargeMode = action.ActionChargeMode;
            newPacket.FunnelAttackEnable = action.FunnelAttackEnable;
            newPacket.dest_object_id = Singleton<StageManager>.I.GetStageObjectId(action.owner);
            newPacket.RandomValue = action.RandomValue; 
            // RandomValue and playSkillVoice are written after dest_object_id. The order of these
            // assignments does not matter, because each one writes a separate member.
            newPacket.playSkillVoice = action.PlaySkillVoice;
            return newPacket;
        }
    }
}
