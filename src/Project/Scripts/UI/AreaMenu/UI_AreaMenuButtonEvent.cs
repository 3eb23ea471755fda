/*
 * Area-menu button whose "new" icon shows when the current event has at least one quest that the
 * common save data reports as new. The icon is recomputed after the base class applies each menu
 * or row view-state change. The icon animation starts only when the icon goes from hidden to
 * shown. Subclasses override UpdateNewIcon to read a different source.
 */
using System.Collections.Generic;
using UnityEngine;

public class UI_AreaMenuButtonEvent : UI_AreaMenuButton
{
	[SerializeField]
	protected GameObject m_NewObject;
	[SerializeField]
	protected UISpriteAnimation m_NewAnimation;



	/// <summary>
	/// Hidden at start so the icon appears only once UpdateNewIcon finds something new.
	/// </summary>
	private void Start()
	{
		//新着アイコン表示
		m_NewObject.SetActive(false);
	}

	public override void SetMenuViewState(UI_AreaMenu.ViewState viewState)
	{
		base.SetMenuViewState(viewState);
		UpdateNewIcon();
	}

	public override void SetRowViewState(UI_AreaMenuRow.ViewState viewState)
	{
		base.SetRowViewState(viewState);
		UpdateNewIcon();
	}

	public virtual void UpdateNewIcon()
	{
		bool isActive = false;
		// With no valid manager or no save data, isActive stays false and a visible icon is
		// hidden.
		if( Singleton<GlobalDataManager>.IsValid() )
		{
			if( Singleton<GlobalDataManager>.I.m_CommonSaveData != null )
			{
				// The normal, hard and nm quest lists are each checked against their own list and
				// merged, so one new quest in any of the three is enough.
				var newList = new List<QuestModel.Param>();
				List<QuestModel.Param> list;
				list = Singleton<GlobalDataManager>.I.m_CurrentEvent.quests.FindAll(q =>
				{
					return Singleton<GlobalDataManager>.I.m_CommonSaveData.IsCheckQuestNew(q, Singleton<GlobalDataManager>.I.m_CurrentEvent.quests);
				});
				newList.AddRange(list);
				list = Singleton<GlobalDataManager>.I.m_CurrentEvent.hardQuests.FindAll(q =>
				{
					return Singleton<GlobalDataManager>.I.m_CommonSaveData.IsCheckQuestNew(q, Singleton<GlobalDataManager>.I.m_CurrentEvent.hardQuests);
				});
				newList.AddRange(list);
				list = Singleton<GlobalDataManager>.I.m_CurrentEvent.nmQuests.FindAll(q =>
				{
					return Singleton<GlobalDataManager>.I.m_CommonSaveData.IsCheckQuestNew(q, Singleton<GlobalDataManager>.I.m_CurrentEvent.nmQuests);
				});
				newList.AddRange(list);

				isActive = newList.Count > 0;
			}
		}


		//通常のイベントクエストを構成する新着クエストの数を見ている。
		if( m_NewObject.activeSelf != isActive )
		{
			if( isActive )
			{
				UI_NewIcon.NewAnimation( m_NewObject, m_NewAnimation );
				m_NewObject.SetActive(isActive);
			}
			else
			{
				m_NewObject.SetActive(false);
			}
		}
	}
}
