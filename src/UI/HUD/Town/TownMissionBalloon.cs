/*
 * Shows the town mission balloon and chooses which of three icons it displays. On every LateUpdate
 * it compares the current local time with the clear and new expiry dates taken from the common
 * save data; clear wins over new, and if neither applies the in-progress icon is used. The parsed
 * dates are cached against the saved strings, so GlobalDataManager converts them again only when a
 * string changes. Show sets the fade direction, and LateUpdate moves the child sprites' alpha 0.2
 * per frame toward it. A finished fade-out deactivates the balloon and drops its target.
 */
using UnityEngine;
using System;

public class TownMissionBalloon : TownBalloonBase
{
    [SerializeField] private GameObject inprogressIconObject = null;
    [SerializeField] private GameObject newIconObject = null;
    [SerializeField] private GameObject clearIconObject = null;
    /// <summary>
    /// Current alpha for all child UISprites; Show sets it to 0 or 1, and LateUpdate moves it in
    /// 0.2 steps.
    /// </summary>
    private float alphaValue = 0.0f;
    private bool bShow = false;
    /// <summary>
    /// True while a fade is running; LateUpdate skips the alpha work when it is false.
    /// </summary>
    private bool bProcess = false;
    private enum IconMode
    {
        None = 0,

        Default,
        New,
        Clear,

        MAX,
    }
    private IconMode iconMode = IconMode.None;

    // 日時切替チェック用変数群
    private string m_clearExpireStringCache = string.Empty;
    /// <summary>
    /// MinValue is never later than DateTime.Now, so until a real date is cached that date cannot
    /// select its icon.
    /// </summary>
    private DateTime m_clearExpireDateCache = DateTime.MinValue;
    private string m_newExpireStringCache = string.Empty;
    private DateTime m_newExpireDateCache = DateTime.MinValue;

    //--------------------------------------------------------------------------------------
    //	update()
    //
    //--------------------------------------------------------------------------------------
    protected override void LateUpdate()
    {
        base.LateUpdate();

        // 表示切替チェック
        var commonSaveData = Singleton<GlobalDataManager>.I.m_CommonSaveData;

        // A plain string comparison each frame decides whether the save data changed and the
        // cached date needs recomputing.
        if ( m_clearExpireStringCache != commonSaveData.townMissionClearExpire )
        {
            m_clearExpireStringCache = commonSaveData.townMissionClearExpire;
            m_clearExpireDateCache = Singleton<GlobalDataManager>.I.GetTownMissionClearExpireDate ();
        }
        if ( m_newExpireStringCache != commonSaveData.townMissionNewExpire )
        {
            m_newExpireStringCache = commonSaveData.townMissionNewExpire;
            m_newExpireDateCache = Singleton<GlobalDataManager>.I.GetTownMissionNewExpireDate ();
        }

        IconMode currentIconMode = IconMode.None;
        // Clear takes priority: if both dates are still in the future, only the clear icon is
        // shown.
        if ( DateTime.Now < m_clearExpireDateCache )
        {
            clearIconObject.SetActive ( true );
            inprogressIconObject.SetActive ( false );
            newIconObject.SetActive ( false );

            currentIconMode = IconMode.Clear;
        }
        else if ( DateTime.Now < m_newExpireDateCache )
        {
            newIconObject.SetActive ( true );
            inprogressIconObject.SetActive ( false );
            clearIconObject.SetActive ( false );

            currentIconMode = IconMode.New;
        }
        else
        {
            inprogressIconObject.SetActive ( true );
            newIconObject.SetActive ( false );
            clearIconObject.SetActive ( false );

            currentIconMode = IconMode.Default;
        }

        // An icon change restarts the fade from alpha 0. While fading in, the new icon appears
        // gradually; while hidden, the next check finds alpha at 0 and deactivates the balloon.
        if ( currentIconMode != iconMode )
        {
            alphaValue = 0f;
            bProcess = true;
            iconMode = currentIconMode;
        }


        if ( !bProcess )
        {
            return;
        }

        // The alpha is applied before it is stepped, so sprites show the value from the previous
        // frame.
        UpdateSpriteAlpha();

        // When fading in, the alpha rises until it reaches 1 and then the fade stops. When fading
        // out, it falls to 0, after which the balloon deactivates and forgets its building.
        if ( bShow )
        {
            if ( 1.0f <= alphaValue )
            {
                bProcess = false;
                return;
            }
            alphaValue += 0.2F;
        }
        else
        {
            if ( gameObject.activeInHierarchy )
            {
                if ( 0.0f >= alphaValue )
                {
                    gameObject.SetActive( false );
                    targetBuilding = null;
                    bProcess = false;
                    return;
                }
                alphaValue -= 0.2F;
            }
        }
    }
    //--------------------------------------------------------------------------------------
    //	UpdateSpriteAlpha()
    //	Spriteの透過率更新
    //--------------------------------------------------------------------------------------
    private void UpdateSpriteAlpha()
    {
        var sprites = GetComponentsInChildren<UISprite>();
        foreach( var sprite in sprites )
        {
            sprite.alpha = alphaValue;
        }
    }

    //--------------------------------------------------------------------------------------
    //	Show()
    //	表示
    //	show: true:表示　false:非表示
    //--------------------------------------------------------------------------------------
    public void Show(bool show, Building target = null)
    {
        // A call with the same state is ignored completely, including its target, so changing the
        // building requires a call that also changes the shown state.
        if ( show == bShow )
        {
            return;
        }

        // The balloon is activated even when hiding, so LateUpdate keeps running and can play the
        // fade-out.
        gameObject.SetActive( true );

        if ( null != target )
        {
            targetBuilding = target;
        }

        bProcess = true;
        bShow = show;

        if( show )
        {
            // アルファを最小化する
            alphaValue = 0;
        }
        else
        {
            // アルファを最大化する
            alphaValue = 1;
        }
    }

    // ボタン処理
    override protected void OnButton()
    {
        // Taps do nothing without a target, during an explore transition, or when the town state
        // is not Idle or Walking.
        if ( targetBuilding == null )
        {
            return;
        }

        // 探索遷移中の場合はボタンタップ無効.
        if ( Singleton<TownManager>.IsValid() && Singleton<TownManager>.I.IsExploreTransition ) { return; }

        // 町ステート以外では無効.
        TownManager townManager = Singleton<TownManager>.I;
        if ( townManager.State.CurrentState.GetID() != (int)TownManager.StateID.Idle &&
             townManager.State.CurrentState.GetID() != (int)TownManager.StateID.Walking )
        {
            return;
        }

        Building selectedBuilding = Singleton<TownManager>.I.GetTargetBuilding();

        bool isBackScreen = false;

        // The mission menu opens only when no building is selected, or when the selected building
        // is not moving; if it is moving, the tap is ignored.
        if ( selectedBuilding == null )
        {
            // 選択中の建物が存在しない場合はバック処理.
            isBackScreen = true;
        }
        else if( selectedBuilding.MoveStateMode == Building.MoveMode.None )
        {
            // 選択中の建物が存在し、建物移動完了中は建物が選択されたままにならないように選択解除
            isBackScreen = true;
        }

        if ( isBackScreen == true )
        {
            // The callback handed to OpenTownMission clears the town's building selection.
            Singleton<OutGameManager>.I.Menu.OpenTownMission ( () => {
                Singleton<TownManager>.I.CancelSelectBuilding();
            } );
        }
    }

    // 表示状態の取得
    public bool IsShow()
    {
        return bShow;
    }
}
