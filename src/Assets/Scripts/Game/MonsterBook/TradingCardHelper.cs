/// <summary>
/// Wraps the two trading-card server requests, a list page and one card's detail, in one pattern.
/// It raises the common UI's FrontalCollider, sends through NetworkManager, lowers it when the
/// reply arrives and passes a successful result to the caller. On an error a Yes/No dialog shows
/// it: Yes resends the same request with the same arguments and callback, and any other answer
/// moves to the fatal out-game scene.
/// </summary>
public static class TradingCardHelper {

	//================================================================================
	// Network
	public static class Network {
		public static void TradingCardList(int page, System.Action<TradingCardListModel> onComplete) {
			Singleton<UIManager>.I.CommonUI.FrontalCollider = true;

			var param = new TradingCardListModel.SendParam();
			param.page = page;
			// Sort type and direction are read from the saved common settings at call time, so a
			// sort saved there before calling applies to the page fetched.
			param.sortType = (int)Singleton<GlobalDataManager>.I.m_CommonSaveData.sort_v2.tradingCardAlbumType;
			param.sortDesc = (int)Singleton<GlobalDataManager>.I.m_CommonSaveData.sort_v2.tradingCardAlbumOrder;
			Singleton<NetworkManager>.I.Request<TradingCardListModel.SendParam, TradingCardListModel>(TradingCardListModel.URL, param, (result) => {
				Singleton<UIManager>.I.CommonUI.FrontalCollider = false;

				if (result.Error == App.Network.Error.None) {
					Util.SafeInvoke(onComplete, result);
				} else {
					Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, result.Error, sel => {
						if(sel == Dialog.Result.Yes) {
							TradingCardList(page, onComplete);
						}
						else {
							SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
						}
					});
				}
			});
		}
		
		public static void TradingCardDetail(TradingCardListModel.TradingCardInfo info, System.Action<TradingCardDetailModel> onComplete) {
			Singleton<UIManager>.I.CommonUI.FrontalCollider = true;

			var param = new TradingCardDetailModel.SendParam();
			// Only the card's id is sent, but the whole info is kept because a retry passes it to
			// this method again.
			param.tradingCardId = info.id;
			Singleton<NetworkManager>.I.Request<TradingCardDetailModel.SendParam, TradingCardDetailModel>(TradingCardDetailModel.URL, param, (result) => {
				Singleton<UIManager>.I.CommonUI.FrontalCollider = false;

				if (result.Error == App.Network.Error.None) {
					Util.SafeInvoke(onComplete, result);
				} else {
					Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, result.Error, sel => {
						if(sel == Dialog.Result.Yes) {
							TradingCardDetail( info, onComplete);
						}
						else {
							SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
						}
					});
				}
			});
		}
	}
}
