/*
 * Shows the defence score-attack HP gauge, but scores through a ScoreModel rather than the defence
 * target's HP. Setup prepares the model from the InGameManager generate data, and character damage
 * and death events add to its score. On both clear and fail, the model's TotalScore is written to
 * the result. The rank display hooks are emptied, and no assets are listed for preload.
 */
using System.Collections.Generic;
using Assets.App.Scripts.UI.InGame.ScoreAttack;

/// <summary>
/// 防衛：オブジェクトHPゲージ表示
/// </summary>
public class UI_InGameDefenceObjectHpGauge : UI_InGameDefenceScoreAttack
{
    /// <summary>スコアモデル</summary>
    private readonly ScoreModel m_model = new ScoreModel();

    //--------------------------------
    // ▼UI_InGameScoreAttackBase
    //--------------------------------

    /// <summary>初期化処理</summary>
    public override void Setup(QuestGenerateModel.Param generate)
    {
        // The generate data is read from InGameManager rather than from the method's argument.
        var param = InGameManager.I.generate;

        this.m_model.Setup(param);

        // HP表示サイズを変更
        this.hpBarWidth = this.defenceTargetHpBar.width;
    }

    /// <summary>クエスト成功</summary>
    public override void OnQuestCleared()
    {
        // Clear and fail record the same model total, so the result does not depend on the quest's
        // outcome.
        InGameManager.I.result.questGameVal = this.m_model.TotalScore;
    }

    /// <summary>クエスト失敗</summary>
    public override void OnQuestFailed()
    {
        InGameManager.I.result.questGameVal = this.m_model.TotalScore;
    }

    /// <summary>キャラクターダメージ</summary>
    /// <param name="chara">キャラクター</param>
    /// <param name="damage">ダメージデータ</param>
    /// <param name="damageValue">ダメージ値</param>
    public override void OnCharacterDamaged(Character chara, DamageData damage, int damageValue)
    {
        this.m_model.TakeDamageScore(chara, false);
    }

    /// <summary>キャラクター消滅時</summary>
    /// <param name="chara">キャラクター</param>
    public override void OnCharacterDeath(Character chara)
    {
        this.m_model.TakeDestroyScore(chara, false);
    }

    //--------------------------------
    // ▼UI_InGameDefenceScoreAttack
    //--------------------------------

    /// <summary>ランク表示チェック</summary>
    /// <param name="score">スコア値</param>
    /// <param name="immidiate">即表示</param>
    protected override void CheckScoreRank(int score, bool immidiate)
    {
        // With this empty, the inherited damage handler still resizes and shakes the HP bars but
        // never changes the rank.
        return;
    }

    /// <summary>ランク表示反映</summary>
    /// <param name="rank">ランク</param>
    /// <param name="immidiate">即表示</param>
    protected override void SetRankSprite(int rank, bool immidiate) { }

    /// <summary>ランクアップエフェクト表示</summary>
    protected override void PlayRankUpEffect() { }

    /// <summary>プリロード対象取得</summary>
    /// <returns>プリロード対象パス</returns>
    public override List<string> GetPreloadPaths()
    {
        // Returns a new empty list instead of extending the base list, so the base class's
        // rank-down effect and sound are not preloaded.
        var preloads = new List<string>();

        return preloads;
    }
}
