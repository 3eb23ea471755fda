/*
 * Detail view for one album still. Initialize fills it at once from a single still. Setup then
 * gives the detail list the unlocked stills and the current index, and each still that becomes
 * current re-runs SetupByData. Every SetupByData call records the still as shown in common save
 * data and then fires the new-count callback. Close notifies the list before calling the owner's
 * close callback.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class UI_ShareHouseAlbumDetail : MonoBehaviour
{
	[SerializeField]
	private UI_ShareHouseAlbumDetailList		m_DetailList;

	[SerializeField]
	private UI_ShareHouseAlbumDetailCloseup		m_CloseUpView; 

	[SerializeField]
	private UILabel								m_Comment;

	[SerializeField]
	private UI_ShareHouseTextureLoader			m_Character;

	[SerializeField]
	private UILabel								m_CharacterName;

	[SerializeField]
	private UI_ShareHouseAlbumDetailChanger		m_Changer;

	[SerializeField]
	private UI_ShareHouseAlbumDetailPlayVoice	m_VoicePlayer;

	/// <summary>クローズ時のコールバック</summary>
	private System.Action m_OnClose;

	/// <summary>更新時のコールバック</summary>
	private System.Action m_OnUpdateNewCount;

	private List<ShareHouseAlbumModel.StillData> m_DataList = new List<ShareHouseAlbumModel.StillData>();

	/// <summary>
	/// 個別表示でのセットアップ
	/// </summary>
	public void Initialize(ShareHouseAlbumModel.StillData data, System.Action onClose)
	{
		m_OnClose = onClose;
		SetupByData(data);
	}

	/// <summary>
	/// セットアップ
	/// </summary>
	public void Setup(List<ShareHouseAlbumModel.StillData> dataList, int currentIndex, System.Action onUpdateNewCount, System.Action onClose)
	{
		m_OnUpdateNewCount		= onUpdateNewCount;
		m_OnClose				= onClose;
		m_DataList				= dataList;

		m_DetailList.Setup(m_DataList, currentIndex, OnChangeCurrentStill, OnClickStill);
	}

	/// <summary>
	/// データからUIをセットアップ
	/// </summary>
	private void SetupByData(ShareHouseAlbumModel.StillData data)
	{
		m_Comment.text		=	data.comment;

		m_CharacterName.text	=	data.charaName;
		m_Character.Setup( ShareHouseAlbumModel.CreateCharacterIconPath( data ), true );

		m_Changer.Setup(data.largeTexList, OnChangeStillTexture);
		// The first large texture is shown by default, matching the changer, which selects its
		// first item. The list must hold at least one entry.
		m_DetailList.ChangeStill(data.largeTexList[0]);
		// The voice player is given the list's current item after the still change above.
		m_VoicePlayer.Setup(m_DetailList.CurrentItem);

		// The still is recorded as shown before the count callback runs, so the recount already
		// treats it as read. Before Setup has stored a callback, no count update is sent.
		Singleton<GlobalDataManager>.I.m_CommonSaveData.CacheShowAlbumId(data.id);
		Util.SafeInvoke(m_OnUpdateNewCount);
	}

	private void OnChangeCurrentStill(ShareHouseAlbumModel.StillData data)
	{
		SetupByData(data);
	}

	private void OnClickStill(UI_ShareHouseAlbumDetailListItem item, int width, int height)
	{
		// The closeup is opened without a close callback.
		m_CloseUpView.Open(item.Texture, width, height, null);
	}

	private bool OnChangeStillTexture(string textureName)
	{
		return m_DetailList.ChangeStill(textureName);
	}

	private void OnClickClose(GameObject button)
	{
		// Close is ignored while the list is being dragged, so a drag that ends on the button does
		// not close the view.
		if (m_DetailList.IsDragging)
		{
			return;
		}

		Close();
	}

	private void Close()
	{
		m_DetailList.OnClose();
		if (m_OnClose != null)
		{
			m_OnClose();
		}
	}

	private void OnDestroy()
	{
		m_OnClose = null;
	}
}
