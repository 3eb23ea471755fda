/*
 * Fills one town storage row from a storable building: name, description, level with a max-level
 * mark, and an image for the building's current level loaded in the background. Its toggle asks
 * the owning UI_TownStorage whether the building may be checked.
 */
using UnityEngine;

public class UI_TownStorageListItem : MonoBehaviour {
	[SerializeField] UITexture imageTexture = null;
	[SerializeField] UILabel itemTitle = null;
	[SerializeField] UILabel itemDetail = null;
	[SerializeField] UILabel levelLabel = null;
	[SerializeField] GameObject objLevelMaxBG = null;
	[SerializeField] public UI_Toggle toggle = null;
	UI_TownStorage owner = null;

	public void Open(UI_TownStorage ts,TownStorableListModel.TownStorableInfo info) {
		owner = ts;
		// The image stays hidden until it loads, and also when no level entry or asset is found.
		imageTexture.gameObject.SetActive(false);
		itemTitle.text = info.buildingModelParam.name;
		itemDetail.text = info.buildingModelParam.description;
		levelLabel.text = info.bLevel.ToString();
		var param = Singleton<GlobalDataManager>.I.buildingMaster[info.bId];
		if (param.IsMaxLevel(info.bLevel)) {
			levelLabel.text += Singleton<MessageManager>.I.GetMessage(Message.Common_msg.CMN_MAX);
			objLevelMaxBG.SetActive(true);
		}

		//建物表示用テクスチャを取得
		var buildingInfo = info.buildingModelParam.cityBuildlingLevelMasterArr.Find(o => o.bLevel == info.bLevel);
		if (buildingInfo != null) {
			string pathAsset = buildingInfo.GetImagePath(0);
			// Releases any earlier hold this item has on the same path before loading it again.
			Singleton<ResourceManager>.I.Unload(pathAsset, this);
			StartCoroutine(Singleton<ResourceManager>.I.LoadAsync(pathAsset, this, (AssetModel asset) => {
				if (asset == null)
					return;
				var texture2d = asset.asset as Texture2D;
				if (imageTexture != null) {
					imageTexture.mainTexture = texture2d;
					imageTexture.gameObject.SetActive(true);
				}
			}));
		}

		// トクルのセット
		if (owner.IsContainCheckedInfo(info)) {
			toggle.SetValid(true);
			toggle.IsValid = true;
		}
		toggle.SetDelegate((isValid) => {
			// falseが返れば、処理を戻す
			var result = owner.SetCheckedUbidList(info, isValid);
			if (result == false) {
				// 戻す
				toggle.IsValid = false;
				toggle.SetValid(false);

				// ダイアログを出して上限を教えてあげる
				string msg = string.Format(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.TOWN_STORAGE_MULTI_LIMIT), owner.m_multipleKeepLimit);
				Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, msg, (r) => {
				});
			}
		});
	}
}
