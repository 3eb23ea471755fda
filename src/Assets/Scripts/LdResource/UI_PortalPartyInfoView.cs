/*
 * Shows a small panel that toggles between the party member icons and the leader skill info. In
 * four-player coop, Start begins a back-and-forth bobbing loop on the toggle button. Each press of
 * the button named "Button (open_leaderskill)" flips the shared isOpenLeaderSkillInfo flag and
 * snaps the button back to a fixed position. It then spins the button half a turn, shows one panel
 * and hides the other, and slides the shown panel in from its closed x. When that slide finishes,
 * OnComplete stops every tween and restarts the bobbing loop.
 */
using UnityEngine;

using App;

namespace CoopPortal
{
/// <summary>
/// ポータル使用中の左上にアイコンを表示しているView
/// </summary>
public class UI_PortalPartyInfoView : MonoBehaviour
{

	// リーダースキルの情報を開ける際の位置
	private const int OPEN_LEADER_SKILL_ROOT_POS_X	= 366;

	// リーダースキルの情報を閉じる際の位置
	private const float CLOSE_LEADER_SKILL_ROOT_POS_X = 319.0f;

	// パーティメンバーのアイコン位置を開にした際の位置
	private const int OPEN_MYPARTY_ICON_ROOT_POS_X	= 315;

	// パーティメンバーのアイコン位置を閉じた際の位置
	private const float CLOSE_MYPARTY_ICON_ROOT_POS_X	= 650.0f;

	// リーダースキルの開け閉めを行うボタンの位置
	private const float LEADER_SKILL_OPEN_BUTTON_POS_X = 130f;



	/// <summary>
	/// リーダースキルを表示する枠
	/// </summary>
	[SerializeField] private Transform m_leaderSkillInfoRoot;
	/// <summary>
	/// ポータルパーティのメンバーアイコンを表示するRoot
	/// </summary>
	[SerializeField] private Transform m_myPartyIconRoot;
	/// <summary>
	/// リーダースキルの開け閉めを行うボタン
	/// </summary>
	[SerializeField] private UIButton m_openLeaderSkillButton;

	/// <summary>
	/// リーダースキルが開いているかどうか
	/// </summary>
	private bool isOpenLeaderSkillInfo	= false;

	// Use this for initialization
	void Start()
	{
		// Outside four-player coop the button stays still until the first slide finishes, because
		// OnComplete starts the bobbing loop unconditionally.
		if( Singleton<CoopManager>.I.IsCoop4 )
		{
			PlayOpenLeaderSkillButtonAnim();
		}
	}



	private void OnButton( GameObject btn )
	{
		switch( btn.name )
		{
			case "Button (open_leaderskill)":
			{
				isOpenLeaderSkillInfo	= ! isOpenLeaderSkillInfo;
				
				// アニメーション停止
				iTween.Stop( m_openLeaderSkillButton.gameObject );

				// Stopping the loop leaves the button anywhere between x 130 and 135, so it is
				// snapped back to x 130, y 110. Each spin and the next loop then start from the
				// same place.
				m_openLeaderSkillButton.transform.localPosition	= new Vector3( LEADER_SKILL_OPEN_BUTTON_POS_X, 110, 0 );
				// Opening starts at 0 degrees and adds +180, ending at 180. Closing starts at 180
				// and adds -180, ending at 0, so the arrow's final angle always matches the state.
				m_openLeaderSkillButton.transform.localRotation	= Quaternion.Euler(0,0,isOpenLeaderSkillInfo?0:180);
				iTween.RotateAdd( m_openLeaderSkillButton.gameObject, iTween.Hash( "z",isOpenLeaderSkillInfo?180:-180, "islocal",true, "time",0.2f, "easetype",iTween.EaseType.easeOutQuad ));
				
				Singleton<SoundManager>.I.Play(SoundManager.SE.off, false, 0f);
				
				// Exactly one of the two panels is active after a press.
				m_myPartyIconRoot.gameObject.SetActive( ! isOpenLeaderSkillInfo ); 
				m_leaderSkillInfoRoot.gameObject.SetActive( isOpenLeaderSkillInfo ); 
				
				// Both roots are put back at their closed x before sliding, so the party icons
				// always travel from 650 to 315 and the leader skill frame from 319 to 366.
				m_myPartyIconRoot.localPosition		= new Vector3( CLOSE_MYPARTY_ICON_ROOT_POS_X, 0, 0 );
				m_leaderSkillInfoRoot.localPosition	= new Vector3( CLOSE_LEADER_SKILL_ROOT_POS_X, 0, 0 );
				// The tween on the panel being hidden is stopped, so only the slide of the panel
				// being shown keeps running.
				if( isOpenLeaderSkillInfo )
				{
					// アニメーション停止
					iTween.Stop( m_myPartyIconRoot.gameObject );
					this.PlayLeaderSkillAnim();
				}
				else
				{
					// アニメーション停止
					iTween.Stop( m_leaderSkillInfoRoot.gameObject );
					this.PlayMyPartyIconAnim();
				}
			} break;
		}
	}

	/// <summary>
	/// iTween calls this through oncompletetarget when either slide ends, and it restarts the
	/// button loop whether or not this is coop.
	/// </summary>
	private void OnComplete()
	{
		// アニメーション停止
		iTween.Stop( m_openLeaderSkillButton.gameObject );
		iTween.Stop( m_leaderSkillInfoRoot.gameObject );
		iTween.Stop( m_myPartyIconRoot.gameObject );
		PlayOpenLeaderSkillButtonAnim();
	}


	private void PlayMyPartyIconAnim()
	{
		// アニメーション停止
		iTween.Stop( m_myPartyIconRoot.gameObject );
		iTween.MoveTo( m_myPartyIconRoot.gameObject, iTween.Hash( "x", OPEN_MYPARTY_ICON_ROOT_POS_X, "islocal", true, "time", 0.3f, "easetype", iTween.EaseType.easeOutExpo, "oncompletetarget", this.gameObject, "oncomplete", "OnComplete" ) );
	}

	private void PlayLeaderSkillAnim()
	{
		// アニメーション停止
		iTween.Stop( m_leaderSkillInfoRoot.gameObject );
		iTween.MoveTo( m_leaderSkillInfoRoot.gameObject, iTween.Hash( "name", m_leaderSkillInfoRoot.name, "x", OPEN_LEADER_SKILL_ROOT_POS_X, "islocal", true, "time", 0.3f, "easetype", iTween.EaseType.easeOutExpo, "oncompletetarget", this.gameObject, "oncomplete", "OnComplete" ) );
	}

	// リーダースキルを表示する枠ボタンをアニメーションモードにして表示する
	private void PlayOpenLeaderSkillButtonAnim()
	{
		// With pingPong the button swings between its current x (130 after a press) and 135,
		// taking 1.5 seconds each way.
		iTween.MoveTo( m_openLeaderSkillButton.gameObject, iTween.Hash( "x", 135f, "islocal", true, "time", 1.5f, "easetype", iTween.EaseType.easeInOutQuad, "loopType", "pingPong" ) );
	}
}

}
