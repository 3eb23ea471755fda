/*
 * Builds one row of a helper-monster list: Create instantiates the row under a parent, and Setup
 * fills in the name, the leader skill text, the level and the stats. Setup also starts an async
 * thumbnail load and, when an atlas is supplied, reskins the frame sprites from it. The row has
 * one GameObject root per PageType page, and Setup always resets to the first page, after which
 * ChangePage cycles through them. OnButton passes presses on to the callback given to Setup.
 */
using UnityEngine;
using static FriendModel;

public class UI_HelperMonsterListItem : MonoBehaviour, IFriendListItem {

	public enum PageType {
		Top,
		Status,

		Max
	}
	
	/// <summary>
	/// Index into m_pageRoots of the page now shown, kept within 0..PageType.Max-1.
	/// </summary>
	private int m_currentPageTypeIndex;

	// Labels.
	[SerializeField] private UILabel m_monsterName;
	[SerializeField] private UILabel m_leaderSkillDescription;
	[SerializeField] private UILabel m_statusLv;
	[SerializeField] private UILabel m_statusHp;
	[SerializeField] private UILabel m_statusAtk;
	[SerializeField] private UILabel m_statusDef;
	[SerializeField] private UILabel m_statusHit;

	// Monster icon.
	[SerializeField] private UITexture m_monsterIcon;

	// Frame.
	[SerializeField] private UISprite m_bannerBase;
	[SerializeField] private UISprite m_monsterIconFrame;
	[SerializeField] private UISprite[] m_labelBgs;

	/// <summary>
	/// One root per page, indexed by PageType; ChangePage indexes it up to PageType.Max-1, so it
	/// needs at least that many assigned entries.
	/// </summary>
	[SerializeField] private GameObject[] m_pageRoots = new GameObject[(int)PageType.Max];

	private System.Action m_onButton;

	private HelperMonsterInfo m_helperMonsterInfo;

	public HelperMonsterInfo HelperMonsterInfo {
		get { return m_helperMonsterInfo; }
	}

	private static readonly string SPRITE_NAME_BANNER_BASE = "helper_banner_base";
	private static readonly string SPRITE_NAME_LABEL_BG = "helper_banner_label_bg";
	private static readonly string SPRITE_NAME_ICON_FRAME = "helper_icon_frame";

	public GameObject GetGameObject() {
		return this.gameObject;
	}

	public static UI_HelperMonsterListItem Create(Transform parent) {
		GameObject go = Object.Instantiate(Resources.Load("UI/Prefabs/UI_HelperMonsterListItem")) as GameObject;
		go.transform.parent = parent;
		go.transform.localScale = Vector3.one;
		return go.GetComponent<UI_HelperMonsterListItem>();
	}

	public void Setup(IFriendListItemSetupInfo _info, System.Action _onButton = null ) {

		m_onButton = _onButton;

		// _info must be a HelperMonsterItemSetupInfo, because any other type makes info null and
		// the next line throws.
		var info = _info as HelperMonsterItemSetupInfo;
		m_helperMonsterInfo = info.MonsterInfo;

		// Labels.
		m_monsterName.text = m_helperMonsterInfo.monster.name;
		m_leaderSkillDescription.text = m_helperMonsterInfo.leaderSkill.lsDesc;

		// Status.
		m_statusLv.text = m_helperMonsterInfo.param.level.ToString();
		m_statusHp.text = m_helperMonsterInfo.param.hp.ToString();
		m_statusAtk.text = m_helperMonsterInfo.param.atk.ToString();
		m_statusDef.text = m_helperMonsterInfo.param.def.ToString();
		m_statusHit.text = m_helperMonsterInfo.param.hit.ToString();

		// Image.
		string path = AssetModel.Monster.GetThumbnailAssetPath(m_helperMonsterInfo.monster.id);
		Singleton<ResourceManager>.I.LoadAsyncRequest(path, this, delegate(AssetModel asset) {
			// Unity's == treats a destroyed object as null, so if the row is destroyed before the
			// load finishes the texture is dropped.
			if(asset != null && asset.asset != null && this != null) {
				m_monsterIcon.mainTexture = asset.asset as Texture;	
			}
		}, true, false, true);

		// Frame Banner.
		if(info.Atlas != null) {
			m_bannerBase.atlas = info.Atlas;
			m_bannerBase.spriteName = SPRITE_NAME_BANNER_BASE;

			m_monsterIconFrame.atlas = info.Atlas;
			m_monsterIconFrame.spriteName = SPRITE_NAME_ICON_FRAME;

			foreach(var labelBg in m_labelBgs) {
				labelBg.atlas = info.Atlas;
				labelBg.spriteName = SPRITE_NAME_LABEL_BG;
			}
		}

		m_currentPageTypeIndex = 0;
		for(int i = 0; i < m_pageRoots.Length; i++) {
			m_pageRoots[i].SetActive(i == m_currentPageTypeIndex);
		}
	}

	void OnButton() {
		Util.SafeInvoke(m_onButton);
	}

	public void ChangePage() {

		// Hides the current page, then advances and wraps: from Status (1) the index becomes 2,
		// which equals PageType.Max, so it goes back to Top (0).
		m_pageRoots[m_currentPageTypeIndex].SetActive(false);
		m_currentPageTypeIndex++;

		if(m_currentPageTypeIndex == (int)PageType.Max) {
			m_currentPageTypeIndex = 0;	
		}
		m_pageRoots[m_currentPageTypeIndex].SetActive(true);
	}
}
