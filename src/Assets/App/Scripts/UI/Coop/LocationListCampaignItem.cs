/*
 * Shows one campaign banner image, loaded asynchronously from the banner data, and passes the
 * banner's URL to a click callback; resources requested for it are released when it is destroyed.
 */
using UnityEngine;



namespace CoopPortal
{
	public class LocationListCampaignItem : UnityEngine.MonoBehaviour
	{
		public const string AssetPath = "UI/Prefabs/Coop/LocationListCampaignItem";

		[SerializeField] private UITexture m_Texture;
		private string m_Url;
		private System.Action<string> m_OnClick;

		public void Setup(CoopQuestModel.CoopCampaignBanner bannerData, System.Action<string> onClick)
		{
			m_Url = bannerData.URL;
			m_OnClick = onClick;
			// The wide image is loaded when the data reports a valid image path; otherwise imgPath
			// is loaded.
			if(bannerData.HasValidImgPath)
			{
				LoadAsset(bannerData.WideImgPath);
			}
			else
			{
				LoadAsset(bannerData.imgPath);
			}
		}

		private void LoadAsset(string path)
		{
			Singleton<ResourceManager>.I.LoadAsyncRequest(
			path,
			this,
			(asset) =>
			{
				// The load callback may run after this component is destroyed; Unity's overloaded
				// null check stops the texture write in that case.
				if(this == null)
				{
					return;
				}

				if(asset.Error == App.Network.Error.None)
				{
					m_Texture.mainTexture = asset.asset as Texture;
				}
			},
				true,
				false,
				true);// 白い板が一瞬見えるため
		}

		private void OnClickBanner(GameObject obj)
		{
			Util.SafeInvoke(m_OnClick, m_Url);
		}

		void OnDestroy()
		{
			m_Texture.mainTexture = null;
			// Releases the resources requested with this component as owner, if the manager still
			// exists.
			if(Singleton<ResourceManager>.IsValid())
			{
				Singleton<ResourceManager>.I.Unload(this);
			}
		}
	}
}
