/*
 * Shows one party member's row. CreateItem stores the member, fills the masked name, level and
 * comment, and shows the follow or unfollow button according to the following flag. It then
 * creates a unit icon from Resources with its collider turned off. OnButton passes taps to
 * callbacks set by the list, with this row as the argument. SwitchFollowProc updates the stored
 * flag and shows exactly one of the two buttons.
 */
using UnityEngine;
using App.Network;

public class UI_ResultCoopPartyListItem : MonoBehaviour
{
	[SerializeField]
	private UILabel		m_LabelName;
	
	[SerializeField]
	private UILabel		m_LabelRank;
	
	[SerializeField]
	private UILabel		m_LabelComment;
	
	[SerializeField]
	private GameObject	m_UnitIconParent;
	
	[SerializeField]
	private UIButton	m_ButtonFollow;
	
	[SerializeField]
	private UIButton	m_ButtonUnfollow;
	
	private QuestCompleteModel.PartyInfo	m_PartyInfo;
	private UI_UnitListItem					m_UnitListItem;

	/** このアイテムのユーザーID */
	public int UserId
	{
		// Valid only after CreateItem has stored the party info.
		get{ return this.m_PartyInfo.userInfo.id; }
	}
	
	//フォローボタン押した時の動作を外側から指定するように
	public	System.Action<UI_ResultCoopPartyListItem>	OnButtonCallbackFollow { get; set; }
	public	System.Action<UI_ResultCoopPartyListItem>	OnButtonCallbackUnfollow { get; set; }
	
	public void CreateItem( QuestCompleteModel.PartyInfo friendInfo )
	{
		m_PartyInfo = friendInfo;

		SetupInfo();

		SetupFaceIcon();
	}

	private void SetupInfo()
	{
		//名前
		this.m_LabelName.text	= this.m_PartyInfo.userInfo.GetMaskedName();

		//ランク
		this.m_LabelRank.text	= this.m_PartyInfo.userStatus.level.ToString();

		//コメント
		this.m_LabelComment.text= this.m_PartyInfo.userInfo.comment;

		//なりたてホヤホヤフォロー解除ボタン出しておこうかのぉ( ˘ω˘ )
		this.SwitchFollowProc( this.m_PartyInfo.following );
	}

	private void SetupFaceIcon()
	{
		//顔アイコン
		var uiObj					= Instantiate(Resources.Load("UI/Prefabs/UI_UnitListItem") ) as GameObject;
		uiObj.transform.parent		= this.m_UnitIconParent.transform;
		uiObj.transform.localScale	= Vector3.one;
		uiObj.transform.localPosition= Vector3.zero;
		
		this.m_UnitListItem = uiObj.GetComponent<UI_UnitListItem>();
		
		var collider = this.m_UnitListItem.GetComponent<Collider>();
		// With its collider off, the icon doesn't receive taps itself.
		collider.enabled= false;
		
		this.m_UnitListItem.Open(
			this.m_PartyInfo.card,
			UI_UnitListItem.ParamShowType.None,
			false,
			0
		);
	}

	/** ボタンコールバック。注）動的に生成したボタンにしているので、ボタンを動的に生成したオブジェクトにこれつけてメソッド呼んでちょ。 */
	public void OnButton( GameObject buttonObj )
	{
		// Cases match the button GameObject names; other names do nothing, and a null callback is
		// skipped.
		switch( buttonObj.name )
		{
		case "Button (Follow)":
			if( this.OnButtonCallbackFollow != null )
			{
				this.OnButtonCallbackFollow( this );
			}
			break;
		
		case "Button (Unfollow)":
			if( this.OnButtonCallbackUnfollow != null )
			{
				this.OnButtonCallbackUnfollow( this );
			}
			break;
		}
	}

	/** フォロー有効化して見た目を切り替え */
	public void SwitchFollowProc( bool enable )
	{
		// Writes the new state into the stored party info, so the flag and the visible button stay
		// in step.
		this.m_PartyInfo.following = enable;

		if( enable )
		{
			this.m_ButtonFollow.gameObject.SetActive( false );
			this.m_ButtonUnfollow.gameObject.SetActive( true );
		}
		else
		{
			this.m_ButtonFollow.gameObject.SetActive( true );
			this.m_ButtonUnfollow.gameObject.SetActive( false );
		}
	}
}
