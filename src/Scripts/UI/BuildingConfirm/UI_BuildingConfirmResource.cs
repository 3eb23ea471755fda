/*
 * Shows the cost of a building action, in either crystals or gold, next to the amount the player
 * holds, and highlights the cost when the player cannot pay it. Setup places the row at posY and
 * lowers posY by GetHeight, so a caller can stack rows from top to bottom by passing the same
 * variable along.
 */
using UnityEngine;
public class UI_BuildingConfirmResource : MonoBehaviour {
	[SerializeField]
	UISprite bgSprite = null;

	[SerializeField]
	GameObject goldObject = null;
	[SerializeField]
	UILabel goldValueLabel = null;
	[SerializeField]
	UILabel goldPossessionValue = null;
	[SerializeField]
	UILabel goldPossessionValueLabel = null;

	[SerializeField]
	GameObject crystalObject = null;
	[SerializeField]
	UILabel crystalValueLabel = null;
	[SerializeField]
	UILabel crystalPossessionLabel = null;
	[SerializeField]
	UILabel crystalPossessionValueLabel = null;

	public void Setup(ref float posY, BuildingModel.Param data, BuildingModel.BuildingInfo info) {
		Vector3 localPos = transform.localPosition;
		localPos.y = posY;
		transform.localPosition = localPos;
		// GetHeight returns a fixed 55 whatever its arguments.
		posY -= GetHeight(data, info);

		goldObject.SetActive(false);
		crystalObject.SetActive(false);
		// A crystal cost above 0 replaces the gold display, so only one of the two is ever shown.
		if (0 < info.crystal) {
			crystalObject.SetActive(true);
			// "#,0" groups thousands and drops decimals: 12345 gives "12,345".
			crystalValueLabel.text = info.crystal.ToString("#,0");
			crystalPossessionLabel.text = Singleton<MessageManager>.I.GetMessage (Message.Common_msg.CMN_POCESSION);	// 所持
			crystalPossessionValueLabel.text = Singleton<GlobalDataManager>.I.m_Player.status.crystal.ToString("#,0");
			TweenColor col = crystalValueLabel.GetComponent<TweenColor> ();
			// When the player can pay, the cost gets a fixed dark colour and its TweenColor, if
			// present, is disabled. Otherwise the TweenColor is enabled to animate the label.
			if (Singleton<GlobalDataManager>.I.m_Player.status.crystal >= info.crystal) {
				crystalValueLabel.color = new Color(0.29f, 0.21f, 0.0f);
				if (null != col) {
					col.enabled = false;
				}
			} else {
				if (null != col) {
					col.enabled = true;
				}
			}
		} else {
			goldObject.SetActive(true);
			goldValueLabel.text = info.money.ToString("#,0");
			goldPossessionValue.text = Singleton<MessageManager>.I.GetMessage (Message.Common_msg.CMN_POCESSION);	// 所持
			goldPossessionValueLabel.text = Singleton<GlobalDataManager>.I.m_Player.status.gold.ToString("#,0");
			TweenColor col = goldValueLabel.GetComponent<TweenColor> ();
			if (Singleton<GlobalDataManager>.I.m_Player.status.gold >= info.money) {
				goldValueLabel.color = new Color(0.29f, 0.21f, 0.0f);
				if (null != col) {
					col.enabled = false;
				}
			} else {
				if (null != col) {
					col.enabled = true;
				}
			}
		}
	}

	public int GetHeight(BuildingModel.Param data, BuildingModel.BuildingInfo info) {
		return 55;
	}
}
