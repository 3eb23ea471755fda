/*
 * A grid button for one location in the room filter. Setup caches the location id and quest count
 * and starts loading the banner. SetColor tints both the banner and the button. OnDestroy releases
 * the resources loaded under this object as owner.
 */
using UnityEngine;

namespace CoopPortal
{
    public class RoomFilterLocationItem : SelectableButton
    {
        public const string AssetPath = "UI/Prefabs/Coop/RoomFilterLocationItem";

        [SerializeField]
        UITexture m_Banner = null;

        public int LocationId
        {
            get;
            private set;
        }

        public int QuestCount
        {
            get;
            private set;
        }

        public void Setup( LocationModel location )
        {
            LocationId = location.LocationData.locationId;
            // Caches the count that the dialog later reads to enable quest selection.
            QuestCount = location.GetQuestList(true).Length;

            if (string.IsNullOrEmpty(location.BannerImageName) == false)
            {
                LoadLocationBanner(location.BannerImagePath);
            }
        }

        void LoadLocationBanner(string path)
        {
            // LOAD
            Singleton<ResourceManager>.I.LoadAsyncRequest(path, this, (AssetModel asset) =>
            {
                // 自分が破棄されてたら何もしない
                if (this == null)
                {
                    return;
                }

                m_Banner.mainTexture = asset.asset as Texture;

            }, true, false, true);
        }

        /// <summary>
        /// Sets the default and hover colors to the same value, so hovering does not change the
        /// tint.
        /// </summary>
        public void SetColor(Color color)
        {
            m_Banner.color = color;

            m_Button.defaultColor = color;
            m_Button.hover = color;
            m_Button.UpdateColor(false, true);
        }

        /// <summary>
        /// Matches the load made with this as owner, and is skipped when the resource manager no
        /// longer exists.
        /// </summary>
        void OnDestroy() {
            if (Singleton<ResourceManager>.IsValid()) {
                Singleton<ResourceManager>.I.Unload(this);
            }
        }
    }
}
