/*
 * Ties a LimitBreakModel to its screen and item views. SetModel and CreateLimitBreakView must run
 * before Setup, which uses both without null checks. Setup loads the unit and costs into the
 * model, builds stars, labels and one item view per selectable item, syncs the selection display
 * and opens the view. Views report back through Raise: item plus and minus presses change the
 * model's selection counts, confirm asks Yes/No and sends the exceed request, and cancel closes
 * the screen. A successful response goes to the success callback together with the exceed count
 * taken before sending.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace SoulBoard
{
    //! @brief 限界突破画面の操作です。モデルとビューをつなぎ、突破を送信します。
    public class LimitBreakController : ILimitBreakController, ILimitBreakViewEventListener
    {
        private LimitBreakModel m_model;
        private LimitBreakView m_view;
        /// <summary>
        /// Optional; when null, UpdateSelect skips the parameter preview.
        /// </summary>
        private UI_UnitEnhanceTreeMenuWindowBase m_parameterWindow;
        /// <summary>
        /// Filled by Setup, refreshed on every UpdateSelect, emptied by Destroy.
        /// </summary>
        private readonly List<LimitBreakItemView> m_itemViews = new List<LimitBreakItemView>();
        private Action m_onCancel;
        private Action<DeckExceedModel, int> m_onSucceedLimitBreak;

        public void SetModel(LimitBreakModel model)
        {
            m_model = model;
        }

        public void CreateLimitBreakView(Transform parent)
        {
            m_view = LimitBreakView.Create(parent);
            m_view.Bind(this);
            // The lambda reads m_onCancel when the view fires, so a callback set after this call
            // still runs.
            m_view.OnCancel = () =>
            {
                Util.SafeInvoke(m_onCancel);
            };
        }

        public void SetParameterWindow(UI_UnitEnhanceTreeMenuWindowBase window)
        {
            m_parameterWindow = window;
        }

        public void SetOnCancelCallback(Action onCancel)
        {
            m_onCancel = onCancel;
        }

        public void SetOnSucceedLimitBreakCallback(Action<DeckExceedModel, int> onSucceed)
        {
            m_onSucceedLimitBreak = onSucceed;
        }

        public void Setup(UnitModel.Param unit, List<SkillTreeListModel.ExceedCost> exceedCosts)
        {
            m_model.SetUnit(unit);
            m_model.SetCostData(exceedCosts);

            m_view.CreateStars(m_model.ExceedCount, m_model.ExceedMaxCount);
            m_view.UpdateLimitBreakLabel(m_model.ExceedCount);
            // One of four warnings, chosen by advanced job state and by whether a rainbow ticket
            // can be obtained.
            m_view.SetLimitBreakWarningString(GetWarningString(unit.Card.IsAdvancedJob));

            // At the cap no item views are built, so nothing can be selected.
            if (m_model.CanLimitBreak())
            {
                m_view.ApplyDefaultStyle();
                foreach (LimitBreakModel.SelectableItemData data in m_model.SelectableItemList)
                {
                    LimitBreakItemView item = LimitBreakItemView.Create(m_view.ListRoot);
                    item.Setup(data);
                    item.Bind(this);
                    m_itemViews.Add(item);
                }
            }
            else
            {
                m_view.ApplyMaxStyle();
            }
            // Runs before Open so the OK button, reserved stars and preview already match the
            // model's selection.
            UpdateSelect();
            m_view.Open();
        }

        private string GetWarningString(bool isAdvancedJob)
        {
            Message.Common_msg msg;
            if (isAdvancedJob)
            {
                msg = m_model.CanGetRainbowTicket ? Message.Common_msg.WARNING_EXCEED_AFTER_CC : Message.Common_msg.WARNING_EXCEED_AFTER_CC_NO_TICKET;
            }
            else
            {
                msg = m_model.CanGetRainbowTicket ? Message.Common_msg.WARNING_EXCEED_BEFORE_CC : Message.Common_msg.WARNING_EXCEED_BEFORE_CC_NO_TICKET;
            }
            return Singleton<MessageManager>.I.GetMessage(msg);
        }

        // 選択数の表示、星の予約表示、パラメータのプレビューを更新
        private void UpdateSelect()
        {
            int selectCount = m_model.GetTotalSelectCount();
            bool isSelectMax = m_model.IsSelectMax();
            foreach (LimitBreakItemView item in m_itemViews)
            {
                // Plus is allowed on any item only while the total is below the maximum; each item
                // still applies its own limits.
                item.Refresh(!isSelectMax);
            }
            m_view.SetOKButtonEnabled(selectCount > 0);
            if (m_model.CanLimitBreak())
            {
                m_view.ReserveLimitBreakStep(m_model.ExceedCount, selectCount);
            }
            if (m_parameterWindow != null)
            {
                if (selectCount > 0)
                {
                    // For example, ExceedCount 2 with 1 item selected previews the parameters at
                    // 3.
                    m_parameterWindow.PreviewOn(m_model.ExceedCount + selectCount, m_model.ExceedAddParamList);
                }
                else
                {
                    m_parameterWindow.PreviewOff();
                }
            }
        }

        public void Raise(ILimitBreakViewEventArg arg)
        {
            // Item events are checked first; Diff is +1 or -1 from the item's buttons, applied to
            // the model and then redrawn.
            var itemArg = arg as LimitBreakItemView.EventArg;
            if (itemArg != null)
            {
                m_model.AddSelectCount(itemArg.ItemId, itemArg.Diff);
                UpdateSelect();
                return;
            }

            var viewArg = arg as LimitBreakView.EventArg;
            if (viewArg == null)
            {
                return;
            }
            switch (viewArg.Type)
            {
                case LimitBreakView.EventArg.EventType.CONFIRM_LIMIT_BREAK:
                    // The send parameters are built from the model only after Yes, so they reflect
                    // the final selection.
                    Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, Singleton<MessageManager>.I.GetMessage(Message.Common_msg.CONFIRM_EXCEED), (sel) =>
                    {
                        if (sel == Dialog.Result.Yes)
                        {
                            RequestLimitBreak(m_model.CreateDeckExceedSendParam());
                        }
                    });
                    break;
                case LimitBreakView.EventArg.EventType.CANCEL:
                    Close();
                    break;
            }
        }

        // 限界突破を送信
        private void RequestLimitBreak(DeckExceedSendParam param)
        {
            // Captured before sending so the success callback receives the count as it was before
            // this break.
            int beforeExceedCount = m_model.ExceedCount;
            // Blocks input while the request is pending; only the success path clears it, and an
            // error keeps it set through the retry dialog.
            Singleton<UIManager>.I.CommonUI.FrontalCollider = true;
            Singleton<NetworkManager>.I.Request<DeckExceedSendParam, DeckExceedModel>(DeckExceedModel.URL, param, ret =>
            {
                if (ret.Error != App.Network.Error.None)
                {
                    Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, ret.Error, (sel) =>
                    {
                        if (sel == Dialog.Result.Yes)
                        {
                            // Yes resends the same parameters; No leaves for the fatal scene.
                            RequestLimitBreak(param);
                        }
                        else
                        {
                            SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
                        }
                    });
                    return;
                }

                Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
                if (m_onSucceedLimitBreak != null)
                {
                    m_onSucceedLimitBreak(ret, beforeExceedCount);
                }
            }, string.Empty);
        }

        public void Close()
        {
            if (m_view != null)
            {
                // Close only hides the screen through the view; Destroy removes the view object
                // and forgets the item views.
                m_view.Close();
            }
        }

        public void Destroy()
        {
            if (m_view != null)
            {
                UnityEngine.Object.Destroy(m_view.gameObject);
                m_view = null;
            }
            m_itemViews.Clear();
        }
    }
}
