/*
 * Refreshes the town-mission button's "clear" and "new" icons every frame from two expiry
 * timestamps in the common save data. Each expiry is kept as the last seen string plus a DateTime
 * cache, and the manager's date getter is called again only when the saved string changes. While
 * local time is before an expiry, its icon is shown, and its entry animation plays once as it
 * turns on. After the expiry the icon is hidden.
 */
using UnityEngine;

public class UI_AreaMenuButtonMission : UI_AreaMenuButton
{
	[SerializeField]
	private GameObject		newIconObject;
	[SerializeField]
	private UISpriteAnimation newShineIconObject;
	[SerializeField]
	private GameObject		clearIconObject;

	/// <summary>
	/// The caches start empty and at DateTime's default (year 1). If the saved string is empty it
	/// never differs, the cache stays at year 1, Now is never earlier, and the icons stay hidden.
	/// </summary>
	private string				m_PrevClearExpireDateStr = string.Empty;
	private System.DateTime		m_ClearExpireDateCache = new System.DateTime();
	private string				m_PrevNewExpireDateStr = string.Empty;
	private System.DateTime		m_NewExpireDateCache = new System.DateTime();


	void LateUpdate()
	{
		if( !Singleton<GlobalDataManager>.IsValid() )
		{
			return;
		}
		//各季節のセーブデータがなにかの理由で削除されてしまったら消し飛ぶ可能性があるため、とりあえずチェックを入れる		
		if( Singleton<GlobalDataManager>.I.m_CommonSaveData == null )
		{
			return;
		}

		if( m_PrevClearExpireDateStr != Singleton<GlobalDataManager>.I.m_CommonSaveData.townMissionClearExpire )
		{
			m_PrevClearExpireDateStr	= Singleton<GlobalDataManager>.I.m_CommonSaveData.townMissionClearExpire;
			m_ClearExpireDateCache		= Singleton<GlobalDataManager>.I.GetTownMissionClearExpireDate();
		}

		if( m_PrevNewExpireDateStr != Singleton<GlobalDataManager>.I.m_CommonSaveData.townMissionNewExpire )
		{
			m_PrevNewExpireDateStr	= Singleton<GlobalDataManager>.I.m_CommonSaveData.townMissionNewExpire;
			m_NewExpireDateCache	= Singleton<GlobalDataManager>.I.GetTownMissionNewExpireDate();
		}

		// DateTime.Now is local time, so the cached expiry is compared as a local time.
		if( System.DateTime.Now < m_ClearExpireDateCache )//拡大表示期間内の場合
		{
			// Only the hidden-to-shown step plays the animation; later frames inside the period
			// change nothing.
			if( !clearIconObject.activeSelf )
			{
				clearIconObject.SetActive( true );

				//	報酬GETイベント表示
				Vector3 fromScale = new Vector3( 0.85f, 0.85f, 1.0f );
				Vector3 disScale  = new Vector3( 0.7f,  0.7f,  1.0f );
				UI_NewIconButtonBase.NewAnimation( fromScale, disScale, clearIconObject, null);
			}
		}
		else
		{
			if (clearIconObject.activeSelf)
			{
				clearIconObject.SetActive(false);
			}
		}

		if (System.DateTime.Now < m_NewExpireDateCache)		//拡大表示期間内の場合
		{
			if (!newIconObject.activeSelf)
			{
				newIconObject.SetActive(true);
				UI_NewIcon.NewAnimation(newIconObject, newShineIconObject);
			}
		}
		else
		{
			if (newIconObject.activeSelf)
			{
				newIconObject.SetActive(false);
			}
		}
	}
}
