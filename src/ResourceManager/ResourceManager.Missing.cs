/*
 * Builds in-game data by waiting for any asset preload to finish, then loading each stage map and
 * each player unit's card data in turn. m_isInGameExecContinuation serves as the shared cancel
 * flag. It is set on entry, checked before every step, and cleared on success just before
 * onComplete.
 */
using System.Collections;
using UnityEngine;

public partial class ResourceManager
{
	/// <summary>
	/// インゲームデータ生成：クエストの各ステージのマップと、参加ユニットのカードデータを読み込む
	/// （プリロード中はその終わりを待つ。CancelInGameGenerateQuest されたら onComplete は呼ばない）
	/// </summary>
	private IEnumerator LoadInGameGenerateQuestAsync(QuestGenerateModel.Param questData, bool isIntro, System.Action onComplete)
	{
		m_isInGameExecContinuation = true;
		while (IsPreloadInGameAsset && m_isInGameExecContinuation)
		{
			yield return new WaitForEndOfFrame();
		}
		// A flag cleared during the wait means the load was cancelled, so the coroutine exits
		// without touching the in-game flags.
		if (!m_isInGameExecContinuation)
		{
			yield break;
		}

		IsInGameExec = true;
		IsNotCareInGameError = true;

		foreach (QuestGenerateModel.Stage stage in questData.stageDatas)
		{
			if (!m_isInGameExecContinuation)
			{
				break;
			}
			yield return StartCoroutine(LoadInGameStageMap(stage, null));
		}

		foreach (UnitModel.Param unit in GetInGamePlayerUnits())
		{
			if (!m_isInGameExecContinuation)
			{
				break;
			}
			yield return StartCoroutine(Singleton<CharacterManager>.I.LoadCardDefaultData(unit.Card));
		}

		// The busy flags are reset even after a cancel, but onComplete runs only when the flag is
		// still set.
		IsInGameExec = false;
		IsNotCareInGameError = false;
		if (m_isInGameExecContinuation)
		{
			m_isInGameExecContinuation = false;
			Util.SafeInvoke(onComplete);
		}
	}

	/// <summary>
	/// パスリストをまとめて読み込み、結果を retAssets に入れる
	/// </summary>
	public IEnumerator LoadAllAsync(System.Collections.Generic.List<string> paths, UnityEngine.Object owner, AssetsModel retAssets)
	{
		yield return StartCoroutine(LoadAsync(paths, owner, (AssetsModel assets) =>
		{
			foreach (var result in assets.results)
			{
				// Results are merged key by key, overwriting matching keys in retAssets, and this
				// load's Error replaces any earlier one.
				retAssets.results[result.Key] = result.Value;
			}
			retAssets.Error = assets.Error;
		}));
	}
}
