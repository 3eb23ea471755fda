/*
 * Holds one stocked weapon's parameter record for the coop portal. The owning list swaps that
 * record through UpdateParam, so the same model object survives refreshes.
 */
using UnityEngine;

using static Refer;

namespace CoopPortal
{
    /// <summary>
    /// 武器モデル
    /// </summary>
    public class WeaponModel : ModelBase
    {
        private global::WeaponModel.Param m_Param;

        public WeaponModel(ModelManager owner, global::WeaponModel.Param param)
            : base(owner)
        {
            m_Param = param;
        }

        //武器パラメータ
        public global::WeaponModel.Param Param
        {
            get { return m_Param; }
        }

        //武器の種類
        public WeaponType WeaponType
        {
            get { return m_Param.WeaponType; }
        }

        //アップデート
        public void UpdateParam(global::WeaponModel.Param param)
        {
            m_Param = param;
        }
    }
}
