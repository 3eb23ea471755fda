/*
 * Shows one deck entry in the fixed-party dungeon list and routes its button taps to callbacks
 * supplied by the owner. SetDungeonPartyInfo stores the party and its edit and boss-info callbacks
 * and shows the deck-edit buttons. SetQuestChallengeData switches the same item to the
 * dungeon-info button. SetTeamTitleAsset instantiates a title prefab once and takes its first
 * UILabel as the team-name label. SetDungeonPartyInfo only writes the team name if that label
 * already exists, so the title asset has to be loaded first. OnButton dispatches on the tapped
 * object's name, and OnDestroy removes the instantiated title.
 */
using UnityEngine;

public class UI_PartyFixDungeonDeckListItem : UI_InfiniteDeckListItem
{
	[SerializeField]
	private GameObject m_rootDungeonInfo = null;
	[SerializeField]
	private GameObject m_rootDeckEdit = null;
	[SerializeField]
	private GameObject m_rootTeamTitle = null;
	[SerializeField]
	private GameObject m_rootCondition = null;
	[SerializeField]
	private UILabel m_labelCondition = null;
	[SerializeField]
	private UISprite m_spriteBG1 = null;
	[SerializeField]
	private UISprite m_spriteBG2 = null;

	/// <summary>条件未入力時のBG1の大きさ</summary>
	private static readonly int BG1_DEFAULT_HEIGHT = 240;
	/// <summary>条件未入力時のBG2の大きさ</summary>
	private static readonly int BG2_DEFAULT_HEIGHT = 210;

	/// <summary>条件入力時のBGの増加分</summary>
	private static readonly int ADD_BG_HEIGHT = 50;

	//ダンジョン情報
	private DungeonDeckListModel.DungeonPartyInfo m_dungeonInfo = null;
	/// <summary>クエスト編成中ユニット選択</summary>
	private System.Action<DungeonDeckListModel.DungeonPartyInfo> m_onOpenUnitSelect = null;
	/// <summary>ボス情報</summary>
	private System.Action<DungeonDeckListModel.DungeonPartyInfo> m_onBossInfo = null;

	/// <summary>情報表示</summary>
	private System.Action m_onDungeonInfo = null;

	//チーム名表示用
	private GameObject m_objTeamTitle = null;
	/// <summary>
	/// Comes from the instantiated title prefab, so it stays null until SetTeamTitleAsset finds a
	/// label.
	/// </summary>
	private UILabel m_labelTeamName = null;

	/// <summary>
	/// 初期化時
	/// </summary>
	protected override void Awake()
	{
	}

	/// <summary>処理終了時に呼ばれる関数</summary>
	void OnDestroy()
	{
		// The label belongs to the title object destroyed next, so the reference is dropped along
		// with it.
		m_labelTeamName = null;
		if( m_objTeamTitle != null ){
			GameObject.Destroy( m_objTeamTitle.gameObject );
			m_objTeamTitle = null;
		}
	}

	/// <summary>
	/// 編成パーティー情報を設定
	/// </summary>
	/// <param name="_info">パーティ情報</param>
	/// <param name="_onOpenUnitSelect"></param>
	/// <param name="_onBossInfo"></param>
	public void SetDungeonPartyInfo( DungeonDeckListModel.DungeonPartyInfo _info, System.Action<DungeonDeckListModel.DungeonPartyInfo> _onOpenUnitSelect, System.Action<DungeonDeckListModel.DungeonPartyInfo> _onBossInfo
	) {
		m_dungeonInfo = _info;
		m_onOpenUnitSelect = _onOpenUnitSelect;
		m_onBossInfo = _onBossInfo;
		// Party-info mode: hides the dungeon-info root and shows the deck-edit root.
		SetButtonVisible( false );
		//チーム名
		if( m_labelTeamName != null ){
			// Skipped when no title label was loaded yet, which is why SetTeamTitleAsset must run
			// before this call.
			m_labelTeamName.text = string.Format("{0} {1}", _info.deckNameList, _info.dungeonFloor );
		}
	}

	/// <summary>
	/// クエスト挑戦用
	/// </summary>
	/// <param name="_onOpenDungeonInfo"></param>
	public void SetQuestChallengeData( System.Action _onOpenDungeonInfo )
	{
		m_onDungeonInfo = _onOpenDungeonInfo;
		// Shows the dungeon-info root and hides deck editing, the opposite of SetDungeonPartyInfo.
		SetButtonVisible( true );
	}

	/// <summary>
	/// クエストの条件情報をセット
	/// </summary>
	/// <param name="_text"></param>
	public void SetQuestConditionText( string _text )
	{
		//テキストを設定
		if( !string.IsNullOrEmpty( _text ) )
		{
			//項目を表示
			m_rootCondition.gameObject.SetActive( true );

			//項目がある場合はBG1、BG2を伸ばして項目用の Widthを取る
			m_spriteBG1.height = BG1_DEFAULT_HEIGHT + ADD_BG_HEIGHT;
			// With a condition the backgrounds grow by ADD_BG_HEIGHT, to 290 and 260.
			m_spriteBG2.height = BG2_DEFAULT_HEIGHT + ADD_BG_HEIGHT;

			//表示を設定
			m_labelCondition.text = string.Format(
				                        Singleton<MessageManager>.I.GetMessage( Message.Common_msg.QUEST_HANDIDCAP_DESCRIPTION ),
				                        _text
			                        );
		}
		else
		{
			//テキストが無い場合は隠す
			m_rootCondition.gameObject.SetActive( false );
			//BGも小さくして終了
			m_spriteBG1.height = BG1_DEFAULT_HEIGHT;
			// Restores the defaults of 240 and 210, so repeated calls do not keep growing the
			// backgrounds.
			m_spriteBG2.height = BG2_DEFAULT_HEIGHT;
		}
	}

	/// <summary>
	/// ダンジョン情報 or 編成ボタンの表示
	/// </summary>
	/// <param name="_isDungeonInfo"></param>
	private void SetButtonVisible( bool _isDungeonInfo )
	{
		if( m_rootDungeonInfo != null ){
			m_rootDungeonInfo.gameObject.SetActive( _isDungeonInfo );
		}
		if( m_rootDeckEdit != null ){
			m_rootDeckEdit.gameObject.SetActive( !_isDungeonInfo );
		}
	}

	/// <summary>
	/// チーム名を設定
	/// </summary>
	/// <param name="path"></param>
	public void SetTeamTitleAsset( string path )
	{
		// Loads the title only once; later calls do nothing while an instance exists, even with a
		// different path.
		if( !string.IsNullOrEmpty( path ) && m_objTeamTitle == null ) {
			Object res = ResourceManager.I.Load( path );
			if( res != null ){
				GameObject obj = Instantiate( res ) as GameObject;
				// Parents the clone under the title root and resets position, scale and rotation
				// so it sits at the root's origin.
				obj.transform.parent        = m_rootTeamTitle.transform;
				obj.transform.localPosition = Vector3.zero;
				obj.transform.localScale    = Vector3.one;
				obj.transform.localRotation = Quaternion.identity;
				m_objTeamTitle = obj;

				UILabel label = m_objTeamTitle.GetComponentInChildren<UILabel>();
				if( label != null ){
					// Switches the label to the shared main UI font and keeps it for
					// SetDungeonPartyInfo to fill in.
					label.bitmapFont = UIManager.I.UIMainFont;
					m_labelTeamName = label;
				}
			}
		}
	}

	/// <summary>
	/// タッチの有効無効を設定
	/// </summary>
	/// <param name="_enable"></param>
	public void SetEnableIconTap( bool _enable ) 
	{
		// Turns touch on or off for every non-null hand unit item.
		for( int i = 0; i < Util.Size( m_HandUnitListItems ); ++i ) {
			UI_UnitListItem item = m_HandUnitListItems[ i ];
			if( item != null ) {
				item.SetTouchEnable( _enable );
			}
		}
	}

	/// <summary>ボタンタップコールバック</summary>
	private void OnButton( GameObject _obj )
	{
		// Buttons are told apart by GameObject name, so renaming one in the scene silently unbinds
		// it here.
		switch( _obj.name )
		{
		case "Button (party_edit)":
			// Both the edit and boss buttons pass the stored party back, so they rely on
			// SetDungeonPartyInfo having run.
			Util.SafeInvoke<DungeonDeckListModel.DungeonPartyInfo>( m_onOpenUnitSelect, m_dungeonInfo );
			break;

		case "Button (boss_info)":
			Util.SafeInvoke( m_onBossInfo, m_dungeonInfo );
			break;

		case "Button (dungeon_info)":
			//ダンジョン情報へ進む
			Util.SafeInvoke( m_onDungeonInfo );
			break;
		}
	}
}
