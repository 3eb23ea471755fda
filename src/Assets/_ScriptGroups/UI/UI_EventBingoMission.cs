/*
 * Opens the bingo sheet for one bingo id. OpenImpl requests the bingo info, waits for the reply,
 * takes the first sheet and preloads its assets. It then builds either the monster sheet or the
 * normal sheet and wires that sheet's events to the detail, confirm and reward dialogs here.
 * OnClose hides the view and runs the stored callback once, and OnDestroy releases the assets
 * loaded under this component.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class UI_EventBingoMission : MonoBehaviour
{
	#region Editor properties

	[SerializeField]
	private GameObject m_closeButton = null;

	[SerializeField]
	private Transform m_sheetRoot = null;

	[SerializeField]
	private UIPanel m_panel = null;

	#endregion Editor properties

	#region Member variables

	private Action m_onClose = null;

	private AssetsModel m_assets = null;

	private int m_bingoId = 0;
	private BingoInfoModel.Param m_bingoParam = null;
	private BingoInfoModel.SheetInfo m_sheetInfo = null;

	bool m_isMonsterBingo = false;
	#endregion Member variables

	#region public methods

	public void Open(int bingoId, Action onClose)
	{
		m_bingoId = bingoId;
		m_onClose = onClose;

		// Kept hidden until the sheet is built, so loading cannot be cut short through it.
		m_closeButton.TrySetActive(false);

		StartCoroutine(OpenImpl());
	}

	private void OnDestroy()
	{
		m_assets = null;

		if (Singleton<ResourceManager>.IsValid()) {
			// Releases what LoadAssets loaded with this component as owner; this is skipped when
			// the ResourceManager singleton is no longer valid.
			Singleton<ResourceManager>.I.Unload(this);
		}
	}

	#endregion public methods

	#region Private methods

	private IEnumerator OpenImpl()
	{
		bool request = false;
		BingoInfoSendParam sendParam = new BingoInfoSendParam();
		sendParam.bingoId = m_bingoId;
		BingoInfoModel response = null;

		Singleton<NetworkManager>.I.Request<BingoInfoSendParam, BingoInfoModel>(
			BingoInfoModel.INFO_URL, 
			sendParam,
			delegate(BingoInfoModel result) 
			{
				m_bingoParam = result.result;
				response = result;
				request = true;
			},
			string.Empty);

		// The request reports back by callback, so this loop yields one frame at a time until the
		// callback has run.
		while (!request) {
			yield return null;
		}

		// On an error, the dialog's OK button closes the view.
		if (response != null && response.Error != App.Network.Error.SUCCESS) {
			Singleton<UIManager>.I.CommonUI.OpenDialog(
				Dialog.Type.OK,
				response.Error,
				delegate(Dialog.Result result)
				{
					OnClose();
				});
			yield break;
		}

		// Only the first sheet is shown; with no sheet the view closes at once and the callback
		// fires.
		if (m_bingoParam != null && m_bingoParam.bingoInfo != null && m_bingoParam.bingoInfo.Count > 0) {
			m_sheetInfo = m_bingoParam.bingoInfo[0];
		}

		if (m_sheetInfo == null) {
			OnClose();
			yield break;
		}

		// モンスターレーダーミッションか？
		m_isMonsterBingo = (m_sheetInfo.bingoType == 2);

		// Assets must be loaded first because CreateSheet hands m_assets to the sheet.
		yield return StartCoroutine(LoadAssets());

		CreateSheet();

		// The monster sheet closes through its own m_OnClose event, so the close button is shown
		// only for the normal sheet.
		m_closeButton.TrySetActive(!m_isMonsterBingo);
    }

	private IEnumerator LoadAssets()
	{
		List<string> paths = new List<string>();
		UI_BingoUtil.GetPreloadPaths(m_bingoParam.bingoInfo, ref paths);

		yield return StartCoroutine(Singleton<ResourceManager>.I.LoadAsync(
			paths,
			this,
			delegate(AssetsModel assets) {
				// Stored for CreateSheet.
				m_assets = assets;
			},
			true, false, true, false));
	}

	/// <summary>
	/// ビンゴシートを描画する
	/// </summary>
	private void CreateSheet()
	{
		// モンスターレーダーミッションの場合はこっち
		if (m_isMonsterBingo) {
			UI_MonsterBingoMissionSheet sheetUI = UI_Util.CreateUI<UI_MonsterBingoMissionSheet>(transform);
			sheetUI.SetButtonEnabled(true);
			sheetUI.m_OnOpenDetail += OpenDetail;
			sheetUI.m_OnNextButton += OpenNextReward;
			sheetUI.m_OnCompleteButton += OpenCompleteReward;
			sheetUI.m_OnClose += OnClose;
			sheetUI.SetAssets(m_assets, m_sheetInfo, false);
			sheetUI.Apply(m_sheetInfo);
		}
		// ビンゴミッションの場合はこっち
		else {
			UI_BingoMissionSheet sheet = UI_Util.CreateUI<UI_BingoMissionSheet>(transform);
			sheet.SetButtonEnabled(true);
			sheet.onOpenConfirm += OpenConfirm;
			sheet.onNextButton += OpenNextReward;
			sheet.onCompleteButton += OpenCompleteReward;
			sheet.SetAssets(m_assets, m_sheetInfo, false);
			sheet.Apply(m_sheetInfo);
		}
	}

	#endregion Private methods

	#region Event methods

	public void OnButton(GameObject buttonObj)
	{
		// Buttons are told apart by GameObject name, and any name other than CloseButton is
		// ignored.
		switch (buttonObj.name) {
		case "CloseButton":
			OnClose();
			break;
		}
	}

	/// <summary>
	/// 閉じる
	/// </summary>
	private void OnClose()
	{
		// An already hidden view counts as closed, so the callback cannot run twice.
		if (!gameObject.activeSelf) {
			return;
		}

		gameObject.TrySetActive(false);

		Util.SafeInvoke(m_onClose);
		m_onClose = null;
	}

	// 報酬確認画面を開く
	private void OpenConfirm(TownMissionModel.Param mission)
	{
		// A null mission is ignored, and the dialog destroys itself when it closes.
		if (mission == null) {
			return;
		}

		UI_TownMissionConfirm dialog = UI_Util.CreateUI<UI_TownMissionConfirm>(transform);
		dialog.Open(mission, delegate() {
			Destroy(dialog.gameObject);
		});
		// 達成済み強制表示
		dialog.ChangeDialogObject(mission.IsAchieved);
	}

	// 詳細画面を開く
	private void OpenDetail(UI_MonsterBingoMissionSheetItem item)
	{
		if (item == null) {
			return;
		}

		UI_MonsterBingoDetail detail = UI_Util.CreateUI<UI_MonsterBingoDetail>(transform);

		detail.SetItem(item);
		detail.SetCloseHandler(delegate(UI_MonsterBingoDetail rootObj) {
			Destroy(detail.gameObject);
		});
		detail.Setup();
	}

	//ボタンをタッチしたら列の一番下にある報酬の確認画面が表示される
	private void OpenNextReward()
	{
		// Shows the line reward at lineCurrentNum with the full line list under it; the dialog
		// destroys itself on close.
		UI_EventBingoMissionConfirm confirm = UI_Util.CreateUI<UI_EventBingoMissionConfirm>(transform);
		confirm.Open(m_sheetInfo.lineRewardList, m_sheetInfo.lineCurrentNum, m_isMonsterBingo, new Action(() => {
			Destroy(confirm.gameObject);
		}));
	}

	//ボタンをタッチしたらシートクリア報酬の確認画面が表示される
	private void OpenCompleteReward()
	{
		UI_EventBingoMissionConfirm confirm = UI_Util.CreateUI<UI_EventBingoMissionConfirm>(transform);
		// Shows the sheet-clear reward with the line list under it.
		confirm.Open(m_sheetInfo.sheetReward, m_sheetInfo.lineRewardList, m_sheetInfo.lineCurrentNum, new Action(() => {
			Destroy(confirm.gameObject);
		}));
	}

	#endregion Event methods
}
