/*
 * Shows the list of limited trade shops fetched from the server. Open clears old rows and sends
 * the request. On success every shop image is preloaded, and only then is one row built per shop,
 * or the empty label shown. The frontal collider blocks input from the request until the rows
 * exist. Picking a row clears the list and passes control to the trade shop menu, where one
 * callback closes this screen and the other requests the list again.
 */
using UnityEngine;

/// <summary>
/// 限定交易所
/// </summary>
public class UI_TradeShopEventList : MonoBehaviour {

	[SerializeField] private Transform m_ListRoot;
	[SerializeField] private UIGrid m_ListGrid;
	[SerializeField] private GameObject m_LabelNoTradeShop;

	private System.Action m_OnComplete;

	public void Open(System.Action onComplete = null){
		m_OnComplete = onComplete;
		InitList();
		RequestTradeEventList();
	}

	#region initList
	private void InitList(){
		// GetComponentsInChildren with true returns the root itself and inactive children, so the
		// root is skipped and every descendant row is destroyed.
		foreach(var trans in m_ListRoot.GetComponentsInChildren<Transform>(true))
			if(trans != m_ListRoot)
				Destroy(trans.gameObject);
		m_LabelNoTradeShop.gameObject.SetActive(false);
	}
	#endregion

	#region api

	private void RequestTradeEventList(){
		Singleton<UIManager>.I.CommonUI.FrontalCollider = true;
		Singleton<NetworkManager>.I.Request<TradeShopEventListModel>(TradeShopEventListModel.URL, ret => {
			// On error the collider is lowered first so the dialog can take taps; Yes repeats the
			// whole request, and No moves to the fatal out-game scene.
			if (ret.Error != App.Network.Error.None){
				Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
				Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, ret.Error, ans => {
					if(ans == Dialog.Result.Yes){
						RequestTradeEventList();
					}else{
						SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
					}
				});
				return;
			}
			Load(ret.result);
		}, string.Empty);
	}
	#endregion 

	private void Load(TradeShopEventListModel.Param param){
		var files = new System.Collections.Generic.List<string>();

		for (int i = 0; i < param.tradeShopList.Count; i++) {
			var shopInfo = param.tradeShopList[i];
			files.Add(shopInfo.GetImgPath());
		}
		// Rows are built only in this callback, after all image requests finish, so each row's
		// Load of the same path runs after loading.
		Singleton<ResourceManager>.I.LoadAsyncRequest(files, this, delegate(AssetsModel asset) {
			CreateEventList(param);
			Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
		});
	}

	private void CreateEventList(TradeShopEventListModel.Param param){
		if(param == null || param.tradeShopList.Count == 0)
			m_LabelNoTradeShop.gameObject.SetActive(true);
		else{
			var prefab = Resources.Load("UI/Prefabs/UI_TradeShopEventListItem");
			for (int i = 0; i < param.tradeShopList.Count; i++) {
				var info = param.tradeShopList[i];
				var go = Instantiate(prefab) as GameObject;
				go.transform.SetParent(m_ListRoot);
				go.transform.localScale = Vector3.one;
				go.transform.localPosition = Vector3.zero;
				go.transform.localRotation = Quaternion.identity;
				var item = go.GetComponent<UI_TradeShopEventListItem>();
				item.Open(info, () =>{
					// 次の画面中にこの画面を戻られると困るのでListItemのInitListを明示的に呼んでおく
					InitList();
					Singleton<OutGameManager>.I.Menu.OpenTradeShop(this, info,
					                                    () =>{
						Close();
					}, () => {
						RequestTradeEventList();
					});
				});
			}
			m_ListGrid.Reposition();
		}
	}

	#region button_callback
	public void OnButton(GameObject buttonObj){
		switch(buttonObj.name){
		case "Button Close":
			Close();
			break;
		}
	}
	#endregion

	public void Close(){
		Singleton<ResourceManager>.I.Unload(this);
		
		if(m_OnComplete != null)
			m_OnComplete();
	}

}
