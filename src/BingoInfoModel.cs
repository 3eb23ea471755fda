/*
 * Response model for the bingo info and result endpoints, whose relative URLs are kept in INFO_URL
 * and RESULT_URL. result holds a list of sheets, and each sheet holds squares found by position,
 * line rewards and effect asset names. A square's state comes from its TownMissionModel.Param:
 * IsCurrentClear means the mission is cleared but not yet achieved. The sheet checks build on
 * that: GetSquareInfo looks up a square by position, GetSquaresFromLine maps a line to three grid
 * positions, and IsBingo combines both.
 */
using System;
using System.Collections.Generic;

public class BingoInfoModel : BaseModel {

    public BingoInfoModel.Param result;

    public static string INFO_URL = "ajax/bingo/info";
    public static string RESULT_URL = "ajax/bingo/result";

    public class Param {
        public List<BingoInfoModel.SheetInfo> bingoInfo;

        public bool IsCurrentClearMissiton() {
            // A null list gives false. Otherwise the result is true as soon as any sheet has a
            // square that is cleared but not yet achieved.
            if (bingoInfo == null) {
                return false;
            }
            foreach (BingoInfoModel.SheetInfo si in bingoInfo) {
                if (si.IsCurrentClear()) {
                    return true;
                }
            }
            return false;
        }
    }

    // ビンゴひな形情報
    public class SheetInfo {
        public TownMissionModel.Param sheetReward;      // 1ビンゴあたりの報酬(枚数に応じて加算)
        public int bingoType;       // ビンゴ台紙ごとの設定
        public string bgAsset;      // 背景画像
        public string logoAsset;    // ロゴ画像
        public string sheetNamePlateImg;    // ビンゴの表の名前帯画像
        public string sheetName;    // ビンゴシートの名前
        public BingoInfoModel.BingoAssetInfo bingoAssetInfo;    // エフェクトなどの情報
        public int sheetMaxNum;     // 対象ビンゴ回数
        public int sheetCurrentNum; // 現在のビンゴ回数
        public List<BingoInfoModel.SquareInfo> squareInfo = new List<BingoInfoModel.SquareInfo>();
        public int squareCurrentNum;    // ビンゴ表のクリア回答数
        public int lineCurrentNum;      // ビンゴ表のクリア数
        public List<BingoInfoModel.LineRewardInfo> lineRewardList = new List<BingoInfoModel.LineRewardInfo>();
        public bool isPlayBingoEffect;  // ビンゴエフェクトを再生するかどうか
        public QuestCompleteModel.RewardInfo bingoRewards;  // ビンゴのご褒美枚数分返す情報
        public QuestCompleteModel.ResultAdvancedJobItem advancedJobItemRewards;   // アドバンスドジョブアイテムの報酬(演出なし)
        public List<string> dialogText = new List<string>();    // dialogの名残あり
        public string seNames;
        public BingoInfoModel.LineRewardInfo GetCurrentLineInfo() {
            // An index past the end falls back to the last entry, so with three entries and
            // lineCurrentNum 5 it returns entry 2. The list must hold at least one entry, because
            // an empty list would make the index -1.
            if (lineCurrentNum >= lineRewardList.Count) {
                return lineRewardList[lineRewardList.Count - 1];
            }
            return lineRewardList[lineCurrentNum];
        }

        public bool IsPlayBingoEffect() {
            return isPlayBingoEffect;
        }

        public bool IsCurrentClear()
        {
            // An empty square list gives false.
            for (int i = 0; i < squareInfo.Count; i++)
            {
                if (squareInfo[i].IsCurrentClear())
                {
                    return true;
                }
            }
            return false;
        }

        public bool IsComplete()
        {
            // Achieved squares are skipped, and every other square must be cleared. An empty
            // square list gives true.
            for (int i = 0; i < squareInfo.Count; i++)
            {
                if (squareInfo[i].mission.IsAchieved)
                {
                    continue;
                }
                if (!squareInfo[i].mission.IsCleared)
                {
                    return false;
                }
            }
            return true;
        }

        public bool IsLastSheet() {
            // Only exact equality counts, so a current count above the max gives false.
            return sheetCurrentNum == sheetMaxNum;
        }

        public void GetSeNames(List<string> paths) {
            // Appends to the caller's list and leaves it unchanged when seNames is null or empty.
            if (string.IsNullOrEmpty(seNames))
            {
                return;
            }
            // Entries are not trimmed, so "a, b" gives "Sound/SE/a.wav" and "Sound/SE/ b.wav".
            string[] seNameArray = seNames.Split(',');
            for (int i = 0; i < seNameArray.Length; ++i)
            {
                paths.Add(AssetModel.Sound.GetAssetPath(seNameArray[i]));
            }
        }

        /// <summary>
        /// ビンゴエフェクトのアセット名へ取得.アセットは無い可能性あり
        /// </summary>
        public string ToAssetPath(BingoEffectType type) {
            return UI_BingoUtil.GetLogoEffectPath(this.ToAssetName(type));
        }

        public string ToAssetName(BingoEffectType type) {
            string name = string.Empty;
            switch(type){
                case BingoEffectType.Bingo:
                    name = bingoAssetInfo.lineAsset;
                    break;
                case BingoEffectType.Complete:
                    name = bingoAssetInfo.completeAsset;
                    break;
                case BingoEffectType.Next:
                    name = bingoAssetInfo.nextAsset;
                    break;
            }
            // A null or empty configured name falls back to the default logo name. A type with no
            // matching case gives an empty string from both places.
            if (string.IsNullOrEmpty(name)) {
                name = this.ToDefaultAssetName(type);
            }
            return name;
        }

        public string ToDefaultAssetName(BingoEffectType type) { 
            switch(type){
                case BingoEffectType.Bingo:
                    return "logo_bingo_bingo";
                case BingoEffectType.Complete:
                    return "logo_bingo_complete";
                case BingoEffectType.Next:
                    return "logo_bingo_next";
            }
            return string.Empty;
        }

        // マスの番号からSquareInfoを取得する
        public BingoInfoModel.SquareInfo GetSquareInfo(int squareIndex)
        {
            // Returns the first square whose position matches, or null if there is none.
            return squareInfo.Find(si => 
            {
                return si.position == squareIndex;
            });
        }

        public bool IsCurrentClear(int squareIndex)
        {
            // Only 0 to 8 are accepted. An out-of-range index or a missing square gives false.
            if (squareIndex < 0 || squareIndex >= 9)
            {
                return false;
            }
            BingoInfoModel.SquareInfo si = GetSquareInfo(squareIndex);
            if (si == null)
            {
                return false;
            }
            return si.IsCurrentClear();
        }

        public bool IsClear(int squareIndex)
        {
            if (squareIndex < 0 || squareIndex >= 9)
            {
                return false;
            }
            BingoInfoModel.SquareInfo si = GetSquareInfo(squareIndex);
            if (si == null)
            {
                return false;
            }
            // Checks the raw isCleared count, regardless of whether the reward has been achieved.
            return si.mission.isCleared > 0;
        }

        // 番号からLine内の三つの番号配列へ取得
        public int[] GetSquaresFromLine(int lineIndex)
        {
            if (lineIndex < 0 || lineIndex >= 9)
            {
                return null;
            }
            int[] ret = new int[3];
            if (lineIndex < 3)
            {
                for (int i = 0; i < 3; i++)
                {
                    // Rows: lineIndex 1 gives 3, 4, 5.
                    ret[i] = i + (lineIndex * 3);
                }
            }
            else if (lineIndex >= 3 && lineIndex < 6)
            {
                for (int i = 0; i < 3; i++)
                {
                    // Columns: lineIndex 4 gives 1, 4, 7.
                    ret[i] = (i * 3) + (lineIndex - 3);
                }
            }
            else if (lineIndex == 6)
            {
                ret[0] = 0;
                ret[1] = 4;
                ret[2] = 8;
            }
            else
            {
                // Both lineIndex 7 and 8 reach this branch and give 2, 4, 6.
                ret[0] = 2;
                ret[1] = 4;
                ret[2] = 6;
            }
            return ret;
        }

        // ビンゴかどうか
        public bool IsBingo(int lineIndex, bool isCurrent = false)
        {
            if (lineIndex < 0 || lineIndex >= 9)
            {
                return false;
            }
            int[] squares = GetSquaresFromLine(lineIndex);
            if (squares == null)
            {
                return false;
            }
            // With isCurrent false, the line only needs all three squares cleared. With isCurrent
            // true, at least one of the three must also be cleared but not achieved, so a line
            // whose rewards were all achieved earlier does not count.
            bool currentFlag = true;
            if (isCurrent)
            {
                // 全ての内1つでもタイムリーであればビンゴ
                currentFlag = IsCurrentClear(squares[0]) || IsCurrentClear(squares[1]) || IsCurrentClear(squares[2]);
            }
            return IsClear(squares[0]) && IsClear(squares[1]) && IsClear(squares[2]) && currentFlag;
        }
    }
    public class RewardInfo {
        public int type;
        public string val;
        public string rewardImage;
        public string rewardText;
        public string rewardName;
    }

    public class AddInfo
    {
        public QuestGenerateModel.Monster monsterData;    // mission.type == 0 (QuestGenerateModel.Monster.idが空文字の可能性がある)
        public string questNameValue;    // mission.type == 0
        public int isHide;          // 演出制御フラグ
    }

    // ビンゴひな形の1マスの中身
    public class SquareInfo {
        public TownMissionModel.Param mission;
        public int position;    // 座標(1-9, 5がメガビンゴ)
        public string squareImg;
        public BingoInfoModel.AddInfo addInfo;
        
        /// <summary>
        /// タイムリー報酬が未解放状態
        /// </summary>
        public bool IsCurrentClear() {
            // A square with no mission never counts as currently cleared.
            if (this.mission != null) {
                return this.mission.IsCleared && !this.mission.IsAchieved;
            }
            return false;
        }
    }

    // ビンゴシートの各ラインごとのクリア報酬情報
    public class LineRewardInfo {
        public TownMissionModel.Param mission;
        // XX行のライン報酬
        public int lineNum;
    }

    public class BingoAssetInfo {
        public string stampImg;       // クエスト結果で付くスタンプ
        public string lineSquareImg;     // ライン上のマス
        public string lineAsset;        // ライン選成時エフェクト
        public string nextAsset;        // 次へ演出
        public string completeAsset;        // コンプリート演出
    }
}
