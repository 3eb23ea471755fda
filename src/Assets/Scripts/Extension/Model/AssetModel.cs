/*
 * Builds the relative asset paths the game loads, grouped by content kind into nested static
 * classes, and stores one loaded bundle and asset with a version number. Most builders only join a
 * fixed folder, a name or zero-padded id, and an extension. Numeric ids are padded with PadLeft or
 * format specifiers, and map chip and placement paths also group ids into numbered folders by
 * dividing by 10000. A few builders choose between paths: the player and monster AI builders
 * switch to a shared common AI file once the AI number reaches 100, and NGUIAtlas reads a version
 * table from Resources.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

[Serializable]
public partial class AssetModel : BaseModel {

    public int version = -1;
    /// <summary>
    /// The bundle the asset came from. UnloadAssetBundle acts only on this field.
    /// </summary>
    public AssetBundle assetBundle;
    public UnityEngine.Object asset;

    /// <summary>
    /// アセットを破棄
    /// </summary>
    /// <param name="unloadAllLoadedObjects"></param>
    public void UnloadAssetBundle(Boolean unloadAllLoadedObjects) {
        // With no bundle loaded the call does nothing. Passing true to Unity's Unload also
        // destroys objects already loaded from the bundle, while false leaves them alive.
        if (assetBundle != null) {
            assetBundle.Unload(unloadAllLoadedObjects);
        }
    }

    public static class StageData {
        public static string GetAssetPath(int stageDataIndex) {
            // The index is padded to eight digits, so 42 gives "Stage/00000042.asset". PadLeft
            // never truncates, so an index longer than eight digits keeps all of its digits.
            return "Stage/" + stageDataIndex.ToString().PadLeft(8, '0') + ".asset";
        }
    }

    public static class FieldTable {
        public static string GetAssetPath(int stageDataIndex) {
			// Uses the same eight-digit padding as StageData but points at a .txt file, so 42
			// gives "FieldTable/00000042.txt".
			return "FieldTable/" + stageDataIndex.ToString().PadLeft(8, '0') + ".txt";
        }
    }

    public static class MapChip {
        public static string GetCommonAssetPath(int mapchipCommonIndex) {
            // Pads to four digits and adds no extension, so 7 gives "MapChip/3d/0007_common".
            return "MapChip/3d/" + mapchipCommonIndex.ToString().PadLeft(4, '0') + "_common";
        }
        public static string GetCommonAssetName(int mapchipCommonIndex) {
            // Turns the common path into a flat name by replacing every slash with an underscore,
            // so 7 gives "MapChip_3d_0007_common".
            return GetCommonAssetPath(mapchipCommonIndex).Replace("/", "_");
        }

        public static string GetPrefabAssetPath(int mapchipIndex) {
            // The folder is the id divided by 10000 with integer division, padded to four digits,
            // and the file name pads the full id to eight. So 123456 gives folder "0012" and
            // "MapChip/3d/0012/Models/mdl_bg_00123456.fbx".
            return "MapChip/3d/" + (mapchipIndex / 10000).ToString().PadLeft(4, '0') + "/Models/mdl_bg_" + mapchipIndex.ToString().PadLeft(8, '0') + ".fbx";
        }

        public static string GetAttributeTextureAssetPath(int mapchipIndex) {
            // Uses the same folder grouping as the prefab path, so a chip's model and its textures
            // sit under the same numbered folder.
            return "MapChip/3d/" + (mapchipIndex / 10000).ToString().PadLeft(4, '0') + "/AttributeTextures/tex_attr_" + mapchipIndex.ToString().PadLeft(8, '0') + ".png";
        }

        public static string GetMiniMapTextureAssetPath(int mapchipIndex) {
            return "MapChip/3d/" + (mapchipIndex / 10000).ToString().PadLeft(4, '0') + "/MiniMapTextures/tex_mini_" + mapchipIndex.ToString().PadLeft(8, '0') + ".png";
        }

        public static string GetMiniMapLineTextureAssetPath(int mapchipIndex) {
            // Shares the mini map folder and base name with the method above and adds "_a" before
            // the extension, so 123456 gives "tex_mini_00123456_a.png".
            return "MapChip/3d/" + (mapchipIndex / 10000).ToString().PadLeft(4, '0') + "/MiniMapTextures/tex_mini_" + mapchipIndex.ToString().PadLeft(8, '0') + "_a.png";
        }
    }

    // マップモデル用
    public static class MapModel {
        public static string GetPrefabAssetPath(string mapModelName) {
            // Map model paths use the given name verbatim, with no padding or folder grouping.
            return "FieldTable/Model/Models/" + mapModelName + ".fbx";
        }

        public static string GetAttributeTextureAssetPath(string mapModelName) {
            return "FieldTable/Model/AttributeTextures/tex_attr_" + mapModelName + ".png";
        }

        public static string GetMiniMapTextureAssetPath(string mapModelName) {
            return "FieldTable/Model/MiniMapTextures/tex_mini_" + mapModelName + ".png";
        }

        public static string GetMiniMapLineTextureAssetPath(string mapModelName) {
            // The "a" is appended directly to the name, so "x" gives "tex_mini_xa.png".
            return "FieldTable/Model/MiniMapTextures/tex_mini_" + mapModelName + "a.png";
        }
    }

    public static class PlacementObject {
        public static string GetPrefabAssetPath(int mapchipIndex) {
            // Uses the map chip folder grouping under a different root, so 123456 gives
            // "StagePlacementObject/0012/Prefabs/obj_00123456.prefab".
            return "StagePlacementObject/" + (mapchipIndex / 10000).ToString().PadLeft(4, '0') + "/Prefabs/obj_" + mapchipIndex.ToString().PadLeft(8, '0') + ".prefab";
        }
    }

    public static class Data {
        // 各種txtはdefine吐き出し用のデータ
        // リリース時にこのディレクトリは存在しないので、利用時にチェックをすること
        public static string GetBytesAssetPath(string name) {
            return "Data/" + name + ".bytes";
        }
    }

    // プレイヤー
    public static class Player {
        private const string AIDirectoryPath = "Data/AISystem/Player/";

        // 敵武器は共通AIのみなので、プレイヤーで共通AIの場合0100固定
        private const int HumanMonsterCommonAiThreshold = 100;
        public static bool IsCommonAI(int ai) {
            // Any value of 100 or more counts as common.
            return (HumanMonsterCommonAiThreshold <= ai);
        }
        // AI取得
        public static string GetAiAssetPath(int weaponType, int ai) {
            string assetPath = string.Empty;
            if (IsCommonAI(ai)) {
                // Only the remainder after dividing by 100 names the common file, and weaponType
                // is ignored. So ai 105 gives "EnemyAI_Common05.asset", and ai 250 gives
                // "EnemyAI_Common50.asset".
                int commonType = ai % HumanMonsterCommonAiThreshold;
                assetPath = AIDirectoryPath + "EnemyAI_Common" + commonType.ToString("00") + ".asset";
            }
            else {
                // The weapon type is padded to four digits and ai to two. So weaponType 3 with ai
                // 7 gives "EnemyAI_000307.asset".
                assetPath = AIDirectoryPath + "EnemyAI_" + weaponType.ToString("0000") + ai.ToString("00") + ".asset";
            }
            return assetPath;
        }
    }

    // モンスター
    public static class Monster {
        private const string AIDirectoryPath = "Data/AISystem/Monster/";

        // 共通AIの閾値
        private const int CommonAINumber = 100;

        public static string GetAssetPath(int modelId) {
            return "Character/Prefabs/Monster/mns_" + modelId.ToString().PadLeft(8, '0') + ".prefab";
        }

        public static string GetAssetPath(int modelId, params string[] suffix) {
            // The suffixes are joined with underscores after an extra underscore. So id 5 with "a"
            // and "b" gives "mns_00000005_a_b.prefab", and an empty suffix array gives
            // "mns_00000005_.prefab".
            var assetName = "Character/Prefabs/Monster/mns_" + modelId.ToString().PadLeft(8, '0') + "_" + string.Join("_", suffix) + ".prefab";
            return assetName;
        }

        public static string GetMotionAssetPath(int monsterId, string animationName) {
            var type = (monsterId / 10) * 10;
            // The id is rounded down to a multiple of ten before padding, so monsters 1234560 to
            // 1234569 share the folder "01234560".
            return "Character/Models/Monster/" + type.ToString().PadLeft(8, '0') + "/Animations/" + animationName + ".anim";
        }

        // サムネイル
        public static string GetThumbnailAssetPath(int monsterId) {
            // "D8" pads the same way as PadLeft(8, '0') does elsewhere in this class for
            // non-negative ids.
            return "TexturesDL/Monster/ThumbnailTextures/mns_" + monsterId.ToString("D8") + ".png";
        }

        // ヘルプボスAI取得
        public static string GetHelperMonsterAiAssetPath(int aiId) {
            // The id is appended without padding, so 3 gives "AI_Helper3.asset".
            return AIDirectoryPath + "AI_Helper" + aiId + ".asset";
        }

        public static bool IsCommonAI(int ai) {
            return (CommonAINumber <= ai);
        }

        // AI取得
        public static string GetAiAssetPath(int monsterId, int ai) {
            // サイズ
            int size = monsterId / 10000000;
            // タイプ
            int type = QuestGenerateModel.Stage.EnemyParam.GetMonsterType(monsterId);

            // The size is the part of the id above the ten-million place, so 23456789 gives 2. The
            // type comes from QuestGenerateModel, and both are passed on to the three-argument
            // overload.
            return GetAiAssetPath(size, type, ai);
        }

        // AI取得
        public static string GetAiAssetPath(global::Monster monster) {
            // global:: is needed because the nested class named Monster hides the top-level
            // Monster type inside this class. The size, type and AI are read from that instance.
            return GetAiAssetPath((int)monster.sizeType, monster.MonsterType, monster.MonsterAi);
        }

        // AI取得
        public static string GetAiAssetPath(int size, int type, int ai) {
            string assetPath = string.Empty;
            if (IsCommonAI(ai)) {
                // As with the player builder, only ai modulo 100 is used, so 103 gives
                // "AI_Common03.asset".
                assetPath = AIDirectoryPath + "AI_Common" + (ai % CommonAINumber).ToString("00") + ".asset";
            }
            else {
                // Format specifiers pad but never truncate. So size 2, type 15 and ai 3 give
                // "AI201503.asset", and a type of 1000 would add a digit.
                assetPath = AIDirectoryPath + "AI" + size.ToString("0") + type.ToString("000") + ai.ToString("00") + ".asset";
            }
            return assetPath;
        }
    }

    // モンスター図鑑
    public static class MonsterBook {
        public static string GetBgPath() {
            return "OutGame/MonsterBook/Prefabs/MonsterBook_UI.prefab";
        }
    }

    public static class TradingCard {
        /// <summary>
        /// BG+カード画像のパスを取得
        /// </summary>
        /// <returns></returns>
        public static string GetBGImagePath() {
            return "OutGame/TradingCard/Textures/bg_card.png";
        }

        /// <summary>
        /// カード画像のパスを取得
        /// </summary>
        public static string GetImagePath(int id, bool isLock = false) {
            // A locked card always shows the card back, whatever the id.
            if (isLock) {
                return GetBackImagePath();
            }
            // The id is padded to six digits, so 12 gives "trading_card_000012.png".
            // GetLargeImagePath adds "_l" to the same name.
            return string.Format("OutGame/TradingCard/Images/trading_card_{0:D6}.png", id);
        }

        /// <summary>
        /// カードの大の画像パスを取得
        /// </summary>
        public static string GetLargeImagePath(int id) {
            return string.Format("OutGame/TradingCard/Images/trading_card_{0:D6}_l.png", id);
        }

        /// <summary>
        /// カードの裏面の画像パスを取得
        /// </summary>
        public static string GetBackImagePath() {
            return "OutGame/TradingCard/Textures/cardback.png";
        }
    }

    // エフェクト
    public static class Effect {
        public static string GetAssetPath(int effectId) {
            // Pads to eight digits, so 9 gives "Effect/ef_00000009.prefab". GetUnionAssetPath
            // returns only the folder name.
            return "Effect/ef_" + effectId.ToString().PadLeft(8, '0') + ".prefab";
        }

        public static string GetUnionAssetPath() {
            return "Effect";
        }

    }

    // ソウルボード
    public static class SoulBoard {
        public static string GetAssetPath(string assetName) {
            return "SoulBoard/Prefabs/" + assetName + ".prefab";
        }
    }

    // 弾
    public static class WeaponBullet {
        public static string GetAssetPath(int id) {
            // Pads the id to eight digits like Effect, under WeaponBullet/Prefabs.
            return "WeaponBullet/Prefabs/wep_blt_" + id.ToString().PadLeft(8, '0') + ".prefab";
        }

        public static string GetUnionAssetPath() {
            return "WeaponBullet/Prefabs";
        }
    }

    // リスト
    public static class List {
        public static class BulkDownload {
            public static string GetStartupAssetPath() {
                return "List/BulkDownload/Startup_v6.txt";
            }
        }

        public static class TWNGWORD {
            public static string GetTWNGWORDPath() {
                return "List/TW_NGWord.txt";
            }
        }
    }

    public static class StageTalkEvent {

        public static string GetAssetPath() {
            return "TexturesDL/StageTalkEvent/TalkBg/Atlas/stage_talk_event_atlas.prefab";
        }
    }

    // カウントダウンカレンダー用
    public static class CountdownCalendar {
        public static string GetMainAssetPath(string prefabName) {

            return "OutGame/Countdown/Prefab/" + prefabName + ".prefab";

        }

        public static string GetUIAssetPath() {
            return "OutGame/Countdown/CalendarBase.prefab";
        }
        public static string GetNumAtlasAssetPath(string eventName) {
            return "OutGame/Countdown/Atlas/" + eventName + "_NumAtlas.prefab";
        }
        public static string GetCalendarAtlasAssetPath(string eventName) {
            return "OutGame/Countdown/Atlas/" + eventName + "_CalendarAtlas.prefab";
        }
        public static string GetCompleteTextureAssetPath(string eventName) {
            return "OutGame/Countdown/Texture/" + eventName + "_Complete.png";
        }
    }


    // クエストのInfo
    public static class Quest {
        public static string GetInfoAssetPath(string textureName) {
            return "TexturesDL/Info/" + textureName + ".png";
        }

        public static string GetLogoAssetPath(string logoPrefabName) {
            return "Logo/Prefabs/" + logoPrefabName + ".prefab";
        }

        public static string GetResultTextureAssetPath(string textureName) {
            return "TexturesDL/Result/" + textureName + ".png";
        }
    }

    public static class CoopQuest {
        public static string GetCampaignIconAssetPath(string iconName) {
            // No extension is added here, so the caller's icon name must already include one.
            return "TexturesDL/CoopQuest/CampaignListIcon/" + iconName;
        }
    }

    //サウンド
    public static class Sound {
        public static string GetAssetPath(string seName) {
            return "Sound/SE/" + seName + ".wav";
        }

        public static string GetDirectoryPath() {
            return "Sound/SE";
        }

        public static string GetUnionAssetPath() {
            // The union path is "Sound/SE_v2", while GetDirectoryPath returns "Sound/SE" for the
            // individual sound files.
            return "Sound/SE_v2";
        }

        public static string GetBGMAssetPath(string seName) {
            return "Sound/BGM/" + seName + ".wav";
        }
    }

    // 集会所
    public static class Location {
        public static class Dialog {
            public static string GetRelationAssetPath(string imgName) {
                return "TexturesDL/Relation/" + imgName + ".png";
            }
        }
    }

    /// <summary>
    /// ロケーションの記念スタンプ.
    /// </summary>
    public static class LocationEventStamp {
        private const string ROOT = "Location/EventStamp/Prefab/";

        public static string GetAssetPath(string name) {
            return ROOT + name + ".prefab";
        }
    }

    // アトラス
    public static class NGUIAtlas {
        public const string ROOT_DIRECTORY = "NGUIAtlas/";

        public static string GetAssetPath(string atlasName, int version) {
            // The version number is appended straight after the atlas name, so "Icon" with 2 gives
            // "NGUIAtlas/Icon2.prefab".
            return ROOT_DIRECTORY + atlasName + version + ".prefab";
        }

        public static string GetAtlasListPath() {
            // The path has no extension because GetAtlasVersion passes it to Resources.Load.
            return "UI/Data/ExtendAtlasList";
        }

        public static int GetAtlasVersion(string path) {
            int result = 1;
            // The table is loaded from Resources on every call. Lines are split on '\n' and fields
            // on ','.
            var ExtendAtlasList = (TextAsset)Resources.Load(GetAtlasListPath());
            string[] ExtendAtlasArray = ExtendAtlasList.text.Split('\n');
            foreach (string one in ExtendAtlasArray) {
                string[] AtlasData = one.Split(',');
                // The first line whose name appears in the path as "/name.prefab" wins, and its
                // second field is parsed as the version. For a line "Icon,2" and a path ending
                // "/Icon.prefab" the result is 2. If no line matches, the result stays 1.
                if (path.Contains("/" + AtlasData[0] + ".prefab")) {
                    result = int.Parse(AtlasData[1]);
                    break;
                }
            }
            return result;
        }
    }

    // スキルカメラ
    public static class SkillCamera {
        public static string GetAssetPath(string name) {
            return "Character/Animations/Camera/" + name + ".prefab";
        }

        /// <summary>
        /// Returns a new list with one path per name, in the same order as the input.
        /// </summary>
        public static List<string> GetAssetPaths(List<string> names) {
            var list = new List<string>();
            for (var i = 0; i < names.Count; i++) {
                list.Add(GetAssetPath(names[i]));
            }
            return list;
        }
    }

    // 自動AI
    public static class AutoMode
    {
        // AI取得
        public static string GetAIAssetPath(int ai) {
            string assetPath = string.Empty;
            // Pads the AI number to six digits, so 12 gives "AutoModeAI_000012.asset".
            assetPath = "Data/AISystem/Player/AutoModeAI_" + ai.ToString("000000") + ".asset";
            return assetPath;
        }
    }

    // フレンド疑似AI
    public static class FriendAI
    {
        public static string GetAIAssetPath(string assetName) {
            return "Data/" + assetName + ".asset";
        }
    }

    // ステージAI
    public static class StageAI
    {
        public static string GetAIAssetPath(string assetName) {
            return "Data/AISystem/Stage/" + assetName + ".asset";
        }
    }

    // 旅に出る
    public static class JetTravel
    {
        // 背景
        public static string GetBGPath(string name)
        {
            // Every JetTravel method prepends a fixed folder and appends an extension to the name,
            // with no padding or checks.
            return "OutGame/Travel/" + name + ".prefab";
        }

        public static string GetImageBGPath(string name)
        {
            return "Area/Event/" + name + ".png";
        }

        public static string GetImageEventBannerPath(string name)
        {
            return "OutGame/Travel/Banner/" + name + ".png";
        }

        // 難易度タイトル
        public static string GetDifficultyTitlePath(string name)
        {
            return "OutGame/Travel/UI/" + name + ".prefab";
        }

        // キャンペーンアイコン
        public static string GetTopCampaignIconPath(string name)
        {
            return "OutGame/Travel/Campaign/Top/" + name + ".prefab";
        }

        public static string GetLocationCampaignIconPath(string name)
        {
            return "OutGame/Travel/Campaign/Location/" + name + ".prefab";
        }

        public static string GetPriceCampaignIconPath(string name)
        {
            return "OutGame/Travel/Campaign/Price/" + name + ".prefab";
        }

        public static string GetButtonCampaignIconPath(string name)
        {
            return "OutGame/Travel/Campaign/Button/" + name + ".prefab";
        }
    }

    // カットシーン再生用
    public static class CutScene
    {
        public static string GetCutScenePath(string name)
        {
            return "CutScene/Prefabs/" + name + ".prefab";
        }
    }

    // ユニット001出現
    public static class LoadingSpriteAnimation
    {
        public static string GetPath(string name)
        {
            // string.Format here gives the same result as concatenation: the name between the
            // folder and ".prefab".
            return string.Format("OutGame/Loading/{0}.prefab", name);
        }
    }

    public static class AdvancedJob
    {
        public static string GetHintTextureAssetPath(int id)
        {
            // Pads the id to three digits, so 7 gives "img_hint007.png".
            return string.Format("TexturesDL/AdvancedJob/Hint/img_hint{0:D3}.png", id);
        }
    }

    // 初期ダウンロード用
    public static class Register {
        public static string GetFirstDownloadListPath() {
            return "Register/FirstDownload";
        }
    }
}
