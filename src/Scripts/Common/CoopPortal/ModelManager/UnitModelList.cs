/*
 * Keeps one UnitModel per unit of the player's current deck, in deck order, and reuses existing
 * models across refreshes. Refresh matches each deck entry by UcId against the current list. A
 * match has its parameters updated and a miss gets a new model, and the whole list is then
 * replaced. The deck's units list object is remembered, and IsNeedRefresh reports true once the
 * current deck holds a different list object.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace CoopPortal
{
    public class UnitModelList : List<UnitModel>
    {
        private ModelManager m_Manager;

        /// <summary>
        /// A reference to, not a copy of, the deck's units list seen at the last Refresh; it is
        /// only ever compared by identity.
        /// </summary>
        private List<global::UnitModel.Param> m_globalUnitListReference;

        //コンストラクタ
        public UnitModelList(ModelManager modelManager)
        {
            m_Manager = modelManager;
            Refresh();
        }

        //ユニットリスト更新
        public void Refresh()
        {
            var currentUnitList = new List<UnitModel>();

            var currentUnitParamList = Singleton<GlobalDataManager>.I.m_Player.CurrentDeck.units;

            //現在の編成にある艦を取得
            for (int i = 0; i < currentUnitParamList.Count; i++)
            {
                var param = currentUnitParamList[i];
                // The lookup runs against the old contents, since the list is cleared only after
                // the loop; units no longer in the deck are dropped at that point.
                var unit = GetUnit(param.UcId);
                if (unit != null)
                {
                    unit.UpdateParam(param);
                    currentUnitList.Add(unit);
                }
                else
                {
                    currentUnitList.Add(new UnitModel(m_Manager, param));
                }

            }

            Clear();
            AddRange(currentUnitList);
            m_globalUnitListReference = currentUnitParamList;
        }

        /// <summary>
        /// 指定したユニットを更新
        /// </summary>
        public void RefreshUnit(UInt64 ucId)
        {
            var unitModel = GetUnit(ucId);
            if (unitModel == null)
            {
                // Units that have no model yet are ignored here; only Refresh adds them.
                return;
            }
            //パラメータ取得
            var param = Singleton<GlobalDataManager>
                .I.m_Player.CurrentDeck.units.Find(u => u.UcId == ucId);
            if (param == null)
            {
                return;
            }
            //更新
            unitModel.UpdateParam(param);
        }


        //再更新
        public bool IsNeedRefresh()
        {
            // Identity check only: edits inside the same list object go unnoticed, while a
            // replaced list or a different current deck triggers a refresh.
            return !object.ReferenceEquals(m_globalUnitListReference, Singleton<GlobalDataManager>.I.m_Player.CurrentDeck.units);
        }

        //保有するユニットのパラメータリスト
        public List<global::UnitModel.Param> ParamList
        {
            get { return this.Select(u => u.Param).ToList(); }
        }

        //ユニットを取得
        public UnitModel GetUnit(UInt64 ucid)
        {
            // Linear search that returns null when no unit has this UcId, and the first match if
            // several do.
            return this.Where(u => u.Param.UcId == ucid).FirstOrDefault();
        }
    }
}
