/*
 * Builds and animates the result screen for score-attack quests on top of the time-attack result
 * screen. Init reads the quest result, the design parameters and the rank-up sound, and finds
 * optional child objects by path. GetPreLoadPaths lists the assets that must be loaded first, and
 * Open applies those loaded textures, the gauge prefab and the atlas before the base screen opens.
 * SetupParameters copies rewards and scores into the base fields and fills the static labels. The
 * overridden PlugEffect, CountupScoreNumAsync and PopLogoBestRecord coroutines animate the score,
 * the best-record logo and the total-score gauge. The total gauge counts up one reward threshold
 * at a time: each crossed threshold plays a rank-up and reward sequence, advances idxAchieveScore
 * and restarts the count-up, until the current score is reached and isPlugEffectEnd releases
 * PlugEffect.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Extends UI_ResultTimeAttack and reuses its fields: m_RestTieme holds the score (or the HP rate
/// in defence mode) and m_LabelRestTime shows it.
/// </summary>
public class UI_ResultScoreAttack : UI_ResultTimeAttack
{
    /// <summary>
    /// Base sound key for the best-score jingle; with a design id d, both GetScoreAttackBestScoreSE
    /// and PlayBestScoreSE use the key plus "_" plus d instead.
    /// </summary>
    private const string BEST_SCORE_SE = "dl_scoreattack_bestrecord";
    
    /// <summary>
    /// Fallback effect id used when the design info is missing or gives a negative effect id.
    /// </summary>
    private const int BEST_SCORE_EFFECT_ID = 9039;
    
    #region Constants
    /// <summary>
    /// Rank-up logo prefabs are addressed as PATH_LOGO + theme + "/" + logo name +
    /// PATH_LOGO_ACHIEVE_TAIL, so theme t and logo n give
    /// "Logo/Prefabs/AreaScoreAchieve/t/n.prefab".
    /// </summary>
    private const string PATH_LOGO = "Logo/Prefabs/AreaScoreAchieve/";
    private const string PATH_LOGO_ACHIEVE_TAIL = ".prefab";
    /// <summary>
    /// The following paths are searched with FindChild relative to this object in Init; any that
    /// are not found leave their field null, and the features using that field are skipped.
    /// </summary>
    private const string PLACE_LOGO_NAME = "PlaceLogo";
    private const string PLACE_LOGO_BG_COL_NAME = "PlaceLogo/BG Collider";
    private const string TITLE_LOGO_NAME = "Anchor/Window Base/texture Title";
    private const string PATH_RANK_TEX = "Anchor/Window Base/Result/Place Total Score/Texture Rank";
    private const string PATH_RANK_NAME = "Anchor/Window Base/Result/Place Total Score/Texture Rank/Text Rank";
    private const string SCORE_BG_NAME = "Anchor/Window Base/Result/Place Score/dl_BG";
    private const string TOTAL_SCORE_BG_NAME = "Anchor/Window Base/Result/Place Total Score/dl_BG";
    private const string TOTAL_SCORE_LINE_NAME = "Anchor/Window Base/Result/Place Total Score/Place Score/Sprite Under Line";
    /// <summary>
    /// Sprite names looked up in the downloaded atlas once it has been found in ChangeResultAsset.
    /// </summary>
    private const string SPRITE_LINE_NAME = "score_attack_result_line";
    private const string SPRITE_BG_NAME = "score_attack_result_bg";
    private const string PATH_TEX_TOP = "top";
    /// <summary>
    /// Rank sprites are named this prefix plus the rank number, so rank 3 becomes "rank_3".
    /// </summary>
    private const string PATH_TEX_RANK_HEAD = "rank_";
    #endregion
    
    /// <summary>
    /// Best-score logo used when there is no design id greater than zero.
    /// </summary>
    [SerializeField]
    protected string m_pathLogoBestScore = "Logo/Prefabs/ScoreAttack/logo_Bestscore.prefab";
    
    /// <summary>
    /// When false, PopLogoBestRecord shows the logo and plays the sound but adds no particle
    /// effect.
    /// </summary>
    [SerializeField]
    protected bool m_needBestScoreEffect = true;
    
    [SerializeField]
    protected GameObject m_PlaceTotal;
    
    [SerializeField]
    protected GameObject m_PlaceTotalNoNext;
    
    [SerializeField]
    protected GameObject m_PlaceTotalNextValue;
    
    [SerializeField]
    protected UILabel m_LabelTotalScore;

    [SerializeField]
    protected UILabel m_LabelTotalScoreUnit;

    [SerializeField]
    protected UISlider m_SliderGauge;
    
    [SerializeField]
    protected UILabel m_LabelNextValue;

    /// <summary>
    /// Set to false in SetupParameters when the result carries no scoreAchieveRewards; when false,
    /// StartTotalCountUp ends at once and no total labels or reward icon are updated.
    /// </summary>
    protected bool m_dispTotalScore = true; /// 総合スコアの表示判定
    
    [SerializeField]
    private UILabel m_LabelBaseScore;

    [SerializeField]
    private UILabel m_LabelTimeBonusScore;
    
    [SerializeField]
    private UILabel m_LabelTotalScoreBefore;

    [SerializeField]
    private UILabel m_LabelPlayingTime;

    [SerializeField]
    private UISprite m_IconArrowUnChanged;

    [SerializeField]
    private UISprite m_IconArrowUp;

    [SerializeField]
    protected GameObject m_PlaceTotalReward;

    [SerializeField]
    private UI_PresentIcon m_TotalRewardIcon;

    [SerializeField]
    private UILabel m_TotalRewardNumLabel;

    /// <summary>
    /// True while the total-score count-up and its rank-up steps are running; cleared in
    /// OnCompleteTotalCountUp only when no further threshold remains.
    /// </summary>
    protected bool waitStep;

    /// <summary>
    /// Index into m_TotalScoreReward.getRewards of the next threshold still to reach. Index minus
    /// one is the rank already held, and an index past the list falls back to lastInfo or nextInfo.
    /// It starts at zero and only ShowBorderOver increments it.
    /// </summary>
    protected int idxAchieveScore;

    [SerializeField]
    private UILabel m_LabelTitle;

    [SerializeField]
    private UILabel m_LabelScoreTitle;

    [SerializeField]
    private UISprite m_SpriteScoreIcon;

    [SerializeField]
    private UISprite m_SpriteGradeIcon;

    [SerializeField]
    private UISprite m_SpriteTotalIcon;

    [SerializeField]
    private UITexture m_TextureDLGrade;
    
    [SerializeField]
    private UITexture m_TextureDLScoreBigIcon;

    [SerializeField]
    private UITexture m_TextureDLScoreSmallIcon;

    [SerializeField]
    private UILabel m_LabelTotalScoreTitle;

    [SerializeField]
    protected GameObject m_PlaceGauge;
    
    [SerializeField]
    protected UILabel m_labelBestScore;

    [SerializeField]
    protected UILabel m_labelScoreUnit;

    [SerializeField]
    protected UI_LabelScoreNum m_labelOriginalScore;
    
    [SerializeField]
    protected UILabel m_labelBonusText;
    
    [SerializeField]
    protected GameObject m_bestRecordBg;
    
    [SerializeField]
    protected GameObject m_bestRecordHelpMessage;
    
    /// <summary>
    /// Score currently shown by the total count-up; it starts at fromScore and follows every tween
    /// update.
    /// </summary>
    protected int m_NowCountValue;

    protected QuestCompleteModel.ResultDesignParam m_DesignParam;

    /// <summary>
    /// Gauge instantiated from the downloaded prefab; when present it replaces m_SliderGauge
    /// through SliderGauge.
    /// </summary>
    private UISlider m_dlSliderGauge;

    /// <summary>
    /// Counts total count-up updates so the count sound plays only on every second update.
    /// </summary>
    protected int m_CountSE;

    /// <summary>
    /// PlugEffect spins until this flag is set, either at once when no total is shown or when the
    /// final count-up segment completes.
    /// </summary>
    protected bool isPlugEffectEnd;
    
    /// <summary>
    /// Never null once SetupParameters has run, because a missing value is replaced there with an
    /// empty instance.
    /// </summary>
    protected QuestCompleteModel.AreaScoreAchieveRewards m_TotalScoreReward;
    
    private GameObject m_PlaceLogo;
    
    private GameObject m_PlaceLogoBgCol;
    
    /// <summary>
    /// Holds the rank-up logo from ShowRankUpIn until ShowRankUpOut destroys it.
    /// </summary>
    private GameObject m_logoBorderOver; ///ランクアップ時に表示されるロゴ
    
    private GameObject m_TitleLogo;

    private UISprite m_UISpriteTitleLogo;
    
    private UISprite m_TextureRank;

    private UILabel m_TextRank;

    private UISprite m_ScoreBG;

    private UISprite m_TotalScoreBG;

    private UISprite m_TotalScoreLine;

    private UIAtlas m_DlAtlas;

    /// <summary>
    /// Theme folder name taken from m_TotalScoreReward.theme and inserted into every rank-up logo
    /// path.
    /// </summary>
    private string m_StrThemePath = "";

    /// <summary>
    /// Rank-up sound key; empty means no rank-up sound is preloaded or played.
    /// </summary>
    private string m_RankUpSE = "";

    /// <summary>
    /// All gauge updates go through this property, so they reach the downloaded gauge when one
    /// exists and the serialized one otherwise.
    /// </summary>
    private UISlider SliderGauge { get { return m_dlSliderGauge != null ? m_dlSliderGauge : m_SliderGauge; } }

    /// <summary>
    /// リザルト画像URLを取得する
    /// </summary>
    private string GetScoreAttackGradeTexture()
    {
        // With no design or an id of zero or less there is no downloaded grade texture; an id of
        // 12 gives "TexturesDL/ScoreAttack/12/result_grade.png".
        if (m_DesignParam == null || m_DesignParam.id <= 0)
        {
            return string.Empty;
        }
        
        return string.Format("{0}{1}{2}", "TexturesDL/ScoreAttack/", m_DesignParam.id, "/result_grade.png");
    }
    
    /// <summary>
    /// Same rule as the grade texture, with the file name result_icon.png; ChangeResultAsset uses
    /// this one path for both the big and the small icon.
    /// </summary>
    private string GetScoreAttackIconTexture()
    {
        if (m_DesignParam == null || m_DesignParam.id <= 0)
        {
            return string.Empty;
        }
        
        return string.Format("{0}{1}{2}", "TexturesDL/ScoreAttack/", m_DesignParam.id, "/result_icon.png");
    }
    
    /// <summary>
    /// Unlike the texture getters, this falls back to the serialized prefab path, so a best-score
    /// logo is always available.
    /// </summary>
    private string GetScoreAttackBestScorePrefab()
    {
        if (m_DesignParam == null || m_DesignParam.id <= 0)
        {
            return m_pathLogoBestScore;
        }
        
        return string.Format("{0}{1}{2}", "Logo/Prefabs/ScoreAttack/", m_DesignParam.id, "/logo_Bestscore.prefab");
    }
    
    /// <summary>
    /// Returns empty without a design id; ChangeResultAsset only loads this path when the id is
    /// greater than zero.
    /// </summary>
    private string GetScoreAttackGaugePrefab()
    {
        if (m_DesignParam == null || m_DesignParam.id <= 0)
        {
            return string.Empty;
        }
        
        return string.Format("{0}{1}{2}", "Logo/Prefabs/ScoreAttack/", m_DesignParam.id, "/score_gauge.prefab");
    }
    
    /// <summary>
    /// Resolves the same key that PlayBestScoreSE plays, so the preloaded sound matches the one
    /// played.
    /// </summary>
    private string GetScoreAttackBestScoreSE()
    {
        if (m_DesignParam == null || m_DesignParam.id <= 0)
        {
            return AssetModel.Sound.GetAssetPath(BEST_SCORE_SE);
        }
        
        return AssetModel.Sound.GetAssetPath(string.Format("{0}_{1}", BEST_SCORE_SE, m_DesignParam.id));
    }
    
    /// <summary>
    /// An effect id of zero is passed through unchanged; only a negative id or missing info selects
    /// the fallback.
    /// </summary>
    private string GetScoreAttackBestScoreEffect()
    {
        if (m_DesignParam == null || m_DesignParam.info == null || m_DesignParam.info.effectId < 0)
        {           
            return AssetModel.Effect.GetAssetPath(BEST_SCORE_EFFECT_ID);
        }
		return AssetModel.Effect.GetAssetPath(m_DesignParam.info.effectId);
    }
    
    /// <summary>
    /// AssetBundle対象のパスを取得する
    /// </summary>
    public List<string> GetPreLoadPaths()
    {
        // The best-score prefab, sound and effect are added in every case, because each getter has
        // a fallback. The same path strings are later used as keys into the loaded results, so
        // they must match exactly.
        List<string> list = new List<string>();

        list.Add(GetScoreAttackBestScorePrefab());
        list.Add(GetScoreAttackBestScoreSE());
        list.Add(GetScoreAttackBestScoreEffect());

        // The downloaded gauge and textures exist only for a positive design id, matching the
        // check in ChangeResultAsset.
        if (m_DesignParam != null && m_DesignParam.id > 0)
        {
            list.Add(GetScoreAttackGaugePrefab());
            list.Add(GetScoreAttackGradeTexture());
            list.Add(GetScoreAttackIconTexture());
        }

        // アトラス
        if (string.IsNullOrEmpty(m_TotalScoreReward.dlAtlasName) == false)
        {
            list.Add(m_TotalScoreReward.dlAtlasName);
        }

        if(string.IsNullOrEmpty(m_RankUpSE) == false)
        {
            list.Add(AssetModel.Sound.GetAssetPath(m_RankUpSE));
        }

        // Rank-up logos are preloaded only when the rank sprite was found in Init, one path per
        // reward threshold, built the same way as GetRankLogoPath.
        if(m_TextureRank != null)
        {
            for(int i = 0; i < m_TotalScoreReward.getRewards.Count; ++i)
            {
                list.Add(PATH_LOGO + m_StrThemePath + "/" + m_TotalScoreReward.getRewards[i].rankUpLogoName + PATH_LOGO_ACHIEVE_TAIL);
            }
        }

        return list;
    }

    /// <summary>
    /// The fields filled here (design, rank-up sound, theme and found children) are read by
    /// GetPreLoadPaths and ChangeResultAsset, so Init must run before both.
    /// </summary>
    public override void Init(QuestCompleteModel.Param in_result)
    {
        base.Init(in_result);

        // Reads m_TotalScoreReward right after base.Init, so that field must already be set when
        // base.Init returns.
        m_StrThemePath = m_TotalScoreReward.theme;    
        
        if( in_result != null && 
            in_result.retRewards != null && 
            in_result.retRewards.scoreAttackRewards != null )
        {
            // m_DesignParam stays null when the result has no score-attack rewards, and every
            // design-dependent getter then takes its fallback.
            m_DesignParam = in_result.retRewards.scoreAttackRewards.design;
            // ランクアップSE
            if (in_result.retRewards.scoreAttackRewards.scoreAchieveRewards != null)
            {
            	m_RankUpSE = in_result.retRewards.scoreAttackRewards.scoreAchieveRewards.rankUpSound;
            }
        }

        // Unlike the checks above, this goes through m_Result without null checks, so it relies on
        // score-attack rewards being present when the label exists.
        if(m_labelOriginalScore)
            m_labelOriginalScore.SetText(m_Result.retRewards.scoreAttackRewards.originalScore.ToString());

        // Each lookup reuses the place variable; a null result simply skips that field.
        Transform place = base.gameObject.transform.FindChild(PLACE_LOGO_NAME);
        if(place != null)
        {
            m_PlaceLogo = place.gameObject;
        }

        place = base.gameObject.transform.FindChild(PLACE_LOGO_BG_COL_NAME);
        if(place != null)
        {
            m_PlaceLogoBgCol = place.gameObject;
        }

        place = base.gameObject.transform.FindChild(TITLE_LOGO_NAME);
        if(place != null)
        {
            m_TitleLogo = place.gameObject;
            m_UISpriteTitleLogo = place.gameObject.GetComponent<UISprite>();
        }

        // The rank label is only searched for under the rank sprite, so without the sprite both
        // stay null.
        place = base.gameObject.transform.FindChild(PATH_RANK_TEX);
        if(place != null)
        {
            m_TextureRank = place.gameObject.GetComponent<UISprite>();
            place = base.gameObject.transform.FindChild(PATH_RANK_NAME);
            if(place != null)
            {
                m_TextRank = place.gameObject.GetComponent<UILabel>();
            }
        }

        place = base.gameObject.transform.FindChild(SCORE_BG_NAME);
        if(place != null)
        {
            m_ScoreBG = place.gameObject.GetComponent<UISprite>();
        }

        place = base.gameObject.transform.FindChild(TOTAL_SCORE_BG_NAME);
        if(place != null)
        {
            m_TotalScoreBG = place.gameObject.GetComponent<UISprite>();
        }

        place = base.gameObject.transform.FindChild(TOTAL_SCORE_LINE_NAME);
        if(place != null)
        {
            m_TotalScoreLine = place.gameObject.GetComponent<UISprite>();
        }
    }
    
    /// <summary>
    /// Loaded assets are applied before base.Open runs.
    /// </summary>
    public override void Open(AssetsModel in_assets, System.Action onClose)
    {
        ChangeResultAsset(in_assets);
        base.Open(in_assets, onClose);
    }

    /// <summary>
    /// Without score-attack rewards nothing is set and the base fields keep their defaults.
    /// </summary>
    protected override void SetupParameters()
    {
        if (m_Result == null ||
            m_Result.retRewards == null ||
            m_Result.retRewards.scoreAttackRewards == null)
        {
            return;
        }
        
        m_GetCards 			= m_Result.retRewards.scoreAttackRewards.rewards.getCards;
        m_GetWeapons 		= m_Result.retRewards.scoreAttackRewards.rewards.getWeapons;
        m_GetAccessories 	= m_Result.retRewards.scoreAttackRewards.rewards.getAccessories;
        m_GetFragments		= m_Result.retRewards.scoreAttackRewards.rewards.getFragments;
        m_GetItems			= m_Result.retRewards.scoreAttackRewards.rewards.getItems;
        m_GetOrnaments 		= m_Result.retRewards.scoreAttackRewards.rewards.getOrnaments;
        m_GetPassiveItems 	= m_Result.retRewards.scoreAttackRewards.rewards.getPassiveItems;

        m_Grade		  	= m_Result.retRewards.scoreAttackRewards.grade;
        // The score arrives as a string and is parsed with int.Parse, which throws on text that is
        // not a plain integer.
        m_RestTieme   	= int.Parse(m_Result.retRewards.scoreAttackRewards.score);
        m_IsNewRecoards = m_Result.retRewards.scoreAttackRewards.IsNewRecord;
        // Gold and soul gains are the before-to-after differences in the user status.
        m_addGold 		= m_Result.userStatus.after.gold - m_Result.userStatus.before.gold;
        m_addSoul 		= m_Result.userStatus.after.soul - m_Result.userStatus.before.soul;
        m_BestRecordeAnimation = "logo_Bestscore";

        // 大陸対応で必ずあるとは限らないのでnullチェックしておく
        m_dispTotalScore = (m_Result.retRewards.scoreAttackRewards.scoreAchieveRewards != null);
        // The empty substitute keeps later reads of m_TotalScoreReward from failing when the
        // result has no achievement data.
        m_TotalScoreReward = m_Result.retRewards.scoreAttackRewards.scoreAchieveRewards ?? new QuestCompleteModel.AreaScoreAchieveRewards();
        m_NowCountValue = m_TotalScoreReward.fromScore;
  
        // Only overkill-hit score attacks fill the breakdown: the previous total with an up or
        // unchanged arrow, the base score, the playing time and the time bonus.
        if(JudgeQuestGameType(Refer.QuestGameType.OverkillHitScoreAttack))
        {
            if (m_dispTotalScore)
            {
                m_LabelTotalScoreBefore.text = m_TotalScoreReward.fromScore.ToString("#,0");
                bool isUp = m_TotalScoreReward.currentScore > m_TotalScoreReward.fromScore;
                m_IconArrowUnChanged.gameObject.SetActive(! isUp);
                m_IconArrowUp.gameObject.SetActive(isUp);
            }

            int timebonus = m_Result.retRewards.scoreAttackRewards.playingTimeScore;
            // The base score is the total minus the time bonus; a score of 12,000 with a 3,000
            // bonus shows "9,000".
            m_LabelBaseScore.text = (m_RestTieme - timebonus).ToString("#,0");
            // Each digit is formatted separately to get a zero-padded mm:ss, so 2 minutes and 5
            // seconds show "02:05". The seconds cast to int before the modulo, so 125.7 seconds
            // give 5.
            int min = Util.Ftoi(Singleton<InGameManager>.I.playingTimer / 60);
			int sec = (int)Singleton<InGameManager>.I.playingTimer % 60;
            m_LabelPlayingTime.text = string.Format("{0}{1}:{2}{3}", min / 10, min % 10, sec / 10, sec % 10);
            m_LabelTimeBonusScore.text = timebonus.ToString("#,0");
            // 次ランクが無ければヘルプ表示を削る
            if (isNoNext(m_TotalScoreReward.currentScore))
            {
                // When no next rank exists, the help message is hidden and the background sprite
                // shrinks by the label's height; if the message object is missing, the height
                // stays zero.
                int height = 0;
                if (m_bestRecordHelpMessage != null)
                {
                    m_bestRecordHelpMessage.gameObject.TrySetActive(false);
                    height = m_bestRecordHelpMessage.GetComponent<UILabel>().height;
                }
                if (m_bestRecordBg != null)
                {
                    m_bestRecordBg.GetComponent<UISprite>().height -= height;
                }
            }
        }

        // Shows the starting total (fromScore) before any animation, using the same update as the
        // tween.
        if (m_dispTotalScore)
        {
            OnUpdateTotalCountUp(m_NowCountValue);
        }
        
        // Defence mode swaps the icons and titles and replaces m_RestTieme with the HP rate, so
        // the main count-up shows a percentage. The base score label above was already computed
        // from the parsed score.
        if(JudgeQuestGameType(Refer.QuestGameType.DefenceScoreAttack))
        {
            m_SpriteScoreIcon.SetSprite("result_defence_icn", true);
            if(m_SpriteTotalIcon != null)
            {
                m_SpriteTotalIcon.SetSprite("result_defence_icn", false);
            }
            m_SpriteGradeIcon.SetSprite("result_score-defense_grade");
            m_LabelTitle.text = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.DEFENCE_SCORE_ATTACK_TITLE);
            m_LabelScoreTitle.text = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.DEFENCE_SCORE_ATTACK_HP_RATE);
            m_RestTieme = m_Result.retRewards.scoreAttackRewards.scoreRate;
        }
        
        if(m_labelBestScore != null)
        {
            m_labelBestScore.text = m_Result.retRewards.scoreAttackRewards.bestScore.ToString();
        }
        
        // The unit label keeps its prefab text when no unit is given.
        if(m_LabelTotalScoreUnit != null)
        {
            if(!string.IsNullOrEmpty(m_TotalScoreReward.unit))
            {
                m_LabelTotalScoreUnit.text = m_TotalScoreReward.unit;
            }
        }

        if (m_dispTotalScore)
        {
            UpdatePresentIcon();
        }
    }
    
    /// <summary>
    /// The downloaded visuals are applied only with a positive design id and a non-null asset set;
    /// the loaded results must contain the paths from GetPreLoadPaths.
    /// </summary>
    private void ChangeResultAsset(AssetsModel in_assets)
    {
        if(m_DesignParam != null && m_DesignParam.id > 0 && in_assets != null)
        {
            // Built-in sprite icons are hidden and replaced by the downloaded textures.
            m_SpriteScoreIcon.gameObject.SetActive(false);
            if(m_SpriteTotalIcon != null)
            {
                m_SpriteTotalIcon.gameObject.SetActive(false);
            }
            m_SpriteGradeIcon.gameObject.SetActive(false);
            
            m_TextureDLGrade.mainTexture = in_assets.results[GetScoreAttackGradeTexture()].asset as Texture2D;
            m_TextureDLGrade.gameObject.SetActive(true);
            
            m_TextureDLScoreBigIcon.mainTexture = in_assets.results[GetScoreAttackIconTexture()].asset as Texture2D;
            m_TextureDLScoreBigIcon.gameObject.SetActive(true);
            
            if(m_TextureDLScoreSmallIcon != null)
            {
                m_TextureDLScoreSmallIcon.mainTexture = in_assets.results[GetScoreAttackIconTexture()].asset as Texture2D;
                m_TextureDLScoreSmallIcon.gameObject.SetActive(true);
            }
            
            // The downloaded gauge takes the serialized gauge's local position and value, is
            // parented under m_PlaceGauge when that exists, and hides the original, so SliderGauge
            // returns the new one from now on.
            GameObject work = Instantiate(Singleton<ResourceManager>.I.Load(GetScoreAttackGaugePrefab())) as GameObject;
            
            if(work != null)
            {
                m_dlSliderGauge = work.GetComponent<UISlider>();
                if(m_dlSliderGauge != null)
                {
                    if(m_PlaceGauge != null)
                    {
                        m_dlSliderGauge.transform.parent = m_PlaceGauge.transform;
                    }
                    
                    m_dlSliderGauge.transform.localPosition = m_SliderGauge.transform.localPosition;
                    m_dlSliderGauge.transform.localScale = Vector3.one;
                    m_dlSliderGauge.value = m_SliderGauge.value;
                    m_SliderGauge.gameObject.SetActive(false);
                }
            }
        }
        // The score title uses rateName when present and otherwise the rank name; the total title
        // always appends the rank name to the common message.
        if(m_DesignParam != null && m_DesignParam.info != null && !string.IsNullOrEmpty(m_DesignParam.info.name))
        {
            string scoreName = m_DesignParam.info.rateName;
            string rankName = m_DesignParam.info.name;
            m_LabelScoreTitle.text = string.IsNullOrEmpty(scoreName) ? rankName : scoreName;

            if (m_LabelTotalScoreTitle != null)
            {
                m_LabelTotalScoreTitle.text = 
                    string.Format(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.AREA_SCORE_ACHIEVE_TOTAL) + rankName);
            }
        }
        
        // The atlas comes from a loaded prefab's UIAtlas component, keyed by dlAtlasName.
        if(!string.IsNullOrEmpty(m_TotalScoreReward.dlAtlasName) )
        {
            AssetModel model = in_assets.results[m_TotalScoreReward.dlAtlasName];
            if(model != null && model.asset != null)
            {
                GameObject work = model.asset as GameObject;
                m_DlAtlas = work.GetComponent<UIAtlas>();
            }
        }

        // Without an atlas, the background, line, rank and title sprites keep their prefab look.
        if(m_DlAtlas == null)
        {
            return;
        }

        if(m_ScoreBG != null)
        {
            m_ScoreBG.atlas = m_DlAtlas;
            m_ScoreBG.spriteName = SPRITE_BG_NAME;
        }

        if(m_TotalScoreBG != null)
        {
            m_TotalScoreBG.atlas = m_DlAtlas;
            m_TotalScoreBG.spriteName = SPRITE_BG_NAME;
        }

        if(m_TotalScoreLine != null)
        {
            m_TotalScoreLine.atlas = m_DlAtlas;
            m_TotalScoreLine.spriteName = SPRITE_LINE_NAME;
        }

        // Shows the rank already held before the count-up, through GetAchieveRankNow.
        if(m_TextureRank != null)
        {
            UpdateTexRank(GetAchieveRankNow(), GetAchieveRankNameNow());
        }

        if(m_UISpriteTitleLogo != null)
        {
            m_UISpriteTitleLogo.atlas = m_DlAtlas;
            m_UISpriteTitleLogo.spriteName = PATH_TEX_TOP;
        }
    }

    /// <summary>
    /// Starts the total count-up and waits frame by frame until the final segment or the early exit
    /// in StartTotalCountUp sets isPlugEffectEnd.
    /// </summary>
    protected override System.Collections.IEnumerator PlugEffect()
    {
        StartTotalCountUp();

        while(! isPlugEffectEnd)
        {
            yield return 0;
        }
    }

    /// <summary>
    /// Counts the main score label from 0 up to m_RestTieme over one second, playing a count sound
    /// on every second update and a gold sound at the end.
    /// </summary>
    protected override System.Collections.IEnumerator CountupScoreNumAsync()
    {
        if(m_labelBonusText){
            m_labelBonusText.text = m_Result.retRewards.scoreAttackRewards.bonus.ToString();
        }

        // Set to 1 and decremented when the tween completes; the loop at the end waits for it to
        // reach zero.
        int iTweenWait = 1;
        int rest_time = m_RestTieme;
        int se_count = 0;
        // Each update shows (int)(m_RestTieme * val), so 850 at val 0.5 shows 425. The format
        // depends on the mode: a percentage for defence, a separate unit label when one exists,
        // the localized point message for overkill-hit or when there is no unit, and otherwise the
        // number followed by the unit.
        System.Action<float> UpdateRestTImeView = (float val) =>
        {
            se_count++;
            if (se_count % 2 == 0)
            {
                Singleton<SoundManager>.I.Play(SoundManager.SE.count, false, 5f);
            }

            if (JudgeQuestGameType(Refer.QuestGameType.DefenceScoreAttack))
            {
                int point = (int)(rest_time * val);
                m_LabelRestTime.text = string.Format("{0} ％", point);
            }
            else
            {
                int point = (int)(rest_time * val);
                if (m_labelScoreUnit != null)
                {
                    m_labelScoreUnit.text = m_TotalScoreReward.unit;
                    m_LabelRestTime.text = point.ToString();
                }
                else if (JudgeQuestGameType(Refer.QuestGameType.OverkillHitScoreAttack))
                {
                    m_LabelRestTime.text = string.Format(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.SCORE_ATTACK_RESULT_POINT_NUM), point.ToString("#,0"));
                }
                else if (string.IsNullOrEmpty(m_TotalScoreReward.unit))
                {
                    m_LabelRestTime.text = string.Format(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.SCORE_ATTACK_RESULT_POINT_NUM), point);
                }
                else
                {
                    m_LabelRestTime.text = string.Format("{0} {1}", point.ToString(), m_TotalScoreReward.unit);
                }
            }
        };
        // Calls the update with 1 so the exact final value is shown.
        System.Action CompleteRestTimeView = () =>
        {
            Singleton<SoundManager>.I.Play(SoundManager.SE.gold, false, 0);
            UpdateRestTImeView(1);
            iTweenWait--;
        };
        // A score of zero or less uses a 0.01-second tween. The tween is named "iTweenSkipOK".
        iTween.ValueTo(base.gameObject, iTween.Hash("name", "iTweenSkipOK", "from", 0, "to", 1, "time", rest_time <= 0 ? 0.01f : 1, "onupdate", UpdateRestTImeView, "oncomplete", CompleteRestTimeView));
        yield return new WaitForEndOfFrame();
        // Runs after one frame, once the tween has been started.
        checkAutoSkip();

        while(iTweenWait > 0)
        {
            yield return new WaitForEndOfFrame();
        }
    }
    
    /// <summary>
    /// Creates the best-score logo (the design-specific one when available), optionally attaches
    /// the particle effect, and plays the jingle.
    /// </summary>
    protected override GameObject PopLogoBestRecord()
    {
        GameObject work = (GameObject)Instantiate(Singleton<ResourceManager>.I.Load(GetScoreAttackBestScorePrefab()));

        if (m_needBestScoreEffect)
        {
	        // The effect is parented to the logo with zero local offset and rotation and unit
	        // scale, and moved to the SystemGUI layer.
	        GameObject eff = (GameObject)Instantiate(Singleton<ResourceManager>.I.Load(GetScoreAttackBestScoreEffect()));
	        eff.transform.parent = work.transform;
	        eff.transform.localScale = Vector3.one;
	        eff.transform.localEulerAngles = Vector3.zero;
	        eff.transform.localPosition = Vector3.zero;
	        Util.SetLayerInChildren(eff.transform, LayerMask.NameToLayer("SystemGUI"));
	        // Every particle material gets render queue 4000, Unity's Overlay queue, so the
	        // particles draw after the default transparent queue.
	        ParticleSystem[] list = eff.GetComponentsInChildren<ParticleSystem>(true);
	        
	        foreach(ParticleSystem particle in list)
	        {
	            foreach(Material mat in particle.renderer.sharedMaterials)
	            {
	                mat.renderQueue = 4000;
	            }
	        }
	    }
	    
	    PlayBestScoreSE();
        
        return work;
    }
    
    /// <summary>
    /// Builds the same key as GetScoreAttackBestScoreSE but plays it by name through PlaySplitSE.
    /// </summary>
    private void PlayBestScoreSE()
    {
        string se_name = BEST_SCORE_SE;
        if (m_DesignParam != null && m_DesignParam.id > 0)
        {
            se_name = string.Format("{0}_{1}", BEST_SCORE_SE, m_DesignParam.id);
        }
        Singleton<SoundManager>.I.PlaySplitSE(se_name, false, 0f, false, false, -1);
    }

    /// <summary>
    /// Also destroys the instantiated downloaded gauge and clears the reference so SliderGauge
    /// falls back to the serialized one.
    /// </summary>
    protected override void DestroyObj()
    {
        base.DestroyObj();
        
        if (m_dlSliderGauge != null)
        {
            Destroy(m_dlSliderGauge.gameObject);
            m_dlSliderGauge = null;
        }
    }

    /// <summary>
    /// True only when Init found the title logo child.
    /// </summary>
    public bool IsDispUniqueTitleLogo()
    {
        return m_TitleLogo != null;           
    }   
    
    /// <summary>
    /// Shows either the given quest info or the title logo, never both; does nothing when either is
    /// missing.
    /// </summary>
    public void SwitchUniqueQuestInfo(GameObject questInfo, bool isDisp)
    {
        if(questInfo == null || m_TitleLogo == null)
        {
            return;
        }
        
        questInfo.SetActive(! isDisp);
        m_TitleLogo.SetActive(isDisp);
    }
    #region TotalScore
    /// <summary>
    /// Runs one count-up segment. It is called from PlugEffect and again after each rank-up, so
    /// m_NowCountValue and idxAchieveScore carry over between segments.
    /// </summary>
    private void StartTotalCountUp()
    {
        if (! m_dispTotalScore)
        {
            isPlugEffectEnd = true;
            return;
        }

        waitStep = true;

        // A segment ends at the current score or at the next threshold, whichever is lower; when
        // no next rank exists, it runs to the current score and the reward icon is hidden.
        float from = m_NowCountValue;
        float to = m_TotalScoreReward.currentScore;
        if(isNoNext(m_NowCountValue))
        {
            SetupPresentIcon(null);
        }
        else
        {
            UpdatePresentIcon();
            to = Mathf.Min(m_TotalScoreReward.currentScore, GetAchieveScoreNext());
        }
        float diffScore = to - from;
        float diffTotal = m_TotalScoreReward.currentScore - m_TotalScoreReward.fromScore;
        // Each segment's time is its share of a two-second total: from 1,000 to a 3,000 threshold
        // with a current score of 5,000 gives 2 × 2,000 / 4,000 = 1 second. With no gain, the time
        // is 0, which is raised to 0.01 below.
        float time = diffTotal <= 0 ? 0 : (2 * diffScore / diffTotal);
        System.Action<float> UpdateView = OnUpdateTotalCountUp;
        System.Action CompleteView = OnCompleteTotalCountUp;
        
        iTween.ValueTo(base.gameObject, iTween.Hash("name", "iTweenSkipOK", "from", from, "to", to, "time", Mathf.Max(time, 0.01f), "onupdate", UpdateView, "oncomplete", CompleteView));
    }

    /// <summary>
    /// Rounds the tween value through Util.Ftoi and updates the total label, the remaining-to-next
    /// label and the gauge; with no next rank, the gauge is full and the remaining label is swapped
    /// for the no-next object.
    /// </summary>
    private void OnUpdateTotalCountUp(float val)
    {
        m_NowCountValue = Util.Ftoi(val);
        m_LabelTotalScore.text = m_NowCountValue.ToString("#,0");
        if(isNoNext(m_NowCountValue))
        {
            m_PlaceTotalNoNext.SetActive(true);
            m_PlaceTotalNextValue.SetActive(false);
            SliderGauge.value = 1;
        }
        else
        {
            m_LabelNextValue.text = (GetAchieveScoreNext() - m_NowCountValue).ToString("#,0") + " " + m_TotalScoreReward.unit;
            SliderGauge.value = GetSliderGaugeValue(m_NowCountValue);
        }

        // The count sound plays on every second update only.
        m_CountSE++;
        if(m_CountSE % 2 == 0) {
            Singleton<SoundManager>.I.Play(SoundManager.SE.count, false, 0);
        }
    }

    private void OnCompleteTotalCountUp()
    {
        Singleton<SoundManager>.I.Play(SoundManager.SE.count, false, 0);
        //現在獲得報酬が最後報酬より多い場合、報酬データが存在した場合はランクアップ処理を実行する
        if (isAchieveScoreNextWithRewards() && m_TotalScoreReward.currentScore >=  GetAchieveScoreNext())
        {
            // A threshold is reached while rewards remain: the labels are pinned to the threshold,
            // the gauge is filled and auto skip is reset before the rank-up sequence, which later
            // restarts the count-up.
            m_LabelTotalScore.text = GetAchieveScoreNext().ToString("#,0");
            m_LabelNextValue.text = "0" + " " + m_TotalScoreReward.unit;
            SliderGauge.value = 1f;
            resetAutoSkip();
            StartCoroutine(ShowBorderOver());
        }
        else
        {
            // Final segment: shows the exact current score, sets the gauge and remaining value,
            // then releases waitStep and isPlugEffectEnd.
            m_LabelTotalScore.text = m_TotalScoreReward.currentScore.ToString("#,0");
            if(isNoNext(m_TotalScoreReward.currentScore))
            {
                m_PlaceTotalNoNext.SetActive(true);
                m_PlaceTotalNextValue.SetActive(false);
                SliderGauge.value = 1;
            }
            else
            {
                m_LabelNextValue.text = (GetAchieveScoreNext() - m_TotalScoreReward.currentScore).ToString("#,0") + " " + m_TotalScoreReward.unit;
                SliderGauge.value = GetSliderGaugeValue(m_TotalScoreReward.currentScore);
            }

            // Stops any tween named "se" on this object.
            iTween.StopByName(base.gameObject, "se");
            waitStep = false;
            isPlugEffectEnd = true;
        }
    }

    /// <summary>
    /// Lower bound of the current gauge span: the threshold just passed, or lastInfo.score before
    /// any threshold in getRewards has been passed (index 0).
    /// </summary>
    private float GetAchieveScoreFrom()
    {
        if(0 <= idxAchieveScore - 1 && idxAchieveScore - 1 < m_TotalScoreReward.getRewards.Count)
        {
            return m_TotalScoreReward.getRewards[idxAchieveScore - 1].achieveScore;
        }
        return m_TotalScoreReward.lastInfo.score;
    }
    
    /// <summary>
    /// Upper bound of the current gauge span: the next threshold in getRewards, or nextInfo.score
    /// once the index is past the list.
    /// </summary>
    private float GetAchieveScoreNext()
    {
        if(0 <= idxAchieveScore && idxAchieveScore < m_TotalScoreReward.getRewards.Count)
        {
            return m_TotalScoreReward.getRewards[idxAchieveScore].achieveScore;
        }
        return m_TotalScoreReward.nextInfo.score;
    }

    /// <summary>
    /// ランクアップ後に報酬が存在するかを確認する
    /// </summary>
    /// <returns>ランクアップ可能報酬が残っていたらtrue</returns>
    private bool isAchieveScoreNextWithRewards()
    {
        // True while idxAchieveScore still points into getRewards.
        if(0 <= idxAchieveScore && idxAchieveScore < m_TotalScoreReward.getRewards.Count)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// A next reward threshold in getRewards always counts as a next rank. Otherwise there is no
    /// next rank only when nextInfo is marked as the end (isEnd == 1) and the score has reached
    /// nextInfo.score.
    /// </summary>
    private bool isNoNext(int score)
    {
        if(0 <= idxAchieveScore && idxAchieveScore < m_TotalScoreReward.getRewards.Count)
        {
            return false;
        }
            return m_TotalScoreReward.nextInfo.isEnd == 1 && score >= m_TotalScoreReward.nextInfo.score;
    }

    /// <summary>
    /// Fraction of the span between GetAchieveScoreFrom and GetAchieveScoreNext; with from 2,000,
    /// to 4,000 and now 3,000 it gives 0.5.
    /// </summary>
    private float GetSliderGaugeValue(int now)
    {
        float from = GetAchieveScoreFrom();
        float to = GetAchieveScoreNext();
        return (now - from) / (to - from);
    }

    /// <summary>
    /// ランクアップ表示
    /// </summary>
    private IEnumerator ShowBorderOver()
    {
        // The three steps run in order, each waiting for the previous one. Only then does the
        // index advance so the next segment, rank and reward use the next threshold.
        yield return StartCoroutine(ShowRankUpIn());
        yield return StartCoroutine(ShowReward());
        yield return StartCoroutine(ShowRankUpOut());
        idxAchieveScore++;
        StartTotalCountUp();
    }

    /// <summary>
    /// ランクアップテクスチャのパスを取得する
    /// </summary>
    private string GetRankLogoPath(string rank)
    {
        // Uses the theme read in Init; the same format is used when preloading in GetPreLoadPaths.
        return PATH_LOGO + m_StrThemePath + "/" + rank + PATH_LOGO_ACHIEVE_TAIL;
    }

    /// <summary>
    /// 現在挑戦中のランクを取得する
    /// </summary>
    private int GetAchieveRankNow()
    {
        // Rank already held: the rank of the last passed threshold, or lastInfo.rank before any
        // threshold has been passed.
        if(0 <= idxAchieveScore - 1 && idxAchieveScore - 1 < m_TotalScoreReward.getRewards.Count)
        {
            return m_TotalScoreReward.getRewards[idxAchieveScore - 1].rank;
        }
        return m_TotalScoreReward.lastInfo.rank;
    }

    /// <summary>
    /// 現在挑戦中のランク名を取得する
    /// </summary>
    private string GetAchieveRankNameNow()
    {
        if(0 <= idxAchieveScore - 1 && idxAchieveScore - 1 < m_TotalScoreReward.getRewards.Count)
        {
            return m_TotalScoreReward.getRewards[idxAchieveScore - 1].rankName;
        }
        return m_TotalScoreReward.lastInfo.rankName;
    }

    /// <summary>
    /// 次ランクを取得する
    /// </summary>
    private int GetAchieveRankNext()
    {
        // Rank about to be reached, from the current threshold or from nextInfo after the list.
        if(0 <= idxAchieveScore && idxAchieveScore < m_TotalScoreReward.getRewards.Count)
        {
            return m_TotalScoreReward.getRewards[idxAchieveScore].rank;
        }
        return m_TotalScoreReward.nextInfo.rank;
    }

    /// <summary>
    /// 次ランク名を取得する
    /// </summary>
    private string GetAchieveRankNameNext()
    {
        if(0 <= idxAchieveScore && idxAchieveScore < m_TotalScoreReward.getRewards.Count)
        {
            return m_TotalScoreReward.getRewards[idxAchieveScore].rankName;
        }

        return m_TotalScoreReward.nextInfo.rankName;
    }

    /// <summary>
    /// A rank-up logo is shown only when both logo holders were found and the current threshold
    /// names a logo. Callers reach this only while idxAchieveScore is inside getRewards.
    /// </summary>
    private bool IsRankUp()
    {
        if(
            m_PlaceLogo == null ||
            m_PlaceLogoBgCol == null
        )
        {
            return false;
        }

        if(string.IsNullOrEmpty(m_TotalScoreReward.getRewards[idxAchieveScore].rankUpLogoName))
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// Sets the rank sprite only when the atlas is loaded, while the rank name label is set
    /// whenever it exists.
    /// </summary>
    private void UpdateTexRank(int rank, string rankName)
    {
        if(m_TextureRank != null && m_DlAtlas != null)
        {
            m_TextureRank.atlas = m_DlAtlas;
            m_TextureRank.spriteName = PATH_TEX_RANK_HEAD + rank.ToString();
        }
        if(m_TextRank != null)
        {
            m_TextRank.text = rankName;
        }
    }

    /// <summary>
    /// Loads the theme's rank-up logo, places it under the logo holder, shows the background
    /// collider, plays the rank-up sound and the "in" animation. Once the animation ends, the rank
    /// display switches to the next rank.
    /// </summary>
    private IEnumerator ShowRankUpIn()
    {
        if(! IsRankUp())
        {
            yield break;
        }

        string file_path = GetRankLogoPath(m_TotalScoreReward.getRewards[idxAchieveScore].rankUpLogoName);
        m_logoBorderOver = Instantiate(Singleton<ResourceManager>.I.Load(file_path)) as GameObject;
        if(m_logoBorderOver != null)
        {
            m_logoBorderOver.transform.parent = m_PlaceLogo.transform;
            m_logoBorderOver.transform.localPosition = new Vector3(0f, 0f, 0f);
            // Scale 640 is applied to the logo inside the holder.
            m_logoBorderOver.transform.localScale = new Vector3(640f, 640f, 640f);
            
            m_PlaceLogoBgCol.gameObject.SetActive(true);

            if (!string.IsNullOrEmpty(m_RankUpSE))
            {
                Singleton<SoundManager>.I.PlaySplitSE(m_RankUpSE, false, 0f, false, false, -1);
            }

            // Waits frame by frame until the legacy animation stops.
            m_logoBorderOver.animation.Play("in");
            while(m_logoBorderOver.animation.isPlaying)
            {
                yield return new WaitForEndOfFrame();
            }
            
            UpdateTexRank(GetAchieveRankNext(), GetAchieveRankNameNext());
        }
        yield return 0;
    }

    /// <summary>
    /// Plays the "out" animation on the logo from ShowRankUpIn, then destroys it and hides the
    /// background collider.
    /// </summary>
    private IEnumerator ShowRankUpOut()
    {
        if(! IsRankUp())
        {
            yield break;
        }

        if(m_logoBorderOver != null)
        {
            m_logoBorderOver.animation.Play("out");
            while(m_logoBorderOver.animation.isPlaying)
            {
                yield return new WaitForEndOfFrame();
            }

            Destroy(m_logoBorderOver);
            m_logoBorderOver = null;
            m_PlaceLogoBgCol.gameObject.SetActive(false);
        }

        yield return 0;
    }

    /// <summary>
    /// ランクアップ報酬演出を行う
    /// </summary>
    private IEnumerator ShowReward()
    {
        // Skips when no threshold remains or the threshold has no rewards.
        if(idxAchieveScore >= m_TotalScoreReward.getRewards.Count)
        {
            yield break;
        }

        QuestCompleteModel.RewardInfo rewards = m_TotalScoreReward.getRewards[idxAchieveScore].rewards;
        if(rewards == null)
        {
            yield break;
        }

        bool bWait = true;
        // The reward popup is a prefab loaded from Resources, placed under m_PlaceTotalReward on
        // the SystemGUI layer.
        var tmpObj = Instantiate(UnityEngine.Resources.Load("UI/Prefabs/UI_ResultAreaScoreAchieveReward")) as GameObject;
        tmpObj.transform.parent = m_PlaceTotalReward.transform;
        tmpObj.transform.localPosition = Vector3.zero;
        tmpObj.transform.localScale = Vector3.one;
        Util.SetLayerInChildren(tmpObj.transform, LayerMask.NameToLayer("SystemGUI"));
        var tempComp = tmpObj.GetComponent<UI_ResultAreaScoreAchieveReward>();
        // The close callback destroys the popup and ends the wait below, so the rank-up sequence
        // continues only after the popup is closed.
        tempComp.Open(rewards, () => {
            Destroy(tmpObj);
            bWait = false;
        });

        while(bWait)
        {
            yield return new WaitForEndOfFrame();
        }

        yield return 0;
    }

    /// <summary>
    /// ポイント演出後のランクに応じて報酬アイコンを更新する
    /// </summary>
    private void UpdatePresentIcon()
    {
        // When lastInfo marks the end and there are no reward thresholds, the reward icon is
        // hidden.
        if(m_TotalScoreReward.lastInfo != null && m_TotalScoreReward.lastInfo.isEnd == 1)
        {
            if(m_TotalScoreReward.getRewards == null || m_TotalScoreReward.getRewards.Count <= 0)
            {
                SetupPresentIcon(null);
                return;
            }
        }

        // A remaining threshold shows its own reward; otherwise the icon comes from nextInfo's
        // reward type, id and count.
        if(0 <= idxAchieveScore && idxAchieveScore < m_TotalScoreReward.getRewards.Count)
        {
            SetupPresentIcon(m_TotalScoreReward.getRewards[idxAchieveScore].rewards);
        }
        else
        {
            UI_PresentIcon.IconInfo info = new UI_PresentIcon.IconInfo();
            info.type = (UI_PresentIcon.IconInfo.Type)m_TotalScoreReward.nextInfo.rewardType;
            info.id = m_TotalScoreReward.nextInfo.rewardId;
            info.idString = info.id.ToString();
            m_TotalRewardIcon.SetPresent(info);

            // A count label is shown only for crystal, gold, soul and item rewards.
            if( info.type == UI_PresentIcon.IconInfo.Type.Crystal ||
                info.type == UI_PresentIcon.IconInfo.Type.Gold ||
                info.type == UI_PresentIcon.IconInfo.Type.Soul ||
                info.type == UI_PresentIcon.IconInfo.Type.Item )
            {
                m_TotalRewardNumLabel.gameObject.SetActive(true);
                m_TotalRewardNumLabel.text = string.Format(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.CMN_NUM_X), m_TotalScoreReward.nextInfo.rewardNum);
            }
            else
            {
                m_TotalRewardNumLabel.gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Shows the first non-empty reward category in this fixed order. Only items, crystal, money,
    /// aether and soul show a count. If no category matches, the icon and label keep their earlier
    /// state.
    /// </summary>
    private void SetupPresentIcon(QuestCompleteModel.RewardInfo info)
    {
        if(info == null)
        {
        	m_TotalRewardIcon.gameObject.SetActive(false);
			m_TotalRewardNumLabel.gameObject.SetActive(false);			
            return;
        }
        else if(info.getCards != null && 0 < info.getCards.Count)
        {
            m_TotalRewardIcon.SetPresent(UI_PresentIcon.ToIconInfo(info.getCards[0]));
            m_TotalRewardNumLabel.gameObject.SetActive(false);
        }
        else if(info.getWeapons != null && 0 < info.getWeapons.Count)
        {
            m_TotalRewardIcon.SetPresent(UI_PresentIcon.ToIconInfo(info.getWeapons[0]));
            m_TotalRewardNumLabel.gameObject.SetActive(false);
        }
        else if(info.getFragments != null && 0 < info.getFragments.Count)
        {
            m_TotalRewardIcon.SetPresent(UI_PresentIcon.ToIconInfo(info.getFragments[0]));
            m_TotalRewardNumLabel.gameObject.SetActive(false);
        }
        else if(info.getAccessories != null && 0 < info.getAccessories.Count){
            m_TotalRewardIcon.SetPresent(UI_PresentIcon.ToIconInfoByNameId(info.getAccessories[0]));
            m_TotalRewardNumLabel.gameObject.SetActive(false);
        }
        else if(info.getAdvancedJobItems != null && 0 < info.getAdvancedJobItems.Count)
        {
            m_TotalRewardIcon.SetPresent(UI_PresentIcon.ToIconInfo(info.getAdvancedJobItems[0]));
            m_TotalRewardNumLabel.gameObject.SetActive(false);
        }
        else if(info.getStamps != null && 0 < info.getStamps.Count)
        {
            m_TotalRewardIcon.SetPresent(UI_PresentIcon.ToIconInfo(info.getStamps[0]));
            m_TotalRewardNumLabel.gameObject.SetActive(false);
        }
        else if(info.getEmblems != null && 0 < info.getEmblems.Count)
        {
            m_TotalRewardIcon.SetPresent(UI_PresentIcon.ToIconInfo(info.getEmblems[0]));
            m_TotalRewardNumLabel.gameObject.SetActive(false);
        }
        else if(info.getOrnaments != null && 0 < info.getOrnaments.Count)
        {
            // Ornaments use a building icon whose id is the first ornament's bId.
            UI_PresentIcon.IconInfo icon = UI_PresentIcon.CreateBuildingIconInfo();
            icon.id = info.getOrnaments[0].bId;
            icon.idString = icon.id.ToString();
            m_TotalRewardIcon.SetPresent(icon);
            m_TotalRewardNumLabel.gameObject.SetActive(false);
        }
        else if(info.getItems != null && 0 < info.getItems.Count)
        {
            // Items show the count of the first item only.
            m_TotalRewardIcon.SetPresent(UI_PresentIcon.ToIconInfo(info.getItems[0]));
            m_TotalRewardNumLabel.gameObject.SetActive(true);
            m_TotalRewardNumLabel.text = string.Format(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.CMN_NUM_X), info.getItems[0].num);
        }
        else if(info.getCrystal > 0)
        {
            m_TotalRewardIcon.SetPresent(UI_PresentIcon.CreateCrystalIconInfo());
            m_TotalRewardNumLabel.gameObject.SetActive(true);
            m_TotalRewardNumLabel.text = string.Format(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.CMN_NUM_X), info.getCrystal);
        }
        else if(info.getMoney > 0)
        {
            m_TotalRewardIcon.SetPresent(UI_PresentIcon.CreateGoldIconInfo());
            m_TotalRewardNumLabel.gameObject.SetActive(true);
            m_TotalRewardNumLabel.text = string.Format(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.CMN_NUM_X), info.getMoney);
        }
        else if(info.getAether > 0)
        {
            m_TotalRewardIcon.SetPresent(UI_PresentIcon.CreateAetherIconInfo());
            m_TotalRewardNumLabel.gameObject.SetActive(true);
            m_TotalRewardNumLabel.text = string.Format(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.CMN_NUM_X), info.getAether);
        }
        else if(info.getSoul > 0)
        {
            m_TotalRewardIcon.SetPresent(UI_PresentIcon.CreateAetherIconInfo());
            m_TotalRewardNumLabel.gameObject.SetActive(true);
            m_TotalRewardNumLabel.text = string.Format(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.CMN_NUM_X), info.getSoul);
        }
    }
    #endregion
}
