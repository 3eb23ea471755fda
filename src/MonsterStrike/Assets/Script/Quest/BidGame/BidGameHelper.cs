/*
 * Shared helpers for the bid game screen: finding the current location's playable quest, sending
 * server requests that block input and offer a retry or a fatal exit on error, and building
 * texture paths under one folder.
 */
using System;
using UnityEngine;
using Message;

public static class BidGameHelper
{
	public static QuestModel.Param GetQuest()
	{
		var location = GlobalDataManager.I.m_CurrentLocation;
		return GlobalDataManager.I.m_CurrentArea.questList.quests.
			Find((quest) => {
				return quest.locationId == location.locationId
					&& !quest.IsDisable()
					&& !quest.IsLockedEvent();
			});
	}

	/// <summary>
	/// FrontalCollider stays on until success or a declined retry; Yes resends the same arguments,
	/// while No turns it off and goes to the Fatal scene.
	/// </summary>
	public static void Request<T, S>(string url, T sendParam,
		Action<S> onComplete) where S : BaseModel, new()
	{
		UIManager.I.CommonUI.FrontalCollider = true;
		NetworkManager.I.Request<T, S>(url, sendParam, (response) => {
			if (response.Error == App.Network.Error.None) {
				UIManager.I.CommonUI.FrontalCollider = false;
				Util.SafeInvoke(onComplete, response);
			} else {
				UIManager.I.CommonUI.OpenDialog(Dialog.Type.YesNo,
					response.Error, (result) => {
						if (result == Dialog.Result.Yes) {
							Request<T, S>(url, sendParam, onComplete);
						} else {
							UIManager.I.CommonUI.FrontalCollider = false;
							SceneManager.ChangeOutGame(
								OutGameManager.Scene.Fatal);
						}
					});
			}
		}, string.Empty);
	}

	public static string GetImageAssetPath(
		string name, string suffix = ".png")
	{
		return "TexturesDL/Quest/BidGame/" + name + suffix;
	}
}
