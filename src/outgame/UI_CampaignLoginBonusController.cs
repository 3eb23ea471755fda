/*
 * Plays the campaign login bonus sequence for a list of campaigns, one campaign at a time. Open
 * stores the list and the end callback and enters a setup state, and from then on each state
 * object gets the view events through Raise and picks the next state through the shared
 * StateContext. Setup loads the current campaign's assets over several frames, instantiates the
 * root prefab and attaches the view components to named child nodes. The states then stamp today
 * or play the last-day effect, show today's rewards, and let the player browse the catalog until
 * OK is pressed. After each campaign the views and loaded resources are destroyed and setup
 * restarts for the next index, until the list is used up and the end callback runs.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public partial class UI_CampaignLoginBonusController : MonoBehaviour, UI_CampaignLoginBonusViewBase.IViewEventListener
{
    #region Constant

    /// <summary>
    /// Filled with a prefab file name by GetViewRootResourcePath, whose path is both queued in
    /// LoadResources and loaded synchronously in InstantiateRoot, so both uses must resolve to the
    /// same asset.
    /// </summary>
    private const string RESOURCE_PATH_FORMAT = "OutGame/CampaignLoginBonus/Prefabs/{0}";

    /// <summary>
    /// Child node names looked up under the instantiated root, or under ViewMain's ChildRoot for
    /// the today and catalog views; if a prefab node is renamed, Find returns null and setup fails
    /// on the next member access.
    /// </summary>
    private const string NODE_PATH_TOUCH_GUARD = "TouchGuard";
    private const string NODE_PATH_CATALOG_GUARD_BLACK = "CatalogGuardBlack";
    private const string NODE_PATH_VIEW_MAIN = "ViewMain";
    private const string NODE_PATH_VIEW_TODAY = "ViewToday";
    private const string NODE_PATH_VIEW_CATALOG = "ViewCatalog";
    private const string NODE_PATH_DIALOG_REWARD_INFO = "DialogRewardInfo";

    #endregion

    #region SerializeField

    /// <summary>
    /// These inspector values are not used by the controller itself; they are copied onto the
    /// catalog and today views before each of those views runs Build.
    /// </summary>
    [SerializeField]
    private int m_ViewCatalogIconColumnMax;

    [SerializeField]
    private int m_ViewTodayIconExpanding;
    [SerializeField]
    private int m_ViewTodayColumnMax;
    [SerializeField]
    private float m_ViewTodayIconMargin;

    #endregion

    #region Field

    /// <summary>
    /// Invoked only once, when StateEnd finds no further campaign left in the list.
    /// </summary>
    private Action m_OnEnd;

    //表示するボーナスリスト
    private List<DailyBonusModel.CampaignLoginBonus> m_BonusList;

    private GameObject m_TouchGuard;
    private GameObject m_CatalogGuardBlack;
    private GameObject m_ViewRoot;
    private UI_CampaignLoginBonusViewMain m_ViewMain;
    private UI_CampaignLoginBonusViewCatalog m_ViewCatalog;
    private UI_CampaignLoginBonusViewToday m_ViewToday;
    private UI_CampaignLoginBonusDialogRewardInfo m_Dialog;

    /// <summary>
    /// Index into m_BonusList of the campaign being shown. Every CurrentBonus read depends on it,
    /// and it only advances in StateEnd after the main view has closed.
    /// </summary>
    private int m_BonusListIndex;

    /// <summary>
    /// Holds the active state; Open and the states themselves are the only callers of ChangeState.
    /// </summary>
    private StateContext Context = new StateContext();

    #endregion

    #region Properties

    private UI_CampaignLoginBonusViewMain ViewMain { get { return m_ViewMain; } }
    private UI_CampaignLoginBonusViewCatalog ViewCatalog { get { return m_ViewCatalog; } }
    private UI_CampaignLoginBonusViewToday ViewToday { get { return m_ViewToday; } }
    private UI_CampaignLoginBonusDialogRewardInfo Dialog { get { return m_Dialog; } }

    /// <summary>
    /// Indexes the list directly, so it throws if the list is empty or the index has passed the
    /// end; IsBonusEnd has to be checked after Next before this is read again.
    /// </summary>
    private DailyBonusModel.CampaignLoginBonus CurrentBonus { get { return m_BonusList[m_BonusListIndex]; } }

    #endregion

    #region Public

    /// <summary>
    /// Precondition: bonusList must hold at least one campaign, because entering StateSetup
    /// immediately reads CurrentBonus to build the load list.
    /// </summary>
    public void Open(List<DailyBonusModel.CampaignLoginBonus> bonusList, System.Action onEnd)
    {
        m_OnEnd = onEnd;
        m_BonusListIndex = 0;
        m_BonusList = bonusList;
        Context.ChangeState(new StateSetup(this));
    }

    #endregion

    #region Private

    private void Next()
    {
        ++m_BonusListIndex;
    }

    private void CallEndAction()
    {
        Util.SafeInvoke(m_OnEnd);
    }

    /// <summary>
    /// True when the campaign's day value equals its Days count, for example Days 7 and day 7. This
    /// choice selects the last-day effect instead of the stamp in setup, and makes StateTodayView
    /// skip the catalog.
    /// </summary>
    private bool IsBonusLastDay()
    {
        return (CurrentBonus.Days == CurrentBonus.day);
    }

    /// <summary>
    /// Checked right after Next. For a list of 2, the index reaches 2 after the second campaign,
    /// and the sequence ends.
    /// </summary>
    private bool IsBonusEnd()
    {
        return m_BonusListIndex >= m_BonusList.Count;
    }

    private void EnableTouchGuard(bool on)
    {
        m_TouchGuard.SetActive(on);
    }

    private void EnableCatalogGuardBlack(bool on)
    {
        m_CatalogGuardBlack.SetActive(on);
    }

    /// <summary>
    /// １フレームに収めたくない初期化処理
    /// </summary>
    private IEnumerator ProcessSetup(System.Action onEnd)
    {
        // Everything after this relies on the assets already being loaded, because InstantiateRoot
        // and CreateCatalogView use the synchronous Load.
        yield return StartCoroutine(LoadResources());

        InstantiateRoot();

        yield return null;

        // Runs before the view components are added, so every label already in the prefab,
        // including inactive ones, has the main font when the views build.
        SetupFont();

        yield return null;

        // The today and catalog views are found under ViewMain's ChildRoot, so the main view must
        // be created first.
        CreateMainView();
        CreateTodayView();

        yield return null;

        CreateCatalogView();
        CreateDialogRewardInfo();

        yield return null;

        // onEnd is StateSetup's continuation, which picks the first animation state once every
        // view exists.
        Util.SafeInvoke(onEnd);
    }

    /// <summary>
    /// Builds the asset list for the current campaign, then waits by polling once per frame until
    /// the resource manager reports the batch done. The batch is registered with this component as
    /// owner, so DestroyViews can unload it all at once.
    /// </summary>
    private IEnumerator LoadResources()
    {
        var currentBonus = CurrentBonus;
        List<string> resources = new List<string>
        {
            GetViewRootResourcePath(),
            currentBonus.BGAssetPath,
            currentBonus.StampAssetPath,
        };

        // Today and the last day are displayed with every one of their rewards (today view and
        // last-day icon), and other days with only their display reward. For Days 7 and today
        // index 2, days 2 and 6 add all their reward textures and the other five days add one
        // each.
        var today = currentBonus.TodayRewardIndex;
        var lastDay = currentBonus.Days - 1;

        for (int i = 0; i < currentBonus.Days; i++)
        {
            var info = currentBonus.GetRewardInfo(i);

            if (i == today || i == lastDay)
            {
                resources.AddRange(
                    info.rewards
                        .Select(r => UI_CampaignLoginBonusUtil.GetRewardTextureName(r))
                        .ToArray()
                        );
            }
            else
            {
                resources.Add(UI_CampaignLoginBonusUtil.GetRewardTextureName(info.GetShowReward()));
            }
        }

        // Only the reward texture names are filtered here; the effect, sound and button paths
        // added afterwards are kept as given.
        resources.RemoveAll(r => (string.IsNullOrEmpty(r)));
        resources.Add(AssetModel.Effect.GetAssetPath(currentBonus.RewardEffectId));
        resources.Add(AssetModel.Sound.GetAssetPath(currentBonus.RewardEffectSE));
        resources.Add(AssetModel.Effect.GetAssetPath(currentBonus.StampEffectId));
        resources.Add(AssetModel.Sound.GetAssetPath(currentBonus.StampEffectSE));

        if (currentBonus.IsDesignatedLastDayButtonTexture)
        {
            resources.Add(currentBonus.LastDayButtonAssetPath);
        }

        // Set by the load callback, whose argument is not used.
        bool isEnd = false;
        Singleton<ResourceManager>.I.LoadAsyncRequest(resources, this, (m) => { isEnd = true; });

        while (!isEnd)
        {
            yield return null;
        }
    }

    /// <summary>
    /// Unity defers Destroy to the end of the frame, so the view fields are cleared to keep states
    /// from reaching the old views. Unload(this) then releases the batch that LoadResources
    /// registered under this owner, before setup loads the next campaign.
    /// </summary>
    private void DestroyViews()
    {
        Destroy(m_ViewRoot.gameObject);
        m_Dialog = null;
        m_ViewCatalog = null;
        m_ViewToday = null;
        m_ViewMain = null;

        Singleton<ResourceManager>.I.Unload(this);
    }

    private string GetViewRootResourcePath()
    {
        return string.Format(RESOURCE_PATH_FORMAT, "ViewRoot.prefab");
    }

    private void InstantiateRoot()
    {
        // Passing false to SetParent keeps the prefab's local position and scale under this
        // transform.
        m_ViewRoot = Instantiate(Singleton<ResourceManager>.I.Load(GetViewRootResourcePath())) as GameObject;
        m_ViewRoot.transform.SetParent(transform, false);

        var width  = Singleton<UIManager>.I.ScreenWidth;
        var height = Singleton<UIManager>.I.ScreenHeight;

        // The touch guard's collider and the black catalog guard's sprite are both stretched to
        // the screen size, so each covers the whole screen when enabled.
        m_TouchGuard = m_ViewRoot.transform.Find(NODE_PATH_TOUCH_GUARD).gameObject;
        m_TouchGuard.GetComponent<BoxCollider>().size = new Vector3(width, height, 1);

        m_CatalogGuardBlack = m_ViewRoot.transform.Find(NODE_PATH_CATALOG_GUARD_BLACK).gameObject;
        var sprite = m_CatalogGuardBlack.GetComponent<UISprite>();
        sprite.width = width;
        sprite.height = height;
    }

    private void SetupFont()
    {
        var bitmapFont = Singleton<UIManager>.I.UIMainFont;

        // The true argument includes inactive labels, such as those in views that are not yet
        // shown.
        var labels = m_ViewRoot.GetComponentsInChildren<UILabel>(true);
        foreach (var label in labels)
        {
            label.bitmapFont = bitmapFont;
        }
    }

    private void CreateMainView()
    {
        // The view components are added at runtime onto existing prefab nodes. Bind is handed this
        // controller, whose Raise forwards the view's events to the current state.
        m_ViewMain = m_ViewRoot.transform
                               .Find(NODE_PATH_VIEW_MAIN).gameObject
                               .AddComponent<UI_CampaignLoginBonusViewMain>();
        m_ViewMain.Build();
        m_ViewMain.ShowTextureBG(CurrentBonus.BGAssetPath);
        m_ViewMain.ShowPeriod(CurrentBonus.campaignPeriod);
        m_ViewMain.Bind(this);
    }

    private void CreateTodayView()
    {
        m_ViewToday = m_ViewMain.ChildRoot
                                .Find(NODE_PATH_VIEW_TODAY).gameObject
                                .AddComponent<UI_CampaignLoginBonusViewToday>();
        // The layout values must be set before Build, which runs next.
        m_ViewToday.IconExpanding = m_ViewTodayIconExpanding;
        m_ViewToday.ColumnMax = m_ViewTodayColumnMax;
        m_ViewToday.IconMargin = m_ViewTodayIconMargin;
        m_ViewToday.Build();
        m_ViewToday.UpdateView(CurrentBonus.GetRewardInfo(CurrentBonus.TodayRewardIndex).rewards);
        m_ViewToday.Bind(this);
    }

    private void CreateCatalogView()
    {
        m_ViewCatalog = m_ViewMain.ChildRoot
                                  .Find(NODE_PATH_VIEW_CATALOG).gameObject
                                  .AddComponent<UI_CampaignLoginBonusViewCatalog>();
        m_ViewCatalog.IconColumnMax = m_ViewCatalogIconColumnMax;
        m_ViewCatalog.Build();
        m_ViewCatalog.Bind(this);

        // The catalog has one regular icon per day except the last, which has its own icon. For
        // Days 7 and today index 3, icons 0 to 5 are created, and icons 0 to 2 are passed true as
        // days before today.
        var countWithoutLastDay = CurrentBonus.Days - 1;
        m_ViewCatalog.CreateIcons(countWithoutLastDay, CurrentBonus.StampAssetPath);

        for (int i = 0; i < countWithoutLastDay; i++)
        {
            var info = CurrentBonus.GetRewardInfo(i);
            m_ViewCatalog.UpdateDayIcon(i, info.caption, (i < CurrentBonus.TodayRewardIndex), info.GetShowReward(), info.isPrime);
        }

        var lastDayInfo = CurrentBonus.GetRewardInfo(CurrentBonus.Days - 1);
        m_ViewCatalog.UpdateLastDayIcon(lastDayInfo.caption, lastDayInfo.rewards);

        if (CurrentBonus.IsDesignatedLastDayButtonTexture)
        {
            // Synchronous load, which works because LoadResources queued the same path under the
            // same flag.
            m_ViewCatalog.UpdateLastDayButton(Singleton<ResourceManager>.I.Load<Texture2D>(CurrentBonus.LastDayButtonAssetPath));   
        }
    }

    private void CreateDialogRewardInfo()
    {
        m_Dialog = m_ViewRoot.transform
                             .Find(NODE_PATH_DIALOG_REWARD_INFO).gameObject
                             .AddComponent<UI_CampaignLoginBonusDialogRewardInfo>();
        m_Dialog.Build();
        m_Dialog.Bind(this);
    }

    #endregion
}

//以下、状態クラス．動作はコメント参照．
public partial class UI_CampaignLoginBonusController : MonoBehaviour, UI_CampaignLoginBonusViewBase.IViewEventListener
{
    /// <summary>
    /// View events arrive here and go to whichever state is current; events that come before Open
    /// are dropped because no state is set yet.
    /// </summary>
    void UI_CampaignLoginBonusViewBase.IViewEventListener.Raise(UI_CampaignLoginBonusViewBase.IViewEventArgs arg)
    {
        Context.OnEvent(arg);
    }

    #region StateContext

    /// <summary>
    /// ChangeState exits the old state before entering the new one. A state may call ChangeState
    /// from its own OnEnter, as StateEnd does; the inner call runs its whole exit and enter pair,
    /// so the state assigned last stays current.
    /// </summary>
    private class StateContext
    {
        private StateBase m_State;

        public void ChangeState(StateBase state)
        {
            if (m_State != null)
            {
                m_State.OnExit();
            }

            m_State = state;

            if (m_State != null)
            {
                m_State.OnEnter();
            }
        }

        public void OnEvent(UI_CampaignLoginBonusViewBase.IViewEventArgs arg)
        {
            if (m_State != null)
            {
                m_State.OnEvent(arg);
            }
        }
    }

    #endregion

    #region StateBase

    private abstract class StateBase
    {
        protected UI_CampaignLoginBonusController m_Owner;

        public StateBase(UI_CampaignLoginBonusController owner)
        {
            m_Owner = owner;
        }

        public virtual void OnEnter()
        {
            ;
        }

        public virtual void OnExit()
        {
            ;
        }

        public virtual void OnEvent(UI_CampaignLoginBonusViewBase.IViewEventArgs arg)
        {
            ;
        }
    }

    #endregion

    #region StateSetup

    /// <summary>
    /// 各種初期化を走らせる
    /// </summary>
    private class StateSetup : StateBase
    {
        public StateSetup(UI_CampaignLoginBonusController owner) : base(owner)
        {
            ;
        }

        /// <summary>
        /// Setup runs as a coroutine on the controller, and the callback chooses the last-day
        /// effect or the stamp animation once every view exists.
        /// </summary>
        public override void OnEnter()
        {
            m_Owner.StartCoroutine(m_Owner.ProcessSetup(() =>
            {
                StateBase state;

                if (m_Owner.IsBonusLastDay())
                {
                    state = new StateLastDayAnimation(m_Owner);
                }
                else
                {
                    state = new StateStampAnimation(m_Owner);
                }

                m_Owner.Context.ChangeState(state);
            }));
        }
    }

    #endregion

    #region StateLastDayAnimation

    private class StateLastDayAnimation : StateBase
    {
        public StateLastDayAnimation(UI_CampaignLoginBonusController owner) : base(owner)
        {
            ;
        }

        /// <summary>
        /// This state's OnExit hides the catalog again, and on the last day StateTodayView goes
        /// straight to StateEnd, so the catalog is not shown again for this campaign.
        /// </summary>
        public override void OnEnter()
        {
            m_Owner.ViewCatalog.SetOKButtonVisible(false);
            m_Owner.ViewCatalog.gameObject.SetActive(true);
            m_Owner.EnableTouchGuard(true);

            // The effect starts only in the main view's open callback, and the touch guard blocks
            // input until the catalog reports LastDayEffectEnd.
            m_Owner.ViewMain.Open(() =>
            {
                m_Owner.ViewCatalog.PlayLastDayEffect(m_Owner.CurrentBonus.StampEffectId,
                                                      m_Owner.CurrentBonus.StampEffectSE);
            });
        }

        public override void OnEvent(UI_CampaignLoginBonusViewBase.IViewEventArgs arg)
        {
            var args = arg as UI_CampaignLoginBonusViewCatalog.EventArg;

            if (args == null)
            {
                return;
            }

            if (args.eventType != UI_CampaignLoginBonusViewCatalog.EventArg.EventType.LastDayEffectEnd)
            {
                return;
            }

            //エフェクト終了後、TodayViewへ遷移
            m_Owner.Context.ChangeState(new StateTodayView(m_Owner));
        }

        public override void OnExit()
        {
            m_Owner.EnableTouchGuard(false);
            m_Owner.ViewCatalog.gameObject.SetActive(false);
        }
    }

    #endregion

    #region StateStampAnimation

    private class StateStampAnimation : StateBase
    {
        public StateStampAnimation(UI_CampaignLoginBonusController owner) : base(owner)
        {
            ;
        }

        /// <summary>
        /// Unlike the last-day state, OnExit here leaves the catalog visible, because
        /// StateTodayView later closes the today view back to it.
        /// </summary>
        public override void OnEnter()
        {
            m_Owner.ViewCatalog.gameObject.SetActive(true);
            m_Owner.ViewCatalog.SetOKButtonVisible(false);
            m_Owner.EnableTouchGuard(true);

            m_Owner.ViewMain.Open(() =>
            {
                // Stamps the icon at today's index, which CreateCatalogView left unstamped because
                // only indexes below today are passed true.
                m_Owner.ViewCatalog.PlayStampAnimation(m_Owner.CurrentBonus.TodayRewardIndex,
                                                       m_Owner.CurrentBonus.StampEffectId,
                                                       m_Owner.CurrentBonus.StampEffectSE);
            });
        }

        public override void OnEvent(UI_CampaignLoginBonusViewBase.IViewEventArgs arg)
        {
            var args = arg as UI_CampaignLoginBonusViewCatalog.EventArg;

            if (args == null)
            {
                return;
            }

            if (args.eventType != UI_CampaignLoginBonusViewCatalog.EventArg.EventType.StampAnimationEnd)
            {
                return;
            }

            //エフェクト終了後、TodayViewへ遷移
            m_Owner.Context.ChangeState(new StateTodayView(m_Owner));
        }

        public override void OnExit()
        {
            m_Owner.EnableTouchGuard(false);
        }
    }

    #endregion

    #region StateTodayView

    /// <summary>
    /// 本日の報酬演出を行う
    /// </summary>
    private class StateTodayView : StateBase
    {
        public StateTodayView(UI_CampaignLoginBonusController owner) : base(owner)
        {
            ;
        }

        public override void OnEnter()
        {
            m_Owner.EnableCatalogGuardBlack(true);
            m_Owner.ViewToday.Open(m_Owner.CurrentBonus.RewardEffectId, m_Owner.CurrentBonus.RewardEffectSE);
        }

        /// <summary>
        /// Any event from any view moves the flow on. A non-empty dialogBody first shows an OK
        /// dialog and continues when that dialog calls back.
        /// </summary>
        public override void OnEvent(UI_CampaignLoginBonusViewBase.IViewEventArgs arg)
        {
            var dialogBody = m_Owner.CurrentBonus.dialogBody;
            if (string.IsNullOrEmpty(dialogBody))
            {
                Next();
            }
            else
            {
                ShowDialog(dialogBody);
            }
        }

        /// <summary>
        /// On the last day the today view is not closed here, because StateEnd closes the whole
        /// main view instead. On other days the catalog state starts once the today view has
        /// finished closing.
        /// </summary>
        private void Next()
        {
            //本日が最終日であればEndへ遷移
            if (m_Owner.IsBonusLastDay())
            {
                m_Owner.Context.ChangeState(new StateEnd(m_Owner));
                return;
            }

            m_Owner.ViewToday.Close(() => 
            {
                m_Owner.Context.ChangeState(new StateCatalogView(m_Owner));
            });
        }

        private void ShowDialog(string body)
        {
            // The <BR> markers in the body become line breaks, and the callback continues whatever
            // result it receives.
            Singleton<UIManager>
                .I.CommonUI
                .OpenDialog(global::Dialog.Type.OK, body.Replace("<BR>", Environment.NewLine), (ok) => { Next(); }, false);
        }

        public override void OnExit()
        {
            m_Owner.EnableCatalogGuardBlack(false);
        }
    }

    #endregion

    #region StateCatalogView

    private class StateCatalogView : StateBase
    {
        public StateCatalogView(UI_CampaignLoginBonusController owner) : base(owner)
        {
            ;
        }

        public override void OnEnter()
        {
            m_Owner.ViewCatalog.SetOKButtonVisible(true);
        }

        /// <summary>
        /// Day buttons carry the icon index, but the last-day button has none, so Days - 1 is used
        /// for it. OK ends this campaign.
        /// </summary>
        public override void OnEvent(UI_CampaignLoginBonusViewBase.IViewEventArgs arg)
        {
            var args = arg as UI_CampaignLoginBonusViewCatalog.EventArg;

            if (args == null)
            {
                return;
            }

            switch (args.eventType)
            {
            case UI_CampaignLoginBonusViewCatalog.EventArg.EventType.ButtonDayPressed:
                OpenDialog(m_Owner.CurrentBonus.GetRewardInfo(args.index));
                break;
            case UI_CampaignLoginBonusViewCatalog.EventArg.EventType.ButtonLastDayPressed:
                OpenDialog(m_Owner.CurrentBonus.GetRewardInfo(m_Owner.CurrentBonus.Days - 1));
                break;
            case UI_CampaignLoginBonusViewCatalog.EventArg.EventType.ButtonOkPressed:
                m_Owner.Context.ChangeState(new StateEnd(m_Owner));
                break;
            }
        }

        /// <summary>
        /// The title is the common message format filled in with the day's caption. The dialog
        /// opens first, and then the state switch turns on the black guard behind it.
        /// </summary>
        private void OpenDialog(DailyBonusModel.CampaignLoginBonus.RewardInfo info)
        {
            m_Owner.Dialog.Open(info.rewards,
                                string.Format(
                                    Singleton<MessageManager>.I.GetMessage(Message.Common_msg.CAMPAIGN_LOGBO_REWARD_TITLE_POSTFIX),
                                    info.caption));
            m_Owner.Context.ChangeState(new StateDialogRewardInfo(m_Owner));
        }
    }

    #endregion

    #region StateDialogRewardInfo

    private class StateDialogRewardInfo : StateBase
    {
        public StateDialogRewardInfo(UI_CampaignLoginBonusController owner) : base(owner)
        {
            ;
        }

        public override void OnEnter()
        {
            m_Owner.EnableCatalogGuardBlack(true);
        }

        public override void OnEvent(UI_CampaignLoginBonusViewBase.IViewEventArgs arg)
        {
            // Only the dialog's own event closes it, and catalog events are ignored until then.
            // Returning to StateCatalogView shows the OK button again.
            if (arg is UI_CampaignLoginBonusDialogRewardInfo.DialogRewardInfoEventArgs)
            {
                m_Owner.Dialog.Close();
                m_Owner.Context.ChangeState(new StateCatalogView(m_Owner));
            }
        }

        public override void OnExit()
        {
            m_Owner.EnableCatalogGuardBlack(false);
        }
    }

    #endregion

    #region StateEnd

    private class StateEnd : StateBase
    {
        public StateEnd(UI_CampaignLoginBonusController owner) : base(owner)
        {
            ;
        }

        /// <summary>
        /// The touch guard is left on. The close callback advances the index, then either fires the
        /// end action or tears down the views and runs setup again for the next campaign on a new
        /// root.
        /// </summary>
        public override void OnEnter()
        {
            m_Owner.EnableTouchGuard(true);

            m_Owner.ViewMain.Close(() =>
            {
                m_Owner.Next();
                if (m_Owner.IsBonusEnd())
                {
                    m_Owner.CallEndAction();
                }
                else
                {
                    m_Owner.DestroyViews();
                    m_Owner.Context.ChangeState(new StateSetup(m_Owner));
                }
            });

            // Switching right away means that events raised while the main view closes reach
            // StateWaitForEnd, which ignores them.
            m_Owner.Context.ChangeState(new StateWaitForEnd(m_Owner));
        }
    }

    #endregion

    #region StateWaitForEnd

    /// <summary>
    /// Accepts no events; only the main view's close callback in StateEnd moves the sequence on
    /// from here.
    /// </summary>
    private class StateWaitForEnd : StateBase
    {
        public StateWaitForEnd(UI_CampaignLoginBonusController owner) : base(owner)
        {
            ;
        }
    }

    #endregion
}
