/*
 * Wraps an overlay object that is instantiated under the common UI's frontal collider parent and
 * starts out inactive. IsOn reports whether its GameObject is active, and Awake hides the sprite
 * so the object is present without being drawn.
 */
using UnityEngine;

namespace CoopPortal
{
	public class PortalFrontalCollider : MonoBehaviour
	{
		public const string AssetPath = "UI/Prefabs/Coop/PortalFrontalCollider";

		[SerializeField]
		private UISprite m_FrontalSprite;

		public bool IsOn
		{
			get
			{
				return base.gameObject.activeSelf;
			}
		}

		private void Awake()
		{
			m_FrontalSprite.enabled = false;
		}

		public static PortalFrontalCollider Create()
		{
			var inst = Resources.Load(AssetPath);
			var go = (GameObject)Instantiate(inst);
			go.transform.SetParent(Singleton<UIManager>.I.CommonUI.FrontalColliderParent, false);
			var pfc = go.GetComponent<PortalFrontalCollider>();
			// Create returns the component inactive; callers turn it on with SetActive.
			pfc.SetActive(false);
			return pfc;
		}

		public void SetActive(bool isActive)
		{
			if (base.gameObject == null)
			{
				return;
			}
			GameObjectExtension.TrySetActive(base.gameObject, isActive);
		}

		public void Destroy()
		{
			Destroy(base.gameObject);
		}
	}
}
