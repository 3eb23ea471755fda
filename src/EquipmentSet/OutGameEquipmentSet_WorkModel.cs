/*
 * Holds the equipment-set editing state for one unit and sends its server requests. Initialize
 * must run first: it attaches the observer, stores unit and master data and builds currentSet.
 * StartSaveFlow and StartLoadFlow fetch the saved set list, set the phase and raise a start event;
 * the confirm methods raise confirm events. RequestSaveEquipmentList and RequestLoadEquipmentSet
 * then post the change, update setDataList, resultSet and currentSet in place and raise a
 * completion event. Each request blocks input until its callback, shows a dialog on a server error
 * and switches to the Fatal scene through its second callback.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

namespace EquipmentSet
{
	/// <summary>
	/// 編成選択時の装備データモデル
	/// </summary>
	public class WorkModel : ModelBase
	{
		// フェーズ
		public enum Phase
		{
			SAVE	,	// せーぶ
			LOAD	,	// ろーど
			NONE	,	// なし
		};
		
		public SetDataModel					currentSet;			//!< 装備構成編集中の装備データ
		public List<SetDataModel>			setDataList;		//!< 装備構成の保存データ
		public UnitModel.Param				unit;				//!< 編集中ユニットデータ
		public int							canEquipAccessoryNum;//!< 装備可能アクセサリ数
		/// <summary>
		/// Passed to observers as targetSet on SAVE_COMPLETE and LOAD_COMPLETE; the code here
		/// updates it with Apply rather than replacing it.
		/// </summary>
		public SetDataModel					resultSet;			//!< 編成完了後の装備データ
		public ConfigModel					config;				//!< 動作に関する設定
		public MasterDataModel				masterData;			//!< マスターデータ
		public Phase						currentPhase;		//!< 現在のフェーズ

		public WorkModel()
		{
			// Local生成
			setDataList = new List<SetDataModel>();
			// Created in the constructor so that Initialize can attach the observer to it.
			resultSet = new SetDataModel();
		}

		/// 初期化
		public void Initialize(InitializeParameter initParam, IModelEventObserver observer)
		{
			// オブザーバー
			SetEventObserver(observer);
			resultSet.SetEventObserver(observer);
			currentPhase = Phase.NONE;

			unit = initParam.unit;
			masterData = initParam.masterData;
			// The accessory cap is read from the unit's card once and passed to SaveModel when
			// saving.
			canEquipAccessoryNum = initParam.unit.Card.accessoryMaxNum;
			config = new ConfigModel(initParam);

			currentSet = SetDataModel.Create(initParam.unit, config);
			currentSet.SetEventObserver(observer);
		}

		/// 編成情報要求完了処理
		public void RequestEquipmentSetList(Action onComplete)
		{
			// 通信開始
			{
				EquipmentSetModel.Post data = new EquipmentSetModel.Post();
				data.ucId = unit.ucId;

				// FrontalCollider blocks input while the request runs; both callbacks turn it off
				// again.
				Singleton<UIManager>.I.CommonUI.FrontalCollider = true;

				Singleton<NetworkManager>.I.RetriableRequest<EquipmentSetModel.Post, EquipmentSetModel>(
					"ajax/deck/equipment-set-list", data,
					( ret ) =>
					{
						Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
						// On a server error only the dialog is shown; onComplete does not run, so
						// no phase change or event follows.
						if(ret.Error == App.Network.Error.NONE)
						{
							// The set list is refreshed before the weapon details, since
							// RefreshWeaponDetails walks setDataList and needs the new entries.
							Refresh(ret.result.equipmentSets);
							RefreshWeaponDetails(ret.result.weaponDetails);
							Util.SafeInvoke(onComplete);
						}
						else
						{
							Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, ret.ErrorMsg);
						}
					},
					() =>
					{
						Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
						// The second callback clears the input block and switches to the Fatal
						// scene.
						SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
					}
				);
			}
		}
		
		/// <summary>
		/// Stored entries are updated in place by index and notified; extra received sets are
		/// appended with the observer attached. Example: 2 stored and 3 received update entries 0
		/// and 1 and add the third; if fewer are received, the surplus stored entries keep their
		/// old data.
		/// </summary>
		private void Refresh(EquipmentSetModel.Param[] equipmentSets)
		{
			int eqSize = Util.Size(equipmentSets);
			int ldSize = Util.Size(setDataList);
			PlayerModel.Param player = masterData.player;

			for(int i=0; i<eqSize; ++i)
			{
				SetDataModel model = SetDataModel.Create(equipmentSets[i], player.stockWeapons, player.stockAccessories, player.stockFragments);
				if(i < ldSize)
				{
					setDataList[i].Apply(model).Notify();
				}
				else
				{
					model.SetEventObserver(m_eventObserver);
					setDataList.Add(model);
				}
			}
		}

		private void RefreshWeaponDetails(EquipmentSetModel.Response.WeaponDetailData[] weaponDetailTbl)
		{
			currentSet.RefreshWeaponDetails(weaponDetailTbl);
			// currentSet and every saved set get the same detail table.
			for(int i=0; i<Util.Size(setDataList); ++i) setDataList[i].RefreshWeaponDetails(weaponDetailTbl);
		}

		// 装備の変更要求
		/// 保存要求
		public void RequestSaveEquipmentList(int slotNo)
		{
			// The slot number is set on currentSet before it is turned into the post data.
			currentSet.SetSlotNo(slotNo);

			SaveModel.PostParameter data = SaveModel.PostParameter.Create(currentSet, canEquipAccessoryNum);
			data.ucId = unit.ucId;

			Singleton<UIManager>.I.CommonUI.FrontalCollider = true;
			Singleton<NetworkManager>.I.RetriableRequest<SaveModel.PostParameter, SaveModel>(
				"ajax/deck/save-equipment-set", data, ( ret ) =>
				{
					Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
					if(ret.Error == App.Network.Error.NONE)
					{
						// Updates the stored set with the returned slot and resultSet, so
						// SAVE_COMPLETE carries the saved data.
						Refresh(ret.result);
				
						ModelEvent eventData = new ModelEvent();
						eventData.eventType = ModelEvent.EventType.SAVE_COMPLETE;
						eventData.targetSet = resultSet;
						RaiseEvent(eventData);
					}
					else
					{
						Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, ret.ErrorMsg);
					}
				}, () =>
				{
					Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
					SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
				});
		}

		private void Refresh(SaveModel.ReceiveParameter saveParam)
		{
			PlayerModel.Param player = masterData.player;

			EquipmentSetModel.Param data = saveParam.equipmentSet;
			SetDataModel model = SetDataModel.Create(data, player.stockWeapons, player.stockAccessories, player.stockFragments);

			// 保存した編成に更新
			int slotNo = model.SlotNo;
			for(int i=0; i<Util.Size(setDataList); ++i)
			{
				SetDataModel saved = setDataList[i];
				// Only the first stored set with the same SlotNo is updated; if none matches,
				// setDataList is unchanged but resultSet is still updated.
				if(slotNo == saved.SlotNo)
				{
					saved.Apply(model).Notify();
					break;
				}
			}

			// 編成後を更新
			resultSet.Apply(model).Notify();
		}

		/// 読込要求
		public void RequestLoadEquipmentSet(int slotNo, Action<UnitModel.Param> onComplete)
		{
			// ucId selects the unit and no selects the saved slot to reflect onto it.
			LoadModel.PostParameter data = new LoadModel.PostParameter {
				ucId = unit.ucId, no = slotNo
			};

			Singleton<UIManager>.I.CommonUI.FrontalCollider = true;
			Singleton<NetworkManager>.I.RetriableRequest<LoadModel.PostParameter, LoadModel>(
				"ajax/deck/reflect-equipment-set", data, ( ret ) =>
				{
					Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
					if(ret.Error == App.Network.Error.NONE)
					{
						// データ更新
						Refresh(ret.result, slotNo);
						// Notify
						ModelEvent eventData = new ModelEvent();
						// The event is raised after Refresh, so listeners see the rebuilt
						// resultSet; onComplete then receives the unit instance set by
						// RebuildCurrentSet.
						eventData.eventType = ModelEvent.EventType.LOAD_COMPLETE;
						eventData.targetSet = resultSet;
						RaiseEvent(eventData);
						// 編成の反映
						Util.SafeInvoke(onComplete, unit);
					}
					else
					{
						Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, ret.ErrorMsg);
					}
				},
				() =>
				{
					Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
					SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
				});
		}

		/// 読込要求完了処理(取得したデータから編成を生成し直し)
		private void Refresh(DeckAllListModel.Param param, int slotNo)
		{
			// Order matters: cards, weapons, fragments and decks are stored and the decks rebuilt
			// before RebuildCurrentSet reads CurrentDeck.
			PlayerModel.Param player = masterData.player;

			// 取得したデータの保存
			player.SetStockCards(param.cards);
			player.stockWeapons = param.weapons;
			player.stockFragments = param.fragments;
			player.SetDecks(param.decks);
			// 上記の保存データから編成を再構築
			player.RefreshDecks();

			// 新しい編成データに切り替え
			RebuildCurrentSet();
			resultSet.Apply(currentSet);
			// slotNo is used directly as an index into setDataList, so it must be a valid position
			// there; the name comes from that stored set.
			resultSet.SetName(setDataList[slotNo].Name);
			// Garbage collection runs as a coroutine on the OutGameManager.
			Singleton<OutGameManager>.I.StartCoroutine(Util.GCCollectAsync());

			// Notify
			resultSet.Notify();
		}

		/// 編集中の装備構成を再構築
		public void RebuildCurrentSet()
		{
			// 選択中ユニットの編集セットを設定
			string ucid = unit.Card.ucId;
			// Looks up the unit by its card's ucId in the rebuilt current deck and replaces unit
			// with that instance; List.Find returns null when no unit matches, so the unit must
			// still be in the current deck.
			UnitModel.Param u = masterData.player.CurrentDeck.units.Find(x => x.ucId == ucid);
			unit = u;
			SetDataModel model = SetDataModel.Create(unit, config);
			currentSet.Apply(model).Notify();
		}

		/// 保存フロー開始
		public void StartSaveFlow()
		{
			RequestEquipmentSetList(() =>
			{
				// The phase changes only after the list request succeeds; on error it keeps its
				// previous value.
				currentPhase = Phase.SAVE;

				// 保存フロー開始をModelに通知
				ModelEvent eventData = new ModelEvent();
				eventData.eventType = ModelEvent.EventType.START_SAVE;
				eventData.setDataList = setDataList;
				eventData.currentSet = currentSet;
				eventData.isVisibleBottomMenu = config.isFooterVisible;
				eventData.isVisibleTopMenu = config.isHeaderVisible;
				RaiseEvent(eventData);
			});
		}
		
		/// 読込フロー開始
		public void StartLoadFlow()
		{
			RequestEquipmentSetList(() =>
			{
				currentPhase = Phase.LOAD;
				
				// 読込フロー開始をModelに通知
				ModelEvent eventData = new ModelEvent();
				eventData.eventType = ModelEvent.EventType.START_LOAD;
				eventData.setDataList = setDataList;
				eventData.currentSet = currentSet;
				eventData.isVisibleBottomMenu = config.isFooterVisible;
				eventData.isVisibleTopMenu = config.isHeaderVisible;
				RaiseEvent(eventData);
			});
		}

		/// 編成フロー終了
		public void EndFlow()
		{
			// 編成フロー終了をModelに通知
			currentPhase = Phase.NONE;
			
			// 終了フロー開始をModelに通知
			ModelEvent eventData = new ModelEvent();
			// This event sets only header and footer visibility from config.
			eventData.isVisibleBottomMenu = config.isFooterVisible;
			eventData.isVisibleTopMenu = config.isHeaderVisible;
			RaiseEvent(eventData);
		}

		/// 読込の確認画面表示
		public void LoadConfirm(int index)
		{
			// 読込確認をModelに通知
			ModelEvent eventData = new ModelEvent();
			eventData.eventType = ModelEvent.EventType.LOAD_CONFIRM;
			// The target is an equippable set built for the current unit from the saved set;
			// hasWeaponDifference is true when its weapon uwId differs from the saved set's.
			eventData.targetSet = SetDataModel.CreateEquippableSetData(unit, config, setDataList[index]);
			eventData.currentSet = currentSet;
			eventData.hasWeaponDifference = (eventData.targetSet.Weapon.weapon.uwId != setDataList[index].Weapon.weapon.uwId);
			RaiseEvent(eventData);
		}

		/// 保存確認画面表示
		public void SaveConfirm(int index)
		{
			// 保存確認をModelに通知
			ModelEvent eventData = new ModelEvent();
			eventData.eventType = ModelEvent.EventType.SAVE_CONFIRM;
			// Unlike LoadConfirm, the saved set is passed as stored.
			eventData.targetSet = setDataList[index];
			eventData.currentSet = currentSet;
			RaiseEvent(eventData);
		}

		/// スロット解放通知
		public void NotifyExBoardSlotReleased(int slot)
		{
			// スロット解放演出を実行するために通知する
			ModelEvent eventData = new ModelEvent();
			// Carries only the released slot number for the release effect.
			eventData.eventType = ModelEvent.EventType.NOTIFY_EX_BOARD_SLOT_RELEASED;
			eventData.exBoardSlot = slot;
			RaiseEvent(eventData);
		}
	}

}
