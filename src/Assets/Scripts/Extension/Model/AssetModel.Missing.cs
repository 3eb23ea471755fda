/*
 * Builds the asset paths for the comeback bonus screen: one fixed UI prefab path, and atlas and
 * number-atlas paths formed by inserting the event name as given.
 */
using UnityEngine;

public partial class AssetModel {

    // カムバックボーナス用（カウントダウンカレンダーと同じ並び）
    public static class ComeBackBonus {
        public static string GetUIAssetPath() {
            return "OutGame/ComeBackBonus/ComeBackBonusBase.prefab";
        }
        public static string GetAtlasAssetPath(string eventName) {
            return "OutGame/ComeBackBonus/Atlas/" + eventName + "_Atlas.prefab";
        }
        public static string GetNumAtlasAssetPath(string eventName) {
            return "OutGame/ComeBackBonus/Atlas/" + eventName + "_NumAtlas.prefab";
        }
    }
}
