/*
 * Starts a quest for a device without an account. Opening the UI requests the dream quest, builds
 * a one-unit deck with a blank player status, then requests quest generation and switches to the
 * in-game loading scene. In the error dialog for either request, Yes retries and No goes to the
 * fatal scene. The front collider stays up across both requests and is lowered only after
 * generation succeeds or on the fatal path.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// 夢クエスト：アカウントを持たない端末が最初に遊ぶクエストを取得し、インゲームへ
/// </summary>
public class UI_Dream : UIController {

	#region Setup && Open
	public override void Open(System.Action<bool> onComplete){
		base.Open (onComplete);
		this.RequestGetDream ();
	}
	#endregion

	#region Private
	private void ChangeFatal()
	{
		UIManager.I.CommonUI.FrontalCollider = false;
		OutGameManager.I.ChangeScene(OutGameManager.Scene.Fatal);
	}

	private void RequestGetDream()
	{
		UIManager.I.CommonUI.FrontalCollider = true;
		// The collider raised just before is left up on success, because the generation request
		// follows straight on.
		NetworkManager.I.Request<QuestGetDreamModel> (QuestGetDreamModel.URL, (ret) => {
			if (ret.Error != App.Network.Error.None){
				UIManager.I.CommonUI.OpenDialog (Dialog.Type.YesNo, ret.Error, (sel) => {
					if (sel == Dialog.Result.Yes){
						this.RequestGetDream ();
					}
					else{
						this.ChangeFatal ();
					}
				});
				return;
			}

			// 夢クエストと、それを遊ぶユニット
			GlobalDataManager.I.m_CurrentQuest = ret.result.quest;
			DeckModel.Param deck = new DeckModel.Param ();
			// The single unit gets order 0 as the only member of a fresh deck, and that deck
			// replaces all of the player's decks.
			ret.result.unit.order = 0;
			deck.units.Add (ret.result.unit);
			GlobalDataManager.I.m_Player.status = new UserStatusModel.Param ();
			GlobalDataManager.I.m_Player.addParameter = new UserStatusModel.AddParameter ();
			GlobalDataManager.I.m_Player.SetDecks (new List<DeckModel.Param> { deck });
			GlobalDataManager.I.ResetHelperInfo ();

			QuestGenerateModel.RequestSendForm sendParam = new QuestGenerateModel.RequestSendForm ();
			// A new quest token is made for each send form; retries reuse the same form and so the
			// same token.
			sendParam.qt = QuestGenerateModel.CreateQuestToken ();
			sendParam.qid = ret.result.quest.questId;
			this.RequestQuestGenerate (sendParam);
		}, string.Empty);
	}

	private void RequestQuestGenerate(QuestGenerateModel.RequestSendForm sendParam)
	{
		NetworkManager.I.Request<QuestGenerateModel.RequestSendForm, QuestGenerateModel>
			(QuestGenerateModel.addres, sendParam, (ret) => {
			if (ret.Error != App.Network.Error.None){
				UIManager.I.CommonUI.OpenDialog (Dialog.Type.YesNo, ret.Error, (sel) => {
					if (sel == Dialog.Result.Yes){
						this.RequestQuestGenerate (sendParam);
					}
					else{
						this.ChangeFatal ();
					}
				});
				return;
			}

			// The collider is lowered only here on the success path, just before the scene change.
			UIManager.I.CommonUI.FrontalCollider = false;
			GlobalDataManager.I.m_CurrentGeneratedQuest = ret.result;
			SoundManager.I.Play(SoundManager.JINGLE.Missionstart);
			SoundManager.I.StopBGM();
			GlobalDataManager.I.isExploreQuest = false;
			GlobalDataManager.I.m_IsInfiniteDungeon = false;
			OutGameManager.I.ChangeScene(OutGameManager.Scene.GoToInGame);
		}, string.Empty);
	}
	#endregion
}
