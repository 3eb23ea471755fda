/// <summary>
/// ステート ⇔ 同期パケットの変換. StatePacketAttribute で Coop_Model_StatePacket の派生に結びつける.
/// </summary>
public interface IStatePacketConverter
{
    /// <summary>受け取ったパケットから、同じ状態のステートを作る</summary>
    IState ToState(Coop_Model_StatePacket packet);

    /// <summary>ステートから送るパケットを作る</summary>
    Coop_Model_StatePacket ToPacket(IState state);
}
