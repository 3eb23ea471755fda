/*
 * Counts down the enemies left to defeat in a time attack. The display starts at questGameVal, and
 * each kill subtracts its score value, stopping at 0. At the same time, m_destroyNum counts the
 * kills upward, and that count is what goes to the result on clear and on fail. DrowScore shows
 * only the digits it needs and shifts the number and the remainder roots by the number of visible
 * digits.
 */
using UnityEngine;

/// <summary>
/// タイムアタック：撃破数タイムアタック
/// </summary>
public class UI_InGameDestroyNumTimeAttack : UI_InGameScoreAttack
{
    /// <summary>撃破数</summary>
    private int m_destroyNum;

    /// <summary>残り時間以降プレハブ</summary>
    [SerializeField]
    protected GameObject m_restRoot = null;

    //--------------------------------
    // ▼UI_InGameScoreAttack
    //--------------------------------

    /// <summary>初期化</summary>
    public override void Awake()
    {
        // Awake reads InGameManager, so the manager must already exist when this object wakes.
        this.borders = InGameManager.I.generate.scoreRankList;
        this.m_dispScore = 0;
        this.m_destroyNum = 0;
        this.CreateTimeNums();
        this.CreateScoreObj();
    }

    /// <summary>初期化処理</summary>
    public override void Setup(QuestGenerateModel.Param generate)
    {
        // The display starts at the target count, for example 30, and falls as kills come in.
        this.m_dispScore = generate.questGameVal;
        this.m_destroyNum = 0;
        this.DrowScore();
    }

    /// <summary>キャラクター撃破</summary>
    /// <param name="character">キャラクター</param>
    public override void OnCharacterDeath(Character character)
    {
        if (character.stageEnemyData != null)
        {
            // Each enemy is worth 1 unless it defines a TimeAttack score value. Only characters
            // with stageEnemyData count, and values of zero or below are ignored.
            int score = 1;
            if (character.CheckScoreValueType1((int)Refer.QuestGameType.TimeAttack))
            {
                score = character.GetScoreValue1_1((int)Refer.QuestGameType.TimeAttack);
            }

            if (score > 0)
            {
                this.PlayAddScore(score, character.transform.position);
                this.m_destroyNum += score;
            }
        }
    }

    /// <summary>クエスト成功</summary>
    public override void OnQuestCleared()
    {
        InGameManager.I.result.questGameVal = this.m_destroyNum;
    }

    /// <summary>クエスト失敗</summary>
    public override void OnQuestFailed()
    {
        InGameManager.I.result.questGameVal = this.m_destroyNum;
    }

    /// <summary>スコア加算処理</summary>
    /// <param name="score">加算スコア</param>
    /// <param name="startPos3D">加算演出開始位置</param>
    protected override void PlayAddScore(int score, Vector3 startPos3D)
    {
        // The "added" score is subtracted from the display; startPos3D is not used, so no effect
        // flies in from the kill position.
        this.SubScore(score);

        Singleton<SoundManager>.I.PlaySE("addScoreTimeAttack");
    }

    /// <summary>スコアを差し引く</summary>
    /// <param name="score">差し引くスコア</param>
    protected void SubScore(int score)
    {
        //最大値ならスルー
        var max = (int)Mathf.Pow(10, this.m_scoreNums.Count) - 1;
        // max is 10^digits − 1, for example 999 with three digit objects; a display already at
        // that value is left unchanged.
        if (m_dispScore == max)
        {
            return;
        }

        this.m_dispScore -= score;
        // The display is clamped at 0, so overkill never produces a negative count.
        if (this.m_dispScore < 0)
        {
            this.m_dispScore = 0;
        }

        this.OnChangedScore(m_dispScore);
        this.DrowScore();
        this.BeatScore();
    }

    /// <summary>描画</summary>
    protected override void DrowScore()
    {
        // Ends as the number of the highest visible digit, which the positioning below uses.
        int row = 1;

        for (int i = 0; i < this.m_scoreNums.Count; i++)
        {
            var scoreObj = this.m_scoreNums[i];

            //スコアが０ならば
            if (this.m_dispScore == 0)
            {
                // A zero display shows a single "0" in the lowest digit.
                if (i == 0)
                {
                    scoreObj.gameObject.SetActive(true);
                    scoreObj.SetNum(0);
                }
                else
                {
                    scoreObj.gameObject.SetActive(false);
                }
            }
            else
            {
                var digit = i + 1;
                // For example, with 47: digit 0 shows 7, digit 1 shows 4, and digit 2 (100 > 47)
                // is hidden, so row ends as 2.
                var beat = (int)Mathf.Pow(10, i);

                //必要ないスコア
                if (beat > this.m_dispScore)
                {
                    scoreObj.gameObject.SetActive(false);
                }
                else
                {
                    scoreObj.gameObject.SetActive(true);
                    var num = (this.m_dispScore / beat) % 10;
                    scoreObj.SetNum(num);
                    row = digit;
                }
            }
        }

        //位置調整
        var dx = 20f;
        // x = 20·(row−1) + 10 + 60, which gives 70 for one digit and 90 for two.
        this.scoreRoot.transform.localPosition = new Vector3(dx * (row - 1) + dx / 2 + 60f, this.scoreRoot.transform.localPosition.y, this.scoreRoot.transform.localPosition.z);

        var dy = -20f;
        // The remainder root moves left by 35 per extra digit: −20 for one digit and −55 for two.
        this.m_restRoot.transform.localPosition = new Vector3(dy + (row - 1) * -35f, this.m_restRoot.transform.localPosition.y, this.m_restRoot.transform.localPosition.z);
    }
}
