/*
 * State that offers a continue to revive a player. Update waits in Wait: in co-op it moves
 * straight to Dialog without opening anything, and in solo it opens the dialog once the time scale
 * is above zero. CallRootDialog pauses time and shows a paid-continue confirmation. Its callback
 * restores time and either revives the chosen player and returns to Playing, or moves to
 * StageFail.
 */
using UnityEngine;

/// <summary>
/// Continues state.
/// </summary>
public class StageManagerStateContinue : StageManagerStateBase
{
	private enum Step
	{
		/// <summary>
		/// The wait.
		/// </summary>
		Wait = 0,
		/// <summary>
		/// The dialog.
		/// </summary>
		Dialog,
		/// <summary>
		/// The fade out.
		/// </summary>
		FadeOut
	}

	private Step step = Step.Wait;
	/// <summary>
	/// Slot to revive; values of 0 or below, including the default -1, revive slot 0.
	/// </summary>
	private int m_revivePlayerSlotNo = -1;

	/// <summary>
	/// The revive player slot no.
	/// </summary>
	public int RevivePlayerSlotNo {
		set { m_revivePlayerSlotNo = value; }
	}

	/// <summary>
	/// 初期化処理
	/// </summary>
	/// <param name="sm">StageManager.</param>
	public StageManagerStateContinue(StageManager sm)
	: base(sm) {
	}

	public override void Start() {
		Singleton<InGameManager>.I.virtualStick.SetVirtualStickDisp(false);
	}

	/// <summary>
	/// Calls the root dialog.
	/// </summary>
	private void CallRootDialog() {
		// Set first so Update never opens a second dialog.
		step = Step.Dialog;

		int playerId = 0;
		if (m_revivePlayerSlotNo > 0) {
			playerId = m_revivePlayerSlotNo;
		}
		// The cost comes from continueCostList.one of the current generated quest.
		int cost = Singleton<GlobalDataManager>.I.m_CurrentGeneratedQuest.continueCostList.one;
		string characterName = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.CONTINUE_TARGET);
		if (playerId > 0) {
			characterName = Singleton<InGameManager>.I.players[playerId].unit.Card.name;
		}
		string message = string.Format(Singleton<MessageManager>.I.GetMessage (Message.Common_msg.CONTINUE_QUESTION_SINGLE), characterName);
		string confirmationMessage = Singleton<MessageManager>.I.GetMessage (Message.Common_msg.CONTINUE_CONFIRMATION);
		// Time is halted while the dialog is open and restored first thing in its callback,
		// whichever answer is given.
		Singleton<TimeManager> .I.StopTimeScale ();
		Singleton<InGameManager>.I.ShowContinueWithConfirmationDialog(playerId, message, cost, characterName, confirmationMessage,
			(bool ret) =>
			{
				Singleton<TimeManager>.I.ResetTimeScaleFromStop();

				// 続ける
				if (ret) {
					var continuedPlayer = Singleton<InGameManager>.I.players[playerId];
					var diedPlayer = Singleton<InGameManager>.I.LastPlayingPlayer;
					// 全キャラクターAIモードでCPが消滅し
					if (Singleton<InGameManager>.I.IsAllPlayableModeAI() && diedPlayer != null && continuedPlayer != diedPlayer) {
						// CP入れ替え
						diedPlayer.OnCompleteCharaChangeReturn();
						Singleton<InGameManager>.I.SetupPlayableAIPlayer(diedPlayer, continuedPlayer);
						// 復帰させるキャラクターの衝突処理を予め有効化しておく
						diedPlayer.characterController.enabled = true;
					}
					// Make the revived player the controlled character before it appears and play
					// resumes.
					Singleton<CharacterManager>.I.myChara = continuedPlayer;
					Singleton<InGameManager>.I.AppearPlayer(playerId);
					owner.StateContext.SetState(new StageManagerStatePlaying(owner));
				} else {
					// 続けない
					owner.StateContext.SetState(new StageManagerStateStageFail(owner));
				}
			});
	}

	/// <summary>
	/// 動作処理
	/// </summary>
	public override IState Update() {
		switch (this.step) {
		// コンティニュー待機.
		case Step.Wait:
			bool isCoop = Singleton<CoopManager>.IsValid() && Singleton<CoopManager>.I.IsCoop;
			if (isCoop) {
				this.step = Step.Dialog;
			} else {
				// Waits while the time scale is zero.
				if (Singleton<TimeManager>.I.TimeScale > 0) {
					this.CallRootDialog();
				}
			}
			break;
		// コンティニューダイアログ.
		case Step.Dialog:
			break;
		// コンティニュー後、コンティニュー前のステートにフェードアウト中.
		case Step.FadeOut:
			break;
		}

		return this;
	}
}
