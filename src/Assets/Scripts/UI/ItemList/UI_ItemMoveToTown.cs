/*
 * Item detail window whose Back button closes it and whose Move button clears the basement type
 * and switches to the town scene.
 */
using UnityEngine;

public class UI_ItemMoveToTown : UI_ItemWindowBase {
	protected override void OnButton( GameObject buttonObj) {
		switch(buttonObj.name) {
		case "Button Back":
			Close();
			break;

		case "Button Move":
			Singleton<GlobalDataManager>.I.m_CurrentBasementType = TownModel.BasementType.Unknown;
			SceneManager.ChangeOutGame(OutGameManager.Scene.Town);
			break;
		}
	}
}
