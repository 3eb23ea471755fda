/*
 * Item window for an item that can be used but not sold. Use asks for confirmation, then sends a
 * use request with the input blocker on. On success it copies the returned status and items into
 * the player data, refreshes the top menu and OnRefresh, and closes after an OK dialog. A
 * not-usable error only informs the user; any other error offers a retry or goes to the Fatal
 * scene.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// キャトラのアイテム(売却できないもの)の使用ウィンドウ
/// </summary>
public class UI_CatoraItemUse : UI_ItemWindowBase
{
    public Action<List<ItemModel.Param>> OnRefresh;

    protected override void OnButton(GameObject buttonObj)
    {
        // Buttons are told apart by GameObject name, and anything other than "Button Use" closes
        // the window.
        switch (buttonObj.name)
        {
            case "Button Use":
                ConfirmToUse();
                break;
            default:
                Close();
                break;
        }
    }

    /// <summary>
    /// 使用確認
    /// </summary>
    private void ConfirmToUse()
    {
        string content = string.Format(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.ITEM_USE_CONFIRM), currentItem.name);
        Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, content, sel =>
        {
            if (sel == Dialog.Result.Yes)
            {
                RequestUseItem();
            }
        });
    }

    /// <summary>
    /// 使用リクエスト
    /// </summary>
    private void RequestUseItem()
    {
        // Unity's overloaded comparison makes this true once the component is destroyed, such as
        // when a retry dialog outlives the window.
        if (this == null) { return; }

        Singleton<UIManager>.I.CommonUI.FrontalCollider = true;

        ItemUseModel.RequestUse request = new ItemUseModel.RequestUse();
        request.iId = currentItem.iId;
        Singleton<NetworkManager>.I.Request<ItemUseModel.RequestUse, ItemUseModel>(ItemUseModel.RequestUse.URL, request, (ret) =>
        {
            Singleton<UIManager>.I.CommonUI.FrontalCollider = false;

            switch (ret.Error)
            {
                case App.Network.Error.None:
                    {
                        // The item name is read before the player's stock items are replaced.
                        string itemName = currentItem.name;
                        PlayerModel.Param player = Singleton<GlobalDataManager>.I.m_Player;
                        // Status and items are replaced with the server's copies rather than
                        // adjusted locally.
                        player.status = ret.result.userStatus;
                        player.stockItems = ret.result.items;
                        if (Singleton<OutGameManager>.IsValid())
                        {
                            Singleton<OutGameManager>.I.Menu.RefreshTopMenu();
                        }
                        if (OnRefresh != null)
                        {
                            OnRefresh(player.stockItems);
                        }

                        string message = string.Format(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.ITEM_USE_START), itemName);
                        Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, message, s => Close());
                        break;
                    }
                case App.Network.Error.ERR_ITEM_NOT_USE:
                    Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, ret.Error, null);
                    break;
                default:
                    // Retry re-enters RequestUseItem with the same currentItem, and refusing moves
                    // to the Fatal scene.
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
        });
    }
}
