/*
 * Sends warehouse moves of weapons or accessories to the server and applies the answer to the
 * player data. Each request raises the common frontal collider and, on an error, offers a Yes/No
 * dialog that either resends the same parameters or leaves for the Fatal scene. On success, the
 * direction reported by the matching storage list decides which returned list becomes the stock
 * and which becomes the storage. Decks are then refreshed and an OK dialog reports how many were
 * moved. Closing the state clears and hides both storage lists.
 */
using System.Collections.Generic;

public partial class UI_Inn
{
	public partial class State_WeaponStorage : State_Base
	{
		/// <summary>
		/// 武器移動
		/// </summary>
		private void RequestMoveWeapons(
			WarehouseMoveWeaponSendParam sendParam,
			List<WeaponModel.Param> weapons
		)
		{
			// Raised before the request and lowered only on success or just before the Fatal
			// scene; a Yes retry re-enters this method and raises it again.
			Singleton<UIManager>.I.CommonUI.FrontalCollider = true;

			Singleton<NetworkManager>.I.Request<WarehouseMoveWeaponSendParam, WarehouseMoveWeaponModel>(
				WarehouseMoveWeaponModel.URL,
				sendParam,
				delegate (WarehouseMoveWeaponModel ret)
				{
					if (ret.Error != App.Network.Error.None)
					{
						Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, ret.Error,
							delegate (Dialog.Result s)
							{
								if (s == Dialog.Result.Yes)
								{
									RequestMoveWeapons(sendParam, weapons);
								}
								else
								{
									Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
									SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
								}
							}
						);

						return;
					}

					Singleton<UIManager>.I.CommonUI.FrontalCollider = false;

					// The move direction is read from the list's mode when the answer arrives, and
					// it picks how the two returned lists map onto stock and storage.
					bool isStorage = owner.m_WeaponStorageList.IsStorage();

					Singleton<OutGameManager>.I.Menu.RefreshTopMenu();
					if (isStorage)
					{ // 預かり所に保管
						Singleton<GlobalDataManager>.I.m_Player.stockWeapons = ret.result.toWarehouse.weaponList;
						Singleton<GlobalDataManager>.I.m_Player.storageWeapons = ret.result.fromWarehouse.weaponList;
					}
					else
					{ // プレイヤーの所持武器に保管
						Singleton<GlobalDataManager>.I.m_Player.stockWeapons = ret.result.fromWarehouse.weaponList;
						Singleton<GlobalDataManager>.I.m_Player.storageWeapons = ret.result.toWarehouse.weaponList;
					}

					Singleton<GlobalDataManager>.I.m_Player.RefreshDecks();

					owner.m_WeaponStorageList.OnDestroy();

					// The moved count is formatted into the store or withdraw message and each
					// <BR> becomes a newline, so moving 3 weapons fills the template with 3.
					string closeMessage = string.Format(Singleton<MessageManager>.I.GetMessage(isStorage ? Message.Common_msg.Msg_Inn_Wh_Item_Store : Message.Common_msg.Msg_Inn_Wh_Item_Withdraw), weapons.Count).Replace("<BR>", System.Environment.NewLine);

					// 成功ダイアログを表示
					Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, closeMessage,
						(_s) =>
						{
							// After OK the weapon selection is reopened; the storage list has
							// already been torn down through OnDestroy.
							OpenSelectWeapon();
						},
						false
					);
					return;
				},
				string.Empty
			);
		}

		void RequestMoveAccessories(
			WarehouseMoveAccessorySendParam sendParam,
			List<AccessoryModel.Param> accessories
		)
		{
			Singleton<UIManager>.I.CommonUI.FrontalCollider = true;

			Singleton<NetworkManager>.I.Request<WarehouseMoveAccessorySendParam, WarehouseMoveAccessoryModel>(
				WarehouseMoveAccessoryModel.URL,
				sendParam,
				delegate (WarehouseMoveAccessoryModel ret)
				{
					if (ret.Error != App.Network.Error.None)
					{
						Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, ret.Error,
							delegate (Dialog.Result s)
							{
								if (s == Dialog.Result.Yes)
								{
									RequestMoveAccessories(sendParam, accessories);
								}
								else
								{
									Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
									SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
								}
							}
						);

						return;
					}

					Singleton<UIManager>.I.CommonUI.FrontalCollider = false;

					// As with weapons, the accessory list's mode at response time chooses between
					// the store and withdraw mapping.
					bool isStorage = owner.m_AccessoryStorageList.IsStorage();

					Singleton<OutGameManager>.I.Menu.RefreshTopMenu();

					if (isStorage)
					{ // 預かり所に保管
						Singleton<GlobalDataManager>.I.m_Player.stockAccessories = ret.result.toWarehouse.accessoryList;
						Singleton<GlobalDataManager>.I.m_Player.storageAccessories = ret.result.fromWarehouse.accessoryList;
					}
					else
					{ // プレイヤーの所持アクセサリーに保管
						Singleton<GlobalDataManager>.I.m_Player.stockAccessories = ret.result.fromWarehouse.accessoryList;
						Singleton<GlobalDataManager>.I.m_Player.storageAccessories = ret.result.toWarehouse.accessoryList;
					}

					Singleton<GlobalDataManager>.I.m_Player.RefreshDecks();

					string closeMessage = string.Format(Singleton<MessageManager>.I.GetMessage(isStorage ? Message.Common_msg.Msg_Inn_Wh_Accessory_Store : Message.Common_msg.Msg_Inn_Wh_Accessory_Withdraw), accessories.Count).Replace("<BR>", System.Environment.NewLine);
					// 成功ダイアログを表示
					Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, closeMessage,
						(_s) =>
						{
							// The changed-mode flag is set before Setup, Resume and ReOpen run in
							// that order, rebuilding the accessory list in place instead of
							// reopening selection as the weapon path does.
							owner.m_AccessoryStorageList.isChangedAccessoryMode = true;
							owner.m_AccessoryStorageList.Setup();
							owner.m_AccessoryStorageList.Resume();
							owner.m_AccessoryStorageList.ReOpen();
						},
						false
					);
					return;
				},
				string.Empty
			);
		}

		public override void Close(UI_Inn.State nextState, System.Action onComplete)
		{
			// Both lists are cleared and hidden, whichever one was in use, before the base close
			// runs.
			owner.m_WeaponStorageList.ClearList();
			owner.m_WeaponStorageList.gameObject.SetActive(false);
			owner.m_AccessoryStorageList.ClearList();
			owner.m_AccessoryStorageList.gameObject.SetActive(false);

			base.Close(nextState, onComplete);
		}
	}
}
