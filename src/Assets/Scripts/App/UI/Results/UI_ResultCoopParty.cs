/*
 * Shows a window listing co-op party members the player doesn't follow yet. Init must run before
 * Open: it stores the result, instantiates the list prefab under the list parent and hides the
 * window. Open fills the list and calls the callback at once if no rows were made. Otherwise
 * OpenImp scales the window in, shows the list when the tween ends, waits for OK, and Close saves
 * the toggle and calls the callback.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using App.Network;

public class UI_ResultCoopParty : MonoBehaviour
{
	[SerializeField]
	private GameObject				m_WindowObj;
	
	[SerializeField]
	private GameObject				m_listParent;
	
	[SerializeField]
	private GameObject				m_ListGameObject;
	
	[SerializeField]
	private UI_Toggle				m_displayToggle;
	
	private UI_ResultCoopPartyList	m_List;
	
	private System.Action			m_OnClose;
	
	private bool					isClose;
	
	/// <summary>
	/// Replaced by the result passed to Init.
	/// </summary>
	private QuestCompleteModel.Param	m_Result = new QuestCompleteModel.Param();

	public void Init( QuestCompleteModel.Param in_result )
	{
		m_Result = in_result;

		var tObj = Instantiate( m_ListGameObject ) as GameObject;
		tObj.transform.parent		= m_listParent.transform;
		tObj.transform.localPosition= Vector3.zero;
		tObj.transform.localScale	= Vector3.one;

		m_List = tObj.GetComponent<UI_ResultCoopPartyList>();

		m_WindowObj.gameObject.SetActive( false );
	}

	public void Open( AssetsModel in_assets, System.Action onClose )
	{
		m_List.CreateFriendList( m_Result.partyInfoList );

		// The list skips followed members, so a party where everyone is followed produces no rows.
		if( m_List.m_ItemList.Count > 0 )
		{
			StartCoroutine( OpenImp( onClose ) );
		}
		else
		{
			//5人全員がフォローしている場合はスキップ
			onClose();
		}
	}

	private IEnumerator OpenImp( System.Action onClose )
	{
		m_OnClose = onClose;

		// The tween's oncomplete decrements this, which ends the wait loop below.
		int iTweenWait = 1;

		Vector3 scaleStart = Vector3.zero;
		Vector3 scaleEnd   = m_WindowObj.transform.localScale;

		m_WindowObj.gameObject.SetActive( true );

		m_List.gameObject.SetActive( false );
		// ScaleFrom grows the window from zero to its current scale, and is named so the
		// background button can stop it.
		iTween.ScaleFrom(
			m_WindowObj.gameObject,
			iTween.Hash(
				"name",			"iTweenSkipOK",
				"scale",		scaleStart,
				"time",			0.25f,
				"delay",		0.00f,
				"islocal",		true,
				"easetype",		iTween.EaseType.easeInSine,
				"oncomplete",	(System.Action<Vector3>)( (Vector3 v) =>
					{
						//終了後にリストを表示
						m_WindowObj.transform.localScale = scaleEnd;
						// The list stays hidden during the tween and appears only after the window
						// is back at its captured scale.
						m_List.gameObject.SetActive( true );
						iTweenWait--;
						return;
					} )
			)
		);

		//演出待ち
		while( iTweenWait > 0 )
		{
			yield return new WaitForEndOfFrame();
		}

		//クリック待ち
		isClose = false;
		while( !isClose )
		{
			yield return new WaitForEndOfFrame();
		}

		//クローズ
		Close();
	}

	private void Close()
	{
		// The setting stores the opposite of the toggle's IsValid.
		Singleton<GlobalDataManager>.I.m_Config.isShowCoopPatyFollow = !m_displayToggle.IsValid;

		if( m_OnClose != null )
		{
			m_OnClose();
		}
	}
	
	private void OnButton( GameObject buttonObj )
	{
		switch( buttonObj.name )
		{
		case "Button OK":
			isClose = true;
			break;
		case "Button (BG)":
			// The background button finishes the named tween.
			iTween.StopAndCompleteByName(
				m_WindowObj.gameObject,
				"iTweenSkipOK"
			);
			break;
		}
	}
}
