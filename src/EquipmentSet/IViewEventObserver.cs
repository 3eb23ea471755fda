/*
 * Contract for a receiver that takes any IViewEvent through one Raise method.
 */
namespace EquipmentSet
{
    public interface IViewEventObserver
    {
        void Raise(IViewEvent ev);
    }
}
