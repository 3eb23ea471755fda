/*
 * Holds the weapon returned by the weapon appearance update; result starts non-null.
 */
using System;
using App.Network;

public class UpdateWeaponAppearanceModel : BaseModel
{
    public static string URL = "ajax/deck/updateweaponappearance";

    public Param result = new Param();

    // リクエストパラメータ
    [Serializable]
    public class Param
    {
        public WeaponModel.Param weapon;
    }
}
