/*
 * Fills one reward row: it sets the message label and creates a present icon inside the icon
 * placeholder, on the row's layer and scaled 1.7 times.
 */
using UnityEngine;

// 報酬リストの個別アイテム
public class UI_BingoMisstionAchieveRewardListItem : MonoBehaviour
{
	#region Editor properties
	[SerializeField] private UILabel m_LabelMessage             = null;
	[SerializeField] private GameObject m_PlacePresentIcon      = null;
	[SerializeField] private GameObject m_SpriteIconFrame       = null;
	#endregion
	#region Member variables
	private UI_PresentIcon m_PresentIcon                        = null;
	#endregion

	#region Public Methods
	////////////////////////////////////////////////
	// アイテムの更新
	public void SetItem( UI_ResultRewardDialog.ListItemData data )
	{
		m_LabelMessage.text = data.message;

		var go = Instantiate(Resources.Load("UI/Prefabs/UI_PresentIcon")) as GameObject;
		Util.SetLayerInChildren(go.transform, gameObject.layer );

		go.transform.parent = m_PlacePresentIcon.transform;
		go.transform.localPosition = Vector3.zero;
		go.transform.localScale = Vector3.one * 1.7f;

		m_PresentIcon = go.GetComponent<UI_PresentIcon>();
		m_PresentIcon.SetPresent( data.iconInfo, 0 );

		if( data.iconInfo.type == UI_PresentIcon.IconInfo.Type.Accessory ){
			m_SpriteIconFrame.gameObject.SetActive( false );
			// Accessories show without the frame and sit 4 units lower. The shift adds to the
			// current position, so each SetItem call with an accessory lowers the icon again.
			m_PlacePresentIcon.transform.localPosition += Vector3.up*-4;
		}
	}
	#endregion
}
