/*
 * Drives the soul board screen for one unit and its four-slot enhance board view, both drawn in
 * one 3D scene under a single camera. Open scales the screen in and batch-loads assets. Once they
 * arrive, a skill tree request fills m_Skills and the player's cards, and one gem item and label
 * are built per skill and linked to a parent gem or the centre. OpenExBoard runs twice: first it
 * requests the board and builds slot gems, then it calls itself to swap panels. Learn requests
 * write results back into GlobalDataManager's player data, and cutscenes chain iTween callbacks by
 * method name, sharing isPlayingLimitBreak and m_TargetSlot.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using App.Network;

/// <summary>
/// Switches between the soul board and the enhance board by toggling which of m_ItemList and
/// m_ExBoardList is active. Update, the label helpers and OnPinch all test
/// m_ItemList.isActiveAndEnabled to pick which item and label lists they act on.
/// </summary>
public class UI_UnitEnhanceTree : MonoBehaviour
{
    /// <summary>
    /// Cast directly from the server's integer in RequestSkillTreeList. Only Release and Tutorial
    /// let IsOpenExBoard return true. Tutorial also triggers the opening logo after load and adds a
    /// fourth page to the first-visit talk.
    /// </summary>
    private enum ExBoardState
    {
        NotRelease, // 未解放
        Incompatible, // 非対応
        NotCondition, // 解放条件を満たしていない
        Release, // 解放済
        Tutorial, // 解放チュートリアル
    }

    public readonly static Color stockStringColor = new Color(0.41960785f, 0.33333334f, 0.20392157f, 1f);

    /// <summary>
    /// Set by Create and cleared in OnDestroy, so it refers to the most recently created screen. A
    /// second Create overwrites it without touching the first object.
    /// </summary>
    public static UI_UnitEnhanceTree m_instance = null;

    [SerializeField]
    Camera m_2DCamera;
    [SerializeField]
    Camera m_CharaCamera;
    [SerializeField]
    UIPanel m_ItemList;
    [SerializeField]
    UIPanel m_ExBoardList;
    [SerializeField]
    Camera m_Camera;
    [SerializeField]
    UISprite m_SpriteCenter;
    [SerializeField]
    UISprite m_SpriteExCenter;

    [HideInInspector]
    public UnitModel.Param                         m_Unit                     = new UnitModel.Param();
    public System.Action                           m_OnClose;
    /// <summary>
    /// Holds the soul board gems in server order, skipping null skills and unlearned skills of
    /// excluded cards. Element 0 is the target the tutorial finger points at, so the order matters.
    /// </summary>
    public List<UI_UnitEnhanceTreeItem>            m_UnitEnhanceTreeItems     = new List<UI_UnitEnhanceTreeItem>();
    private List<UI_UnitEnhanceTreeItemLabel>      m_UnitEnhanceTreeItemLabels = new List<UI_UnitEnhanceTreeItemLabel>();
    public GameObject                              m_StartItem;
    public UI_UnitEnhanceTreeMenu                  m_Menu;
    public UIScrollView                            m_uiScrollView;
    public UIPanel                                 m_uiScrollViewPanel;
    public GameObject                              labelRoot;
    public GameObject                              exboardLabelRoot;
    /// <summary>
    /// Overwritten wholesale by each skill tree or learn response. Items built from it keep their
    /// own skill references; only a new Open rebuilds them.
    /// </summary>
    public List<SkillTreeListModel.Skill>          m_Skills                   = new List<SkillTreeListModel.Skill>();
    public DeckUserCardDetailModel.CardDetail      m_CardDetail               = new DeckUserCardDetailModel.CardDetail();
    public List<SkillTreeListModel.ExceedCost>     m_ExceedCosts              = new List<SkillTreeListModel.ExceedCost>();
    [HideInInspector]
    public List<SkillTreeListModel.ExceedAddParam> m_ExceedAddParams          = new List<SkillTreeListModel.ExceedAddParam>();
    private UI_SimpleTalk                          m_SimpleTalk;
    private UI_Finger                              m_Finger;
    private float                                  timer;

    [SerializeField]
    LimitBreakGem[]                                limitBreakGems;
    [SerializeField]
    List<Texture2D>                                bgTextures;

    /// <summary>
    /// These four values are copied from the skill tree response and are read by code outside this
    /// class; they are not used for drawing here.
    /// </summary>
    public bool                                    m_isAllSkillsOpen = false;
    public bool                                    m_canUseAllSkillOpenItem = false;
    public int                                     m_allSkillOpenItemId = 0;
    public string                                  m_allSkillOpenItemHelpUrl = null;
    public GameObject                              root3d;

    //// 以下エンハンススキル
    // エンハンススキル情報
    public ExBoardTreeListModel.Board              m_ExBoard    = new ExBoardTreeListModel.Board();
    /// <summary>
    /// One entry per slot, 0 to 3, each taken from element 0 of that slot's slotOpenItem array in
    /// the board response. OnExBoardEdit passes the entry to the release dialog when a locked slot
    /// is tapped.
    /// </summary>
    public ExBoardTreeListModel.SlotOpenItem[]     m_ReleseExBoardItems = new ExBoardTreeListModel.SlotOpenItem[4];

    [SerializeField]
    private List<UITexture>                        m_TextureExBGs = new List<UITexture> ();
    [SerializeField]
    private List<UITexture>                        m_TextureExBoards = new List<UITexture> ();    // エンハンスボードの画像
    [SerializeField]
    private List<UITexture>                        m_TextureSelects = new List<UITexture>();
    [SerializeField]
    private List<GameObject>                       m_ExBoardEffectParents = new List<GameObject>();
    [SerializeField]
    private List<GameObject>                       m_ExBoardModelParents = new List<GameObject>();

    public List<UI_UnitEnhanceTreeItem>            m_ExBoardEnhanceTreeItems = new List<UI_UnitEnhanceTreeItem>();
    public List<UI_UnitEnhanceTreeItemLabel>       m_ExBoardEnhanceTreeItemLabels = new List<UI_UnitEnhanceTreeItemLabel>();

    /// <summary>
    /// Splits OpenExBoard into two phases: false means the board must still be requested and built,
    /// true means the next call only switches the view. ReloadExBoard resets it to force a rebuild.
    /// </summary>
    private bool                                   m_IsRequestExBoard = false;         // エンハンスボード情報をリクエストしたか
    private bool                                   m_canGetRainbowTicket;              // レインボープレミアムチケットの受取可否
    private ExBoardState                           m_ExBoardState;
    public bool CanGetRainbowTicket { get { return m_canGetRainbowTicket; } }
    public bool CanLvMaxWithoutAwake { get; private set; }                             // 気力を上げることなくLvMAXにできるか
    /// <summary>
    /// Gates the one-time setup of the background and select textures and the three opening
    /// effects. It is cleared at the end of the first view switch, so a later ReloadExBoard reuses
    /// what already exists.
    /// </summary>
    private bool _isFirstVisitExBoard = true;

    // ExBoardエフェクト
    private List<string> m_Paths = new List<string>();
    /// <summary>
    /// Indexed by ExBoardEffect values, and slot i is created from m_ExBoardEffectIds[i]. Its size
    /// of 9 matches both the id table and ExBoardEffect.Max.
    /// </summary>
    private EffectController[] m_ExBoardEffect = new EffectController[9];
    /// <summary>
    /// One entry per board slot. Each holds the start or loop effect whose id comes from the
    /// equipped board's own fragment data, not from m_ExBoardEffectIds.
    /// </summary>
    private EffectController[] m_ExBoardMaxLvEffect = new EffectController[4];

    /// <summary>
    /// Position in this table must follow the ExBoardEffect order, because an enum value is used as
    /// the index into both this table and m_ExBoardEffect.
    /// </summary>
    private int[]               m_ExBoardEffectIds = new int[] { 
        5602,
        5604,
        5605,
        5607,
        5608,
        5610,
        5616,
        12337,
        12338,
    };

    /// <summary>
    /// Width of a single-slot board texture. A Size 2 board uses 1024, exactly two slots wide, in
    /// SetExBoardTexture.
    /// </summary>
    const int BOARDWIDTH = 512;
    /// <summary>
    /// Camera local z limits: -300 is the nearest pinch position and -1850 the farthest. Update
    /// uses -300 with -1400 to scale labels, and the multi-rank limit break pulls back to -1850.
    /// </summary>
    const float TEST_ZOOM_MAX_Z = -300f;
    const float TEST_ZOOM_MIN_Z = -1850f;
    const float EXBOARD_ZOOM_MIN_Z = -1850f;
    /// <summary>
    /// The camera1 tween lerps the field of view from 60 down to 16 as its value goes from 0 to 1.
    /// Partial ranges such as 0 to 0.5 stop midway.
    /// </summary>
    const float MAX_FOV = 60f;
    const float MIN_FOV = 16f;
    const float limitBreakZoomOutStartFov = 16f;
    /// <summary>
    /// Bullets fired per newly opened limit-break rank. PlayLimitBreakScene multiplies the rank
    /// count by this to know when the last bullet has landed.
    /// </summary>
    const int BULLET_EFFECT_NUM = 5;

    /// <summary>
    /// Spawns the screen prefab under parent at zero scale and 1500 units below centre, so nothing
    /// shows until Open tweens it to full size. It stores the component in m_instance and returns
    /// it.
    /// </summary>
    public static UI_UnitEnhanceTree Create(Transform parent)
    {
        GameObject obj = Instantiate(Resources.Load("UI/Prefabs/SoulBoard/UI_SoulBoard")) as GameObject;
        obj.transform.parent = parent;
        obj.transform.localScale = Vector3.zero;
        obj.transform.localPosition = new Vector3(0f, -1500f, 0f); //entranceBaseが隠れるように下げておく。表示する瞬間は中央に持ってくる。

        return m_instance = obj.GetComponent<UI_UnitEnhanceTree>();
    }

    /// <summary>
    /// Subscribes OnPinch to the static Gesture event; OnDestroy must remove it, or the static
    /// event would keep a reference to this component after it is destroyed.
    /// </summary>
    private void Awake()
    {
        Gesture.onPinchE += OnPinch;

        // The bound is the id table length, which equals the effect array size, so every effect
        // slot starts out null.
        for (int i = 0; i < m_ExBoardEffectIds.Length; i++)
        {
            m_ExBoardEffect[i] = null;
        }
        // Counter-scales the 3D root by the UI height ratio, so a ratio of 2 gives the root a
        // scale of 0.5 and 3D content keeps its size relative to the UI.
        root3d.transform.localScale = Vector3.one / Singleton<UIManager>.I.DefaultPerActiveHeightRatio;
    }

    /// <summary>
    /// Tears down everything this screen spawned outside its own hierarchy or through managers.
    /// This includes the menu under the 2D camera, every gem and label, and every enhance board
    /// effect, which must go through EffectManager.Destroy rather than plain Destroy.
    /// </summary>
    private void OnDestroy()
    {
        Gesture.onPinchE -= OnPinch;
        if (m_Menu != null)
        {
            GameObject.Destroy(m_Menu.gameObject);
            m_Menu = null;
        }
        foreach (var item in m_UnitEnhanceTreeItems)
        {
            GameObject.Destroy(item.gameObject);
        }
        m_UnitEnhanceTreeItems.Clear();
        foreach (var item in m_UnitEnhanceTreeItemLabels)
        {
            GameObject.Destroy(item.gameObject);
        }
        m_UnitEnhanceTreeItemLabels.Clear();

        foreach (var item in m_ExBoardEnhanceTreeItems)
        {
            GameObject.Destroy(item.gameObject);
        }
        m_ExBoardEnhanceTreeItems.Clear();
        foreach (var item in m_ExBoardEnhanceTreeItemLabels)
        {
            GameObject.Destroy(item.gameObject);
        }
        m_ExBoardEnhanceTreeItemLabels.Clear();
        
        // エフェクト破棄
        for (int i = 0; i < m_ExBoardEffectIds.Length; i++)
        {
            if (m_ExBoardEffect[i] != null)
            {
                Singleton<EffectManager>.I.Destroy(m_ExBoardEffect[i], true);
            }
            m_ExBoardEffect[i] = null;
        }
        for (int i = 0; i < m_ExBoardMaxLvEffect.Length; i++)
        {
            if (m_ExBoardMaxLvEffect[i] != null)
            {
                Singleton<EffectManager>.I.Destroy(m_ExBoardMaxLvEffect[i], true);
            }
            m_ExBoardMaxLvEffect[i] = null;
        }

        DestroySimpleTalk();
        DestroyFinger();

        // ExBoard BGMをexb_bgmから元のBGMに戻す
        if (Singleton<SoundManager>.IsValid())
        {
            if (Singleton<SoundManager>.I.m_LastBgm == SoundManager.BGM.exb_bgm.ToString())
            {
                Singleton<SoundManager>.I.Play(Singleton<SoundManager>.I.m_PrevBgm, isLoop: false, onPlay: null);
            }
        }

        if (Singleton<ResourceManager>.IsValid())
        {
            // Releases every asset that LoadAsyncRequest loaded with this component as owner,
            // including the effect paths accumulated in m_Paths.
            Singleton<ResourceManager>.I.Unload(this);
        }

        m_instance = null;
    }

    /// <summary>
    /// Starts the screen for unit. It creates the hidden menu, starts the scale-in tweens and
    /// queues one batch load. The gems are only built after that load and the skill tree request
    /// both succeed. The limit-break gems are set up at once from the passed unit's exceed count.
    /// </summary>
    public void Open(Player chara, UnitModel.Param unit)
    {
        // Scrolling stays off until the gem items exist; the skill tree callback turns it back on.
        m_uiScrollView.enabled = false;

        // The menu is parented to the 2D camera, not to this object, which is why OnDestroy
        // destroys it explicitly.
        m_Menu  = UI_UnitEnhanceTreeMenu.Create (m_2DCamera.transform);
        m_Menu .gameObject.SetActive (false);

        m_IsRequestExBoard = false;
        m_Unit = unit;

        iTween.ScaleTo(gameObject, iTween.Hash("scale", Vector3.one, "time", 0.5f));

        m_ItemList.transform.localScale = Vector3.zero;
        iTween.ScaleTo(m_ItemList.gameObject, iTween.Hash("scale", Vector3.one, "time", 0.5f));

        // The enhance board list is given its base scale of 1.8 now, even while inactive, so its
        // gems sized at exboardGemScale come out near unit size.
        m_ExBoardList.transform.localScale = Vector3.one * exboardBaseScale;

        //まとめてロード
        List<string> paths = new List<string>();
        paths.Add(AssetModel.SoulBoard.GetAssetPath("AgiGem_v2"));
        paths.Add(AssetModel.SoulBoard.GetAssetPath("AtkGem_v2"));
        paths.Add(AssetModel.SoulBoard.GetAssetPath("ComboGem_v2"));
        paths.Add(AssetModel.SoulBoard.GetAssetPath("DefGem_v2"));
        paths.Add(AssetModel.SoulBoard.GetAssetPath("gem"));
        paths.Add(AssetModel.SoulBoard.GetAssetPath("HitGem_v2"));
        paths.Add(AssetModel.SoulBoard.GetAssetPath("HPGem_v2"));
        paths.Add(AssetModel.SoulBoard.GetAssetPath("LimitBreakBullet"));
        paths.Add(AssetModel.SoulBoard.GetAssetPath("LimitBreakBurst"));
        paths.Add(AssetModel.SoulBoard.GetAssetPath("LimitBreakGem"));
        paths.Add(AssetModel.SoulBoard.GetAssetPath("SkillGem_v2"));
        paths.Add(AssetModel.SoulBoard.GetAssetPath("SPGem_v2"));
        paths.Add(AssetModel.SoulBoard.GetAssetPath("StartGem"));
        paths.Add(SoundManager.GetAssetVoicePath(m_Unit.Card.cardId, SoundManager.VoiceType.Compose));

        // エンハンスボードで起動
        if (GlobalDataManager.I.m_Player.info.IsOpenExBoard)
        {
            m_Paths.Clear();
            for (int i = 0; i < m_ExBoardEffectIds.Length; i++)
            {
                m_Paths.Add(AssetModel.Effect.GetAssetPath(m_ExBoardEffectIds[i]));
            }
            m_Paths.Add(ExBoardModel.GetExSoulBoardBgPath());
            m_Paths.Add(ExBoardModel.GetExSSoulBoardLockPath());
            m_Paths.Add(ExBoardModel.GetExSoulBoardSelectPath());
            m_Paths.Add(AssetModel.SoulBoard.GetAssetPath("exb_rune"));
            paths.AddRange(m_Paths);
        }

        LoadResources(paths, chara, unit);

        timer = 0f;

        UpdateLimitBreakGems();
    }

    /// <summary>
    /// Enlarges each background circle by baseScale and gives all of them one texture chosen by the
    /// card's evolve step. Steps past the end of the list use the last texture: with 3 textures,
    /// step 5 picks index 2 and step 1 picks index 1. The scaling multiplies, so this must run once
    /// per load.
    /// </summary>
    private void SetupBGCircles (CardModel.Param card)
    {
        foreach (var circle in bgCircles)
        {
            circle.transform.localScale *= baseScale;
        }
        if (bgTextures != null)
        {
            int textureCount = bgTextures.Count();
            Texture2D tex = card.evolveStep >= textureCount ? bgTextures[textureCount - 1] : bgTextures[(int)card.evolveStep];
            foreach (var circle in bgCircles)
            {
                circle.mainTexture = tex;
            }
        }
    }

    /// <summary>
    /// Requests the batch with this as owner. On an error the Yes answer re-runs the whole load
    /// with the same paths and No leaves for the Fatal scene. On success it builds the start gem
    /// and scales the limit-break gems and circles, then requests the skill tree before any skill
    /// gem is created.
    /// </summary>
    private void LoadResources(List<string> paths, Player chara, UnitModel.Param unit)
    {
        Singleton<ResourceManager>.I.LoadAsyncRequest(paths, this, asset =>
        {
            if (asset.Error != App.Network.Error.None)
            {
                Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, asset.Error, (result) =>
                {
                    if (result == Dialog.Result.Yes)
                    {
                        LoadResources(paths, chara, unit);
                    }
                    else
                    {
                        SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
                    }
                });
            }
            else
            {
                // The start gem asset is already cached by the batch load, so a synchronous Load
                // is enough here.
                m_StartItem = Instantiate(Singleton<ResourceManager>.I.Load(AssetModel.SoulBoard.GetAssetPath("StartGem"))) as GameObject;
                m_StartItem.transform.parent = m_ItemList.transform;
                m_StartItem.transform.localScale = Vector3.zero;
                m_StartItem.transform.localPosition = Vector3.zero;

                iTween.ScaleTo(m_StartItem, iTween.Hash("scale", Vector3.one, "time", 0.5f, "easetype", iTween.EaseType.easeOutBack));

                foreach (var item in limitBreakGems)
                {
                    // Positions are multiplied, not set, so the 1.333 factor applies once per
                    // successful load.
                    item.transform.localPosition *= baseScale;
                }

                SetupBGCircles(unit.Card);

                //ソウルボード情報をロード
                SkillTreeListSendParam sendParam = new SkillTreeListSendParam();
                sendParam.ucId = m_Unit.ucId;
                RequestSkillTreeList(sendParam, () =>
                {
                    // A Unity object destroyed while the request was pending compares equal to
                    // null, so this stops the callback from building into a closed screen.
                    if (m_ItemList == null)
                    {
                        return;
                    }
                    m_Menu .gameObject.SetActive (true);
                    m_Menu .Open (this, chara, unit);
                    for (int i = 0; i < m_Skills.Count; i++)
                    {
                        SkillTreeListModel.Skill skill = m_Skills[i];
                        if (skill == null)
                        {
                            continue;
                        }
                        // For excluded cards only unlearned skills (learnStatus 0) are hidden;
                        // learned ones are still shown.
                        if (skill.learnStatus == 0 && m_Unit.Card.excludeFlag != 0)
                        {
                            //対象外カードはSkill画面に表示しない
                            continue;
                        }

                        GameObject obj = Instantiate(Resources.Load("UI/Prefabs/SoulBoard/UI_UnitEnhanceTreeItem")) as GameObject;
                        obj.transform.parent = m_ItemList.transform;
                        obj.transform.localScale = Vector3.zero;
                        // Layout scale is 0.9 × 1.333 ≈ 1.2, so a skill at pos (100, 0, 0) sits
                        // about 120 units from the centre gem.
                        obj.transform.localPosition = skill.pos * (0.9f * baseScale); // 核との位置関係

                        UI_UnitEnhanceTreeItem temp = obj.GetComponent<UI_UnitEnhanceTreeItem>();
                        temp.m_ParentTree = this;
                        // Tapping a gem calls FocusPosition with the gem's world position and
                        // opens the menu's detail panel for that item.
                        temp.m_OnClick = (item) =>
                        {
                            FocusPosition(item.transform.position);
                            m_Menu.OpenDetail(item);
                        };
                        // Slot -1 marks a soul board gem; enhance board gems are set up with their
                        // slot number 0 to 3, which GetExboradAllItems and RemoveExBoardGem filter
                        // on.
                        temp.Setup(skill, m_Camera, -1);

                        m_UnitEnhanceTreeItems.Add(temp);

                        //Label
                        UI_UnitEnhanceTreeItemLabel label = ((GameObject)Instantiate(Resources.Load("UI/Prefabs/SoulBoard/UI_UnitEnhanceTreeItemLabel"))).GetComponent<UI_UnitEnhanceTreeItemLabel>();
                        label.transform.parent = labelRoot.transform;
                        label.transform.localPosition = Vector3.zero;
                        label.transform.localScale = Vector3.one;
                        temp.m_Label = label;
                        label.parentCamera = m_2DCamera;
                        label.parent = temp;
                        label.text.text = skill.effectTypeName;
                        m_UnitEnhanceTreeItemLabels.Add(label);
                    }

                    // j counts only gems that are actually animated, giving a 0.01 s stagger: the
                    // 50th gem starts 0.49 s after the first.
                    int j = 0;
                    for (int i = 0; i < m_UnitEnhanceTreeItems.Count; i++)
                    {
                        UI_UnitEnhanceTreeItem item = m_UnitEnhanceTreeItems[i];
                        if (item == null)
                        {
                            continue;
                        }

                        // prevNo 0 draws the link line to the centre sprite, and a positive value
                        // links to the gem whose no matches. If that parent was skipped above, or
                        // prevNo is negative, the gem gets no link.
                        if (item.m_Skill.prevNo == 0)
                        {
                            item.SetPrevPoint(m_SpriteCenter.transform); // 中央の核
                        }
                        else if (item.m_Skill.prevNo > 0)
                        {
                            UI_UnitEnhanceTreeItem parentItem = m_UnitEnhanceTreeItems.Find(o => o.m_Skill.no == item.m_Skill.prevNo);
                            if (parentItem != null)
                            {
                                item.SetPrevItem(parentItem);
                            }
                        }

                        // Gem and line start collapsed, and the OnCompleteAppear message is sent
                        // to the gem when its scale tween ends, which lets the gem grow its own
                        // line.
                        item.transform.localScale = Vector3.zero;
                        item.m_SimpleLine.transform.localScale = new Vector3(1f, 0f, 1f);

                        iTween.ScaleTo(item.gameObject, iTween.Hash("scale", Vector3.one, "time", 0.2f, "delay", j * 0.01f, "oncomplete", "OnCompleteAppear"));
                        j++;
                    }

                    m_uiScrollView.enabled = true;

                    TutorialEnhance();

                    // The opening logo plays only outside the general tutorial, when the player
                    // has the enhance board, the logo has not been recorded as seen, and the
                    // server reports the Tutorial state.
                    if (!Singleton<GlobalDataManager>.I.m_Tutorial.IsTutorial() && GlobalDataManager.I.m_Player.info.IsOpenExBoard && !GlobalDataManager.I.m_CommonSaveData.read.IsTutorial ("exboard_open_logo") && m_ExBoardState == ExBoardState.Tutorial) //チュートリアル中は開かない
                    {
                        // The caller's unit object receives the card and weapon refreshed by the
                        // skill tree response before being passed to the logo.
                        unit.Card = m_Unit.Card;
                        unit.Weapon = m_Unit.Weapon;
                        // The enhance board button stays hidden until the logo finishes and calls
                        // AppearExBoardButton.
                        m_Menu.OffExBoardButton ();
                        var open = ((GameObject)Instantiate (Resources.Load ("UI/Prefabs/UI_ExSoulBoardOpen"))) as GameObject;
                        open.transform.parent = Singleton<UIManager>.I.SystemGUIParent.transform;
                        open.transform.localPosition = Vector3.zero;
                        open.transform.localScale = Vector3.one;
                        open.transform.localRotation = Quaternion.identity;
                        UI_ExSoulBoardOpen tex = open.GetComponent<UI_ExSoulBoardOpen> ();
                        UIKeyBinding backButton = m_Menu.m_ButtonBack.GetComponent<UIKeyBinding>();
                        if(backButton != null)
                        {
                            // 会話中は戻るキーを無効にする
                            backButton.enabled = false;
                        }
                        // When the logo ends it is destroyed, the button returns, the
                        // exboard_open_logo flag is saved so the logo never repeats, and the back
                        // key is enabled again.
                        tex.Open (unit, () => {
                            // 終わったらGameObject破棄してUI復活させる
                            Destroy (open);
                            m_Menu.AppearExBoardButton ();
                            GlobalDataManager.I.m_CommonSaveData.read.SetTutorial ("exboard_open_logo");
                            if(backButton != null)
                            {
                                // 会話終了で戻るキーを有効にする
                                backButton.enabled = true;
                            }
                        });
                    }

                }); 
            }
        }, true, false, true);
    }

    /// <summary>
    /// Only one talk exists at a time: any earlier one is destroyed before the new one is parented
    /// and stored in m_SimpleTalk.
    /// </summary>
    private UI_SimpleTalk CreateSimpleTalk(GameObject parent)
    {
        DestroySimpleTalk();

        GameObject obj = Instantiate(Resources.Load("UI/Prefabs/UI_SimpleTalk")) as GameObject;
        obj.transform.parent = parent.transform;
        obj.transform.localScale = Vector3.one;
        m_SimpleTalk = obj.GetComponent<UI_SimpleTalk>();

        return m_SimpleTalk;
    }

    private void DestroySimpleTalk()
    {
        if (m_SimpleTalk != null)
        {
            GameObject.Destroy(m_SimpleTalk.gameObject);
            m_SimpleTalk = null;
        }
    }

    /// <summary>
    /// Same single-instance rule as the talk: the old finger is destroyed first, and the new one is
    /// centred under parent.
    /// </summary>
    private UI_Finger CreateFinger(GameObject parent)
    {
        DestroyFinger();

        GameObject obj = Instantiate(Resources.Load("UI/Prefabs/UI_Finger")) as GameObject;
        obj.transform.parent = parent.transform;
        obj.transform.localScale = Vector3.one;
        obj.transform.localPosition = Vector3.zero;
        m_Finger = obj.GetComponent<UI_Finger>();

        return m_Finger;
    }

    private void DestroyFinger()
    {
        if (m_Finger != null)
        {
            GameObject.Destroy(m_Finger.gameObject);
            m_Finger = null;
        }
    }

    ///////////////////////////////////////////////////////////////////////////
    // ソウルボードチュートリアル
    ///////////////////////////////////////////////////////////////////////////

    public void TutorialEnhance()
    {
        if (Singleton<GlobalDataManager>.I.m_Tutorial.IsUnitEnahnaceTutorial())
        {
            System.Action CreateFingerProc = () =>
            {
                // The finger is only created when at least one gem exists, since element 0 is its
                // target.
                if (m_UnitEnhanceTreeItems.Count > 0)
                {
                    var finger = CreateFinger(Singleton<UIManager>.I.UIParent);
                    finger.m_ConstTarget = m_UnitEnhanceTreeItems[0].gameObject;
                    finger.gameObject.layer = LayerMask.NameToLayer("WCAT_UI");
                    finger.m_MyCamera = m_Menu.m_Camera2D;
                }
            };
            
            
            // When the soul_board flag is already saved, the talk is skipped and the finger
            // appears at once.
            if (!Singleton<GlobalDataManager>.I.m_CommonSaveData.read.IsTutorial("soul_board")) //一回見ていたら飛ばす
            {
                var simpleTalk = CreateSimpleTalk(Singleton<UIManager>.I.SystemGUIParent);

                UI_SimpleTalk.OpenInfo info = new UI_SimpleTalk.OpenInfo();
                UI_SimpleTalk.PageInfo page0 = new UI_SimpleTalk.PageInfo();
                page0.m_Body = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.TUTO_TALK_SOUL_ENHANCE_1);
                page0.SetCharacter(10400010);
                info.m_PageInfos.Add(page0);
                UI_SimpleTalk.PageInfo page1 = new UI_SimpleTalk.PageInfo();
                page1.m_Body = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.TUTO_TALK_SOUL_ENHANCE_2);
                page1.SetCharacter(10400010);
                info.m_PageInfos.Add(page1);

                simpleTalk.Open(info, () =>
                {
                    // Finishing the intro talk records soul_board_intro, then destroys the talk
                    // before showing the finger.
                    Singleton<GlobalDataManager>.I.m_CommonSaveData.read.SetTutorial("soul_board_intro");

                    DestroySimpleTalk();

                    CreateFingerProc();
                });
            }
            else
            {
                CreateFingerProc();
            }
        }

        if (Singleton<GlobalDataManager>.I.m_Tutorial.IsUnitEnahnaceTutorialEnd())
        {
            var finger = CreateFinger(m_Menu.m_ButtonBack);
            var backButtonWidget = m_Menu.m_ButtonBack.GetComponent<UIWidget>();
            if(backButtonWidget != null)
            {
                // One depth above the back button so the finger draws over it.
                finger.Depth = backButtonWidget.depth + 1;
            }
            if (!Singleton<GlobalDataManager>.I.m_CommonSaveData.read.IsTutorial("soul_board")) //一回見ていたら飛ばす
            {
                var simpleTalk = CreateSimpleTalk(Singleton<UIManager>.I.SystemGUIParent);

                UI_SimpleTalk.OpenInfo info = new UI_SimpleTalk.OpenInfo();
                UI_SimpleTalk.PageInfo page0 = new UI_SimpleTalk.PageInfo();
                page0.m_Body = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.TUTO_TALK_SOUL_END);
                page0.SetCharacter(10400010);
                info.m_PageInfos.Add(page0);

                simpleTalk.Open(info, () =>
                {
                    Singleton<GlobalDataManager>.I.m_CommonSaveData.read.SetTutorial("soul_board");

                    DestroySimpleTalk();
                });
            }
        }
    }

    ///////////////////////////////////////////////////////////////////////////

    public void FocusPosition(Vector3 position)
    {
    }

    /// <summary>
    /// Redraws every soul board gem and the limit-break gems from m_Unit, then rebuilds its passive
    /// skills. It is called after the last limit-break bullet lands.
    /// </summary>
    public void UpdateViewAll()
    {
        foreach (var item in m_UnitEnhanceTreeItems)
        {
            item.UpdateView();
        }
        UpdateLimitBreakGems();
        m_Unit.SetupPassiveSkill(false);
    }

    /// <summary>
    /// Excluded cards hide all limit-break gems. Otherwise every gem is shown and the first
    /// exceedCnt are marked valid: with exceedCnt 2 and four gems, gems 0 and 1 are valid and 2 and
    /// 3 are not.
    /// </summary>
    private void UpdateLimitBreakGems()
    {
        if (m_Unit.Card.excludeFlag != 0)
        {
            foreach (var one in limitBreakGems)
            {
                one.gameObject.SetActive(false);
            }
        }
        else
        {
            int i = 0;
            foreach (var one in limitBreakGems)
            {
                one.gameObject.SetActive(true);
                if (i < m_Unit.Card.exceedCnt) //解放済み
                {
                    one.isValid = true;
                }
                else
                {
                    one.isValid = false;
                }
                i++;
            }
        }
    }

    /// <summary>
    /// Closes the menu and notifies the owner through m_OnClose; destroying this object is left to
    /// whoever handles that callback.
    /// </summary>
    public void Close()
    {
        m_Menu .Close ();
        if (m_OnClose != null)
        {
            m_OnClose();
        }
    }

    //スキル情報を一度受け取る
    private void RequestSkillTreeList(SkillTreeListSendParam sendParam, System.Action onComplete)
    {
        Singleton<NetworkManager>.I.Request<SkillTreeListSendParam, SkillTreeListModel>(SkillTreeListModel.URL, sendParam, ret =>
        {
            Error err = ret.Error;
            switch (err)
            {
                default:
                    {
                        Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, ret.Error,
                        s =>
                        {
                            if (s == Dialog.Result.Yes)
                            {
                                RequestSkillTreeList(sendParam, onComplete);
                            }
                            else
                            {
                                SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
                            }
                        });
                    }
                    break;
                // ※ エラー無し
                case Error.None:
                    {
                        //返事をもらう
                        m_Skills = ret.result.skillTree;
                        m_CardDetail = ret.result.cardDetail;
                        m_ExceedCosts = ret.result.exceedCost;
                        m_ExceedAddParams = ret.result.exceedAddParams;

                        m_isAllSkillsOpen                 = ret.result.isAllSkillsOpen;
                        m_canUseAllSkillOpenItem          = ret.result.canUseAllSkillOpenItem;
                        m_allSkillOpenItemId              = ret.result.allSkillOpenItemId;
                        m_allSkillOpenItemHelpUrl         = ret.result.allSkillOpenItemHelpUrl;

                        // The integer is cast without range checking; a value outside 0 to 4
                        // matches none of the state checks, so the board stays closed.
                        m_ExBoardState = (ExBoardState)ret.result.exBoardState;
                        m_canGetRainbowTicket = ret.result.canGetRainbowTicket;

                        CanLvMaxWithoutAwake = ret.result.canLvMaxWithoutAwake;

                        // The player's open flag is updated from the server, which Open reads the
                        // next time the screen starts.
                        Singleton<GlobalDataManager>.I.m_Player.info.openExBoard = ret.result.openExBoard;

                        // 次のカード情報が更新された場合
                        foreach (CardModel.Param card in ret.result.afterCards)
                        {
                            // Changed cards replace the stored card with the same UcId, and cards
                            // not yet stored are appended.
                            int i = Singleton<GlobalDataManager>.I.m_Player.stockCards.FindIndex(o => o.UcId == card.UcId);
                            if (i != -1)
                            {
                                var oldCard = Singleton<GlobalDataManager>.I.m_Player.stockCards[i];
                                // A card that arrives without extendData keeps the one stored on
                                // the card it replaces.
                                if (oldCard != null && oldCard.extendData != null && card.extendData == null)
                                {
                                    card.extendData = oldCard.extendData; //上位装備情報を引き継ぐ
                                }
                                Singleton<GlobalDataManager>.I.m_Player.stockCards[i] = card;
                            }
                            else
                            {
                                Singleton<GlobalDataManager>.I.m_Player.stockCards.Add(card);
                            }
                        }
                        // 次のエンハンスボード情報が更新された場合
                        foreach (ExBoardModel.Param exboard in ret.result.afterFragments)
                        {
                            // Changed fragments are merged the same way, matched by UfId.
                            int i = Singleton<GlobalDataManager>.I.m_Player.stockFragments.FindIndex(o => o.UfId == exboard.UfId);
                            if (i != -1)
                            {
                                Singleton<GlobalDataManager>.I.m_Player.stockFragments[i] = exboard;
                            }
                            else
                            {
                                Singleton<GlobalDataManager>.I.m_Player.stockFragments.Add(exboard);
                            }
                        }

                        // Decks must be rebuilt from the merged cards before looking up m_Unit,
                        // otherwise the found unit would carry stale card data.
                        Singleton<GlobalDataManager>.I.m_Player.RefreshDecks();
                        m_Unit = Singleton<GlobalDataManager>.I.m_Player.CurrentDeck.units.Find(uni => uni.UcId == m_Unit.UcId);	//Unitを得る

                        if (onComplete != null)
                        {
                            onComplete();
                        }
                    }
                    break;
            }
        }, "");
    }

    //エンハンスボード情報を一度受け取る
    private void RequestExBoardSkillTreeList(ExBoardTreeListSendParam sendParam, System.Action onComplete)
    {
        Singleton<UIManager>.I.CommonUI.FrontalCollider = true;
        Singleton<NetworkManager>.I.Request<ExBoardTreeListSendParam, ExBoardTreeListModel>(ExBoardTreeListModel.URL, sendParam, ret =>
        {
            Error err = ret.Error;
            switch (err)
            {
                default:
                    {
                        Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, ret.Error,
                        s =>
                        {
                            if (s == Dialog.Result.Yes)
                            {
                                RequestExBoardSkillTreeList(sendParam, onComplete);
                            }
                            else
                            {
                                SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
                            }
                        });
                    }
                    break;
                // ※ エラー無し
                case Error.None:
                    {
                        Singleton<UIManager>.I.CommonUI.FrontalCollider = false;

                        m_ExBoard = ret.result.board;
                        m_ReleseExBoardItems[0] = ret.result.slotOpenItem1[0];
                        m_ReleseExBoardItems[1] = ret.result.slotOpenItem2[0];
                        m_ReleseExBoardItems[2] = ret.result.slotOpenItem3[0];
                        m_ReleseExBoardItems[3] = ret.result.slotOpenItem4[0];

                        if (onComplete != null)
                        {
                            onComplete();
                        }
                    }
                    break;
            }
        }, "");
    }

    /// <summary>
    /// Applies a learn response to the player: skills, items, advanced job items and cards are
    /// replaced and decks rebuilt. The new user status is taken with the local deck number kept.
    /// m_Unit and m_CardDetail are then refreshed and the top menu is redrawn when the out-game
    /// manager exists.
    /// </summary>
    public void UpdateLearnSkill(SkillTreeLearnSkillModel ret)
    {
        m_Skills = ret.result.skillTree;
        GlobalDataManager.I.m_Player.stockItems = ret.result.items;
        GlobalDataManager.I.m_Player.SetAdvancedJobItem(ret.result.advancedJobItemInfo);
        GlobalDataManager.I.m_Player.SetStockCards(ret.result.cards);
        GlobalDataManager.I.m_Player.RefreshDecks();
        // ※ 装備中のデッキ保持
        int nDeckNo = GlobalDataManager.I.m_Player.status.deckNo;
        GlobalDataManager.I.m_Player.status = ret.result.userStatus;
        if (nDeckNo != GlobalDataManager.I.m_Player.status.deckNo)
        {
            GlobalDataManager.I.m_Player.status.deckNo = nDeckNo;
        }

        // Looked up after RefreshDecks, so m_Unit reflects the cards just stored.
        m_Unit = GlobalDataManager.I.m_Player.CurrentDeck.units.Find (uni => uni.UcId == m_Unit.UcId);	//Unitを得る
        m_CardDetail = ret.result.cardDetail;

        if (OutGameManager.IsValid())
        {
            OutGameManager.I.Menu.RefreshTopMenu();
        }
    }

    /// <summary>
    /// Sends a multi-skill learn to URL2 and reports the outcome through onComplete. Success
    /// applies UpdateLearnSkill and reports true. Known learn failures show an OK dialog then
    /// report false. A crystal shortage offers the purchase screen, and every other error offers
    /// retry or exit to the Fatal scene.
    /// </summary>
    public void RequestLearnSkills(SkillTreeLearnSkillsSendParam sendParam, System.Action<bool> onComplete)
    {
        Singleton<UIManager>.I.CommonUI.FrontalCollider = true;
        // Input stays blocked by the frontal collider until one of the non-retry paths below
        // clears it.
        Singleton<NetworkManager>.I.Request<SkillTreeLearnSkillsSendParam, SkillTreeLearnSkillModel>(SkillTreeLearnSkillModel.URL2, sendParam, ret =>
        {
            Error err = ret.Error;
            switch (err)
            {
                default:
                    {
                        Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, ret.Error,
                        s =>
                        {
                            if (s == Dialog.Result.Yes)
                            {
                                RequestLearnSkills(sendParam, onComplete);
                            }
                            else
                            {
                                SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
                            }
                        });
                    }
                    break;
                // ※ エラー無し
                case Error.None:
                    {
                        Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
                        UpdateLearnSkill(ret);
                        Util.SafeInvoke(onComplete, true);
                    }
                    break;
                // 習得失敗時
                case Error.ERR_SKILL_NOT_FOUND_CARD:
                case Error.ERR_SKILL_UPDATE_ERROR:
                case Error.ERR_SKILL_LEARN_SKILL:
                case Error.ERR_SKILL_NOT_LEARN:
                case Error.ERR_SKILL_NOT_ENOUGH_SOUL:
                case Error.ERR_SKILL_NOT_ENOUGH_ITEM:
                case Error.ERR_SKILL_LEARN_USE_CRYSTAL:
                    {
                        Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, ret.Error, r => { 
                            Singleton<UIManager>.I.CommonUI.FrontalCollider = false; 
                            Util.SafeInvoke(onComplete, false);
                        });
                    }
                    break;
                // クリスタ不足時
                case Error.ERR_CRYSTAL_NOT_ENOUGH:
                    {
                        Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, Singleton<MessageManager>.I.GetMessage(Message.Common_msg.CMN_CRYSTAL_SHORTAGE_AND_BUY), s =>
                        {
                            if (s == Dialog.Result.Yes)
                            {
                                var obj = Instantiate(Resources.Load("UI/Prefabs/UI_Purchase")) as GameObject;
                                obj.transform.parent = Singleton<UIManager>.I.SystemGUICamera.transform;
                                obj.transform.localScale = Vector3.one;
                                obj.transform.localPosition = Vector3.zero;

                                UI_Purchase purchase = obj.GetComponent<UI_Purchase>();
                                // Closing the purchase screen reports false whether or not
                                // bPurchased is true, so the caller must send the learn again
                                // after buying.
                                purchase.m_OnClose = bPurchased =>
                                {
                                    GameObject.Destroy(purchase.gameObject);
                                    Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
                                    Util.SafeInvoke(onComplete, false);
                                };
                            }
                            else
                            {
                                Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
                                Util.SafeInvoke(onComplete, false);

                            }
                        }, false);
                    }
                    break;
            }
        }, "");
    }

    /// <summary>
    /// Single-skill version of RequestLearnSkills: it posts to URL instead of URL2 and handles each
    /// error path the same way.
    /// </summary>
    public void RequestLearnSkill(SkillTreeLearnSkillSendParam sendParam, System.Action<bool> onComplete)
    {
        Singleton<UIManager>.I.CommonUI.FrontalCollider = true;
        Singleton<NetworkManager>.I.Request<SkillTreeLearnSkillSendParam, SkillTreeLearnSkillModel>(SkillTreeLearnSkillModel.URL, sendParam, ret =>
        {
            Error err = ret.Error;
            switch (err)
            {
                default:
                    {
                        Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, ret.Error,
                        s =>
                        {
                            if (s == Dialog.Result.Yes)
                            {
                                RequestLearnSkill(sendParam, onComplete);
                            }
                            else
                            {
                                SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
                            }
                        });
                    }
                    break;
                // ※ エラー無し
                case Error.None:
                    {
                        Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
                        UpdateLearnSkill(ret);
                        Util.SafeInvoke(onComplete, true);
                    }
                    break;
                // 習得失敗時
                case Error.ERR_SKILL_NOT_FOUND_CARD:
                case Error.ERR_SKILL_UPDATE_ERROR:
                case Error.ERR_SKILL_LEARN_SKILL:
                case Error.ERR_SKILL_NOT_LEARN:
                case Error.ERR_SKILL_NOT_ENOUGH_SOUL:
                case Error.ERR_SKILL_NOT_ENOUGH_ITEM:
                case Error.ERR_SKILL_LEARN_USE_CRYSTAL:
                    {
                        Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, ret.Error, r => { 
                            Singleton<UIManager>.I.CommonUI.FrontalCollider = false; 
                            Util.SafeInvoke(onComplete, false);
                        });
                    }
                    break;
                // クリスタ不足時
                case Error.ERR_CRYSTAL_NOT_ENOUGH:
                    {
                        Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, Singleton<MessageManager>.I.GetMessage(Message.Common_msg.CMN_CRYSTAL_SHORTAGE_AND_BUY), s =>
                        {
                            if (s == Dialog.Result.Yes)
                            {
                                var obj = Instantiate(Resources.Load("UI/Prefabs/UI_Purchase")) as GameObject;
                                obj.transform.parent = Singleton<UIManager>.I.SystemGUICamera.transform;
                                obj.transform.localScale = Vector3.one;
                                obj.transform.localPosition = Vector3.zero;

                                UI_Purchase purchase = obj.GetComponent<UI_Purchase>();
                                purchase.m_OnClose = bPurchased =>
                                {
                                    GameObject.Destroy(purchase.gameObject);
                                    Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
                                    Util.SafeInvoke(onComplete, false);
                                };
                            }
                            else
                            {
                                Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
                                Util.SafeInvoke(onComplete, false);

                            }
                        }, false);
                    }
                    break;
            }
        }, "");
    }

    /// <summary>
    /// Static multi-skill learn for an enhance board, sent to URL2. Success and every known failure
    /// are passed to RequestLearnExBoardSkillCallback. Other errors offer retry or exit to the
    /// Fatal scene, and the retry passes the same board and slot on.
    /// </summary>
    public static void RequestLearnExBoardSkill(ExBoardLearnSkillsSendParam sendParam, ExBoardTreeListModel.Board exboard, int slot, System.Action<bool> onComplete)
    {
        Singleton<UIManager>.I.CommonUI.FrontalCollider = true;
        Singleton<NetworkManager>.I.Request<ExBoardLearnSkillsSendParam, ExBoardLearnSkillModel>(ExBoardLearnSkillModel.URL2, sendParam, ret =>
        {
            Error err = ret.Error;
            switch (err)
            {
                // ※ エラー無し
                case Error.None:
                // 習得失敗時
                case Error.ERR_FRAGMENT_NOT_LEARN:
                case Error.ERR_FRAGMENT_NOT_ENOUGH_SOUL:
                case Error.ERR_FRAGMENT_NOT_ENOUGH_ITEM:
                case Error.ERR_FRAGMENT_LEARN_USE_CRYSTAL:
                // クリスタ不足時
                case Error.ERR_CRYSTAL_NOT_ENOUGH:
                    {
                        RequestLearnExBoardSkillCallback(ret, exboard, slot, onComplete);
                    }
                    break;
                default:
                    {
                        Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, ret.Error,
                        s =>
                        {
                            if (s == Dialog.Result.Yes)
                            {
                                RequestLearnExBoardSkill(sendParam, exboard, slot, onComplete);
                            }
                            else
                            {
                                SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
                            }
                        });
                    }
                    break;
            }
        }, "");
    }

    /// <summary>
    /// Single-skill overload that posts to URL; its error routing matches the multi-skill version.
    /// </summary>
    public static void RequestLearnExBoardSkill(ExBoardLearnSkillSendParam sendParam, ExBoardTreeListModel.Board exboard, int slot, System.Action<bool> onComplete)
    {
        Singleton<UIManager>.I.CommonUI.FrontalCollider = true;
        Singleton<NetworkManager>.I.Request<ExBoardLearnSkillSendParam, ExBoardLearnSkillModel>(ExBoardLearnSkillModel.URL, sendParam, ret =>
        {
            Error err = ret.Error;
            switch (err)
            {
                // ※ エラー無し
                case Error.None:
                // 習得失敗時
                case Error.ERR_FRAGMENT_NOT_LEARN:
                case Error.ERR_FRAGMENT_NOT_ENOUGH_SOUL:
                case Error.ERR_FRAGMENT_NOT_ENOUGH_ITEM:
                case Error.ERR_FRAGMENT_LEARN_USE_CRYSTAL:
                // クリスタ不足時
                case Error.ERR_CRYSTAL_NOT_ENOUGH:
                    {
                        RequestLearnExBoardSkillCallback(ret, exboard, slot, onComplete);
                    }
                    break;
                default:
                    {
                        Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, ret.Error,
                        s =>
                        {
                            if (s == Dialog.Result.Yes)
                            {
                                RequestLearnExBoardSkill(sendParam, exboard, slot, onComplete);
                            }
                            else
                            {
                                SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
                            }
                        });
                    }
                    break;
            }
        }, "");
    }

    /// <summary>
    /// Shared outcome handler for both enhance board learns. Success merges items and fragments
    /// into the player and keeps the equipped deck number. It also swaps the given board's slot
    /// over to the refreshed fragment before reporting true. Failures follow the same OK and
    /// crystal-shortage dialogs as the soul board learns.
    /// </summary>
    private static void RequestLearnExBoardSkillCallback(ExBoardLearnSkillModel ret, ExBoardTreeListModel.Board exboard, int slot, System.Action<bool> onComplete)
    {
        Error err = ret.Error;
        switch (err)
        {
            // ※ エラー無し
            case Error.None:
                {
                    Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
                    // 次のアイテム情報が更新された場合
                    foreach (ItemModel.Param item in ret.result.afterItems)
                    {
                        // Items already held keep their object and take the new count; unknown
                        // item ids are appended.
                        ItemModel.Param old = GlobalDataManager.I.m_Player.stockItems.Find(o => o.iId == item.iId);
                        if (old == null)
                        {
                            GlobalDataManager.I.m_Player.stockItems.Add(item);
                        }
                        else
                        {
                            old.num = item.num;
                        }
                    }
                    // Fragments are replaced as a whole list, so earlier references into
                    // stockFragments are stale after this.
                    GlobalDataManager.I.m_Player.stockFragments = ret.result.fragments;
                    GlobalDataManager.I.m_Player.RefreshDecks();
                    if (exboard != null)
                    {
                        // The slot's current fragment is matched by UfId against the new list, so
                        // the board object passed in now shows the learned level without a new
                        // board request.
                        ExBoardModel.Param originalBoard = exboard.getExBoardInfo(slot).userFragment;

                        ExBoardModel.Param exboardModel = GlobalDataManager.I.m_Player.stockFragments.Find(o => o.UfId == originalBoard.UfId);
                        if (exboardModel != null)
                        {
                            exboard.getExBoardInfo(slot).userFragment = exboardModel;
                        }
                    }
                    // ※ 装備中のデッキ保持
                    int nDeckNo = GlobalDataManager.I.m_Player.status.deckNo;
                    GlobalDataManager.I.m_Player.status = ret.result.userStatus;
                    if (nDeckNo != GlobalDataManager.I.m_Player.status.deckNo)
                    {
                        GlobalDataManager.I.m_Player.status.deckNo = nDeckNo;
                    }

                    if (OutGameManager.IsValid())
                    {
                        OutGameManager.I.Menu.RefreshTopMenu();
                    }
                    
                    if (onComplete != null)
                    {
                        onComplete(true);
                    }
                }
                break;
            // 習得失敗時
            case Error.ERR_FRAGMENT_NOT_LEARN:
            case Error.ERR_FRAGMENT_NOT_ENOUGH_SOUL:
            case Error.ERR_FRAGMENT_NOT_ENOUGH_ITEM:
            case Error.ERR_FRAGMENT_LEARN_USE_CRYSTAL:
                {
                    Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, ret.Error, r => { 
                        Singleton<UIManager>.I.CommonUI.FrontalCollider = false; 
                        Util.SafeInvoke(onComplete, false);
                    });
                }
                break;
            // クリスタ不足時
            case Error.ERR_CRYSTAL_NOT_ENOUGH:
                {
                    Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, Singleton<MessageManager>.I.GetMessage(Message.Common_msg.CMN_CRYSTAL_SHORTAGE_AND_BUY), s =>
                    {
                        if (s == Dialog.Result.Yes)
                        {
                            var obj = Instantiate(Resources.Load("UI/Prefabs/UI_Purchase")) as GameObject;
                            obj.transform.parent = Singleton<UIManager>.I.SystemGUICamera.transform;
                            obj.transform.localScale = Vector3.one;
                            obj.transform.localPosition = Vector3.zero;

                            UI_Purchase purchase = obj.GetComponent<UI_Purchase>();
                            purchase.m_OnClose = bPurchased =>
                            {
                                GameObject.Destroy(purchase.gameObject);
                                Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
                                Util.SafeInvoke(onComplete, false);
                            };
                        }
                        else
                        {
                            Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
                            Util.SafeInvoke(onComplete, false);
                        }
                    }, false);
                }
                break;
        }
    }

    //拡大縮小操作
    private void OnPinch(PinchInfo info)
    {
        if (isPlayingLimitBreak)
        {
            return;
        }

        float zoomVec = info.magnitude;
        float zoomRate = zoomVec / (float)Screen.width;
        // The far limit depends on which board is showing; with the constants as set, both give
        // -1850.
        float zoomMinZ = m_ItemList.isActiveAndEnabled ? TEST_ZOOM_MIN_Z : EXBOARD_ZOOM_MIN_Z;

        var addVec = (TEST_ZOOM_MAX_Z - zoomMinZ) * 1f * zoomRate * -1f;
        var curZ = m_Camera.transform.localPosition.z;
        var toZ = Mathf.Clamp(curZ + addVec, zoomMinZ, TEST_ZOOM_MAX_Z);
        Vector3 pos = m_Camera.transform.localPosition;
        pos.z = toZ;
        m_Camera.transform.localPosition = pos;
    }

    /// <summary>
    /// Soul board positions, circles and limit-break gems are all multiplied by this.
    /// </summary>
    private float baseScale = 1.333f;
    private float exboardBaseScale = 1.8f;
    /// <summary>
    /// 1.8 × 0.5555556 ≈ 1, so gems scaled by this inside the enhance board list end up near unit
    /// scale relative to the list's parent.
    /// </summary>
    private float exboardGemScale = 0.5555556f;
    private float exboardModelScale = 1.6f;
    /// <summary>
    /// Camera local positions saved on each mode switch, so leaving and re-entering a board
    /// restores that board's zoom.
    /// </summary>
    private Vector3 m_SoulCameraPos = Vector3.zero;
    private Vector3 m_ExCameraPos = Vector3.zero;
    /// <summary>
    /// Board offset computed by OpenExBoardSkillStart; the max-level cutscene tweens the list back
    /// to it from the position saved in m_ExSkillLvMaxPos.
    /// </summary>
    private Vector3 m_ExSkillOpenPos = Vector3.zero;
    private Vector3 m_ExSkillLvMaxPos = Vector3.zero;

    public float m_TestPinchThreshold = 1f;

    /// <summary>
    /// The point the camera looks at every frame. Cutscene tweens move it; otherwise Update resets
    /// it to this object's position.
    /// </summary>
    private Vector3 lookPosition = Vector3.zero;

    public UITexture[] bgCircles = new UITexture[4];
    public Material[] closeMaterials = new Material[7];
    public Material[] openMaterials = new Material[7];

    /// <summary>
    /// Drives per-frame animation for whichever board is showing. It sends a shared pulse to every
    /// gem, scales the labels by camera distance, and aims the camera at lookPosition.
    /// </summary>
    private void Update()
    {
        timer += Singleton<TimeManager>.I.DeltaTime3D;

        //パルセーションを作る
        float palseValue = Mathf.Sin(Mathf.Deg2Rad * ((timer / 5f) * 360f)) * 512f * 4f;

        bool isSoulBoard = m_ItemList.isActiveAndEnabled;

        if (isSoulBoard)
        {
            //通常ゲートキーパー
            for (int i = 0; i < m_UnitEnhanceTreeItems.Count; i++)
            {
                UI_UnitEnhanceTreeItem gk = m_UnitEnhanceTreeItems[i];
                if (gk == null)
                {
                    continue;
                }

                //個別のパルセーション値を入れ込む
                gk.SetDistancePalse(palseValue);
            }
        }
        else
        {
            for (int i = 0; i < m_ExBoardEnhanceTreeItems.Count; i++)
            {
                UI_UnitEnhanceTreeItem gk = m_ExBoardEnhanceTreeItems[i];
                if (gk == null)
                {
                    continue;
                }

                //個別のパルセーション値を入れ込む
                gk.SetDistancePalse(palseValue);
            }
        }

        {
            //FoVと近さの値からLabelZoom値を計算
            float cameraMax = TEST_ZOOM_MAX_Z;
            // Label zoom maps camera z linearly: z -300 gives 1, z -1400 gives 0 and z -1850 gives
            // about -0.41, since the rate is not clamped here.
            float cameraMin = -1400f;
            float rate = (m_Camera.transform.localPosition.z - cameraMin) / (cameraMax - cameraMin);

            //ゲートキーパーラベル
            if (isSoulBoard)
            {
                for (int i = 0; i < m_UnitEnhanceTreeItemLabels.Count; i++)
                {
                    UI_UnitEnhanceTreeItemLabel label = m_UnitEnhanceTreeItemLabels[i];
                    if (label == null)
                    {
                        continue;
                    }

                    label.SetZoomRate(rate);
                    label.SetLookPos(m_Camera.transform.position);
                }
            }
            else
            {
                for (int i = 0; i < m_ExBoardEnhanceTreeItemLabels.Count; i++)
                {
                    UI_UnitEnhanceTreeItemLabel label = m_ExBoardEnhanceTreeItemLabels[i];
                    if (label == null)
                    {
                        continue;
                    }

                    label.SetZoomRate(rate);
                    label.SetLookPos(m_Camera.transform.position);
                }
            }
        }


        // During a cutscene or in the menu's Skill mode, lookPosition is left where the tween
        // callbacks put it; otherwise the camera looks at the screen's own origin.
        if (isPlayingLimitBreak || m_Menu.exboardMode == UI_UnitEnhanceTreeMenu.ExBoardMode.Skill)
        {
        }
        else
        {
            lookPosition = transform.position;
        }
        m_Camera.transform.LookAt(lookPosition);
    }

    /// <summary>
    /// Passes preview requests from a gem straight to the menu.
    /// </summary>
    public void PreviewItem(UI_UnitEnhanceTreeItem item)
    {
        m_Menu.PreviewItem(item);
    }

    //スクロールビューのドラッグ時にラベル全部閉じる
    private void OnPressScroll(GameObject buttonObj)
    {
        if (isPlayingLimitBreak)
        {
            return;
        }

        if (m_Menu == null || !m_Menu.gameObject.activeInHierarchy)
        {
            return;
        }

        m_Menu.CloseDetails();
        HideLabels();
    }

    //スクロールビューのドラッグ終了時にラベルを表示
    private void OnReleaseScroll(GameObject buttonObj)
    {
        if (isPlayingLimitBreak)
        {
            return;
        }

        if (m_Menu == null || !m_Menu.gameObject.activeInHierarchy)
        {
            return;
        }

        ShowLabels();
    }

    /// <summary>
    /// Sets only the target scale, so each label animates itself toward 0. Just the active board's
    /// labels are affected.
    /// </summary>
    private void HideLabels()
    {
        if (m_ItemList.isActiveAndEnabled)
        {
            for (int i = 0; i < m_UnitEnhanceTreeItemLabels.Count; i++)
            {
                UI_UnitEnhanceTreeItemLabel label = m_UnitEnhanceTreeItemLabels[i];
                if (label == null)
                {
                    continue;
                }
                label.scaleEnd = 0f;
            }
        }
        else
        {
            for (int i = 0; i < m_ExBoardEnhanceTreeItemLabels.Count; i++)
            {
                UI_UnitEnhanceTreeItemLabel label = m_ExBoardEnhanceTreeItemLabels[i];
                if (label == null)
                {
                    continue;
                }
                label.scaleEnd = 0f;
            }
        }
    }

    /// <summary>
    /// Sets each active label's target scale back to 1; the labels animate toward it themselves.
    /// </summary>
    private void ShowLabels()
    {
        if (m_ItemList.isActiveAndEnabled)
        {
            for (int i = 0; i < m_UnitEnhanceTreeItemLabels.Count; i++)
            {
                UI_UnitEnhanceTreeItemLabel label = m_UnitEnhanceTreeItemLabels[i];
                if (label == null)
                {
                    continue;
                }
                label.scaleEnd = 1f;
            }
        }
        else
        {
            for (int i = 0; i < m_ExBoardEnhanceTreeItemLabels.Count; i++)
            {
                UI_UnitEnhanceTreeItemLabel label = m_ExBoardEnhanceTreeItemLabels[i];
                if (label == null)
                {
                    continue;
                }
                label.scaleEnd = 1f;
            }
        }
    }

    /// <summary>
    /// Bullets in flight and bursts left on gems. ClearBurstEffects empties the bursts when a new
    /// limit break lands or the enhance board opens.
    /// </summary>
    private List<GameObject> limitBreakBullets = new List<GameObject>();
    private List<GameObject> limitBreakBursts = new List<GameObject>();
    /// <summary>
    /// Counts bullets still flying. The landing that brings it to zero triggers the bursts and the
    /// final refresh.
    /// </summary>
    private int m_restBulletsNum;
    private int m_startRank;
    private int m_endRank;
    /// <summary>
    /// Camera field of view and world position saved before the limit-break scene, restored exactly
    /// by OnCompleteLimitBreak.
    /// </summary>
    private Vector3 m_cameraPosBeforeLimitBreakScene;
    private float m_fovBeforeLimitBreakScene;

    /// <summary>
    /// Plays the limit-break cutscene for ranks beforeExceedCount to currentExceedCount - 1. From 1
    /// to 3, bullets fire at gems 1 and 2, ten in all, and the multi-rank camera pulls back from z
    /// -775 to -1850 at 90° field of view. A single rank instead follows the first bullet while
    /// zooming 60° to 16°. Both run 5 s and end in OnCompleteLimitBreak.
    /// </summary>
    public void PlayLimitBreakScene(System.Action onComplete, int beforeExceedCount, int currentExceedCount)
    {
        isPlayingLimitBreak = true;

        HideLabels();
        m_Menu.gameObject.SetActive(false);
        m_ItemList.gameObject.GetComponent<UIScrollView>().enabled = false;

        // The list is centred first, so bullets launched from its origin start at the visual
        // centre.
        m_ItemList.transform.localPosition = Vector3.zero;

        m_fovBeforeLimitBreakScene = m_Camera.fieldOfView;
        m_cameraPosBeforeLimitBreakScene = m_Camera.transform.position;

        int range = currentExceedCount - beforeExceedCount;
        m_startRank = beforeExceedCount;
        m_endRank = currentExceedCount;

        //再生にかかるバレットとエフェクトのインスタンス生成
        for (int i = beforeExceedCount; i < currentExceedCount; i++)
        {
            MakeLimitBreakSceneEffect (i);
        }

        if (range > 1)
        {
            lookPosition = root3d.transform.position;
            m_Camera.fieldOfView = 90f;
            iTween.ValueTo(gameObject, iTween.Hash("name", "camera1", "from", 0f, "to", 1f, "time", 5f, "onupdate", "OnUpdateLimitBreakCameraMultiRank", "oncomplete", "OnCompleteLimitBreak", "oncompleteparams", onComplete));
        }
        else
        {
            lookTarget = limitBreakBullets[0];
            iTween.ValueTo(gameObject, iTween.Hash("name", "camera1", "from", 0f, "to", 1f, "time", 5f, "onupdate", "OnUpdateLimitBreakCamera1", "oncomplete", "OnCompleteLimitBreak", "oncompleteparams", onComplete));
        }
        // Each landing decrements this. All bullets have delays, so none can land before it is
        // set.
        m_restBulletsNum = range * BULLET_EFFECT_NUM;
    }

    /// <summary>
    /// Fires five bullets from the list origin to one limit-break gem. Each follows a three-point
    /// path through one third and two thirds of the way, pushed sideways by a 50-unit offset.
    /// Bullet 0's offset is not rotated; the others rotate it randomly by up to 90° either way
    /// around the direction, so the shots fan out.
    /// </summary>
    private void MakeLimitBreakSceneEffect (int target)
    {
        //Gemをめがけて発射
        Vector3 targetPosition = limitBreakGems[target].transform.localPosition;
        for (int i = 0; i < BULLET_EFFECT_NUM; i++)
        {
            var bullet = Instantiate(Singleton<ResourceManager>.I.Load(AssetModel.SoulBoard.GetAssetPath("LimitBreakBullet"))) as GameObject;
            bullet.transform.parent = m_ItemList.transform;
            bullet.transform.localPosition = Vector3.zero;
            bullet.transform.localScale = Vector3.one;

            Vector3 desitination = targetPosition;
            var PlusOffset = Quaternion.AngleAxis(i != 0 ? Random.Range(-90f, 90f) : 0f, desitination.normalized) * (Vector3.forward * 50f);
            var path = new Vector3[] {
                desitination * 0.33f + PlusOffset,
                desitination * 0.66f + PlusOffset,
                targetPosition
            };
            // Bullets start 0.3 s apart and fly for 1 s, so the fifth lands 2.2 s after launch.
            // Completion is routed to this component with the bullet as parameter.
            iTween.MoveTo(bullet, iTween.Hash("path", path, "islocal", true, "delay", 0.3f * i, "time", 1f, "easetype", iTween.EaseType.easeInQuad, "oncomplete", "OnCompleteMoveBullet", "oncompleteparams", bullet, "oncompletetarget", this.gameObject));
            limitBreakBullets.Add(bullet);
        }
    }

    /// <summary>
    /// camera1 update: it tracks lookTarget when set and lerps the field of view from 60 to 16. A
    /// value of 0.5 gives 38, and 0.3 gives 46.8.
    /// </summary>
    private void OnUpdateLimitBreakCamera1(float value)
    {
        if (lookTarget != null)
        {
            lookPosition = lookTarget.transform.position;
        }

        m_Camera.fieldOfView = Mathf.Lerp(MAX_FOV, MIN_FOV, value);
    }

    /// <summary>
    /// Multi-rank update: it moves camera z linearly from -775 to -1850, so a value of 0.5 gives
    /// -1312.5.
    /// </summary>
    private void OnUpdateLimitBreakCameraMultiRank(float value)
    {
        float start = -775f;
        float end   = TEST_ZOOM_MIN_Z;
        m_Camera.transform.SetLocalPositionZ((1f-value)*start + value*end);
    }

    /// <summary>
    /// Removes a landed bullet and counts it down. Earlier landings play a hit sound. The last one
    /// replaces old bursts with one per new rank, plays the finish sound and refreshes every gem
    /// from the updated unit.
    /// </summary>
    private void OnCompleteMoveBullet(GameObject bullet)
    {
        if (bullet != null)
        {
            GameObject.Destroy(bullet);
            limitBreakBullets.Remove(bullet);
        }

        m_restBulletsNum--;
        
        if (m_restBulletsNum <= 0)
        {
            ClearBurstEffects();
            for (int i = m_startRank; i < m_endRank; ++i)
            {
                limitBreakBursts.Add(CreateLimitBreakBurstEffect(i));
            }
            Singleton<SoundManager>.I.Play(SoundManager.SE.charagacha_lowrare, false);

            //最終リフレッシュ
            UpdateViewAll();
        }
        else
        {
            Singleton<SoundManager>.I.Play(SoundManager.SE.bow_hit_small, false);
        }
    }

    /// <summary>
    /// Destroys every burst and empties the list, so a later limit break or the enhance board does
    /// not stack old bursts.
    /// </summary>
    private void ClearBurstEffects()
    {
        for (int j = 0; j < limitBreakBursts.Count; j++)
        {
            GameObject.Destroy (limitBreakBursts [j]);
        }
        limitBreakBursts.Clear();
    }

    /// <summary>
    /// The burst becomes a child of its gem with a reset transform, so it follows that gem.
    /// </summary>
    private GameObject CreateLimitBreakBurstEffect(int target)
    {
        var burst = Instantiate(Singleton<ResourceManager>.I.Load(AssetModel.SoulBoard.GetAssetPath("LimitBreakBurst"))) as GameObject;
        //Gemの子に直す
        burst.transform.parent = limitBreakGems[target].transform;
        burst.transform.localPosition = Vector3.zero;
        burst.transform.localRotation = Quaternion.identity;
        burst.transform.localScale = Vector3.one;
        return burst;
    }

    /// <summary>
    /// Reverse of camera1: it lerps the field of view from 16 back up to 60.
    /// </summary>
    private void OnUpdateLimitBreakCamera2(float value)
    {
        m_Camera.fieldOfView = Mathf.Lerp(MIN_FOV, MAX_FOV, value);
    }

    /// <summary>
    /// Ends the limit-break scene. It clears the cutscene flag, shows the labels, restores the
    /// saved camera state, resets the scroll to the origin, re-enables scrolling and the menu, then
    /// runs onComplete.
    /// </summary>
    private void OnCompleteLimitBreak(System.Action onComplete)
    {
        isPlayingLimitBreak = false;

        ShowLabels();
        m_Camera.fieldOfView = m_fovBeforeLimitBreakScene;
        m_Camera.transform.position = m_cameraPosBeforeLimitBreakScene;
        Util.ClearPanelScroll(m_uiScrollViewPanel, Vector3.zero);
        m_ItemList.gameObject.GetComponent<UIScrollView>().enabled = true;
        m_Menu.gameObject.SetActive(true);

        if (onComplete != null)
        {
            onComplete();
        }
    }
    
    /// <summary>
    /// Shared by the limit-break, max-level and release cutscenes. While true, pinch zoom and the
    /// scroll handlers do nothing and Update leaves lookPosition alone.
    /// </summary>
    private bool isPlayingLimitBreak;
    private GameObject lookTarget;

    /// <summary>
    /// Indexes both m_ExBoardEffect and m_ExBoardEffectIds; Max equals the number of effect kinds.
    /// Reordering would pair effects with the wrong ids.
    /// </summary>
    private enum ExBoardEffect
    {
        Equip,
        NormalLoop2,
        Start,
        MaxLoop,
        MaxStart2,
        Start2,
        Relese,
        EquipSeize2,
        MaxStart2Size2,
        Max,
    }

    /// <summary>
    /// Returns a new list of the enhance board gems whose slot matches, in their stored order.
    /// </summary>
    public System.Collections.Generic.List<UI_UnitEnhanceTreeItem> GetExboradAllItems(int slot)
    {
        List<UI_UnitEnhanceTreeItem> skillItems = new List<UI_UnitEnhanceTreeItem>(50);
        for (int i = 0; i < m_ExBoardEnhanceTreeItems.Count; i++)
        {
            UI_UnitEnhanceTreeItem skillItem = m_ExBoardEnhanceTreeItems[i];
            if (skillItem.m_ExboardSlot == slot)
            {
                skillItems.Add(skillItem);
            }
        }
        return skillItems;
    }

    /// <summary>
    /// ソウルボードの選択状態解除
    /// </summary>
    public void UnselectAllItem()
    {
        for (int i = 0; i < m_UnitEnhanceTreeItems.Count; i++)
        {
            m_UnitEnhanceTreeItems[i].isSelect = false;
        }
        for (int i = 0; i < m_ExBoardEnhanceTreeItems.Count; i++)
        {
            m_ExBoardEnhanceTreeItems[i].isSelect = false;
        }
    }

    /// <summary>
    /// True only when the enhance board assets were queued in Open and the server state is Release
    /// or Tutorial.
    /// </summary>
    public bool IsOpenExBoard()
    {
        return (m_Paths.Count > 0 && (m_ExBoardState == ExBoardState.Release || m_ExBoardState == ExBoardState.Tutorial));
    }

    /// <summary>
    /// First call, before any board request: it requests the board, builds slot textures and gems,
    /// creates first-visit effects, marks the request done, then calls itself. That call and every
    /// later one take the second branch, which moves the start gem, swaps panels and labels, starts
    /// the board BGM and places the camera.
    /// </summary>
    public void OpenExBoard()
    {
        // エンハンスボード情報リクエストはしていない
        if (!m_IsRequestExBoard)
        {
            if (IsOpenExBoard())
            {
                UIKeyBinding uIKeyBinding = m_Menu.m_ButtonBack.GetComponent<UIKeyBinding>();
                if (uIKeyBinding != null)
                {
                    // ※ リクエスト中はキーを押せないように制御
                    uIKeyBinding.enabled = false;
                }

                ExBoardTreeListSendParam sendParam = new ExBoardTreeListSendParam();
                sendParam.ucId = m_Unit.ucId;
                RequestExBoardSkillTreeList(sendParam, () =>
                {
                    //ソウルボード装着情報をロード
                    if (m_ExBoardList == null)
                    {
                        return;
                    }

                    // ※ エンハンスボード
                    for (int i = 0; i < m_TextureExBoards.Count; i++)
                    {
                        UITexture exBoardUITxture = m_TextureExBoards[i];
                        // ※ エンハンスボード（非表示）
                        exBoardUITxture.gameObject.SetActive(false);

                        // A locked slot gets the lock texture at one board width, anchored
                        // bottom-left. A rune model is built under the slot's model parent but
                        // kept hidden until ReleseExBoard shows it.
                        if (!m_Unit.Card.GetOpenExBoardSlot(i))
                        {
                            // ※ 未解放エンハンスボード
                            Texture2D tex = Singleton<ResourceManager>.I.Load(ExBoardModel.GetExSSoulBoardLockPath()) as Texture2D;
                            if (tex != null)
                            {
                                exBoardUITxture.mainTexture = tex;
                                exBoardUITxture.width = BOARDWIDTH;
                                exBoardUITxture.pivot = UIWidget.Pivot.BottomLeft;
                                exBoardUITxture.transform.localPosition = Vector3.zero;
                                exBoardUITxture.gameObject.SetActive(true);
                            }

                            // ※ 未解放を匂わせるエンハンスボードの魔球
                            var obj = Instantiate(Singleton<ResourceManager>.I.Load(AssetModel.SoulBoard.GetAssetPath("exb_rune"))) as GameObject;
                            obj.transform.parent = m_ExBoardModelParents[i].transform;
                            obj.transform.localPosition = Vector3.zero;
                            obj.transform.localScale = new Vector3(exboardModelScale, exboardModelScale, 1f);
                            obj.transform.localRotation = Quaternion.identity;

                            // ※ 魔球（非表示）
                            m_ExBoardModelParents[i].gameObject.SetActive(false);
                        }
                        else
                        {
                            //エンハンスボードのテクスチャをセット
                            if (m_ExBoard.isExBoardInSlot(i))
                            {
                                // SetExBoardTexture creates the slot's gems synchronously, so the
                                // linking loop below already sees them even though the texture
                                // arrives later.
                                SetExBoardTexture(i);
                            }
                        }
                    }



                    int j = 0;
                    for (int i = 0; i < m_ExBoardEnhanceTreeItems.Count; i++)
                    {
                        UI_UnitEnhanceTreeItem item = m_ExBoardEnhanceTreeItems[i];
                        if (item == null)
                        {
                            continue;
                        }

                        if (item.m_Skill.prevNo == 0)
                        {
                            item.SetPrevPoint(m_SpriteExCenter.transform);
                        }
                        else if (item.m_Skill.prevNo > 0)
                        {
                            // The parent must share the slot as well as match no, because skill
                            // numbers repeat across boards.
                            UI_UnitEnhanceTreeItem parentItem = m_ExBoardEnhanceTreeItems.Find(o => (o.m_Skill.no == item.m_Skill.prevNo && o.m_ExboardSlot == item.m_ExboardSlot));
                            if (parentItem != null)
                            {
                                item.SetPrevItem(parentItem);
                            }
                        }

                        item.transform.localScale = Vector3.zero;
                        item.m_SimpleLine.transform.localScale = new Vector3(1f, 0f, 1f);

                        iTween.ScaleTo(item.gameObject, iTween.Hash("scale", Vector3.one * exboardGemScale, "time", 0.2f, "delay", j * 0.01f, "oncomplete", "OnCompleteAppear"));
                        j++;
                    }

                    //DBにエンハンスボード情報を取得したときに一回のみ実施したいエフェクト
                    if (_isFirstVisitExBoard)
                    {
                        for (int i = 0; i < m_TextureExBGs.Count; i++)
                        {
                            if (m_TextureExBGs[i] != null)
                            {
                                var tex = Singleton<ResourceManager>.I.Load(ExBoardModel.GetExSoulBoardBgPath()) as Texture2D;
                                m_TextureExBGs[i].gameObject.SetActive(false);
                                if (tex != null)
                                {
                                    m_TextureExBGs[i].gameObject.SetActive(true);
                                    m_TextureExBGs[i].mainTexture = tex;
                                }
                            }
                        }

                        for (int i = 0; i < m_TextureSelects.Count; i++)
                        {
                            if (m_TextureSelects[i] != null)
                            {
                                var tex = Singleton<ResourceManager>.I.Load(ExBoardModel.GetExSoulBoardSelectPath()) as Texture2D;
                                m_TextureSelects[i].gameObject.SetActive(false);
                                if (tex != null)
                                {
                                    m_TextureSelects[i].mainTexture = tex;
                                }
                            }
                        }

                        // 開くエフェクト
                        int[] openEffectEffIds = { (int)ExBoardEffect.Start, (int)ExBoardEffect.NormalLoop2, (int)ExBoardEffect.Start2 };
                        foreach (int id in openEffectEffIds)
                        {
                            m_ExBoardEffect[id] = Singleton<EffectManager>.I.Create(m_ExBoardEffectIds[id], m_ExBoardList.transform);
                            m_ExBoardEffect[id].Parent = m_ExBoardList.transform;
                            m_ExBoardEffect[id].isDependScale = false;
                            m_ExBoardEffect[id].LocalPosition = Vector3.zero;
                            m_ExBoardEffect[id].LocalScale = Vector3.one;
                        }
                    }

                    // Soul board gems get a default scale of one while the enhance board is shown;
                    // OpenSoulBoard sets the enhance gems' default to exboardGemScale.
                    Vector3 scale = Vector3.one;
                    for (int i = 0; i < m_UnitEnhanceTreeItems.Count; i++)
                    {
                        UI_UnitEnhanceTreeItem item = m_UnitEnhanceTreeItems[i];
                        if (item == null)
                        {
                            continue;
                        }
                        item.SetDefaultScale(scale);
                    }

                    m_IsRequestExBoard = true;
                    m_Menu.SetUnit(m_CardDetail, m_Unit);
                    // The recursive call sees m_IsRequestExBoard as true and performs the view
                    // switch.
                    OpenExBoard();

                });
                if (uIKeyBinding != null)
                {
                    // ※ リクエスト中はキーを押せないように制御解除
                    uIKeyBinding.enabled = true;
                }
            }
        }
        else
        {
            // エンハンスボード情報をリクエストしている
            // 表示を切り替える
            m_StartItem.transform.parent = m_ExBoardList.transform;
            m_StartItem.transform.localScale = Vector3.zero;
            m_StartItem.transform.localPosition = Vector3.zero;
            iTween.ScaleTo(m_StartItem, iTween.Hash("scale", Vector3.one, "time", 0.5f, "easetype", iTween.EaseType.easeOutBack, "oncomplete", "OpenExBoardTutorial", "oncompletetarget", this.gameObject));

            // エンハンスボードのSE、BGM
            m_ItemList.gameObject.SetActive(false);
            m_ExBoardList.gameObject.SetActive(true);
            labelRoot.SetActive(false);
            exboardLabelRoot.SetActive(true);
            
            // OnDestroy and OpenSoulBoard switch back to m_PrevBgm when leaving.
            Singleton<SoundManager>.I.Play(SoundManager.BGM.exb_bgm, isLoop: false, onPlay: null);

            // Stops any select highlight and removes leftover limit-break bursts from the soul
            // board.
            EndFade();
            ClearBurstEffects();

            int[] openEffectEffIds = { (int)ExBoardEffect.Start, (int)ExBoardEffect.NormalLoop2, (int)ExBoardEffect.Start2 };
            for(var i = 0; i < openEffectEffIds.Length; ++i)
            {
                var effId = openEffectEffIds[i];
                if (m_ExBoardEffect[effId] != null)
                {
                    m_ExBoardEffect[effId].PlayDefault();
                    m_ExBoardEffect[effId].gameObject.SetActive(true);

                    // Index 0 is the Start effect, which exists only after a fresh board load,
                    // because OpenSoulBoard destroys it. Only then is the camera set to the far
                    // limit and the list re-grown; on other visits m_ExCameraPos keeps the zoom
                    // saved when leaving.
                    if (i == 0)
                    {
                        Vector3 pos = m_Camera.transform.localPosition;
                        pos.z = EXBOARD_ZOOM_MIN_Z;
                        m_ExCameraPos = pos;

                        // カメラをエンハンスボード用にする
                        m_ExBoardList.transform.localScale = Vector3.zero;
                        iTween.ScaleTo(m_ExBoardList.gameObject, iTween.Hash("scale", Vector3.one * exboardBaseScale, "time", 0.2f));
                    }
                }
            }
            // Saves the soul board zoom before moving, so OpenSoulBoard can restore it.
            m_SoulCameraPos = m_Camera.transform.localPosition;
            m_Camera.transform.localPosition = m_ExCameraPos;

            // 念のためエフェクト等はこのタイミングで再実施
            PlayMaxSetExBoardEffect();
            for (int i = 0; i < m_TextureExBoards.Count; i++)
            {
                if (m_TextureExBoards[i].isActiveAndEnabled && m_ExBoardMaxLvEffect[i] != null)
                {
                    m_ExBoardMaxLvEffect[i].PlayDefault();
                }
            }
            
            // Later visits skip one-time texture and effect setup, including after ReloadExBoard.
            _isFirstVisitExBoard = false;
        }
    }
    /// <summary>
    /// Maps a tapped background or board texture to its slot: UR 0, UL 1, DR 2, DL 3, and an
    /// unknown name falls back to 0. Taps are ignored in Skill mode. A locked slot opens its
    /// release dialog and, on confirm, highlights the slot; an open slot starts editing on the
    /// board covering it.
    /// </summary>
    private void OnExBoardEdit(GameObject buttonObj)
    {
        if (m_Menu.exboardMode == UI_UnitEnhanceTreeMenu.ExBoardMode.Skill)
        {
            return;
        }

        int slot = 0;
        switch (buttonObj.name)
        {
            case "Texture ExBG UR":
                slot = 0; break;
            case "Texture ExBoard UR":
                slot = 0; break;
            case "Texture ExBG UL":
                slot = 1; break;
            case "Texture ExBoard UL":
                slot = 1; break;
            case "Texture ExBG DR":
                slot = 2; break;
            case "Texture ExBoard DR":
                slot = 2; break;
            case "Texture ExBG DL":
                slot = 3; break;
            case "Texture ExBoard DL":
                slot = 3; break;
        }

        if (!m_Unit.Card.GetOpenExBoardSlot(slot))
        {
            m_Menu.OpenExBoardReleseDetail(m_ReleseExBoardItems[slot], () =>
            {
                StartFade(slot);
            });
        }
        else
        {
            m_Menu.OnClickEditExBoard(slot, GetSetSlot(slot));
        }
    }

    /// <summary>
    /// 対象スロットを覆う大きいエンハンスボードのスロットを返す。なければ対象スロットを返す。
    /// </summary>
    public int GetSetSlot (int nSlot)
    {
        int[] aSlot = new int[]{0,1,3,2};
        int nNumStart = -1;
        for (int i=0; nNumStart==-1 && i<aSlot.Length; i++)
        {
            if (aSlot[i] == nSlot)
            {
                nNumStart = i;
            }
        }

        for (int i=1; i<4; i++)
        {
            int nNum = (nNumStart-i+aSlot.Length)%aSlot.Length;

            // ※ ExBoard.Slot
            var exBoardSlot = m_ExBoard.getExBoardInfo (aSlot [nNum]);
            ExBoardModel.Param userFragment = exBoardSlot == null ? null : exBoardSlot.userFragment;
            if (userFragment != null && userFragment.Size > i)
            {
                return aSlot [nNum];
            }
        }

        return nSlot;
    }

    private int m_TargetSlot;
    /// <summary>
    /// Highlights one slot: any running fade is stopped, the slot's select texture is shown black,
    /// and a 1 s ping-pong from 0 to 0.5 drives its grey level.
    /// </summary>
    public void StartFade(int slot)
    {        
        EndFade();
        m_TargetSlot = slot;
        m_TextureSelects[slot].gameObject.SetActive(true);
        m_TextureSelects[slot].color = new Color(0f, 0f, 0f, 1f);
        iTween.ValueTo(gameObject, iTween.Hash("name", tween_name_animation, "from", 0f, "to", 0.5f, "time", 1f, "looptype", iTween.LoopType.pingPong, "onupdate", "OnUpdateColor"));
    }

    private string tween_name_animation = "fadeUpdate";
    /// <summary>
    /// Stops the named fade tween and hides every select texture, leaving no slot highlighted.
    /// </summary>
    public void EndFade()
    {
        iTween.StopByName(gameObject, tween_name_animation);
        for (int i = 0; i < m_TextureSelects.Count; i++)
        { 
            m_TextureSelects[i].gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Applies the fade value as an equal grey with full alpha; 0.5 gives mid grey.
    /// </summary>
    public void OnUpdateColor(float value)
    {
        m_TextureSelects[m_TargetSlot].color = new Color(value, value, value, 1f);
    }

    //ソウルとエンハンスの編集タブ切り替え
    public void EditExBoardEnd()
    {
        m_Camera.fieldOfView = MAX_FOV;
        SetExBoardLoopEffect(true);
        EndFade();
    }

    /// <summary>
    /// Frames one slot's board for skill selection. Camera z is -2150 × 0.6 = -1290 for Size 1 and
    /// -2150 × 0.8 = -1720 for larger boards. The list is shifted 256 sideways, and y is -220 minus
    /// twice the effect parent's y: a parent y of 128 on slot 0 gives (-256, -476). Slots outside
    /// the board are dimmed and only its gems accept touches.
    /// </summary>
    public void OpenExBoardSkillStart(int slot)
    {
        m_TargetSlot = slot;

        //カメラをエンハンスボードセット画面のエンハンス選択にカメラを移動
        ExBoardTreeListModel.Board.Slot slotInfo = m_ExBoard.getExBoardInfo(slot);
        ExBoardModel.Param board = slotInfo.userFragment;
        int boardSize = board.Size;
        float[] zoomOutRateTable = new float[] { 0.6f, 0.8f, 0.8f, 0.8f };
        Vector3 position = m_Camera.transform.localPosition;
        position.z = -2150f * zoomOutRateTable[boardSize - 1];
        m_Camera.transform.localPosition = position;

        Vector3 effectParentLocalPos = m_ExBoardEffectParents[slot].transform.localPosition;
        float verticalMove = 256f;
        // Slots 0 and 2 shift the list one way and slots 1 and 3 the other.
        if (slot == 0 || slot == 2)
        {
            verticalMove *= -1f;
        }

        float addOffset = -220f;
        // A Size 2 board starting at slot 0 or 3 needs no sideways shift; one starting at 1 or 2
        // is centred vertically. Anything larger is centred both ways.
        if (boardSize == 2)
        {
            if (slot == 0 || slot == 3)
            {
                verticalMove = 0f;
            }
            else
            {
                effectParentLocalPos.y = 0f;
            }
        }
        else if (boardSize > 2)
        {
            verticalMove = 0f;
            effectParentLocalPos.y = 0f;
        }
        m_ExSkillOpenPos = new Vector3(verticalMove, addOffset - effectParentLocalPos.y * 2f, 0f);

        m_ExBoardList.transform.localPosition = m_ExSkillOpenPos;

        // Marks the slots the board covers by walking the ring 0, 1, 3, 2 from the target: a Size
        // 2 board at slot 1 covers slots 1 and 3.
        bool[] isSelectSlot = new bool[4];
        int[] slotForRelative = new int[] { 0, 1, 3, 2 };
        int nWorkPos = System.Array.FindIndex(slotForRelative, x => x == m_TargetSlot);
        for (int i = 0; i < boardSize; i++)
        {
            int activeSlot = slotForRelative[(nWorkPos + i) % slotForRelative.Length];
            isSelectSlot[activeSlot] = true;
        }

        for (int i = 0; i < m_TextureExBGs.Count; i++)
        {
            if (isSelectSlot[i])
            {
                continue;
            }
            m_TextureExBGs[i].alpha = 0.4f;
        }

        for (int i = 0; i < m_TextureExBoards.Count; i++)
        {
            if (isSelectSlot[i])
            {
                continue;
            }
            m_TextureExBoards[i].alpha = 0.4f;
        }

        for (int i = 0; i < m_ExBoardEnhanceTreeItems.Count; i++)
        {
            UI_UnitEnhanceTreeItem item = m_ExBoardEnhanceTreeItems[i];
            if (item == null)
            {
                continue;
            }
            item.SetTouchEnable(item.m_ExboardSlot == m_TargetSlot);
        }
    }


    /// <summary>
    /// Undoes OpenExBoardSkillStart: the scroll goes back to (0, -220), every slot except the
    /// target returns to full alpha, and all gems accept touches again.
    /// </summary>
    public void OpenExBoardSkillEnd()
    {
        Util.ClearPanelScroll(m_ExBoardList, new Vector3(0, -220, 0));

        for (int i = 0; i < m_TextureExBGs.Count; i++)
        {
            if (i == m_TargetSlot)
            {
                continue;
            }
            m_TextureExBGs[i].alpha = 1f;
        }

        for (int i = 0; i < m_TextureExBoards.Count; i++)
        {
            if (i == m_TargetSlot)
            {
                continue;
            }
            m_TextureExBoards[i].alpha = 1f;
        }

        for (int i = 0; i < m_ExBoardEnhanceTreeItems.Count; i++)
        {
            UI_UnitEnhanceTreeItem item = m_ExBoardEnhanceTreeItems[i];
            if (item == null)
            {
                continue;
            }
            item.SetTouchEnable(true);
        }
    }

    /// <summary>
    /// Returns to the soul board. It destroys one-shot board effects, brings the start gem back,
    /// swaps panels and label roots, saves the board zoom and restores the soul zoom, then returns
    /// to the previous BGM.
    /// </summary>
    public void OpenSoulBoard()
    {
        DestroyExBoardEffect();
        m_StartItem.transform.parent = m_ItemList.transform;
        m_StartItem.transform.localScale = Vector3.zero;
        m_StartItem.transform.localPosition = Vector3.zero;
        iTween.ScaleTo(m_StartItem, iTween.Hash("scale", Vector3.one, "time", 0.5f, "easetype", iTween.EaseType.easeOutBack));

        Vector3 scale = Vector3.one * exboardGemScale;
        for (int i = 0; i < m_ExBoardEnhanceTreeItems.Count; i++)
        {
            UI_UnitEnhanceTreeItem item = m_ExBoardEnhanceTreeItems[i];
            if (item == null)
            {
                continue;
            }
            item.SetDefaultScale(scale);
        }

        // エンハンスボードを閉じる
        m_ItemList.gameObject.SetActive(true);
        m_ExBoardList.gameObject.SetActive(false);
        labelRoot.SetActive(true);
        exboardLabelRoot.SetActive(false);
        // カメラをスキル画面用にする
        m_ExCameraPos = m_Camera.transform.localPosition;
        m_Camera.transform.localPosition = m_SoulCameraPos;
        // SoulBoard BGMの最後に戻す
        Singleton<SoundManager>.I.Play(Singleton<SoundManager>.I.m_PrevBgm, isLoop: false, onPlay: null);
    }

    /// <summary>
    /// エンハンスボードを装着する
    /// </summary>
    public void EquipExBoard(int slot, ExBoardModel.Param exboard, System.Action onComplete)
    {
        if (slot < 0 || slot > m_TextureExBoards.Count || exboard == null)
        {
            return;
        }

        m_TargetSlot = slot;

        RemoveExBoardGem(slot);
        SetExBoardTexture(slot);

        Util.RemoveiTween(m_TextureExBoards[slot].gameObject);
        m_TextureExBoards[slot].transform.localScale = Vector3.one * 1.5f; 	//デフォルトより大きくしてやって、Tweenさせることでジュッと消える効果を出す。
        iTween.ScaleTo(m_TextureExBoards[slot].gameObject, iTween.Hash("scale", Vector3.one, "time", 0.3f, "easetype", iTween.EaseType.easeInCubic, "oncomplete", new System.Action(() =>
        {
            OnCompleteEquipExBoard(exboard, onComplete);
        }), "oncompletetarget", this.gameObject));

        DestroyExBoardEffect();

        // MAXを消す可能性があるので先に消す
        if (m_ExBoardMaxLvEffect[m_TargetSlot] != null)
        {
            Singleton<EffectManager>.I.Destroy(m_ExBoardMaxLvEffect[m_TargetSlot], true);
            m_ExBoardMaxLvEffect[m_TargetSlot] = null;
        }

        for (int i = 0; i < m_ExBoardEnhanceTreeItems.Count; i++)
        {
            UI_UnitEnhanceTreeItem item = m_ExBoardEnhanceTreeItems[i];
            if (item.m_ExboardSlot != m_TargetSlot)
            {
                continue;
            }
            // The new gems are linked to the centre or their parent now, then hidden until the
            // equip animation ends.
            if (item.m_Skill.prevNo == 0)
            {
                item.SetPrevPoint(m_SpriteExCenter.transform);
            }
            else if (item.m_Skill.prevNo > 0)
            {
                UI_UnitEnhanceTreeItem parentItem = m_ExBoardEnhanceTreeItems.Find(o => (o.m_Skill.no == item.m_Skill.prevNo && o.m_ExboardSlot == item.m_ExboardSlot));
                if (parentItem != null)
                {
                    item.SetPrevItem(parentItem);
                }
            }
            item.gameObject.SetActive(false);
        }
    }
    /// <summary>
    /// Size 1 picks the Equip effect and Size 2 picks EquipSeize2, both placed under the target
    /// slot's effect parent. It then refreshes the max-level and full-board effects, runs
    /// onComplete and grows the slot's gems back with the usual 0.01 s stagger.
    /// </summary>
    private void OnCompleteEquipExBoard(ExBoardModel.Param exboard, System.Action onComplete)
    {
        m_Menu.gameObject.SetActive(true);

        int[] effectIds = { (int)ExBoardEffect.Equip, (int)ExBoardEffect.EquipSeize2 };
        int effectId = effectIds[exboard.Size - 1];
        m_ExBoardEffect[effectId] = Singleton<EffectManager>.I.Create(m_ExBoardEffectIds[effectId], m_ExBoardEffectParents[m_TargetSlot].transform);
        m_ExBoardEffect[effectId].PlayDefault();
        m_ExBoardEffect[effectId].Parent = m_ExBoardEffectParents[m_TargetSlot].transform;
        m_ExBoardEffect[effectId].isDependScale = false;
        m_ExBoardEffect[effectId].LocalRotation = m_ExBoardEffectParents[m_TargetSlot].transform.localRotation;
        m_ExBoardEffect[effectId].LocalScale = Vector3.one;


        Singleton<SoundManager>.I.Play(SoundManager.SE.exboard_on, false);

        //装備MAXになっているなら、ループエフェクト再生
        if (isExBoardMaxLv(m_TargetSlot))
        {
            PlayExBoardMaxLvEffect(m_TargetSlot);
        }

        m_TextureExBoards[m_TargetSlot].transform.localScale = Vector3.one;
        PlayMaxSetExBoardEffect();

        //コールバック
        if (onComplete != null)
        {
            onComplete();
        }

        //発生させる
        int j = 0;
        for (int i = 0; i < m_ExBoardEnhanceTreeItems.Count; i++)
        {
            UI_UnitEnhanceTreeItem item = m_ExBoardEnhanceTreeItems[i];
            if (item.m_ExboardSlot != m_TargetSlot)
            {
                continue;
            }

            item.gameObject.SetActive(true);
            item.transform.localScale = Vector3.zero;
            item.m_SimpleLine.transform.localScale = new Vector3(1f, 0f, 1f);
            iTween.ScaleTo(item.gameObject, iTween.Hash("scale", Vector3.one * exboardGemScale, "time", 0.2f, "delay", j * 0.01f, "oncomplete", "OnCompleteAppear"));
            j++;
        }
    }

    /// <summary>
    /// Takes a board off a slot only when its texture is showing; otherwise nothing happens. The
    /// menu is hidden, the off sound plays and the slot's max-level effect is destroyed before the
    /// removal completes immediately.
    /// </summary>
    public void RemoveExBoard(int slot, System.Action onComplete)
    {
        if (slot < 0 || slot > m_TextureExBoards.Count || !m_TextureExBoards[slot].isActiveAndEnabled)
        {
            return;
        }

        m_Menu.gameObject.SetActive(false);

        m_TargetSlot = slot;
        Singleton<SoundManager>.I.Play(SoundManager.SE.exboard_off, false);

        // MAXを消す可能性があるので先に消す
        if (m_ExBoardMaxLvEffect[m_TargetSlot] != null)
        {
            Singleton<EffectManager>.I.Destroy(m_ExBoardMaxLvEffect[m_TargetSlot], true);
            m_ExBoardMaxLvEffect[m_TargetSlot] = null;
        }

        OnCompleteRemoveExBoard(onComplete);
    }

    /// <summary>
    /// Hides the slot's texture, runs onComplete, then drops the full-board loop, since the board
    /// set is no longer complete, and destroys the slot's gems and labels.
    /// </summary>
    private void OnCompleteRemoveExBoard(System.Action onComplete)
    {
        m_Menu.gameObject.SetActive(true);
        m_TextureExBoards[m_TargetSlot].gameObject.SetActive(false);

        //コールバック
        if (onComplete != null)
        {
            onComplete();
        }

        int effectId = (int)ExBoardEffect.MaxLoop;
        if (m_ExBoardEffect[effectId] != null)
        {
            Singleton<EffectManager>.I.Destroy(m_ExBoardEffect[effectId], true);
            m_ExBoardEffect[effectId] = null;
        }

        RemoveExBoardGem(m_TargetSlot);
    }

    /// <summary>
    /// Destroys the one-shot effects — equip, max start and the two opening ones — and nulls their
    /// entries. The two loop effects and the release effect are left alone.
    /// </summary>
    private void DestroyExBoardEffect()
    {
        int[] destroyIds = { (int)ExBoardEffect.Equip, (int)ExBoardEffect.EquipSeize2, (int)ExBoardEffect.MaxStart2, (int)ExBoardEffect.MaxStart2Size2, (int)ExBoardEffect.Start, (int)ExBoardEffect.Start2 };
        foreach (int id in destroyIds)
        {
            if (m_ExBoardEffect[id] != null)
            {
                Singleton<EffectManager>.I.Destroy(m_ExBoardEffect[id], true);
            }
            m_ExBoardEffect[id] = null;
        }
    }

    /// <summary>
    /// Shows or hides the ordinary and full-board loop effects; showing also restarts them.
    /// </summary>
    private void SetExBoardLoopEffect(bool active)
    {
        int[] loopIds = { (int)ExBoardEffect.NormalLoop2, (int)ExBoardEffect.MaxLoop };
        foreach (int id in loopIds)
        {
            if (m_ExBoardEffect[id] != null)
            {
                m_ExBoardEffect[id].gameObject.SetActive(active);
                if (active)
                {
                    m_ExBoardEffect[id].PlayDefault();
                }
            }
        }
    }

    /// <summary>
    /// Returns at once whether every gem in slot is learned. Only then, and only for a slot with a
    /// board, does it load the board's max effects and play the cutscene: gems shrink from 2 s,
    /// while the list moves back and the camera pulls to z -1850 over 1.6 s after 1.5 s. The gem
    /// action follows.
    /// </summary>
    public bool PlayExBoardMaxLv(int slot, System.Action onComplete)
    {
        bool ret = isExBoardMaxLv(slot);

        m_TargetSlot = slot;

        ExBoardTreeListModel.Board.Slot exboard = m_ExBoard.getExBoardInfo(m_TargetSlot);
        if (ret && exboard != null && exboard.isExBoard)
        {
            //エフェクトパスを登録
            List<string> paths = new List<string>();
            paths.Add(AssetModel.Effect.GetAssetPath(exboard.userFragment.LvMaxStartEffect));
            paths.Add(AssetModel.Effect.GetAssetPath(exboard.userFragment.LvMaxLoopEffect));

            Singleton<ResourceManager>.I.LoadAsyncRequest(paths, this, asset =>
            {
                if (asset == null || asset.Error != App.Network.Error.None)
                {
                    return;
                }

                // Loaded effect paths join m_Paths so they stay associated with this screen.
                m_Paths.AddRange(paths);

                HideLabels();
                m_Menu.gameObject.SetActive(false);
                m_ExBoardList.gameObject.GetComponent<UIScrollView>().enabled = false;
                lookTarget = null;
                isPlayingLimitBreak = true;

                int nCount = 0;
                for (int i = 0; i < m_ExBoardEnhanceTreeItems.Count; i++)
                {
                    UI_UnitEnhanceTreeItem item = m_ExBoardEnhanceTreeItems[i];
                    if (slot != item.m_ExboardSlot)
                    {
                        continue;
                    }

                    item.gameObject.SetActive(true);
                    item.transform.localScale = Vector3.one * exboardGemScale;
                    item.m_SimpleLine.transform.localScale = new Vector3(1f, 0f, 1f);
                    // Gems shrink 0.03 s apart after a 2 s delay, while the list and camera are
                    // already moving.
                    iTween.ScaleTo(item.gameObject, iTween.Hash("scale", Vector3.zero, "time", 0.3f, "delay", 2f + nCount * 0.03f, "easetype", iTween.EaseType.easeInOutBack));
                    nCount++;
                }

                // ※ エンハンスボードを移動
                m_ExSkillLvMaxPos = m_ExBoardList.transform.localPosition;
                iTween.ValueTo(gameObject, iTween.Hash("name", "expos", "from", 0f, "to", 1f, "time", 1.6f, "delay", 1.5f, "onupdate", "onUpdateExBoardPosition"));

                // ※ カメラを引く
                iTween.MoveTo(m_Camera.gameObject, iTween.Hash("z", -1850f, "islocal", true, "time", 1.6f, "delay", 1.5f, "oncomplete", new System.Action(() =>
                {
                    onCompleteExBoardGemAction(exboard, onComplete);
                }), "oncompletetarget", this.gameObject));

            }, true, false, true);
        }

        return ret;
    }

    /// <summary>
    /// Lerps the list from the position saved at cutscene start toward the skill-view offset; at
    /// 0.5 it sits halfway.
    /// </summary>
    private void onUpdateExBoardPosition(float val)
    {
        Vector3 pos = (m_ExSkillOpenPos - m_ExSkillLvMaxPos) * val + m_ExSkillLvMaxPos;
        m_ExBoardList.transform.localPosition = pos;
    }

    /// <summary>
    /// Shakes the board for 2.5 s after 0.8 s, then onCompleteExBoardMaxLvEffect swaps in the
    /// board's own start effect. Meanwhile camera1 runs 0 to 0.3 over 6 s, ending at 46.8°, and
    /// hands onComplete to onCompleteExBoardMaxLv. The max start effect is chosen by Size: 1 gives
    /// MaxStart2 and 2 gives MaxStart2Size2.
    /// </summary>
    private void onCompleteExBoardGemAction(ExBoardTreeListModel.Board.Slot exboard, System.Action onComplete)
    {
        iTween.ShakePosition(m_TextureExBoards[m_TargetSlot].gameObject, iTween.Hash("x", 0.01f, "y", 0.01f, "time", 2.5f, "delay", 0.8f, "oncomplete", "onCompleteExBoardMaxLvEffect", "oncompletetarget", this.gameObject));
        iTween.ValueTo(gameObject, iTween.Hash("name", "camera1", "from", 0, "to", 0.3f, "time", 6f, "onupdate", "OnUpdateLimitBreakCamera1", "oncomplete", "onCompleteExBoardMaxLv", "oncompleteparams", onComplete));

        int[] effectIds = { (int)ExBoardEffect.MaxStart2, (int)ExBoardEffect.MaxStart2Size2 };
        int effectId = effectIds[exboard.userFragment.Size - 1];
        m_ExBoardEffect[effectId] = Singleton<EffectManager>.I.Create(m_ExBoardEffectIds[effectId], m_ExBoardEffectParents[m_TargetSlot].transform);
        m_ExBoardEffect[effectId].Parent = m_ExBoardEffectParents[m_TargetSlot].transform;
        m_ExBoardEffect[effectId].isDependScale = false;
        m_ExBoardEffect[effectId].isDependRotation = false;
        m_ExBoardEffect[effectId].LocalPosition = Vector3.zero;
        m_ExBoardEffect[effectId].LocalScale = Vector3.one;
        m_ExBoardEffect[effectId].LocalRotation = m_TextureExBoards[m_TargetSlot].transform.localRotation;
        m_ExBoardEffect[effectId].gameObject.SetActive(true);
        m_ExBoardEffect[effectId].PlayDefault();

        Singleton<SoundManager>.I.Play(SoundManager.SE.exboard_jinari, false);
    }

    /// <summary>
    /// Clears the one-shot effects and puts the board's own LvMaxStartEffect on the target slot,
    /// matching the board's rotation, then plays the finish sound.
    /// </summary>
    private void onCompleteExBoardMaxLvEffect()
    {
        DestroyExBoardEffect();

        ExBoardTreeListModel.Board.Slot exboard = m_ExBoard.getExBoardInfo(m_TargetSlot);
        if (exboard != null && exboard.isExBoard)
        {
            int effectId = exboard.userFragment.LvMaxStartEffect;
            m_ExBoardMaxLvEffect[m_TargetSlot] = Singleton<EffectManager>.I.Create(effectId, m_ExBoardEffectParents[m_TargetSlot].transform);
            m_ExBoardMaxLvEffect[m_TargetSlot].Parent = m_ExBoardEffectParents[m_TargetSlot].transform;
            m_ExBoardMaxLvEffect[m_TargetSlot].isDependScale = false;
            m_ExBoardMaxLvEffect[m_TargetSlot].isDependRotation = false;
            m_ExBoardMaxLvEffect[m_TargetSlot].LocalPosition = Vector3.zero;
            m_ExBoardMaxLvEffect[m_TargetSlot].LocalRotation = m_TextureExBoards[m_TargetSlot].transform.localRotation;
            m_ExBoardMaxLvEffect[m_TargetSlot].LocalScale = Vector3.one;
            m_ExBoardMaxLvEffect[m_TargetSlot].PlayDefault();
        }

        Singleton<SoundManager>.I.Play(SoundManager.SE.charagacha_lowrare, false);
    }

    /// <summary>
    /// Ends the max-level cutscene. It restores labels, field of view, scroll and menu, re-grows
    /// the slot's gems, starts the max loop and runs onComplete.
    /// </summary>
    private void onCompleteExBoardMaxLv(System.Action onComplete)
    {
        isPlayingLimitBreak = false;

        ShowLabels();
        m_Camera.fieldOfView = MAX_FOV;
        Util.ClearPanelScroll(m_ExBoardList, new Vector3(0, -220, 0));
        m_ExBoardList.gameObject.GetComponent<UIScrollView>().enabled = true;
        m_Menu.gameObject.SetActive(true);

        int nCount = 0;
        for (int i = 0; i < m_ExBoardEnhanceTreeItems.Count; i++)
        {
            UI_UnitEnhanceTreeItem item = m_ExBoardEnhanceTreeItems[i];
            if (m_TargetSlot != item.m_ExboardSlot)
            {
                continue;
            }

            item.gameObject.SetActive(true);
            item.transform.localScale = Vector3.zero;
            item.m_SimpleLine.transform.localScale = new Vector3(1f, 0f, 1f);
            iTween.ScaleTo(item.gameObject, iTween.Hash("scale", Vector3.one * exboardGemScale, "time", 0.2f, "delay", nCount * 0.01f, "oncomplete", "OnCompleteAppear"));
            nCount++;
        }

        PlayExBoardMaxLvEffect(m_TargetSlot);

        //コールバック
        if (onComplete != null)
        {
            onComplete();
        }
    }

    /// <summary>
    /// True only when slot has at least one gem and every one is learned; an empty slot returns
    /// false.
    /// </summary>
    public bool isExBoardMaxLv(int slot)
    {
        bool ret = true;
        int nEnableBoard = 0;

        for (int i = 0; i < m_ExBoardEnhanceTreeItems.Count; i++)
        {
            UI_UnitEnhanceTreeItem item = m_ExBoardEnhanceTreeItems[i];
            if (slot != item.m_ExboardSlot)
            {
                continue;
            }

            nEnableBoard++;
            if (!item.m_Skill.IsLearned ())
            {
                ret = false;
                break;
            }
        }

        return ret && nEnableBoard > 0;
    }

    /// <summary>
    /// Replaces the slot's max-level effect with the board's loop effect, which is created only
    /// after its asset loads. The replay below runs immediately, so it restarts the other slots'
    /// effects, while the new one appears later.
    /// </summary>
    private void PlayExBoardMaxLvEffect(int slot)
    {
        if (slot < 0 && slot >= m_ExBoardMaxLvEffect.Length)
        {
            return;
        }

        if (m_ExBoardMaxLvEffect[slot] != null)
        {
            Singleton<EffectManager>.I.Destroy(m_ExBoardMaxLvEffect[slot], true);
            m_ExBoardMaxLvEffect[slot] = null;
        }

        ExBoardTreeListModel.Board.Slot exboard = m_ExBoard.getExBoardInfo(slot);
        if (exboard != null && exboard.isExBoard)
        {
            List<string> paths = new List<string>();
            paths.Add(AssetModel.Effect.GetAssetPath(exboard.userFragment.LvMaxLoopEffect));
            Singleton<ResourceManager>.I.LoadAsyncRequest(paths, this, asset =>
            {
                if (asset == null || asset.Error != App.Network.Error.None)
                {
                    return;
                }

                m_Paths.AddRange(paths);

                int effectId = exboard.userFragment.LvMaxLoopEffect;
                m_ExBoardMaxLvEffect[slot] = Singleton<EffectManager>.I.Create(effectId, m_ExBoardEffectParents[slot].transform);
                m_ExBoardMaxLvEffect[slot].Parent = m_ExBoardEffectParents[slot].transform;
                m_ExBoardMaxLvEffect[slot].isDependScale = false;
                m_ExBoardMaxLvEffect[slot].isDependRotation = false;
                m_ExBoardMaxLvEffect[slot].LocalPosition = Vector3.zero;
                m_ExBoardMaxLvEffect[slot].LocalScale = Vector3.one;
                m_ExBoardMaxLvEffect[slot].LocalRotation = m_TextureExBoards[slot].transform.localRotation;
            }, true, false, true);
        }

        for (int i = 0; i < m_ExBoardMaxLvEffect.Length; i++)
        {
            EffectController eff = m_ExBoardMaxLvEffect[i];
            if (eff != null)
            {
                eff.PlayDefault();
            }
        }
    }

    /// <summary>
    /// 指定のエンハンスボードが装着されているか
    /// </summary>
    public bool isExBoardEquip(int slot)
    {
        if (slot < 0 && slot >= m_TextureExBoards.Count)
        {
            return false;
        }

        return m_TextureExBoards[slot].isActiveAndEnabled;
    }

    /// <summary>
    /// 指定スロットのゲートキーパーとラベルを破棄
    /// </summary>
    private void RemoveExBoardGem(int slot)
    {
        int i = 0;
        while (i < m_ExBoardEnhanceTreeItems.Count)
        {
            UI_UnitEnhanceTreeItem gk = m_ExBoardEnhanceTreeItems[i];
            if (gk.m_ExboardSlot == slot)
            {
                GameObject.Destroy(gk.gameObject);
                m_ExBoardEnhanceTreeItems.Remove(gk);
            }
            else
            {
                i++;
            }
        }

        int j = 0;
        while (j < m_ExBoardEnhanceTreeItemLabels.Count)
        {
            UI_UnitEnhanceTreeItemLabel label = m_ExBoardEnhanceTreeItemLabels[j];
            if (label.parent.m_ExboardSlot == slot)
            {
                GameObject.Destroy(label.gameObject);
                m_ExBoardEnhanceTreeItemLabels.Remove(label);
            }
            else
            {
                j++;
            }
        }
    }

    /// <summary>
    /// Builds one equipped slot. The texture is hidden and loaded asynchronously: Size 1 uses 512
    /// wide anchored bottom-left and Size 2 uses 1024 anchored bottom-centre. The gems and labels
    /// are created at once, at skill.pos × 0.65 under the slot texture. When every skill is
    /// learned, including when the board has none, the max loop starts.
    /// </summary>
    private void SetExBoardTexture(int slot)
    {
        if (!m_ExBoard.isExBoardInSlot(slot))
        {
            return;
        }

        //変数設定
        ExBoardTreeListModel.Board.Slot slotInfo = m_ExBoard.getExBoardInfo(slot);
        ExBoardModel.Param boardModel = slotInfo.userFragment;
        string path         = slotInfo.userFragment.GetImagePath();
        UITexture downloadTex = m_TextureExBoards[slot];

        //エンハンスボードを装着する
        m_TextureExBoards[slot].gameObject.SetActive(false);
        Singleton<ResourceManager>.I.LoadAsyncRequest(path, this, asset =>
        {
            if (downloadTex != null && asset != null && asset.asset != null)
            {
                downloadTex.gameObject.SetActive(true);
                downloadTex.mainTexture = asset.asset as Texture2D;
                if (boardModel.Size == 1)
                {
                    downloadTex.width = BOARDWIDTH;
                    downloadTex.pivot = UIWidget.Pivot.BottomLeft;
                    downloadTex.transform.localPosition = Vector3.zero;
                }
                else if (boardModel.Size == 2)
                {
                    downloadTex.width = 1024;
                    downloadTex.pivot = UIWidget.Pivot.Bottom;
                    downloadTex.transform.localPosition = Vector3.zero;
                }
            }
        }, true, false, true);

        //展開位置を調べつつ、スキルゲートキーパーを生成
        bool isAllLearned = true;
        
        // Gems are parented to the slot texture so they move, shake and scale with the board.
        foreach (var skill in m_ExBoard.getExBoardInfo(slot).skillTree) 
        {
            GameObject obj = Instantiate(Resources.Load("UI/Prefabs/SoulBoard/UI_UnitEnhanceTreeItem")) as GameObject;
            obj.transform.parent = m_TextureExBoards[slot].transform;
            obj.transform.localScale = Vector3.zero;
            obj.transform.localPosition = skill.pos * 0.65f;

            UI_UnitEnhanceTreeItem temp = obj.GetComponent<UI_UnitEnhanceTreeItem>();
            temp.m_ParentTree = this;
            temp.m_OnClick = (item) =>
            {
                FocusPosition(item.transform.position);
                m_Menu.OpenExBoardDetail(item);
            };
            temp.Setup(skill, m_Camera, slot);
            
            m_ExBoardEnhanceTreeItems.Add(temp);

            //Label
            UI_UnitEnhanceTreeItemLabel label = ((GameObject)Instantiate(Resources.Load("UI/Prefabs/SoulBoard/UI_UnitEnhanceTreeItemLabel"))).GetComponent<UI_UnitEnhanceTreeItemLabel>();
            label.transform.parent = exboardLabelRoot.transform;
            label.transform.localPosition = Vector3.zero;
            label.transform.localScale = Vector3.one;
            temp.m_Label = label;
            label.parentCamera = m_2DCamera;
            label.parent = temp;
            label.text.text = skill.effectTypeName;
            // Labels keep the slot number so they can be told apart by board.
            label.m_ExBoardSlot = slot;
            m_ExBoardEnhanceTreeItemLabels.Add(label);

            if (isAllLearned)
            {
                if (!skill.IsLearned())
                {
                    isAllLearned = false;
                }
            }
        }

        if (isAllLearned)
        {
            PlayExBoardMaxLvEffect(slot);
        }
    }

    /// <summary>
    /// Adds up the Size of every equipped board, so one Size 2 board counts for two slots. When the
    /// sum reaches SlotNum, the full-board loop is recreated over the whole list; otherwise it
    /// stays removed.
    /// </summary>
    private void PlayMaxSetExBoardEffect()
    {
        int nEnableSlot = 0;
        for (int i = 0; i < UnitExBoardModel.SlotNum; i++)
        {
            ExBoardTreeListModel.Board.Slot exboard = m_ExBoard.getExBoardInfo(i);
            if (exboard != null && exboard.isExBoard)
            {
                nEnableSlot += exboard.userFragment.Size;
            }
        }

        bool isMaxBoard = nEnableSlot >= UnitExBoardModel.SlotNum;
        int effectId = (int)ExBoardEffect.MaxLoop;
        if (m_ExBoardEffect[effectId] != null)
        {
            Singleton<EffectManager>.I.Destroy(m_ExBoardEffect[effectId], true);
        }
        m_ExBoardEffect[effectId] = null;

        if (isMaxBoard)
        {
            m_ExBoardEffect[effectId] = Singleton<EffectManager>.I.Create(m_ExBoardEffectIds[effectId], m_ExBoardList.transform);
            m_ExBoardEffect[effectId].Parent = m_ExBoardList.transform;
            m_ExBoardEffect[effectId].isDependScale = false;
            m_ExBoardEffect[effectId].LocalPosition = Vector3.zero;
            m_ExBoardEffect[effectId].LocalScale = Vector3.one;
            m_ExBoardEffect[effectId].PlayDefault();
            m_ExBoardEffect[effectId].gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// エンハンスボードを解放する
    /// </summary>
    public void ReleseExBoard(int slot, System.Action onComplete)
    {
        m_TargetSlot = slot;

        EndFade();

        m_ExBoardList.transform.localPosition = new Vector3(0, -220, 0);
        isPlayingLimitBreak = true;

        HideLabels();
        m_Menu.gameObject.SetActive(false);
        m_ExBoardList.gameObject.GetComponent<UIScrollView>().enabled = false;

        // カメラを解放用に移動
        Vector3 pos = m_Camera.transform.localPosition;
        pos.z = -1480f;
        m_Camera.transform.localPosition = pos;
        
        lookTarget = m_ExBoardModelParents[slot];
        m_ExBoardModelParents[slot].transform.localScale = Vector3.one * 1.5f; //デフォルトより大きくしてやって、Tweenさせることでジュッと消える効果を出す。
        m_ExBoardModelParents[slot].SetActive(true);
        iTween.ScaleTo(m_ExBoardModelParents[slot].gameObject, iTween.Hash("scale", Vector3.one * 0.62f, "time", 0.5f, "easetype", iTween.EaseType.easeInCubic, "oncomplete", "onCompleteExBoardRuneAction", "oncompletetarget", this.gameObject));

        // 寄っていく
        iTween.ValueTo(gameObject, iTween.Hash("name", "camera1", "from", 0f, "to", 0.5f, "time", 4f, "onupdate", "OnUpdateLimitBreakCamera1", "oncomplete", "onCompleteReleseExBoardAction", "oncompleteparams", onComplete));
    }

    /// <summary>
    /// Shakes the lock texture, places the release effect and plays two sounds. The lock texture
    /// fades from 1 to 0 over 1 s after a 2 s delay, and the rune is flattened to zero depth after
    /// 2.5 s.
    /// </summary>
    private void onCompleteExBoardRuneAction()
    {
        iTween.ShakePosition(m_TextureExBoards[m_TargetSlot].gameObject, iTween.Hash("x", 0.01f, "y", 0.01f, "time", 0.5f));

        //バチバチエフェクト
        int effectId = (int)ExBoardEffect.Relese;
        m_ExBoardEffect[effectId] = Singleton<EffectManager>.I.Create(m_ExBoardEffectIds[effectId], m_ExBoardEffectParents[m_TargetSlot].transform);
        m_ExBoardEffect[effectId].Parent = m_ExBoardEffectParents[m_TargetSlot].transform;
        m_ExBoardEffect[effectId].isDependScale = false;
        m_ExBoardEffect[effectId].isDependRotation = false;
        m_ExBoardEffect[effectId].LocalPosition = Vector3.zero;
        m_ExBoardEffect[effectId].LocalRotation = m_TextureExBoards[m_TargetSlot].transform.localRotation;
        m_ExBoardEffect[effectId].LocalScale = Vector3.one;
        m_ExBoardEffect[effectId].PlayDefault();

        finishSound = false;
        iTween.ValueTo(gameObject, iTween.Hash("name", "exboard", "from", 1f, "to", 0f, "time", 1f, "delay", 2f, "onupdate", "onUpdateReleaseExBoard"));
        iTween.ScaleTo(m_ExBoardModelParents[m_TargetSlot].gameObject, iTween.Hash("z", 0f, "time", 0.5f, "delay", 2.5f));

        Singleton<SoundManager>.I.Play(SoundManager.SE.exboard_on, false);
        Singleton<SoundManager>.I.Play(SoundManager.SE.charagacha_lowrare, false);
    }

    private bool finishSound = false;
    /// <summary>
    /// The finish sound plays once, when alpha first reaches 0.2; finishSound is reset each time
    /// the fade starts.
    /// </summary>
    private void onUpdateReleaseExBoard(float val)
    {
        m_TextureExBoards[m_TargetSlot].alpha = val;
        if (val <= 0.2f && finishSound == false)
        {
            finishSound = true;
            Singleton<SoundManager>.I.Play(SoundManager.SE.charagacha_lowrare, false);
        }
    }

    /// <summary>
    /// Ends the release cutscene. The lock texture returns to full alpha but is hidden and the rune
    /// hidden, then the scroll is reset, UI returned and onComplete run.
    /// </summary>
    private void onCompleteReleseExBoardAction(System.Action onComplete)
    {
        isPlayingLimitBreak = false;

        ShowLabels();
        m_Camera.fieldOfView = MAX_FOV;
        m_TextureExBoards[m_TargetSlot].alpha = 1f;
        m_TextureExBoards[m_TargetSlot].gameObject.SetActive(false);
        m_ExBoardModelParents[m_TargetSlot].gameObject.SetActive(false);
        Util.ClearPanelScroll(m_ExBoardList, new Vector3(0, -220, 0));
        m_ExBoardList.gameObject.GetComponent<UIScrollView>().enabled = true;
        m_Menu.gameObject.SetActive(true);

        if (onComplete != null)
        {
            onComplete();
        }
    }

    /// <summary>
    /// Runs when the start gem finishes popping in on the enhance board. It is skipped once the
    /// first-visit flag is saved. The talk has three pages, or four in the Tutorial state, and
    /// closing it saves the flag and opens the help page.
    /// </summary>
    void OpenExBoardTutorial()
    {
        if (Singleton<GlobalDataManager>.I.m_CommonSaveData.read.IsTutorial(READ_FLG_EX_SOULBOARD_FIRST))
        {
            return;
        }

        var simpleTalk = CreateSimpleTalk(Singleton<UIManager>.I.SystemGUIParent);

        UI_SimpleTalk.OpenInfo info = new UI_SimpleTalk.OpenInfo();
        info.m_ColorBG = new Color(0f, 0f, 0f, 0.7f);
        UI_SimpleTalk.PageInfo page0 = new UI_SimpleTalk.PageInfo();
        page0.m_Body = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.EXBOARD_RELEASE_TUT_01);
        page0.SetCharacter(CardModel.Param.NPCIndex.Baron);
        info.m_PageInfos.Add(page0);
        UI_SimpleTalk.PageInfo page1 = new UI_SimpleTalk.PageInfo();
        page1.m_Body = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.EXBOARD_RELEASE_TUT_02);
        page1.SetCharacter(CardModel.Param.NPCIndex.Baron);
        info.m_PageInfos.Add(page1);
        UI_SimpleTalk.PageInfo page2 = new UI_SimpleTalk.PageInfo();
        page2.m_Body = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.EXBOARD_RELEASE_TUT_03);
        page2.SetCharacter(CardModel.Param.NPCIndex.Baron);
        info.m_PageInfos.Add(page2);
        // チュートリアルの時はページを追加する
        if(m_ExBoardState == ExBoardState.Tutorial)
        {
            UI_SimpleTalk.PageInfo page3 = new UI_SimpleTalk.PageInfo();
            page3.m_Body = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.EXBOARD_RELEASE_TUT_04);
            page3.SetCharacter(CardModel.Param.NPCIndex.Baron);
            info.m_PageInfos.Add(page3);
        }

        simpleTalk.Open(info, () =>
        {
            Singleton<GlobalDataManager>.I.m_CommonSaveData.read.SetTutorial(READ_FLG_EX_SOULBOARD_FIRST);
            DestroySimpleTalk();
            OpenDescription();
        });
    }

    public void OpenDescription()
    {
        var url = GlobalDataManager.NotificationUrl_ExSoulBoardHelp;
        Singleton<NotificationManager>.I.Open(url);
    }

    /// <summary>
    /// Save key marking that the first-visit talk has been seen.
    /// </summary>
    private static string READ_FLG_EX_SOULBOARD_FIRST = "ex_soul_board_first";

    /// <summary>
    /// エンハンスボードの解放全解除
    /// </summary>
    public void ReloadExBoard()
    {
        if (!m_IsRequestExBoard)
        {
            return;
        }

        for (int i = 0; i < 4; i++)
        {
            RemoveExBoardGem(i);
        }

        m_IsRequestExBoard = false;
        DestroyExBoardEffect();

        OpenExBoard();
    }
}
