/*
 * Shows the vote event's screen after the tally. Setup fills the operation label from the master
 * data's voteOperationText, and it fills each unit slot with the name and cvName of the selected
 * section's top three characters. A click on the list button goes through OnButton to the delegate
 * stored by SetDelegate. Show and Hide only toggle the GameObject.
 */
using UnityEngine;

/// <summary>
/// 投票イベントシーンにて、集計投票後の表示です
/// </summary>
public class UI_VoteMatchUpEndView : UI_VoteMatchUpViewBase {
	#region members

	[SerializeField]
	UnitInfo[] m_UnitInfo;

	[SerializeField]
	UILabel m_OperationLabel;

	System.Action m_OnButtonList;

	VoteTournamentWork m_Work;

	#endregion // members

	#region implements

	/// <summary>
	/// コールバックを設定します
	/// </summary>
	/// <param name="onButtonList">「獲得キャラ一覧」ボタンが選択されたとき</param>
	public void SetDelegate( System.Action onButtonList ) {
		m_OnButtonList = onButtonList;
	}

	/// <summary>
	/// データをセットアップし、表示を更新します
	/// </summary>
	/// <param name="work">トップ3のキャラのデータを持つワーク</param>
	public void Setup( VoteTournamentWork work ) {
		m_Work = work;
		m_OperationLabel.text = string.Format( Singleton<MessageManager>.I.GetMessage( Message.Common_msg.VOTE_DATE_TIME_COLLECT ), m_Work.MasterData.voteOperationText );
		// The loop runs over m_UnitInfo, so the top-three cache must hold at least as many entries
		// as there are slots. The second label is the CMN_CV message, a colon, then cvName.
		for ( var i = 0; i < m_UnitInfo.Length; ++i ) {
			m_UnitInfo[ i ].SetLabels( m_Work.Top3CharactersListInSelectedSectionCache[ i ].name, string.Format( "{0}:{1}", Singleton<MessageManager>.I.GetMessage( Message.Common_msg.CMN_CV ), m_Work.Top3CharactersListInSelectedSectionCache[ i ].cvName ) );
		}
	}

	public override void Show() {
		gameObject.SetActive( true );
	}

	public override void Hide() {
		gameObject.SetActive( false );
	}

	#endregion

	#region callback

	/// <summary>
	/// ボタンが選択されたとき
	/// </summary>
	/// <param name="obj">選択されたオブジェクト</param>
	void OnButton( GameObject obj ) {
		// Buttons are told apart by GameObject name, so renaming "Button List" in the scene
		// silently stops the delegate from firing.
		switch ( obj.name ) {
		case "Button List" :
			Util.SafeInvoke( m_OnButtonList );
			break;
		}
	}

	#endregion
}
