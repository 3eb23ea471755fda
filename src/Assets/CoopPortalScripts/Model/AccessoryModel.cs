/*
 * Wraps the player's stocked accessory data in one model per accessory and keeps that list in step
 * with the global player data. AccessoryModelList.Refresh rebuilds the list from the stock. It
 * reuses existing models matched by UaId, so those objects survive and only their data is
 * replaced. Lookups by one id or by an array of ids read the current list.
 */
using System;
using System.Linq;
using System.Collections.Generic;

namespace CoopPortal
{
    /// <summary>
    /// アクセサリーデータ
    /// </summary>
    public class AccessoryModel : ModelBase
    {
        // ==============================================================
        // ▽ 初期化
        // ==============================================================

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="owner"></param>
        /// <param name="param"></param>
        public AccessoryModel(ModelManager owner, global::AccessoryModel.Param param) : base(owner)
        {
            m_Param = param;
        }

        // ==============================================================
        // ▽ プロパティ
        // ==============================================================

        /// <summary>
        /// 内部データ
        /// </summary>
        public global::AccessoryModel.Param Param
        {
            get { return m_Param; }
        }

        public void UpdateParam(global::AccessoryModel.Param param)
        {
            // Swaps the wrapped data in place, so any object holding this model sees the new
            // values after a refresh.
            m_Param = param;
        }
        // ==============================================================
        // ▽ 変数
        // ==============================================================

        global::AccessoryModel.Param m_Param = null;
    }

    /// <summary>
    /// アクセサリーリスト
    /// </summary>
    public class AccessoryModelList : List<AccessoryModel>
    {
        private ModelManager m_Manager = null;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="modelManager"></param>
        public AccessoryModelList(ModelManager modelManager)
        {
            m_Manager = modelManager;
            Refresh();
        }

        /// <summary>
        /// リフレッシュ
        /// </summary>
        public void Refresh()
        {
            // The new list is built separately and swapped in at the end, so GetAccessory still
            // searches the old list while matching.
            List<AccessoryModel> addNewAccessoryModel = new List<AccessoryModel>();

            List<global::AccessoryModel.Param> accessories = Singleton<GlobalDataManager>.I.m_Player.stockAccessories;
            for (int i = 0; i < accessories.Count; ++i)
            {
                global::AccessoryModel.Param param = accessories[i];
                AccessoryModel findAccessoryModel = GetAccessory(param.UaId);
                if (findAccessoryModel != null)
                {
                    findAccessoryModel.UpdateParam(param);
                    addNewAccessoryModel.Add(findAccessoryModel);
                }
                else
                {
                    addNewAccessoryModel.Add(new AccessoryModel(m_Manager, param));

                }
            }

            // Accessories no longer in the stock are dropped, and the new order follows the stock
            // list.
            Clear();
            AddRange(addNewAccessoryModel);
        }

        //アクセサリーリストのリフレッシュが必要にどうか
        public bool IsNeedRefresh()
        {
            // Only counts are compared, so a stock whose contents changed but whose size stayed
            // the same returns false.
            int count = Singleton<GlobalDataManager>.I.m_Player.stockAccessories.Count;
            return !(Count == count);
        }

        /// <summary>
        /// アクセサリーの取得
        /// </summary>
        /// <param name="uaid"></param>
        /// <returns></returns>
        public AccessoryModel GetAccessory(ulong uaid)
        {
            // Linear search that returns the first match, or null.
            AccessoryModel model = this
                .Where(a => a.Param.UaId == uaid)
                .FirstOrDefault()
                ;

            return model;
        }

		/// <summary>
		/// guidからglobalのアクセサリーのリスト取得
		/// </summary>
		public List<global::AccessoryModel.Param> GetGlobalAccessoryModels(string[] uaids)
		{
            // Keeps accessories whose uaId appears in uaids, in list order. Ids with no matching
            // accessory add nothing.
            var accessoryList = this.Where(a => System.Array.Find(uaids, id => id == a.Param.uaId) != null);
            var globalAccList = accessoryList.Select(a => a.Param);
            return globalAccList.ToList();
        }
    }
}
