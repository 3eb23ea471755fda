/*
 * A tutorial popup. Init parents the given tutorial object under the texture anchor, sets the
 * title and hides the popup. Open shows it, replays the open tween and stores a callback. Close
 * plays the close tween, runs the callback and destroys the popup. Awake takes the anchor's first
 * UITweener as the open tween and the second as the close tween, so the anchor needs both, in that
 * order.
 */
using UnityEngine;

/****************************************
//  インフィニットダンジョンチュートリアル画面
//
**************************************/
public class UI_InfiniteDungeonTutorial : MonoBehaviour
{
    // 表示位置となるオブジェクト
    [SerializeField]
    private GameObject m_AnchorObject    = null;
	// 閉じるボタン
	[SerializeField]
	private UISprite m_ButtonClose = null;
	// テクスチャ
	[SerializeField]
	private GameObject m_AnchorTexture    = null;
	// 名前表示	
	[SerializeField]
	private UILabel m_TutorialTitle = null;

	private UITweener m_TweenOpen;
	private UITweener m_TweenClose;
	private System.Action OnComplete;
	
	//
	//  初期化
	//
	public void Init( GameObject tutorial , string title)
	{
		tutorial.transform.parent        = m_AnchorTexture.transform;
        tutorial.transform.localScale    = Vector3.one;
        tutorial.transform.localPosition = Vector3.zero;
		m_TutorialTitle.text = title;
		gameObject.SetActive( false );
	}

	//
	//  表示中か
	//
	public bool IsEnable()
	{
		// activeInHierarchy is also false when a parent is inactive, not only this object.
		return gameObject.activeInHierarchy;
	}
	
	//
	//  オープン
	//
	public void Open( System.Action onComplete )
	{
		gameObject.SetActive( true );
		
		// ResetToBeginning before PlayForward makes every Open replay the tween from its start.
		m_TweenOpen.enabled = true;
        m_TweenOpen.ResetToBeginning();
        m_TweenOpen.PlayForward();
		OnComplete = onComplete;
	}

	//
	//  オープンモーションが完了したら
	//
	public void OnOpenComplete()
	{
	}


	//
	//  クローズ
	//
	public void Close()
	{
		m_TweenClose.enabled = true;
        m_TweenClose.ResetToBeginning();
        m_TweenClose.PlayForward();
		
		if ( OnComplete != null )
		{
			// The callback runs before Destroy, while the popup still exists.
			OnComplete();
		}
		
		Destroy( this.gameObject );
	}

	//
	//  クローズモーションが完了したら
	//
	public void OnCloseComplete()
	{
		gameObject.SetActive( false );
	}
	
	
	//
    //  ボタンイベント
    //
    public void OnButton( GameObject buttonObj )
    {
		// Only "Button Close" is handled; other buttons are ignored.
		switch ( buttonObj.name)
		{
			case "Button Close"     :
				Close();
				break;
		}
	}


	//
	//  初期化
	//
	private void Awake()
    {
		UITweener[] tweens = m_AnchorObject.gameObject.GetComponents<UITweener>();
        m_TweenOpen = tweens[0];
        m_TweenClose = tweens[1];
	}
}
