/*
 * Holds one building filter type from the inspector and switches its button between a white look
 * and a grey pressed look.
 */
using UnityEngine;

public class UI_ShopBuildingFilterButton : MonoBehaviour
{
	[SerializeField] private ConfigModel.Param.FilterTypeBuilding filterType;
	public ConfigModel.Param.FilterTypeBuilding FilterType { get { return this.filterType; } }

	private readonly Color pressedColor = new Color(0.75f, 0.75f, 0.75f, 1.00f);

	// 押下状態の変更
	public void SetActive( bool isActive ) {
		// White when active; otherwise this sprite and every direct child sprite get the grey
		// pressedColor, and the child named "Label OFF" is shown.
		Color buttonColr = isActive ? Color.white : this.pressedColor;

		var self = this.gameObject.GetComponent<UISprite>();
		self.color = buttonColr;

		foreach( Transform child in this.gameObject.transform ) {
			var childSprite = child.GetComponent<UISprite>();
			if( childSprite != null ) {
				childSprite.color = buttonColr;
			}

			if( child.name == "Label OFF" ) {
				child.gameObject.SetActive( ! isActive );
			}
		}
	}
}
