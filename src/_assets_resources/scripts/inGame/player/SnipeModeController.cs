/*
 * Runs snipe mode by hooking the user controller's touch, tap, swipe and rolling events while
 * active and forwarding them to an ISnipeMode context. StartControl subscribes the handlers, hides
 * parts of the in-game UI and starts the context; EndControl reverses each step and drops both
 * references. A drag sends the offset from its touch-down point to the context, a short tap fires
 * if the previous touch began in a controllable state, and a quick swipe rolls the player, which
 * ends snipe mode.
 */
using UnityEngine;

public class SnipeModeController
{
    // ---------------------------------------------
    // Properties
    // ---------------------------------------------
    public bool IsActive    { get; private set; }


    private bool IsControllable
    {
        get
        {
            // Input is refused without a controller or virtual stick, or when a UI collider was
            // last hit, except before the first touch of this snipe session.
            if ( m_UserController == null 
                 || m_UserController.virtualStick == null
                 || (!m_IsFirst &&(UICamera.lastHit.collider != null)
                     )
                ) {
                return false;
            }

            return m_Context != null && m_Context.IsControllable();
        }
    }

    // ---------------------------------------------
    // Class methods
    // ---------------------------------------------
    public SnipeModeController() {
    }


    public void StartControl(UserController uc, ISnipeMode context )
    {
        // An invalid context leaves everything untouched, so IsActive stays false and no handlers
        // are attached.
        if ( !context.IsStatusValid() ) {
            return;
        }

        m_IsFirst = true;
        m_UserController = uc;
        m_Context = context;

        m_UserController.OnShortTapDelegate   += OnShortTap;
        m_UserController.OnTouchDownDelegate  += OnTouchDown;
        m_UserController.OnTouchDelegate      += OnTouch;
        m_UserController.OnTouchUpDelegate    += OnTouchUp;

        m_UserController.OnSwipeDelegate      += OnSwipe;
        m_UserController.OnRollingDelegate    += OnRolling;
        
        SetInGameUIVisible( false );

        IsActive = true;

        m_Context.StartSnipeMode();
    }

    public void EndControl()
    {
        IsActive = false;
        SetInGameUIVisible( true );

        // The context is ended before the handlers are removed, using the context saved by
        // StartControl.
        m_Context.EndSnipeMode();

        if ( m_UserController == null ) {
            return;
        }

        m_UserController.OnShortTapDelegate   -= OnShortTap;
        m_UserController.OnTouchDownDelegate  -= OnTouchDown;
        m_UserController.OnTouchDelegate      -= OnTouch;
        m_UserController.OnTouchUpDelegate    -= OnTouchUp;

        m_UserController.OnSwipeDelegate      -= OnSwipe;
        m_UserController.OnRollingDelegate    -= OnRolling;
        
        m_UserController = null;
        m_Context = null;
    }


    private void SetInGameUIVisible( bool isVisible ) {
        Singleton<InGameManager>.I.InGameUI.bgRoot.SetActive( isVisible );
        Singleton<InGameManager>.I.InGameUI.headerCharaRoot.SetActive( isVisible );
        Singleton<InGameManager>.I.InGameUI.miniMapRoot.SetActive( isVisible );
        Singleton<InGameManager>.I.InGameUI.AdventureButtonoRoot.SetActive( isVisible );
        Singleton<InGameManager>.I.InGameUI.RuneDriveButtonRoot.SetActive( isVisible );
    }

    // 短押し処理
    private void OnShortTap( Vector2 vec )
    {
        // A tap fires only if the touch that just ended had started while input was controllable,
        // as recorded through OnTouchDown and OnTouchUp.
        if ( !IsActive || !m_CanShoot || !IsControllable ) {
            return;
        }

        if ( m_Context.IsShootable() ) {
            m_Context.Shoot();
        }
	}

    
    // タッチ開始時処理
    private void OnTouchDown( Vector2 vec ) {
        if ( !IsActive ) {
            return;
        }

        // Remembering controllability at touch-down lets OnTouchUp decide later whether the tap
        // may shoot.
        m_CanShootReady = IsControllable;
        m_IsTouching = m_CanShootReady;
        m_TouchStartVec = vec;
        m_IsFirst = false;
    }

    // タッチ終了時処理
    private void OnTouchUp( Vector2 vec ) {

        // OnTouchUp does not check IsActive, so it still sets the shoot permission after snipe
        // mode has ended.
        m_CanShoot = m_CanShootReady;
        m_CanShootReady = false;
        m_IsTouching = false;
    }

    
    // タッチ中処理
    private void OnTouch( Vector2 vec ) {
        // Dragging is ignored until a touch-down has been seen in this session.
        if ( !IsActive || m_IsFirst ) {
            return;
        }

        if ( !m_IsTouching ) {
            if ( !IsControllable ) {
                return;
            }
            m_IsTouching = true;
        }

        
        // タッチ開始時とタッチ中の座標からそれぞれの移動距離を算出する
        float offsetX = vec.x - m_TouchStartVec.x;
        // The Y offset is inverted, so for a start at (100, 200) and a current point at (130, 150)
        // the context gets (30, 50).
        float offsetY = (vec.y - m_TouchStartVec.y)* -1f;
        
        m_Context.HandleTouch( offsetX, offsetY);
    }

    private void OnSwipe( SwipeInfo sw ) {

        // スワイプで回避
        if (!IsActive || !IsControllable || InGameManager.I.InGameUI.IsOpenPauseDialog)
        {
            return;
        }

        // Only swipes of 0.2 seconds or less count as a dodge, so slower drags are treated only as
        // aiming.
        if ( sw.duration > 0.2f ) {
            return;
        }

        m_UserController.SetRollingDirection( sw.direction );
        m_UserController.TryToRolling();
    }


    private void OnRolling()
    {
        if ( !IsActive ) {
            return;
        }

        // Any roll ends snipe mode, restoring the UI and unhooking the handlers.
        EndControl();
    }

    private UserController  m_UserController;
    private ISnipeMode      m_Context;


	private bool			m_IsTouching;		// タッチ中フラグ
    private bool            m_CanShoot;
    private bool            m_CanShootReady;

	private bool			m_IsFirst;			// このスナイプモードで、まだ一度もタッチされていないか？
	private Vector2			m_TouchStartVec = new Vector2();	// タッチ開始時のタッチ座標
}
