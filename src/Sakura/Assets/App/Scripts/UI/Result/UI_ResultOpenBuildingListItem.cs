/*
 * One row of the opened-building list. SetItem shows the message at once and loads the building
 * image asynchronously, keeping the icon hidden until the texture arrives.
 */
using UnityEngine;

public class UI_ResultOpenBuildingListItem : MonoBehaviour
{
    [SerializeField] private UITexture m_TextureIcon;
    [SerializeField] private UILabel m_LabelMessage;

    public void SetItem(OpenBuildingInfo info)
    {
        string path = BuildingModel.BuildingInfo.GetImagePath(info.modelId);
        m_TextureIcon.gameObject.SetActive(false);
        Singleton<ResourceManager>.I.LoadAsyncRequest(path, this, (AssetModel asset) =>
        {
            // The row may be destroyed before loading finishes, and this check then skips touching
            // the icon.
            if(m_TextureIcon != null)
            {
                m_TextureIcon.gameObject.SetActive(true);
                m_TextureIcon.mainTexture = asset.asset as Texture2D;
            }
        });
        m_LabelMessage.text = info.message;
    }

    public class OpenBuildingInfo
    {
        public string modelId;
        public string message;
    }
}
