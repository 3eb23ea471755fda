/*
 * Tracks a score and turns it into a letter grade using score borders from the quest's generate
 * data. It shows the grade as a sprite, raises GradeUpped, and can play a sound and a particle
 * effect when the grade rises. Init must run first, because it loads the border list and sets the
 * starting grade. After that, AddScore adds to the running score and SetScore replaces it. Both go
 * through CanGradeUp and GradeUp, which only ever raise currentGrade. A lower score never lowers
 * the grade.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class UI_Grade : MonoBehaviour
{
    /// <summary>
    /// The declared order sets each grade's number, from G = 0 up to SSS = 10. Border ranks are
    /// cast straight to this enum, and sprite names use the same numbers.
    /// </summary>
    public enum Grade
    {
        G,
        F,
        E,
        D,
        C,
        B,
        A,
        S,
        SS,
        SSP,
        SSS,
        Num
    }

    private Grade currentGrade = Grade.G;

    [SerializeField]
    private UISprite gradeSprite;

    [SerializeField]
    private float gradeScale = 1.3f;

    /// <summary>
    /// Starts empty, so CanGradeUp finds no border until Init replaces this list with the quest's
    /// scoreRankList.
    /// </summary>
    private List<QuestGenerateModel.ScoreBorder> gradeLineScoreList = new List<QuestGenerateModel.ScoreBorder>();
    
    public delegate void GradeUppedHandler(object sender, Grade grade);
    //グレードアップしたとき用イベント
    public GradeUppedHandler GradeUpped = (a, b) => { };

    /// <summary>
    /// Grades below this one get the low sound and the rest get the high one, when a border has no
    /// sound of its own.
    /// </summary>
    protected virtual Grade HightGradeLine
    {
        get { return Grade.S; }
    }

    protected virtual int RankUpEffectId
    {
        get { return 7603; }
    }

    protected virtual string RankUpHighSeName
    {
        get { return "dl_scoreattack_high"; }
    }

    protected virtual string RankUpLowSeName
    {
        get { return "dl_scoreattack_low"; }
    }

    /// <summary>
    /// Lists the effect and both default sounds so they can be preloaded. A border's own sound is
    /// not in this list.
    /// </summary>
    public List<string> GetPreloadPath
    {
        get
        {
            var resultList = new List<string>();
            resultList.Add(AssetModel.Effect.GetAssetPath(RankUpEffectId));
            resultList.Add(AssetModel.Sound.GetAssetPath(RankUpHighSeName));
            resultList.Add(AssetModel.Sound.GetAssetPath(RankUpLowSeName));
            return resultList;
        }
    }

    public void Init()
    {
        gradeLineScoreList = Singleton<InGameManager>.I.generate.scoreRankList;

        // Sets the score without effects, so a border at score 0 with a rank above G shows its
        // grade right away, with no sound or particles.
        SetScore(0, false);
    }
    
    private int currentScore = 0;
    public void AddScore(int score, bool isPlayEffect = true)
    {
        try
        {
            // A sum that overflows is clamped to int.MaxValue instead of wrapping.
            currentScore = checked(currentScore + score);
        }
        catch (System.OverflowException)
        {
            currentScore = int.MaxValue;
        }
        

        //現在のスコアがグレードアップラインを超えているならグレードアップさせる
        QuestGenerateModel.ScoreBorder targetGrade;

        if (CanGradeUp(out targetGrade))
        {
            GradeUp(targetGrade, isPlayEffect);
        }
    }

    public void SetScore(int score, bool isPlayEffect = true)
    {
        currentScore = score;

        QuestGenerateModel.ScoreBorder targetGrade;

        if (CanGradeUp(out targetGrade))
        {
            GradeUp(targetGrade, isPlayEffect);
        }
    }

    private void SetupGradeImg(Grade targetGrade)
    {
        // The object is turned off and back on around the sprite swap, size reset and scale
        // change.
        gradeSprite.gameObject.SetActive(false);
        // Builds the sprite name from the grade number with two digits, so Grade.S (7) gives
        // "text_grade_07".
        gradeSprite.spriteName = string.Format("text_grade_{0:00}", (int)targetGrade);
        gradeSprite.MakePixelPerfect();
        gradeSprite.transform.localScale = Vector3.one * gradeScale;
        gradeSprite.gameObject.SetActive(true);
    }

    private bool CanGradeUp(out QuestGenerateModel.ScoreBorder targetGradeLine)
    {
        targetGradeLine = null;
        // Walks from the last border toward the first and keeps the latest one whose score the
        // current score has reached. It stops at the first border above the score, so with borders
        // ordered highest first it picks the highest border reached. For example, with scores
        // 3000, 1000, 0 and a current score of 1500, it takes 0, then 1000, then stops at 3000.
        for (int i = gradeLineScoreList.Size() - 1; i >= 0; i--)
        {
            if (currentScore < gradeLineScoreList[i].score) break;
            targetGradeLine = gradeLineScoreList[i];
        }

        if (targetGradeLine == null) return false;
        // Refuses any border whose rank is not above the current grade, which keeps the grade from
        // going down.
        if (targetGradeLine.rank <= (int)currentGrade) return false;

        return true;
    }

    private void GradeUp(QuestGenerateModel.ScoreBorder scoreBorder, bool isPlayEffect = true)
    {
        Grade targetGrade = (Grade)scoreBorder.rank;
        if (currentGrade == targetGrade) return;
        currentGrade = targetGrade;

        SetupGradeImg(currentGrade);

        //グレードアップ情報を詰めたイベントを飛ばす
        GradeUpped(this, currentGrade);

        if (!isPlayEffect)
        {
            return;
        }

        string se = scoreBorder.se;

        // Only an exact empty string falls back to a default sound. A non-empty border sound is
        // played as given.
        if (se == string.Empty)
        {
            se = currentGrade < HightGradeLine ? RankUpLowSeName : RankUpHighSeName;
        }

        Singleton<SoundManager>.I.PlaySplitSE(
            se,
            false, 0, false, false);

        //グレードアップエフェクト
        StartCoroutine(
            PlayRankUpEffect(
                transform.parent,
                transform.position,
                RankUpEffectId));
    }

    IEnumerator PlayRankUpEffect(Transform parent, Vector3 pos, int effectId)
    {
        var effectPref = Singleton<ResourceManager>.I.Load(
            AssetModel.Effect.GetAssetPath(effectId));
        if (effectPref == null)
        {
            yield break;
        }

        // The instance is placed under this object's parent at this object's world position, so it
        // appears where the grade sprite is.
        var effectObject = Instantiate(effectPref) as GameObject;
        if (effectObject == null)
        {
            yield break;
        }

        effectObject.transform.SetParentAndReset(parent);
        effectObject.transform.position = pos;
        Util.SetLayerInChildren(
            effectObject.transform,
            LayerMask.NameToLayer("WCAT_UI"));

        var particle = effectObject.GetComponentsInChildren<ParticleSystem>(true);
        
        foreach (var par in particle)
        {
            foreach (var mat in par.renderer.sharedMaterials)
            {
                // Sets the render queue of every child particle material to 4000, Unity's Overlay
                // range, so the particles draw after lower queues.
                mat.renderQueue = 4000;
            }
        }

        yield return new WaitForSeconds(2);
        // Unity's null check also covers the case where the instance was destroyed by other means
        // during the two-second wait.
        if (effectObject != null)
        {
            Destroy(effectObject);
        }
    }
}
