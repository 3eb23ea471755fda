/*
 * Fills the title row of the building confirm view. Like the resource row, it places itself at
 * posY and lowers posY by its own height.
 */
using UnityEngine;
public class UI_BuildingConfirmTitle : MonoBehaviour {
	[SerializeField]
	UISprite bgSprite = null;
	[SerializeField]
	UILabel titleLabel = null;
	[SerializeField]
	UIButton closeButton = null;

	public void Setup(ref float posY, BuildingModel.Param data, BuildingModel.BuildingInfo info, bool isLevelUp) {
		gameObject.SetActive(true);

		// A decoration with a single level shows only its name. A level-up with bLevel 4 shows the
		// name, the CMN_LV text and "3 → 4" in brackets. Any other case shows only the current
		// level.
		if (data.Category == Refer.BuildingCategory.Decoration && !data.HasMultiLevel()) {
			titleLabel.text = data.name;
		} else if( isLevelUp ) {
			titleLabel.text = data.name+"("+Singleton<MessageManager>.I.GetMessage(Message.Common_msg.CMN_LV)+(info.bLevel - 1).ToString() + " → "+ info.bLevel.ToString() + ")";
		} else {
			titleLabel.text = data.name+"("+Singleton<MessageManager>.I.GetMessage(Message.Common_msg.CMN_LV)+info.bLevel.ToString() + ")";
		}

		Vector3 localPos = transform.localPosition;
		localPos.y = posY;
		transform.localPosition = localPos;
		posY -= GetHeight(data, info);
	}

	public string GetTitle() {
		return titleLabel.text;
	}

	/// <summary>
	/// The height is the background sprite's height plus 42.
	/// </summary>
	public int GetHeight(BuildingModel.Param data, BuildingModel.BuildingInfo info) {
		return bgSprite.height + 42;
	}
}
