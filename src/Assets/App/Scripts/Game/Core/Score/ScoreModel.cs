/*
 * Tracks the score earned in a score-attack quest and caps it at a quest-wide maximum. Setup must
 * run first: it picks one of two quest game type codes, depending on whether both score-attack
 * info blocks are present, and reads the maximum and the fever multiplier. Damage and destruction
 * each add points through their own method. Damage scoring also limits how much each stage object
 * can yield, keyed by its stage object id. Both methods return only the amount actually added, so
 * callers can display it directly.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Assets.App.Scripts.UI.InGame.ScoreAttack
{

    public class ScoreModel
    {
        /// <summary>
        /// Upper bound for m_totalScore; both scoring methods clamp their result so the total never
        /// passes it.
        /// </summary>
        private int m_maxScore;                         // 最大スコア.
        /// <summary>
        /// Integer multiplier applied to a hit's score while fever is active.
        /// </summary>
        private int m_feverScoreRate;                   // フィーバーでのスコア量率.

        private int m_totalScore;                       // 現メンバーが獲得しているスコア合計値.

        /// <summary>
        /// Game type code passed to every character and stage object score query; set only in
        /// Setup.
        /// </summary>
        private int m_questGameType;                    // クエストゲーム種別.

        // 対象ごとのスコア獲得数管理.
        private readonly Dictionary<int, int> m_scoreMap = new Dictionary<int, int>();

        /// <summary>
        /// 獲得スコア.
        /// </summary>
        public int TotalScore
        {
            get { return m_totalScore; }
        }

        /// <summary>
        /// Must run before any scoring call; info.hitScoreAttackInfo is read without a null check.
        /// </summary>
        public void Setup(QuestGenerateModel.Param info)
        {
            // The code becomes 9 if either score-attack info block is missing, and 16 only if both
            // are present.
            if (info.scoreAttackMagnificationInfo == null || info.hitScoreAttackOverkillDropInfo == null)
            {
                this.m_questGameType = 9;
            }
            else
            {
                this.m_questGameType = 16;
            }
            this.m_maxScore = info.questGameVal;
            this.m_feverScoreRate = info.hitScoreAttackInfo.feverScoreRate;
        }

        /// <summary>
        /// 被ダメ時のスコア処理.
        /// </summary>
        /// <param name="chara">キャラクター.</param>
        /// <param name="fever">フィーバー中かどうか.</param>
        public int TakeDamageScore(Character chara, bool fever)
        {
            // Only enemies or puppets yield damage score; everything else yields 0.
            if(!chara.IsEnemy() && !chara.IsPuppet)
            {
                return 0;
            }
            if (!chara.CheckScoreValueType1(m_questGameType))
            {
                return 0;
            }
            if (m_maxScore <= m_totalScore)
            {
                return 0;
            }

            // 獲得スコア取得.
            int score = chara.GetScoreValue1_2(m_questGameType);
            if (score <= 0)
            {
                return 0;
            }

            // 同じ対象へのスコア獲得制限数を取得.
            int getLimitVal = chara.GetScoreValue1_1( m_questGameType );
            if( getLimitVal <= 0 )
            {
                return 0;
            }


            // 同じ対象にスコア獲得した回数を取得.
            int stageObjId = Singleton<StageManager>.I.GetStageObjectId( chara );
            int getVal;
            // An id not yet in the map leaves getVal at 0.
            m_scoreMap.TryGetValue( stageObjId, out getVal );
            if(getVal >= getLimitVal)
            {
                return 0;
            }

            // 同じ対象へのスコア獲得制限数を超えないようにスコアを調整.
            int over = getLimitVal - getVal;
            // maxScore keeps the pre-fever, pre-cap amount, so the per-target count grows by 2 in
            // the example even though fever changed the award.
            int maxScore = score = System.Math.Min(score, over);
            if (fever)
            {
                score *= m_feverScoreRate;
            }
            int maxOverScore = this.m_maxScore - this.m_totalScore;
            score = Mathf.Min(score, maxOverScore);


            // 同じ対象にスコア獲得した回数を記録.
            getVal += maxScore;
            m_scoreMap[stageObjId] = getVal;

            // 獲得スコア取得.
            m_totalScore += score;

            return score;
        }

        /// <summary>
        /// 破壊時のスコア処理.
        /// </summary>
        /// <param name="obj">リソースデータ.</param>
        /// <param name="fever">フィーバー中かどうか.</param>
        public int TakeDestroyScore(StageObject obj, bool fever,float mulRate = 1f)
        {
            if (!obj.CheckScoreValueType1(m_questGameType))
            {
                return 0;
            }
            // 総獲得点数が最大?
            if (this.m_maxScore <= this.m_totalScore)
            {
                return 0;
            }

            // 獲得スコア取得.
            int score = obj.GetScoreDestroyValue(m_questGameType);
            score = Util.Ftoi(score * mulRate);

            // フィーバーボーナス.
            if (fever)
            {
                score *= m_feverScoreRate;
            }

            // 総獲得点数が最大値を超えないように調整する.
              
            int maxScore = m_maxScore - m_totalScore;       // スコア最大値まであとどれだけ撃破できるか.
            // Example: score 30 with 10 left to the maximum adds and returns 10.
            int realScore = System.Math.Min(score, maxScore );

            // 撃破による処理.
            m_totalScore += realScore;

            return realScore;
        }
    }
}
