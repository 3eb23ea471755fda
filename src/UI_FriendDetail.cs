/*
 * Shows one friend's profile in a dialog that scales in from zero, builds a unit icon for the
 * friend's unit, and turns the follow, unfollow, follower-delete and favorite buttons on or off
 * from the friend's follow state. Open stores the FriendInfo, fills the labels, creates the icon
 * and then calls UpdateView, which reads both the stored FriendInfo and the icon, so UpdateView
 * can only run after Open. Button presses reach OnButton, which does no work itself but hands this
 * dialog to the matching public callback. The handler makes the actual follow or favorite change,
 * updates the FriendInfo and can call UpdateView again to refresh the buttons.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// フレンド詳細.
/// </summary>
public class UI_FriendDetail : MonoBehaviour
{
	/// <summary>
	/// 名前用ラベル.
	/// </summary>
	[SerializeField]
	private	UILabel				m_LabelName	= null;
	/// <summary>
	/// ランク用ラベル.
	/// </summary>
	[SerializeField]
	private	UILabel				m_LabelRank	= null;
	/// <summary>
	/// コメント用ラベル.
	/// </summary>
	[SerializeField]
	private	UILabel				m_LabelComment = null;
	/// <summary>
	/// 初クリア日.
	/// </summary>
	[SerializeField]
	private	UILabel				m_LevelDate = null;

	/// <summary>
	/// HP補正用ラベル.
	/// </summary>
	[SerializeField]
	private	UILabel				m_LabelHP = null;
	/// <summary>
	/// SP補正用ラベル.
	/// </summary>
	[SerializeField]
	private	UILabel				m_LabelSP = null;
	/// <summary>
	/// 攻撃補正用ラベル.
	/// </summary>
	[SerializeField]
	private	UILabel				m_LabelAtk = null;
	/// <summary>
	/// 防御補正用ラベル.
	/// </summary>
	[SerializeField]
	private	UILabel				m_LabelDef = null;
	/// <summary>
	/// 命中補正用ラベル.
	/// </summary>
	[SerializeField]
	private	UILabel				m_LabelHit = null;
	/// <summary>
	/// 回避補正用ラベル.
	/// </summary>
	[SerializeField]
	private	UILabel				m_LabelAgi = null;

	/// <summary>
	/// 最終ログイン日用ラベル.
	/// </summary>
	[SerializeField]
	private	UILabel				m_LabelDateTitle = null;
	/// <summary>
	/// 最終ログイン日用ラベル.
	/// </summary>
	[SerializeField]
	private	UILabel				m_LabelDate = null;

	/// <summary>
	/// ユニットアイコン親.
	/// </summary>
	[SerializeField]
	private	GameObject			m_UnitIconParent	= null;

	/// <summary>
	/// ダイアログ.
	/// </summary>
	[SerializeField]
	private	GameObject			m_DialogObj	= null;
	/// <summary>
	/// フォローボタン.
	/// </summary>
	[SerializeField]
	public	UIButton			m_FollowButton = null;
	/// <summary>
	/// フォロー解除ボタン.
	/// </summary>
	[SerializeField]
	public	UIButton			m_UnFollowButton = null;
	/// <summary>
	/// ＤＦボタン.
	/// </summary>
	[SerializeField]
	public	UIButton			m_DeleteFollowButton = null;
	/// <summary>
	/// ぶた箱を閉じるボタン.
	/// </summary>
	[SerializeField]
	public	UIButton			m_CloseButton = null;
	/// <summary>
	/// フレンドとしてお気に入り登録ボタン.
	/// </summary>
	[SerializeField]
	private	UIButton			m_FavoriteButton = null;
	/// <summary>
	/// フレンドとしてお気に入り解除ボタン.
	/// </summary>
	[SerializeField]
	private	UIButton			m_UnFavoriteButton = null;


	/// <summary>
	/// フレンド情報.
	/// </summary>
	private	FriendInfo			m_FriendInfo = null;

	/// <summary>
	/// ユニット情報.
	/// </summary>
	private	UI_UnitListItem		m_UnitListItem = null;


	/// <summary>
	/// ダイアログを閉じたとき.
	/// </summary>
	public System.Action<UI_FriendDetail>		m_OnButtonClose = null;
	/// <summary>
	/// フォローボタン押したとき.
	/// </summary>
	public System.Action<UI_FriendDetail>		m_OnButtonFollow = null;
	/// <summary>
	/// フォロー解除ボタン押したとき.
	/// </summary>
	public System.Action<UI_FriendDetail>		m_OnButtonUnFollow = null;
	/// <summary>
	/// フォロワー削除ボタン押したとき.
	/// </summary>
	public System.Action<UI_FriendDetail>		m_OnButtonDeleteFollow = null;
	/// <summary>
	/// フレンド登録ボタン押したとき.
	/// </summary>
	public System.Action<UI_FriendDetail>		m_OnButtonFavorite = null;
	/// <summary>
	/// フレンド解除ボタン押したとき.
	/// </summary>
	public System.Action<UI_FriendDetail>		m_OnButtonUnFavorite = null;

	/// <summary>
	/// ユニット情報.
	/// </summary>
	public UI_UnitListItem Icon { get { return m_UnitListItem; } }


	/// <summary>
	/// 開く.
	/// </summary>
	public void Open( FriendInfo friendInfo, System.Action onComplete = null )
	{
		//	情報を表示.
		m_FriendInfo				= friendInfo;
		// The name label shows GetMaskedName rather than a raw name, and the rank label shows
		// userStatus.level.
		m_LabelName.text			= friendInfo.userInfo.GetMaskedName();
		m_LabelRank.text			= friendInfo.userStatus.level.ToString();
		m_LabelComment.text			= friendInfo.userInfo.comment;
		// The title text comes from MessageManager, while the date is the lastLogin string exactly
		// as stored, with no formatting applied here.
		m_LabelDateTitle.text		= Singleton<MessageManager>.I.GetMessage(Message.Common_msg.CMN_LAST_LOGIN);
		m_LabelDate.text			= friendInfo.userInfo.lastLogin;

		// Every Open loads and instantiates a fresh icon, and m_UnitListItem is pointed at the
		// newest one.
		var prefab = Resources.Load( "UI/Prefabs/UI_UnitListItem" ) as GameObject;
		var obj = Instantiate(prefab) as GameObject;

		// Parenting and then resetting local scale and position makes the icon take the parent's
		// scale and sit on its origin.
		obj.transform.parent		= m_UnitIconParent.transform;
		obj.transform.localScale	= Vector3.one;
		obj.transform.localPosition	= Vector3.zero;

		m_UnitListItem = obj.GetComponent<UI_UnitListItem>();
		// Only the unit and the IsSpoileCard flag come from the FriendInfo; every other argument
		// is fixed.
		m_UnitListItem.Open(m_FriendInfo.Unit, UI_UnitListItem.ParamShowType.None, false, m_FriendInfo.IsSpoileCard, false, false, false, false, (List<UnitModel.Param>)null, QuestModel.Param.TrialNpcIconType.NORMAL, false, 0);
		// Tapping the icon routes through OnShowUnitDetail to the unit detail screen.
		m_UnitListItem.m_OnClick		= OnShowUnitDetail;
		//	表示を更新.
		UpdateView();

		//	表示.
		iTween.ScaleFrom(
			m_DialogObj, 
			iTween.Hash(
				"scale", Vector3.zero, 
				"isLocal", true,
				"time", 0.5f, "delay", 0f, 
				"oncomplete", (Action)(
					() =>
					{
						// iTween runs this after the 0.5 second scale-up from zero to the dialog's
						// current scale; onComplete is optional.
						if( onComplete != null )
						{
							onComplete();
						}
					}
				)
			)
		);
	}


	/// <summary>
	/// 閉じる.
	/// </summary>
	public void Close( System.Action onComplete = null )
	{
		//	消去.
		iTween.ScaleTo(
			m_DialogObj, 
			iTween.Hash(
				"scale", Vector3.zero, 
				"isLocal", true,
				"time", 0.5f, "delay", 0f, 
				"oncomplete", (Action)(
					() =>
					{
						// The dialog is only shrunk to zero, not hidden or destroyed. If
						// onComplete is given, it runs once the 0.5 second shrink ends, and that
						// is where a caller can remove the object.
						if( onComplete != null )
						{
							onComplete();
						}
					}
				)
			)
		);
	}

	/// <summary>
	/// ユニットの詳細を開いた時.
	/// </summary>
	public void OnShowUnitDetail( UI_UnitListItem item )
	{
		// Uses the unit of whichever item was tapped, so this works for any UI_UnitListItem passed
		// in, not just m_UnitListItem.
		Singleton<OutGameManager>.I.Menu.OpenUnitDetail( item.m_Unit, null, 0 );
	}

	/// <summary>
	/// 外から更新できるように公開.
	/// </summary>
	public void UpdateView()
	{
		//	お気に入りアイコン表示設定.
		var isFavorite = false;
		// Favorite buttons appear only when this user follows the friend and GlobalDataManager
		// reports the favorite feature open. Otherwise both are hidden and the icon's favorite
		// mark stays off.
		if( m_FriendInfo.following == true && Singleton<GlobalDataManager>.I.IsFavoriteFriendOpen == true )
		{
			// Exactly one of the pair is visible. For example, IsFavorite true shows UnFavorite
			// and hides Favorite.
			m_FavoriteButton.gameObject.SetActive(!m_FriendInfo.IsFavorite);
			m_UnFavoriteButton.gameObject.SetActive(m_FriendInfo.IsFavorite);
			isFavorite		= m_FriendInfo.IsFavorite;
		}
		else
		{
			m_FavoriteButton.gameObject.SetActive(false);
			m_UnFavoriteButton.gameObject.SetActive(false);
		}
		// This needs the icon created in Open, which is why Open builds the icon before calling
		// UpdateView.
		m_UnitListItem.IsActiveFavoriteIcon = isFavorite;

		//	ボタン表示.
		if( m_FriendInfo.following == true )
		{
			//	フォローしている.
			m_FollowButton.gameObject.SetActive(false);
			m_UnFollowButton.gameObject.SetActive(true);
			// A favorited friend cannot be unfollowed. With following and IsFavorite both true,
			// UnFollow is shown but disabled until the favorite is removed.
			m_UnFollowButton.isEnabled	= !isFavorite;
			m_DeleteFollowButton.gameObject.SetActive(false);
		}
		else
		{
			//	フォローしていない.
			m_FollowButton.gameObject.SetActive(true);
			m_UnFollowButton.gameObject.SetActive(false);
			// Re-enabled here so that a disabled state set earlier for a favorite does not carry
			// over when the button is next shown.
			m_UnFollowButton.isEnabled	= true;

			//	フォロワーがいるかどうか.
			if( m_FriendInfo.follower == true )
			{
				//	フォロワーがいる.
				m_DeleteFollowButton.gameObject.SetActive(true);
			}
			else
			{
				//	フォロワーがいない.
				m_DeleteFollowButton.gameObject.SetActive(false);

				//	位置調整.
				m_FollowButton.transform.position
					= new Vector3(0, m_FollowButton.transform.position.y, m_FollowButton.transform.position.z);
			}
		
		}
	}

	/// <summary>
	/// ボタン.
	/// </summary>
	private void OnButton( GameObject buttonObj )
	{
		// Dispatch uses the pressed GameObject's name, so the object names in the prefab must
		// match these strings exactly. An unmatched name or an unset callback does nothing.
		switch(buttonObj.name)
		{
		case "Follow Button":
			if( m_OnButtonFollow != null )
			{
				m_OnButtonFollow( this );
			}
			break;

		case "UnFollow Button":
			if( m_OnButtonUnFollow != null )
			{
				m_OnButtonUnFollow( this );
			}
			break;

		case "DeleteFollow Button":
			if( m_OnButtonDeleteFollow != null )
			{
				m_OnButtonDeleteFollow( this );
			}
			break;

		case "Close Button":
			if( m_OnButtonClose != null )
			{
				// This only reports the press; the dialog stays open until the handler calls
				// Close.
				m_OnButtonClose( this );
			}
			break;

		case "Favorite Button":
			if( m_OnButtonFavorite != null )
			{
				m_OnButtonFavorite( this );
			}
			break;

		case "UnFavorite Button":
			if( m_OnButtonUnFavorite != null )
			{
				m_OnButtonUnFavorite( this );
			}
			break;
		}
	}
}
