using UnityEngine;

using System.Collections;
using System.Collections.Generic;
using System.Linq;

//=========================================================================================
// イベントボタンのリスト
//=========================================================================================
public class UI_AreaEventUIList : MonoBehaviour
{
    private UI_Area m_uiArea = null;
    public List<UI_AreaEventUIButton> ButtonList { get { return m_buttonList; } }
    private List<UI_AreaEventUIButton> m_buttonList = new List<UI_AreaEventUIButton>();
	private int m_setupCount = 0;
	private readonly Vector3 HIDE_POS = new Vector3( 500.0f, 0.0f, 0.0f );
	private readonly Vector3 SHOW_POS = new Vector3( 0.0f, 0.0f, 0.0f );
	private Coroutine m_MoveCoroutine = null;
    private System.Action<AdditionalEventButtonInfo> m_OnCallBack = null;

    void OnDestroy()
    {
        for (int i = m_buttonList.Count, j = 0; j < i; ++j)
        {
            UI_AreaEventUIButton btn = m_buttonList[j];
            if (btn != null)
            {
                Destroy(btn.gameObject);
            }
        }
        m_buttonList.Clear();

        if (m_uiArea != null)
        {
            if (m_uiArea.m_MapInfo.m_AreaMenu != null)
            {
                UI_AreaMenu uiAreaMenu = m_uiArea.m_MapInfo.m_AreaMenu;
                if (uiAreaMenu.FirstRow != null)
                {
                    uiAreaMenu.FirstRow.OnMove -= StartButtonMoveNoWait;

                    uiAreaMenu.OnReset -= OnResetAreaMenu;
                }
            }
            m_uiArea.OnPostTalkEndComplete -= OnPostTalkEndComplete;
            m_uiArea = null;
        }
        if ( m_MoveCoroutine != null )
        {
            StopCoroutine(m_MoveCoroutine);
            m_MoveCoroutine = null;
        }
        m_OnCallBack = null;

        if (Singleton<GlobalDataManager>.IsValid())
        {
            Singleton<GlobalDataManager>.I.OnChangeSharehouseStatus -= OnChangeShareHouseStatus;
        }
    }

    void Start()
	{
		HideImmediate();
	}

    List<AdditionalEventButtonInfo> GetButtonInfoList()
    {
        List<AdditionalEventButtonInfo> infoList = new List<AdditionalEventButtonInfo>();

        QuestListModel.AreaEventButtonInfo areaEventButtonInfo = Singleton<GlobalDataManager>.I.m_CurrentArea.questList.areaEventButtonInfo;
        if (areaEventButtonInfo != null)
        {
            AdditionalEventButtonInfo additionalEventButtonInfo = AdditionalEventButtonInfo.Parse(areaEventButtonInfo.value, areaEventButtonInfo.eventType);
            if (additionalEventButtonInfo != null)
            {
                infoList.Add(additionalEventButtonInfo);
            }
        }

        QuestListModel.Param.AreaButtonInfo areaButtonInfo = Singleton<GlobalDataManager>.I.m_CurrentArea.questList.areaButtonInfo;
        if (areaButtonInfo != null)
        {
            infoList.AddRange(areaButtonInfo.buttons);
        }
        return infoList;
    }

	public void Setup( UI_Area area, System.Action onComplete, System.Action<AdditionalEventButtonInfo> onCallBack, bool isNewLocationQuest)
	{
        m_uiArea = area;
        m_OnCallBack = onCallBack;

		UI_AreaMenu uiAreaMenu = m_uiArea.m_MapInfo.m_AreaMenu;
		System.Action onSetup = delegate
        {
            --m_setupCount;

            if (m_setupCount <= 0)
            {
                if (onComplete != null)
                {
                    onComplete();
                }
            }
        };
        //追加ボタン
        List<AdditionalEventButtonInfo> infoList = GetButtonInfoList();
        for (int i = 0, count = infoList.Count; i < count; ++i)
        {
            AdditionalEventButtonInfo info = infoList[i];

            ++m_setupCount;
            UI_AreaEventUIButton create = UI_AreaEventUIButton.Create(this.gameObject, info, onSetup, ButtonTap);

            if (create.EventType == AdditionalEventButtonType.OpenNewLocation)
            {
                if (isNewLocationQuest)
                {
                    create.SetupNewIcon();
                }
            }

            m_buttonList.Add( create );
        }

        if ( uiAreaMenu != null )
		{
			uiAreaMenu.FirstRow.OnMove += StartButtonMoveNoWait;

			uiAreaMenu.OnReset += OnResetAreaMenu;
		}
		area.OnPostTalkEndComplete -= OnPostTalkEndComplete;
		area.OnPostTalkEndComplete += OnPostTalkEndComplete;

        Singleton<GlobalDataManager>.I.OnChangeSharehouseStatus -= OnChangeShareHouseStatus;
        Singleton<GlobalDataManager>.I.OnChangeSharehouseStatus += OnChangeShareHouseStatus;
        OnPostTalkEndComplete();
        OnChangeShareHouseStatus();
    }

	public void ShowImmediate()
	{
		if ( m_MoveCoroutine != null )
		{
			StopCoroutine( m_MoveCoroutine );
			m_MoveCoroutine = null;
		}
		transform.localPosition = SHOW_POS;

		for ( int i = 0; i < m_buttonList.Count; i++ )
		{
			m_buttonList[i].PlayNewAnimation();
		}
	}

	public void HideImmediate()
	{
		if ( m_MoveCoroutine != null )
		{
			StopCoroutine( m_MoveCoroutine );
			m_MoveCoroutine = null;
		}
		transform.localPosition = HIDE_POS;
	}

	private void OnPostTalkEndComplete()
	{
        AreaModel.Param area = Singleton<GlobalDataManager>.I.m_CurrentArea;
        if (area == null)
        {
            return;
        }

		for ( int i = 0, count = m_buttonList.Count; i < count; i++ )
		{
			UI_AreaEventUIButton btn = m_buttonList[i];
            AdditionalEventButtonInfo info = btn.eventButtonInfo;

            // NewIconの計算
            if (info.EventType == AdditionalEventButtonType.OpenLocation)
                {
                UpdateNewIconByLocation(btn, int.Parse(info.value));
                }
            else if (info.EventType == AdditionalEventButtonType.OpenLocationGroup)
            {
                UpdateNewIconByLocationGroup(btn, int.Parse(info.value));
            }
            else if (info.EventType == AdditionalEventButtonType.SelectModelPosition)
            {
                int positionId = int.Parse(info.value);
                QuestListModel.ModelPosition position = area.questList.FindModelPosition(positionId);
                if (position.type == "Location" || position.type == "Location_NoBG")
                {
                    UpdateNewIconByLocation(btn, int.Parse(position.value));
                }
                else if (position.type == "MultiLocation")
                {
                    UpdateNewIconByLocationGroup(btn, int.Parse(position.value));
                }
            }
		}
	}

    private void OnChangeShareHouseStatus()
    {
        ShareHouseStatusModel.Param shareHouseStatus = Singleton<GlobalDataManager>.I.ShareHouseStatus;
        if (shareHouseStatus == null)
        {
            return;
        }

        for (int i = 0, l = m_buttonList.Count; i < l; i++)
        {
            UI_AreaEventUIButton btn = m_buttonList[i];
            AdditionalEventButtonInfo info = btn.eventButtonInfo;
            if (info.EventType != AdditionalEventButtonType.OpenShareHouseSns)
            {
                continue;
            }
            btn.UpdateBadgeCount(shareHouseStatus.CalculateUnreadCount());
        }
    }

    void UpdateNewIconByLocation(UI_AreaEventUIButton button, int locationId)
    {
        button.ShowNewIcon(ExistsNewQuest(locationId));
    }

    void UpdateNewIconByLocationGroup(UI_AreaEventUIButton button, int groupId)
    {
        AreaModel.Param area = Singleton<GlobalDataManager>.I.m_CurrentArea;

        bool exists = area.questList.GetLocationGroupInfoFromGroupId(groupId).locations.Select(l => l.locationId).Any(locationId =>
        {
            return ExistsNewQuest(locationId);
        });
        button.ShowNewIcon(exists);
    }

    bool ExistsNewQuest(int locationId)
    {
        return QuestModel.ExistsNewQuestOrTalk(Singleton<GlobalDataManager>.I.m_CurrentArea.questList.quests, locationId, false, m_uiArea.openedQuestIds);
    }

	private void StartButtonMoveNoWait()
	{
		StartButtonMove( 0.0f );
	}

	private void OnResetAreaMenu()
	{
		CancelMovePosition();
		transform.localPosition = CalculateMoveTarget();
	}

	private void StartButtonMove( float wait )
	{
		StartUpdateButtonPosition( transform.localPosition, CalculateMoveTarget(), 0.5f, wait );
	}

	private Vector3 CalculateMoveTarget()
	{
		Vector3 pos = HIDE_POS; // とりあえず隠す

		if ( m_uiArea != null &&
			m_uiArea.CurrentPlace != UI_Area.Place.SearchNum &&
			m_uiArea.TownAreaWalkMode == false )
		{
			UI_AreaMenu uiAreaMenu = m_uiArea.m_MapInfo.m_AreaMenu;
            UI_AreaMenu.ViewState viewState = uiAreaMenu.GetViewState;

			if ( viewState == UI_AreaMenu.ViewState.Show ||
				viewState == UI_AreaMenu.ViewState.ShowMove ) // 1段目を見ている場合は命令ボタンへ
			{
				//一段目が出ていればポジション移動
				if ( uiAreaMenu.IsOpen == false )
				{
					//一段目が出てない時
					pos = SHOW_POS;
				}
			}
		}

		return pos;
	}

	private void StartUpdateButtonPosition( Vector3 start, Vector3 end, float time, float wait = 0.0f )
	{
		CancelMovePosition();
		m_MoveCoroutine = StartCoroutine( UpdateButtonPosition( start, end, time, wait ) );
	}

	private IEnumerator UpdateButtonPosition( Vector3 start, Vector3 end, float time, float wait )
	{
		yield return new WaitForSeconds( wait );

		float timer = 0.0f;

		while ( timer <= time )
		{
			float t = timer / time;
			t = LWTween.EaseType.easeInCirc( 0f, 1f, t );
			transform.localPosition = Vector3.Lerp( start, end, t );

			timer += Time.deltaTime;
			yield return null;
		}
		transform.localPosition = end;
		m_MoveCoroutine = null;
	}

	private void CancelMovePosition()
	{
		if ( m_MoveCoroutine != null )
		{
			StopCoroutine( m_MoveCoroutine );
			m_MoveCoroutine = null;
		}
	}

	public void SetEventButtonPosition( float time )
	{
		StartButtonMove( time );
	}

	/// <summary>
  /// ボタンを下げる
  /// </summary>
	public void HideButton()
	{
		StartUpdateButtonPosition( transform.localPosition, HIDE_POS, 0.2f );
	}

    private void ButtonTap(AdditionalEventButtonInfo info)
    {
        if (m_MoveCoroutine != null)
        {
            return;
        }
        if (m_OnCallBack != null)
        {
            m_OnCallBack(info);
        }
    }
}
