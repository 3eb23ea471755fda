/*
 * Loads the character assets a scene needs before a unit is shown. Each public entry point picks a
 * JobStyleScene and, where relevant, a model override and a motion list, then hands off to
 * LoadUnitAssets. That coroutine first loads the card's default data, then extend data for the
 * card and the weapon when their ids are positive. It then requests every model and motion path in
 * one ResourceManager.LoadAsync call. Loaders that take a list run LoadUnitAssets for one unit
 * after another, each waiting for the previous one to finish.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// キャラクターマネージャー（シーン別のユニット読み込み）
/// </summary>
public partial class CharacterManager : Singleton<CharacterManager>
{
	/// <summary> キャラクター追加時の通知 </summary>
	private AddCharacterHandler eyr;

	/// <summary>
	/// ユニットのデフォルト・拡張データを読み、モデル・武器・モーションのアセットを読み込む
	/// </summary>
	private IEnumerator LoadUnitAssets(UnitModel.Param unit, CardModel.Param.JobStyleScene scene, int modelId, List<string> motionPaths)
	{
		// A null unit or card ends the coroutine at once, so nothing is loaded and the caller's
		// yield simply completes.
		if (unit == null || unit.Card == null)
		{
			yield break;
		}
		// Default data is waited on before any path is built below; extend data follows only when
		// ExtendDataId is positive.
		yield return StartCoroutine(LoadCardDefaultData(unit.Card));

		if (0 < unit.Card.ExtendDataId)
		{
			yield return StartCoroutine(LoadCardExtendData(unit.Card));
		}
		if (unit.Weapon != null && 0 < unit.Weapon.styleId)
		{
			yield return StartCoroutine(LoadWeaponExtendData(unit.Weapon));
		}

		var paths = new List<string>();
		// A positive modelId overrides the card's own model; zero or a negative value falls back
		// to Card.GetModelId().
		paths.Add(CardModel.Param.GetModelPath(0 < modelId ? modelId : unit.Card.GetModelId(), scene));
		if (unit.Weapon != null)
		{
			paths.Add(WeaponModel.GetModelPath(unit.Weapon.appearanceId));
			// Double swords add a second weapon model path, from the same appearanceId with the
			// extra flag set to true.
			if (unit.Card.WeaponType == Refer.WeaponType.DoubleSword)
			{
				paths.Add(WeaponModel.GetModelPath(unit.Weapon.appearanceId, true));
			}
		}
		// With no list from the caller, only the idle, walk and run motions for this scene are
		// loaded.
		if (motionPaths == null)
		{
			motionPaths = new List<string>();
			motionPaths.Add(CardModel.Param.GetMotionPath(unit.GetIdleMotion(0, scene)));
			motionPaths.Add(CardModel.Param.GetMotionPath(unit.GetWalkMotion(0, scene)));
			motionPaths.Add(CardModel.Param.GetMotionPath(unit.GetRunMotion(0, scene)));
		}
		for (int i = 0; i < motionPaths.Count; ++i)
		{
			// Empty entries and duplicates, including ones already among the model paths, are
			// skipped so each path is requested once.
			if (!string.IsNullOrEmpty(motionPaths[i]) && !paths.Contains(motionPaths[i]))
			{
				paths.Add(motionPaths[i]);
			}
		}

		// All collected paths go out in a single batched load, with this manager passed as the
		// owner.
		yield return StartCoroutine(Singleton<ResourceManager>.I.LoadAsync(paths, this));
	}

	private IEnumerator LoadUnitsAssets(List<UnitModel.Param> units, CardModel.Param.JobStyleScene scene)
	{
		if (units == null)
		{
			yield break;
		}
		for (int i = 0; i < units.Count; ++i)
		{
			yield return StartCoroutine(LoadUnitAssets(units[i], scene, 0, null));
		}
	}

	/// <summary> エリア用（isHero: 街歩きの主人公、replaceModelId: 差し替えモデル） </summary>
	public IEnumerator LoadUnitForArea(UnitModel.Param unit, bool isHero = false, int replaceModelId = 0)
	{
		// The replacement model applies only to the hero; for any other unit replaceModelId is
		// ignored and 0 keeps the card's model.
		yield return StartCoroutine(LoadUnitAssets(unit, CardModel.Param.JobStyleScene.Area, isHero ? replaceModelId : 0, null));
	}

	public IEnumerator LoadUnitsForInn(List<UnitModel.Param> units)
	{
		yield return StartCoroutine(LoadUnitsAssets(units, CardModel.Param.JobStyleScene.Inn));
	}

	public IEnumerator LoadUnitsForInGame(List<UnitModel.Param> units)
	{
		yield return StartCoroutine(LoadUnitsAssets(units, CardModel.Param.JobStyleScene.InGame));
	}

	/// <summary> 演出（カットシーン）用 </summary>
	public IEnumerator LoadUnitsForDirect(List<UnitModel.Param> units)
	{
		yield return StartCoroutine(LoadUnitsAssets(units, CardModel.Param.JobStyleScene.None));
	}

	public IEnumerator LoadUnitsTeamEdit(List<UnitModel.Param> units)
	{
		if (units == null)
		{
			yield break;
		}
		for (int i = 0; i < units.Count; ++i)
		{
			// Each unit supplies its own team-edit motion list, which replaces the idle, walk and
			// run default.
			yield return StartCoroutine(LoadUnitAssets(units[i], CardModel.Param.JobStyleScene.TeamEdit, 0, units[i].GetMotionPathsTeamEdit()));
		}
	}

	public IEnumerator LoadUnitForSoulBoard(UnitModel.Param unit)
	{
		yield return StartCoroutine(LoadUnitAssets(unit, CardModel.Param.JobStyleScene.SoulBoard, 0, unit.GetMotionPathsSoulBoard()));
	}

	public IEnumerator LoadUnitsCharaGacha(List<UnitModel.Param> units, bool isMulti)
	{
		if (units == null)
		{
			yield break;
		}
		for (int i = 0; i < units.Count; ++i)
		{
			// isMulti is passed to the card, which picks the gacha motion set.
			yield return StartCoroutine(LoadUnitAssets(units[i], CardModel.Param.JobStyleScene.Gacha, 0, units[i].Card.GetMotionPathsCharaGacha(isMulti)));
		}
	}

	/// <summary> 装備画面用（所持武器の拡張データ・モデルも読む） </summary>
	public IEnumerator LoadUnitForEquip(UnitModel.Param unit, List<WeaponModel.Param> weapons)
	{
		if (weapons != null)
		{
			// Extend data for every listed weapon is loaded first, before the unit's own assets.
			yield return StartCoroutine(LoadWeaponExtendDatas(weapons));
		}
		yield return StartCoroutine(LoadUnitAssets(unit, CardModel.Param.JobStyleScene.Equip, 0, unit.GetMotionPathEquip(weapons)));
	}

	/// <summary> 着せ替え用（actionIdList: 撮影で使うアクションID） </summary>
	public IEnumerator LoadUnitForCostumeChange(UnitModel.Param unit, int modelId, bool isChangeModel, int[] actionIdList)
	{
		// The list always starts with the costume-scene idle motion, then adds one photo-studio
		// action per id; a null actionIdList leaves only the idle motion.
		var motionPaths = new List<string>();
		motionPaths.Add(CardModel.Param.GetMotionPath(unit.GetIdleMotion(0, CardModel.Param.JobStyleScene.Costume)));
		if (actionIdList != null)
		{
			for (int i = 0; i < actionIdList.Length; ++i)
			{
				motionPaths.Add(CardModel.Param.GetPhotoStudioActionName(unit.Card, actionIdList[i]));
			}
		}
		// Example: isChangeModel false with modelId 7 passes 0, so the card's own model is loaded.
		yield return StartCoroutine(LoadUnitAssets(unit, CardModel.Param.JobStyleScene.Costume, isChangeModel ? modelId : 0, motionPaths));
	}
}
