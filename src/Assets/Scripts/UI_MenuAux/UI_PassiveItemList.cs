/*
 * Shows a location's passive items, lets the user select one or none, and commits the choice to
 * the server. Open stores the info and callbacks, swaps in a BGM option component when the info
 * changes BGM, and then rebuilds the rows. The rows are sorted acquired-first, then by id, stacked
 * vertically, and counted. Row clicks go through OnSelectItem, which keeps a single selection and
 * tells the option component. Decide sends the chosen id; only when it differs from the first
 * selection does it show a message before calling m_OnDecide. The static Show opens the prefab and
 * destroys it on close or on decide.
 */
using UnityEngine;
using System;
using System.Linq;
using System.Collections.Generic;

public class UI_PassiveItemList : MonoBehaviour 
{
	[SerializeField] private GameObject m_PanelItemList    = null;
	[SerializeField] private UIScrollView m_scrollView     = null;

	public LocationModel.PassiveItemInfo m_PassiveItemInfo;
	public System.Action m_OnClose = null;
	public System.Action<List<LocationModel.PassiveItemModel>> m_OnDecide = null;
	
	//　ここから下のコンポーネントは本来であればNGUI等ではなくMVC等で描画用に見るべき
	[SerializeField] private UILabel m_TitleLabel			= null;
	[SerializeField] private UILabel m_CounterNumLabel      = null;
	
	//　楽曲解放のチェックボックス
	[SerializeField] private GameObject m_Option			= null;
	[SerializeField] private UI_Toggle m_ToggleOption		= null;
	[SerializeField] private UILabel m_OptionLabel			= null;

	private List<UI_PassiveItemListItem>			m_itemList = new List<UI_PassiveItemListItem>();
	/// <summary>
	/// Starts as the no-option variant; Open replaces it with the BGM variant when IsChangeBgm is
	/// true.
	/// </summary>
	private IUIPassiveSkillItemOption				m_optionComponent = new UIPassiveSkillItemNoOption();
	/// <summary>
	/// The row that was selected when the list was built; Decide compares against it to tell
	/// whether the choice changed.
	/// </summary>
	private UI_PassiveItemListItem					defaultSelectedItem;


	public void Open(LocationModel.PassiveItemInfo param, System.Action onClose, System.Action<List<LocationModel.PassiveItemModel>> onDecide = null)
	{
		m_PassiveItemInfo = param;
		Open_Impl(onClose, onDecide);

		if(m_PassiveItemInfo.IsChangeBgm()){
			m_optionComponent = new UIPassiveSkillItemBgmOption();
		}

		// Set up after the possible swap, so the chosen component receives the option widgets.
		m_optionComponent.Setup( m_Option, m_ToggleOption, m_OptionLabel, param.name );
		m_optionComponent.OnOpen();
		
		// Built last because SetProductList hands the first selected row to the already prepared
		// option component.
		SetupPassiveItemList();
	}
	
	private void Open_Impl(Action onClose, Action<List<LocationModel.PassiveItemModel>> onDecide = null)
	{
		m_OnClose  = onClose;
		m_OnDecide = onDecide;

		gameObject.SetActive( true );
		FindTitleLabel();
		ToggleShowTitleLabel( false );
	}

	/// <summary>
	/// 装備項目一覧のセットアップ
	/// </summary>
	public void SetupPassiveItemList()
	{
		ResetView();
		UpdateView();
	}

	private void ResetView()
	{
		if( null == m_PanelItemList ) {
			return;
		}

		//　装備パネルリストの子供を破棄する
		foreach( Transform trans in m_PanelItemList.transform ) {
			if( trans != null )
			{
				GameObject.Destroy( trans.gameObject );
			}
		}
	}

	private void UpdateView()
	{
		// With no info or an empty list, the title, rows and counter are left untouched and the
		// title stays hidden.
		if (m_PassiveItemInfo != null && m_PassiveItemInfo.itemList.Count >= 1)
		{
			UpdateTitle();
			SetProductList();
			UpdateCounter();
		}

		// The front collider is released in either case, so touches work again.
		Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
	}
	
	private void SetProductList()
	{
		m_itemList = new List<UI_PassiveItemListItem>();
		
		// Sorting a copy leaves the model's own list order unchanged.
		List<LocationModel.PassiveItemModel> copyList = new List<LocationModel.PassiveItemModel>();
		copyList.AddRange(m_PassiveItemInfo.itemList);
		
		// 取得済みとIDで並び変える。
		copyList.Sort((LocationModel.PassiveItemModel a, LocationModel.PassiveItemModel b) => {
			// A larger acquired value comes first, and ties go by ascending id: (1,id5), (0,id2),
			// (1,id3) sort to (1,id3), (1,id5), (0,id2).
			int sortValue = b.acquired - a.acquired;
			if (sortValue == 0)
			{
				sortValue = a.id - b.id;
			}
			return sortValue;
		});
		
		// 作成と設置
		for (int i = 0; i < copyList.Count; ++i)
		{
			LocationModel.PassiveItemModel itemModel = copyList[i];
			UI_PassiveItemListItem itemObj = UI_Util.CreateUI<UI_PassiveItemListItem>(m_PanelItemList.transform);
			itemObj.Open(itemModel, OnSelectItem);
			m_itemList.Add(itemObj);
		}
		
		// 配置
		Vector3 position = Vector3.zero;
		for (int i = 0; i < m_itemList.Count; ++i)
		{
			UI_PassiveItemListItem itemObj = m_itemList[i];
			itemObj.CashedTransform.localPosition = position;
			// Each row goes below the previous one with a 10-unit gap; rows 40 high land at y 0,
			// -50 and -100.
			position.y -= itemObj.GetHeight() + 10;
		}
		// Reset after positioning so the scroll view fits the new content.
		m_scrollView.ResetPosition();
		
		//
		// オプションの初期化
		//
		UI_PassiveItemListItem selectedItem = GetSelectedItem();
		if( null != selectedItem ) {
			m_optionComponent.OnSelectItem( selectedItem );
			defaultSelectedItem = selectedItem;
		}
	}
	
	private void UpdateCounter()
	{
		int allCount = m_PassiveItemInfo.itemList.Count;
		int getCount = 0;
		
		for (int i = 0; i < allCount; ++i)
		{
			LocationModel.PassiveItemModel itemModel = m_PassiveItemInfo.itemList[i];
			if (itemModel.IsAcquired())
			{
				getCount++;
			}
		}
		// For example, 3 acquired out of 7 items shows "3 / 7".
		m_CounterNumLabel.text = getCount + " / " + allCount;
	}
	
	private UI_PassiveItemListItem GetSelectedItem()
	{
		for (int i = 0; i < m_itemList.Count; ++i)
		{
			if (m_itemList[i].IsSelected())
			{
				return m_itemList[i];
			}
		}
		return null;
	}
	
	private void RequestSelect(LocationModel.PassiveItemInfo info, LocationModel.PassiveItemModel itemModel, Action<List<LocationModel.PassiveItemModel>> callback)
	{
		// 通信開始
		Singleton<UIManager>.I.CommonUI.FrontalCollider = true;
		PassiveItemSetModel.SendParam sendParam = new PassiveItemSetModel.SendParam();
		sendParam.id = info.id;
		// A null model sends itemId 0.
		sendParam.itemId = itemModel == null ? 0 : itemModel.id;
		Singleton<NetworkManager>.I.Request<PassiveItemSetModel.SendParam, PassiveItemSetModel>(PassiveItemSetModel.URL, sendParam, ret =>
		{
			// Released before branching so the error dialog can be touched.
			Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
			
			switch (ret.Error)
			{
			case App.Network.Error.None:
				callback(ret.result.itemList);
				break;
			default:
				Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, ret.Error, s =>
				{
					if (s == Dialog.Result.Yes)
					{
						// Yes retries with the same info, model and callback.
						RequestSelect(info, itemModel, callback);
					}
					else
					{
						SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
						// No moves to the fatal scene and destroys this list.
						Destroy(this.gameObject);
					}
				});
				break;
			}
		});
	}
	
	private void OnSelectItem( UI_PassiveItemListItem item ) 
	{	
		// The clicked row is marked first and all others are cleared, leaving exactly one
		// selected.
		item.UpdateSelectedStatus( true );

		for( int i = 0 ; i < m_itemList.Count ; i++ ) {
			if( m_itemList[i] != item ) {
				m_itemList[i].UpdateSelectedStatus( false );	
			}
		}

		// The option component is told last, after the selection states are settled.
		m_optionComponent.OnSelectItem( item );
	}

	public void Select( UI_PassiveItemListItem item )
	{
		// Null is ignored here, whereas Deselect clears every row.
		if( null == item ) {
			return;
		}

		OnSelectItem( item );
	}

	public void Deselect()
	{
		for( int i = 0 ; i < m_itemList.Count ; i++ ) {
			m_itemList[i].UpdateSelectedStatus( false );
		}

		m_optionComponent.OnDeselectItem();
	}
	
	public void Decide()
	{
		// Without a decide callback nothing is sent.
		if (m_OnDecide == null) { return; }

		UI_PassiveItemListItem selectedItem = GetSelectedItem();
		LocationModel.PassiveItemModel model = null;
		
		if (selectedItem != null)
		{
			model = selectedItem.itemModel;
		}


		RequestSelect(m_PassiveItemInfo, model, (List<LocationModel.PassiveItemModel> newItemList) => {
			m_optionComponent.OnClose();

			// Ids are compared, with -1 for no selection on either side, so an unchanged choice
			// (including none to none) skips the message dialog.
			int oldI = defaultSelectedItem != null ? defaultSelectedItem.itemModel.id : -1;
			int newI = model != null ? model.id : -1;

			if( oldI == newI ) {
				m_OnDecide(newItemList);
				return;
			}

			string text = string.Empty;
			if( null != model ) {
				// The message is formatted with the location's name.
				text = string.Format( Singleton<MessageManager>.I.GetMessage(Message.Common_msg.PASSIVE_ITEM_SELECTED) , m_PassiveItemInfo.name );
				
			}
			else {
				text = string.Format( Singleton<MessageManager>.I.GetMessage(Message.Common_msg.PASSIVE_ITEM_DESELECTED) , m_PassiveItemInfo.name );
			}
			
			Singleton<UIManager>.I.CommonUI.OpenDialog( Dialog.Type.OK, 
			                                           text,
			                                           (r) => { m_OnDecide(newItemList); } );
		});
	}

	public void Close()
	{
		// Without a close callback, even the option component's OnClose is skipped.
		if(m_OnClose == null) { return; }
		
		m_optionComponent.OnClose();
		m_OnClose();
	}

	private void OnDestroy()
	{	
		for( int i = 0 ; i < m_itemList.Count() ; i++ ) {
			Destroy( m_itemList[ i ] );
			m_itemList[ i ] = null;
		}
		m_itemList.Clear();

		Destroy( defaultSelectedItem );
		defaultSelectedItem = null;
	}

	private void ToggleShowTitleLabel( bool isShow )
	{
		// パッシブアイテムのタイトルを示す「装備」ラベル
		// 初期は、非表示 → パッシブアイテムのロードが完了したときに（楽曲一覧なら名前）
		// 表示すれば見た目はかっこよくなる🐈
		if( null != m_TitleLabel ) {
			m_TitleLabel.gameObject.SetActive( isShow );
		}
	}

	private void UpdateTitle()
	{
		// ローディングからデータが入ったモデルに差し替わったら表示する
		if (m_PassiveItemInfo != null && !string.Empty.Equals(m_PassiveItemInfo.name)) {
			m_TitleLabel.text = m_PassiveItemInfo.name;
		}
		ToggleShowTitleLabel( true );
	}

	private void FindTitleLabel()
	{
		//　labelという確証がないので……
		ReplaceMessage[] messages = GetComponentsInChildren<ReplaceMessage>();

		foreach( var m in messages ) {
			if( "Label Title".Equals( m.gameObject.name ) ) {
				m_TitleLabel = m.GetComponent<UILabel>();
				break;
			}
		}
	}
	
	//============================================================================
	// event
	//============================================================================

	public void OnButton(GameObject buttonObj)
	{
		switch (buttonObj.name)
		{
			// Only the option toggle is handled; other names are ignored.
			case "Toggle Option":
				m_optionComponent.OnToggleOption();
				break;
		default:
				break;
		}
	}

	public static void Show( LocationModel.PassiveItemInfo param, Action<List<LocationModel.PassiveItemModel>> OnChangeButton )
	{
		UI_PassiveItemList passiveItemListParam = Singleton<OutGameManager>.I.Menu.OpenUI<UI_PassiveItemList>(  "UI/Prefabs/UI_PassiveItemList" );
	
		// If OpenUI returns null, nothing opens and neither callback will ever run.
		if( null == passiveItemListParam ) {
			return;
		}
	
		passiveItemListParam.Open( param,
		                          () =>
		                             {															
		                             // Both callbacks destroy the dialog and null the captured
		                             // local, so a later call does nothing.
		                             if (passiveItemListParam != null)
		                             {
		                             	GameObject.Destroy(passiveItemListParam.gameObject);
		                             	passiveItemListParam = null;
		                             }
		                     	},
		                     	(List<LocationModel.PassiveItemModel> itemList) =>
		                    	{
		                    		// The caller is told of the new list before the dialog is
		                    		// destroyed.
		                    		OnChangeButton.Invoke(itemList);
		                    		if (passiveItemListParam != null)
		                    		{
		                    			GameObject.Destroy(passiveItemListParam.gameObject);
		                    			passiveItemListParam = null;
		                    		}
		                    	});
	}
	
}
