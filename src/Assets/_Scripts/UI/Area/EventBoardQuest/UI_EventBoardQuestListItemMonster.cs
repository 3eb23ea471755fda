/*
 * A bounty-hunter variant of the event-board row that shows a monster thumbnail. After the base
 * Open, it chooses the monster id and may replace the ticket label with reward text. It then loads
 * the thumbnail asynchronously.
 */
using UnityEngine;

namespace Assets.App.Scripts.UI.Area.EventBoardQuest
{
	/// <summary>
	/// [Bounty Hunter]モンスターハンター用の背景
	/// </summary>
	public class UI_EventBoardQuestListItemMonster : UI_EventBoardQuestListItem
	{

		/// <summary>
		/// モンスター画像
		/// </summary>
		[SerializeField] protected UITexture monsterTexture;

		public override void Open(QuestModel.Param quest, string questCode, System.Action<UI_QuestListItem> onButton = null)
		{
			base.Open(quest, questCode, onButton);

			// monsterData[0] is read before the type check, so monsterData must be non-empty even
			// when the quest is an EventBoardQuestParam.
			int monsterID = quest.monsterData[0].id; // モンスター画像はこれ
			var questParam = quest as EventBoardListModel.Param.EventBoardQuestParam;
			if (null != questParam)
			{
				// Param専用の変数への代入
				monsterID = questParam.bountyHunterMonsterId;
				if (!string.IsNullOrEmpty(questParam.bountyHunterRewardText))
				{
					this.needTicketNum.text = questParam.bountyHunterRewardText;
				}
			}
			// モンスター画像をロード
			string path = "TexturesDL/Monster/ThumbnailTextures/mns_" + monsterID.ToString("D8") + ".png"; // サムネイル画像のパスを設定
			StartCoroutine(ResourceManager.I.LoadAsync(path, this, asset =>
			{
				// The callback can arrive after this row is destroyed. Unity's null check then
				// skips the texture assignment.
				if (this)
				{
					monsterTexture.mainTexture = asset.asset as Texture2D;
				}
			}));
		}
	}
}
