/*
 * One node of the skill tree. Setup stores the skill, creates a gem model chosen by type and
 * effect type, and refreshes the lock icon. The parent tree then links it through SetPrevItem or
 * SetPrevPoint and calls SetDistancePalse every frame. Update recolours the connecting line from
 * this skill's status and its predecessor's, and iTween calls OnCompleteAppear and then
 * OnCompleteLineAppear to grow the line.
 */
using UnityEngine;
using System.Collections.Generic;

public class UI_GuildSkillTreeItem : MonoBehaviour {

	[SerializeField]
	private UIWidget		m_SpriteIcon;
	[SerializeField]
	private UISprite		m_LockIcon;
	[SerializeField]
	public UISimpleLine		m_SimpleLine;
	public UI_GuildSkillTreeItemLabel m_Label;

	[HideInInspector]
	public GuildSoulBoardGem m_Gem;
	[HideInInspector]
	public GameObject m_GemStone;
	[HideInInspector]
	public Camera parentCamera;

	public System.Action<UI_GuildSkillTreeItem>	m_OnClick;
	[HideInInspector]
	public GuildSkillTreeListModel.Skill		m_Skill;
	[HideInInspector]
	public UI_GuildSkillTreeItem				m_PrevItem;

	[HideInInspector]
	public UI_GuildSkillTree m_ParentTree;
	
	public GameObject openLight;
	float palseBlight;


	
	private static Dictionary<string, int> hns;
	/// <summary>
	/// Indexed by skill.type; type 1 instead picks from parameterGemNames by effectType, and an
	/// empty entry means no gem is created.
	/// </summary>
	private string[] gemNames = {string.Empty, string.Empty, "SkillGem_v2"};
	private string[] parameterGemNames = { string.Empty, "AtkGem_v2", "HitGem_v2", "AgiGem_v2", "SPGem_v2", "HPGem_v2", "DefGem_v2" };

	//---------------------------------------------------------------
	public void Setup( GuildSkillTreeListModel.Skill skill, Camera cam ) {
		m_Skill = skill;
		parentCamera = cam;

		// ルーン種別ごとにジェムを切り替え
		string gemName = string.Empty;
		if (skill.type != 0) {
						if (skill.type == 1) {
								gemName = parameterGemNames [skill.effectType];
						} else {
								gemName = gemNames [skill.type];
						}
		}

		// The gem is created only once; a later Setup reuses it and only re-runs the gem's own
		// Setup.
		if(m_Gem == null && !string.IsNullOrEmpty(gemName)) {
			GameObject go = (GameObject)Object.Instantiate(Singleton<ResourceManager>.I.Load(AssetModel.SoulBoard.GetAssetPath(gemName)));
			m_Gem = go.AddComponent<GuildSoulBoardGem>();
			m_Gem.transform.parent = transform;
			m_Gem.transform.localPosition = Vector3.zero;
			m_Gem.transform.localRotation = Quaternion.Euler(0, 90, 270);
			m_Gem.transform.localScale = Vector3.one;
		}
		
		if (m_Gem != null) {
			m_Gem.Setup(m_Skill, m_ParentTree);
		}

		UpdateView();
	}
	
	public void UpdateView()
	{
		bool isLock = m_Skill.learnStatus == 0;

		m_LockIcon.gameObject.SetActive ( isLock );
	}

	public void SetPrevItem( UI_GuildSkillTreeItem prevItem ) {
		m_PrevItem = prevItem;
		SetPrevPoint( prevItem.transform );
		if (m_Gem != null) {
			m_Gem.SetPrev(m_PrevItem.m_Skill);
		}

		UpdateView();
	} 

	/** 前のルーンの線をつなぐ */
	//---------------------------------------------------------------
	public void SetPrevPoint( Transform point ) {
		m_SimpleLine.m_PointEnd = point;
	}

	void Update () {
		// The line counts as open when the predecessor has learnStatus 2 or the skill is a root
		// (prevNo 0) with no predecessor item.
		bool isOpenPrev = false;
		if( m_PrevItem != null ) {
			isOpenPrev = m_PrevItem.m_Skill.learnStatus == 2;//open
		}
		else if( m_Skill.prevNo == 0 ) {
			isOpenPrev = true;
		}

		if( isOpenPrev ) {
			// Open line with status 0 or 1 is translucent white; any other status is green with
			// the light pulsing; a closed line is grey.
			if( m_Skill.learnStatus == 0 || m_Skill.learnStatus == 1) {
				//睡眠して取れるよん状態
				m_SimpleLine.m_UITexture.color = new Color(1, 1, 1, 0.8f);
				openLight.gameObject.SetActive(false);           
			}
			else {
				m_SimpleLine.m_UITexture.color = new Color(0, 0.75f, 0);
				openLight.gameObject.SetActive(true);
				openLight.renderer.sharedMaterial.SetColor("_TintColor",new Color(0.5f,0.5f,0.5f,palseBlight));
			}
		}
		else {
			m_SimpleLine.m_UITexture.color = new Color(0.5f, 0.5f, 0.5f, 0.8f);
			openLight.gameObject.SetActive(false);
		}
	}

	void OnCompleteAppear() {
		// Grows the line's y scale to 1 over 0.5 s; oncompletetarget routes the finishing call
		// back to this item.
		iTween.ScaleTo(m_SimpleLine.gameObject, iTween.Hash("y", 1, "islocal", true, "time", 0.5f, "oncomplete", "OnCompleteLineAppear", "oncompletetarget", this.gameObject));
	}

	void OnCompleteLineAppear() {
		m_SimpleLine.transform.localScale = Vector3.one;
	}

	//	---------------------------------------------------------------
	/** ボタンのタップ */
	private void OnButton(GameObject buttonObj)
	{
		string name = buttonObj.name;
		if (name != null) {
						if (hns == null) {
								hns = new Dictionary<string, int> (0);
						}
						int v;
						if (hns.TryGetValue(name, out v)) {
						}
		}

		if( m_OnClick != null ) {
			m_OnClick( this );
		}
	}

	public UI_GuildSkillTreeMenu.MenuType GetMenuType() {
		
		UI_GuildSkillTreeMenu.MenuType menuType = UI_GuildSkillTreeMenu.MenuType.Unknown;
		// StatusUp maps to Parameter and QuestBonus to Skill; any other type stays Unknown.
		switch ( (Refer.GuildTreeType)this.m_Skill.type) {
		case Refer.GuildTreeType.StatusUp:
			menuType = UI_GuildSkillTreeMenu.MenuType.Parameter;
			break;
		case Refer.GuildTreeType.QuestBonus:
			menuType = UI_GuildSkillTreeMenu.MenuType.Skill;
			break;
		}
		return menuType;
		
	}

	//---------------------------------------------------------------
	/** とき放つ */
	protected void OnDestroy()
	{
		if (m_Gem != null) {
			// Destroys the gem component; its GameObject is a child of this item and goes with the
			// item's GameObject.
			Object.Destroy(m_Gem);
			m_Gem = null;
		}
	}

	public void SetDistancePalse(float rate){
		float distance;
		Vector3 pos = this.transform.localPosition;
		// Distance from the tree centre in the x–z plane; at 600 with rate 2048, nd = 1448 / 512 ≈
		// 2.83 and palseBlight ≈ 0.57.
		distance = Mathf.Sqrt(pos.x * this.transform.localPosition.x + this.transform.localPosition.z * this.transform.localPosition.z);
		float nd = Mathf.Abs (distance - rate) / 512.0f;

		palseBlight = nd * 0.2f;

		if (m_Gem != null) {
			m_Gem.SetPalse (nd);
		}
	}
}
