/*
 * Holds which equipment type to edit and, for accessories, an index.
 */
using UnityEngine;
using App;

public class ShowEquipmentEditConfig
{
    public enum EquipmentType
    {
        WEAPON = 0,
        ACCESSORY = 1,
    }

    public EquipmentType equipmentType;//編集するアイテムのタイプ
    public int accessoryIndex;//Attack,Led,Metal,Disguise,Wind,Explosion,Aqua
}
