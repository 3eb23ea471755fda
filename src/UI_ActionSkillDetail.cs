/*
 * Fills a skill detail popup from the Skill value passed to Open and reports dismissal through the
 * callback given there.
 */
using UnityEngine;
using System;
using Message;

public class UI_ActionSkillDetail : MonoBehaviour
{
	public Color colorSkillBoostMinus = new Color(1f,0.18039216f,0f);
	[SerializeField]
	private UILabel actionSkillName = null;
	[SerializeField]
	private UILabel actionSkillDesc = null;
	[SerializeField]
	private UILabel actionSkillCost = null;
	[SerializeField]
	private GameObject rootCost = null;
	[SerializeField]
	private ReplaceMessage titleReplacer      = null;
	[SerializeField]
	private UILabel        titleLabel         = null;
	
	//外部から値を与えるパターン
	private string titleName;
	private Skill m_Skill;
	void Setup()
	{
		if( rootCost != null )
		{
			// A negative BaseCost hides the cost row altogether.
			rootCost.SetActive( (m_Skill.BaseCost < 0) ? false : true );
		}
		actionSkillName.text = m_Skill.Name;
		actionSkillDesc.text = m_Skill.Desc;
		
		// 呼び出し側でメッセージー変えなくてすむように
		// nullならreplacerに定義されたメッセージを採用
		if( titleName != null && titleLabel != null )
		{
			if( titleReplacer != null ) titleReplacer.enabled = false;
			titleLabel.text = titleName;
		} else if( titleReplacer != null )
		{
			// Re-enabled here so that a popup reused after a title override shows its default text
			// again.
			titleReplacer.enabled = true;
		}
		UI_Util.SetLabelSPValue( actionSkillCost, m_Skill.Cost, m_Skill.BaseCost);
	}
	
	/// <summary>
	/// Only runs the callback; hiding or destroying the popup is left to whoever supplied it.
	/// </summary>
	private void Close()
	{
		if( m_OnClose != null ){
			m_OnClose();
		}
	}

	// 外部用
	public void ForceClose()
	{
		Close();
	}

	// 外部のControllerから値を与えられてセットアップする場合
	System.Action m_OnClose;
	public void Open(Skill skillDetail, System.Action onComplete = null, string title = null ){
		m_Skill = skillDetail;
		m_OnClose = onComplete;
		titleName = title;
		Setup();
	}

	public void OnButton( GameObject buttonObj )
	{
		this.Close();
	}
	
	/// <summary>
	/// Plain data holder; BaseCost also decides whether the cost row is shown.
	/// </summary>
	public class Skill{
		public string Name;
		public int    Cost;
		public int    BaseCost;
		public string Desc;
		public Skill( string skillName, int skillCost, int skillBaseCost, string skillDesc ){
			Name = skillName;
			Cost = skillCost;
			BaseCost = skillBaseCost;
			Desc = skillDesc;
		}
	}
}
