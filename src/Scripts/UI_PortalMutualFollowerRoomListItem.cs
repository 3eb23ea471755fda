/*
 * Shows one mutual follower's open room: the follower's name, level and comment, the room's
 * location and quest name, an optional boost-campaign texture and a tappable unit icon. Setup
 * fills the labels, shows both info pages, loads the campaign texture whose path
 * SetCampaignIconName stored earlier, and then builds the unit icon. Because of that order, the
 * icon name has to be set before Setup. Taps on the row go to whatever handler is in m_OnButton,
 * and taps on the icon open the unit detail.
 */
using UnityEngine;

public class UI_PortalMutualFollowerRoomListItem : MonoBehaviour 
{
	//! @name Constant
	//---------------------------------------------------------------------------------------

	public enum InfoType
	{
		/// <summary>
		/// The only info type, for which UpdateView shows both the name page and the room-info
		/// page.
		/// </summary>
		DEFAULT,
	};



	//! @name SerializeField
	//---------------------------------------------------------------------------------------

	// スプライト
	[SerializeField]
	UISprite m_SpriteBG;              // 背景
// アイテム情報
	[SerializeField]
	GameObject m_ObjIconNohelper;       // ヘルパーなしアイコン
	[SerializeField]
	GameObject m_UnitIconParent;      // ユニットアイコンの親GameObject
	[SerializeField]
	UILabel m_LabelLevel;             // レベルテキスト
	[SerializeField]
	GameObject m_PageName;
	[SerializeField]
	UILabel m_LabelName;              // 名前テキスト
	[SerializeField]
	UILabel m_LabelRank;              // ランクテキスト
	[SerializeField]
	UISprite m_SpriteFollowing;       // 自分がフォローしている人ならなにかひも
	[SerializeField]
	UISprite m_SpriteFollower;        // 自分をフォローしているひとならなにかひも
	[SerializeField]
	UISprite m_SpriteMutually;        // お互いにフォローしている人ならなにかひも
	[SerializeField]
	UIController.UIBadge m_BadgeNoRead;	// 未読数バッジ
	[SerializeField]
	GameObject m_PageRoomInfo;        // ボード情報(コメント<>ルーム名,とかそういうもの)
	[SerializeField]
	UILabel m_LabelClass;             // クラスコメントテキスト
	[SerializeField]
	UISprite m_SpriteFooter;          // 未読メッセージの有無を示すスプテフォッター
	[SerializeField]
	UILabel m_LabelCategory;          // カテゴリーテキスト
	[SerializeField]
	UILabel m_LabelQuestName;         // クエスト名テキスト



	//! @name プロパティ
	//---------------------------------------------------------------------------------------

	// friendモデルと	lobbyモデル
	public FriendInfo FriendInfo;
	public LobbyInfo LobbyInfo;

	InfoType m_infoType = InfoType.DEFAULT;

	public System.Action<UI_PortalMutualFollowerRoomListItem> m_OnButton;
	public UnitModel.Param m_Unit;
	public System.Action<int, int, bool> m_OpenMessageDetailPage;



	// アイテム情報をもらえるクラスのプロパティ
	UI_UnitListItem m_UnitListItem;
	public UI_UnitListItem Icon { get { return m_UnitListItem; } }

	[SerializeField]
	private UITexture m_TextureBoostCampaign;

	/// <summary>
	/// Asset path filled by SetCampaignIconName and read by LoadBoostCampaign during Setup.
	/// </summary>
	string m_campaignIconName = string.Empty;

	// Lifecycle
	//---------------------------------------------------------------------------------------

	public void Setup( FriendInfo friendInfo, LobbyInfo lobbyInfo )
	{
		this.FriendInfo = friendInfo;
		this.LobbyInfo = lobbyInfo;
		SetupInfo();
		m_infoType = InfoType.DEFAULT;
		UpdateView();
		// This runs after SetupInfo, whose InitBoostCampaign hid and cleared the texture, so a
		// texture loaded here is the one left visible.
		LoadBoostCampaign();
		SetupFaceIcon();
	}

	private void SetupFaceIcon()
	{
		// The no-helper icon is hidden on every row. Without FriendInfo no unit icon is built.
		if (m_ObjIconNohelper != null)
		{
			m_ObjIconNohelper.SetActive(false);
		}

		if (this.FriendInfo == null)
		{
			return;
		}

		// The icon prefab sits under m_UnitIconParent at the origin, and DisposeItemParts destroys
		// it again. Its clicks are routed to OnShowDetail.
		GameObject obj = Instantiate(Resources.Load("UI/Prefabs/UI_UnitListItem")) as GameObject;
		obj.transform.parent = m_UnitIconParent.transform;
		obj.transform.localScale = Vector3.one;
		obj.transform.localPosition = Vector3.zero;
		m_UnitListItem = obj.GetComponent<UI_UnitListItem>();
		m_UnitListItem.Open(this.FriendInfo.Unit,
							 UI_UnitListItem.ParamShowType.None, // レベル表示を削除
							 false,
							 false,
							 false,
							false,
							false,
							false,
							null,
							QuestModel.Param.TrialNpcIconType.NORMAL,
							false);

		m_UnitListItem.m_OnClick = OnShowDetail;
	}

	/// <summary>
	/// 参加者名綺麗に整備したよ！
	/// </summary>
	private void SetupInfo()
	{
		// Missing friend or lobby data blanks the name, level and rank labels and returns early,
		// which also skips InitBoostCampaign.
		if(this.FriendInfo == null || this.LobbyInfo == null){
			m_LabelName.text = string.Empty;
			m_LabelLevel.text = string.Empty;
			m_LabelRank.text = string.Empty;
			return;
		}

		// ユーザ情報
		m_LabelName.text = this.FriendInfo.userInfo.GetMaskedName();
		m_LabelRank.text = this.FriendInfo.userStatus.level.ToString();
		m_SpriteFollowing.gameObject.SetActive(false);
		m_SpriteFollower.gameObject.SetActive(false);
		m_SpriteMutually.gameObject.SetActive(false);

		// 部屋情報
		m_LabelClass.text = this.FriendInfo.userInfo.comment ;
		m_LabelCategory.text = this.LobbyInfo.locationInfo.name;
		// The quest text is a star, the difficulty, two spaces, then the quest name.
		m_LabelQuestName.text = "★" + this.LobbyInfo.questInfo.difficulty + "  " + this.LobbyInfo.questInfo.name;

		// Text文字数制限
		if (m_LabelQuestName != null)
		{
			// Text of 21 to 24 characters has its font reduced by 25 - 21 - 1 = 3. Any other
			// length, shorter or longer, goes to UI_TextScroll when the label carries one.
			int labelLimit = 21, extendLimit = labelLimit + 4;

			if (m_LabelQuestName.text.Length >= labelLimit && m_LabelQuestName.text.Length < extendLimit)
			{
				m_LabelQuestName.fontSize -= extendLimit - labelLimit - 1;
			}
			else
			{
				UI_TextScroll textScroll = m_LabelQuestName.GetComponent<UI_TextScroll>();

				if (textScroll != null)
				{
					textScroll.SetupTextScroll();
				}
			}
		}

		InitBoostCampaign();
	}

	// View
	//---------------------------------------------------------------------------------------
	/// <summary>
	/// 情報タイプに応じて描く内容を変更するメソッド
	/// DEFAULT:デフォルトのユーザ情報(名前・ランクなど)
	/// </summary>
	public void UpdateView()
	{
		InfoType infoType = m_infoType;
		switch (infoType)
		{
			case InfoType.DEFAULT:
			default:
				m_PageName.SetActive(true);
				m_PageRoomInfo.SetActive(true);
				break;
		}
	}
	public void ChangeInfoType()
	{
		m_infoType = InfoType.DEFAULT;
		UpdateView();
	}

	// ユニットアイコンが表示してあったら、そのPrefabを削除する。
	public void DisposeItemParts()
	{
		// Nulling the field makes a second call do nothing.
		if (m_UnitListItem != null)
		{
			GameObject.Destroy(m_UnitListItem.gameObject);
			m_UnitListItem = null;
		}
	}

	// タッチイベント
	//---------------------------------------------------------------------------------------
	public void OnShowDetail(UI_UnitListItem item)
	{
		// Detail is refused only for a friend whose user id is zero or negative. With no
		// FriendInfo, the tapped unit's detail still opens.
		if(this.FriendInfo != null){
			if(this.FriendInfo.userInfo.id <= 0){
				return;
			}
		}

		Singleton<OutGameManager>.I.Menu.OpenUnitDetail(item.m_Unit, null, 0);
	}

	/// <summary>
	/// マルチ参加ボタン
	/// </summary>
	public void OnButton(GameObject buttonObj)
	{
		if ( m_OnButton != null) { m_OnButton(this); }
	}

	void InitBoostCampaign()
	{
		m_TextureBoostCampaign.gameObject.SetActive(false);
		m_TextureBoostCampaign.mainTexture = null;
	}

	void LoadBoostCampaign()
	{
		Texture texture =(Singleton<ResourceManager>.I.Load(m_campaignIconName)as Texture);
		if (texture == null) { return; }
		m_TextureBoostCampaign.mainTexture = texture;
		m_TextureBoostCampaign.gameObject.SetActive(true);
	}

	public void SetCampaignIconName(string iconName)
	{
		// Null or empty names are ignored, and the previous path stays in place.
		if (string.IsNullOrEmpty(iconName)) { return; }

		m_campaignIconName = AssetModel.CoopQuest.GetCampaignIconAssetPath(iconName);
	}
} // UI_PortalMutualFollowerRoomListItem
