/*
 * Builds one gacha entry for the gacha screen. Setup takes the single and eleven-pull masters,
 * optional stamp data, a conversion offer and assets; it then shows or hides the pull buttons,
 * stamp detail, conversion panel and ticket count, and sizes the background. Update runs a looping
 * state machine over the head master's advertised characters: load, show the 3D model rendered
 * into a texture beside its information panel, turn it for ten seconds, play a return action, then
 * move to the next card, wrapping at the end. Setup must run before the first Update, because the
 * Load step reads the head master's card list. GetHeight sums the visible sections so the owner
 * can lay out entries.
 */
using System;
using System.Linq;
using UnityEngine;

public class UI_GachaCharaCrystal : MonoBehaviour
{
    private const float SIMPLE_WITH_LABEL_ROOT_OFFSET_Y = -190f;
    private const float SIMPLE_WITH_LABEL_BOTTOM_OFFSET_Y = -360f;
    private const float SIMPLE_BOTTOM_ROOT_OFFSET_Y = -100f;
    private const float SIMPLE_SPRITE_BOTTOM_OFFSET_Y = -270f;
    private const int BG_HEIGHT_SIMPLE_WITH_LABEL = 340;
    private const int BG_HEIGHT_SIMPLE = 250;
    private const int BG_HEIGHT_NORMAL = 895;
    private const int LABEL_HEIGHT = 80;

    private const int BG_HEIGHT_NORMAL_WITHOUT_LABEL = 815;
    private const int BG_HEIGHT_BOTTOM_WITHOUT_LABEL = 310;
    private const float BUTTON_ROOT_WITHOUT_LABEL_OFFSET_Y = -675f;
    //スタンプ表示有り時の高さ
    private const int GACHA_STAMP_HEIGHT = 200;
    /// <summary>
    /// Negated and passed to the conversion panel as its Y offset when stamp information is shown,
    /// so the panel sits below the stamp detail.
    /// </summary>
    private const int GACHA_CONVERT_OFFSET_WITH_STAMP = 250;

    //ガチャ所持数の高さ
    private const float ITEM_POSSESSION_HEIGHT = 32f;
    
    private Step step = Step.Load;
    [SerializeField]
    private UISprite m_SpriteBG;
    [SerializeField]
    private GameObject m_ButtonRoot;

    [SerializeField]
    private UI_GachaCharaInformation information;

    [SerializeField]
    private GameObject modelRoot;
    [SerializeField]
    private Camera modelCamera;

    [SerializeField]
    private UI_GachaButton buttonSingle;
    [SerializeField] private GameObject buttonSingleDisable = null;
    [SerializeField]
    private UI_GachaButton buttonEleven;
    [SerializeField]
    private GameObject m_objTapCollider = null;

    [SerializeField] UISprite m_SpriteTop = null;
    [SerializeField] UISprite m_SpriteBottom = null;
    [SerializeField] UIWidget m_SpriteBottomAnchor = null;
    [SerializeField] UI_GachaStampDetail m_StampDetail = null;
    [SerializeField] UILabel m_LabelDescription = null;
    [SerializeField] UIRect m_LabelDescriptionAnc = null;
    [SerializeField]
    private UI_GachaCharaConvert m_gachaCharaConvert = null;

    //ガチャ所持数
    [SerializeField, Header("チケット所持数")] Transform m_ItemPossessionRoot = null;
    UI_GachaItemPossession m_ItemPossession = null;

    /// <summary>
    /// Receives the master of the pressed pull button; the single and eleven buttons each pass
    /// their own.
    /// </summary>
    public Action<GachaMaster> m_OnButton = null;

    //同時表示しているガチャ
    GachaMaster m_HeadGachaMaster = null;

    /// <summary>
    /// Raised with this view when the stamp button is pressed.
    /// </summary>
    public Action<UI_GachaCharaCrystal> m_OnButtonStampDetail = null;

    /// <summary>
    /// ガチャスタンプ情報
    /// </summary>
    public GachaStampModel m_GachaStampModel { get; private set; }

    /// <summary>
    /// Inputs for Setup. Either pull master may be null, but not both, since Setup reads the
    /// description of whichever one is present.
    /// </summary>
    public class Config
    {
        public GachaMaster gm1;
        public GachaMaster gm11;
        public GachaStampModel gs;
        public AssetsModel assets;
        public ConvertTicketInfo convertTicketInfo;
        public Action reloadAction;
    }
    public void Setup(Config config)
    {
        GachaMaster gachaMaster_1 = config.gm1;
        GachaMaster gachaMaster_11 = config.gm11;
        GachaStampModel gachaStampModel = config.gs;
        AssetsModel assets = config.assets;
        ConvertTicketInfo convertTicketInfo = config.convertTicketInfo;

        // The single-pull master takes priority; its description and card ads drive the label and
        // the character rotation.
        m_HeadGachaMaster = gachaMaster_1 ?? gachaMaster_11;
        m_GachaStampModel = gachaStampModel;

        // Restarts the character rotation from the first card ad.
        dispCharaInfoId = 0;
        //バナー下のガチャ説明文があるか
        isLabelExist = !string.IsNullOrEmpty(m_HeadGachaMaster.description);

        //ラベルのdescriptionをセットする
        if(m_LabelDescription != null)
        {
            m_LabelDescription.text = m_HeadGachaMaster.description;
        }

        //offsetY設定
        float fGachaChargeOffsetY = 0;

        //スタンプ情報
        if(m_GachaStampModel != null)
        {
            m_StampDetail.gameObject.SetActive(true);
            m_StampDetail.Setup(m_GachaStampModel);
            //スタンプ情報を加味したOffset
            fGachaChargeOffsetY = -GACHA_CONVERT_OFFSET_WITH_STAMP;
        }
        else
        {
            m_StampDetail.gameObject.SetActive(false);
        }

        if (convertTicketInfo != null)
        {
            // The offset is applied before Open so the panel appears already in place: 0 without
            // stamp data, -250 with it.
            m_gachaCharaConvert.SetLocalOffsetY(fGachaChargeOffsetY);
            m_gachaCharaConvert.Open(convertTicketInfo, config.reloadAction);
        }
        else
        {
            m_gachaCharaConvert.Close();
        }

        bool isEnableGachaChara = Singleton<GlobalDataManager>.I.m_Tutorial.IsEnableGachaChara();
        // While the tutorial locks gacha, only the disabled placeholder shows, and both real
        // buttons are hidden regardless of the masters.
        buttonSingleDisable.SetActive(!isEnableGachaChara);
        buttonSingle.gameObject.SetActive(isEnableGachaChara && gachaMaster_1 != null);
        buttonEleven.gameObject.SetActive(isEnableGachaChara && gachaMaster_11 != null);

        // isActiveAndEnabled also requires active parents, so a button in an inactive hierarchy is
        // left unconfigured.
        if (buttonSingle.isActiveAndEnabled)
        {
            buttonSingle.Setup(gachaMaster_1, assets);
        }

        if (buttonEleven.isActiveAndEnabled)
        {
            buttonEleven.Setup(gachaMaster_11, assets);
        }

        // With only one pull type available, that button is centred at X = 0 instead of its
        // side-by-side position.
        if (gachaMaster_1 != null && gachaMaster_11 == null)
        {
            buttonSingle.transform.SetLocalPositionX(0);
        }

        if (gachaMaster_1 == null && gachaMaster_11 != null)
        {
            buttonEleven.transform.SetLocalPositionX(0);
        }

        // The ticket count shows the single-pull cost item, falling back to the eleven-pull one;
        // with neither, the count row is hidden.
        GachaCostItem m_gachaCostItem = gachaMaster_1 == null ? null : gachaMaster_1.costItem;
        m_gachaCostItem = m_gachaCostItem ?? (gachaMaster_11 == null ? null : gachaMaster_11.costItem);

        m_ItemPossessionRoot.gameObject.TrySetActive(m_gachaCostItem != null);
        if (m_gachaCostItem != null)
        {
            if (m_ItemPossession == null)
            {
                // Created on first need and reused by later Setup calls.
                m_ItemPossession = UI_Util.CreateUI<UI_GachaItemPossession>(m_ItemPossessionRoot, "Gacha/UI_GachaItemPossession");
            }
            m_ItemPossession.Setup(m_gachaCostItem);
        }

        // Default layout without a description label. With a label, the buttons move 100 units
        // lower and the background grows from 280 to 350.
        Vector3 pos = new Vector3(0, -670, 0);
        int height = 280;

        if (isLabelExist)
        {
            pos = new Vector3(0, -770, 0);
            height = 350;
        }

        m_ButtonRoot.transform.localPosition = pos;
        m_SpriteBG.height = height;
    }

    public void SetupSpriteBottom(bool isDisplay)
    {
        // Remembered so GetHeight adds the bottom sprite's height only while it is displayed.
        m_IsSeparated = isDisplay;

        if (m_SpriteBottom != null)
        {
            m_SpriteBottom.gameObject.SetActive(m_IsSeparated);
        }

        if (!isDisplay) { return; }

        // The bottom sprite anchors to the lowest visible section: the conversion panel if open,
        // otherwise the ticket count if shown, otherwise the background. Call this after Setup so
        // those states are current.
        Transform targetTransform = m_SpriteBG.transform;
        if (m_gachaCharaConvert.IsActive())
        {
            targetTransform = m_gachaCharaConvert.GetAnchor();
        }
        else if (m_ItemPossession != null && m_ItemPossession.isActiveAndEnabled)
        {
            targetTransform = m_ItemPossession.transform;
        }
        m_SpriteBottomAnchor.SetAnchor(targetTransform);
    }

    private void setupChara()
    {
        if (m_HeadGachaMaster == null) return;

        // The 512x512 render texture with a 24-bit depth buffer is made once and shared by the
        // model camera's output and the information panel's model view.
        if (m_RenderTextureChara == null)
        {
            m_RenderTextureChara = new RenderTexture(512, 512, 24, RenderTextureFormat.ARGB32);
            modelCamera.targetTexture = m_RenderTextureChara;
            information.modelView.mainTexture = m_RenderTextureChara;
        }

        // Only one preview character exists at a time; the previous one is destroyed before the
        // next is created.
        if (player != null)
        {
            GameObject.Destroy(player.gameObject);
            player = null;
        }

        SetupCharaInfo(dispCharaInfoId);
    }

    private void SetupCharaInfo(int id)
    {
        // An index past the card list falls back to the simple layout with no model. With no card
        // ads at all, every index does.
        if (id >= m_HeadGachaMaster.cardAds.Count)
        {
            information.SetupSimple();
            return;
        }

        GachaMaster.CardAd card = m_HeadGachaMaster.cardAds[id];
        player = Singleton<CharacterManager>.I.PopGachaPreviewPlayer(card.card);
        if (player != null)
        {
            playerWeaponType = (int)card.WeaponType();
            // The camera position table is indexed by weapon type minus one, so weapon type 1 uses
            // the first entry.
            modelCamera.transform.localPosition = DataTableList.GachaCharaCameraPosTable[playerWeaponType - 1];
            player.dispCamera = modelCamera;

            player.transform.parent = modelRoot.transform;
            player.transform.localScale = Vector3.one * 100f;
            player.transform.localPosition = Vector3.forward;
            // Starts facing 135 degrees; the Idle step then raises TargetRotate toward 225
            // degrees.
            player.TargetRotate = player.transform.localRotation = Quaternion.Euler(0f, 135f, 0f);

            player.HideWeapon();
            var action = player.unit.GetChangeAppearActionName(0, CardModel.Param.JobStyleScene.Gacha);
            var state = player.PlayActionPath(action, Character.ActingActionMode.Normal, false, null, true);
            // The callback is attached before the first motion is applied, so it is in place when
            // the appear action ends. It rechecks player because the character may have been
            // destroyed by then.
            state.onCompleteAction = () =>
            {
                if (player != null)
                {
                    if (IsPlayVoice)
                    {
                        player.PlayVoice(card.cId, SoundManager.VoiceType.Appear);
                    }
                    player.SetShadowRootVisible(false, true);
                }
            };
            state.ApplyFirstMotion();
        }

        information.Setup(card);
    }
    private void CloseCharaInfo(Action onComplete)
    {
        // onComplete is wrapped so a null callback is allowed.
        information.Close(() =>
        {
            if (onComplete != null) onComplete();
        });
    }

    /// <summary>
    /// フレーム更新
    /// </summary>
    private void Update()
    {
        // Load hides the panel and requests the current card, and Loading waits for that callback
        // to set Start. Start builds the character and preloads the next card, Open resets the
        // timer, and Idle turns the model for ten seconds. Close waits for the return action to
        // set Load again.
        switch (step)
        {
            case Step.Load:
                information.Hide();
                step = Step.Loading;
                // With no card at this index nothing needs loading, so the machine goes straight
                // to Start and SetupCharaInfo shows the simple layout.
                if (m_HeadGachaMaster.cardAds.Count > dispCharaInfoId)
                {
                    Singleton<CharacterManager>.I.RequestLoadGachaChara(m_HeadGachaMaster.cardAds[dispCharaInfoId], (assets) =>
                    {
                        step = Step.Start;
                    });
                }
                else
                {
                    step = Step.Start;
                }
                break;
            case Step.Loading:
                break;
            case Step.Start:
                setupChara();
                // Requests the next card ahead of time so its load can finish during this card's
                // display; the last card does not request the first.
                if (dispCharaInfoId < m_HeadGachaMaster.cardAds.Count - 1)
                {
                    Singleton<CharacterManager>.I.RequestLoadGachaChara(m_HeadGachaMaster.cardAds[dispCharaInfoId + 1], (assets) =>
                    {

                    });
                }
                step = Step.Open;
                break;
            case Step.Open:
                step = Step.Idle;
                timer = 0f;
                break;
            case Step.Idle:

                if (timer > 10f)
                {
                    step = Step.Close;

                    if (null != player)
                    {
                        var action = player.unit.GetChangeReturnActionName(0, CardModel.Param.JobStyleScene.Gacha);
                        var state = player.PlayActionPath(action, Character.ActingActionMode.Normal, false, null, true);
                        // On completion the index advances and wraps, so with three card ads it
                        // goes 0, 1, 2, 0; the character is destroyed before Load begins again.
                        state.onCompleteAction = () =>
                        {
                            step = Step.Load;
                            dispCharaInfoId += 1;
                            if (dispCharaInfoId >= m_HeadGachaMaster.cardAds.Count)
                                dispCharaInfoId = 0;

                            if (player != null)
                            {
                                GameObject.Destroy(player.gameObject);
                                player = null;
                            }
                        };
                        CloseCharaInfo(() =>
                        {
                        });
                    }
                }
                else
                {
                    if (player != null)
                    {
                        // Turns the model linearly over the ten seconds; at timer 5 the yaw is 135
                        // + 0.5 × 90 = 180 degrees.
                        player.TargetRotate = Quaternion.Euler(0f, 135f + (timer / 10f) * 90f, 0f);
                    }
                }

                // The timer advances after the check, so the switch to Close happens on the first
                // frame on which the accumulated time already exceeds 10.
                timer += Singleton<TimeManager>.I.DeltaTime3D;
                break;
            case Step.Close:
                break;
        }
    }

    /// <summary>
    /// 表示を閉じる
    /// </summary>
    public void Close()
    {
        // Removes only the preview character; the step and card index are left as they are.
        if (player != null)
        {
            UnityEngine.GameObject.Destroy(player.gameObject);
            player = null;
        }
    }

    /// <summary>
    /// ボタン発火
    /// </summary>
    /// <param name="buttonObj">操作されたボタン</param>
    protected void OnButton(GameObject buttonObj)
    {
        // The tutorial lock is checked before any button name, so while locked, every button only
        // shows the locked message.
        if (!Singleton<GlobalDataManager>.I.m_Tutorial.IsEnableGachaChara())
        {
            Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, Singleton<MessageManager>.I.GetMessage(Message.Common_msg.MENU_WARN_LOCKED), null, false);
            return;
        }

        switch (buttonObj.name)
        {
            case "Gacha Stamp Button":
                Util.SafeInvoke(m_OnButtonStampDetail, this);
                break;
            case "Gacha Single Button":
                // The as cast yields null if the button's master is not a GachaMaster.
                Util.SafeInvoke(m_OnButton, buttonSingle.Master as GachaMaster);
                break;
            case "Gacha Eleven Button":
                Util.SafeInvoke(m_OnButton, buttonEleven.Master as GachaMaster);
                break;
        }
    }

    /// <summary>
    /// チャージ情報の表示モード変更クリックイベント
    /// </summary>
    /// <param name="buttonObj"></param>
    private void OnClickModeChange(GameObject buttonObj)
    {
        if (information != null) information.ChangeDispMode();
    }

    /// <summary>
    /// 指を作成
    /// </summary>
    public void CreateFinger()
    {
        // The finger prefab is parented to the single-pull button with unit scale and zero offset
        // so it sits on that button.
        GameObject obj = GameObject.Instantiate(Resources.Load("UI/Prefabs/UI_Finger")) as GameObject;
        obj.transform.parent = buttonSingle.transform;
        obj.transform.localScale = Vector3.one;
        obj.transform.localPosition = Vector3.zero;
    }

    public float GetHeight()
    {
        // Sums the section heights. For example, with a label (895), a bottom sprite 90 high
        // shown, stamp data (200), a 120-high conversion panel and the ticket count (32), the
        // result is 895 + 90 + 200 + 120 + 32 = 1337.
        float buttonRootY = 0;
        if(isLabelExist)
        {
            buttonRootY = BG_HEIGHT_NORMAL;
        }
        else
        {
            buttonRootY = BG_HEIGHT_NORMAL_WITHOUT_LABEL;
        }

        if (m_IsSeparated)
        {
            buttonRootY += m_SpriteBottom.height;
        }

        //スタンプ表示ありの時
        if(m_GachaStampModel != null)
        {
            buttonRootY += GACHA_STAMP_HEIGHT;
        }

        buttonRootY += m_gachaCharaConvert.GetHeight();

        // activeSelf is tested, so the row counts even when a parent is inactive.
        if (m_ItemPossessionRoot.gameObject.activeSelf) buttonRootY += ITEM_POSSESSION_HEIGHT;

        return buttonRootY;
    }

    private bool isLabelExist = false;
    private bool m_IsSeparated = false;
    private RenderTexture m_RenderTextureChara;
    private float timer;
    /// <summary>
    /// Index into the head master's card ads of the character shown now; Setup resets it and Update
    /// wraps it.
    /// </summary>
    private int dispCharaInfoId;
    private int playerWeaponType;
    private enum Step
    {
        Load,
        Loading,
        Start,
        Open,
        Idle,
        Close,
    }

    private Player player;

    /// <summary>
    /// When set, each character plays its appear voice once its appear action completes.
    /// </summary>
    public bool IsPlayVoice;
}
