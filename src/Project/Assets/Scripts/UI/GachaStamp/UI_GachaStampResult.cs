/*
 * Result dialog for a stamp reward. It shows the sheet holding the last completed stamp and the
 * first received present, either as a 3D weapon model or as an item image, with its name. Open
 * builds the sheet, starts a coroutine that waits until NetworkManager stops loading before
 * filling in the reward, and pops the dialog in with the base Open. Its own Close, OnCompleteClose
 * and OnButton hide the base methods and repeat their shrink-then-destroy behavior.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
public class UI_GachaStampResult : UI_GachaStampDialogBase
{
	#region Field
	[SerializeField]
	private Transform		m_GachaStampRoot	 ;		// ガチャスタンプセットルート
	[SerializeField]
	private Transform		m_ModelRoot			 ;		// モデルルート
	[SerializeField]
	private UITexture		m_RewardTexture		= null ;						// 報酬テクスチャ
	[SerializeField]
	private UILabel			m_NameLabel			= null ;						// 名前

	private GachaStampResult m_ResultData	 ;		// 結果データ
	private UI_GachaStampListItem	m_GhachaStampSheet ;
	#endregion

	#region Method
	//	パブリックメソッド
	public void Open( GachaStampResult data )
	{
		m_ResultData = data ;

		//	ガチャスタンプセット
		m_GhachaStampSheet = CreateGachaStampListItem() ;
		// LastCompleteStampSheet is 1-based, hence the minus one; showCurrent is false, so no
		// marker appears.
		m_GhachaStampSheet.Open( data.gachaStamp, (data.gachaStamp.LastCompleteStampSheet - 1 ), false );

		StartCoroutine( LoadRequestImpl() ) ;

		//iTween起動
		Open();
	}

	//	Rooを縮小して閉じる
	private void Close()
	{
		iTween.ScaleTo( m_Root.gameObject, iTween.Hash(
			"scale" 	, Vector3.zero,
			"islocal"	, true,
			"time"		, 0.2f,
			"easetype"	, iTween.EaseType.easeOutQuad,
			"oncomplete", "OnCompleteClose", "oncompletetarget", gameObject
			) );
	}

	public void OnCompleteClose()
	{
		Destroy( gameObject ) ;
	}

	//	ボタン処理
	public void OnButton( GameObject obj )
	{
		Close() ;
	}

	/// <summary>
	///	リクエスト間処理
	/// </summary>
	private IEnumerator LoadRequestImpl()
	{
		while( Singleton<NetworkManager>.I.IsLoading() == true ) 
		{
			yield return 0;
		}

		SetupRewardView();
	}

	/// <summary>
	/// 報酬の見た目変更
	/// </summary>
	private void SetupRewardView()
	{
		//	報酬
		m_RewardTexture.gameObject.SetActive(false);
		m_ModelRoot.gameObject.SetActive(false);

		// Only getPresent[0] is used, so the list must hold at least one entry.
		m_NameLabel.text = m_ResultData.getPresent[0].name ;

		// A present type other than Weapon or Item leaves both views hidden, so only the name
		// shows.
		switch( m_ResultData.getPresent[0].PresentType )
		{
			//	武器
			case PresentModel.Param.TypeIndex.Weapon:
			{
				//	モデル表示
				Singleton<ResourceManager>.I.LoadAsyncRequest( WeaponModel.GetModelPath( m_ResultData.getPresent[0].wId ), this, delegate ( AssetModel asset ) {

					if( this == null )
					{
						return ;
					}

					m_ModelRoot.gameObject.SetActive(true);
					// The model is reset to its parent's origin with unit scale and no rotation,
					// so m_ModelRoot alone decides its placement.
					GameObject		weaponObj		= GameObject.Instantiate( asset.asset ) as GameObject ;
					weaponObj.transform.parent	= m_ModelRoot ;
					weaponObj.transform.localPosition = Vector3.zero ;
					weaponObj.transform.localScale = Vector3.one ;
					weaponObj.transform.localRotation = Quaternion.identity ;
 					Util.SetLayerInChildren( weaponObj.transform, "SystemGUI" );
				}) ;
				break ;
			}

			case PresentModel.Param.TypeIndex.Item:
			{
				//	画像表示
				Singleton<ResourceManager>.I.LoadAsyncRequest( ItemModel.GetLargeImagePath( m_ResultData.getPresent[0].iId ), this, delegate ( AssetModel asset ) {

					if( this == null )
					{
						return ;
					}

					m_RewardTexture.gameObject.SetActive(true);
					m_RewardTexture.mainTexture = ( Texture2D )asset.asset;
				}) ;
				break;
			}
		}
	}
	#endregion

	#region Create
	/// <summary>
	/// リストアイテム作成
	/// </summary>
	private UI_GachaStampListItem CreateGachaStampListItem()
	{
		GameObject				itemObj			= GameObject.Instantiate( Resources.Load("UI/Prefabs/Gacha/UI_GachaStampListItem") ) as GameObject ;
		itemObj.transform.parent				= m_GachaStampRoot;
		itemObj.transform.localPosition			= Vector3.zero ;
		itemObj.transform.localScale			= Vector3.one ;

		UI_GachaStampListItem	listItem	= itemObj.GetComponent<UI_GachaStampListItem>() ;

		return listItem ;
	}
	#endregion
}
