/*
 * Shows one selected match-up for voting and sends votes. Setup stores the shared
 * VoteTournamentWork, and UpdateView fills the names, CV labels, vote counts, ratio gauge, each
 * section's remaining votes, the operation text and the round-type sprite. The vote buttons go
 * through OnButton to ConfirmVote, which fires the confirm callback and opens a Yes/No dialog. On
 * Yes, RequestVote posts one vote. On success it copies the returned section state into the work
 * data, redraws, and then reports through the vote-end callback. SetDelegates and Setup must run
 * before any button is used.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// VS演出系ビュー
/// </summary>
public class UI_VoteMatchUpTopView : UI_VoteMatchUpViewBase
{
	/// <summary>
	/// ラウンド種別なしの場合のスプライト名フォーマット
	/// </summary>
	const string ROUND_TYPE_SPRITE_NAME_FORMAT = "txt_vote_tournament_{0:D2}";


	#region Protected Fields

	/// <summary>
	/// キャラ情報表示UI
	/// </summary>
	[SerializeField]
	protected UnitInfo[]	m_UnitInfo;

	/// <summary>
	/// 投票割合グラフ
	/// </summary>
	[SerializeField]
	protected VotesGuage	m_VotesGuage;

	/// <summary>
	/// 残り件数ラベル
	/// </summary>
	[SerializeField]
	protected UILabel[]		m_RestVoteLabels;

	/// <summary>
	/// 操作説明文テキスト
	/// </summary>
	[SerializeField]
	protected UILabel		m_OperationLabel;

	/// <summary>
	/// ボタン群
	/// </summary>
	[SerializeField]
	protected UIButton[]	m_UIButtons;

	/// <summary>
	/// 頂点にあるVSアイコンの表示先Transform
	/// </summary>
	[SerializeField]
	protected Transform		m_VSIconRoot;

	/// <summary>
	/// ラウンド種別スプライト
	/// </summary>
	[SerializeField]
	UISprite m_SpriteRoundType;

	#endregion Protected Fields

	#region Private Fields

	/// <summary>
	/// 一覧ボタンデリゲート
	/// </summary>
	private Action m_OnButtonList;

	/// <summary>
	/// 投票が確定したときに呼ばれるイベントデリゲート
	/// </summary>
	private Action<int> m_OnVoteEnd;

	/// <summary>
	/// 投票を確認したときに呼ばれるイベントデリゲート
	/// </summary>
	private Action<int> m_OnVoteConfirm;


	/// <summary>
	/// ワークデータ設定先
	/// </summary>
	VoteTournamentWork m_Work;

	#endregion Private Fields

	/// <summary>
	/// VSアイコン
	/// </summary>
	public Transform VSIconRoot
	{
		get { return m_VSIconRoot; }
	}

	#region Public Method

	/// <summary>
	/// 各種コールバック設定
	/// </summary>
	/// <param name="onButtonList"></param>
	/// <param name="onVoteEnd"></param>
	/// <param name="onVoteConfirm"></param>
	public void SetDelegates(Action onButtonList, Action<int> onVoteEnd, Action<int> onVoteConfirm)
	{
		m_OnButtonList			= onButtonList;
		m_OnVoteEnd				= onVoteEnd;
		m_OnVoteConfirm			= onVoteConfirm;
	}
	
	/// <summary>
	/// ビュー再セットアップ
	/// </summary>
	/// <param name="work"></param>
	public void Setup(VoteTournamentWork work)
	{
		// The work's selected section and match-up indices must already be valid, because
		// UpdateView reads them at once.
		m_Work	= work;

		UpdateView();
	}


	/// <summary>
	/// ビューのアップデート
	/// </summary>
	private void UpdateView()
	{
		// The separator is fetched once and reused for both the CV labels and the remaining-vote
		// labels.
		var separator = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.COMMON_COLON);

		// 左右キャラの名前、CV、投票数

		for(int i = 0; i < m_Work.SelectedMatchUp.matchUpCharaInfoList.Count; ++i)
		{
			// m_UnitInfo and m_UIButtons are indexed in step with matchUpCharaInfoList, so they
			// need at least as many entries as there are characters.
			CardModel.Param card = m_Work.FindCardModelFromSelectedSection(m_Work.SelectedMatchUp.matchUpCharaInfoList[i].no);

			// The sub label is built as the CV message, the separator and then the CV name.
			m_UnitInfo[i].SetLabels(card.name, string.Format("{0}{1}{2}"
				, Singleton<MessageManager>.I.GetMessage(Message.Common_msg.CMN_CV)
				, separator
				, card.cvName));

			// The button for this character is enabled only while the selected section has votes
			// left and this character's number is not already in voteNoList.
			m_UnitInfo[i].SetVotesLabel(m_Work.SelectedMatchUp.matchUpCharaInfoList[i].votes);


			// 投票上限到達してたらボタン非活性


			m_UIButtons[i].isEnabled = (m_Work.SelectedSection.current.remainingNum > 0
				&& !m_Work.SelectedSection.current.voteNoList.Contains(m_Work.SelectedMatchUp.matchUpCharaInfoList[i].no));
		}

		// 投票ゲージ

		m_VotesGuage.Show(m_Work.SelectedMatchUp.matchUpCharaInfoList[0].votes, m_Work.SelectedMatchUp.matchUpCharaInfoList[1].votes);


		// 残り件数表記-各セクションの残り投票件数表記を更新

		for(int i = 0; i < m_Work.MasterData.sectionList.Count; ++i)
		{
			// One label per section, in sectionList order, so m_RestVoteLabels needs at least as
			// many entries as there are sections.
			m_RestVoteLabels[i].text = string.Format("{0}{1}{2}"
				, m_Work.MasterData.sectionList[i].sectionName
				, separator
				, m_Work.MasterData.sectionList[i].current.remainingNum);
		}


		// 操作説明ラベル

		m_OperationLabel.text = m_Work.MasterData.voteOperationText;


		// ラウンド種別アイコン

		if(m_Work.SelectedMatchUp.roundType != 0)
		{
			m_SpriteRoundType.enabled = true;
			// The D2 format pads the round type to two digits; a round type of 3 selects
			// "txt_vote_tournament_03".
			m_SpriteRoundType.spriteName = string.Format(ROUND_TYPE_SPRITE_NAME_FORMAT, m_Work.SelectedMatchUp.roundType);
			m_SpriteRoundType.MakePixelPerfect();
			// The scale is set after MakePixelPerfect, so the 0.9 reduction applies to the
			// sprite's native size.
			m_SpriteRoundType.transform.localScale = new Vector3(0.9f, 0.9f, 0.9f);
		}
		else
		{
			// A round type of 0 shows no round icon.
			m_SpriteRoundType.enabled = false;
		}
	}

	/// <summary>
	/// 表示開始
	/// </summary>
	public override void Show()
	{
		gameObject.SetActive(true);
	}


	/// <summary>
	/// メニュー消去
	/// </summary>
	public override void Hide()
	{
		gameObject.SetActive(false);
	}

	#endregion Public Method


	#region GUI Event Method

	void OnButton(GameObject obj)
	{
		// Handlers are matched by GameObject name, so the names must match the button objects
		// exactly; any other name does nothing.
		switch(obj.name)
		{

			// 投票作品一覧へ
			case "Button List":
				Util.SafeInvoke(m_OnButtonList);		// リクエスト部分はめんどくさいので向こうにお願いする。
				break;


			// 左に投票
			case "ButtonVoteLeft":
				// Index 0 means the left character and 1 the right one, matching the order of
				// matchUpCharaInfoList.
				ConfirmVote(0);
				break;
			// 右に投票
			case "ButtonVoteRight":
				ConfirmVote(1);
				break;
		}
	}

	#endregion GUI Event Method


	#region Private Method

	/// <summary>
	/// 確認ダイアログを表示して、YESだったらリクエストを送るメソッドに引き渡します。
	/// </summary>
	private void ConfirmVote(int index)
	{
		// The card is looked up before the dialog opens, so the closures can use its name in both
		// the confirm message and the result message.
		CardModel.Param card = m_Work.FindCardModelFromSelectedSection(m_Work.SelectedMatchUp.matchUpCharaInfoList[index].no);

		// The confirm callback fires before the dialog opens, whatever the player answers.
		Util.SafeInvoke(m_OnVoteConfirm, index);

		Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, string.Format(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.VOTE_TOURNAMENT_MESSAGE_CONFIRM), card.name), (r) =>
			{
				// A No answer closes the dialog and sends nothing.
				if(r == Dialog.Result.Yes)
				{
					// リクエスト送信
					RequestVote(index, card);
				}
			}, false);
	}
	#endregion Private Method

	#region リクエスト

	/// <summary>
	/// 投票内容を投げてダイアログを出して終了させる
	/// </summary>
	private void RequestVote(int index, CardModel.Param card)
	{
		// Each request spends exactly one vote (useNum 1) on the chosen character's number in the
		// selected section.
		var parameter	= new VoteTournamentExecModel.PostParameter
		{
			section	= m_Work.SelectedSection.id,
			useNum	= 1,
			voteId	= m_Work.MasterData.voteId,
			no		= m_Work.SelectedMatchUp.matchUpCharaInfoList[index].no,
		};


		// The coroutine runs on this component, so deactivating the GameObject through Hide stops
		// a pending request.
		StartCoroutine(Singleton<NetworkManager>.I.RequestCoroutine<VoteTournamentExecModel.PostParameter, VoteTournamentExecModel>
			(
				VoteTournamentExecModel.URL,
				parameter,
				(r) =>
				{
					if(r.error == 0)
					{
						// Replacing current with the server's state refreshes remainingNum and
						// voteNoList, which UpdateView then uses to update the labels and buttons.
						m_Work.SelectedSection.current = r.result.current;

						// ビューを更新
						UpdateView();

						// ダイアログ表示
						Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, string.Format(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.VOTE_TOURNAMENT_MESSAGE), card.name),
							(dialogResult) =>
							{
								// The vote-end callback runs only after the player closes the OK
								// dialog.
								Util.SafeInvoke(m_OnVoteEnd, index);
							}, false);
					}
					else if(r.error == 29010)
					{
						// 投票期間外

						Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, Singleton<MessageManager>.I.GetMessage(Message.Common_msg.NETWORK_ERROR_VOTE_NOT_OPEN),
							(result) =>
							{
								// The player closes the dialog and is sent back to the Area scene.
								Singleton<OutGameManager>.I.ChangeScene(OutGameManager.Scene.Area, true);
							}, false);
					}
					else if(r.error == 29006)
					{
						// ランク不足

						Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, Singleton<MessageManager>.I.GetMessage(Message.Common_msg.NETWORK_ERROR_NOT_RANK),
							(result) =>
							{
								// Same handling as the error above: back to the Area scene once
								// the dialog is closed.
								Singleton<OutGameManager>.I.ChangeScene(OutGameManager.Scene.Area, true);
							}, false);
					}
					else
					{
						// For any other error, Yes calls RequestVote again with the same index and
						// card, as many times as the player keeps choosing Yes. No returns to the
						// Area scene.
						Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, r.Error, (sel) =>
						{
							if(sel == Dialog.Result.Yes)
							{
								RequestVote(index, card);
							}
							else
							{
								Singleton<OutGameManager>.I.ChangeScene(OutGameManager.Scene.Area, true);
							}
						});
					}
				},
				string.Empty
			)
		);
	}

	#endregion リクエスト

}
