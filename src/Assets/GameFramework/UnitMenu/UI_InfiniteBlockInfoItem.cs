/*
 * Fills one row of the restriction list from an InfiniteRestrictInfo: the section title, a boss or
 * gate icon picked by level, the restriction and challenge texts, and an optional clear-condition
 * block. Empty restriction or challenge text falls back to the shared no-message string. The
 * background is made taller when the clear-condition block is shown, and GetHeight reports that
 * height so the tab can stack rows one under another.
 */
using UnityEngine;

//
//  先頭2層分の情報表示アイテム
//
public class UI_InfiniteBlockInfoItem : MonoBehaviour
{
	private static readonly int BG_HEIGHT = 210;					        // 背景のデフォルトサイズ
	private static readonly int BG_WITH_CLEARCOND_HEIGHT = 265;		// 背景クリア条件ありサイズ

	[SerializeField]
	private UILabel  m_FloorText;
	[SerializeField]
	private UISprite m_IconSprite;
	[SerializeField]
	private UILabel m_RestrictLabel;
	[SerializeField]
	private UILabel m_ChallengeLabel;
	[SerializeField]
	private GameObject m_ClearConditionRoot;
	[SerializeField]
	private UILabel m_ClearConditionLabel;
	[SerializeField]
	private UIWidget m_Bg;
	//
	//  データセット
	//
	public void Setup(InfiniteTopModel.InfiniteRestrictInfo info)
	{
		m_FloorText.text = info.sectionTitle;

		// A level above zero shows the monster icon; zero or a negative level shows the gate icon.
		if ( info.level > 0 )
		{	// ボス
			m_IconSprite.spriteName =  "icon_monster";
		}
		else
		{	// 移動
			m_IconSprite.spriteName =  "icon_gate";
		}
		// Resizes the sprite to its native size, because the two icon sprites may differ in size.
		m_IconSprite.MakePixelPerfect();

		bool isEffect     = !string.IsNullOrEmpty( info.restrictText );
		// The restriction text starts as the no-message string and is replaced only when
		// restrictText is non-empty.
		string restrict   = Singleton<MessageManager>.I.GetMessage( Message.Common_msg.DUNGEON_INFO_NO_MESSAGE );
		string challenge  = info.GetQuestEffectText();

		if ( isEffect )
		{	// 制限メッセージがあるなら
			restrict = info.restrictText;
		}
		if ( string.IsNullOrEmpty(challenge) )
		{
			challenge = Singleton<MessageManager>.I.GetMessage( Message.Common_msg.DUNGEON_INFO_NO_MESSAGE );
		}

		m_RestrictLabel.text  = restrict;
		m_ChallengeLabel.text = challenge;

		string clearCond     = info.clearRequirement;
		// An empty or null clearRequirement hides the whole condition root and keeps the short 210
		// background.
		bool   isClearCond   = !string.IsNullOrEmpty( clearCond );
		m_ClearConditionLabel.text = clearCond;
		m_ClearConditionRoot.SetActive( isClearCond );

		//  クリア条件がある場合は背景でかくしてあげなければならない
		m_Bg.height = ( !isClearCond ) ? BG_HEIGHT : BG_WITH_CLEARCOND_HEIGHT;
	}

	//
	//  高さ取得
	//
	public float GetHeight()
	{
		// Height in the parent's units, so a 265 background at y-scale 1 gives 265; the tab
		// subtracts this plus 2 to place the next row.
		return m_Bg.height * m_Bg.cachedTransform.localScale.y;
	}
}
