/*
 * Drives one category tab. Setup stores the click callback and hides both badges. It then shows
 * either a badge prefab loaded from the category data's asset path or a count of new locations,
 * and finally sets the toggle's selected state. A click passes this tab's serialized category ID
 * to the stored callback. Loads are requested with this component as owner, and OnDestroy unloads
 * them if ResourceManager still exists.
 */
using UnityEngine;
using System;

// 舞台タブ上のカテゴリータブを管理するクラス
public class LocationCategoryTab : MonoBehaviour
{
	[SerializeField]
	private UI_Toggle m_toggle;
	[SerializeField]
	private GameObject m_newCountBadgeObj;
	[SerializeField]
	private GameObject m_notifyBadgeRootObj;
	[SerializeField]
	private UILabel m_newCountLabel;
	[SerializeField]
	private int m_categoryId; // タブの種別ID
	private Action<int> m_onClick;

	public int Category { get { return m_categoryId; } }

	/// <summary>
	/// タブのセットアップ
	/// </summary>
	/// <param name="missionCategoryData">カテゴリーデータ</param>
	/// <param name="newLocationCount">新規カウンター</param>
	/// <param name="selected">選択済 or not</param>
	/// <param name="onClick">クリック時コールバック</param>
	public void Setup(LocationCategoryData missionCategoryData, int newLocationCount, bool selected, Action<int> onClick)
	{
		m_onClick = onClick;

		// Both badges are hidden first so a repeated Setup does not leave the previous call's
		// count badge showing.
		m_newCountBadgeObj.SetActive( false );
		m_notifyBadgeRootObj.SetActive( false );

		// バッヂアセットで上書き
		if ( missionCategoryData != null && missionCategoryData.IsNeedAssetBadge() )
		{
			SetupAssetBadge( missionCategoryData.GetBadgeAssetPath() );
		}

		// もしくは未読バッヂ
		else
		{
			SetupNewCountBadge(newLocationCount);
		}

		// 選択済だったら
		SetValid(selected);
	}

	/// <summary>
	/// 新規バッヂアセット表示
	/// </summary>
	/// <param name="path"></param>
	private void SetupAssetBadge( string path )
	{
		Singleton<ResourceManager>.I.LoadAsyncRequest(path, this,
			( asset ) =>
			{
				// The callback can arrive after this tab was destroyed; Unity's overloaded null
				// check then stops it touching the badge root.
				if ( this == null ) return;

				// On a load error nothing is instantiated and the badge root stays hidden.
				if ( asset.Error == App.Network.Error.None )
				{
					GameObject obj = (GameObject)GameObject.Instantiate( asset.asset );
					
					// 親をセットして
					obj.transform.SetParentAndReset( m_notifyBadgeRootObj );

					m_notifyBadgeRootObj.SetActive( true );
				}
			},
			true, false, true
		);
	}

	/// <summary>
	/// 新規カウンタ表示
	/// </summary>
	/// <param name="newCount"></param>
	private void SetupNewCountBadge(int newCount)
	{
		// Zero or negative counts show no badge. The badge also stays hidden when no label is
		// assigned.
		if (newCount <= 0)
			return;

		if (m_newCountLabel != null)
		{
			m_newCountLabel.text = newCount.ToString();
			m_newCountBadgeObj.SetActive(true);
		}
	}

	/// <summary>
	/// クリック時
	/// </summary>
	private void OnClick(GameObject obj)
	{
		Util.SafeInvoke(m_onClick, m_categoryId);
	}

	/// <summary>
	/// 選択状態管理
	/// </summary>
	/// <param name="selected"></param>
	public void SetValid(bool selected)
	{
		m_toggle.SetValid(selected);
	}

	private void OnDestroy()
	{
		if ( Singleton< ResourceManager >.IsValid() )
		{
			Singleton< ResourceManager >.I.Unload( this );
		}
	}
}
