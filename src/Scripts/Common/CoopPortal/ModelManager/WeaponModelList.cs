/*
 * Mirrors the player's stocked weapons as WeaponModel objects. When Refresh rebuilds the list,
 * each UwId already present keeps its model and new ones get a fresh model. Staleness is judged by
 * count alone. Helpers look up a weapon by id, list the parameters of one type with that type's
 * default optionally first, and build a default-weapon model.
 */
using System;
using System.Linq;
using System.Collections.Generic;

using static Refer;

namespace CoopPortal
{
    /// <summary>
    /// 武器モデルを保有するリストクラス
    /// </summary>
    public class WeaponModelList : List<WeaponModel>
    {
        private ModelManager m_Manager;

        //コンストラクタ
        public WeaponModelList(ModelManager modelManager)
        {
            m_Manager = modelManager;
            Refresh();
        }

        /// <summary>
        /// リストを更新.
        /// </summary>
        public void Refresh()
        {
            var newList = new List<WeaponModel>();

            var paramList = Singleton<GlobalDataManager>.I.m_Player.stockWeapons;
            for (int i = 0; i < paramList.Count; i++)
            {
                var param = paramList[i];

                //現在のリストの中から同じuwidを探し、更新する。
                var targetItem = GetWeapon(param.UwId);
                // The lookup runs against the old contents; weapons gone from stock are dropped
                // when the list is cleared below.
                if (targetItem != null)
                {
                    //生成済みのモデルならパラメータだけ更新
                    targetItem.UpdateParam(param);
                    newList.Add(targetItem);
                }
                else
                {
                    //新規に武装を追加する場合はモデルを生成
                    newList.Add(new WeaponModel(m_Manager, param));
                }

            }

            Clear();
            AddRange(newList);
        }

        //リストを更新すべきかどうか
        public bool IsNeedRefresh()
        {
            int stockCount = Singleton<GlobalDataManager>.I.m_Player.stockWeapons.Count;
            // Only counts are compared, so replacing one weapon with another or changing a
            // weapon's parameters leaves this false; RefreshAllData rebuilds the list in those
            // cases.
            return !(this.Count == stockCount);
        }

        /// <summary>
        /// 武器を取得
        /// </summary>
        public WeaponModel GetWeapon(UInt64 uwid)
        {

            return this.Where(w => w.Param.UwId == uwid).FirstOrDefault();
        }

        /// <summary>
        /// 指定した種類の武器を取得
        /// </summary>
        public List<global::WeaponModel.Param> GetParamListFromType(WeaponType type, bool isInDefault)
        {
            var resultList = this.Where(w => w.WeaponType == type).Select(w => w.Param).ToList();
            var defaultWeapon = global::WeaponModel.GetDefaultWeapon(type);

            if (isInDefault && defaultWeapon != null)
            {
                // Example: with two stocked swords and isInDefault true, the result is the default
                // sword followed by the two stocked ones; a null default is left out.
                resultList.Insert(0, defaultWeapon);
            }

            return resultList;
        }

        //デフォルトの武器を取得
        public WeaponModel GetDefaultWeapon(WeaponType type)
        {
            // Creates a new model on every call and does not add it to this list.
            return new WeaponModel(m_Manager, global::WeaponModel.GetDefaultWeapon(type));
        }
    }
}
