/*
 * Callbacks for the equipment-set flow: an equipment set loading, an ex-board closing with its
 * close type and slot, and weapon or accessory change clicks.
 */
namespace EquipmentSet
{
    public interface IManagerObserver
    {
        void OnLoadEquipmentSet(UnitModel.Param unit);
        void OnExBoardClose(UI_ExBoard.CloseType closeType, int slot, ExBoardModel.Param exBoard,ExBoardTreeListModel.Board board);
        void OnClickWeaponChange();
        void OnClickAccessoryChange(int index);
    }
}
