/*
 * Holds one unit's limit-break selection state. SetUnit supplies the unit's current and maximum
 * exceed counts. SetCostData builds one selectable entry per exceed cost, each paired with the
 * player's stock of that item. Selections change through AddSelectCount and are summed to check
 * against the maximum. They are finally expanded into the exceed-type array of a
 * DeckExceedSendParam. SetCostData must run before any method that reads the selectable list,
 * because the list is created only there.
 */
using System.Collections.Generic;
using System.Linq;

namespace SoulBoard
{
    public class LimitBreakModel
    {
        public int ExceedMaxCount { get; private set; }
        public int ExceedCount { get; private set; }
        private List<SelectableItemData> m_selectableItemList;
        private readonly List<SkillTreeListModel.ExceedAddParam> m_exceedAddParams = new List<SkillTreeListModel.ExceedAddParam>();
        private string m_unitUcId = null;
        private bool m_canGetRainbowTicket = false;

        //********************************************************************************
        #region common
        //--------------------------------------------------
        
        public List<SkillTreeListModel.ExceedAddParam> ExceedAddParamList
        {
            get
            {
                return m_exceedAddParams;
            }
        }
        
        public void SetExceedAddParams(List<SkillTreeListModel.ExceedAddParam> exceedAddParams)
        {
            // Input that Util.Empty accepts is ignored; otherwise entries are appended, so
            // repeated calls accumulate rather than replace.
            if (Util.Empty(exceedAddParams)) return;
           
            this.m_exceedAddParams.AddRange(exceedAddParams);
        }
        
        public bool CanGetRainbowTicket
        {
            get
            {
                return m_canGetRainbowTicket;
            }
        }
        
        public void SetCanGetRainbowTicket(bool canGet)
        {
            this.m_canGetRainbowTicket = canGet;
        }

        public void SetCostData(List<SkillTreeListModel.ExceedCost> exceeds)
        {
            int length = exceeds.Count;

            // Replaces any earlier list, so previous selection counts are discarded.
            m_selectableItemList = new List<SelectableItemData>(length);

            //--------------------------------------------------
            // create list
            //--------------------------------------------------
            for (int cnt = 0; cnt < length; cnt++)
            {
                SkillTreeListModel.ExceedCost cost = exceeds[cnt]; // 限界突破の素材情報
                ItemModel.Param stockItemModel = Singleton<GlobalDataManager>.I.m_Player.stockItems.Find(item => (item.iId == cost.iId)); // プレイヤーデータに格納されている情報
                // Items the player doesn't hold count as zero stock, which makes CanPlus false for
                // any positive cost.
                int stock = stockItemModel != null ? stockItemModel.num : 0;

                var item = new SelectableItemData(cost, stock);
                m_selectableItemList.Add(item);
            }//for~
        }

        public void SetUnit( UnitModel.Param unit )
        {
            // The ucId is kept for CreateDeckExceedSendParam; both exceed counts are cast to int.
            this.m_unitUcId = unit.ucId;
            ExceedCount = (int)unit.Card.exceedCnt;
            ExceedMaxCount = (int)unit.Card.exceedMaxCnt;
        }

        public void AddSelectCount(int itemId, int diff)
        {
            int count = SelectableItemList.Count;
            for (int i = 0; i < count; ++i)
            {
                SelectableItemData selectableItemData = SelectableItemList[i];
                // Only the first entry with a matching ItemId changes; an unknown id changes
                // nothing, and diff is applied without range checks.
                if (selectableItemData.ItemId != itemId) continue;
                selectableItemData.Add(diff);
                break;
            }
        }

        public SelectableItemData FindSelectableItemData(int itemId)
        {
            // Returns null when no entry has that id.
            return SelectableItemList.FirstOrDefault(d => d.ItemId == itemId);
        }

        public List<SelectableItemData> SelectableItemList
        {
            get { return m_selectableItemList; }
        }
        

        #endregion
        //*********************************************************************************
        #region main logic

        public bool CanLimitBreak()
        {
            // True whenever the current count differs from the maximum, e.g. 3 of 5.
            return ExceedCount != ExceedMaxCount;
        }

        public bool IsSelectMax()
        {
            // Adds applied breaks to pending selections, e.g. ExceedCount 2 with selections
            // totaling 3 against a maximum of 5 gives 5 >= 5, so the selection is full.
            return (ExceedCount + GetTotalSelectCount()) >= ExceedMaxCount;
        }

        public int GetTotalSelectCount()
        {
            int result = 0;
            for (int i = 0, max = m_selectableItemList.Count; i < max; i++)
            {
                result += m_selectableItemList[i].SelectCount;
            }
            return result;
        }

        public DeckExceedSendParam CreateDeckExceedSendParam()
        {
            // Each entry adds its ExceedType once per selected count, in list order, e.g. type 1
            // selected twice and type 3 once yields [1, 1, 3].
            List<int> exceedTypeList = new List<int>(GetTotalSelectCount());
            foreach (SelectableItemData item in SelectableItemList)
            {
                exceedTypeList.AddRange(Enumerable.Repeat(item.ExceedType, item.SelectCount));
            }

            // ucId is whatever SetUnit stored, or null if it was never called.
            DeckExceedSendParam param = new DeckExceedSendParam
            {
                ucId = m_unitUcId,
                exceedTypes = exceedTypeList.ToArray()
            };

            return param;
        }
        #endregion

        //********************************************************************************
        #region -> internal class

        public class SelectableItemData
        {
            /// <summary>
            /// Changed only by Add.
            /// </summary>
            private int m_selectCount;
            private int m_stockNum;
            private SkillTreeListModel.ExceedCost m_exceedCost;

            public SelectableItemData(SkillTreeListModel.ExceedCost exceed, int stock)
            {
                Setup(exceed, stock);
            }

            public int ExceedType
            {
                get { return m_exceedCost.exceedType;}
            }

            public int StockNum
            {
                get { return m_stockNum; }
            }

            public int SelectCount
            {
                get { return m_selectCount; }
            }            

            public int ItemId
            {
                get { return m_exceedCost.iId; }
            }
            
            public string ExpiredAt
            {
                get { return m_exceedCost.timeInfo; }
            }

            public int NeedNum
            {
                get { return m_exceedCost.num; }
            }

            /// <summary>
            /// Replaces cost and stock but keeps the current selection count.
            /// </summary>
            public void Setup(SkillTreeListModel.ExceedCost exceed, int stock)
            {
                m_stockNum = stock;
                m_exceedCost = exceed;
            }

            public bool CanPlus()
            {
                // Allows one more only if stock covers the cost for the new total, e.g. num 3 and
                // stock 6 allows going from 1 to 2 (6 <= 6) but not from 2 to 3 (9 > 6).
                return m_exceedCost.num * (m_selectCount + 1) <= m_stockNum;
            }

            public bool CanMinus()
            {
                return m_selectCount > 0;
            }

            public void Add( int diff )
            {
                m_selectCount += diff;
            }

        }
        #endregion
    }
}
