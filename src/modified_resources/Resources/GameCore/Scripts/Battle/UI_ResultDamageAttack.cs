/*
 * Result screen for damage-attack quests, built on the time-attack result flow through overrides.
 * SetupParameters takes the score, grade, remaining time, new-record flag and rewards from the
 * score-attack rewards, parsing the score from text. Init prepares the damage counter and the
 * player's own damage label. CountupScoreNumAsync later counts the counter up to the score over
 * one second and, in co-op, reveals that label afterwards. The best-record SE, effect id and logo
 * path are virtual properties used by both GetPreLoadPaths and PopLogoBestRecord, so the preloaded
 * assets are the ones the logo popup loads.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using System;

/// <summary>
/// ダメージアタッククエストのリザルトクラスです
/// </summary>
public class UI_ResultDamageAttack : UI_ResultTimeAttack
{
    [SerializeField]
        [Header("ダメージアタックリザルト設定")]
        private UI_DamageCounter    damageCounter;

    [SerializeField]
        private Transform           myDamageRoot;

    [SerializeField]
        private UILabel             myDamageLabel;

    [SerializeField]
        [Header("ダメージアタックタイトル設定")]
        private UILabel             totalDamageTitle;
    [SerializeField]
        private UILabel             myDamageTitle;

    /// <summary>
    /// スコア値ヲセットする
    /// </summary>
    private long score = 0;

    /// <summary>
    /// Grade logo positions for this screen's layout, overriding the base class values.
    /// </summary>
    protected override Vector3 SSSGradePosition
    {
        get { return new Vector3(-19, -150, 0); }
    }

    protected override Vector3 SSPGradePositoin
    {
        get { return new Vector3(0, -150, 0f); }
    }

    /// <summary>
    /// ベストスコア出たどうよニューレコードエフェクト音の名前
    /// </summary>
    protected virtual string BestScoreSeName
    {
        get { return "dl_scoreattack_bestrecord"; }    // 最高記録を叩き出した時に流れるSE
    }

    /// <summary>
    /// ベストスコアエフェクトのID
    /// </summary>
    protected virtual int BestScoreEffectId
    {
        // Also used by GetPreLoadPaths, so a subclass that changes it changes both what is
        // preloaded and what PopLogoBestRecord spawns.
        get { return 9039; }
    }

    /// <summary>
    /// ベストスコアのロゴのパス
    /// </summary>
    protected virtual string BestScoreLogoPath
    {
        get { return "Logo/Prefabs/ScoreAttack/logo_Bestscore.prefab"; }
    }

    /// <summary>
    /// 初期化します
    /// </summary>
    public override void Init(QuestCompleteModel.Param in_result)
    {
        base.Init(in_result);

        damageCounter.Init(false);

        // Solo play uses score unchanged. score must already be set by SetupParameters, or this
        // branch shows 0.
        long totalDamage = 0;
        // IsCoop（このキャラのIsCoop）で自分がソロかどうか見ちゃダメダメダメ絶対
        // 正しくはCoopManagerのIsCoopを見る
        if (!Singleton<CoopManager>.IsValid() || !(Singleton<CoopManager>.I.IsCoop))
        {
            // ソロプレイならカウンタ表示の数値もスコアと同じでいい
            totalDamage = this.score;
        }
        else
        {
            // Coopのダメージ・ダメージアップレートは正しく取得する
            UI_InGameDamageAttackQuest damageAttack = Singleton<InGameManager>.I.QuestTypeEventController.Listener as UI_InGameDamageAttackQuest;
            QuestTypeInterface.IDamageUpRatable damageUpResult = damageAttack;

            int unitSlotNo = Singleton<InGameManager>.I.CurrentCharacterSlotNo;
            // Co-op shows only the current player's slot damage, scaled by the damage-up rate. For
            // example, 1000 damage at a rate of 2 gives 2000.
            totalDamage = damageAttack.TotalDamageByPlayers[unitSlotNo] * damageUpResult.GetDamageUpRate;
        }
        myDamageLabel.text = UI_Util.MakeDigitAggregationText(totalDamage, 2);
        // Hidden here and shown only in co-op, after CountupScoreNumAsync finishes.
        myDamageRoot.gameObject.SetActive(false);

        totalDamageTitle.text = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.DAMAGE_ATTACK_TOTAL_DAMEGE_TITLE);
        myDamageTitle.text = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.DAMAGE_ATTACK_MY_DAMAGE_TITLE);
    }
    /// <summary>
    /// 最高スコア更新時のアセット取得用パスリストを取得する
    /// </summary>
    /// <returns>取得したパスリスト</returns>
    public virtual List<string> GetPreLoadPaths()
    {
        List<string> pathList = new List<string>();
        // These are the same three assets, in the same forms, that PopLogoBestRecord loads, so the
        // popup can run from preloaded data.
        pathList.Add( AssetModel.Sound.GetAssetPath(BestScoreSeName));
        pathList.Add( AssetModel.Effect.GetAssetPath(BestScoreEffectId));
        pathList.Add( BestScoreLogoPath );

        return pathList;
    }

    /// <summary>
    /// ベスト記録が出たよ...!! プレハブを呼び出してエフェクト諸々フィーバーさせるの（パクリ）
    /// </summary>
    protected override GameObject PopLogoBestRecord()
    {
        Singleton<SoundManager>.I.PlaySplitSE(BestScoreSeName, false);      // ベストスコア更新SEは効果音跨ってプレイしたい
        GameObject bestRecordLogoObj = (GameObject)Instantiate(Singleton<ResourceManager>.I.Load(BestScoreLogoPath));

        GameObject fxObj = (GameObject)Instantiate(Singleton<ResourceManager>.I.Load(AssetModel.Effect.GetAssetPath(BestScoreEffectId)));
        // The effect becomes a child of the logo and is moved, with all its children, onto the
        // SystemGUI layer.
        fxObj.transform.SetParentAndReset(bestRecordLogoObj.transform);
        Util.SetLayerInChildren(fxObj.transform, LayerMask.NameToLayer("SystemGUI"));

        //エフェクトのSimpleRendererがNGUIに描画されてしまうので、レンダーキューを調整する
        ParticleSystem[] particles = fxObj.GetComponentsInChildren<ParticleSystem>(true);
        foreach (ParticleSystem ps in particles)
        {
            foreach (Material mat in ps.renderer.sharedMaterials)
            {
                // 4000 is Unity's Overlay queue, drawn after the geometry and transparent queues.
                // sharedMaterials changes the material assets themselves, so every renderer using
                // them is affected.
                mat.renderQueue = 4000;
            }
        }

        return bestRecordLogoObj;
    }

    /// <summary>
    /// スコアの数値を可視化します
    /// </summary>
    protected override IEnumerator CountupScoreNumAsync()
    {
        bool isAnimPlaying = true;
        int se_count = 0;

        Action<float> onUpdateAnim = (float prog) =>
        {
            // The count sound plays on every other update, halving how often it is triggered.
            if (se_count % 2 == 0)
            {
                Singleton<SoundManager>.I.Play(SoundManager.SE.count, false, 5f);
            }
            se_count++;

            // prog runs from 0 to 1 over one second. With a score of 50000 and prog 0.25, the
            // counter shows 12500.
            long rate = (long)(score * prog);

            //ダメージカウンタに表示させる
            damageCounter.SetDamage(rate, false);
        };

        Action onCompleteAnim = () =>
        {
            Singleton<SoundManager>.I.Play(SoundManager.SE.gold);

            //ダメージカウンタに表示させる
            damageCounter.SetDamage(score, false);
            // The final SetDamage shows the exact score, since the last update's truncated product
            // can fall short of it. Clearing isAnimPlaying ends the wait loop below.
            isAnimPlaying = false;
        };

        iTween.ValueTo(gameObject, iTween.Hash(
                    "name"        ,   "iTweenSkipOK",
                    "from"        ,   0,
                    "to"          ,   1,
                    "time"        ,   1,
                    "onupdate"    ,   onUpdateAnim,
                    "oncomplete"  ,   onCompleteAnim
        ));

        WaitForEndOfFrame waitFrame = new WaitForEndOfFrame();

        // Polls every frame until the tween's completion callback runs, calling checkAutoSkip each
        // time.
        while (isAnimPlaying)
        {
            checkAutoSkip();
            yield return waitFrame;
        }

        if (Singleton<CoopManager>.IsValid() && Singleton<CoopManager>.I.IsCoop)
        {
            myDamageRoot.gameObject.SetActive(true);
        }
    }

    protected override void SetupParameters()
    {
        // If any part of the result chain is missing, every field keeps its previous value.
        if (m_Result == null ||
            m_Result.retRewards == null ||
            m_Result.retRewards.scoreAttackRewards == null)
        {
            return;
        }

        try
        {
            // Int64.Parse throws on null, malformed or out-of-range text. Any such failure sets
            // score to 0, and the rewards below are still read.
            score                   = Int64.Parse(m_Result.retRewards.scoreAttackRewards.score);
        }
        catch (Exception)
        {
            score = 0;
        }
        m_GetCards              = m_Result.retRewards.scoreAttackRewards.rewards.getCards;
        m_GetWeapons            = m_Result.retRewards.scoreAttackRewards.rewards.getWeapons;
        m_GetAccessories        = m_Result.retRewards.scoreAttackRewards.rewards.getAccessories;
        m_GetFragments          = m_Result.retRewards.scoreAttackRewards.rewards.getFragments;
        m_GetItems              = m_Result.retRewards.scoreAttackRewards.rewards.getItems;
        m_GetOrnaments          = m_Result.retRewards.scoreAttackRewards.rewards.getOrnaments;
        m_GetPassiveItems       = m_Result.retRewards.scoreAttackRewards.rewards.getPassiveItems;
        m_Grade                 = m_Result.retRewards.scoreAttackRewards.grade;
        m_RestTieme             = m_Result.retRewards.scoreAttackRewards.restTime;
        m_IsNewRecoards         = m_Result.retRewards.scoreAttackRewards.IsNewRecord;
        // Gold and soul gained are the differences between the after and before user status
        // values.
        m_addGold               = m_Result.userStatus.after.gold - m_Result.userStatus.before.gold;
        m_addSoul               = m_Result.userStatus.after.soul - m_Result.userStatus.before.soul;
        m_BestRecordeAnimation  = "logo_Bestscore";
    }
}
