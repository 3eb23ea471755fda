/*
 * Uses a lucky bag on the server and shows what came out: its name, its rank and, for cards or
 * texture-type items, an image loaded asynchronously. After a successful request it lowers the
 * local stock of the bag by one and hands the stock list to the caller's refresh callback. It then
 * opens the view with a jingle. The close button hides the view and runs the stored close callback
 * once. Images are loaded with this component as owner and unloaded when it is destroyed.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// ラッキーバッグを使って、出てきたアイテムを表示する
/// </summary>
public class UI_LuckyBagResult : MonoBehaviour
{
    [SerializeField]
    private GameObject root;

    [SerializeField]
    private UILabel nameLabel;

    [SerializeField]
    private UILabel rankLabel;

    [SerializeField]
    private UITexture itemTexture;

    private Action onClose;

    /// <summary>
    /// ラッキーバッグ使用リクエスト. 結果を表示し、所持アイテムを更新して onRefresh に渡す
    /// </summary>
    public void RequestUseItem(ItemModel.Param item, Action<List<ItemModel.Param>> onRefresh, Action onClose)
    {
        // onClose is stored up front so the close button can reach it, and a retry stores it
        // again.
        this.onClose = onClose;
        Singleton<UIManager>.I.CommonUI.FrontalCollider = true;

        LuckyBagResultModel.RequestUse request = new LuckyBagResultModel.RequestUse();
        request.iId = item.iId;
        Singleton<NetworkManager>.I.Request<LuckyBagResultModel.RequestUse, LuckyBagResultModel>(LuckyBagResultModel.URL, request, (ret) =>
        {
            Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
            // The blocker is released before the destroyed check, so input is not left blocked
            // when the view is already gone.
            if (this == null) { return; }

            if (ret.Error != App.Network.Error.None)
            {
                Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, ret.Error, sel =>
                {
                    if (sel == Dialog.Result.Yes)
                    {
                        RequestUseItem(item, onRefresh, onClose);
                    }
                    else
                    {
                        SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
                    }
                });
                return;
            }

            // 使った分を所持数から減らす
            List<ItemModel.Param> stockItems = Singleton<GlobalDataManager>.I.m_Player.stockItems;
            // Only the local copy is changed, by exactly one and never below zero; a bag absent
            // from the stock is left alone.
            ItemModel.Param stock = stockItems.Find(i => i.iId == item.iId);
            if (stock != null && stock.num > 0)
            {
                stock.num--;
            }
            if (onRefresh != null)
            {
                onRefresh(stockItems);
            }

            Show(ret.result);
        });
    }

    private void Show(LuckyBagResultModel.Param result)
    {
        gameObject.SetActive(true);
        root.SetActive(true);
        nameLabel.text = result.name;
        rankLabel.text = result.rank.ToString();

        itemTexture.gameObject.SetActive(false);
        // An image is loaded only for cards, or for items whose sell view type is Texture, and
        // only when a resource path exists. The texture stays hidden until the load succeeds.
        bool isTexture = result.ItemType_ == LuckyBagResultModel.Param.ItemType.Card
            || (result.ItemType_ == LuckyBagResultModel.Param.ItemType.Item && result.ItemSellViewType_ == LuckyBagResultModel.Param.ItemSellViewType.Texture);
        string path = LuckyBagResultModel.GetResourcePath(result);
        if (isTexture && !string.IsNullOrEmpty(path))
        {
            Singleton<ResourceManager>.I.LoadAsyncRequest(path, this, (AssetModel asset) =>
            {
                // The load finishes later, so itemTexture is checked again before use.
                if (itemTexture != null && asset.asset != null)
                {
                    itemTexture.mainTexture = asset.asset as Texture;
                    itemTexture.gameObject.SetActive(true);
                }
            });
        }

        Singleton<SoundManager>.I.Play(SoundManager.JINGLE.Continue, false);
    }

    private void OnButton(GameObject buttonObj)
    {
        root.SetActive(false);
        gameObject.SetActive(false);

        // The callback is cleared before it runs, so a second press or a re-entrant call cannot
        // run it twice.
        Action callback = onClose;
        onClose = null;
        if (callback != null)
        {
            callback();
        }
    }

    private void OnDestroy()
    {
        if (Singleton<ResourceManager>.IsValid())
        {
            // Unload is keyed by this component, the same owner passed to LoadAsyncRequest.
            Singleton<ResourceManager>.I.Unload(this);
        }
    }
}
