/*
 * Plays a quest's talk scene when shown with a SelectTalkQuestEvent. When the talk ends, it logs
 * whether the talk was skipped, may report the read to the server and show rewards, then sends
 * CompleteReadTalkEvent to all controllers and closes itself as a modal. The server path runs
 * _CompleteReadTalk, which waits on RequestTalkEnd's callback before opening the reward dialog.
 * The other path sends the event at once with ResultViewMode.None.
 */
using System;
using System.Collections;

namespace CoopPortal
{
	public class TalkEventView : StackableViewBase
	{
		public const string AssetPath = "UI/Prefabs/Coop/TalkEventView";

		public override IEnumerator Show(object param)
		{
			var ev = param as SelectTalkQuestEvent;
			// Any other parameter leaves the view open with nothing shown.
			if (ev == null)
			{
				yield break;
			}

			// Show returns as soon as the talk is opened; the rest runs from the talk's end
			// callback.
			this.Open(ev.QuestId, ev.TalkName, ev.IsNeedNotifyServer);
		}

		private void Open(int questId, string talkName, bool isNeedNotifyServer)
		{
			Singleton<UIManager>.I.CommonUI.OpenTalk(talkName, base.gameObject, delegate (bool hasSkiped)
			{
				SendTalkEndLog(questId, hasSkiped);

				if (isNeedNotifyServer)
				{
					StartCoroutine(this._CompleteReadTalk(questId, new Action(OnCompletePostReadTalk)));
				}
				else
				{
					this.m_Manager.SendViewEvent(new CompleteReadTalkEvent(questId, CoopTalkReadModel.ResultViewMode.None), ControllerFilter.All);
					OnCompletePostReadTalk();
				}
			});
		}

		private void OnCompletePostReadTalk()
		{
			this.m_UIStacker.CloseModal(null);
		}

		private IEnumerator _CompleteReadTalk(int questId, Action onComplete)
		{
			this.m_Manager.SetFrontalCollider(false);
			CoopTalkReadModel.Param result = null;
			bool isSucess = true;
			RequestTalkEnd(questId, delegate (bool success, CoopTalkReadModel.Param ret)
			{
				isSucess = success;
				result = ret;
			});
			// Waits until RequestTalkEnd reports a result or a failure; retries chosen in the
			// Yes/No dialog keep this loop waiting.
			while (result == null && isSucess)
			{
				yield return null;
			}

			// On failure the game switches to the fatal out-game scene, and the view still asks to
			// be closed.
			if (isSucess == false)
			{
				// リクエストが失敗した場合は無効化
				SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
				Util.SafeInvoke(onComplete);
				yield break;
			}
			this.m_Manager.SetFrontalCollider(true);

			UI_AreaTalkReadReward rewardDialog = (!Singleton<OutGameManager>.IsValid()) ? null : Singleton<OutGameManager>.I.Menu.AreaTalkReadReward;
			if (rewardDialog != null)
			{
				bool isFinished = false;
				rewardDialog.SetupReward(result, delegate
				{
					rewardDialog.ResetDelegateFunc();
					rewardDialog.Close(false);
					isFinished = true;
				});
				while (!isFinished)
				{
					yield return null;
				}
			}

			this.m_Manager.SendViewEvent(new CompleteReadTalkEvent(questId, result.ResultViewMode), ControllerFilter.All);
			Util.SafeInvoke(onComplete);
		}


		private void RequestTalkEnd(int questId, Action<bool, CoopTalkReadModel.Param> onComplete)
		{
			var param = new CoopTalkReadModel.CoopTalkReadPostParameter();
			param.qid = questId;
			Singleton<NetworkManager>.I.Request<CoopTalkReadModel.CoopTalkReadPostParameter, CoopTalkReadModel>(
				CoopTalkReadModel.URL, param, delegate (CoopTalkReadModel r)
				{
					if (r == null || r.Error != 0)
					{
						// A null response is reported with error None; Yes re-sends the same
						// request with the same callback, and No reports failure with no result.
						Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, (r != null) ? r.Error : App.Network.Error.None, delegate (Dialog.Result sel)
						{
							if (sel == Dialog.Result.Yes)
							{
								RequestTalkEnd(questId, onComplete);
							}
							else
							{
								Util.SafeInvoke(onComplete, false, null);
							}
						});
					}
					else
					{
						Util.SafeInvoke(onComplete, true, r.result);
					}
				}, string.Empty);
		}

		private void SendTalkEndLog(int questId, bool hasSkipped)
		{
			var param = new CoopTalkReadLogModel.CoopTalkReadLogPostParameter();
			param.qid = questId;
			param.skipFlg = hasSkipped ? 1 : 0;
			// The log response is ignored, so the end of the talk does not wait on it.
			Singleton<NetworkManager>.I.Request<CoopTalkReadLogModel.CoopTalkReadLogPostParameter, CoopTalkReadModel>(
				CoopTalkReadLogModel.URL, param, delegate (CoopTalkReadModel r)
				{
					return;
				}, string.Empty);
		}
	}
}
