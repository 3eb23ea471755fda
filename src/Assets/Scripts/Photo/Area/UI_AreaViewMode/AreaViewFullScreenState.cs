/*
 * Full-screen view state: entering slides the top status, bottom menu and item menu off screen,
 * enables the frontal collider, hides the map buttons and any location view, then after 0.2
 * seconds starts listening for a short tap, which undoes the rest, plays the cancel sound and
 * exits.
 */
using UnityEngine;

/// <summary>
/// 全画面モードの状態クラス
/// </summary>
public class AreaViewFullScreenState : StateBase<UI_AreaViewMode>
{
    public AreaViewFullScreenState(UI_AreaViewMode owner) : base(owner) { }

    public override void OnEnter(IState prev)
    {
        Singleton<OutGameManager>.I.Menu.ScreenOutTopStatus();
        Singleton<OutGameManager>.I.Menu.ScreenOutBottomMenu();
        Singleton<OutGameManager>.I.Menu.ScreenOutItemAndMenu();
        owner.Area.m_MapInfo.m_FrontalCollider.gameObject.SetActive(true);
        owner.Area.m_MapInfo.m_Buttons.gameObject.SetActive(false);
        if (owner.Area.CurrentPlace == UI_Area.Place.Location)
        {
            owner.Area.HideLocationView();
        }

        // Because the handler is attached only after 0.2 seconds, a tap within that window does
        // not leave full screen.
        owner.InvokeAfterSeconds(0.2f, () =>
        {
            Gesture.onShortTapE += this.OnShortTap;
        });
    }

    public void OnShortTap(Vector2 pos)
    {
        // Detaching first keeps later taps from running this exit sequence again after the state
        // has ended.
        Gesture.onShortTapE -= this.OnShortTap;
        Singleton<OutGameManager>.I.Menu.ScreenInTopMenu();
        Singleton<OutGameManager>.I.Menu.ScreenInBottomMenu();
        owner.Area.m_MapInfo.m_FrontalCollider.gameObject.SetActive(false);
        owner.Area.m_MapInfo.m_Buttons.gameObject.SetActive(true);
        if (owner.Area.CurrentPlace == UI_Area.Place.Location)
        {
            owner.Area.ShowLocationView();
        }
        Singleton<SoundManager>.I.Play(SoundManager.SE.cancel, false, 0f);
        owner.Exit();
    }
}
