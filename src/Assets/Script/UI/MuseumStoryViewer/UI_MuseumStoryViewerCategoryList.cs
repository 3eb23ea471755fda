/*
 * Shows the story viewer's category menu inside the museum screen, and opens the event list when a
 * category is tapped. Open makes this object the museum's current menu and destroys the one it
 * replaces. The Open_Imp coroutine then fetches the category data once and caches it on the
 * museum, so later visits make no request. Each category becomes an item stacked down a scroll
 * panel. Tapping one disables every item, removes this menu and opens page 1 of that category's
 * event list. A front collider blocks input from Open until the list and the return button's
 * slide-in are set up.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class UI_MuseumStoryViewerCategoryList : MonoBehaviour
{

	public GameObject m_PanelMenuList;
	public GameObject m_PanelMenuCollider;
	public GameObject m_LabelNotFound;
	public GameObject m_ButtonReturn;
	public GameObject m_ButtonHelp;  // ヘルプボタン

	private UI_Museum museum = null;
	private MuseumStoryViewerTopModel.Param resultParam = null;

	/// <summary>
	/// Vertical layout: item n sits at menu_pos_y - menu_offset_y * n, which gives 320, 84 and -152
	/// for the first three items.
	/// </summary>
	private float menu_offset_y = 236;
	private float menu_pos_y = 320;

	/// <summary>
	/// Holds the items built for the current categories. DestroyListItem empties it, and it runs
	/// from both Close and OnDestroy.
	/// </summary>
	private List<GameObject> itemList = new List<GameObject>();
	public List<GameObject> ItemList {
		get { return this.itemList; }
	}

	public void Open( UI_Museum in_museum )
	{
		// Blocks touches while the list loads. Open_Imp clears this only after a successful load,
		// so it stays set while a retry dialog is showing.
		Singleton<UIManager>.I.CommonUI.FrontalCollider = true;

		this.m_LabelNotFound.SetActive( false );
		// Pushes the return button 800 units left so that Open_Imp can tween it back to x = 0 as a
		// slide-in.
		this.m_ButtonReturn.transform.localPosition += Vector3.left * 800;
		this.m_ButtonHelp.SetActive( Singleton<GlobalDataManager>.I.museumOpen == false ); // おためしミュージアム見終わってなかったら出現するので、おためしじゃなくなったら出ないようにする

		this.museum = in_museum;
		if( museum != null ) {
			// Only one museum submenu exists at a time: this object takes over CurrentMenu and
			// destroys the menu it replaced.
			GameObject temp_menu = museum.CurrentMenu;
			museum.CurrentMenu = this.gameObject;
			if( temp_menu != null ) {
				GameObject.Destroy( temp_menu );
			}
		} else {
			GameObject.Destroy( this.gameObject );
		}

		StartCoroutine( Open_Imp() );
	}

	IEnumerator Open_Imp()
	{
		// Parents this menu under the museum and resets its local transform, so the prefab lays
		// out at the museum's origin.
		this.transform.parent = museum.transform;
		this.transform.localPosition = Vector3.zero;
		this.transform.localRotation = Quaternion.identity;
		this.transform.localScale = Vector3.one;

		// The category data is fetched once per museum instance. Later opens, such as coming back
		// from the event list, reuse museum.resultStoryViewerTopModel.
		if( museum.resultStoryViewerTopModel == null ) {
			bool isGetRequest = false;
			yield return StartCoroutine( Singleton<NetworkManager>.I.RequestCoroutine<MuseumStoryViewerTopModel>(
				"ajax/theater/list",
				delegate( MuseumStoryViewerTopModel ret ) {
					// On error the user is offered a retry: Yes restarts this coroutine and No
					// leaves for the fatal scene. isGetRequest stays false, so this run stops once
					// the request returns.
					if( ret.Error != App.Network.Error.None ) {
						Singleton<UIManager>.I.CommonUI.OpenDialog (
							Dialog.Type.YesNo, 
							ret.Error, 
							sel => {
								if (sel == Dialog.Result.Yes) {
									StartCoroutine( Open_Imp() );
								} else {
									SceneManager.ChangeOutGame (OutGameManager.Scene.Fatal);
								}
							}
						);
						return;
					}
					resultParam = ret.result;
					isGetRequest = true;
					museum.resultStoryViewerTopModel = resultParam;
				},
				string.Empty
			) );
			if( !isGetRequest ) {
				yield break;
			}
		} else {
			resultParam = museum.resultStoryViewerTopModel;
		}

		// Runs once resultParam is set, whether the data came from the request or from the cache.
		CreateListItem();

		Util.ClearPanelScroll( m_PanelMenuList.GetComponent<UIPanel>(), Vector3.zero );

		iTween.MoveTo(
			m_ButtonReturn.gameObject,
			iTween.Hash(
				"x", 0f,
				"islocal", true,
				"time", 0.5f
			)
		);

		Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
	}

	public void Close()
	{
		DestroyListItem();
	}

	void OnDestroy()
	{
		Close();
	}

	private void CreateListItem()
	{
		foreach( MuseumStoryViewerTopModel.Item item in resultParam.categoryList ) {
			GenerateMenuItem( item );
		}

		// When there are no categories, the not-found label is shown instead.
		if( this.itemList.Count <= 0 ) {
			this.m_LabelNotFound.SetActive( true );
		}
	}

	private void GenerateMenuItem( MuseumStoryViewerTopModel.Item item_param )
	{
		GameObject temp_obj = Instantiate( Resources.Load( "UI/Prefabs/Museum/UI_MuseumStoryViewerCategoryListItem" ) ) as GameObject;
		temp_obj.transform.parent = this.m_PanelMenuList.transform;
		temp_obj.transform.localPosition = Vector3.zero + ( Vector3.up * menu_pos_y ) + ( Vector3.down * menu_offset_y * this.itemList.Count );
		temp_obj.transform.localScale = Vector3.one;
		UI_MuseumStoryViewerCategoryListItem temp_menu_item = temp_obj.GetComponent<UI_MuseumStoryViewerCategoryListItem>();
		// Tap callback: it disables every item's button collider to block further taps, destroys
		// this menu if it is still current, then opens page 1 of the event list for the tapped
		// category.
		temp_menu_item.Open( item_param, () =>
		{
			foreach( GameObject obj in this.itemList ) {
				UIButton button = obj.GetComponentInChildren<UIButton>();
				if( button ) {
					button.collider.enabled = false;
				}
			}
			// Clearing CurrentMenu here means the event list's Open finds no previous menu to
			// destroy.
			if( museum != null && museum.CurrentMenu == this.gameObject ) {
				museum.CurrentMenu = null;
				GameObject.Destroy( this.gameObject );
			}

			GameObject temp_list_obj = Instantiate( Resources.Load( "UI/Prefabs/Museum/UI_MuseumStoryViewerEventList" ) ) as GameObject;
			UI_MuseumStoryViewerEventList temp_list = temp_list_obj.GetComponent<UI_MuseumStoryViewerEventList>();
			
			MuseumStoryViewerEventListModel.SendParam temp_param = new MuseumStoryViewerEventListModel.SendParam();
			temp_param.category = item_param.category;
			temp_param.page = 1;

			temp_list.Open( museum, temp_param );
		} );

		float local_position_y = temp_obj.transform.localPosition.y;
		// Drops the item 100 units below its slot, then eases it back up over 0.5 s.
		temp_obj.transform.localPosition += Vector3.down * 100.0f;
		iTween.MoveTo(
			temp_obj.gameObject,
			iTween.Hash(
				"y", local_position_y,
				"islocal", true,
				"time", 0.5f,
				"easeType", iTween.EaseType.easeOutQuad
			)
		);

		this.itemList.Add( temp_obj );
	}

	private void DestroyListItem()
	{
		foreach( GameObject obj in this.itemList ) {
			// Stops the item's tweens, including the slide-up from GenerateMenuItem, before
			// destroying it.
			iTween.Stop( obj );
			GameObject.Destroy( obj );
		}
		this.itemList.Clear();
	}

	public void OnButton( GameObject buttonObj )
	{
		// Dispatches on the tapped button's GameObject name. Return hands control to the close
		// callback that UI_Museum.Open stored.
		switch( buttonObj.name ) {
			case "Button Return":
				museum.m_onClos();
				break;
			
			case "Button Help":  // ミュージアムのヘルプボタン
				OnOpenProjectorHelp();
				break;
		}
	}

	// ミュージアムのヘルプ公開するWebViewリンク
	private void OnOpenProjectorHelp() {
		// Opens the museum help page in the notification viewer, with no callback.
		string url = GlobalDataManager.NotificationUrl_TheaterHelp;
		Singleton<NotificationManager>.I.Open( url, null );
	}

}
