/*
 * Base for a confirm dialog that shows an object's current and target level, its value before and
 * after, and the materials the upgrade costs. Nothing in this class assigns CurrentLevel,
 * MaxLevel, Title, LevelupTargetTitle or currentValue, so subclasses set them before
 * OnOpenComplete runs, and they answer GetCostItems and GetTargetValue for a level range. Open
 * hides the info panel while OpenImpl runs, and OnOpenComplete then shows it and calls
 * UpdateWeaponParam, which each count change repeats. OK hands -1 and null to onEvent; Back calls
 * onClose; both destroy the dialog.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class UI_EventObjectEnhanceDialog : UI_EventLocationObject
{
    /// <summary>
    /// Recomputed by UpdateEnoughEnhanceCost. It is false when any displayed cost exceeds the
    /// player's stock, which swaps the OK button for its disabled twin.
    /// </summary>
    protected bool m_enoughMaterial = false;

    /// <summary>
    /// Backing field for LevelUpCount; write through the property so the clamp applies.
    /// </summary>
    private int m_LevelUpCount = 1;

    /// <summary>
    /// Value at CurrentLevel, compared with GetTargetValue to colour the after label.
    /// </summary>
    protected int currentValue = 1;

    /// <summary>
    /// The location menu's 1-based button number, sent to the server in RequestDisplayInfo.
    /// </summary>
    protected int m_selectId;

    /// <summary>
    /// Read from the location's "targetLocationId" entry; -1 when that entry is absent.
    /// </summary>
    protected int m_targetLocationId;

    protected int CurrentLevel;

    protected int MaxLevel;

    protected string Title;

    protected string LevelupTargetTitle;

    [SerializeField]
    protected GameObject m_PlaceInfo;

    [SerializeField]
    private GameObject m_PlaceCompoCounter;

    [SerializeField]
    private UIButton m_ButtonOK;

    [SerializeField]
    private UIButton m_ButtonOKDisable;

    [SerializeField]
    private UIButton m_ButtonBack;

    [SerializeField]
    private UIButton m_ButtonBackArrow;

    [SerializeField]
    private UILabel m_LabelQuestion;

    [SerializeField]
    private UILabel m_LabelName;

    [SerializeField]
    private UILabel m_LabelLevel;

    [SerializeField]
    private UILabel m_LabelDefTitle;

    [SerializeField]
    private UILabel m_LabelDef;

    [SerializeField]
    private UILabel m_LabelLevelAfter;

    [SerializeField]
    private UILabel m_LabelDefAfter;

    [SerializeField]
    private Color m_ColorDefault;

    [SerializeField]
    private Color m_ColorImprove;

    [SerializeField]
    private UIButton m_ButtonLevelP;

    [SerializeField]
    private UIButton m_ButtonLevelM;

    [SerializeField]
    private UILabel m_LabelTargetLevel;

    [SerializeField]
    private UILabel m_LabelCompoDisable;

    [SerializeField]
    private GameObject m_WeaponMaterial;

    [SerializeField]
    protected Transform objectRoot;

    [System.Serializable]
    public class ViewCostItem
    {
        public GameObject m_ObjRoot;
        public UITexture m_TextureImage;
        public UILabel m_LabelNum;

        public UISprite m_spriteOverlay;

        /// <summary>
        /// 所持数
        /// </summary>
        public UILabel m_LabelNumOwn;

        /// <summary>
        /// 素材タイトル
        /// </summary>
        /// <see cref="アイテム名"/>
        public UILabel m_LabelTitle;

        /// <summary>
        /// 主にタイトルラベルの色を変更するのに使用する
        /// </summary>
        /// <see cref="TweenColor"/>
        public TweenColor m_TweenColorTitle;

        /// <summary>
        /// 主に数量ラベルの色を変更するのに使用する
        /// </summary>
        /// <see cref="TweenColor"/>
        public TweenColor m_TweenColorNum;

        private Color m_numOwnColor = Color.white;

        private Color m_titleColor = Color.white;

        /// <summary>
        /// Captures the prefab colours once, from the dialog's Awake, so SetDefaultColor can
        /// restore them after a shortfall tween has recoloured the labels.
        /// </summary>
        public void CopyDefaultColor()
        {
            if (m_LabelNumOwn != null)
            {
                m_numOwnColor = m_LabelNumOwn.color;
            }

            if (m_LabelTitle != null)
            {
                m_titleColor = m_LabelTitle.color;
            }
        }

        private void SetDefaultColor()
        {
            if (m_LabelNumOwn != null)
            {
                m_LabelNumOwn.color = m_numOwnColor;
            }

            if (m_LabelTitle != null)
            {
                m_LabelTitle.color = m_titleColor;
            }
        }

        /// <summary>
        /// Clears the old image, then loads the item image with owner as the resource holder. The
        /// owned count is the num of the matching stock item, or 0 if there is none. Counts use
        /// group separators; for example, 1234 shows "1,234". Returns whether own &gt;= cost.num;
        /// on a shortfall the tweens run and the overlay shows.
        /// </summary>
        public bool UpdateView(ItemModel.Param cost, Object owner)
        {
            System.Action updateTextureImage = () =>
            {
                m_TextureImage.mainTexture = null;
                m_TextureImage.gameObject.SetActive(false);

                Singleton<ResourceManager>.I.LoadAsyncRequest(cost.GetImagePath(), owner, asset =>
                {
                    // The load completes later, so the texture widget is checked again before use.
                    if (m_TextureImage != null)
                    {
                        m_TextureImage.mainTexture = asset.asset as Texture2D;
                        m_TextureImage.gameObject.SetActive(true);
                    }
                }, is_caching: true, is_cache_clear: false, is_non_cache_load: true);
            };

            updateTextureImage();

            var item = Singleton<GlobalDataManager>.I.m_Player.stockItems.Find(i => i.iId == cost.iId);
            int own = (item != null) ? item.num : 0;

            m_LabelNum.text = string.Format("{0:#,0}", cost.num);
            m_LabelNumOwn.text = string.Format("{0:#,0}", own);

            bool enough = own >= cost.num;

            m_TweenColorNum.enabled = !enough;
            m_TweenColorTitle.enabled = !enough;
            m_spriteOverlay.gameObject.SetActive(!enough);
            if (enough)
            {
                SetDefaultColor();
            }

            return enough;
        }

        /// <summary>
        /// Score variant: same comparison and tweens, but there is no image load and the overlay is
        /// left as it is.
        /// </summary>
        public bool UpdateViewUseScore(int needScore, int ownScore)
        {
            m_LabelNum.text = string.Format("{0:#,0}", needScore);
            m_LabelNumOwn.text = string.Format("{0:#,0}", ownScore);

            bool enough = ownScore >= needScore;

            m_TweenColorNum.enabled = !enough;
            m_TweenColorTitle.enabled = !enough;
            if (enough)
            {
                SetDefaultColor();
            }

            return enough;
        }

        public void SetTitleLabel(string str)
        {
            if (m_LabelTitle != null)
            {
                m_LabelTitle.text = str;
            }
        }
    }

    [SerializeField]
    protected List<ViewCostItem> m_ViewCostItems;

    [SerializeField]
    protected UILabel m_LabelCostItemNothing;

    private void Awake()
    {
        if (Singleton<UIManager>.IsValid())
        {
            var labels = this.gameObject.GetComponentsInChildren<UILabel>(true);
            foreach (var label in labels)
            {
                label.bitmapFont = Singleton<UIManager>.I.UIMainFont;
            }
        }

        // Default colours are captured here, before any UpdateView can start a tween.
        foreach (var view in m_ViewCostItems)
        {
            view.CopyDefaultColor();
        }
    }

    /// <summary>
    /// True while there is room to level up; false at or above MaxLevel.
    /// </summary>
    protected bool EnoughLevel
    {
        get
        {
            return (CurrentLevel < MaxLevel);
        }
    }

    protected int LevelUpCount
    {
        get
        {
            return m_LevelUpCount;
        }
        set
        {
            // Clamps to 1..MaxLevel-CurrentLevel while EnoughLevel, and to 0 otherwise. For
            // example, with CurrentLevel 3 and MaxLevel 5, 5 becomes 2 and 0 becomes 1; with
            // CurrentLevel 5 and MaxLevel 5 the result is 0.
            m_LevelUpCount = Mathf.Clamp(value, (EnoughLevel) ? 1 : 0, MaxLevel - CurrentLevel);
        }
    }

    protected int TargetLevel
    {
        get
        {
            return CurrentLevel + LevelUpCount;
        }
    }

    void OnDisable()
    {
    }

    void OnDestroy()
    {
    }

    public override void Open(LocationModel.Param item, List<UI_AreaLocation> areaLocations, System.Action<int, List<SpecialLocationActionParam>> onEvent, System.Action onClose)
    {
        base.Open(item, areaLocations, onEvent, onClose);

        // The info panel stays hidden until OpenImpl finishes. OnOpenComplete is handed to
        // Util.InvokeAfterCoroutine together with the started coroutine.
        m_PlaceInfo.SetActive(false);

        Util.InvokeAfterCoroutine(this, StartCoroutine(OpenImpl()),
            () => OnOpenComplete());
    }

    public virtual void Open(LocationModel.Param item, List<UI_AreaLocation> areaLocations, System.Action<int, List<SpecialLocationActionParam>> onEvent, System.Action onClose, int selectId)
    {
        // Both fields are set before the four-argument Open, because StartCoroutine runs OpenImpl
        // up to its first yield at once and a subclass may read them there.
        m_selectId = selectId;
        m_targetLocationId = item.locationDialogParam.baseInfo.GetInt("targetLocationId", -1);
        Open(item, areaLocations, onEvent, onClose);
    }

    protected virtual IEnumerator OpenImpl()
    {
        // The default waits one frame and loads nothing.
        yield return null;
    }


    protected void RequestDisplayInfo(System.Action onComplete)
    {
        // サーバから情報を取得してくる
        // 全般情報
        string uri = ObjectLevelModel.DisplayObjectStatus.SendParam.URL;
        // Sends the current area id, m_selectId, 0 and m_targetLocationId.
        var send_param = new ObjectLevelModel.DisplayObjectStatus.SendParam(Singleton<GlobalDataManager>.I.m_CurrentArea.areaId, m_selectId, 0, m_targetLocationId/*アイテム所持状況を確認するため*/);
        Singleton<NetworkManager>.I.Request<ObjectLevelModel.DisplayObjectStatus.SendParam, ObjectLevelModel.DisplayObjectStatus.ReceiveParam>(
            uri,
            send_param,
            (ret) =>
            {
                // On error, a Yes/No dialog shows the error: Yes repeats the whole request with
                // the same onComplete, and No leaves for the Fatal scene. onComplete runs only
                // after a success, after InitParam.
                if (ret.Error != App.Network.Error.NONE)
                {
                    // 失敗
                    Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, ret.Error, onComplete: (sel) =>
                    {
                        if (sel == Dialog.Result.Yes)
                        {
                            // Yesが押されたら再取得
                            RequestDisplayInfo(onComplete);
                        }
                        else
                        {
                            // Noだったら終了
                            SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
                        }
                    });
                    return;
                }

                // 成功
                InitParam(ret.result);

                if (onComplete != null)
                {
                    onComplete();
                }
            },
            string.Empty);
    }

    protected virtual void InitParam(ObjectLevelModel.DisplayObjectStatus.ReceiveParam.Param param)
    {
    }

    protected virtual void OnOpenComplete()
    {
        m_PlaceInfo.SetActive(true);

        // Starts one level up, or at 0 when already at MaxLevel, through the clamping setter.
        LevelUpCount = (EnoughLevel) ? 1 : 0;

        UpdateWeaponParam();
    }

    protected virtual List<ItemModel.Param> GetCostItems(int currentLv, int targetLv)
    {
        return new List<ItemModel.Param>();
    }

    protected virtual string GetLevelupTargetTitle()
    {
        return string.Empty;
    }

    protected virtual int GetTargetValue(int targetLv)
    {
        return 0;
    }

    protected virtual void UpdateWeaponParam()
    {
        List<ItemModel.Param> costs = GetCostItems(CurrentLevel, TargetLevel);
        int targetValue = GetTargetValue(TargetLevel);

        m_LabelName.text = Title;
        m_LabelDefTitle.text = LevelupTargetTitle;

        // The current and after labels all first get the current values. The after labels are
        // overwritten only when a level-up is possible, so at max they repeat the current ones.
        m_LabelLevel.text = m_LabelLevelAfter.text = CurrentLevel.ToString("#,0");
        m_LabelDef.text = m_LabelDefAfter.text = this.currentValue.ToString("#,0");

        if (EnoughLevel)
        {
            m_LabelLevelAfter.text = TargetLevel.ToString("#,0");
            // The improve colour marks a real gain: a positive count for the level, and a target
            // value above currentValue for the value.
            m_LabelLevelAfter.color = (LevelUpCount <= 0) ? m_ColorDefault : m_ColorImprove;
            m_LabelDefAfter.text = targetValue.ToString("#,0");
            m_LabelDefAfter.color = (this.currentValue >= targetValue) ? m_ColorDefault : m_ColorImprove;
        }
        else
        {
            m_LabelLevelAfter.color = m_ColorDefault;
            m_LabelDefAfter.color = m_ColorDefault;
        }

        m_WeaponMaterial.SetActive(EnoughLevel);

        // Must run before the button toggles below, since it sets m_enoughMaterial.
        UpdateEnoughEnhanceCost();

        m_LabelQuestion.gameObject.SetActive(EnoughLevel);
        // OK shows only when there is room to level and enough materials. At max, the back arrow
        // and the disabled label replace the counter and the OK pair.
        m_ButtonOK.gameObject.SetActive(EnoughLevel && m_enoughMaterial);
        m_ButtonOKDisable.gameObject.SetActive(EnoughLevel && !m_enoughMaterial);
        m_ButtonBackArrow.gameObject.SetActive(!EnoughLevel);
        m_ButtonBack.gameObject.SetActive(EnoughLevel);
        m_PlaceCompoCounter.SetActive(EnoughLevel);
        m_LabelCompoDisable.gameObject.SetActive(!EnoughLevel);

        if (EnoughLevel)
        {
            m_LabelTargetLevel.text = TargetLevel.ToString();
            // Example: CurrentLevel 3, MaxLevel 5 and count 1 give target 4 with plus enabled and
            // minus disabled; count 2 gives target 5 with plus disabled and minus enabled.
            m_ButtonLevelP.collider.enabled = m_ButtonLevelP.isEnabled = (TargetLevel < MaxLevel);
            m_ButtonLevelM.collider.enabled = m_ButtonLevelM.isEnabled = (LevelUpCount > 1);
        }

        // チュートリアル中であれば、レベルアップボタンを押せないようにする
        if (Singleton<GlobalDataManager>.I.m_Tutorial.IsWeaponEnhanceTutorial())
        {
            m_ButtonLevelP.collider.enabled = m_ButtonLevelP.isEnabled = false;
            m_ButtonLevelM.collider.enabled = m_ButtonLevelM.isEnabled = false;
        }
    }

    protected virtual void UpdateEnoughEnhanceCost()
    {
        List<ItemModel.Param> costs = GetCostItems(CurrentLevel, TargetLevel);
        m_enoughMaterial = true;

        // Slots and costs pair by index. Costs beyond the slot count are neither shown nor
        // checked, and unused slots are blanked with "-" and default colours.
        foreach (var i in m_ViewCostItems.Select((v, i) => new { v, i }))
        {
            if (i.i < costs.Count)
            {
                i.v.m_TextureImage.gameObject.SetActive(true);
                var cost = costs[i.i];
                var enough = i.v.UpdateView(cost, this);
                if (!enough)
                {
                    // Only a shortfall writes the flag, so one short item keeps it false for the
                    // rest of the loop.
                    m_enoughMaterial = enough;
                }
            }
            else
            {
                i.v.m_TextureImage.gameObject.SetActive(false);
                i.v.m_LabelNumOwn.text = "-";
                i.v.m_LabelNumOwn.color = m_ColorDefault;
                i.v.m_LabelTitle.color = m_ColorDefault;
                i.v.m_TweenColorNum.enabled = false;
                i.v.m_TweenColorTitle.enabled = false;
                i.v.m_spriteOverlay.gameObject.SetActive(false);
            }
        }

        // With no costs, the nothing label shows and every slot root is hidden. Otherwise all
        // roots show, including blanked ones.
        m_LabelCostItemNothing.gameObject.SetActive(costs.Count <= 0);
        foreach (var i in m_ViewCostItems.Select((v, i) => new { v, i }))
        {
            var obj = i.v.m_ObjRoot;
            if (obj != null)
            {
                obj.SetActive(costs.Count > 0);
            }
        }
    }

    protected virtual void OnDecideButton(int target,System.Collections.Generic.List<SpecialLocationActionParam> result)
    {

        // onClose is not called on this path; the event callback alone reports the decision.
        if(onEvent != null)
        {
            onEvent(target, result);
        }

        Destroy(gameObject);
    }

    void OnButton(GameObject buttonObj)
    {
        switch (buttonObj.name)
        {
            case "Button OK":
                // OK reports target -1 with no result list.
                OnDecideButton(-1,null);
                break;

            case "Button Count +":
                // The setter clamps, so presses past the limits leave the count unchanged before
                // the refresh.
                LevelUpCount += 1;
                UpdateWeaponParam();
                break;

            case "Button Count -":
                LevelUpCount -= 1;
                UpdateWeaponParam();
                break;

            case "Button Back":
            case "Button Back Arrow":
                if(onClose != null)
                {
                    onClose();
                }

                Destroy(gameObject);
                break;
        }
    }

}
