/*
 * Shows a conversion offer under the gacha banner. Open fills the label and loads the button image
 * asynchronously. A press on ButtonConvert opens a yes/no dialog, and a yes posts the conversion
 * request. On success the player's present count is updated, the top menu is refreshed and the
 * caller's reload callback runs. A failed request sends the game to the fatal out-game scene,
 * while GetHeight and GetAnchor let the containing view lay out around this panel.
 */
using System;
using UnityEngine;
/// <summary>ガチャチャージ用</summary>
public class UI_GachaCharaConvert : MonoBehaviour
{
    [SerializeField] private UILabel m_labelText = null;
    [SerializeField] private UITexture m_texButton = null;
    [SerializeField] private UISprite m_spriteBg = null;

    #region public
    ConvertTicketInfo m_info = null;

    Action m_reloadAction = null;

    public bool IsActive()
    {
        return gameObject.activeInHierarchy;
    }

    public void Open(ConvertTicketInfo convertTicketInfo, Action reloadAction)
    {
        gameObject.SetActive(true);
        m_info = convertTicketInfo;
        m_labelText.text = convertTicketInfo.text;
        // The button image stays hidden until the asynchronous load delivers a texture, so an
        // image from an earlier Open is not shown in the meantime.
        m_texButton.mainTexture = null;
        m_texButton.gameObject.SetActive(false);
        m_reloadAction = reloadAction;

        Singleton<ResourceManager>.I.LoadAsyncRequest(string.Format("TexturesDL/Gacha/Convert/{0}", convertTicketInfo.asset), this,
            (asset) =>
            {
                // The load can finish after this component is destroyed; the null check stops the
                // callback from touching a destroyed texture.
                if (m_texButton == null) { return; }
                m_texButton.gameObject.SetActive(true);
                m_texButton.mainTexture = asset.asset as Texture2D;
                m_texButton.MakePixelPerfect();
            });
    }

    public void SetLocalOffsetY(float y)
    {
        m_spriteBg.transform.SetLocalPositionY(y);
    }

    public void Close()
    {
        m_texButton.mainTexture = null;
        gameObject.SetActive(false);
    }

    public int GetHeight()
    {
        // An inactive panel takes no vertical space, so callers can add this value
        // unconditionally.
        return IsActive() ? m_spriteBg.height : 0;
    }

    public Transform GetAnchor()
    {
        return m_spriteBg.transform;
    }
    #endregion

    #region private
    private void OnButton(GameObject obj)
    {
        switch (obj.name)
        {
            case "ButtonConvert":
                Confirm();
                break;
        }
    }

    /// <summary>
    /// 確認ダイアログ
    /// </summary>
    private void Confirm()
    {
        // The dialog text uses <BR> as a line-break marker, which is replaced with the platform
        // newline before display.
        Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo,
                                                       m_info.dialogText.Replace("<BR>", Environment.NewLine),
                                                       (t) =>
                                                       {
                                                           if (t == Dialog.Result.Yes)
                                                           {
                                                               RequestToConvert();
                                                           }
                                                       }, true);
    }

    /// <summary>
    /// 応募API呼び出し
    /// </summary>
    private void RequestToConvert()
    {
        ConvertTicketModel.PostParameter parameter = ConvertTicketModel.PostParameter.Create(m_info);

        // The frontal collider blocks other input while the request is in flight; both the
        // response callback and the failure callback clear it.
        Singleton<UIManager>.I.CommonUI.FrontalCollider = true;
        Singleton<NetworkManager>.I.RetriableRequest<ConvertTicketModel.PostParameter, ConvertTicketModel>(ConvertTicketModel.URL, parameter, (ret) =>
        {
            Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
            if (ret.Error != App.Network.Error.None)
            {
                Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, ret.ErrorMsg, null);
            }
            else
            {
                Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, ret.result.dialogText, (t) =>
                {
                    // The present count and menu refresh run only after the player dismisses the
                    // result dialog.
                    Singleton<GlobalDataManager>.I.m_Player.status.presentNum = ret.result.presentNum;
                    Singleton<OutGameManager>.I.Menu.RefreshTopMenu();
                    Util.SafeInvoke(m_reloadAction);
                }, true);
            }
        }, () =>
        {
            Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
            SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
        });
    }
    #endregion
}
