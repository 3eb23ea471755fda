public partial class UI_Inn : UIController
{
	/// <summary>
	/// 武器の強化/進化ステート共通の基底
	/// </summary>
	public abstract class State_EvolEnhance : State_Base
	{
		/// <summary>
		/// 武器の成長時のレベルアップ情報を取得する（失敗時は false, null）
		/// </summary>
		protected void PullWeaponCompoData(WeaponModel.Param weapon, System.Action<bool, DeckGetCompoWeaponDataListModel.Param> onComplete)
		{
			DeckGetCompoWeaponDataListSendParam sendParam = new DeckGetCompoWeaponDataListSendParam();
			sendParam.wId = weapon.wId;

			// The front collider blocks input during the request and is lowered in the callback
			// whether the request succeeded or failed.
			Singleton<UIManager>.I.CommonUI.FrontalCollider = true;
			Singleton<NetworkManager>.I.Request<DeckGetCompoWeaponDataListSendParam, DeckGetCompoWeaponDataListModel>(DeckGetCompoWeaponDataListModel.URL, sendParam, (DeckGetCompoWeaponDataListModel ret) =>
			{
				Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
				// On any error the caller receives false and a null result rather than a partial
				// one.
				bool success = ret.Error == App.Network.Error.Null;
				onComplete.Invoke(success, success ? ret.result : null);
			});
		}
	}
}
