/*
 * Contract for a receiver that takes a ModelEvent through one Raise method.
 */
namespace EquipmentSet
{
    public interface IModelEventObserver
    {
        void Raise(ModelEvent ev);
    }

}
