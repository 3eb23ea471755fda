/// <summary>
/// Hides the bottom menu, item menu and map buttons for a screenshot view, then after 0.2 seconds
/// starts listening for a short tap, which switches to the full-screen view; leaving the state
/// removes that tap handler.
/// </summary>
public class AreaViewScreenShotState : StateBase<UI_AreaViewMode>
{
	public AreaViewScreenShotState( UI_AreaViewMode owner ) : base(owner){}
	
	public override void OnEnter( IState prev )
	{
		//メニューを消す.全体的に消さないといけない.
		OutGameManager.I.Menu.ScreenOutBottomMenu(1.0f);
		OutGameManager.I.Menu.ScreenOutItemAndMenu(1.0f);

		//カラーセットメニューの一部を消す.
		owner.Area.m_MapInfo.m_FrontalCollider.gameObject.SetActive(true);
		owner.Area.m_MapInfo.m_Buttons.gameObject.SetActive( false );

		Util.InvokeAfterSeconds( owner, 0.2f, ()=>{Gesture.onShortTapE += OnShortTap;} );
	}

	public override void OnExit( IState prev )
	{
		Gesture.onShortTapE -= OnShortTap;
	}
		
	public void OnShortTap( UnityEngine.Vector2 pos )
	{
		owner.StateContext.SetState( new AreaViewFullScreenState(owner), true );
	}
}
