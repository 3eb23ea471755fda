/*
 * Builds asset paths for bingo sheets and opens the matching result UI. GetPreloadPaths gathers
 * each sheet's background and logo textures plus the shared bingo effect and clear sound.
 * GetResultPreloadPaths adds the animation controller, the first sheet's effects and extra sounds.
 * PlayResult picks the monster or the normal result screen.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public static class UI_BingoUtil
{
	private static readonly string BINGO_TEXTURE_PATH
		= "TexturesDL/Bingo/{0}.png";
	private static readonly string BINGO_LOGO_EFFECT_PATH
		= "Logo/Prefabs/Bingo/{0}.prefab";
	private static readonly string BINGO_ANIMATOPN_PATH
		= "Logo/Prefabs/Bingo/UI_BingoMissionSheet.controller";

	public static string GetBingoTexturePath(string assetName)
	{
		return string.Format(BINGO_TEXTURE_PATH, assetName);
	}

	public static string GetLogoEffectPath(string name)
	{
		return string.Format(BINGO_LOGO_EFFECT_PATH, name);
	}

	public static string GetBingoAnimationPath()
	{
		return BINGO_ANIMATOPN_PATH;
	}

	public static void GetPreloadPaths(List<BingoInfoModel.SheetInfo> bingoInfo, ref List<string> paths)
	{
		// paths is passed by ref so a null list can be replaced and the caller sees the new one. A
		// null bingoInfo skips the sheet textures, but the effect and clear sound paths are still
		// added.
		if (paths == null) {
			paths = new List<string>();
		}
		if (bingoInfo != null) {
			for (int i = 0; i < bingoInfo.Count; i++) {
				BingoInfoModel.SheetInfo sheetInfo = bingoInfo[i];
				if (!string.IsNullOrEmpty(sheetInfo.bgAsset)) {
					paths.Add(GetBingoTexturePath(sheetInfo.bgAsset));
				}
				if (!string.IsNullOrEmpty(sheetInfo.logoAsset)) {
					paths.Add(GetBingoTexturePath(sheetInfo.logoAsset));
				}
			}
		}

		paths.Add(AssetModel.Effect.GetAssetPath(UI_BingoMissionSheetItem.BINGO_EFFECT_ID));
		paths.Add(AssetModel.Sound.GetAssetPath(UI_BingoMissionSheetItem.BINGO_CLEAR_SE));
	}

	public static void GetResultPreloadPaths(List<BingoInfoModel.SheetInfo> bingoInfo, ref List<string> paths)
	{
		if (paths == null) {
			paths = new List<string>();
		}

		// bingoInfo must hold at least one sheet; only the first sheet supplies the bingo,
		// complete and next effect paths.
		BingoInfoModel.SheetInfo firstSheetInfo = bingoInfo[0];

		GetPreloadPaths(bingoInfo, ref paths);
		paths.Add(GetBingoAnimationPath());
		paths.Add(firstSheetInfo.ToAssetPath(BingoEffectType.Bingo));
		paths.Add(firstSheetInfo.ToAssetPath(BingoEffectType.Complete));
		paths.Add(firstSheetInfo.ToAssetPath(BingoEffectType.Next));

		paths.Add(AssetModel.Sound.GetAssetPath("dl_open_monster_book"));
		paths.Add(AssetModel.Sound.GetAssetPath("dl_live_audience_decresc"));
		paths.Add(AssetModel.Sound.GetAssetPath("dl_roulette_result"));

		for (int i = 0; i < bingoInfo.Count; i++) {
			bingoInfo[i].GetSeNames(paths);
		}
	}

	/// <summary>
	/// The first sheet's bingoType decides the screen for the whole list, and 2 picks the monster
	/// result. Either way onClose receives the created UI's GameObject.
	/// </summary>
	public static void PlayResult(List<BingoInfoModel.SheetInfo> bingoInfo, Transform parent, Action<GameObject> onClose)
	{
		// モンスターレーダーミッションか？
		if (bingoInfo[0].bingoType == 2) {
			UI_ResultMonsterBingoMission ui = UI_Util.CreateUI<UI_ResultMonsterBingoMission>(parent);
			Action monsterCloseHandler = delegate() {
				Util.SafeInvoke(onClose, ui.gameObject);
			};
			ui.Open(bingoInfo, monsterCloseHandler);
		}
		else {
			UI_ResultBingoMission ui = UI_Util.CreateUI<UI_ResultBingoMission>(parent);
			Action normalCloseHandler = delegate() {
				Util.SafeInvoke(onClose, ui.gameObject);
			};
			ui.Open(bingoInfo, normalCloseHandler);
		}
	}
}
