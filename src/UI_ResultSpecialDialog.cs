/*
 * Popup for a special (key-type) reward. Awake resolves child widgets by fixed hierarchy paths,
 * Open fills them and chains iTween animations, and Close shrinks the popup and fires the close
 * callback. When totalCnt is nonzero, the count first shows the previous total, grows 3×, switches
 * to the new total, shrinks back, and then opens m_DialogMsg. OpenDialogMsg clears the message
 * after using it, so it appears at most once. The icon texture is loaded asynchronously under this
 * component and unloaded in OnDestroy.
 */
using UnityEngine;
using System.Collections.Generic;
using Message;

/// <summary>
/// 結果画面でスペシャル報酬(Key系)を獲得したときにポップアップするメッセージ
/// </summary>
public class UI_ResultSpecialDialog : MonoBehaviour
{
    GameObject m_DialogObj = null;
    UISprite m_SpriteBGColider = null;
    UISprite m_SpriteBGPanel = null;
    UITexture m_TextureItem = null;
    UILabel m_LabelItemName = null;
    UILabel m_LabelItemNum = null;
    UILabel m_LabelItemNumLimit = null;
    GameObject m_LabelItemNumPanel = null;
    GameObject m_NoEffectBookLabel = null;
    GameObject m_Comment;

    bool m_IsOpen = false;
    /// <summary>
    /// Empty means no texture is loaded, which UnloadIconTexture uses as its guard.
    /// </summary>
    string m_IconPath = string.Empty;
    System.Action m_OnClose = null;
    string m_DialogMsg;

    /// <summary>
    /// Each path must match the prefab hierarchy; renaming a child breaks the lookup.
    /// </summary>
    public void Awake()
    {
        Transform trans = gameObject.transform;
        m_DialogObj = trans.FindChild("Anchor").gameObject;
        m_SpriteBGColider = trans.FindChild("Sprite BG Collider Dialog").GetComponent<UISprite>();
        m_TextureItem = trans.FindChild("Anchor/Sprite Item").GetComponent<UITexture>();
        m_LabelItemName = trans.FindChild("Anchor/Anchor Dialog/ItemName/Boarder/Label Name").GetComponent<UILabel>();
        m_LabelItemNum = trans.FindChild("Anchor/Anchor Dialog/Sprite (pl_dialog)/Label num").GetComponent<UILabel>();
        m_LabelItemNumLimit = trans.FindChild("Anchor/Anchor Dialog/Sprite (pl_dialog)/Label numLimit").GetComponent<UILabel>();
        m_LabelItemNumPanel = trans.FindChild("Anchor/Anchor Dialog/Sprite (pl_dialog)").gameObject;
        m_NoEffectBookLabel = trans.FindChild("Anchor/Anchor Dialog/no effect rune").gameObject;
        m_Comment = trans.FindChild("Anchor/comment").gameObject;
        m_SpriteBGPanel = trans.FindChild("Anchor/Anchor Dialog/Sprite BG").GetComponent<UISprite>();
    }

    public void OnDestroy()
    {
        UnloadIconTexture();
    }

    public void Open(QuestCompleteModel.SpecialRewardInfo specialReward, System.Action onClose)
    {
        m_OnClose = onClose;

        m_LabelItemName.text = specialReward.name;

        m_LabelItemNum.text = specialReward.getCnt.ToString();

        // The total label is the RESULT_ITEM_TOTAL message formatted with totalCnt.
        m_LabelItemNumLimit.text = string.Format(Singleton<MessageManager>.I.GetMessage(Common_msg.RESULT_ITEM_TOTAL), specialReward.totalCnt);

        m_DialogMsg = specialReward.dialogMsg;

        if (string.IsNullOrEmpty(specialReward.comment))
        {
            m_Comment.SetActive(false);
            // Types other than 0 and 1 leave the note in whatever state it already had.
            if (specialReward.type == 0/*スキル書*/) { m_NoEffectBookLabel.SetActive(false); }
            if (specialReward.type == 1/*ルーン書*/) { m_NoEffectBookLabel.SetActive(true); }
        }
        else
        {
            m_NoEffectBookLabel.SetActive(false);  //ルーン書きだったら、通常のメッセージを出す
            m_Comment.SetActive(true);

            //改行書式変換を行う。
            string message = specialReward.comment.Replace("<BR>", System.Environment.NewLine);

            m_Comment.GetComponent<UILabel>().text = message;
        }

        m_IconPath = specialReward.imagePath;
        // The load request is keyed by this component, matching the Unload(m_IconPath, this) call
        // in UnloadIconTexture.
        Singleton<ResourceManager>.I.LoadAsyncRequest(m_IconPath, this, (asset) =>
        {
            m_TextureItem.mainTexture = asset.asset as Texture2D;
        });

        System.Action OnComplete = null;

        // With no total, the count panel is hidden and the background becomes 640×438 and moves up
        // 55. OnComplete stays null, so there is no count animation and the message dialog opens
        // only from the button.
        if (specialReward.totalCnt == 0)
        {
            m_LabelItemNumPanel.SetActive(false);
            m_SpriteBGPanel.width = 640;
            m_SpriteBGPanel.height = 438;
            m_SpriteBGPanel.transform.localPosition += new Vector3(0, 55, 0);
        }
        else
        {
            // With getCnt 7 and rewardNum 2, the label first shows 5, then 7 after the enlarge
            // step.
            var prevPieces = (specialReward.getCnt - specialReward.rewardNum);//実質の前回獲得数
            m_LabelItemNum.text = prevPieces.ToString();//前回獲得数から

            System.Action onDialog = () =>
            {
                OpenDialogMsg();
            };

            // 最後に単独使いでOnCompeletをあたられるやっつけ
            System.Action OnComplete2 = () =>
            {
                // 拡大した数字を戻す
                iTween.ScaleTo(m_LabelItemNum.gameObject, iTween.Hash("name", "m_LabelItemNum2",
                    "y", 1, "x", 1,
                    "time", 0.2f, "easetype", iTween.EaseType.easeInQuad,
                    "oncomplete", onDialog));
            };

            // 増加枚数表示
            OnComplete = () =>
            {
                // 数字を拡大する
                iTween.ScaleTo(m_LabelItemNum.gameObject, iTween.Hash("name", "m_LabelItemNum",
                    "y", 3, "x", 3,
                    "time", 0.1f, "delay", 0.15f, "easetype", iTween.EaseType.easeInQuad,
                    "oncomplete", (System.Action)(() =>
                    {
                        // これをまたないといけないのでネストしてます
                        m_LabelItemNum.text = specialReward.getCnt.ToString();

                        if (OnComplete2 != null)
                        {
                            OnComplete2();
                        }
                    })));
            };
        }

        // Grows the dialog from zero over 0.5 s, then shows the count and starts the count chain
        // if there is one.
        iTween.ScaleFrom(m_DialogObj, iTween.Hash("scale", Vector3.zero, "isLocal", true,
            "time", 0.5f, "delay", 0f,
            "oncomplete", (System.Action)(() =>
            {
                // 最初に表示される個数
                m_LabelItemNum.gameObject.SetActive(true);
                if (OnComplete != null)
                {
                    OnComplete();
                }
            })));
    }

    /// <summary>
    /// Fires m_OnClose at once, without waiting for the 0.25 s shrink.
    /// </summary>
    public void Close()
    {
        iTween.ScaleTo(m_DialogObj, iTween.Hash("scale", Vector3.zero, "isLocal", true,
            "time", 0.25f, "delay", 0f,
            "oncomplete", (System.Action)(() =>
            {
            })));

        m_SpriteBGColider.color = Color.clear;

        if (m_OnClose != null)
        {
            m_OnClose();
        }
    }

    private void UnloadIconTexture()
    {
        if (m_IconPath != string.Empty)
        {
            m_TextureItem.mainTexture = null;
            Singleton<ResourceManager>.I.Unload(m_IconPath, this);
            m_IconPath = string.Empty;
        }
    }

    /// <summary>
    /// Only "Button Own" is mapped. It shows any pending message and closes after OK, or closes at
    /// once if the message was already shown.
    /// </summary>
    private void OnButton(GameObject buttonObj)
    {
        string buttonName = buttonObj.name;

        Dictionary<string, int> dictBtnIndex = new Dictionary<string, int>{
            {"Button Own", 0}
        };

        int btnIndex = 0;
        if (dictBtnIndex.TryGetValue(buttonName, out btnIndex) == false)
        {
            return;
        }

        switch (btnIndex)
        {
            case 0:
            {
                OpenDialogMsg(Close);
            } break;
        }
    }

    private void OpenDialogMsg(System.Action onComplete = null)
    {
        if (string.IsNullOrEmpty(m_DialogMsg))
        {
            Util.SafeInvoke(onComplete);
            return;
        }

        Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, m_DialogMsg, (result) =>
        {
            Util.SafeInvoke(onComplete);
        });
        // Cleared as soon as the dialog opens, not when it closes, so later calls skip straight to
        // onComplete.
        m_DialogMsg = string.Empty;
    }
}
