/*
 * Plays the bingo part of the result screen. It loads assets for all sheet entries, builds one
 * sheet UI from the first entry, then plays each entry in order on that same sheet. For a cleared
 * step, PlaySheet shows cleared missions, rewards, bingo lines, completion and advanced job item
 * rewards, and text dialogs, then waits for a short tap. OnShortTap, subscribed in Open and
 * removed after the last entry, sets m_isClose. onClose is invoked once when the sequence ends.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class UI_ResultMonsterBingoMission : MonoBehaviour
{
	[SerializeField]
	private Transform m_sheetRoot;

	private Action m_onClose;
	private UI_MonsterBingoMissionSheet m_bingoSheet;
	private AssetsModel m_assets;
	private List<BingoInfoModel.SheetInfo> m_bingoInfo;
	private bool m_isClose;

	public void Open(List<BingoInfoModel.SheetInfo> bingoInfo, Action onClose)
	{
		m_bingoInfo = bingoInfo;
		m_onClose = onClose;
		m_isClose = false;
		// Subscribed before loading so the handler is in place during playback. OpenImpl removes
		// it after the last sheet.
		Gesture.onShortTapE += OnShortTap;
		StartCoroutine(OpenImpl());
	}

	private IEnumerator OpenImpl()
	{
		// Loading must finish first, since CreateSheet passes m_assets to the sheet.
		yield return StartCoroutine(LoadAssets());
		CreateSheet();

		yield return null;

		for (int i = 0; i < m_bingoInfo.Count; i++)
		{
			yield return StartCoroutine(PlaySheet(m_bingoInfo[i]));
		}

		// Clearing after the invoke keeps the callback from running twice.
		Util.SafeInvoke(m_onClose);
		m_onClose = null;

		Gesture.onShortTapE -= OnShortTap;
	}

	private IEnumerator LoadAssets()
	{
		var path = new List<string>();
		UI_BingoUtil.GetResultPreloadPaths(m_bingoInfo, ref path);

		yield return StartCoroutine(Singleton<ResourceManager>.I.LoadAsync(path, this, ret => m_assets = ret));
	}

	private void CreateSheet()
	{
		// Only the first entry builds the sheet, so bingoInfo must not be empty. Later entries
		// reuse it through Apply.
		var sheetInfo = m_bingoInfo[0];

		m_bingoSheet = UI_Util.CreateUI<UI_MonsterBingoMissionSheet>(transform);
		Util.SetLayerInChildren(m_bingoSheet.transform, gameObject.layer);
		m_bingoSheet.SetButtonEnabled(false);
		m_bingoSheet.SetAssets(m_assets, sheetInfo, true);
	}

	private IEnumerator PlaySheet(BingoInfoModel.SheetInfo sheetInfo)
	{
		m_bingoSheet.Apply(sheetInfo);

		m_bingoSheet.PlayOpen();

		yield return new WaitForSeconds(0.75f);
		// A sheet not cleared this time only opens and closes, about 1.5 s in all.
		if (!sheetInfo.IsCurrentClear())
		{
			yield return new WaitForSeconds(0.25f);
			m_bingoSheet.PlayClose();
			yield return new WaitForSeconds(0.5f);
			yield break;
		}

		// Sorting a copy by position leaves sheetInfo.squareInfo's order unchanged.
		var squareInfoList = new List<BingoInfoModel.SquareInfo>(sheetInfo.squareInfo);
		squareInfoList.Sort((x, y) => x.position - y.position);

		yield return StartCoroutine(m_bingoSheet.PlayClearMission(squareInfoList));
		yield return new WaitForSeconds(0.25f);

		yield return StartCoroutine(m_bingoSheet.ShowRewardDialog(squareInfoList, transform));

		if (sheetInfo.IsPlayBingoEffect() && sheetInfo.IsComplete())
		{
			yield return StartCoroutine(m_bingoSheet.PlayLineEffect(sheetInfo));
			yield return StartCoroutine(m_bingoSheet.PlayLogoEffect(BingoEffectType.Bingo, true, 1.5f));
			yield return new WaitForSeconds(0.25f);
			yield return StartCoroutine(m_bingoSheet.PlayLogoEffect(BingoEffectType.Complete, false));
		}
		else if (sheetInfo.IsPlayBingoEffect())
		{
			yield return StartCoroutine(m_bingoSheet.PlayLineEffect(sheetInfo));
			yield return StartCoroutine(m_bingoSheet.PlayLogoEffect(BingoEffectType.Bingo));
		}
		else
		{
			yield return new WaitForSeconds(0.25f);
		}

		int bingoCount = 0;
		// Counts IsBingo hits for indexes 0 to 7. ShowLineReward starts from lineCurrentNum minus
		// this count. For example, 5 lines with 2 new ones starts at 3.
		for (int i = 0; i < 8; i++)
		{
			if (sheetInfo.IsBingo(i))
			{
				++bingoCount;
			}
		}

		if (bingoCount > 0)
		{
			yield return new WaitForSeconds(0.25f);
			yield return StartCoroutine(ShowLineReward(sheetInfo.lineRewardList, sheetInfo.lineCurrentNum - bingoCount, bingoCount));
		}

		if (sheetInfo.IsComplete())
		{
			yield return new WaitForSeconds(0.25f);
			yield return StartCoroutine(ShowCompleteReward(sheetInfo.sheetReward));
		}

		// 上位進化素材報酬
		QuestCompleteModel.ResultAdvancedJobItem advancedJobItemResult = sheetInfo.advancedJobItemRewards;
		if (advancedJobItemResult != null && !advancedJobItemResult.IsEmpty)
		{
			var param = UI_ResultAdvancedJobItemDialog.PlayParam.Convert(advancedJobItemResult);
			bool isAdvancedJobDialogClose = false;

			// Like the text dialogs below, this polls each frame until the dialog's close callback
			// sets the flag.
			UI_ResultAdvancedJobItemDialog.Play(param, () =>
			{
				isAdvancedJobDialogClose = true;
			});

			while(!isAdvancedJobDialogClose)
			{
				yield return null;
			}
		}

		foreach (var dialogText in sheetInfo.dialogText)
		{
			var isOpenDialog = true;
			Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, dialogText, ret =>
			{
				isOpenDialog = false;
			});

			while (isOpenDialog)
			{
				yield return null;
			}
		}

		// Resetting just before waiting means a tap made during the earlier effects does not skip
		// this wait.
		m_isClose = false;
		while (!m_isClose)
		{
			yield return null;
		}

		m_bingoSheet.PlayClose();

		// Only a completed sheet that is not the last plays the Next logo and calls DestroyItem
		// before the next entry is applied.
		if (sheetInfo.IsComplete() && !sheetInfo.IsLastSheet())
		{
			yield return StartCoroutine(m_bingoSheet.PlayLogoEffect(BingoEffectType.Next, true));
			m_bingoSheet.DestroyItem();
			yield return null;
		}
		else
		{
			yield return new WaitForSeconds(0.5f);
			yield break;
		}

	}

	private IEnumerator ShowLineReward(List<BingoInfoModel.LineRewardInfo> lineRewards, int currentLine, int bingoCount)
	{
		// Each call creates its own reward UI. The close callback destroys it and ends the wait,
		// and ShowCompleteReward follows the same pattern.
		var isClose = false;
		var ui = UI_Util.CreateUI<UI_MonsterBingoMissionAchieveReward>(transform);
		ui.Open(lineRewards, currentLine, bingoCount, () =>
		{
			Destroy(ui.gameObject);
			isClose = true;
		});

		while (!isClose)
		{
			yield return null;
		}
	}

	private IEnumerator ShowCompleteReward(TownMissionModel.Param reward)
	{
		var isClose = false;
		var ui = UI_Util.CreateUI<UI_MonsterBingoMissionAchieveReward>(transform);
		ui.OpenComplete(reward, () =>
		{
			Destroy(ui.gameObject);
			isClose = true;
		});

		while (!isClose)
		{
			yield return null;
		}
	}

	private void OnShortTap(Vector2 screen_pos)
	{
		m_isClose = true;
	}
}
