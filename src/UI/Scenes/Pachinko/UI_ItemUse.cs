/*
 * Item-use window built on the shared item window base, with special cases for lucky bags and
 * weapon tickets. Open sets which button label and warning text to show. Pressing Use either hands
 * a lucky bag to the lucky bag result view, or jumps to the Inn for a weapon ticket. Any other
 * item goes through a confirm dialog, an optional overwrite dialog for an active boost, and a
 * network request. A successful request replaces the player's status and stock, notifies
 * OnRefresh, and closes the window after an OK dialog.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

using Message;
using App.Network;

public class UI_ItemUse : UI_ItemWindowBase
{
    public Action<List<ItemModel.Param>> OnRefresh;

    [SerializeField]
    private GameObject m_spriteLabelBlacksmith;

    [SerializeField]
    private UILabel m_warningText;

    [SerializeField]
    private UILabel useWarningLabel;

    [SerializeField]
    private UI_LuckyBagResult luckyBagResultView;

    public override void Open(ItemModel.Param item)
    {
        // メイン処理
        base.Open(item);
        // The base Open must run first, because it sets currentItem and the shared labels.
        InitializeForLuckyBag(item);

        // ボタンの明示制御
        buttonTextSprite.gameObject.SetActive(item.ItemType_ != ItemModel.Param.ItemType.WEAPON_TICKET);
        // Weapon tickets show the blacksmith label instead of the normal button text sprite, and
        // get their own warning message.
        m_spriteLabelBlacksmith.SetActive(item.ItemType_ == ItemModel.Param.ItemType.WEAPON_TICKET);

        // メッセージ取得
        Message.Common_msg warningMessageId = item.ItemType_ == ItemModel.Param.ItemType.WEAPON_TICKET ? Message.Common_msg.ITEM_WEAPON_TICKET : Message.Common_msg.ITEM_USE_WARNING;
        m_warningText.text = Singleton<MessageManager>.I.GetMessage(warningMessageId);

    }

    void OnButton(GameObject buttonObj)
    {
        switch (buttonObj.name)
        {
            case "Button Back":
                Close();
                break;

            case "Button Use":
                // Lucky bags are sent to luckyBagResultView, which receives OnRefresh so the item
                // list can still be updated.
                if (currentItem.cId == LuckyBagResultModel.LuckyBagCId)
                {
                    //ラッキーバック
                    luckyBagResultView.RequestUseItem(currentItem, OnRefresh, OnRefreshForLuckyBag);
                }
                else if (currentItem.ItemType_ == ItemModel.Param.ItemType.WEAPON_TICKET)
                {
                    // 武器チケット
                    // NOTE: 本来はサーバサイドに通信して、使用するだけだが、
                    // 　　　街画面の遷移つなぎ込みを優先する為にクライアント処理で分けるよ！
                    Singleton<GlobalDataManager>.I.isInnWeapon = true;
                    // Weapon tickets send no request here; they set isInnWeapon and change scene
                    // to the Inn.
                    SceneManager.ChangeOutGame(OutGameManager.Scene.Inn);

                }
                else
                {
                    // 使用確認
                    ConfirmToUse();
                }
                break;
        }
    }

    /// <summary>
    /// 使用確認
    /// </summary>
    private void ConfirmToUse()
    {
        // The first dialog confirms use by item name; only Yes continues.
        string content = string.Format(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.ITEM_USE_CONFIRM), currentItem.name);
        Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, content, sel =>
        {
            if (sel != Dialog.Result.Yes) { return; } 
            ConfirmAlreadyBoosted(() => RequestUseItem());
        });

    }
    private bool AlreadyBoosted()
    {
        return Singleton<GlobalDataManager>.I.m_Player.status.boostInfo.ValidateWithDateTime();
    }
    private bool IsOverWriteItemBoost()
    {
		int itemId = currentItem.iId;
        return Singleton<GlobalDataManager>.I.m_Player.status.boostInfo.IsOverwriteItemId(itemId);
    }

    private void ConfirmAlreadyBoosted(System.Action yes)
    {
        string content = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.ITEM_USE_CONFIRM_OTHER);
        // A second confirmation appears only when a boost is already active and this item would
        // overwrite it; otherwise the request runs directly.
        if (AlreadyBoosted() && IsOverWriteItemBoost())
        {
            Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, content, sel =>
            {
                if (sel != Dialog.Result.Yes) { return; }
                yes();
            });
        }
        else
        {
            yes();
        }
    }


    /// <summary>
    /// 使用リクエスト
    /// </summary>
    private void RequestUseItem()
    {
        // A Unity object compares equal to null once destroyed, so a call after the window is
        // gone, such as a retry, does nothing.
        if (this == null) { return; }

        // Blocks input while the request is in flight; the response handler turns it off before
        // checking the result.
        Singleton<UIManager>.I.CommonUI.FrontalCollider = true;

        // request
        ItemUseModel.RequestUse request = new ItemUseModel.RequestUse();
        request.iId = currentItem.iId;
        if (currentItem.HasExpireDate())
        {
            // Items with an expiry send the id of their first date entry.
            request.dateId = currentItem.dateInfoList[0].id;
        }

        Singleton<NetworkManager>.I.Request<ItemUseModel.RequestUse, ItemUseModel>(ItemUseModel.RequestUse.URL, request, (ret) =>
        {
            Singleton<UIManager>.I.CommonUI.FrontalCollider = false;

            switch (ret.Error)
            {
                // 正常終了
                case App.Network.Error.None:
                    {
                        String itemName = currentItem.name;

                        // 再取得のアイテム情報を取得
                        PlayerModel.Param player = Singleton<GlobalDataManager>.I.m_Player;
                        UserStatusModel.Param status = ret.result.userStatus;
                        // The server response replaces the player's status and stock list
                        // wholesale, and mission flags are rebuilt from the new status.
                        player.status = status;
                        player.stockItems = ret.result.items;
                        Singleton<GlobalDataManager>.I.UpdateMissionInformation(new BaseModel.MissionStatus(
                                status.hasTownMission,
                                status.hasTownMissionClear,
                                status.hasTownMissionNew,
                                status.townMissionAccessToken,
                                status.townMissionClearExpire,
                                status.townMissionNewExpire));
                        if (Singleton<OutGameManager>.IsValid())
                        {
                            Singleton<OutGameManager>.I.Menu.RefreshTopMenu();
                        }


                        if (OnRefresh != null)
                        {
                            // Listeners get the new stock list, so the item list can redraw
                            // counts.
                            OnRefresh(Singleton<GlobalDataManager>.I.m_Player.stockItems);
                        }

                        // SE再生
                        if (Singleton<SoundManager>.IsValid())
                        {
                            Singleton<SoundManager>.I.Play(SoundManager.JINGLE.Continue, false);
                        }


                        if (Singleton<UIManager>.IsValid())
                        {
                            string message = string.Format(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.ITEM_USE_START), itemName);
                            // The window closes only after the OK dialog is dismissed, or at once
                            // when no UIManager exists.
                            Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, message, s =>
                            {
                                Close();
                            });
                        }
                        else
                        {
                            Close();
                        }

                        break;
                    }
                // 使用不可
                case App.Network.Error.ERR_ITEM_NOT_USE:
                    {
                        // An item that cannot be used shows the error and keeps the window open.
                        Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, ret.Error, null);
                        break;
                    }
                // その他のエラー
                default:
                    {
                        // For any other error, Yes calls RequestUseItem again from the start, and
                        // No moves to the Fatal scene.
                        Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, ret.Error, sel =>
                        {
                            if (sel == Dialog.Result.Yes)
                            {
                                RequestUseItem();
                            }
                            else
                            {
                                SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
                            }
                        });

                        break;
                    }
            }
        });
    }
    void InitializeForLuckyBag(ItemModel.Param item)
    {
        useWarningLabel.gameObject.SetActive(true);
        // The use warning shows for every item except lucky bags.
        if (item.cId != LuckyBagResultModel.LuckyBagCId) return;
        useWarningLabel.gameObject.SetActive(false);
    }
    void OnRefreshForLuckyBag()
    {
    }
}
