/*
 * Shows a detail panel for one bingo square. SetItem captures the item, its SquareInfo and the
 * MonsterInfo built from the square's monster data, and Setup then fills the labels, the reward
 * and the monster icon. When the item reports that it is hidden, the text fields are skipped, the
 * hide label set is shown in place of the display set, and the icon shows its hidden marker. Awake
 * and Close deactivate the panel, unload resources tied to it and reset the light direction. The
 * quest button closes the panel, notifies the close handler, then changes scene by the mission's
 * link.
 */
using UnityEngine;
using System;
using static MonsterBook;

public class UI_MonsterBingoDetail : MonoBehaviour {
	
	[SerializeField]
	private UILabel m_MonsterName;

	[SerializeField]
	private UILabel m_MonsterRace;

	[SerializeField]
	private UILabel m_AppearPlace;

	[SerializeField]
	private UI_MonsterBingoDetailReward m_Reward;

	[SerializeField]
	private UI_MonsterBookIconGroup m_WeakPointIconGroup;

	[SerializeField]
	private UI_MonsterBookIconGroup m_ResistanceIconGroup;

	[SerializeField]
	private UILabel m_StatusBlock;

	[SerializeField]
	private UISprite m_MonsterNameBg;

	[SerializeField]
	private UI_MonsterIcon	m_MonsterIcon;

	[SerializeField]
	private GameObject	m_Anchor;

	[SerializeField]
	private GameObject[] m_DispLabelList;

	[SerializeField]
	private GameObject[] m_HideLabelList;

	private MonsterInfo				  m_MonsterInfo;
	private UI_MonsterBingoMissionSheetItem m_Item;
	private BingoInfoModel.SquareInfo m_SquareInfo;
	private Action<UI_MonsterBingoDetail>	m_CloseHandler;

	public void Setup()
    {
		// Returns silently until SetItem has supplied an item with square info.
		if (m_Item == null || m_SquareInfo == null)
        {
			return;
        }
		bool isHidden = m_Item.IsHide ();
		this.gameObject.SetActive( true );
		this.m_Reward.Setup (m_SquareInfo);

		if (isHidden == false)
		{
			m_MonsterName.text	   = m_MonsterInfo.GetName();
			m_MonsterRace.text	   = m_MonsterInfo.GetMonsterRace();
			// Turns each literal "¥n" in the quest name into a line break.
			string questNameValue  = m_SquareInfo.addInfo.questNameValue.Replace("¥n", "\n"); 
			m_AppearPlace.text	   = questNameValue;
			m_StatusBlock.text	   = m_MonsterInfo.GetStatusBlock();
			m_WeakPointIconGroup.Setup( m_MonsterInfo, MonsterBookHelper.MonsterData.BlockData.ConditionType.WeakPoint );
			m_ResistanceIconGroup.Setup( m_MonsterInfo, MonsterBookHelper.MonsterData.BlockData.ConditionType.Resistance );
		}

		for (int i = 0, max = m_DispLabelList.Length; i < max; ++i)
		{
			m_DispLabelList[i].TrySetActive (isHidden == false);
		}

		for (int i = 0, max = m_HideLabelList.Length; i < max; ++i)
		{
			m_HideLabelList[i].TrySetActive (isHidden);
		}

		// The element color and name plate apply even when hidden; for example, element 3 gives
		// sprite "m_info_title_base_03".
		m_MonsterName.color		= MonsterUtility.GetElementColor((Refer.ElementType)m_MonsterInfo.elementType);
		m_MonsterNameBg.spriteName = string.Format( "m_info_title_base_{0:D2}", m_MonsterInfo.elementType);
		m_MonsterIcon.SetMonsterInfo(m_MonsterInfo);
		m_MonsterIcon.SetIconSize(256);
		m_MonsterIcon.SetHatena(isHidden);
		m_MonsterIcon.SetRequestEnable(true);
		m_MonsterIcon.Setup();
	}

	private void OnButtonBack(GameObject gameObject)
	{
		this.Close();
		m_CloseHandler.SafeInvoke(this);
	}

	private void OnButtonQuest(GameObject gameObject)
	{
		// Closes and notifies first, then changes scene using the mission's link type, link values
		// and id.
		this.OnButtonBack (gameObject);

		TownMissionModel.Param mission = m_SquareInfo.mission;
		TownMissionModel.ChangeSceneByMission(mission.linkType, mission.linkVals, (int)(mission.Id));
	}

	public void Close()
	{
		ResourceManager	resourceMgr	 = Singleton<ResourceManager>.I;
		resourceMgr.Unload( this );
		GraphicsManager graphMgr	 = Singleton<GraphicsManager>.I;
		graphMgr.ResetLightDirection();
		this.gameObject.SetActive( false );
	}

	/// <summary>ダイアログの解放</summary>
	public void Release()
	{
		this.Close();
	}

	void Awake()
	{
		// Closing in Awake makes the panel start inactive until Setup activates it.
		this.Close();
	}

	public BingoInfoModel.SquareInfo GetBingoInfo()
	{
		return m_SquareInfo;
	}

	public void SetItem(UI_MonsterBingoMissionSheetItem item)
	{
		m_Item = item;
		m_SquareInfo   = item.SquareInfo;
		// The MonsterInfo is built once here and reused by each Setup.
		m_MonsterInfo  = MonsterBookHelper.MonsterData.ToMonsterBookInfo (m_SquareInfo.addInfo.monsterData);
	}

	public void SetCloseHandler(Action<UI_MonsterBingoDetail> closeHandler)
	{
		m_CloseHandler = closeHandler;
	}
}
