/*
 * Displays a building's illustrations one at a time. Open asks the server for the list using the
 * building ID. On error it shows an OK dialog whose button runs the close callback. On success it
 * stores the result and shows the first entry. Next and previous wrap around the list, and each
 * image loads asynchronously into the texture.
 */
using UnityEngine;

namespace IllustrationGallery
{
    /// <summary>
    /// イラストギャラリー（建物に飾られたイラストを一枚ずつ見る）
    /// </summary>
    public class UI_DivaGallery : MonoBehaviour
    {
        [SerializeField]
        private UITexture m_TexIllust = null;
        [SerializeField]
        private UILabel m_LabelTitle = null;
        [SerializeField]
        private UILabel m_LabelIllustrator = null;
        [SerializeField]
        private UILabel m_LabelCharaName = null;

        private DivaIllustrationGalleryModel.Param m_Param;
        private int m_Index;
        private System.Action m_OnClose;

        /// <summary>
        /// 建物のイラスト一覧を取得して開く
        /// </summary>
        public void Open(int buildingId, System.Action onClose)
        {
            // The callback is stored before the request is sent, so the error dialog can call it.
            m_OnClose = onClose;

            var send = new DivaIllustrationGalleryModel.SendParam();
            send.buildingId = buildingId;
            Singleton<NetworkManager>.I.Request<DivaIllustrationGalleryModel.SendParam, DivaIllustrationGalleryModel>(DivaIllustrationGalleryModel.URL, send, (ret) =>
            {
                if (ret.Error != App.Network.Error.None)
                {
                    Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, ret.Error, (sel) => { OnClickClose(); });
                    return;
                }
                m_Param = ret.result;
                Show(0);
            });
        }

        // index 番目のイラストを表示
        private void Show(int index)
        {
            // Until the list arrives, or when it is empty, Show returns early, so next and
            // previous do nothing.
            if (m_Param == null || m_Param.illustList.Length == 0)
            {
                return;
            }
            // Wraps the index in both directions. With 5 illustrations, -1 becomes 4 and 5 becomes
            // 0.
            m_Index = (index + m_Param.illustList.Length) % m_Param.illustList.Length;
            IllustrationGalleryModel.Illust illust = m_Param.illustList[m_Index];
            m_LabelTitle.text = illust.title;
            m_LabelIllustrator.text = illust.illustrator;
            m_LabelCharaName.text = illust.charaName;
            if (!string.IsNullOrEmpty(illust.img))
            {
                // Captures the index so that a load which finishes after the user has moved to
                // another illustration does not overwrite the newer image.
                int shown = m_Index;
                Singleton<ResourceManager>.I.LoadAsyncRequest(illust.img, this, (asset) =>
                {
                    if (m_TexIllust != null && m_Index == shown)
                    {
                        m_TexIllust.mainTexture = asset.asset as Texture2D;
                    }
                });
            }
        }

        private void OnClickNext()
        {
            Show(m_Index + 1);
        }

        private void OnClickPrev()
        {
            Show(m_Index - 1);
        }

        private void OnClickClose()
        {
            if (m_OnClose != null)
            {
                m_OnClose();
            }
        }
    }
}
