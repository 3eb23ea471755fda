namespace SoulBoard
{
    //! @brief 限界突破ビューが通知するイベントの引数です。
    public interface ILimitBreakViewEventArg
    {
    }
}
