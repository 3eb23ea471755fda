/*
 * Generic observer whose T must derive from ObservableModelBase<T>; OnChange receives that model.
 */
namespace EquipmentSet
{
    public interface IModelObserver<T>
        where T : ObservableModelBase<T>
    {
        void OnChange(T target);
    }
}
