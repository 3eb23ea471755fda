/*
 * Runs the weapon and accessory warehouse screen as a state of UI_Inn. Open shows the storage
 * area, requests storage info and only then runs OpenSelectWeapon, which wires callbacks on two
 * lists sharing the screen: a weapon list and an accessory list, with the callbacks keeping one
 * shown at a time. Closing a list with a selection asks for confirmation and sends a move request
 * from the list's StorageNo to its TargetStorageNo. Closing with nothing selected returns to
 * WeaponTop. The switch callbacks move between the two lists, or flip both lists' storage and
 * rebuild the current one.
 */
using UnityEngine;
using App;
using System.Collections.Generic;
using System.Linq;

public partial class UI_Inn : UIController
{
    public partial class State_WeaponStorage : State_Base
    {
        public override void Open()
        {
            Singleton<OutGameManager>.I.Menu.CloseTopMenu();
            Singleton<OutGameManager>.I.Menu.OpenBottomMenu();

            owner.m_PlaceInn.SetActive(false);
            owner.m_PlaceWeapon.SetActive(true);
            owner.m_PlaceWeaponStorage.SetActive(true);

            // Uses the same shop entry animation as the customize state.
            owner.m_WeaponShop.Play( UI_WeaponShop.Anim.Evolution_In );

            // OpenSelectWeapon runs only after the storage info request calls back.
            RequestStorageInfo(() => 
                {
                    OpenSelectWeapon();
                }
            );

            //イベントハンドリングを登録
            Singleton<OutGameManager>.I.m_OnChangeScene = (oncomplete) =>
            {
				// The scene-change callback goes to whichever list is active, with the weapon list
				// checked first. If neither is active, the change proceeds at once.
				if(owner.m_WeaponStorageList.isActiveAndEnabled){
					owner.m_WeaponStorageList.menuButtonWeaponUpdate(oncomplete);
				}else if(owner.m_AccessoryStorageList.isActiveAndEnabled){
					owner.m_AccessoryStorageList.menuButtonAccessoryUpdate(oncomplete);
				}else{
					oncomplete();
				}
                
            };
        }

		/// <summary>
		/// Flips both lists together so they move to the other storage in step.
		/// </summary>
		private void SwitchStorage(){
			owner.m_WeaponStorageList.SwitchStorage();
			owner.m_AccessoryStorageList.SwitchStorage();
		}


        // 武器選択
        private void OpenSelectWeapon()
        {
            // Collects every deck unit whose uwId is not "0" as the equipment list for the weapon
            // list.
            List<UnitModel.Param> equipments = new List<UnitModel.Param>();
            Singleton<GlobalDataManager>.I.m_Player.decks.ForEach((deck) => {
                var q1 = deck.units.Where(u => u.uwId != "0");
                equipments.AddRange(q1);
            });

            owner.m_WeaponStorageList.gameObject.SetActive( true );
            owner.m_WeaponStorageList.UpdateMoney( 0 );
            // The list opens with its own StockWeapons, which depend on the storage it currently
            // shows.
            owner.m_WeaponStorageList.Open(owner.m_WeaponStorageList.StockWeapons, Vector3.zero, equipments, null );

            // Unequipping goes through owner.SetDefaultWeaponInnCharacter, which puts on a default
            // weapon.
            owner.m_WeaponStorageList.m_OnWeaponUnEquip = (weapon, unit)=>
            {
                // 外すときだけ特別にデフォルト装備をつける
                owner.SetDefaultWeaponInnCharacter(weapon, unit);
            };


            // 武器クリック時コールバック
            owner.m_WeaponStorageList.m_OnClose = (_weapon) => {
                
                // 未選択時
                var selectWeapons = owner.m_WeaponStorageList.m_SelectWeapons;
                // A null or empty selection leaves the screen and returns to WeaponTop.
                if(selectWeapons == null || selectWeapons.Count == 0){
                    owner.m_StateContext.ChangeState(State.WeaponTop);
                }else{
                    
                    string msg = string.Empty;

                    // With one weapon the message includes its name, and with several it includes
                    // the count. IsStorage picks the release or set key, and each "<BR>" becomes a
                    // newline.
                    if(selectWeapons.Count == 1){
                        var weapon = selectWeapons[0];
                        
                        msg = string.Format(
                            Singleton<MessageManager>.I.GetMessage(owner.m_WeaponStorageList.IsStorage () ? Message.Common_msg.WEAPON_RELEASE_STORAGE : Message.Common_msg.WEAPON_SET_STORAGE),
                            weapon.name
                        ).Replace("<BR>",System.Environment.NewLine);
                        
                        
                    }else {
                        msg = string.Format(
                            Singleton<MessageManager>.I.GetMessage(owner.m_WeaponStorageList.IsStorage () ? Message.Common_msg.WEAPON_RELEASE_STORAGE_BULK : Message.Common_msg.WEAPON_SET_STORAGE_BULK),
                            selectWeapons.Count
                            ).Replace("<BR>",System.Environment.NewLine);
                    }
                    
					Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, msg, (sel) =>{
						// No reopens the list with the same stock and saved m_Equipments, so the
						// screen stays up.
						if (sel == Dialog.Result.No) {
							owner.m_WeaponStorageList.Open(owner.m_WeaponStorageList.StockWeapons, Vector3.zero, owner.m_WeaponStorageList.m_Equipments);
						}else{
                            //倉庫に移動するAPI呼び出し
                            WarehouseMoveWeaponSendParam sendParam = new WarehouseMoveWeaponSendParam();
                            // The move goes from the list's current StorageNo to its
                            // TargetStorageNo for all selected weapons.
                            sendParam.SetupParam(owner.m_WeaponStorageList.StorageNo,owner.m_WeaponStorageList.TargetStorageNo,selectWeapons);
                            this.RequestMoveWeapons(sendParam,selectWeapons);
                        }
					});
                   
                }


            };

            // アクセサリスイッチ
            owner.m_WeaponStorageList.m_OnSwitchAccessory = () =>
            {
                // Shows and rebuilds the accessory list with Setup, Resume and ReOpen, then hides
                // the weapon list.
                owner.m_AccessoryStorageList.gameObject.SetActive( true );
                owner.m_AccessoryStorageList.Setup();
                owner.m_AccessoryStorageList.Resume();
                owner.m_AccessoryStorageList.ReOpen();
                owner.m_WeaponStorageList.gameObject.SetActive( false );
            };


            // ストレージスイッチ
            owner.m_WeaponStorageList.m_OnSwitchStorage = () =>
            {
                // Flips both storages, hides the accessory list, tears down and reshows the weapon
                // list, then calls OpenSelectWeapon again, which reassigns every callback here.
                SwitchStorage();

                //リストとPlayerをstockに差し替え
                owner.m_AccessoryStorageList.gameObject.SetActive(false);
                owner.m_WeaponStorageList.OnDestroy();
                owner.m_WeaponStorageList.gameObject.SetActive(true);
                OpenSelectWeapon();
            };


            // 武器更新時のコールバック
            owner.m_WeaponStorageList.m_OnUpdateWeapon = (weapon) =>
            {
            };


            // アクセサリー
            owner.m_AccessoryStorageList.gameObject.SetActive(false);
            // The accessory list starts hidden but is set up now, so its callbacks below act on a
            // prepared list.
            owner.m_AccessoryStorageList.Setup();


            // 閉じられた時のコールバック
            owner.m_AccessoryStorageList.m_OnClose = (_accessory) =>
            {
                // Accessory selection comes from GetSelectedList; null or empty returns to
                // WeaponTop.
                var selectAccessories = owner.m_AccessoryStorageList.GetSelectedList();

                if (selectAccessories == null || selectAccessories.Count == 0)
                {
                    owner.m_StateContext.ChangeState(State.WeaponTop);
                }
                else
                {
                    string msg = string.Empty;
                    if(selectAccessories.Count == 1)
                    {
                        var accessory = selectAccessories[0];

                        // The release or set key is chosen from the weapon list's IsStorage, not
                        // the accessory list's.
                        msg = string.Format(
                                   Singleton<MessageManager>.I.GetMessage(owner.m_WeaponStorageList.IsStorage () ? Message.Common_msg.ACCESSORY_RELEASE_STORAGE : Message.Common_msg.ACCESSORY_SET_STORAGE),
                                   accessory.name
                               ).Replace("<BR>",System.Environment.NewLine);
                    }else{
                        msg = string.Format(
                            Singleton<MessageManager>.I.GetMessage(owner.m_WeaponStorageList.IsStorage () ? Message.Common_msg.ACCESSORY_RELEASE_STORAGE_BULK : Message.Common_msg.ACCESSORY_SET_STORAGE_BULK),
                            selectAccessories.Count
                        ).Replace("<BR>",System.Environment.NewLine);
                    }
                
                    Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, msg, (sel) =>{
                        if (sel == Dialog.Result.No) {
                            // No reopens the accessory list and keeps it shown.
                            owner.m_AccessoryStorageList.ReOpen();
                        }else{
                            //倉庫に移動するAPI呼び出し
                            WarehouseMoveAccessorySendParam sendParam = new WarehouseMoveAccessorySendParam();
                            // Moves all selected accessories from the accessory list's StorageNo
                            // to its TargetStorageNo.
                            sendParam.SetupParam(owner.m_AccessoryStorageList.StorageNo,owner.m_AccessoryStorageList.TargetStorageNo,selectAccessories);
                            this.RequestMoveAccessories(sendParam,selectAccessories);
                        }
                    });

                }
            };
            
            // 武器スイッチ
            owner.m_AccessoryStorageList.m_OnSwitchWeapon = () =>
            {
                // Returns to the weapon list and reopens it with its stock and saved m_Equipments.
                owner.m_AccessoryStorageList.gameObject.SetActive( false );
                owner.m_WeaponStorageList.gameObject.SetActive( true );
                owner.m_WeaponStorageList.Open(owner.m_WeaponStorageList.StockWeapons, Vector3.zero, owner.m_WeaponStorageList.m_Equipments );
            };


            // ストレージスイッチ
            owner.m_AccessoryStorageList.m_OnSwitchStorage = () =>
            {
                // After flipping both storages, the accessory list stays visible and is rebuilt,
                // and the weapon list is hidden.
                SwitchStorage();

                //リストとPlayerをstockに差し替え
                owner.m_AccessoryStorageList.gameObject.SetActive( true );
                owner.m_AccessoryStorageList.Setup();
                owner.m_AccessoryStorageList.Resume();
                owner.m_AccessoryStorageList.ReOpen();

                owner.m_WeaponStorageList.gameObject.SetActive( false );    
            };


            // アクセサリー更新時のコールバック
            owner.m_AccessoryStorageList.m_OnUpdateAccessory = (accessory) =>
            {
            };


            // アクセサリスイッチで開かれた?
            if (owner.m_AccessoryStorageList.isChangedAccessoryMode)
            {
                // When the accessory list is flagged, the flag is cleared and the weapon list's
                // accessory switch is called, so the screen opens on accessories.
                owner.m_AccessoryStorageList.isChangedAccessoryMode = false;
                owner.m_WeaponStorageList.m_OnSwitchAccessory();
            }
        }
    }
}
