/*
 * Fills a unit-detail skill panel with the leader skill, two action skills, three auto skills,
 * optional extra ("ex") info and an optional party skill, then resizes the background and shifts
 * the layout to fit. InitParam must run before Setup: it clears the labels, hides the optional
 * parts and puts every moved object and background back to the defaults captured on its first
 * call. SetupCharacter then writes the texts, and SetOtherInfo applies the ex offset as an
 * absolute position from those defaults. RelocationObjects then adds the party-skill offset on top
 * of the current state, and last the page collider is fitted to the final background size.
 */
using System;
using UnityEngine;

/// <summary>
/// Holds inspector-assigned widgets, and nearly every use is null-guarded, so a prefab can leave
/// any of them unset without breaking Setup.
/// </summary>
public class UI_UnitDetailSkillWindow : MonoBehaviour
{
    [SerializeField]
    private UILabel leaderSkillName;

    [SerializeField]
    private UILabel leaderSkillDesc;

    [SerializeField]
    private UILabel actionSkillName1;

    [SerializeField]
    private UILabel actionSkillDesc1;

    /// <summary>
    /// Shows the SP cost of action skill 1, written by UI_Util.SetLabelSPValue from the
    /// passive-adjusted cost and the base need; it is cleared when the skill has no description.
    /// </summary>
    [SerializeField]
    private UILabel actionSkillDescVal1;
    
    [SerializeField]
    private UISprite actionSkillDescIcon1;

    /// <summary>
    /// Shown only when asDesc1 is non-empty, hidden otherwise.
    /// </summary>
    [SerializeField]
    private UIButton buttonActionSkillDetail1;

    /// <summary>
    /// Turned on only when the description wraps past one line; only InitParam turns it back off.
    /// </summary>
    [SerializeField]
    private UISprite actionSkillDetailIcon1;

    [SerializeField]
    private UILabel actionSkillName2;

    [SerializeField]
    private UILabel actionSkillDesc2;

    [SerializeField]
    private UILabel actionSkillDescVal2;
    
    [SerializeField]
    private UISprite actionSkillDescIcon2;

    [SerializeField]
    private UIButton buttonActionSkillDetail2;

    [SerializeField]
    private UISprite actionSkillDetailIcon2;

    [SerializeField]
    private UILabel autoSkillName1;

    [SerializeField]
    private UILabel autoSkillName2;

    [SerializeField]
    private UILabel autoSkillName3;
    [SerializeField]
    private UILabel exTitle;
    [SerializeField]
    private UILabel exName;
    [SerializeField]
    private UILabel exDesc;
    [SerializeField]
    private UILabel exSpVal;
    [SerializeField]
    private UISprite exSpSprite;
    [SerializeField]
    private UIButton buttonExDetail;
    [SerializeField]
    private UISprite exDetailIcon;

    /// <summary>
    /// Hidden by InitParam and shown again only when SetOtherInfo receives a non-null exInfo.
    /// </summary>
    [SerializeField]
    private GameObject rootExInfo;

    /// <summary>
    /// Every entry is set to the same height; bg[0] alone is the reference for the default height,
    /// the current height and the collider size.
    /// </summary>
    [SerializeField]
    private UIWidget[] bg;

    [SerializeField]
    private BoxCollider pageCollider;

    /// <summary>
    /// Vertical distance, in local units, that the ex block adds: the root moves up and the
    /// relocated objects move down by this much.
    /// </summary>
    [SerializeField]
    public int exInfoHeight;

    [SerializeField]
    private GameObject partySkillRoot;

    [SerializeField]
    private UILabel partySkillTitle;

    [SerializeField]
    private UILabel partySkillName;

    [SerializeField]
    private UILabel partySkillDesc;

    [SerializeField]
    private ExInfoRelocationObjs partySkillRelocatedObjs;

    /// <summary>
    /// Added to whatever the background height already is, so it stacks on top of exInfoHeight.
    /// </summary>
    [SerializeField]
    private int partySkillHeight;

    /// <summary>
    /// Captured once from bg[0] in Init; stays 0 if bg[0] is missing at that time.
    /// </summary>
    private int bgDefaultHeight;
    /// <summary>
    /// Ensures defaults are captured only on the first InitParam, so later calls restore the
    /// original layout rather than an already shifted one.
    /// </summary>
    private bool doneInit = false;

    //=> exInfo, partySkill挿入コードにより追加プロパティ=================================================
    [SerializeField]
    private GameObject root;
    /// <summary>
    /// Root position before any ex or party-skill shift, restored by each InitParam.
    /// </summary>
    private Vector3 rootDefaultPos;

    [SerializeField]
    private ExInfoRelocationObjs exInfoRelocatedObjs;

    /// <summary>
    /// Groups objects that move down together by one vertical offset; SaveObjectsPos must run
    /// before the other methods because defPos starts at zero.
    /// </summary>
    [Serializable]
    public class ExInfoRelocationObjs
    {
        [Serializable]
        public class RelocationObject
        {
            public GameObject obj;
            /// <summary>
            /// Not serialized, so it holds Vector3.zero until SaveObjectsPos records the real
            /// position at runtime.
            /// </summary>
            [System.NonSerialized]
            public Vector3 defPos = Vector3.zero;
        }
        public RelocationObject[] relocationObjs;


        /// <summary>
        /// Puts each object back at its saved position; null entries and entries without an object
        /// are skipped.
        /// </summary>
        public void InitObjectsPos()
        {
            for (int i = 0; i < relocationObjs.Length; ++i)
            {
                var obj = relocationObjs[i];
                if (obj != null && obj.obj != null)
                {
                    obj.obj.transform.localPosition = relocationObjs[i].defPos;
                }
            }
        }


        /// <summary>
        /// Records each object's current local position as its default.
        /// </summary>
        public void SaveObjectsPos ()
        {
            for (int i = 0; i < relocationObjs.Length; ++i)
            {
                if (relocationObjs[i] != null && relocationObjs[i].obj != null)
                {
                    relocationObjs[i].defPos = relocationObjs[i].obj.transform.localPosition;
                }
            }
        }


        /// <summary>
        /// Absolute move from the saved default, so repeating the call gives the same result:
        /// defPos y -100 with offsetY 40 gives y -140 every time.
        /// </summary>
        public void SetPostiionEnableExInfo(int offsetY)
        {
            for (int i = 0; i < relocationObjs.Length; ++i)
            {
                var obj = relocationObjs[i];
                if (obj != null && obj.obj != null)
                {
                    obj.obj.transform.localPosition = relocationObjs[i].defPos + Vector3.down * offsetY;
                }
            }
        }


        /// <summary>
        /// Relative move from the current position, so it accumulates: two calls with 40 move an
        /// object 80 down. That is why InitParam restores positions before each Setup.
        /// </summary>
        public void ApplyHeightOffset (int offsetY)
        {
            for (int i = 0; i < relocationObjs.Length; ++i)
            {
                var obj = relocationObjs[i];
                if (obj != null && obj.obj != null)
                {
                    obj.obj.transform.localPosition += Vector3.down * offsetY;
                }
            }
        }
    }
    //=> exInfo, partySkill挿入コードにより追加プロパティend===============================================

    private static readonly Color[] AutoSkillColors = new Color[]
    {
        new Color(0.4745098f, 0.32156864f, 0.21960784f, 1f),
        new Color(0.039215688f, 0.039215688f, 0.8627451f, 1f),
        new Color(0.039215688f, 0.039215688f, 0.8627451f, 1f),
        new Color(1f, 0.42352942f, 0f, 1f)
    };

    //=> exInfo, partySkill挿入コードにより初期化時にnullがセットされている場合の為に、初期化処理を別途InitParamから呼び出せるように変更
    private void Init() {
        // Captures the layout defaults that InitParam later restores; it must run before any
        // offset is applied.
        if (root != null)
        {
            rootDefaultPos = root.transform.localPosition;
        }

        // bg[0] supplies the single default height for all backgrounds.
        if (bg != null && bg.Length > 0 && bg[0] != null)
        {
            bgDefaultHeight = bg[0].height;
        }

        if (exInfoRelocatedObjs != null)
        {
            exInfoRelocatedObjs.SaveObjectsPos();
        }

        if (partySkillRelocatedObjs != null)
        {
            partySkillRelocatedObjs.SaveObjectsPos();
        }

        doneInit = true;
    }


    /// <summary>
    /// Resets the panel to its empty default state; call it before each Setup so the additive
    /// party-skill offsets do not pile up.
    /// </summary>
    public void InitParam()
    {
        if (leaderSkillName != null)
        {
            leaderSkillName.text = string.Empty;
        }

        if (leaderSkillDesc != null)
        {
            leaderSkillDesc.text = string.Empty;
        }

        if (actionSkillName1 != null)
        {
            actionSkillName1.text = string.Empty;
        }

        if (actionSkillDesc1 != null)
        {
            actionSkillDesc1.text = string.Empty;
        }

        if (actionSkillName2 != null)
        {
            actionSkillName2.text = string.Empty;
        }

        if (actionSkillDesc2 != null)
        {
            actionSkillDesc2.text = string.Empty;
        }

        if (autoSkillName1 != null)
        {
            autoSkillName1.text = string.Empty;
        }

        if (autoSkillName2 != null)
        {
            autoSkillName2.text = string.Empty;
        }

        if (autoSkillName3 != null)
        {
            autoSkillName3.text = string.Empty;
        }

        if (actionSkillDetailIcon1 != null)
        {
            actionSkillDetailIcon1.gameObject.SetActive(false);
        }

        if (actionSkillDetailIcon2 != null)
        {
            actionSkillDetailIcon2.gameObject.SetActive(false);
        }

        // On the first call the positions are saved here, after the text clearing and before the
        // restore below, so that restore leaves them unchanged.
        if (doneInit == false)
        {
            Init();
        }

        // exInfo分の移動を初期状態に戻しておく
        if (root != null)
        {
            // Undoes both the ex shift and the party-skill shift applied by a previous Setup.
            root.transform.localPosition = rootDefaultPos;
        }

        if (exInfoRelocatedObjs != null)
        {
            exInfoRelocatedObjs.InitObjectsPos();
        }

        if (partySkillRelocatedObjs != null)
        {
            partySkillRelocatedObjs.InitObjectsPos();
        }

        // Returns every background to the height captured in Init.
        SetBGsSize(bgDefaultHeight);

        //=> exInfo, partySkill挿入コードにより追加プロパティ=================================================
        if (rootExInfo != null)
        {
            // The ex SP sprite and value are hidden only when rootExInfo is assigned.
            rootExInfo.gameObject.SetActive(false);
            if (exSpSprite != null)
            {
                exSpSprite.gameObject.SetActive(false);
            }

            if (exSpVal != null)
            {
                exSpVal.gameObject.SetActive(false);
            }
        }

        if (exDetailIcon != null)
        {
            exDetailIcon.gameObject.SetActive(false);
        }

        if (partySkillRoot != null)
        {
            partySkillRoot.SetActive(false);
        }
        //=> exInfo, partySkill挿入コードにより追加プロパティend===============================================
    }

    /// <summary>
    /// Runs the character part, then SetupWeapon; exInfo may be null, which leaves the ex block
    /// hidden.
    /// </summary>
    public void Setup(UnitModel.Param param, DeckUserCardDetailModel.CardDetail detail, DeckUserCardDetailModel.UnitSkillExInfo exInfo = null)
    {
        SetupCharacter(param, detail, exInfo);
        SetupWeapon(param);
    }

    public void SetupCharacter(UnitModel.Param unit, DeckUserCardDetailModel.CardDetail detail, DeckUserCardDetailModel.UnitSkillExInfo exInfo = null)
    {
        CardModel.Param card = unit.Card;

        // Fallback text used for any skill name that is null or empty.
        string noSkillStr = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.HUD_NOSKILL);

        if (leaderSkillName != null)
        {
            leaderSkillName.text = !string.IsNullOrEmpty(card.lsName) ? card.lsName : noSkillStr;
        }

        if (leaderSkillDesc != null)
        {
            // Assigned as is, with no fallback text, unlike the name above.
            leaderSkillDesc.text = card.lsDesc;
        }

        // Skill texts come first so that the label line counts, the icons and the party-skill root
        // are settled before the layout moves.
        SetSkillInfo(unit, detail);
        SetOtherInfo(unit, exInfo);

        // Must follow SetOtherInfo because it adds to the background height and root position that
        // SetOtherInfo leaves behind; with a default of 300, ex 80 and party 60, the background
        // ends at 440 and the root sits 140 up.
        RelocationObjects(detail, exInfo);

        // Runs last so the collider matches the final background height.
        AdjustColliderToBg();
    }

    private void SetSkillInfo(UnitModel.Param unit, DeckUserCardDetailModel.CardDetail detail)
    {
        string noSkillStr = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.HUD_NOSKILL);

        CardModel.Param card = unit.Card;

        if (actionSkillName1 != null)
        {
            actionSkillName1.text = !string.IsNullOrEmpty(card.asName1) ? card.asName1 : noSkillStr;
        }


        //スキル画像がない場合は、ダミー画像に差し替えるため非表示にするが
        //たとえ、ダミー画像でも状態を管理しないと落ちる可能性がある。
        //その為に、下記で、ダミー用の画像と、ダミーじゃない画像を状態で管理している。
        if (string.IsNullOrEmpty(card.asDesc1))//=>スキル説明文がない時
        {
            // With no description, the description text, the SP value, the SP icon and the detail
            // button for slot 1 are all cleared or hidden.
            if (actionSkillDesc1 != null)
            {
                actionSkillDesc1.text = string.Empty;
            }

            if (actionSkillDescVal1 != null)
            {
                actionSkillDescVal1.text = string.Empty;
            }

            if(actionSkillDescIcon1 != null)
            {
                actionSkillDescIcon1.gameObject.SetActive(false);
            }

            if(buttonActionSkillDetail1 != null)
            {
                buttonActionSkillDetail1.gameObject.SetActive(false);
            }
        }
        else
        {
            if (actionSkillDesc1 != null)
            {
                actionSkillDesc1.text = card.asDesc1;

                // currentLineCount is read right after the text is set, so it reflects the new
                // description.
                if (actionSkillDesc1.currentLineCount > 1 && actionSkillDetailIcon1 != null)
                {
                    actionSkillDetailIcon1.gameObject.SetActive(true);
                }
            }

            // The base SP need comes from the card's SP value and SP type; the passive-adjusted
            // cost is truncated to int before it is displayed next to the base need.
            int needSp1 = unit.GetNeedSp((int)card.asSp1, (int)card.asSpType1, unit.ExceedSP(0), unit.ExceedSP(0));
            float spCost = unit.GetSPCostWithPassiveSkill(needSp1);
            if (actionSkillDescVal1 != null)
            {
                UI_Util.SetLabelSPValue(actionSkillDescVal1, (int)spCost, needSp1);
            }

            if (actionSkillDescIcon1 != null)
            {
                actionSkillDescIcon1.gameObject.SetActive(true);
            }

            if (buttonActionSkillDetail1 != null)
            {
                buttonActionSkillDetail1.gameObject.SetActive(true);
            }
        }


        if (actionSkillName2 != null)
        {
            actionSkillName2.text = !string.IsNullOrEmpty(card.asName2) ? card.asName2 : noSkillStr;
        }

        // Slot 2 follows the same rules as slot 1, using asDesc2, asSp2 and asSpType2.
        if (string.IsNullOrEmpty(card.asDesc2))
        {
            if (actionSkillDesc2 != null)
            {
                actionSkillDesc2.text = string.Empty;
            }

            if (actionSkillDescVal2 != null)
            {
                actionSkillDescVal2.text = string.Empty;
            }

            if(actionSkillDescIcon2 != null)
            {
                actionSkillDescIcon2.gameObject.SetActive(false);
            }

            if(buttonActionSkillDetail2 != null)
            {
                buttonActionSkillDetail2.gameObject.SetActive(false);
            }
        }
        else
        {
            if (actionSkillDesc2 != null)
            {
                actionSkillDesc2.text = card.asDesc2;

                if (actionSkillDesc2.currentLineCount > 1 && actionSkillDetailIcon2 != null)
                {
                    actionSkillDetailIcon2.gameObject.SetActive(true);
                }
            }

            int needSp2 = unit.GetNeedSp((int)card.asSp2, (int)card.asSpType2, unit.ExceedSP(0), unit.ExceedSP(0));
            float spCost = unit.GetSPCostWithPassiveSkill(needSp2);
            if (actionSkillDescVal2 != null)
            {
                UI_Util.SetLabelSPValue(actionSkillDescVal2, (int)spCost, needSp2);
            }

            if (actionSkillDescIcon2 != null)
            {
                actionSkillDescIcon2.gameObject.SetActive(true);
            }

            if (buttonActionSkillDetail2 != null)
            {
                buttonActionSkillDetail2.gameObject.SetActive(true);
            }
        }

        // Auto-skill names also get a color chosen from the card's display type.
        if (autoSkillName1 != null)
        {
            autoSkillName1.text = !string.IsNullOrEmpty(card.ps1Name) ? card.ps1Name : noSkillStr;
            SetSkillColor(autoSkillName1, (int)card.ps1DType);
        }

        if (autoSkillName2 != null)
        {
            autoSkillName2.text = !string.IsNullOrEmpty(card.ps2Name) ? card.ps2Name : noSkillStr;
            SetSkillColor(autoSkillName2, (int)card.ps2DType);
        }

        if (autoSkillName3 != null)
        {
            autoSkillName3.text = !string.IsNullOrEmpty(card.ps3Name) ? card.ps3Name : noSkillStr;
            SetSkillColor(autoSkillName3, (int)card.ps3DType);
        }

        //partySkillHeightの加算はRelocationObjects でやる

        if (detail != null && partySkillRoot != null && detail.HasPartySkill)
        {
            // The title, name and description labels are used without null checks once
            // partySkillRoot is present; the height change happens in RelocationObjects.
            partySkillRoot.SetActive(true);

            partySkillTitle.text = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.UNIT_DETAIL_PARTY_SKILL_TITLE);
            partySkillName.text = detail.ptsName;
            partySkillDesc.text = detail.ptsDesc;
        }
    }


    public void SetupWeapon(UnitModel.Param unit)
    {
    }

    /// <summary>
    /// Does nothing when exInfo is null, leaving the hidden state from InitParam.
    /// </summary>
    private void SetOtherInfo(UnitModel.Param unit, DeckUserCardDetailModel.UnitSkillExInfo exInfo)
    {
        if (exInfo != null)
        {
            if (rootExInfo != null)
            {
                rootExInfo.SetActive(true);
            }

            if (exTitle != null)
            {
                exTitle.text = exInfo.title;
            }

            if (exName != null)
            {
                exName.text = exInfo.name;
            }

            if (exDesc != null)
            {
                exDesc.text = exInfo.desc;
                
                // Like the action slots, the detail icon appears only for descriptions longer than
                // one line.
                if (exDesc.currentLineCount > 1 && exDetailIcon != null)
                {
                    exDetailIcon.gameObject.SetActive(true);
                }
            }

            if (exSpVal != null)
            {
                // exSpSprite is toggled together with exSpVal, and only under the check on
                // exSpVal; both show only when IsValidSp holds.
                bool isValidSpVal = exInfo.IsValidSp();
                exSpSprite.gameObject.SetActive(isValidSpVal);
                exSpVal.gameObject.SetActive(isValidSpVal);

                if (isValidSpVal)
                {
                    int needSp = unit.GetNeedSp(exInfo.sp, exInfo.spType, unit.ExceedSP(0), unit.ExceedSP(0));
                    float spCost = unit.GetSPCostWithPassiveSkill(needSp);
                    UI_Util.SetLabelSPValue(exSpVal, (int)spCost, needSp);
                }
            }

            // exInfo用のlayoutの長さ分(exInfoHeight)、skill細目のlayoutを下げる、gameobjectのrootも。
            if (exInfoRelocatedObjs != null)
            {
                // The layout changes only when exInfoRelocatedObjs is set; otherwise the ex texts
                // appear without any resize.
                if (root != null)
                {
                    root.transform.localPosition = rootDefaultPos + (Vector3.up * exInfoHeight);
                }

                SetBGsSize(bgDefaultHeight + exInfoHeight);
                exInfoRelocatedObjs.SetPostiionEnableExInfo(exInfoHeight);
            }
        }
    }

    /// <summary>
    /// Applies the party-skill height only when detail has a party skill and both partySkillRoot
    /// and partySkillRelocatedObjs are set; every move is relative to the current state.
    /// </summary>
    private void RelocationObjects(DeckUserCardDetailModel.CardDetail detail, DeckUserCardDetailModel.UnitSkillExInfo exInfo)
    {
        if (detail != null
            && partySkillRoot != null
            && partySkillRelocatedObjs != null
            && detail.HasPartySkill)
        {
            if (root != null)
            {
                root.transform.localPosition += Vector3.up * partySkillHeight;
            }

            // Builds on the current height, so a background already at 380 after the ex shift
            // becomes 440 with a party skill height of 60.
            SetBGsSize(GetCurrentBGSize() + partySkillHeight);
            partySkillRelocatedObjs.ApplyHeightOffset(partySkillHeight);
        }
    }


    /// <summary>
    /// 指定された高さにBG(UIWidget)のサイズを変更する
    /// </summary>
    private void SetBGsSize (int h)
    {
        // Sets every non-null entry to h; a null array or empty array changes nothing.
        if (bg != null && bg.Length > 0)
        {
            for(int i = 0; i < bg.Length; ++i)
            {
                if (bg[i] == null)
                {
                    continue;
                }

                bg[i].height = h;
            }
        }
    }

    /// <summary>
    /// Returns 0 when bg[0] is not available, in which case the party skill height becomes the
    /// absolute height.
    /// </summary>
    private int GetCurrentBGSize ()
    {
        if (bg == null || bg.Length <= 0 || bg[0] == null)
        {
            return 0;
        }

        return bg[0].height;
    }


    /// <summary>
    /// bgの大きさに合わせてColliderも調整する
    /// </summary>
    private void AdjustColliderToBg()
    {
        // Sized from bg[0] only, with zero depth.
        if (pageCollider != null && bg != null && bg.Length > 0 && bg[0] != null)
        {
            pageCollider.size   = new Vector3(bg[0].width, bg[0].height, 0f);
            // Height is an int, so the center uses integer division truncated toward zero: a
            // height of 441 gives a center y of -220, so the collider hangs down from the pivot.
            pageCollider.center = new Vector3(0f, (-1 * bg[0].height / 2), 0f);
        }
    }


    /// <summary>
    /// パッシブスキルにスキルタイプに合わせた色付けをして表示
    /// </summary>
    private void SetSkillColor(UILabel label, int displayType)
    {
        // The color changes only when Util.Within accepts displayType for the four-entry table;
        // otherwise the label keeps its current color.
        if (Util.Within(AutoSkillColors, displayType))
        {
            label.color = AutoSkillColors[displayType];
        }
    }
}
