/*
 * Shows an invitation popup. Awake picks the open and close tweens from the background sprite by
 * tween group. Start plays the open tween and fills in the remaining invite count and the player's
 * invite code. Start also shows each SNS button only if that service reports it is enabled. Close
 * plays the close tween, and OnCloseComplete destroys the whole popup. Mail, Line and Twitter
 * buttons post the invite code.
 */
using System.Collections.Generic;
using UnityEngine;
using SNS;

public class UI_InvitationBox : MonoBehaviour
{
	//------------------------------------------------------------
	// SerializeField
	//------------------------------------------------------------
	[SerializeField]
	private	UISprite	m_SpriteBG;
	[SerializeField]
	private	UILabel		m_LabelRestNum;
	[SerializeField]
	private	UILabel		m_LabelInviteCode;
	[SerializeField]
	private	UIButton	m_ButtonMail;
	[SerializeField]
	private	UIButton	m_ButtonLine;
	[SerializeField]
	private	UIButton	m_ButtonTwitter;

	//------------------------------------------------------------
	// PrivateData
	//------------------------------------------------------------
	/// <summary>出現時に使用するTween</summary>
	UITweener	m_TweenOpen;
	/// <summary>消滅時に使用するTween</summary>
	UITweener	m_TweenClose;


	/// <summary>
	/// MonoBehaviourのインタフェース
	/// 
	/// 追加処理
	/// </summary>
	private void Awake()
	{
		// 登録してあるTweenを取得
		List<UITweener> tweenPos = new List<UITweener>( m_SpriteBG.gameObject.GetComponents<UITweener>() );
		
		// グループが一致するものを検索
		m_TweenOpen = tweenPos.Find( ( UITweener i ) => i.tweenGroup == 0 );
		// Groups 0 and 1 must both exist on the background sprite, because Start and Close use the
		// found tweens without a null check.
		m_TweenClose = tweenPos.Find( ( UITweener i ) => i.tweenGroup == 1 );
	}


	/// <summary>
	/// MonoBehaviourのインタフェース
	/// </summary>
	public void Start()
	{
		// 出現アニメーションの実行
		m_TweenOpen.enabled = true;
		// Resetting before PlayForward makes the animation always start from its first frame.
		m_TweenOpen.ResetToBeginning();
		m_TweenOpen.PlayForward();

		// The invite count is substituted into the localized format string.
		m_LabelRestNum.text = string.Format( Singleton<MessageManager>.I.GetMessage( Message.Common_msg.SYS_INVITE_REST_NUM ), Singleton<GlobalDataManager>.I.m_Player.status.canInviteCount );
		m_LabelInviteCode.text = Singleton<GlobalDataManager>.I.m_Player.info.inviteCode;

		// Each service is checked with a new instance, and the button is hidden when that service
		// is unavailable.
		m_ButtonMail.gameObject.SetActive( new SNSPostMail().IsEnabled() );
		m_ButtonLine.gameObject.SetActive( new SNSPostLine().IsEnabled() );
		m_ButtonTwitter.gameObject.SetActive( new SNSPostTwitter().IsEnabled() );
	}

	/// <summary>
	/// 閉じる
	/// </summary>
	public void Close()
	{
		// 消滅アニメーションの実行
		m_TweenClose.enabled = true;
		m_TweenClose.ResetToBeginning();
		m_TweenClose.PlayForward();
	}

	/// <summary>
	/// Tweenのコールバック
	/// </summary>
	public void OnCloseComplete()
	{
		// Removes the whole popup object; it is meant to be called when the close tween finishes.
		Destroy( gameObject );
	}

	/// <summary>
	/// ボタンイベント
	/// </summary>
	void OnButton( GameObject buttonObj )
	{
		string name = buttonObj.name;

		switch ( name ) {
		case "Button Close":
			Close();
			break;


		//------------------------------------------------------------
		// 以下、具体的な操作
		//------------------------------------------------------------
		case "Button Mail":
			SNSPostMail mail = new SNSPostMail();
			// Posts only the invite code. The null callbacks mean no dialog reports success or
			// failure.
			mail.Post(Singleton<GlobalDataManager>.I.m_Player.info.inviteCode, null, null);
			break;

		case "Button Line":
			SNSPostLine line = new SNSPostLine();
			line.Post(Singleton<GlobalDataManager>.I.m_Player.info.inviteCode, null, null);
			break;

		case "Button Twitter":
			SNSPostTwitter twitter = new SNSPostTwitter();
			twitter.Post(Singleton<GlobalDataManager>.I.m_Player.info.inviteCode, null, null);
			break;
		}
	}
}
