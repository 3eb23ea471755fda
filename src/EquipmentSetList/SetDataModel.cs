/*
 * Holds one equipment set: slot number, name, weapon, accessories and ex-board slots. It can be
 * built from a unit's current gear, from a saved set resolved against stock lists, or as a copy of
 * a saved set trimmed to what a unit can equip. The setters replace whole data objects by
 * reference. Renaming either goes to the server or stays local, and both paths end by raising
 * FINISH_EDIT_NAME, which SetListView answers by closing every page's name editor.
 * CreateAssetPathList gathers the images a set needs.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Network = App.Network;

namespace EquipmentSet {
	public class SetDataModel : ObservableModelBase<SetDataModel> {
		public bool isExBoardReleased;

		private int m_slotNo;
		private string m_name;
		private WeaponData m_weapon;
		private AccessorySetData m_accessorySet;
		private ExBoardSetData m_exBoardSet;

		public int SlotNo {
			get { return m_slotNo; }
		}

		public string Name {
			get { return m_name; }
		}

		public WeaponData Weapon {
			get { return m_weapon; }
		}

		public AccessorySetData AccessorySet {
			get { return m_accessorySet; }
		}

		public ExBoardSetData ExBoardSet {
			get { return m_exBoardSet; }
		}

		/// <summary>
		/// Slot counts come from config, not from the unit. Example: with accessoryNum 3 and the
		/// card's accessoryMaxNum 2, slots 0 and 1 are open and slot 2 is closed. Slots past the
		/// unit's own accessory list get an empty Param, and the slot number is left unset.
		/// </summary>
		public static SetDataModel Create( UnitModel.Param unit, ConfigModel config ) {
			var model = new SetDataModel();
			model.SetName( string.Format( Singleton<MessageManager>.I.GetMessage( Message.Common_msg.EQUIPMENT_SET_NAME_FORMAT ), unit.Card.talkEventName ) );

			var weaponData = new WeaponData();
			weaponData.weapon = unit.Weapon;
			model.SetWeapon( weaponData );

			var accessorySet = new AccessorySetData();
			accessorySet.accessories = new AccessoryData[config.accessoryNum];
			for ( int i = 0; i < config.accessoryNum; ++i ) {
				var accessoryData = new AccessoryData();
				accessoryData.accessory = Util.Within( unit.Accessories, i ) ? unit.Accessories[i] : new AccessoryModel.Param();
				accessoryData.isOpen = i < unit.Card.accessoryMaxNum;
				accessorySet.accessories[i] = accessoryData;
			}
			model.SetAccessory( accessorySet );

			var exBoardSet = new ExBoardSetData();
			exBoardSet.exBoards = new ExBoardData[config.exBoardSlotNum];
			for ( int i = 0; i < config.exBoardSlotNum; ++i ) {
				// isOrigin is true only when UI_ExBoard.GetSetSlotIndex maps slot i to itself; the
				// board is read from the mapped index, and a missing one becomes an empty Param.
				int setSlotIndex = UI_ExBoard.GetSetSlotIndex( unit.ExBoard, i );
				bool isOrigin = setSlotIndex == i;
				var exBoard = unit.ExBoard.GetExBoard( setSlotIndex );

				var exBoardData = new ExBoardData();
				exBoardData.exBoard = exBoard != null ? exBoard : new ExBoardModel.Param();
				exBoardData.isOpen = unit.Card.GetOpenExBoardSlot( i );
				exBoardData.isOrigin = isOrigin;
				exBoardSet.exBoards[i] = exBoardData;
			}
			model.SetExBoardSet( exBoardSet );

			return model;
		}

		/// <summary>
		/// Resolves saved IDs against stock. A weapon not in stockWeapons falls back to the default
		/// for the saved weapon type, and unknown accessory or ex-board IDs become empty Params.
		/// Every slot here is marked open, and SetupOrigin works out the origins afterwards.
		/// </summary>
		public static SetDataModel Create(	EquipmentSetModel.Param equipmentSet,
											List<WeaponModel.Param> stockWeapons,
											List<AccessoryModel.Param> stockAccessories,
											List<ExBoardModel.Param> stockExBoards ) {
			var model = new SetDataModel();
			model.SetSlotNo( equipmentSet.no );
			model.SetName( equipmentSet.name );

			var weapon = stockWeapons.Find( w => w.uwId == equipmentSet.uwId );
			var weaponData = new WeaponData();
			weaponData.weapon = weapon != null ? weapon : WeaponModel.GetDefaultWeapon( ( Refer.WeaponType )equipmentSet.weaponType );
			model.SetWeapon( weaponData );

			int accessoryNum = Util.Size( equipmentSet.uaIds );
			var accessorySet = new AccessorySetData();
			accessorySet.accessories = new AccessoryData[accessoryNum];
			for ( int i = 0; i < accessoryNum; ++i ) {
				string targetUaId = equipmentSet.uaIds[i];
				var accessory = stockAccessories.Find( acc => acc.uaId == targetUaId );

				var accessoryData = new AccessoryData();
				accessoryData.accessory = accessory != null ? accessory : new AccessoryModel.Param();
				accessoryData.isOpen = true;
				accessorySet.accessories[i] = accessoryData;
			}
			model.SetAccessory( accessorySet );

			int exBoardNum = Util.Size( equipmentSet.ufIds );
			var exBoardSet = new ExBoardSetData();
			exBoardSet.exBoards = new ExBoardData[exBoardNum];
			for ( int i = 0; i < exBoardNum; ++i ) {
				string targetUfId = equipmentSet.ufIds[i];
				var exBoard = stockExBoards.Find( eb => eb.ufId == targetUfId );

				var exBoardData = new ExBoardData();
				exBoardData.exBoard = exBoard != null ? exBoard : new ExBoardModel.Param();
				exBoardData.isOpen = true;
				exBoardSet.exBoards[i] = exBoardData;
			}
			exBoardSet.SetupOrigin();
			model.SetExBoardSet( exBoardSet );

			return model;
		}

		// 現在のユニットで装備可能な内容に調整したセットを作る
		public static SetDataModel CreateEquippableSetData( UnitModel.Param unit, ConfigModel config, SetDataModel src ) {
			// Starts from the unit's own layout, so open flags and slot counts follow the unit,
			// then copies src's contents into it; src's arrays must be at least as long as the
			// config counts.
			var model = Create( unit, config );
			model.SetName( src.Name );
			model.SetSlotNo( src.SlotNo );

			// Example: advancedJobInfo.level 2 and a weapon needing level 3 gives the default
			// weapon of that weapon type.
			if ( unit.Card.advancedJobInfo.level >= src.Weapon.weapon.advancedJobLevel ) {
				model.Weapon.weapon = src.Weapon.weapon;
			}
			else {
				model.Weapon.weapon = WeaponModel.GetDefaultWeapon( src.Weapon.weapon.WeaponType );
			}

			int accessoryNum = Util.Size( model.AccessorySet.accessories );
			for ( int i = 0; i < accessoryNum; ++i ) {
				var accessoryData = model.AccessorySet.accessories[i];
				accessoryData.accessory = accessoryData.isOpen ? src.AccessorySet.accessories[i].accessory : new AccessoryModel.Param();
			}

			int exBoardNum = Util.Size( model.ExBoardSet.exBoards );
			for ( int i = 0; i < exBoardNum; ++i ) {
				var srcExBoard = src.ExBoardSet.exBoards[i].exBoard;
				var exBoardData = model.ExBoardSet.exBoards[i];
				exBoardData.exBoard = exBoardData.isOpen ? srcExBoard : new ExBoardModel.Param();
				exBoardData.isOrigin = true;

				if ( srcExBoard.ufId == ExBoardModel.Param.INVALID_UNIQUE_ID ) { continue; }

				// A board of Size n needs its n - 1 other slots open too, and each other src slot
				// with the same ufId that is open in the new layout lowers restSize. Example: with
				// Size 2 and the partner slot closed, restSize stays 1 and this slot is emptied.
				// With the partner open, restSize reaches 0 and src's isOrigin is kept.
				int restSize = srcExBoard.Size - 1;
				if ( restSize == 0 ) { continue; }

				for ( int j = 0; j < exBoardNum && restSize > 0; ++j ) {
					if ( j == i ) { continue; }
					if ( src.ExBoardSet.exBoards[j].exBoard.ufId != srcExBoard.ufId ) { continue; }
					if ( model.ExBoardSet.exBoards[j].isOpen ) {
						--restSize;
					}
				}

				if ( restSize > 0 ) {
					exBoardData.exBoard = new ExBoardModel.Param();
				}
				else {
					exBoardData.isOrigin = src.ExBoardSet.exBoards[i].isOrigin;
				}
			}

			return model;
		}

		public SetDataModel Apply( SetDataModel src ) {
			// The setters store references, so after Apply this model and src share the same
			// weapon, accessory and ex-board objects.
			SetSlotNo( src.SlotNo );
			SetName( src.Name );
			SetWeapon( src.Weapon );
			SetAccessory( src.AccessorySet );
			SetExBoardSet( src.ExBoardSet );
			return this;
		}

		public void SetSlotNo( int slotNo ) {
			m_slotNo = slotNo;
		}

		public void SetName( string name ) {
			m_name = name;
		}

		public void SetWeapon( WeaponData weapon ) {
			m_weapon = weapon;
		}

		public void SetAccessory( AccessorySetData accessorySet ) {
			m_accessorySet = accessorySet;
		}

		public void SetExBoardSet( ExBoardSetData exBoardSet ) {
			m_exBoardSet = exBoardSet;
		}

		public void RequestRenameSet( string nextName ) {
			var param = new RenameModel.PostParameter();
			param.name = nextName;
			param.no = SlotNo;
			param.weaponType = ( int )Weapon.weapon.WeaponType;

			// FrontalCollider is raised for the request and lowered in both callbacks. On an error
			// result a dialog shows and the name stays as it was. On success the server's name is
			// stored, observers are notified and FINISH_EDIT_NAME is raised. The second callback
			// switches to the fatal scene.
			Singleton<UIManager>.I.CommonUI.FrontalCollider = true;
			Singleton<NetworkManager>.I.RetriableRequest<RenameModel.PostParameter, RenameModel>(
				"ajax/deck/rename-equipment-set",
				param,
				ret => {
					Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
					if ( ret.Error != Network.Error.None ) {
						Singleton<UIManager>.I.CommonUI.OpenDialog( Dialog.Type.OK, ret.ErrorMsg, null, false );
						return;
					}

					SetName( ret.result.equipmentSet.name );
					Notify();

					var ev = new ModelEvent();
					ev.eventType = ModelEvent.EventType.FINISH_EDIT_NAME;
					RaiseEvent( ev );
				},
				() => {
					Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
					SceneManager.ChangeOutGame( OutGameManager.Scene.Fatal );
				},
				string.Empty );
		}

		public void RenameSetTemporary( string nextName ) {
			// Local only: there is no request and no Notify, and unlike RequestRenameSet the event
			// carries this set as targetSet.
			SetName( nextName );

			var ev = new ModelEvent();
			ev.eventType = ModelEvent.EventType.FINISH_EDIT_NAME;
			ev.targetSet = this;
			RaiseEvent( ev );
		}

		public void RefreshWeaponDetails( EquipmentSetModel.Response.WeaponDetailData[] weaponDetailTbl ) {
			// Copies the two weapon-skill fields from the entry whose wId matches into the
			// WeaponModel.Param in place; an empty table or no matching wId changes nothing.
			if ( Util.Empty( weaponDetailTbl ) ) { return; }

			var weapon = Weapon.weapon;
			int wId = weapon.wId;
			var detail = Array.Find( weaponDetailTbl, w => w.wId == wId );
			if ( detail == null ) { return; }

			weapon.wsDesc1 = detail.weaponDetail.wsDesc1;
			weapon.wsSp1 = detail.weaponDetail.wsSp1;
		}

		public List<string> CreateAssetPathList() {
			var pathList = new List<string>();
			pathList.Add( m_weapon.weapon.GetImagePath() );

			int accessoryNum = Util.Size( m_accessorySet.accessories );
			for ( int i = 0; i < accessoryNum; ++i ) {
				var accessory = m_accessorySet.accessories[i].accessory;
				// Only the weapon image is always added; accessories with uaId "0" are skipped.
				if ( accessory.uaId == "0" ) { continue; }
				pathList.Add( accessory.GetThumbnailImagePath() );
			}

			int exBoardNum = Util.Size( m_exBoardSet.exBoards );
			for ( int i = 0; i < exBoardNum; ++i ) {
				var exBoard = m_exBoardSet.exBoards[i].exBoard;
				if ( exBoard.ufId == ExBoardModel.Param.INVALID_UNIQUE_ID ) { continue; }

				string path = exBoard.GetThumbnailPath();
				// One board can fill several slots with the same ufId, so ex-board paths are
				// deduplicated; accessory paths are not.
				if ( pathList.Contains( path ) ) { continue; }
				pathList.Add( path );
			}

			return pathList;
		}
	}

	public class ExBoardSetData {
		public ExBoardData[] exBoards;

		/// <summary>
		/// Every slot starts as an origin. An open slot holding a valid board larger than one slot
		/// stops being one when the slot returned by UI_ExBoard.GetPrevSlotIndex( 1, i ) holds the
		/// same ufId.
		/// </summary>
		public void SetupOrigin() {
			int size = Util.Size( exBoards );
			for ( int i = 0; i < size; ++i ) {
				var exBoardData = exBoards[i];
				exBoards[i].isOrigin = true;
				if ( !exBoardData.isOpen ) { continue; }

				var exBoard = exBoardData.exBoard;
				if ( exBoard.ufId == ExBoardModel.Param.INVALID_UNIQUE_ID ) { continue; }
				if ( exBoard.Size == 1 ) { continue; }

				int prevIndex = UI_ExBoard.GetPrevSlotIndex( 1, i );
				exBoards[i].isOrigin = exBoards[prevIndex].exBoard.ufId != exBoard.ufId;
			}
		}
	}

	public class ExBoardData {
		public bool isOpen;
		public bool isOrigin;
		public ExBoardModel.Param exBoard = new ExBoardModel.Param();
	}

	public class WeaponData {
		public WeaponModel.Param weapon = new WeaponModel.Param();
	}

	public class AccessorySetData {
		public AccessoryData[] accessories;
	}

	public class AccessoryData {
		public bool isOpen;
		public AccessoryModel.Param accessory = new AccessoryModel.Param();
	}
}
