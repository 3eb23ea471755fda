/*
 * Sends a stored promo code to the server and handles the reply. SendParam's constructor gathers
 * the player id, takes a key from the app argument keys, and reads the value stored under that key
 * in PlayerPrefs. RequestQRCodeReward sends only when that value is non-empty and otherwise just
 * runs the callback. On a successful reply the server message is stored globally and
 * lastLocationId is reset, and on status 1 the PlayerPrefs entry is deleted so the code is not
 * sent again.
 */
using UnityEngine;

/// @brief Toolから送り出したQRコードの情報を読み込む処理
public class ReadQRCordModel : BaseModel
{
    public const string URL = "ajax/user/input-promo-code";

    public Param result = new Param();

    /// <summary>
    /// _onComplete runs after a successful reply or when there is nothing to send; after an error
    /// it runs only if the user retries and that retry reaches one of those outcomes.
    /// </summary>
    public void RequestQRCodeReward(System.Action _onComplete = null)
    {
        // プレイヤーがログインしている段階でのみ名正しく表示されるため、ログイン後にのみリクエストする
        SendParam param = new SendParam();
        if (string.IsNullOrEmpty(param.rVal) == false)
        {
            Singleton<NetworkManager>.I.Request<SendParam, ReadQRCordModel>(URL, param, (ReadQRCordModel ret) =>
            {
                App.Network.Error error = ret.Error;
                switch (error)
                {
                    case App.Network.Error.None:
                        {
                            Singleton<GlobalDataManager>.I.qrcodeReadMessage = ret.result.message;
                            // Reset on every successful reply, whatever the status value.
                            Singleton<GlobalDataManager>.I.m_CommonSaveData.lastLocationId = 0;
                            // The key is removed only on status 1, so a code the server rejects
                            // stays stored on the device.
                            if (1 == ret.result.status)
                            {   // 成功したらキー情報を端末から削除してしまう
                                if (string.IsNullOrEmpty(param.k) == false)
                                {
                                    UnityEngine.PlayerPrefs.DeleteKey(param.k);
                                }
                            }
                            if (null != _onComplete)
                            {
                                _onComplete();
                            }
                        }
                        break;

                    default:
                        {
                            // Any network error opens a Yes/No dialog: Yes calls
                            // RequestQRCodeReward again with the same callback, which builds a
                            // fresh SendParam, and No moves to the Fatal scene.
                            Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo
                                , error
                                , (Dialog.Result sel) =>
                                {
                                    if (sel == Dialog.Result.Yes)
                                    {
                                        RequestQRCodeReward(_onComplete);
                                    }
                                    else
                                    {
                                        SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
                                    }
                                });
                        }
                        break;
                }
            }, string.Empty);

        }
        else
        {
            if( null != _onComplete)
            {
                _onComplete();
            }
        }
    }


    public enum DataOperationId
    {
        DELETE = 1, // 全データを削除する
        LEAVE = 2, // 継続する
    }

    public class Param
    {
        public int status;	// 0：処理に失敗　1：処理に成功
        public string message;	// プレイヤーに見せるメッセージ
    }


    public class SendParam
    {
        /// <summary>
        /// Reads the stored code at construction, so each request sees the current PlayerPrefs
        /// value; GetString returns an empty string when the key is absent.
        /// </summary>
        public SendParam()
        {
            // QRコード読み込みAPI用
            this.uId = Singleton<GlobalDataManager>.I.m_Player.info.id;
            this.k = Singleton<GlobalDataManager>.I.m_AppArgKeys[GlobalDataManager.APPARGKEY_QRCORE];
            this.rVal = UnityEngine.PlayerPrefs.GetString(this.k);
        }

        public int uId = 0;
        public string k = string.Empty;
        public string rVal = string.Empty;
    }
}
