/*
 * Shows the result of a weapon skill customization: the weapon's name, its skill slots, and the
 * gold cost against the player's current gold. Open stores the context, the previous weapon and
 * the callbacks, then hides the button and resets the slot items. It fills in the skills and cost,
 * then animates. The old skills slide out and the new ones slide in, chained through counters in
 * the iTween callbacks, and the slot lock buttons and the button return only at the end. Button
 * clicks are routed by object name to the close callback with true or false, or to the description
 * callback.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class UI_WeaponSkillCustomResult : MonoBehaviour, IWeaponCustomDetail {
    [SerializeField]
    UISprite m_SpriteBG;
    [SerializeField]
    UILabel m_LabelName;
    [SerializeField]
    GameObject m_ObjBtn;
    [SerializeField]
    UILabel m_LabelRequiredGold;
    /// <summary>
    /// Captured in Awake so SetupCustomCost can restore it after turning the label red.
    /// </summary>
    Color m_LabelRequiredGoldDefaultColor;
    [SerializeField]
    UILabel m_LabelCurrentGold;

    WeaponCustomContext m_Context;
    WeaponModel.Param m_OldWeapon;
    System.Action<bool> m_OnClose;
    System.Action<WeaponModel.Param> m_OnDescription;

    /// <summary>
    /// m_Skills comes from the context weapon and m_OldSkills from the weapon passed to Open;
    /// SetupSkills rebuilds both on every Setup.
    /// </summary>
    List<UI_WeaponSkillDetail.Skill> m_Skills = new List<UI_WeaponSkillDetail.Skill>();
    List<UI_WeaponSkillDetail.Skill> m_OldSkills = new List<UI_WeaponSkillDetail.Skill>();

    [SerializeField]
    List<UI_WeaponCustomDetailItem> m_SkillDetailItems = new List<UI_WeaponCustomDetailItem>();
    [SerializeField]
    List<UISpriteAnimation> m_ObjSlotOpenAnim = new List<UISpriteAnimation>();

    /// <summary>
    /// Starts as an empty delegate so raising it with no subscribers does not throw.
    /// </summary>
    public event System.Action<IWeaponCustomDetail, int> OnToggleSlotLock = delegate { };

    /// <summary>
    /// Rebuilds the labels and applies the current skills straight to the items, with no slide
    /// animation.
    /// </summary>
    void IWeaponCustomDetail.Refresh(WeaponCustomContext context) {
        m_Context = context;
        this.Setup();
        this.SetupSkillDetailItems(m_Skills);
    }

    public WeaponCustomContext context {
        get { return m_Context; }
    }

    WeaponModel.Param m_Weapon {
        get { return m_Context.weapon; }
    }

    /// <summary>
    /// Forwards each item's lock toggle, adding this detail and the item's slot index.
    /// </summary>
    void Awake() {
        m_LabelRequiredGoldDefaultColor = m_LabelRequiredGold.color;

        m_SkillDetailItems.ForEach(item => {
            item.OnToggleSlotLock += x => {
                this.OnToggleSlotLock(this, x.SlotIndex);
            };
        });
    }

    /// <summary>
    /// Hides each slot-open sprite once it stops playing; PlaySlideInAnimation activates and resets
    /// them.
    /// </summary>
    void Update() {
        for (int i = 0; i < m_ObjSlotOpenAnim.Count; ++i) {
            var anim = m_ObjSlotOpenAnim[i];
            if (anim != null && anim.isActiveAndEnabled && !anim.isPlaying) {
                anim.gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// The button stays hidden until OnCompleteAnimation, and items are reset before Setup so slots
    /// left over from an earlier open start hidden.
    /// </summary>
    public void Open(WeaponCustomContext context, WeaponModel.Param weaponOld, bool simpleAnimation, System.Action<bool> onComplete = null, System.Action<WeaponModel.Param> onDescription = null) {
        m_Context = context;
        m_OldWeapon = weaponOld;
        m_OnClose = onComplete;
        m_OnDescription = onDescription;

        if (m_ObjBtn != null) {
            m_ObjBtn.SetActive(false);
        }

        this.InitSkillDetailItems();

        this.Setup();

        this.PlaySkillChangeAnimation(simpleAnimation);
    }

    void Setup() {
        // The message is used as a format string with the weapon name as its argument.
        m_LabelName.text = string.Format(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.WEAPON_SELL_NAME), m_Weapon.name);

        this.SetupSkills();

        this.SetupCustomCost();
    }

    void Close() {
        if (this.m_OnClose != null) {
            // False tells the caller the result was dismissed; StartCustom passes true instead.
            this.m_OnClose(false);
        }
    }

    void StartCustom() {
        if (this.m_OnClose != null) {
            this.m_OnClose(true);
        }
    }

    public void ForceClose() {
        this.Close();
    }

    void OnDescription() {
        if (this.m_OnDescription != null && this.m_Weapon != null) {
            this.m_OnDescription.Invoke(this.m_Weapon);
        }
    }

    void InitSkillDetailItems() {
        for (int i = 0, count = m_SkillDetailItems.Count; i < count; ++i) {
            var item = m_SkillDetailItems[i];
            item.Setup(i, (UI_WeaponSkillDetail.Skill)null, UI_WeaponCustomDetailItem.DisplayType.None);
            item.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Adds up only cost entries of type 2 as gold. For example, costs of 500 and 1200 show 1,200 +
    /// 500 = "1,700"; with 1,000 gold the label turns red, while an exact match keeps the default
    /// color.
    /// </summary>
    void SetupCustomCost() {
        var gold = 0;

        foreach (var cost in m_Context.costs) {
            if (cost.type == 2) {
                gold += cost.num;
            }
        }
        var currentGold = Singleton<GlobalDataManager>.I.m_Player.status.gold;

        m_LabelRequiredGold.text = gold.ToString("#,0");
        m_LabelCurrentGold.text = currentGold.ToString("#,0");
        m_LabelRequiredGold.color = gold > currentGold ? Color.red : m_LabelRequiredGoldDefaultColor;
    }

    void PlaySkillChangeAnimation(bool simpleAnimation) {
        this.m_SkillDetailItems.ForEach(item => {
            item.ShowLockButton(false);
        });

        //Skillは古い方を挿入しておく
        this.SetupSkillDetailItems(m_OldSkills);

        //古い方が横にスライドアウトして消えるアニメ、その後新しいのに変更する
        this.PlaySlideOutAnimation(simpleAnimation);
    }

    /// <summary>
    /// Items are indexed by skill position, so the list must not hold more skills than there are
    /// items; items past its end keep their earlier setup.
    /// </summary>
    void SetupSkillDetailItems(List<UI_WeaponSkillDetail.Skill> skills) {
        for (int i = 0; i < skills.Count; ++i) {
            var skill = skills[i];
            var item = this.m_SkillDetailItems[i];
            item.Setup(i, skill, m_Context.reachedMaxLockable, UI_WeaponCustomDetailItem.DisplayType.Result);
        }
    }

    void PlaySlideOutAnimation(bool simpleAnimation) {
        // Locked slots never move. With a locked slot present and full animation, the slide sound
        // plays per slot in onstart instead of once up front.
        var existsLockedSlot = this.m_SkillDetailItems.Any(s => s.Skill.CustomLockStatus == WeaponModel.CustomSkillLockStatus.Locked);
        if (!simpleAnimation && !existsLockedSlot) { Singleton<SoundManager>.I.Play(SoundManager.SE.wep_skillchange_slide, false, 0f); }

        var hasSEPlayed = false;

        // Raised after each tween is scheduled and lowered in its oncomplete. Reaching zero means
        // every moving slot has finished, so the new skills are applied and the slide-in starts.
        var animationCount = 0;

        for (var i = 0; i < this.m_SkillDetailItems.Count; ++i) {
            var item = this.m_SkillDetailItems[i];
            item.gameObject.SetActive(true);

            if (item.Skill.CustomLockStatus == WeaponModel.CustomSkillLockStatus.Locked) {
                continue;
            }

            var pos = item.transform.localPosition;
            pos.x = 0f;
            item.transform.localPosition = pos;

            // Two background widths to the left of the resting position at x = 0.
            var targetX = -m_SpriteBG.width * 2f;
            // Full animation staggers moving slots, e.g. the third one waits 0.8 + 0.2 × 2 = 1.2
            // s; simple mode starts them all at once.
            var delay = simpleAnimation ? 0f : 0.8f + 0.2f * animationCount;

            iTween.MoveTo(item.gameObject, iTween.Hash(
                "x", targetX,
                "islocal", true,
                "time", 0.3f,
                "delay", delay,
                "easetype", iTween.EaseType.easeOutQuad,
                "onstart", (Action)(() => {
                    if (simpleAnimation) {
                        // Shared flag so simple mode plays this sound only once, on the first
                        // tween that starts.
                        if (!hasSEPlayed) {
                            Singleton<SoundManager>.I.Play(SoundManager.SE.wep_skillchange_slide_1, false, 0f);
                            hasSEPlayed = true;
                        }
                    } else if (existsLockedSlot) {
                        Singleton<SoundManager>.I.Play(SoundManager.SE.wep_skillchange_slide_1, false, 0f);
                    }
                }),
                "oncomplete", (Action)(() => {
                    --animationCount;
                    if (animationCount == 0) {
                        // New skills go in while every moving slot sits away from its resting
                        // position, so the swap happens between the two slides.
                        this.SetupSkillDetailItems(this.m_Skills);
                        this.PlaySlideInAnimation(simpleAnimation);
                    }
                })
            ));
            ++animationCount;
        }
    }

    void PlaySlideInAnimation(bool simpleAnimation) {
        var existsLockedSlot = this.m_SkillDetailItems.Any(s => s.Skill.CustomLockStatus == WeaponModel.CustomSkillLockStatus.Locked);

        var animationCount = 0;

        for (var i = 0; i < this.m_SkillDetailItems.Count; ++i) {
            var item = this.m_SkillDetailItems[i];
            item.gameObject.SetActive(true);

            if (item.Skill.CustomLockStatus == WeaponModel.CustomSkillLockStatus.Locked) {
                continue;
            }

            var pos = item.transform.localPosition;
            // Incoming slots start two background widths to the right and slide back to x = 0.
            pos.x = m_SpriteBG.width * 2f;
            item.transform.localPosition = pos;

            // Copies the loop index so each callback uses its own slot.
            var slotIndex = i;

            // Staggers by 0.4 s per moving slot: 0, 0.4, 0.8 and so on.
            var delay = simpleAnimation ? 0f : 0.4f * animationCount;

            iTween.MoveTo(item.gameObject, iTween.Hash(
                "x", 0f,
                "islocal", true,
                "time", 0.2f,
                "delay", delay,
                "easetype", iTween.EaseType.easeOutQuad,
                "oncomplete", (Action)(() => {
                    if (!simpleAnimation) {
                        if (existsLockedSlot) {
                            Singleton<SoundManager>.I.Play(SoundManager.SE.wep_skillchange_slide_2, false, 0f);
                        }
                    }

                    // Slot-open sprites are indexed in the same order as the items. Reset restarts
                    // the animation, and Update hides it when done.
                    this.m_ObjSlotOpenAnim[slotIndex].gameObject.SetActive(true);
                    this.m_ObjSlotOpenAnim[slotIndex].Reset();

                    --animationCount;

                    if (animationCount == 0) {
                        // Simple mode plays one closing sound after the last slot; full mode with
                        // a locked slot already played it per slot.
                        if (simpleAnimation) {
                            Singleton<SoundManager>.I.Play(SoundManager.SE.wep_skillchange_slide_2, false, 0f);
                        }
                        this.OnCompleteAnimation();
                    }
                })
            ));

            ++animationCount;
        }
    }

    /// <summary>
    /// Re-enables what Open and PlaySkillChangeAnimation hid before the animation.
    /// </summary>
    void OnCompleteAnimation() {
        if (this.m_ObjBtn != null) {
            m_ObjBtn.SetActive(true);
        }

        this.m_SkillDetailItems.ForEach(item => {
            item.ShowLockButton(true);
        });
    }

    void SetupSkills() {
        if (this.m_Skills == null) {
            this.m_Skills = new List<UI_WeaponSkillDetail.Skill>();
        }
        this.m_Skills.Clear();

        var skills = UI_WeaponSkillDetail.Skill.CreateCustomSkills(this.m_Weapon, null);
        this.m_Skills.AddRange(skills);

        if (this.m_OldSkills == null) {
            this.m_OldSkills = new List<UI_WeaponSkillDetail.Skill>();
        }
        this.m_OldSkills.Clear();

        // The old skills come from the weapon given to Open, so Setup expects Open to have set it.
        var oldSkills = UI_WeaponSkillDetail.Skill.CreateCustomSkills(this.m_OldWeapon, null);
        this.m_OldSkills.AddRange(oldSkills);
    }

    public void OnButton(GameObject buttonObj) {
        // Routed by GameObject name; any name other than the two listed closes with false.
        switch (buttonObj.name) {
            case "Button Custom":
                StartCustom();
                break;
            case "Button Description":
                OnDescription();
                break;
            default:
                Close();
                break;
        }
    }
}
