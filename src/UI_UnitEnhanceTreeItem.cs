/*
 * Shows one node of a unit enhancement skill tree. Setup stores the skill and camera, may spawn a
 * gem model as a child, and refreshes the lock icon. SetPrevItem links the node to its predecessor
 * so that the connecting line ends there. Each frame, Update recolours that line from the learn
 * status of both nodes, the selection flag and the pulse brightness last set by SetDistancePalse.
 * GetMenuType maps the skill type, and whether the node sits on an ex board, to the menu that
 * callers should open.
 */
using UnityEngine;
using System;

public class UI_UnitEnhanceTreeItem : MonoBehaviour
{
	[SerializeField] UIWidget m_SpriteIcon;
	[SerializeField] UISprite m_LockIcon;

	[SerializeField] public UISimpleLine m_SimpleLine;
	public UI_UnitEnhanceTreeItemLabel m_Label;

	public int m_ExboardSlot = -1;	//exスキルボードの場合、左側のボードが０、右側のボードが１

	[HideInInspector]public SoulBoardGem m_Gem;
	[HideInInspector]public GameObject m_GemStone;

	[HideInInspector]public Camera parentCamera;
	public Action<UI_UnitEnhanceTreeItem> m_OnClick;

	[HideInInspector] public SkillTreeListModel.Skill m_Skill;
	[HideInInspector] public UI_UnitEnhanceTreeItem m_PrevItem;
	[HideInInspector]public UI_UnitEnhanceTree m_ParentTree;

	public GameObject openLight;
	private float palseBlight=0;
	public bool isSelect;

	// 0:None,1:黄色い種。2:白い甲殻的なアイテム。3:六角形のアイテム。4:六角形のアイテム2 5:六角形のアイテム赤 6:六角形のアイテム黄色
	private string[] gemNames = new string[]
	{	string.Empty,
		string.Empty,
		"gem",
		"ComboGem_v2",
		"SkillGem_v2",
		"SkillGem_v2",
		"SkillGem_v2"
	};
	/// <summary>
	/// Indexed by the skill's effectType for Parameter skills; index 0 holds an empty name, so no
	/// gem is spawned for it.
	/// </summary>
	private string[] parameterGemNames = new string[]
	{	string.Empty,
		"AtkGem_v2",
		"HitGem_v2",
		"AgiGem_v2",
		"SPGem_v2",
		"HPGem_v2",
		"DefGem_v2"
	};

	public void Setup( SkillTreeListModel.Skill skill , Camera cam , int exboardSlot = -1 ){
		m_Skill = skill;
		parentCamera = cam;
		isSelect = false;

		m_ExboardSlot  = exboardSlot;

		// Learn and every other non-Parameter type look up gemNames by type, while Parameter looks
		// up parameterGemNames by effectType; an empty name leaves m_Gem unset.
		string gemName = string.Empty;
		if( skill.type == UI_UnitEnhanceTreeMenu.SkillTreeType.Learn ){
			gemName = gemNames[skill.type];
		}else if( skill.type == UI_UnitEnhanceTreeMenu.SkillTreeType.Parameter ){
			gemName = parameterGemNames[skill.effectType];
		}else{
			gemName = gemNames[skill.type];
		}

		if( !string.IsNullOrEmpty(gemName) ){
			// Loads the prefab from the soul board asset path for that name, clones it and
			// attaches a SoulBoardGem to the clone.
			GameObject go = (GameObject)Instantiate( Singleton<ResourceManager>.I.Load( AssetModel.SoulBoard.GetAssetPath(gemName) ) );
			m_Gem = go.AddComponent<SoulBoardGem>();

			m_Gem.transform.parent = transform;
			m_Gem.transform.localPosition = Vector3.zero;
			m_Gem.transform.localRotation = Quaternion.Euler( 0 , 90 , 270 );

			m_Gem.transform.localScale = Vector3.one;
			// Passes m_ParentTree as it stands when Setup runs, so the tree reference has to be
			// assigned before this call.
			m_Gem.Setup( m_Skill , m_ParentTree );

		}

		UpdateView ();
	}

	public void UpdateView()
	{
		// The lock icon is visible only while the status equals Lock; Learnable and Learned both
		// hide it.
		bool isOpen = (m_Skill.learnStatus==(int)SkillTreeListModel.Skill.LearnStatusIndex.Lock);
		m_LockIcon.gameObject.SetActive( isOpen );
	}

	public void SetPrevItem( UI_UnitEnhanceTreeItem prevItem )
	{
		m_PrevItem = prevItem;
		// prevItem is dereferenced here, so a null argument throws before anything else is
		// updated.
		SetPrevPoint( prevItem.transform );
		if( m_Gem != null ) m_Gem.SetPrev( m_PrevItem.m_Skill );

		UpdateView ();
	}

	public void SetPrevPoint( Transform point )
	{
		m_SimpleLine.m_PointEnd = point;
	}

	private void Update()
	{
		// The line counts as open when the previous node is Learned, or when there is no previous
		// item and prevNo is 0.
		bool isLineOpen = false;
		if( m_PrevItem != null )
		{
			isLineOpen = ( m_PrevItem.m_Skill.learnStatus == (int)SkillTreeListModel.Skill.LearnStatusIndex.Learned );
		}
		else
		{
			if( m_Skill.prevNo == 0 )
				isLineOpen = true;		// 前のラインがないやつ、おれ
		}
		if( isLineOpen )
		{
			if( m_Skill.learnStatus == (int)SkillTreeListModel.Skill.LearnStatusIndex.Lock ||
					m_Skill.learnStatus == (int)SkillTreeListModel.Skill.LearnStatusIndex.Learnable
				){
				//釣りライン表示
				m_SimpleLine.m_UITexture.color = new Color(0.9f,0.9f,0.9f,0.8f);							// lockedのとき
				openLight.gameObject.SetActive(false);
			}else{
				//マジックパイプ表示
				m_SimpleLine.m_UITexture.color = new Color(0.0f,0.75f,0.0f,1.0f);	// learned のとき
				openLight.gameObject.SetActive(true);
				// The glow's alpha comes from palseBlight, which stays 0 until SetDistancePalse is
				// called.
				openLight.renderer.sharedMaterial.SetColor("_TintColor",new Color(0.5f,0.5f,0.5f,palseBlight));
			}
		}
		else
		{
			//釣りライン表示
			m_SimpleLine.m_UITexture.color = new Color(0.5f,0.5f,0.5f,0.8f);		// それ以外
			openLight.gameObject.SetActive(false);
		}


		if( isSelect ){
			//釣りラインのときだけ
			if( m_Skill.learnStatus == (int)SkillTreeListModel.Skill.LearnStatusIndex.Lock ||
					m_Skill.learnStatus == (int)SkillTreeListModel.Skill.LearnStatusIndex.Learnable
			  ){
				Color col0 = new Color(0.5f,0.5f,0.5f,0.8f);				// それ以外
				Color col1 = new Color(1.0f,1.0f,1.0f,1.0f);	// learned のとき
				// Abs(cos(2t)) repeats about every 1.57 s; at t = 0 lerp is 1 (white), at t = 0.5
				// cos(1) ≈ 0.54 gives red ≈ 0.77.
				float lerp = Mathf.Abs(Mathf.Cos(Time.realtimeSinceStartup*2));
				m_SimpleLine.m_UITexture.color = new Color(
					Mathf.Lerp(col0.r,col1.r,lerp),
					Mathf.Lerp(col0.g,col1.g,lerp),
					Mathf.Lerp(col0.b,col1.b,lerp),
					Mathf.Lerp(col0.a,col1.a,lerp)
				);
				openLight.gameObject.SetActive(false);
			}
		}
	}

	private void OnCompleteAppear()
	{

		// Grows the line's local y scale to 1 over 0.5 s, then iTween calls OnCompleteLineAppear
		// on this object by name.
		iTween.ScaleTo( m_SimpleLine.gameObject , iTween.Hash( "y" , 1 , "islocal" , true , "time" , 0.5f , "oncomplete" , "OnCompleteLineAppear" , "oncompletetarget" , gameObject ) );
	}

	private void OnCompleteLineAppear()
	{
		// Snaps the line to full scale on every axis, so the end state holds whatever the tween
		// left.
		m_SimpleLine.transform.localScale = Vector3.one;
	}

	private void  OnButton( GameObject buttonObj )
	{
		if( m_OnClick != null )
		{
			m_OnClick( this );
		}
	}

	public UI_UnitEnhanceTreeMenu.MenuType GetMenuType()
	{
		UI_UnitEnhanceTreeMenu.MenuType type = UI_UnitEnhanceTreeMenu.MenuType.Unknown;
		if( m_Skill.type == UI_UnitEnhanceTreeMenu.SkillTreeType.Parameter || m_Skill.type == UI_UnitEnhanceTreeMenu.SkillTreeType.Evolve )
		{
			type = UI_UnitEnhanceTreeMenu.MenuType.Parameter;
		}
		else if( m_Skill.type == UI_UnitEnhanceTreeMenu.SkillTreeType.Effect )
		{
			type = UI_UnitEnhanceTreeMenu.MenuType.StatusBlock;
		}
		else if( m_Skill.type == UI_UnitEnhanceTreeMenu.SkillTreeType.Skill || m_Skill.type == UI_UnitEnhanceTreeMenu.SkillTreeType.Combo || m_Skill.type == UI_UnitEnhanceTreeMenu.SkillTreeType.Learn )
		{
			type = UI_UnitEnhanceTreeMenu.MenuType.Skill;
		}

		// On an ex board, skill-like types become ExBoardSkill and every other type, Unknown
		// included, becomes ExBoard.
		if( m_ExboardSlot != -1 )
		{
			if( m_Skill.type == UI_UnitEnhanceTreeMenu.SkillTreeType.Skill || m_Skill.type == UI_UnitEnhanceTreeMenu.SkillTreeType.Combo || m_Skill.type == UI_UnitEnhanceTreeMenu.SkillTreeType.Learn )
			{
				type = UI_UnitEnhanceTreeMenu.MenuType.ExBoardSkill;
			}else{
				type = UI_UnitEnhanceTreeMenu.MenuType.ExBoard;
			}
		}

		return type;
	}

	protected void OnDestroy()
	{
		// Destroys the SoulBoardGem component added in Setup and clears the reference.
		if( m_Gem != null )
		{
			Destroy( m_Gem );
			m_Gem = null;
		}
	}

	// 回すパラメーターと、そこからの距離
	public void SetDistancePalse( float rate )
	{
		Vector3 vec=transform.localPosition;
		// dis is the distance from the parent's origin in the XZ plane; at (300,0,400) with rate
		// 244, dis = 500, r = 0.5 and palseBlight = 0.1.
		float dis = Mathf.Sqrt( vec.x * transform.localPosition.x + transform.localPosition.z * transform.localPosition.z );
		float r = Mathf.Abs(dis - rate) / 512 ;
		palseBlight = r * 0.2f;

		if( m_Gem != null ) m_Gem.SetPalse( r );
	}

	//タッチを有効にするか設定
	public void SetTouchEnable( bool enable ){
		if( m_SpriteIcon == null ){
			return;	// おかしい
		}
		// Does nothing when the icon has no UIButton.
		UIButton b = m_SpriteIcon.GetComponent<UIButton>();
		if( b != null ){
			b.isEnabled = enable;
		}
	}
	// サイズを設定
	public void SetDefaultScale( Vector3 scale ){
		// Stops any running tweens first, so an unfinished scale tween cannot overwrite the scale
		// set here.
		Util.RemoveiTween( this.gameObject );
		this.transform.localScale = scale;
		OnCompleteLineAppear();
	}
}
