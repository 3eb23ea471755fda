/*
 * Page indicator dot, instantiated from a prefab loaded through Resources; Set switches its sprite
 * between the on and off images.
 */
using UnityEngine;

using Message;

namespace EquipmentSet
{
	[RequireComponent(typeof(UISprite))]
	public class PageDotComponent : MonoBehaviour
	{
		[SerializeField]
		UISprite m_spriteDot = null;

		public static PageDotComponent Create()
		{
			var obj = Instantiate(Resources.Load(Defines.GetPrefabPath("PageDotComponent"))) as GameObject;
			return obj.GetComponent<PageDotComponent>();
		}

		public void Set(bool isSelected)
		{
			m_spriteDot.spriteName = isSelected ? "img_dot_on" : "img_dot_off";
		}
	}
}
