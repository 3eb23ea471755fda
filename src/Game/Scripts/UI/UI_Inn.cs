/*
 * Runs the inn screen's weapon combine flow. The player picks a base weapon from the armory or
 * from storage, then picks material weapons and accessories. The cost is checked against gold, and
 * a server request performs the combine before an exec state plays the result animation. Candidate
 * lists are kept separately for armory and storage, and the list shown follows the material list's
 * storage toggle. Server results overwrite the player's stock weapons, storage weapons and gold in
 * the global data. On a network error the player can retry, and declining moves to the fatal
 * scene.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.UI;

/// <summary>
/// 宿屋シーンUIクラス
/// </summary>
public partial class UI_Inn : UIController
{
	public partial class State_WeaponCombine : State_Base
	{
		/// <summary>
		/// Fetches the detail listing of warehouse 1 and replaces the player's storage weapons and
		/// accessories with it. The frontal collider blocks input while the request is pending. On
		/// error, Yes re-sends the same request with the same onComplete. No clears the collider
		/// and goes to the fatal scene, so onComplete never runs on that path.
		/// </summary>
		private void RequestWeaponCustomStorageInfo(Action onComplete)
		{
			var send = new WarehouseListSendParam();
			send.warehouseId = 1;
			send.dataType = WarehouseListSendParam.DetailDataType;

			Singleton<UIManager>.I.CommonUI.FrontalCollider = true;

			Singleton<NetworkManager>.I.Request<WarehouseListSendParam, WarehouseListModel>(
				WarehouseListModel.URL,
				send,
				(ret) =>
				{
					if(ret.Error != App.Network.Error.None)
					{
						Singleton<UIManager>.I.CommonUI.OpenDialog(
							Dialog.Type.YesNo,
							ret.Error,
							(sel) =>
							{
								if(sel == Dialog.Result.Yes)
								{
									RequestWeaponCustomStorageInfo(onComplete);
								}
								else
								{
									Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
									SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
								}
							});

						return;
					}

					Singleton<UIManager>.I.CommonUI.FrontalCollider = false;

					Singleton<GlobalDataManager>.I.m_Player.storageWeapons.Clear();
					Singleton<GlobalDataManager>.I.m_Player.storageWeapons = ret.result.weaponList;

					Singleton<GlobalDataManager>.I.m_Player.storageAccessories.Clear();
					Singleton<GlobalDataManager>.I.m_Player.storageAccessories = ret.result.accessoryList;

					// Decks are rebuilt only after both storage lists have been swapped, so they
					// see the new data before onComplete runs.
					Singleton<GlobalDataManager>.I.m_Player.RefreshDecks();

					if(onComplete != null)
					{
						onComplete();
					}
				});
		}

		/// <summary>
		/// [混ぜ合わせ]合成画面で使用する独自のシンプルトーク取得
		/// </summary>
		private UI_SimpleTalk CreateSimpleTalk(GameObject parent)
		{
			// The previous talk instance is destroyed first, so m_SimpleTalk only ever refers to
			// the latest one.
			DestroySimpleTalk();
			var obj = Instantiate(Resources.Load("UI/Prefabs/UI_SimpleTalk_v2")) as GameObject;
			obj.transform.parent = parent.transform;
			obj.transform.localScale = Vector3.one;
			m_SimpleTalk = obj.GetComponent<UI_SimpleTalk>();
			return m_SimpleTalk;
		}
		/// <summary>
		/// シンプルトーク削除
		/// </summary>
		private void DestroySimpleTalk()
		{
			if (m_SimpleTalk != null)
			{
				GameObject.Destroy(m_SimpleTalk.gameObject);
				m_SimpleTalk = null;
			}
		}

		/// <summary>
		/// [混ぜ合わせ]チュートリアル表示
		/// </summary>
		private void OpenTutorial()
		{
			// The tutorial is skipped only when both the basic and the extended flag are already
			// read.
			var isFinish = Singleton<GlobalDataManager>.I.m_CommonSaveData.read.IsTutorial(READ_FLG_COMBINE_FIRST) &&
				Singleton<GlobalDataManager>.I.m_CommonSaveData.read.IsTutorial(READ_FLG_COMBINE_EXT_FIRST);

			if (isFinish) { return; }

			var simple = CreateSimpleTalk(Singleton<UIManager>.I.SystemGUIParent);
			var info = new UI_SimpleTalk.OpenInfo();
			info.m_ColorBG = new Color(0f, 0f, 0f, 0.7f);

			if (!Singleton<GlobalDataManager>.I.m_CommonSaveData.read.IsTutorial(READ_FLG_COMBINE_FIRST))
			{
				var page1 = new UI_SimpleTalk.PageInfo
				{
					m_Body = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.WEAPON_COMBINE_TUT_01),
				};
				page1.SetCharacter(CardModel.Param.NPCIndex.Baron);
				info.m_PageInfos.Add(page1);
				var page2 = new UI_SimpleTalk.PageInfo
				{
					m_Body = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.WEAPON_COMBINE_TUT_02),
				};
				page2.SetCharacter(CardModel.Param.NPCIndex.Baron);
				info.m_PageInfos.Add(page2);
			}

			// Pages depend on the flags. With neither flag read, pages 01, 02, 04 and 05 are
			// shown; page 03 only appears when 01 and 02 were seen earlier. With only the basic
			// flag read, pages 03, 04 and 05 are shown.
			if (!Singleton<GlobalDataManager>.I.m_CommonSaveData.read.IsTutorial(READ_FLG_COMBINE_EXT_FIRST))
			{
				if (Singleton<GlobalDataManager>.I.m_CommonSaveData.read.IsTutorial(READ_FLG_COMBINE_FIRST))
				{
					info.m_PageInfos.Add(new UI_SimpleTalk.PageInfo
					{
						m_Body = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.WEAPON_COMBINE_TUT_03),
					}.SetCharacter(CardModel.Param.NPCIndex.Baron));
				}
				info.m_PageInfos.Add(new UI_SimpleTalk.PageInfo
				{
					m_Body = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.WEAPON_COMBINE_TUT_04),
				}.SetCharacter(CardModel.Param.NPCIndex.Baron));
				info.m_PageInfos.Add(new UI_SimpleTalk.PageInfo
				{
					m_Body = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.WEAPON_COMBINE_TUT_05),
				}.SetCharacter(CardModel.Param.NPCIndex.Baron));
			}

			// Both flags are set on close whichever pages were shown, so the tutorial never
			// repeats. The help page then opens.
			simple.Open(info, () =>
			{
				Singleton<GlobalDataManager>.I.m_CommonSaveData.read.SetTutorial(READ_FLG_COMBINE_FIRST);
				Singleton<GlobalDataManager>.I.m_CommonSaveData.read.SetTutorial(READ_FLG_COMBINE_EXT_FIRST);
				DestroySimpleTalk ();
				OpenDescription ();
			});
		}

		/// <summary>
		/// Tears down the talk and clears and hides all three edit lists before the base state
		/// closes.
		/// </summary>
		public override void Close(UI_Inn.State nextState, Action onComplete)
		{
			//再生中のアニメを終らせる
			if (m_SimpleTalk != null)
			{
				GameObject.Destroy(m_SimpleTalk.gameObject);
				m_SimpleTalk = null;
			}

			owner.m_WeaponCustomMaterialList.ClearList();
			owner.m_WeaponCustomMaterialList.gameObject.SetActive(false);
			
			owner.m_AccessoryCustomList.ClearList();
			owner.m_AccessoryCustomList.gameObject.SetActive(false);

            owner.m_WeaponCombineList.ClearList();
			owner.m_WeaponCombineList.gameObject.SetActive(false);

			base.Close(nextState, onComplete);
		}

		#region 武器合成ベース武器変更

		/// <summary>
		/// 合成武器候補ソース(表示用)
		/// </summary>
		List<WeaponModel.Param> m_WeaponCombineCandidates{
			get{
				// Toggling storage changes which list is shown without regenerating either one.
				return owner.m_WeaponCustomMaterialList.IsStorage() ? m_WeaponCombineCandidatesStorage : m_WeaponCombineCandidatesArmory;
			}
		}


		/// <summary>
		/// [混ぜ合わせ]ベース武器候補のリスト初期化
		/// </summary>
		private void InitCombineWeaponCandidate()
		{
			//アーモリー
			if(null == m_WeaponCombineCandidatesArmory){
				m_WeaponCombineCandidatesArmory = new List<WeaponModel.Param> ();
			}
			// The lists are reused and cleared on each fresh open, so repeated openings don't pile
			// up duplicates.
			m_WeaponCombineCandidatesArmory.Clear ();

			//ストレージ
			if(null == m_WeaponCombineCandidatesStorage){
				m_WeaponCombineCandidatesStorage = new List<WeaponModel.Param> ();
			}
			m_WeaponCombineCandidatesStorage.Clear ();


		}

		/// <summary>
		/// [混ぜ合わせ]ベース武器候補生成
		/// </summary>
		private void GenerateCombineCandidate()
		{
			//アーモリー
			var commmon = Singleton<GlobalDataManager>.I.m_Player.stockWeapons;
			// Weapons already at max combine level can't serve as a base, so they are left out
			// here.
			var combmineList = commmon.Where(w => !w.IsMaxCombineLv());
			m_WeaponCombineCandidatesArmory.AddRange(combmineList);

			//ストレージ
			var commmonS = Singleton<GlobalDataManager>.I.m_Player.storageWeapons;
			var combmineListS = commmonS.Where(w => !w.IsMaxCombineLv());
			m_WeaponCombineCandidatesStorage.AddRange (combmineListS);
		}

		//ストレージ切り替え
		private void SwitchStorage()
		{
			owner.m_WeaponCustomMaterialList.SwitchStorage ();
			owner.m_AccessoryCustomList.SwitchStorage ();
		}

		/// <summary>
		/// [混ぜ合わせ]ベース武器選択オープン
		/// </summary>
		private void OpenSelectCombineBaseWeapon(bool isSwitch = false)
		{
			// 武器に付けているアクセサリーも、装備しているキャラクターなしとみなされ選択されてしまうため
			// 装備武器にアクセサリーがついていない場合のみ選択できるようにする
			List<UnitModel.Param> equipments = new List<UnitModel.Param> ();
			// Gathers the units of every deck whose uwId isn't "0". They are passed to the list as
			// the equipped units, to limit selection of equipped weapons as the comment above
			// says.
			Singleton<GlobalDataManager>.I.m_Player.decks.ForEach(deck => {
				var units = deck.units.Where(u => u.uwId != "0");
				equipments.AddRange(units);
			});
			// When reopened by a storage switch, both candidate lists are kept, and only the
			// displayed side changes through m_WeaponCombineCandidates.
			if (!isSwitch) {
				InitCombineWeaponCandidate ();
				GenerateCombineCandidate ();
			}

			owner.m_WeaponCustomMaterialList.mMode = UI_WeaponEditList.MODE.COMBINE_BASE;
			owner.m_WeaponCustomMaterialList.gameObject.SetActive(true);
			owner.m_AccessoryCustomList.gameObject.SetActive(false);
			owner.m_WeaponCombineList.gameObject.SetActive (false);

			owner.m_WeaponCustomMaterialList.UpdateMoney (0);
			owner.m_WeaponCustomMaterialList.Open(m_WeaponCombineCandidates, Vector3.zero,equipments);

			//選択武器の詳細画面アクション付与	
			owner.m_WeaponCustomMaterialList.m_OnClickDescription = () =>
			{
				OpenDescription ();
			};
			//ストレージ切り替え
			owner.m_WeaponCustomMaterialList.m_OnSwitchStorage = ()=>{
				// Toggles storage on both lists, then reopens this selection with isSwitch true so
				// the candidates aren't rebuilt.
				SwitchStorage();
				owner.m_AccessoryCustomList.gameObject.SetActive (false);
				owner.m_WeaponCustomMaterialList.OnDestroy();
				owner.m_WeaponCustomMaterialList.gameObject.SetActive(true);
				OpenSelectCombineBaseWeapon (true);
			};

			//武器を外すと、エディットリストとエフェクトを変更する
			owner.m_WeaponCustomMaterialList.m_OnWeaponUnEquip = (weapon, unit) => {
				owner.SetDefaultWeaponInnCharacter(weapon, unit);
			};

			owner.m_WeaponCustomMaterialList.m_OnClose = (weapon) =>
			{
				// A null weapon means the player cancelled, so the flow returns to WeaponTop.
				if(weapon == null) {
					//ベース武器選択無し
					m_CustomWeapon = null;
					owner.m_StateContext.ChangeState(State.WeaponTop);
					return;
				}

				// The max-level check is repeated on the chosen weapon. After the warning,
				// selection reopens with freshly built candidates.
				if (weapon.IsMaxCombineLv()) {
					//混ぜ合わせ限界
					var message = string.Format(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.WEAPON_CUSTOM_WARN_SLOT_LIMIT));
					Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, message, sel =>
					{
						OpenSelectCombineBaseWeapon (false);
					}, false); 
				} else {
					m_CustomWeapon = weapon;
					OpenSelectCustomMaterial ();
				}
			};

			//@@@[技やり直し]元武器押下後の遷移
			if (null != owner.m_WeaponCustomMaterialList.ReSkillChangeWeapon) {
				if (!owner.m_WeaponCustomMaterialList.ReSkillChangeWeapon.IsMaxCombineLv ()) {
					m_CustomWeapon = owner.m_WeaponCustomMaterialList.ReSkillChangeWeapon;
					owner.m_WeaponCustomMaterialList.TempCustomWeapon = m_CustomWeapon;
					OpenSelectCustomMaterial ();
				}
				//違う画面へ行くので、必ずnullに
				owner.m_WeaponCustomMaterialList.ReSkillChangeWeapon = null;
			}
		}

		#endregion 武器カスタム処理ここまで...

		/// <summary>
		/// [混ぜ合わせ]説明画面オープン
		/// </summary>
		private void OpenDescription()
		{
			var url = GlobalDataManager.NotificationUrl_WeaponCombineHelp;
			Singleton<NotificationManager>.I.Open(url);
		}

		#region [武器合成]ベース武器変更

		/// <summary>
		/// 合成武器候補ソース(表示用)
		/// </summary>
		List<WeaponModel.Param> m_WeaponMaterialCandidates{
			get{
				return owner.m_WeaponCustomMaterialList.IsStorage() ? m_WeaponMaterialCandidatesStorage : m_WeaponMaterialCandidatesArmory;
			}
		}


			
		/// <summary>
		/// [武器合成]素材武器候補のリスト初期化
		/// </summary>
		private void InitMaterialWeaponCandidate()
		{
			//アーモリー
			if(null == m_WeaponMaterialCandidatesArmory){
				m_WeaponMaterialCandidatesArmory = new List<WeaponModel.Param> ();
			}
			m_WeaponMaterialCandidatesArmory.Clear ();

			//ストレージ
			if(null == m_WeaponMaterialCandidatesStorage){
				m_WeaponMaterialCandidatesStorage = new List<WeaponModel.Param> ();
			}
			m_WeaponMaterialCandidatesStorage.Clear ();
		}

		/// <summary>
		/// [武器合成]素材武器候補生成
		/// </summary>
		private void GenerateMaterialCandidate()
		{
			//アーモリー
			var commmon = Singleton<GlobalDataManager>.I.m_Player.stockWeapons;
			// Unlike base candidates, material candidates are not filtered by combine level.
			m_WeaponMaterialCandidatesArmory.AddRange(commmon);

			//ストレージ
			var commmonS = Singleton<GlobalDataManager>.I.m_Player.storageWeapons;
			m_WeaponMaterialCandidatesStorage.AddRange (commmonS);
			//両方にいれて判断する

		}

		/// <summary>
		/// 武器合成の前確認（今から武器合成するぞ？）
		/// </summary>
		private void OpenCombineDetail()
		{
			// Guards against reaching confirmation without a base weapon or selection lists.
			if (m_CustomWeapon == null)
			{
				//ベース武器非選択は不正な遷移なので先頭に戻る
				owner.m_StateContext.ChangeState(State.WeaponTop);
				return;
			}
			if (null == m_SelectedMaterials || null == m_SelectedAccessories) 
			{
				//素材がnullは不正な遷移なので先頭に戻る
				owner.m_StateContext.ChangeState(State.WeaponTop);
				return;
			}

			// 強化費用確認
			var customMoney = 0;
			// The cost is the sum of combineCost over all selected weapons and accessories. The
			// check below needs gold strictly greater. Example: costs 100 and 200 with 300 gold
			// gives 300 >= 300, so the player is sent back to material selection.
			m_SelectedMaterials.ForEach (x => customMoney += x.combineCost);
			m_SelectedAccessories.ForEach (x => customMoney += x.combineCost);

			if (customMoney >= Singleton<GlobalDataManager>.I.m_Player.status.gold)
			{
				//強化ゲージ不足によりリスト表示に戻す
				var warningMessage = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.WEAPON_GOLD_SHORTAGE);
				Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, warningMessage, (s) =>
				{
					OpenSelectCustomMaterial();
				}, false);
				return;
			}

			//選択リストをIDリストに変換
			m_SelectedMaterials.ForEach (x => m_SelectMaterialIds.Add (x.uwId));
			m_SelectedAccessories.ForEach (x => m_SelectedAccessoryIds.Add (x.uaId));

			//レア度順に再度ソート
			m_SelectedMaterials.Sort((a, b)=> b.rarity - a.rarity);
			m_SelectedAccessories.Sort((a, b)=> b.rarity - a.rarity);

			//表示非表示入れ替え
			owner.m_PlaceWeaponCustom.SetActive(false);
			owner.m_PlaceWeaponCombine.SetActive(true);

			owner.m_WeaponCustomMaterialList.gameObject.SetActive(false);
			owner.m_AccessoryCustomList.gameObject.SetActive(false);
			owner.m_WeaponCombineList.gameObject.SetActive(true);

			owner.m_WeaponCombineList.UpdateMoney (0);
			owner.m_WeaponCombineList.OpenCombineView (m_SelectedMaterials, m_SelectedAccessories, m_CustomWeapon, Vector3.zero);

			//最初の選択画面へ戻るアクションを混ぜ合わせ画面へ付与
			owner.m_WeaponCombineList.m_OnClose = (weapon) =>
			{
                // If the material list was left in storage mode, both lists are toggled back
                // before leaving the combine view.
                if (owner.m_WeaponCustomMaterialList.IsStorage()) {
                    //ストレージ状態を戻す
                    SwitchStorage();
                }

				var weapons = owner.m_WeaponCombineList.m_SelectWeapons;
				var accessories = owner.m_WeaponCombineList.SelectAccessoriesList;
				// With no weapons and no accessories selected, the player returns to material
				// selection. Otherwise the id lists are cleared and the combine request is sent.
				if ((null == weapons || weapons.Count == 0) && (null == accessories || accessories.Count == 0))
				{
					//選択素材無し
					owner.m_PlaceWeaponCustom.SetActive(true);
					owner.m_PlaceWeaponCombine.SetActive(false);
					OpenSelectCustomMaterial();

				}
				else
				{
					 //素材選択したので値クリア
					m_SelectMaterialIds.Clear();
					m_SelectedAccessoryIds.Clear();
					ExecWeaponSlotOpen(); //武器合成
				}
			};
		}

		/// <summary>
		/// [武器合成]実行
		/// </summary>
		private void ExecWeaponSlotOpen()
		{
			// Returns without a message when the base weapon or a selection list is missing.
			if(m_CustomWeapon == null){
				return;
			}
			if (null == m_SelectedMaterials || null == m_SelectedAccessories) 
			{
				return;
			}
			RequestWeaponSlotOpen();
		}

		/// <summary>
		/// [武器合成]実行リクエスト
		/// </summary>
		private void RequestWeaponSlotOpen()
		{
			// 通信送る
			var deckModel = new DeckCombineWeaponSendParam();
			// The request carries the base weapon id, the success-up flag from the owner's deck
			// info, and the selected materials and accessories.
			deckModel.uwId = m_CustomWeapon.uwId;
			deckModel.isCombineSuccessUp = owner.m_DeckInfoModel.isCombineSuccessUp;
			deckModel.SetMaterialUwIds(m_SelectedMaterials);
			deckModel.SetMaterialUaIds(m_SelectedAccessories);
			Singleton<UIManager>.I.CommonUI.FrontalCollider = true;

			Singleton<NetworkManager>.I.Request<DeckCombineWeaponSendParam, DeckCombineWeaponModel>(
				DeckCombineWeaponModel.URL,
				deckModel,
				(ret)=>
				{
					switch (ret.Error)
					{
					case App.Network.Error.None:
						Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
						// On success, stock weapons and gold are replaced from the response.
						// Storage weapons are replaced only from the warehouse entry whose id is
						// 1.
						Singleton<GlobalDataManager>.I.m_Player.stockWeapons = ret.result.weapons;
						for(int i=0; i<ret.result.warehouseList.Count; i++){
							if (ret.result.warehouseList [i].id == 1) {
								Singleton<GlobalDataManager>.I.m_Player.storageWeapons = ret.result.warehouseList [i].weapons;

							}
						}
						Singleton<GlobalDataManager>.I.m_Player.status.gold = ret.result.money;

						//強化結果表示用に、結果の武器を取得
						var weaponNew = Singleton<GlobalDataManager>.I.m_Player.stockWeapons.Find(w => {
							return w.UwId == m_CustomWeapon.UwId;
						});

						//ストレージも検索
						if(null == weaponNew){
							weaponNew = Singleton<GlobalDataManager>.I.m_Player.storageWeapons.Find(w => {
								return w.UwId == m_CustomWeapon.UwId;
							});
						}

						var weaponOld = m_CustomWeapon;

						//リスト再構築の前にアニメ再生
						PlaySlotOpenAnimation (weaponOld, weaponNew,ret.result.isExpUp);
						break;

					//奇跡の混ぜ合わせ通信失敗
					case App.Network.Error.ERR_DECK_NOT_COMBINE_SUCCESS_UP_CAMPAIGN:
						Singleton<UIManager>.I.CommonUI.FrontalCollider = false;

						Singleton<UIManager>.I.CommonUI.OpenDialog(
							Dialog.Type.OK,
							ret.ErrorMsg,
							(sel)=>
							{
								//武器を再読み込みするために情報準備
								Singleton<GlobalDataManager>.I.isInnWeapon = true;
								SceneManager.ChangeOutGame(OutGameManager.Scene.Inn);
							},
							false);

						break;
					
					// For other errors, the collider stays on during a retry. No clears it and
					// moves to the fatal scene.
					default:

						Singleton<UIManager>.I.CommonUI.OpenDialog(
							Dialog.Type.YesNo,
							ret.Error,
							(sel) =>
							{
								if(sel == Dialog.Result.Yes)
								{
									RequestWeaponSlotOpen();
								}
								else
								{
									//「いいえ」の場合、致命的なエラー画面へと遷移する
									Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
									SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
								}
							});

						break;
					};
				});
		}

		/// <summary>
		/// [武器合成]スロットオープンアニメ
		/// </summary>
		private void PlaySlotOpenAnimation(WeaponModel.Param weaponOld, WeaponModel.Param weaponNew, bool isGreatSuccess)
		{
			// The animation is not started here. It is stored in owner.m_WeaponCreateExecAction,
			// and the state then changes to WeaponCombineExec.
			owner.m_WeaponCreateExecAction = () => 
			{
				owner.m_WeaponShop.PlaySlotOpen(weaponOld, weaponNew, isGreatSuccess,m_SelectedMaterials,m_SelectedAccessories,
					//@@@見た目上　ここが一覧に戻る
					() => {
						// This callback clears ReSkillChangeWeapon, so the reopened combine state
						// shows the base weapon list.
						owner.m_WeaponCustomMaterialList.ReSkillChangeWeapon = null;
						owner.m_StateContext.ChangeState(State.WeaponCombine);
					},
					//@@@ここから、X押下後のstate変更
					() => {
						// This callback stores the new weapon, so OpenSelectCombineBaseWeapon
						// skips the list and opens material selection with that weapon as the
						// base.
						owner.m_WeaponCustomMaterialList.ReSkillChangeWeapon = weaponNew;
						owner.m_StateContext.ChangeState(State.WeaponCombine);
					}
				);

			};
			owner.m_StateContext.ChangeState(State.WeaponCombineExec);
		}
		#endregion [武器合成]ベース武器変更ここまで...

		/// <summary>
		/// 選択済み素材武器のバックアップを選択リストに戻す
		/// </summary>
		private void RestoreSelectedWeapons()
		{
			if (null != m_backupSelectedWeapons)
			{
				// Backups are appended to the current selection rather than replacing it.
				owner.m_WeaponCustomMaterialList.m_SelectWeapons.AddRange(m_backupSelectedWeapons);
			}
		}

		/// <summary>
		/// 選択済み素材アクセサリーのバックアップを選択リストに戻す
		/// </summary>
		private void RestoreSelectedAccessories()
		{
			if (null != m_backupSelectedAccessories)
			{
				owner.m_AccessoryCustomList.SelectAccessoriesList.AddRange(m_backupSelectedAccessories);
			}
		}

		/// <summary>
		/// No-op callbacks for places that need a weapon or accessory handler but have nothing to
		/// do.
		/// </summary>
		private static void EmptyWeaponCallback(WeaponModel.Param weapon)
		{
		}

		private static void EmptyAccessoryCallback(List<AccessoryModel.Param> accessory)
		{
		}
	}

	public class State_WeaponCombineExec : State_WeaponEnhanceExec
	{
		public override void Open()
		{
			base.Open();

			// After the base exec state opens, the inn placement is hidden.
			owner.m_PlaceInn.SetActive(false);
		}
	}
}
