/*
 * Builds the info panel for an infinite dungeon from a single InfiniteTopModel.Param passed to
 * SetDungeonInfo. It sets the section title, the all-clear or next-floor state and the give-up
 * button, then shows or hides the stat-bonus block and the handicap text. The background height
 * and an anchor offset are worked out from which of those two blocks are shown. Each call also
 * replaces the previously instantiated title asset, which OnDestroy removes at teardown.
 */
using UnityEngine;

public class UI_PartyFixDungeonQuestInfo : MonoBehaviour
{
	//ダンジョンの背景
	[SerializeField]
	private UISprite	m_spriteBase;
	[SerializeField]
	private UILabel		m_labelNextFloor;
	[SerializeField]
	private UILabel		m_labelAllClear;
	[SerializeField]
	private UIButton	m_btnFinish;
	//タイトル
	[SerializeField]
	private GameObject	m_rootTitle;
	//クエストエフェクト
	[SerializeField]
	private GameObject	m_rootQuestEffect;
	//ハンデ情報
	[SerializeField]
	private GameObject	m_rootCondition;
	[SerializeField]
	private UILabel		m_labelCondition;

	//クエストエフェクト情報
	[SerializeField]
	private UI_PartyFixDungeonQuestEffectInfo	m_atkInfo;
	[SerializeField]
	private UI_PartyFixDungeonQuestEffectInfo	m_defInfo;
	[SerializeField]
	private UI_PartyFixDungeonQuestEffectInfo	m_hpInfo;

	[SerializeField]
	private GameObject	m_objAllClear;
	[SerializeField]
	private GameObject	m_objNextFloor;

	[SerializeField]
	private GameObject	m_objAnchor;

	//タイトル用
	private GameObject	m_objTitle = null;

	/// <summary>クエストエフェクトの追加分</summary>
	private static readonly int ADD_HEIGHT_QUEST_EFFECT = 80;

	/// <summary>条件の追加分</summary>
	private static readonly int ADD_HEIGHT_CONDITION = 45;

	/// <summary>最低のベース分の高さ</summary>
	private static readonly int BASE_HEIGHT_MIN = 100;

	/// <summary>クエストエフェクト分の下げ位置</summary>
	private static readonly Vector3 QUEST_EFFECT_POS = new Vector3( 0.0f, -110.0f, 0.0f );
	/// <summary>クエスト条件分の下げ位置</summary>
	private static readonly Vector3 QUEST_CONDITION_POS = new Vector3( 0.0f, -190.0f, 0.0f );



	//処理終了時に呼ばれる関数
	void OnDestroy()
	{
		if( m_objTitle != null )
		{
			Destroy( m_objTitle.gameObject );
			m_objTitle = null;
		}
	}

	/// <summary>
	/// ダンジョンの情報を設定
	/// </summary>
	public void SetDungeonInfo( InfiniteTopModel.Param _info )
	{
		//情報チェック
		if( _info == null ){
			// A null param leaves everything as it was.
			return;
		}
		InfiniteTopModel.InfiniteDungeonInfo infoDungeon = _info.info;

		//次の階層は表示テキストが反映されてしまうので、置き換える
		string sectionTitle = infoDungeon.GetSectionTitle();
		m_labelAllClear.text = sectionTitle;
		// Both labels get the same section title, and only one of their roots is shown below.
		m_labelNextFloor.text = sectionTitle ;

		//AllClear表示
		m_objAllClear.gameObject.SetActive( _info.IsAllFloorClear );
		m_objNextFloor.gameObject.SetActive( !_info.IsAllFloorClear );

		//終了ボタンの有無
		m_btnFinish.gameObject.SetActive( _info.IsDisplayGiveUp() );

		// Drops by the height of each hidden block so the content under the anchor moves up; with
		// neither block shown it ends at -80 - 45 = -125.
		int anchorPosY = 0;

		//タイトル背景縦幅の初期化
		m_spriteBase.height = BASE_HEIGHT_MIN;

		if( _info.extraAddParamsInfo != null ){
			//クエスト情報を設定
			if( _info.extraAddParamsInfo.hpInfo != null ){
				// Each bonus row is only updated when its info exists, so a missing entry leaves
				// the row's earlier text.
				m_hpInfo.SetEffectInfo( _info.extraAddParamsInfo.hpInfo );
			}
			if( _info.extraAddParamsInfo.atkInfo != null ){
				m_atkInfo.SetEffectInfo( _info.extraAddParamsInfo.atkInfo );
			}
			if( _info.extraAddParamsInfo.defInfo != null ){
				m_defInfo.SetEffectInfo( _info.extraAddParamsInfo.defInfo );
			}
			m_rootQuestEffect.gameObject.SetActive( true );
			m_spriteBase.height += ADD_HEIGHT_QUEST_EFFECT;
		}
		else
		{
			m_rootQuestEffect.gameObject.SetActive( false );
			anchorPosY -= ADD_HEIGHT_QUEST_EFFECT;
		}

		//ハンデの情報を設定
		string conditionText = infoDungeon.hcText;
		if( !string.IsNullOrEmpty( conditionText ) ){
			m_labelCondition.text = string.Format(
				                        Singleton<MessageManager>.I.GetMessage( Message.Common_msg.QUEST_HANDIDCAP_DESCRIPTION ),
				                        conditionText
			                        );

			//テキストが存在する場合は表示
			m_rootCondition.gameObject.SetActive( true );
			// Condition text reads "activeSelf", so the bonus block's visibility must already be
			// set above.
			m_spriteBase.height += ADD_HEIGHT_CONDITION;

			// クエストインフォの位置を調整する
			m_rootCondition.transform.localPosition = ( !m_rootQuestEffect.activeSelf ) 
				? QUEST_EFFECT_POS 
				: QUEST_CONDITION_POS;
		}
		else
		{
			//表示を消し、枠も小さくする
			m_rootCondition.gameObject.SetActive( false );
			anchorPosY -= ADD_HEIGHT_CONDITION;
		}

		//アンカー位置の移動
		m_objAnchor.transform.localPosition = new Vector3( 0, (float)anchorPosY, 0 );

		//テキストは読み込んで設定
		if( m_objTitle != null ){
			// The old title is destroyed before loading, so repeated calls never stack title
			// instances.
			Destroy( m_objTitle.gameObject );
			m_objTitle = null;
		}
		string path = _info.GetTitleAssetPath();
		if( !string.IsNullOrEmpty( path )  ){
			Object res = ResourceManager.I.Load( path );
			if( res != null ){
				GameObject obj              = Instantiate( res ) as GameObject;
				// Parent under the title root and reset position, scale and rotation so the asset
				// sits at the root's origin.
				obj.transform.parent        = m_rootTitle.transform;
				obj.transform.localPosition = Vector3.zero;
				obj.transform.localScale    = Vector3.one;
				obj.transform.localRotation = Quaternion.identity;
				m_objTitle = obj;
			}
		}
	}
}
