/*
 * Fetches the quest list for an event-tower location and swaps it into the area's quest cache.
 * RequestQuestList goes straight to onComplete for a null or non-tower location; otherwise it
 * posts the location and the last chosen difficulty. On an error, a yes/no dialog either retries
 * or moves to the fatal scene. On success, the location's old quests are replaced by the response.
 */
using System;
using System.Collections.Generic;

public class EventTowerModel : BaseModel
{
	private const string URL = "/ajax/event-board/tower";

	public class SendParam
	{
		public int locationId;
		public int mode;
	}
	
	public class Param
	{
		public List<QuestModel.Param> questList = new List<QuestModel.Param>(0);
	}
	
	public Param result = new Param();

	public static void RequestQuestList(UI_Area area, LocationModel.Param location, Action onComplete)
	{
		int locationId = location != null ? location.locationId : 0;

		if (location == null || !location.IsEventTower) {
			Util.SafeInvoke(onComplete);
			return;
		}

		SendParam p = new SendParam();
		p.locationId = locationId;
		p.mode = (int)Singleton<GlobalDataManager>.I.m_CommonSaveData.LastQuestDifficulty;

		Singleton<NetworkManager>.I.Request<SendParam, EventTowerModel>(URL, p, delegate(EventTowerModel ret)
		{
			if (ret.Error != App.Network.Error.None) {
				Singleton<UIManager>.I.CommonUI.OpenDialog(
					Dialog.Type.YesNo,
					ret.Error,
					(Dialog.Result sel) =>
					{
						if (sel == Dialog.Result.Yes) {
							RequestQuestList(area, location, onComplete);
						}
						else {
							Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
							Singleton<UIManager>.I.CommonUI.FrontalColliderSpriteVisible = true;
							SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
						}
					}
				);

				return;
			}

			// Removal must come before AddRange, or the quests just received with the same
			// locationId would be removed too.
			area.m_LocationInfo.m_Quests.RemoveAll((QuestModel.Param q) =>
			{
				return q.locationId == locationId;
			});

			area.m_LocationInfo.m_Quests.AddRange(ret.result.questList);
			Util.SafeInvoke(onComplete);
		}, string.Empty);
	}
}
