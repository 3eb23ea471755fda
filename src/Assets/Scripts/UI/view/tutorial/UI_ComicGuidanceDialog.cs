/*
 * A tutorial dialog that loads a top image, scales in, and offers either opening the comic list
 * page or continuing. Open stores the callback and starts the image load; the dialog only appears
 * once the image arrives. Both buttons end with the stored callback. Open-page destroys the dialog
 * at once and calls the callback when the web view returns. Close scales out over 0.2 s, destroys
 * the dialog, then calls it.
 */
using System;
using UnityEngine;

public class UI_ComicGuidanceDialog : MonoBehaviour
{
    const string IMAGE_PATH = "TexturesDL/Tutorial/commic_top_img.png";
    const string COMIC_URL = "tos/tutorial-comic-list";
    public const string PREFAB_PATH = "UI/Prefabs/UI_TutorialComicGuidance";

    [SerializeField]
    GameObject m_rootObj = null;
    [SerializeField]
    UITexture m_image = null;

    private Action m_onComplete;

    // Animation
    private void OpenAnimation()
    {
        // Starting from zero scale makes the dialog grow to full size over 0.2 s after it is
        // activated.
        m_rootObj.transform.localScale = Vector3.zero;
        gameObject.SetActive(true);
        iTween.ScaleTo(m_rootObj, iTween.Hash("scale", Vector3.one, "time", 0.2f, "islocal", true, "easetype", iTween.EaseType.linear));
    }

    private void CloseAnimation(System.Action _onClose)
    {
        m_rootObj.transform.localScale = Vector3.one;
        iTween.ScaleTo(m_rootObj, iTween.Hash("scale", Vector3.zero, "time", 0.2f, "islocal", true, "easetype", iTween.EaseType.linear, "oncomplete", _onClose));
    }

    // Close
    private void Close()
    {
        // Runs as the scale-out's oncomplete, so the object is destroyed only after the shrink
        // finishes.
        Action closeCallback = () => 
        {
            Destroy(this.gameObject);
            Util.SafeInvoke(m_onComplete);
        };
        CloseAnimation(closeCallback);
    }

    // 開く処理
    public void Open(Action _onComplete)
    {
        m_onComplete = _onComplete;

        Singleton<ResourceManager>.I.LoadAsyncRequest(IMAGE_PATH, this, (asset) => 
        {
            m_image.mainTexture = asset.asset as Texture2D;
            OpenAnimation();
        }, true);
    }

    // ボタンイベント
    public void OnButton(GameObject button)
    {
        // Dispatch is by the pressed GameObject's name; any other name does nothing.
        switch (button.name)
        {
            // ガイダンスの表示
            case "Button Open":
            {
                Action<string> callback = (str) => 
                {
                    Util.SafeInvoke(m_onComplete);
                };
                Singleton<NotificationManager>.I.Open(NetworkManager.APP_HOST + COMIC_URL, callback);
                Destroy(this.gameObject);
            }
            break;
            // チュートリアルに進む
            case "Button Close":
            {
                Close();
            }
            break;
        }
    }
}
