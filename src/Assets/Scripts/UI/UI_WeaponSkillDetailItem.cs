/*
 * Shows one weapon skill as a list row in one of three layouts: an action skill with a description
 * block, an action skill without one, or an auto skill. Setup stores the skill and picks the
 * layout from the skill's type, its description and the forceNoDetail flag. SetupUI then switches
 * the root objects on or off and fills the labels for that layout. ItemHeight depends on the
 * chosen layout, so it should be read after Setup. A click reaches OnButton, which hands the
 * stored skill to the callback set with SetCallback.
 */
using UnityEngine;


public class UI_WeaponSkillDetailItem : MonoBehaviour
{
	/// <summary>
	/// Layout chosen by Setup; None is drawn with the auto-skill root, which shows the no-skill
	/// message.
	/// </summary>
	private enum DisplayType{
		None,
		ActionSkill,
		ActionSkillDetail,
		AutoSKill,
	}
	
	[SerializeField] GameObject actionSkillRoot;
	[SerializeField] GameObject actionSkillDetailRoot;
	[SerializeField] UILabel actionSkillName;
	[SerializeField] UILabel actionSKillDesc;
	[SerializeField] UILabel actionSkillCost;
	[SerializeField] UISprite actionSkillDescIcon;
	[SerializeField] UISprite actionSkillDetailIcon;
	
	[SerializeField] GameObject autoSkillRoot;
	[SerializeField] UILabel autoSkillName;
	[SerializeField] UILabel autoSkillTitle;
	
	[SerializeField] UISprite spriteLineBottom;
	[SerializeField] UISprite spriteLineMiddle;

	private UIButton m_buttonActionSkill;
	
	private UI_WeaponSkillDetail.Skill m_Skill;
	
	private DisplayType m_DisplayType;
	
	private System.Action<UI_WeaponSkillDetail.Skill> m_onClick;
	
	/// <summary>
	/// Auto-skill name colors, editable in the inspector; only index 0 is read here, as the plain
	/// color and as the fallback passed to the skill's own color methods.
	/// </summary>
	[SerializeField] private Color[] dispAutoSkillColors =	new Color[]{
		new Color(121/255f,  82/255f,  56/255f, 1f), 
		new Color(220/255f,  10/255f,  10/255f, 1f),
		new Color( 10/255f,  10/255f, 220/255f, 1f),
		new Color(255/255f,   0f,   0f, 1f),
		new Color(255/255f,  10/255f,  10/255f, 1f),
	};
	
	/// <summary>
	/// Gives 100 for the action-skill layout with its description block and 48 for every other
	/// layout; before any Setup call the layout is None, so it gives 48.
	/// </summary>
	public int ItemHeight{
		get{
			int height = 0;
			
			switch(m_DisplayType){
				case DisplayType.ActionSkillDetail:{
					height = 100;
					break;
				}
				case DisplayType.ActionSkill:
				case DisplayType.AutoSKill:
				case DisplayType.None:
				default:{
					height = 48;
					break;
				}
			}
			return height;
		}
	}
	
	public void SetCallback(System.Action<UI_WeaponSkillDetail.Skill> callback)
	{
		m_onClick = callback;
	}
	
	private void Awake()
	{
		// The button is looked up once by its child path; if it is not found, SetupActionSkillUI
		// skips setting its enabled state.
		Transform buttonActionSkill = this.gameObject.transform.FindChild("ActionSkillRoot/Button WeaponSkillDetail");
		if(buttonActionSkill!=null){
			m_buttonActionSkill = buttonActionSkill.GetComponent<UIButton>();
		}
	}
	
	/// <summary>
	/// A null skill keeps the None layout. An action skill gets the detail layout only when it has
	/// a description and forceNoDetail is false; a Desc of "x" with forceNoDetail true gives the
	/// short ActionSkill row.
	/// </summary>
	public void Setup( UI_WeaponSkillDetail.Skill skill, bool forceNoDetail = false )
	{
		m_Skill = skill;
		
		m_DisplayType = DisplayType.None;
		
		if(m_Skill != null){
			switch(m_Skill.Type)
			{
				case (int)Refer.SkillType.Action:
				{
					if(string.IsNullOrEmpty(m_Skill.Desc) || forceNoDetail){
						m_DisplayType = DisplayType.ActionSkill;
					}
					else {
						m_DisplayType = DisplayType.ActionSkillDetail;
					}
					break;
				}
				case (int)Refer.SkillType.Auto:	m_DisplayType = DisplayType.AutoSKill; break;
				default:						m_DisplayType = DisplayType.None; break;
			}
		}
		
		SetupUI();
	}
	
	public void SetAutoTitle( string text )
	{
		if(autoSkillTitle!=null){
			autoSkillTitle.text = text;
		}
	}
	
	public void SetBottomLine( bool isVisible )
	{
		
		if( spriteLineMiddle != null ){
			spriteLineMiddle.gameObject.SetActive( false );
		}
		
		if( spriteLineBottom != null ){
			spriteLineBottom.gameObject.SetActive( false );
		}
	}
	
	
	private void SetupUI()
	{
		switch(m_DisplayType){
			// The detail icon starts hidden here, and SetupActionSkillUI shows it only when the
			// description runs past one line.
			case DisplayType.ActionSkillDetail:{
				if( actionSkillDetailRoot != null ){
					actionSkillDetailRoot.SetActive( true );
				}
				
				if( actionSkillDetailIcon != null ){
					actionSkillDetailIcon.gameObject.SetActive( false ); // UIが入った段階で非表示に
				}
				
				
				if( actionSkillRoot != null ){
					actionSkillRoot.SetActive( true );
				}
				
				if( autoSkillRoot != null ){
					autoSkillRoot.SetActive( false );
				}
				
				SetupActionSkillUI();
				break;
			}
			case DisplayType.ActionSkill:{
				if( actionSkillDetailRoot != null ){
					actionSkillDetailRoot.SetActive( false );
				}
				
				if( actionSkillDetailIcon != null ){
					actionSkillDetailIcon.gameObject.SetActive( false );
				}
				
				
				if( actionSkillRoot != null ){
					actionSkillRoot.SetActive( true );
				}
				
				if( autoSkillRoot != null ){
					autoSkillRoot.SetActive( false );
				}
				
				SetupActionSkillUI();
				break;
			}
			
			case DisplayType.AutoSKill:{
				if( actionSkillDetailRoot != null ){
					actionSkillDetailRoot.SetActive( false );
				}

				if( actionSkillRoot != null ){
					actionSkillRoot.SetActive( false );
				}

				if( autoSkillRoot != null ){
					autoSkillRoot.SetActive( true );
				}
				SetupAutoSkillUI();
				break;
			}
			
			// No skill, or an unknown skill type, still shows the auto-skill row, so the row reads
			// the no-skill message instead of staying empty.
			case DisplayType.None:
			default:{
				if( actionSkillDetailRoot != null ){
					actionSkillDetailRoot.SetActive( false );
				}

				if( actionSkillRoot != null ){
					actionSkillRoot.SetActive( false );
				}

				if( autoSkillRoot != null ){
					autoSkillRoot.SetActive( true );
				}

				SetupAutoSkillUI();
				break;
			}
		}
		SetBottomLine( false );
	}
	
	private void SetupActionSkillUI()
	{
		// An empty skill name shows the localized no-skill message instead.
		if(m_DisplayType == DisplayType.ActionSkill 
		 || m_DisplayType == DisplayType.ActionSkillDetail ){
			
			if(actionSkillName!=null){
				if(string.IsNullOrEmpty(m_Skill.Name)){
					actionSkillName.text = Singleton<MessageManager>.I.GetMessage( Message.Common_msg.HUD_NOSKILL);
				}
				else {
					actionSkillName.text = m_Skill.Name;
				}
			}
		
		}
		if(m_DisplayType == DisplayType.ActionSkillDetail ){
			
			if(actionSKillDesc!=null){
				actionSKillDesc.text = m_Skill.Desc;
			}
			// The line count is read after the new description is assigned; a description of more
			// than one line shows the detail icon.
			if( actionSKillDesc.currentLineCount > 1 ){
				if( actionSkillDetailIcon != null ){
					actionSkillDetailIcon.gameObject.SetActive( true );
				}
			}
			
			if( actionSkillDescIcon != null ){
				actionSkillDescIcon.gameObject.SetActive( true );
			}
			
			if(actionSkillCost!=null){
				// The cost label shows the skill's SP together with its base SP through UI_Util.
				UI_Util.SetLabelSPValue( actionSkillCost, m_Skill.Sp, m_Skill.BaseSp );
			}
			
		}
		
		if( m_buttonActionSkill != null ){
			// The button can be clicked only in the detail layout and is disabled in every other
			// layout.
			m_buttonActionSkill.isEnabled = (m_DisplayType == DisplayType.ActionSkillDetail);
		}
	}

	private void SetupAutoSkillUI()
	{
		if(m_DisplayType == DisplayType.AutoSKill || m_DisplayType == DisplayType.None){
			
			string messageNoSkill = Singleton<MessageManager>.I.GetMessage( Message.Common_msg.HUD_NOSKILL);
			if(autoSkillName!=null){
				autoSkillName.text = (m_Skill!=null) && (!string.IsNullOrEmpty(m_Skill.Name)) ? m_Skill.Name : messageNoSkill;
				autoSkillName.color = GetSkillNameColor();
			}
		}
	}

	/// <summary>
	/// A demerit group takes its color from the skill's demerit method. Otherwise ColorType 0 gives
	/// index 0 directly, and any other value defers to GetAutoSkillNameColor; both skill methods
	/// get index 0 as the fallback.
	/// </summary>
	private Color GetSkillNameColor()
	{
		if(m_Skill == null) return dispAutoSkillColors[0];
		if (PassiveSkillModel.PassiveSkillGroup.IsDemerit (m_Skill.MainGroup)) {
			return m_Skill.GetAutoSkillDemeritGroupColor (dispAutoSkillColors [0]);
		} else {
			if (m_Skill.ColorType == 0) {
				return dispAutoSkillColors [0];
			} else {
				return m_Skill.GetAutoSkillNameColor (dispAutoSkillColors [0]);
			}
		}
	}


	/// <summary>
	/// Passes the skill stored by the last Setup call to the callback given through SetCallback.
	/// </summary>
	private void OnButton(GameObject obj)
	{
		Util.SafeInvoke( m_onClick, m_Skill );
	}
}
