/*
 * Shows the cooldown state of one adventure skill on an icon. Setup stores the skill, loads its
 * main and optional sub icon, and picks a display style: a countdown text for summon-monster
 * skills, and a fill gauge for every other skill type. Update calls UpdateRecast each frame, which
 * reads the remaining time or percentage from InGameManager. It changes widgets only when the
 * state flips, so the completion hook runs once per cooldown. m_enable and m_mode, both set in
 * Start, gate the ready appearance and the swap between main and sub textures.
 */
using UnityEngine;

public class UI_AdventureSkillStatus : MonoBehaviour
{
    [SerializeField]
    protected UITexture m_icon;

    [SerializeField]
    protected UILabel m_recastTimer;

    [SerializeField]
    protected UISprite m_BG;

    [SerializeField]
    protected UISprite m_gaugeBG;

    [SerializeField]
    protected UISprite m_gaugeRed;

    [SerializeField]
    protected UISprite m_gaugeGreen;

    public enum Mode
    {
        ON,
        OFF
    }

    
    public enum RecastViewType
    {
        TEXT,
        GAUGE
    }


    /// <summary>
    /// m_subTexture stays null when the skill has no sub icon, and ChangeMode then keeps the
    /// current texture.
    /// </summary>
    protected Texture m_mainTexture;
    protected Texture m_subTexture;

    /// <summary>
    /// A disabled widget keeps the grey gauge even when the cooldown is finished.
    /// </summary>
    protected bool m_enable;
    protected Mode m_mode;

    /// <summary>
    /// Grey tint for the background and icon while the skill is unavailable or disabled.
    /// </summary>
    protected Color m_disableColor = Color.grey;
    
    protected RecastViewType m_recastViewType;

    private QuestGenerateModel.AdventureSkill m_adventureSkill;
    public QuestGenerateModel.AdventureSkill AdventureSkill
    {
        get { return m_adventureSkill; }
        set { m_adventureSkill = value; }
    }

    protected virtual void Start()
    {
        m_enable = true;
        m_mode = Mode.ON;
    }

    public void Setup(QuestGenerateModel.AdventureSkill ads)
    {
        AdventureSkill = ads;

        m_mainTexture = Singleton<ResourceManager>.I.Load(AdventureSkill.GetAdventureIconPath()) as Texture2D;
        if (AdventureSkill.HasAdventureSubIcon())
        {
            m_subTexture = Singleton<ResourceManager>.I.Load(AdventureSkill.GetAdventureSubIconPath()) as Texture2D;
        }

        if (m_mainTexture != null)
        {
            m_icon.mainTexture = m_mainTexture;
        }

        // スキルの種類判定して必要なウィジェット以外非表示
        switch ((Refer.AdventureSkill)AdventureSkill.adType)
        {
            // Summon skills hide the background and every gauge and show only the coloured
            // countdown text.
            case Refer.AdventureSkill.SummonMonster:
                m_recastViewType = RecastViewType.TEXT;

                m_BG.gameObject.SetActive(false);
                SetGaugeActive(false);
                SetTimerColor(HelperMonsterController.ADVENTURE_SKILL_FONT_COLOR_MAIN, HelperMonsterController.ADVENTURE_SKILL_FONT_COLOR_EFFECT);
                break;
            default:
                // Every other type keeps the gauge and hides the countdown text.
                m_recastViewType = RecastViewType.GAUGE;
                SetTimerTextActive(false);
                break;
        }
    }
    /// <summary> ゲージ周りすべてのSetActive </summary>
    private void SetGaugeActive(bool isShow)
    {
        m_gaugeBG.gameObject.SetActive(isShow);
        m_gaugeGreen.gameObject.SetActive(isShow);
        m_gaugeRed.gameObject.SetActive(isShow);
    }
    /// <summary> TimerのSetActive </summary>
    private void SetTimerTextActive(bool isShow)
    {
        m_recastTimer.gameObject.SetActive(isShow);
    }
    /// <summary> TimerのColor設定 </summary>
    private void SetTimerColor(string mainColorCode, string effectColorCode)
    {
        m_recastTimer.color = NGUIText.ParseColor(mainColorCode);
        m_recastTimer.effectColor = NGUIText.ParseColor(effectColorCode);
    }

    protected virtual void Update()
    {
        UpdateRecast();
    }

    protected virtual void UpdateRecast()
    {
        // AdventureSkill must be set by Setup before the first Update, because it is dereferenced
        // here.
        int actionSkillId = AdventureSkill.adSkillId;

        // Zero and negative skill ids have no cooldown to show.
        if (actionSkillId <= 0)
        {
            return;
        }

        switch(m_recastViewType)
        {
            case RecastViewType.TEXT:
                UpdateRecastText(actionSkillId);
                break;
            case RecastViewType.GAUGE:
                UpdateRecastGauge(actionSkillId);
                break;
        }
    }


    /// <summary> 使用テキスト更新処理 </summary>
    private void UpdateRecastText(int actionSkillId)
    {
        // Values of 0 or less mean the skill is usable.
        int remainingTime = Singleton<InGameManager>.I.GetAdventureSkillRecastLeftTime(actionSkillId);

        if(remainingTime <= 0)
        {
            // 使用可能
            if(m_mode == Mode.OFF)
            {
                ChangeMode(Mode.ON);
                SetTimerTextActive(false);
                OnRecastComplete();
            }
        }
        else
        {
            // 使用不可
            m_recastTimer.text = remainingTime.ToString();

            if(m_mode == Mode.ON)
            {
                ChangeMode(Mode.OFF);
                SetTimerTextActive(true);
            }
        }
    }

    /// <summary> ゲージ更新処理 </summary>
    private void UpdateRecastGauge(int actionSkillId)
    {
        // クールタイムの状態確認
        float percent = Singleton<InGameManager>.I.GetAdventureSkillRecastPercent(actionSkillId);

        // クールタイムリダクション無効等により更新不要
        if (percent < 0)
        {
            // A negative percentage hides the whole gauge and changes nothing else.
            SetGaugeActive(false);
        }
        // 使用可能状態
        else if (percent >= 1.0f && m_enable)
        {
            // 1回しか実行しない処理
            if(!m_gaugeGreen.gameObject.activeSelf)
            {
                // アイコンの色をアクティブサイズに戻す
                m_BG.color = Color.white;
                m_icon.color = Color.white;

                // クールタイムゲージの状態をアクティブサイズ向きに変更する
                m_gaugeBG.gameObject.SetActive(true);
                m_gaugeGreen.gameObject.SetActive(true);
                m_gaugeRed.gameObject.SetActive(false);

                OnRecastComplete();
            }
        }
        // 使用不可能状態
        else
        {
            // 1回しか実行しない処理
            if(!m_gaugeRed.gameObject.activeSelf)
            {
                // アイコンの色をインアクティブサイズに変更する
                m_BG.color = m_disableColor;
                m_icon.color = m_disableColor;
                
                // クールタイムゲージの状態をインアクティブサイズ変更する
                m_gaugeBG.gameObject.SetActive(true);
                m_gaugeGreen.gameObject.SetActive(false);
                m_gaugeRed.gameObject.SetActive(true);
            }

            // クールタイムゲージの割合を変更する
            m_gaugeRed.fillAmount = percent;
        }
    }

    /// <summary>
    /// Swaps the icon between the main texture (ON) and the sub texture (OFF); a missing texture
    /// leaves the icon as it is.
    /// </summary>
    public void ChangeMode(Mode mode)
    {
        m_mode = mode;

        switch(mode)
        {
            case Mode.ON:
                if (m_mainTexture != null)
                {
                    m_icon.mainTexture = m_mainTexture;
                }
                break;

            case Mode.OFF:
                if (m_subTexture != null)
                {
                    m_icon.mainTexture = m_subTexture;
                }
                break;
        }
    }

    /// <summary>
    /// Only the gauge style recolours the icon; text-style widgets just store the flag.
    /// </summary>
    public virtual void SetEnable(bool enable)
    {
        m_enable = enable;
        
        switch (m_recastViewType)
        {
            case RecastViewType.TEXT:
                break;
            case RecastViewType.GAUGE:
                // アイコンの色を変更する
                var color = !enable ? m_disableColor : Color.white;
                m_BG.color = color;
                m_icon.color = color;
                break;
        }
    }

    /// <summary>
    /// Summoning the helper monster is the only completion effect, and only summon-type skills
    /// trigger it.
    /// </summary>
    private void OnRecastComplete()
    {
        switch ((Refer.AdventureSkill)AdventureSkill.adType)
        {
            case Refer.AdventureSkill.SummonMonster:
                if (Singleton<InGameManager>.IsValid())
                {
                    Singleton<InGameManager>.I.SummonHelperMonster();

                }
                break;
        }
    }

    public bool IsEqualAdventureSkillType(Refer.AdventureSkill adSkillType)
    {
        return AdventureSkill.adType == (int)adSkillType;
    }

    // 対象視認スキルか
    public bool IsAimToTargetSkill()
    {
        if (IsEqualAdventureSkillType(Refer.AdventureSkill.AimToTarget) || 
            IsEqualAdventureSkillType(Refer.AdventureSkill.AimToTargetAutoStart))
        {
            return true;
        }

        return false;
    }
}
