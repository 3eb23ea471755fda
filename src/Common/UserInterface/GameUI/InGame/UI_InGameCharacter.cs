/*
 * Drives one player's HUD panel: face icon, HP and SP gauges, and weapon and attribute icons.
 * AttachPlayer sets the player that Update reads each frame; with no player, Update does nothing.
 * Update scales the HP gauge by HP over max HP, pulses the background at or below 20% HP, and
 * grays the icon and frame once the player is dead. It also scales the SP gauge and swaps its
 * sprite by whether SP covers the cheapest action skill. SetIconBases, SetAdvancedJobIconBases and
 * SetupAttribute set the fixed icons, and subclasses may override Start and Update.
 */
using UnityEngine;

public class UI_InGameCharacter : MonoBehaviour
{
    [SerializeField]
    public UI_FaceIcon icon;
    [SerializeField]
    protected exSprite hpGauge1;
    [SerializeField]
    protected exSprite hpspFrame;
    [SerializeField]
    protected exSprite hpBG;
    [SerializeField]
    protected exSprite spGauge1;
    [SerializeField]
    protected exSprite spBG;
    [SerializeField]
    protected exSprite weaponIcon;
    [SerializeField]
    protected exSprite attributeWeaonIcon;
    [SerializeField]
    protected exSprite attributeIcon;
    [SerializeField]
    protected GameObject singleWeaponRoot;
    [SerializeField]
    protected GameObject attributeWeaponRoot;

    /// <summary>
    /// Apply takes a level and a sprite; the basic icon path passes 0 and the advanced path passes
    /// the job level.
    /// </summary>
    [SerializeField]
    protected UI_WeaponIconAdjusterEx2D m_WeaponIconAdjuster = new UI_WeaponIconAdjusterEx2D();

    protected Player player;

    /// <summary>
    /// Last rates computed by Update, kept for subclasses.
    /// </summary>
    protected float hpRateEnd = 1.0f;
    protected float spRate = 1.0f;

    /// <summary>
    /// Set when the dead gray tint is applied, so normal colors come back if HP rises again while
    /// still in the pinch range.
    /// </summary>
    bool isResetColor = false;
    Color deadColor = new Color(0.5019608f, 0.5019608f, 0.5019608f);

    public Player Player
    {
        get
        {
            return player;
        }
    }

    protected virtual void Start()
    {
    }

    public void AttachPlayer(Player player)
    {
        this.player = player;
    }

    public void SetIconBases(Refer.WeaponType weaponType)
    {
        // Level 0 is applied to both weapon icons before the sprite is chosen.
        m_WeaponIconAdjuster.Apply(0, weaponIcon);
        m_WeaponIconAdjuster.Apply(0, attributeWeaonIcon);

        // Each listed type sets the same sprite name on both the single and the attribute weapon
        // icon; any other type leaves both sprites unchanged.
        switch (weaponType)
        {
            case Refer.WeaponType.Sword:
                weaponIcon.SetSprite(weaponIcon.atlas, weaponIcon.atlas.GetIndexByName("elm_swd"), false);
                weaponIcon.Commit();
                attributeWeaonIcon.SetSprite(attributeWeaonIcon.atlas, attributeWeaonIcon.atlas.GetIndexByName("elm_swd"), false);
                attributeWeaonIcon.Commit();
                break;
            case Refer.WeaponType.Glove:
                weaponIcon.SetSprite(weaponIcon.atlas, weaponIcon.atlas.GetIndexByName("elm_glv"), false);
                weaponIcon.Commit();
                attributeWeaonIcon.SetSprite(attributeWeaonIcon.atlas, attributeWeaonIcon.atlas.GetIndexByName("elm_glv"), false);
                attributeWeaonIcon.Commit();
                break;
            case Refer.WeaponType.Axe:
                weaponIcon.SetSprite(weaponIcon.atlas, weaponIcon.atlas.GetIndexByName("elm_axe"), false);
                weaponIcon.Commit();
                attributeWeaonIcon.SetSprite(attributeWeaonIcon.atlas, attributeWeaonIcon.atlas.GetIndexByName("elm_axe"), false);
                attributeWeaonIcon.Commit();
                break;
            case Refer.WeaponType.Spear:
                weaponIcon.SetSprite(weaponIcon.atlas, weaponIcon.atlas.GetIndexByName("elm_lnc"), false);
                weaponIcon.Commit();
                attributeWeaonIcon.SetSprite(attributeWeaonIcon.atlas, attributeWeaonIcon.atlas.GetIndexByName("elm_lnc"), false);
                attributeWeaonIcon.Commit();
                break;
            case Refer.WeaponType.Bow:
                weaponIcon.SetSprite(weaponIcon.atlas, weaponIcon.atlas.GetIndexByName("elm_bow"), false);
                weaponIcon.Commit();
                attributeWeaonIcon.SetSprite(attributeWeaonIcon.atlas, attributeWeaonIcon.atlas.GetIndexByName("elm_bow"), false);
                attributeWeaonIcon.Commit();
                break;
            case Refer.WeaponType.Rod:
                weaponIcon.SetSprite(weaponIcon.atlas, weaponIcon.atlas.GetIndexByName("elm_rod"), false);
                weaponIcon.Commit();
                attributeWeaonIcon.SetSprite(attributeWeaonIcon.atlas, attributeWeaonIcon.atlas.GetIndexByName("elm_rod"), false);
                attributeWeaonIcon.Commit();
                break;
            case Refer.WeaponType.DoubleSword:
                weaponIcon.SetSprite(weaponIcon.atlas, weaponIcon.atlas.GetIndexByName("elm_wswd"), false);
                weaponIcon.Commit();
                attributeWeaonIcon.SetSprite(attributeWeaonIcon.atlas, attributeWeaonIcon.atlas.GetIndexByName("elm_wswd"), false);
                attributeWeaonIcon.Commit();
                break;
            case Refer.WeaponType.RiderLance:
                weaponIcon.SetSprite(weaponIcon.atlas, weaponIcon.atlas.GetIndexByName("elm_ride"), false);
                weaponIcon.Commit();
                attributeWeaonIcon.SetSprite(attributeWeaonIcon.atlas, attributeWeaonIcon.atlas.GetIndexByName("elm_ride"), false);
                attributeWeaonIcon.Commit();
                break;
            case Refer.WeaponType.Orb:
                weaponIcon.SetSprite(weaponIcon.atlas, weaponIcon.atlas.GetIndexByName("elm_change"), false);
                weaponIcon.Commit();
                attributeWeaonIcon.SetSprite(attributeWeaonIcon.atlas, attributeWeaonIcon.atlas.GetIndexByName("elm_change"), false);
                attributeWeaonIcon.Commit();
                break;
            case Refer.WeaponType.Berserker:
                weaponIcon.SetSprite(weaponIcon.atlas, weaponIcon.atlas.GetIndexByName("elm_lswd"), false);
                weaponIcon.Commit();
                attributeWeaonIcon.SetSprite(attributeWeaonIcon.atlas, attributeWeaonIcon.atlas.GetIndexByName("elm_lswd"), false);
                attributeWeaonIcon.Commit();
                break;
            case Refer.WeaponType.RuneSaber:
                weaponIcon.SetSprite(weaponIcon.atlas, weaponIcon.atlas.GetIndexByName("elm_rune"), false);
                weaponIcon.Commit();
                attributeWeaonIcon.SetSprite(attributeWeaonIcon.atlas, attributeWeaonIcon.atlas.GetIndexByName("elm_rune"), false);
                attributeWeaonIcon.Commit();
                break;
        }
    }

    public void SetAdvancedJobIconBases(Refer.WeaponType weaponType, int advancedJobLevel)
    {
        // The sprite name depends on weapon type and job level. The main icon gets the adjuster
        // before SetSprite, and the attribute icon gets it after.
        string spriteName = WeaponModel.Param.GetAdvancedJobWeaponIconSpriteName(weaponType, advancedJobLevel);
        m_WeaponIconAdjuster.Apply(advancedJobLevel, weaponIcon);
        weaponIcon.SetSprite(weaponIcon.atlas, weaponIcon.atlas.GetIndexByName(spriteName), false);
        weaponIcon.Commit();
        attributeWeaonIcon.SetSprite(attributeWeaonIcon.atlas, attributeWeaonIcon.atlas.GetIndexByName(spriteName), false);
        m_WeaponIconAdjuster.Apply(advancedJobLevel, attributeWeaonIcon);
        attributeWeaonIcon.Commit();
    }

    protected virtual void Update()
    {
        if (player == null)
        {
            return;
        }
        var end_hp = player.Hp;
        // Sp is cut to an int, so fractional SP does not show on the gauge.
        var end_sp = (int)player.Sp;
        // Dead players and enemy puppets show empty gauges whatever their stored values.
        if (player.IsDead() || player.IsEnemyPuppet)
        {
            end_hp = 0;
            end_sp = 0;
        }
        // For example, 30 of 200 HP gives 0.15, which is inside the 0.2 pinch threshold below.
        hpRateEnd = (float)end_hp / player.MaxHp;
        var hpGaugeScale = hpGauge1.scale;
        hpGaugeScale.x = hpRateEnd;
        hpGauge1.scale = hpGaugeScale;

        if (hpRateEnd <= 0.2f)
        {
            // Only a real death grays the panel. An enemy puppet with zeroed HP falls through to
            // the pinch branch and pulses instead.
            if (end_hp <= 0 && player.IsDead())
            {
                StopColorLoop(hpBG, UI_InGame.hpBGColor, "hazard_color_anim");
                icon.SetCharaColor(deadColor);
                hpspFrame.color = deadColor;
                isResetColor = true;
            }
            else
            {
                StartColorLoop(hpBG, UI_InGame.hpBGColor, UI_InGame.hpBGPinchColor, "hazard_color_anim");
                // The normal tint comes back only if the gray was applied earlier and HP is above
                // zero again.
                if (isResetColor && (end_hp > 0))
                {
                    icon.SetCharaColor(player.StatusColor);
                    hpspFrame.color = Color.white;
                    isResetColor = false;
                }
            }
        }
        else
        {
            // Above 20% the pulse stops and the colors are reset every frame.
            StopColorLoop(hpBG, UI_InGame.hpBGColor, "hazard_color_anim");
            icon.SetCharaColor(player.StatusColor);
            hpspFrame.color = Color.white;
            isResetColor = false;
        }

        // The SP rate is clamped to 0..1, and MaxSp is cut to an int before the division; for
        // example, 45 of 100 gives 0.45.
        spRate = Mathf.Clamp(end_sp / (float)(int)player.MaxSp, 0.0f, 1.0f);
        var spGaugeScale = spGauge1.scale;
        spGaugeScale.x = spRate;
        spGauge1.scale = spGaugeScale;

        var need_sp = player.GetMinNeedSPForActionSkill();

        // With a positive requirement, the bar uses the base sprite while SP is short and the SP
        // sprite once it is enough; for example, needing 50 with 45 SP shows the base sprite. With
        // no requirement the SP sprite is used.
        if (need_sp > 0)
        {
            if (end_sp < need_sp)
            {
                int index = spGauge1.atlas.GetIndexByName("pl_base_bar");
                // Comparing indexes first keeps the sprite from being set and committed again
                // every frame.
                if (index != spGauge1.index)
                {
                    spGauge1.SetSprite(spGauge1.atlas, index, false);
                    spGauge1.Commit();
                }
            }
            else
            {
                int index = spGauge1.atlas.GetIndexByName("pl_sp_bar");
                if (index != spGauge1.index)
                {
                    spGauge1.SetSprite(spGauge1.atlas, index, false);
                    spGauge1.Commit();
                }
            }
        }
        else
        {
            int index = spGauge1.atlas.GetIndexByName("pl_sp_bar");
            if (index != spGauge1.index)
            {
                spGauge1.SetSprite(spGauge1.atlas, index, false);
                spGauge1.Commit();
            }
        }
    }

    /// <summary>
    /// Starts the named ping-pong tween only when none with that name is running, so calling it
    /// each frame keeps a single loop. v goes from 0 to 1 and back every 0.5 s, blending col0 into
    /// col1.
    /// </summary>
    protected void StartColorLoop(exSprite sp, Color col0, Color col1, string animName)
    {
        if (!iTween.IsRunningByName(gameObject, animName))
        {
            iTween.ValueTo(gameObject, iTween.Hash("name", animName
                                                    , "from", 0, "to", 1
                                                    , "time", 0.5f
                                                    , "looptype", iTween.LoopType.pingPong
                                                    , "onupdate", (System.Action<float>)((v) =>
                                                    {
                                                        sp.color = col0 * (1.0f - v) + col1 * v;
                                                    })));
        }
    }

    protected void StopColorLoop(exSprite sp, Color col, string animName)
    {
        // The color is reset only if the tween was running, so repeated calls don't rewrite it
        // each frame.
        if (iTween.IsRunningByName(gameObject, animName))
        {
            iTween.StopByName(gameObject, animName);
            sp.color = col;
        }
    }

    public void SetupAttribute(int attribute)
    {
        // Zero or less means no attribute and shows the single-weapon root. Otherwise the
        // attribute sprite is found by name with the value padded to two digits, for example 3
        // becomes att_03.
        if (attribute <= 0)
        {
            singleWeaponRoot.SetActive(true);
            attributeWeaponRoot.SetActive(false);
        }
        else
        {
            singleWeaponRoot.SetActive(false);
            attributeWeaponRoot.SetActive(true);
            attributeIcon.SetSprite(attributeIcon.atlas, attributeIcon.atlas.GetIndexByName("att_" + attribute.ToString("D2")), false);
            attributeIcon.Commit();
        }
    }
}
