/*
 * One selectable item row in the limit break list. Create instantiates it from a Resources prefab.
 * Setup stores the item data, fills the need, stock and time labels and starts an async image
 * load. Refresh redraws the count and button states. Plus and Minus presses raise an EventArg with
 * the item id and a Diff of +1 or -1 through RaiseEvent; the listener updates the model and then
 * calls Refresh on every row.
 */
using UnityEngine;

namespace SoulBoard
{
    //! @brief 限界突破に使うアイテム1つ分の選択ビューです。
    public class LimitBreakItemView : LimitBreakViewBase
    {
        [SerializeField]
        UITexture m_textureItem;
        [SerializeField]
        UILabel m_labelNeedNum;
        [SerializeField]
        UILabel m_labelStockNum;
        [SerializeField]
        UILabel m_labelSelectCount;
        [SerializeField]
        UILabel m_labelTimeInfo;
        [SerializeField]
        UIButton m_buttonPlus;
        [SerializeField]
        UIButton m_buttonMinus;

        /// <summary>
        /// Set by Setup; Refresh and OnButton both read it, so Setup must run first.
        /// </summary>
        LimitBreakModel.SelectableItemData m_data;

        public class EventArg : ILimitBreakViewEventArg
        {
            public int ItemId;
            public int Diff;    //選択数の増減
        }

        public static LimitBreakItemView Create(Transform parent)
        {
            var obj = Instantiate(Resources.Load("UI/Prefabs/SoulBoard/LimitBreakItemView")) as GameObject;
            obj.transform.SetParent(parent, false);
            obj.transform.localScale = Vector3.one;
            return obj.GetComponent<LimitBreakItemView>();
        }

        public void Setup(LimitBreakModel.SelectableItemData data)
        {
            m_data = data;
            // Hidden until the image arrives; the callback's null check skips the texture if this
            // view was destroyed before the load finished.
            m_textureItem.gameObject.SetActive(false);
            Singleton<ResourceManager>.I.LoadAsyncRequest(ItemModel.GetImagePath(data.ItemId), this, (asset) =>
            {
                if (m_textureItem == null) return;
                m_textureItem.mainTexture = asset.asset as Texture2D;
                m_textureItem.gameObject.SetActive(true);
            });
            m_labelNeedNum.text = string.Format(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.INN_EXCEED_RUNE_REQ_NUM), data.NeedNum);
            m_labelStockNum.text = string.Format(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.INN_EXCEED_RUNE_HOLD_NUM), data.StockNum);
            m_labelTimeInfo.text = data.ExpiredAt;
            Refresh(true);
        }

        //! @brief 選択数とボタンの状態を更新します。canPlusMore が false なら増やせません。
        public void Refresh(bool canPlusMore)
        {
            m_labelSelectCount.text = m_data.SelectCount.ToString();
            // Plus needs both the list-wide allowance and the item's own CanPlus; Minus depends
            // only on the item.
            m_buttonPlus.isEnabled = canPlusMore && m_data.CanPlus();
            m_buttonMinus.isEnabled = m_data.CanMinus();
        }

        void OnButton(GameObject buttonObj)
        {
            // The arg is built for any button, but only ButtonPlus and ButtonMinus raise it.
            var arg = new EventArg();
            arg.ItemId = m_data.ItemId;
            switch (buttonObj.name)
            {
                case "ButtonPlus":
                    arg.Diff = 1;
                    RaiseEvent(arg);
                    break;
                case "ButtonMinus":
                    arg.Diff = -1;
                    RaiseEvent(arg);
                    break;
            }
        }
    }
}
