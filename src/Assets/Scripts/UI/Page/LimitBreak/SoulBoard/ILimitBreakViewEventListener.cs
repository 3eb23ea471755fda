/*
 * Single callback through which limit break views pass events to their listener.
 */
namespace SoulBoard
{
    //! @brief 限界突破ビューのイベントを受け取る側です。
    public interface ILimitBreakViewEventListener
    {
        void Raise( ILimitBreakViewEventArg arg );
    }
}
