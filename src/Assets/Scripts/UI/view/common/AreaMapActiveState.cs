/*
 * Hides the area-screen parts picked by a bit mask, then waits for a tap to bring them back and
 * leave the mode. On enter it screens out the top and bottom menus, the location buttons and view,
 * or the event button. It records the current place and turns on the frontal collider. After 0.2 s
 * it either arms gesture handlers or, if the place has already changed, restores at once.
 * ShowUIParts detaches both handlers, undoes the same hiding and calls owner.Exit, so it must run
 * exactly once per enter.
 */
using UnityEngine;

public class AreaViewState : StateBase<UI_AreaViewMode>
{
    /// <summary>
    /// Bit mask of UI_AreaViewMode.Parts values. Each set bit names a part that is hidden on enter
    /// and shown again on exit.
    /// </summary>
    private int hideMode;
    private UI_Area.Place onPushPlace = UI_Area.Place.None;

    public AreaViewState(UI_AreaViewMode owner, int modeMask)
        : base(owner)
    {
        this.hideMode = modeMask;
    }

    public override void OnEnter(IState prev)
    {
        if (IsNeedHideUI(UI_AreaViewMode.Parts.Top))
            Singleton<OutGameManager>.I.Menu.ScreenOutTopMenu();

        if (IsNeedHideUI(UI_AreaViewMode.Parts.Bottom))
            Singleton<OutGameManager>.I.Menu.ScreenOutBottomMenu();

        // Location and EventButton are exclusive here: when the Location bit is set, the event
        // button is left alone even if its bit is also set.
        if (IsNeedHideUI(UI_AreaViewMode.Parts.Location))
        {
            this.owner.Area.m_MapInfo.m_Buttons.gameObject.SetActive(false);

            if (this.owner.Area.CurrentPlace == UI_Area.Place.Location)
                this.owner.Area.HideLocationView();
        }
        else if (IsNeedHideUI(UI_AreaViewMode.Parts.EventButton))
        {
            this.owner.Area.ChangeEventButtonEnable(false);
        }

        this.onPushPlace = owner.Area.CurrentPlace;

        this.owner.Area.m_MapInfo.m_FrontalCollider.gameObject.SetActive(true);

        // If the place is the same as on enter, the state waits for a gesture. If the place
        // changed during the 0.2 s, the parts are restored immediately.
        Util.InvokeAfterSeconds(this.owner, 0.2f, () =>
        {
            if (onPushPlace == owner.Area.CurrentPlace)
                SetResumeCondition();
            else
                ShowUIParts(Vector2.zero);
        });
    }

    private bool IsNeedHideUI(UI_AreaViewMode.Parts partId)
    {
        // True when any bit of partId is also set in the mask, so a part value of zero always
        // reads as not hidden.
        return (this.hideMode & (int)partId) > 0;
    }

    private void SetResumeCondition()
    {
        Gesture.onShortTapE += ShowUIParts;
        // Short tap always restores. Touch-up restores as well only when the owner reports it can
        // change state with this mask.
        if (this.owner.CanChangeState(this.hideMode))
        {
            Gesture.onTouchUpE += ShowUIParts;
        }
    }

    public void ShowUIParts(Vector2 pos)
    {
        // Both handlers are removed first, so the second gesture kind can't run the restore and
        // Exit again.
        Gesture.onShortTapE -= ShowUIParts;
        Gesture.onTouchUpE -= ShowUIParts;

        this.owner.Area.m_MapInfo.m_FrontalCollider.gameObject.SetActive(false);

        if (IsNeedHideUI(UI_AreaViewMode.Parts.Top))
        {
            Singleton<OutGameManager>.I.Menu.ScreenInTopMenu();
        }

        if (IsNeedHideUI(UI_AreaViewMode.Parts.Bottom))
        {
            Singleton<OutGameManager>.I.Menu.ScreenInBottomMenu();
        }

        if (IsNeedHideUI(UI_AreaViewMode.Parts.Location))
        {
            this.owner.Area.m_MapInfo.m_Buttons.gameObject.SetActive(true);

            if (this.owner.Area.CurrentPlace == UI_Area.Place.Location)
                this.owner.Area.ShowLocationView();
        }
        else if (IsNeedHideUI(UI_AreaViewMode.Parts.EventButton))
        {
            this.owner.Area.ChangeEventButtonEnable(true);
        }

        // The cancel sound plays only when the place is unchanged since enter; a restore caused by
        // a place change is silent.
        if (onPushPlace == owner.Area.CurrentPlace)
            Singleton<SoundManager>.I.Play(SoundManager.SE.cancel, false);

        this.owner.Exit();
    }
}
