/*
 * Runs the inn's top screen and the start of its card-edit screen, moving characters between four
 * stand slots and refreshing the unit bar. Button presses either switch state or rotate the
 * characters, and a drag from one slot to another either swaps a character with slot 0 or rotates
 * the group. Each placement change sets m_PlacementIndex, walks the characters to
 * CharaStandPosTable, and then calls UpdateInnTopView. That call rebuilds the characters when the
 * player's hand units differ and rebinds the unit bar to slot 0. Tutorial talks and finger markers
 * are made on demand and destroyed in CloseImp before Close.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using System.Collections;

/// <summary>
/// 酒場UI
/// </summary>
public partial class UI_Inn : UIController {
	/// <summary>
	/// 状態管理
	/// </summary>
	public partial class State_InnTop : State_Base {

		/// <summary>
		/// The deck-edit and weapon buttons are matched by object identity and change state. The
		/// rotation buttons are matched by name, with "L" passing isLeft = true and "R" passing
		/// false.
		/// </summary>
		public override void OnButton (GameObject buttonObj)
		{
			if (buttonObj == owner.MenuInnTop.ButtonDeckEdit.gameObject) {
				owner.m_StateContext.ChangeState (State.InnCardEdit);
			} else if (buttonObj == owner.MenuInnTop.ButtonWeapon.gameObject) {
				owner.m_StateContext.ChangeState (State.WeaponEnter);
			}
			switch (buttonObj.name) {
			case "Button Character Rotation L":
				RotationCharacterPlacement (true);
				break;
			case "Button Character Rotation R":
				RotationCharacterPlacement (false);
				break;
			}
		}

		/// <summary>
		/// Handles a drag between character slots. The source slot number is the suffix of the
		/// pressed button's name, and the target is the suffix of the collider under
		/// UICamera.lastHit. For example, pressing "Button Character Select 2" and releasing over
		/// "Button Character Select 0" gives source 2 and target 0.
		/// </summary>
		public override void OnButtonRelease (GameObject buttonObj)
		{
			if (!buttonObj.name.Contains ("Button Character Select ")) {
				return;
			}

			RaycastHit rhit = UICamera.lastHit;
			if (rhit.collider == null) {
				return;
			}
			if (rhit.collider.gameObject == null) {
				return;
			}
			string tcharaidx = buttonObj.name.Replace ("Button Character Select ", string.Empty);
			int midx = 0;
			// A suffix that is not a number ends the handler without changing anything.
			if (!int.TryParse (tcharaidx, out midx)) {
				return;
			}

			CharacterInfo srcCharaInfo = owner.GetCharacterInfoByPlacementIndex (midx);

			string tchar = rhit.collider.gameObject.name.Replace ("Button Character Select ", string.Empty);
			midx = 0;
			// A release over any object whose name does not end in a slot number fails this parse
			// and is ignored.
			if (!int.TryParse (tchar, out midx)) {
				return;
			}


			CharacterInfo dstChaInfo = owner.GetCharacterInfoByPlacementIndex (midx);


			// Drags are ignored while the source character is not idle or its parent still has the
			// "walk" tween running. This stops placements from being reassigned while a character
			// is still walking.
			if (srcCharaInfo.m_Character != null && !(srcCharaInfo.m_Character.StateContext.CurrentState is CharacterStateIdle)) {
				return;
			}

			if (srcCharaInfo.m_CharacterParent != null && iTween.IsRunningByName (srcCharaInfo.m_CharacterParent, "walk")) {
				return;
			}

			// A release on the same slot counts as a tap. Slot 0 plays an emotion, and any other
			// valid slot swaps its character with the one in slot 0.
			if (srcCharaInfo.m_PlacementIndex == dstChaInfo.m_PlacementIndex) {
				if (srcCharaInfo.m_PlacementIndex == 0) {
					owner.CharacterEmotion (0);
				} else if (srcCharaInfo.IsValid ()) {
					ReplaceCharacterPlacement (srcCharaInfo, owner.GetCharacterInfoByPlacementIndex (0));
				}
			} else {
				// A drag to another slot rotates the whole group, whose direction comes from the
				// sign of the x difference between the two stand positions. A target standing at a
				// larger x than the source gives dv.x > 0, which rotates with isLeft = true.
				Vector3 dv = CharacterInfo.CharaStandPosTable [dstChaInfo.m_PlacementIndex] - CharacterInfo.CharaStandPosTable [srcCharaInfo.m_PlacementIndex];
				RotationCharacterPlacement (dv.x > 0 ? true : false);
			}
		}

		private void TutorialInnTopDescription ()
		{
		}

		/// <summary>
		/// Only one talk is kept at a time, so any existing one is destroyed before the prefab is
		/// loaded and parented. The local scale is reset to one after reparenting so the new
		/// parent's scale does not change the talk's size.
		/// </summary>
		private UI_SimpleTalk CreateSimpleTalk (GameObject parent)
		{
			DestroySimpleTalk ();
			GameObject talkPrefab = Instantiate (Resources.Load ("UI/Prefabs/UI_SimpleTalk")) as GameObject;
			talkPrefab.transform.parent = parent.transform;
			talkPrefab.transform.localScale = Vector3.one;

			m_SimpleTalk = talkPrefab.GetComponent<UI_SimpleTalk> ();

			return m_SimpleTalk;
		}

		private void DestroySimpleTalk ()
		{
			if (m_SimpleTalk != null) {
				GameObject.Destroy (m_SimpleTalk.gameObject);
				m_SimpleTalk = null;
			}
		}

		/// <summary>
		/// Each block shows a talk when its tutorial stage is active and its save flag is not yet
		/// set. Because CreateSimpleTalk destroys any existing talk, a later block replaces the
		/// talk opened by an earlier one in the same call.
		/// </summary>
		private void TutorialSimpleTalk ()
		{
			// デッキ編成
			if (Singleton<GlobalDataManager>.I.m_Tutorial.IsDeckEditTutorial () &&
				!Singleton<GlobalDataManager>.I.m_CommonSaveData.read.IsTutorial ("goto_deck_edit")) {

				UI_SimpleTalk talk = CreateSimpleTalk (Singleton<UIManager>.I.SystemGUIParent);

				UI_SimpleTalk.OpenInfo openInfo = new UI_SimpleTalk.OpenInfo ();

				UI_SimpleTalk.PageInfo pageInfo = new UI_SimpleTalk.PageInfo ();
				pageInfo.m_Body = Singleton<MessageManager>.I.GetMessage (Message.Common_msg.TUTO_TALK_DECK_GOTO_DECK_2);
				pageInfo.SetCharacter (10400010);

				openInfo.m_PageInfos.Add (pageInfo);


				// The flag is written only in the close callback, so this talk appears again on
				// later calls until the player closes it.
				talk.Open (openInfo, () => {
					Singleton<GlobalDataManager>.I.m_CommonSaveData.read.SetTutorial ("goto_deck_edit");
					DestroySimpleTalk ();
				});
			}

			// ポータル
			if (Singleton<GlobalDataManager>.I.m_Tutorial.IsGoToPortalTutorial () &&
				!Singleton<GlobalDataManager>.I.m_CommonSaveData.read.IsTutorial ("goto_portal")) {
				Singleton<OutGameManager>.I.Menu.OpenBottomMenu ();
				
				
				UI_SimpleTalk talk = CreateSimpleTalk (Singleton<UIManager>.I.SystemGUIParent);
				
				UI_SimpleTalk.OpenInfo openInfo = new UI_SimpleTalk.OpenInfo ();
				
				UI_SimpleTalk.PageInfo pageInfo = new UI_SimpleTalk.PageInfo ();
				pageInfo.m_Body = Singleton<MessageManager>.I.GetMessage (Message.Common_msg.TUTO_TALK_PORTAL_GOTO_PORTAL);
				pageInfo.SetCharacter (10400010);
				
				openInfo.m_PageInfos.Add (pageInfo);
				
				
				talk.Open (openInfo, () => {
					Singleton<GlobalDataManager>.I.m_CommonSaveData.read.SetTutorial ("goto_portal");
					DestroySimpleTalk ();
				});
			}

			if (Singleton<GlobalDataManager>.I.m_Tutorial.IsWeaponEnhanceTutorial() &&
			    !Singleton<GlobalDataManager>.I.m_CommonSaveData.read.IsTutorial ("weapon_enhance")) {
				Singleton<OutGameManager>.I.Menu.OpenBottomMenu ();
				
				UI_SimpleTalk talk = CreateSimpleTalk (Singleton<UIManager>.I.SystemGUIParent);
				
				UI_SimpleTalk.OpenInfo openInfo = new UI_SimpleTalk.OpenInfo ();
				
				UI_SimpleTalk.PageInfo pageInfo = new UI_SimpleTalk.PageInfo ();
				pageInfo.m_Body = Singleton<MessageManager>.I.GetMessage (Message.Common_msg.TUTO_TALK_WEAPON_ENHANCE);
				pageInfo.SetCharacter (CardModel.Param.NPCIndex.Baron);
				
				openInfo.m_PageInfos.Add (pageInfo);
				
				
				talk.Open (openInfo, () => {
					Singleton<GlobalDataManager>.I.m_CommonSaveData.read.SetTutorial ("weapon_enhance");
					DestroySimpleTalk ();
				});
			}
		}

		/// <summary>
		/// The deck-edit finger is added to m_TutorialFingers, and CloseImp destroys every entry in
		/// that list. The other fingers share the single m_TutorialFinger field, and each one
		/// destroys the previous, so when several stages match, the weapon-enhance finger is the
		/// one kept.
		/// </summary>
		private void TutorialFinger ()
		{
			Func<GameObject,GameObject> createFinger = (parent) =>  {
				GameObject fingerPrefab = Instantiate (Resources.Load ("UI/Prefabs/UI_Finger")) as GameObject;
				fingerPrefab.transform.parent = parent.transform;
				fingerPrefab.transform.localScale = Vector3.one;
				// A zero local position places the finger at the centre of the button it is
				// parented to.
				fingerPrefab.transform.localPosition = Vector3.zero;
				
				return fingerPrefab;
			};

			// デッキ編成
			if (Singleton<GlobalDataManager>.I.m_Tutorial.IsDeckEditTutorial ()) {
				m_TutorialFingers.Add (createFinger (owner.MenuInnTop.ButtonDeckEdit.gameObject));
			}

			// 魂の器
			if (Singleton<GlobalDataManager>.I.m_Tutorial.IsUnitEnahnaceTutorial ()) {
				if (m_TutorialFinger != null) {
					GameObject.Destroy (m_TutorialFinger.gameObject);
					m_TutorialFinger = null;
				}
				m_TutorialFinger = createFinger (owner.m_InnUnitBar.m_ButtonSoulBoard.gameObject);
			}

			// 武器チェンジ
			if (Singleton<GlobalDataManager>.I.m_Tutorial.IsWeaponEquipTutorial ()) {
				if (m_TutorialFinger != null) {
					GameObject.Destroy (m_TutorialFinger.gameObject);
					m_TutorialFinger = null;
				}
				m_TutorialFinger = createFinger (owner.m_InnUnitBar.m_ButtonChangeWeapon.gameObject);
			}

			// 武器強化
			if (Singleton<GlobalDataManager>.I.m_Tutorial.IsWeaponEnhanceTutorial ()) {
				if (m_TutorialFinger != null) {
					GameObject.Destroy (m_TutorialFinger.gameObject);
					m_TutorialFinger = null;
				}
				m_TutorialFinger = createFinger (owner.MenuInnTop.ButtonWeapon.gameObject);
			}
		}

		private void TutorialCostume ()
		{
			Func<GameObject,GameObject> createFinger = (parent) =>  {
				GameObject fingerPrefab = Instantiate (Resources.Load ("UI/Prefabs/UI_Finger")) as GameObject;
				fingerPrefab.transform.parent = parent.transform;
				fingerPrefab.transform.localScale = Vector3.one;
				fingerPrefab.transform.localPosition = Vector3.zero;
				
				return fingerPrefab;
			};

			// The tutorials target the unit in slot 0, the front character. The three blocks below
			// cannot run together: a job-change card gets COSTUME_CHANGE_TUT_02, a non-job-change
			// card with IsCharaChange gets COSTUME_CHANGE_TUT_01, and any other card gets the
			// model-view talk. All three also require that the main tutorial is not running, that
			// card change is open, and that their own save flag is unset.
			UnitModel.Param unit = owner.GetCharacterInfoByPlacementIndex(0).m_Unit;

			// 転職
			if (!Singleton<GlobalDataManager>.I.m_Tutorial.IsTutorial () &&
			    Singleton<GlobalDataManager>.I.m_Player.info.isCardChangeOpen == true &&
			    !Singleton<GlobalDataManager>.I.m_CommonSaveData.read.IsTutorial ("costume_change_job") &&
			    unit != null &&
			    unit.Card.IsJobChange()
			    ) {
				Singleton<OutGameManager>.I.Menu.OpenBottomMenu ();

				UI_SimpleTalk talk = CreateSimpleTalk (Singleton<UIManager>.I.SystemGUIParent);
				
				UI_SimpleTalk.OpenInfo openInfo = new UI_SimpleTalk.OpenInfo ();
				
				UI_SimpleTalk.PageInfo pageInfo = new UI_SimpleTalk.PageInfo ();
				pageInfo.m_Body = Singleton<MessageManager>.I.GetMessage (Message.Common_msg.COSTUME_CHANGE_TUT_02);
				pageInfo.SetCharacter (CardModel.Param.NPCIndex.Helena);
				
				openInfo.m_PageInfos.Add (pageInfo);
				
				
				talk.Open (openInfo, () => {
					Singleton<GlobalDataManager>.I.m_CommonSaveData.read.SetTutorial ("costume_change_job");
					DestroySimpleTalk ();
				});

				if (m_TutorialFinger != null) {
					GameObject.Destroy (m_TutorialFinger.gameObject);
					m_TutorialFinger = null;
				}
				// All three costume blocks point their finger at the same costume-change button on
				// the unit bar.
				m_TutorialFinger = createFinger (owner.m_InnUnitBar.m_ButtonCostumeChange.gameObject);
			}

			// 衣装変更(レベル変身)
			if (!Singleton<GlobalDataManager>.I.m_Tutorial.IsTutorial () &&
			    Singleton<GlobalDataManager>.I.m_Player.info.isCardChangeOpen == true &&
			    !Singleton<GlobalDataManager>.I.m_CommonSaveData.read.IsTutorial ("costume_change") &&
			    unit != null &&
			    !unit.Card.IsJobChange() &&
			    unit.Card.IsCharaChange
			    ) {
				Singleton<OutGameManager>.I.Menu.OpenBottomMenu ();

                UI_SimpleTalk talk = CreateSimpleTalk ( Singleton<UIManager>.I.SystemGUIParent);
				
				UI_SimpleTalk.OpenInfo openInfo = new UI_SimpleTalk.OpenInfo ();
				
				UI_SimpleTalk.PageInfo pageInfo = new UI_SimpleTalk.PageInfo ();
				pageInfo.m_Body = Singleton<MessageManager>.I.GetMessage (Message.Common_msg.COSTUME_CHANGE_TUT_01);
				pageInfo.SetCharacter (CardModel.Param.NPCIndex.Helena);
				
				openInfo.m_PageInfos.Add (pageInfo);
				
				
				talk.Open (openInfo, () => {
					Singleton<GlobalDataManager>.I.m_CommonSaveData.read.SetTutorial ("costume_change");
					DestroySimpleTalk ();
				});

				if (m_TutorialFinger != null) {
					GameObject.Destroy (m_TutorialFinger.gameObject);
					m_TutorialFinger = null;
				}
				m_TutorialFinger = createFinger (owner.m_InnUnitBar.m_ButtonCostumeChange.gameObject);
			}

			// モデルビューワ
			if (!Singleton<GlobalDataManager>.I.m_Tutorial.IsTutorial () &&
			    Singleton<GlobalDataManager>.I.m_Player.info.isCardChangeOpen == true &&
			    !Singleton<GlobalDataManager>.I.m_CommonSaveData.read.IsTutorial ("model_view") &&
			    unit != null &&
			    !unit.Card.IsJobChange() &&
			    !unit.Card.IsCharaChange
			    ) {
				Singleton<OutGameManager>.I.Menu.OpenBottomMenu ();
				
				UI_SimpleTalk talk = CreateSimpleTalk (Singleton<UIManager>.I.SystemGUIParent);
				
				UI_SimpleTalk.OpenInfo openInfo = new UI_SimpleTalk.OpenInfo ();
				
				UI_SimpleTalk.PageInfo pageInfo = new UI_SimpleTalk.PageInfo ();
				pageInfo.m_Body = Singleton<MessageManager>.I.GetMessage (Message.Common_msg.MODEL_VIEW_TUT_01);
				pageInfo.SetCharacter (CardModel.Param.NPCIndex.Helena);
				
				openInfo.m_PageInfos.Add (pageInfo);
				
				
				talk.Open (openInfo, () => {
					Singleton<GlobalDataManager>.I.m_CommonSaveData.read.SetTutorial ("model_view");
					DestroySimpleTalk ();
				});

				if (m_TutorialFinger != null) {
					GameObject.Destroy (m_TutorialFinger.gameObject);
					m_TutorialFinger = null;
				}
				m_TutorialFinger = createFinger (owner.m_InnUnitBar.m_ButtonCostumeChange.gameObject);
			}
		}

		private void UpdateInnTopView ()
		{
			var innCharaUnits = Singleton<GlobalDataManager>.I.m_Player.CurrentDeck.HandUnits;
			// A rebuild is needed when the number of hand units differs from the last stored ueIds
			// or when the global force flag is set.
			bool isChange = owner.m_LastHandUnitUeIds.Count != innCharaUnits.Count || Singleton<GlobalDataManager>.I.IsInnCharaForceUpdate;
			
			if (!isChange) {
				// 一致判定
				foreach (var v in owner.m_LastHandUnitUeIds.Select((v, i) => new {v, i})) {
					// This runs only when the counts are equal, so innCharaUnits[v.i] is always in
					// range. For example, stored [5,7] against hand [5,9] sets isChange at index
					// 1.
					isChange |= innCharaUnits [v.i].ueId != v.v;
				}
				
				foreach (var charaInfo in owner.m_InnCharacterInfos) {
					if (charaInfo == null) {
						continue;
					}
					
					if (charaInfo.m_Unit != null) {
						// 武器強化、絆設定、武器付け替え、武器レベルアップ
						if (charaInfo.m_Unit.Weapon != null &&
						    charaInfo.m_Unit.Weapon.styleId > 0 &&
						    charaInfo.m_Unit.Weapon.extendData == null) {
							charaInfo.isMotionChanged = true;
						}
						
						// A model path that differs from the card's current inn model path also
						// means the shown model is out of date.
						if (charaInfo.m_ModelPath != charaInfo.m_Unit.Card.GetModelPath (CardModel.Param.JobStyleScene.Inn)) {
							isChange = true;
						}
					}
					
					if (charaInfo.isMotionChanged) {
						isChange = true;
					}
				}
			}
			
			if (isChange) {
				// Every character is flagged so that LoadAsyncCharacter regenerates its motion.
				// After loading, each character that has a model walks to the stand position of
				// its slot.
				foreach (var charaInfo in owner.m_InnCharacterInfos) {
					// 次の読み込みの際にモーションを再生成させる
					if (charaInfo != null) {
						charaInfo.isMotionChanged = true;
					}
				}
				
				owner.LoadAsyncCharacter (innCharaUnits, () => {
					foreach (var charaInfo in owner.m_InnCharacterInfos) {
						if (charaInfo.m_Character != null) {
							owner.WalkCharacter (charaInfo, CharacterInfo.CharaStandPosTable [charaInfo.m_PlacementIndex], 1);
						}
					}
				});
				
				// 位置IDの振り直し
				FillCharacterPlacementIndex ();
			}
			
			// The force flag is cleared on every call, whether or not a rebuild happened.
			Singleton<GlobalDataManager>.I.IsInnCharaForceUpdate = false;
			
			CharacterInfo orgCharaInfo = owner.GetCharacterInfoByPlacementIndex (0);
			// The unit bar and its click handlers are rebound to slot 0's unit on each call. If
			// slot 0 has no unit, the bar is not reopened and its earlier handlers stay in place.
			if (orgCharaInfo.m_Unit != null) {
				owner.m_InnCurrentUnitUeId = orgCharaInfo.m_Unit.ueId;
				owner.m_InnUnitBar.Open (orgCharaInfo.m_Unit);
				owner.m_InnUnitBar.m_OnClickWeaponChange = (item) => {
					owner.m_StateContext.ChangeState (State.InnWeaponEdit);
				};
				owner.m_InnUnitBar.m_OnClickShowEnhanceTree = (item) => {
					owner.ShowEnhanceTree (owner.GetCharacterInfoByPlacementIndex (0).m_Character, item.m_Unit, () => {
						// The finger is removed after the enhance tree is shown, but only once the
						// soul-board tutorial is no longer active.
						if (!Singleton<GlobalDataManager>.I.m_Tutorial.IsUnitEnahnaceTutorial ()) {						
							if (m_TutorialFinger != null) {
								GameObject.Destroy (m_TutorialFinger);
								m_TutorialFinger = null;
							}
						}
					});
				};
				owner.m_InnUnitBar.m_OnClickCostumeChange = (item) => {
					if (item != null && Singleton<OutGameManager>.IsValid ()) {
						owner.m_StateContext.ChangeState (State.CostumeChange);
					}
				};
                owner.m_InnUnitBar.onClickEquipmentSet = (item) =>
                {
                    owner.m_StateContext.ChangeState(State.EquipmentSet);
                };
			}
			
			// 酒場へ入る前にミッションが止まっているとボタンをタップさせないようにする(仮)
			owner.MenuInnTop.ButtonDeckEdit.gameObject.SetActive (Singleton<GlobalDataManager>.I.m_Tutorial.IsEnableInnDeckEdit ());
			// The visibility of the deck-edit and weapon buttons follows the tutorial's enable
			// checks each time the view refreshes.
			owner.MenuInnTop.ButtonWeapon.gameObject.SetActive (Singleton<GlobalDataManager>.I.m_Tutorial.IsEnableInnWeaponShop ());

			TutorialCostume ();
		}

		/// <summary>
		/// Swaps the slots of two characters, walks both to their new stand positions, and
		/// refreshes the view. For example, a start at 2 and an end at 0 leave the start in slot 0
		/// and the end in slot 2.
		/// </summary>
		private void ReplaceCharacterPlacement (CharacterInfo startInfo, CharacterInfo endInfo)
		{
			if (startInfo == null || endInfo == null) {
				return;
			}

			if (startInfo.m_PlacementIndex == endInfo.m_PlacementIndex) {
				return;
			}

			int idx = startInfo.m_PlacementIndex;
			startInfo.m_PlacementIndex = endInfo.m_PlacementIndex;
			endInfo.m_PlacementIndex = idx;

			owner.WalkCharacter (startInfo, CharacterInfo.CharaStandPosTable [startInfo.m_PlacementIndex]);
			owner.WalkCharacter (endInfo, CharacterInfo.CharaStandPosTable [endInfo.m_PlacementIndex]);

			UpdateInnTopView ();
		}

		private void FillCharacterPlacementIndex ()
		{
			// Valid infos are sorted by their current slot, and invalid ones are given the key
			// Count so they sort after all valid ones; OrderBy is stable, so ties keep their
			// order. For example, valid infos at 0 and 3 with invalid ones at 1 and 2 renumber the
			// valid ones to 0 and 1 and the invalid ones to 2 and 3.
			var tmps = owner.m_InnCharacterInfos.OrderBy (w => !w.IsValid () ? owner.m_InnCharacterInfos.Count : w.m_PlacementIndex);
			foreach (var v in tmps.Select ((v, i) => new {v, i})) {
				v.v.m_PlacementIndex = v.i;
			}
		}

		private void RotationCharacterPlacement (bool isLeft)
		{
			// workIdxs holds one target slot per valid character, in the same order as
			// characterInfoList.
			List<int> workIdxs = new List<int> ();

			List<CharacterInfo> characterInfoList = owner.m_InnCharacterInfos.FindAll (u => u.IsValid ());
			foreach (var v in characterInfoList.Select ((v, i) => new {v, i})) {
				List<int> candidateIdxs = new List<int> ();
				// Each slot lists the other slots in rotation order, with its own slot last, and
				// the first occupied one wins. The left cycle is 0→1→3→2→0 and the right cycle is
				// its reverse, 0→2→3→1→0. For example, with valid characters at 0, 1 and 2
				// rotating left, 0 goes to 1, 1 skips the empty 3 and goes to 2, and 2 goes to 0.
				if (isLeft) {
					switch (v.v.m_PlacementIndex) {
					case 0:
						candidateIdxs.Add (1);
						candidateIdxs.Add (3);
						candidateIdxs.Add (2);
						candidateIdxs.Add (v.v.m_PlacementIndex);
						break;
					case 1:
						candidateIdxs.Add (3);
						candidateIdxs.Add (2);
						candidateIdxs.Add (0);
						candidateIdxs.Add (v.v.m_PlacementIndex);
						break;
					case 2:
						candidateIdxs.Add (0);
						candidateIdxs.Add (1);
						candidateIdxs.Add (3);
						candidateIdxs.Add (v.v.m_PlacementIndex);
						break;
					case 3:
						candidateIdxs.Add (2);
						candidateIdxs.Add (0);
						candidateIdxs.Add (1);
						candidateIdxs.Add (v.v.m_PlacementIndex);
						break;
					}
				} else {
					switch (v.v.m_PlacementIndex) {
					case 0:
						candidateIdxs.Add (2);
						candidateIdxs.Add (3);
						candidateIdxs.Add (1);
						candidateIdxs.Add (v.v.m_PlacementIndex);
						break;
					case 1:
						candidateIdxs.Add (0);
						candidateIdxs.Add (2);
						candidateIdxs.Add (3);
						candidateIdxs.Add (v.v.m_PlacementIndex);
						break;
					case 2:
						candidateIdxs.Add (3);
						candidateIdxs.Add (1);
						candidateIdxs.Add (0);
						candidateIdxs.Add (v.v.m_PlacementIndex);
						break;
					case 3:
						candidateIdxs.Add (1);
						candidateIdxs.Add (0);
						candidateIdxs.Add (2);
						candidateIdxs.Add (v.v.m_PlacementIndex);
						break;
					}
				}

				// Targets are chosen before any index changes, so these lookups read the old
				// placement.
				foreach (int idx in candidateIdxs) {
					CharacterInfo tmpInfo = owner.GetCharacterInfoByPlacementIndex (idx);
					if (!tmpInfo.IsValid ()) {
						continue;
					}

					workIdxs.Add (idx);
					break;
				}
			}

			// New slots are applied only when every valid character found a target. A placement
			// index outside 0–3 has no candidates, so the counts differ and nothing moves.
			if (workIdxs.Count == characterInfoList.Count) {
				foreach (var v in characterInfoList.Select ((v, i) => new {v, i})) {
					// A character whose target is its current slot is skipped and does not walk.
					if (v.v.m_PlacementIndex == workIdxs [v.i]) {
						continue;
					}

					
					v.v.m_PlacementIndex = workIdxs [v.i];
					owner.WalkCharacter (v.v, CharacterInfo.CharaStandPosTable [v.v.m_PlacementIndex]);
				}
			}

			UpdateInnTopView ();
		}
		
		/// <summary>
		/// For the listed next states, the menus and buttons slide off-screen, the characters walk
		/// out, and the method waits one second. Any other next state skips the animation, but
		/// tutorial cleanup and Close always run.
		/// </summary>
		public override IEnumerator CloseImp (State nextState, Action onComplete)
		{
			if (EnumExtension.In (nextState, 
			                      State.InnCardEdit,
			                      State.InnWeaponEdit,
			                      State.CardTrade, 
			                      State.CostumeChange, 
			                      State.EquipmentSet
								  )) {
				// Only the costume-change transition also hides the bottom menu.
				if (EnumExtension.In (nextState, State.CostumeChange)) {
					Singleton<OutGameManager>.I.Menu.ScreenOutBottomMenu ();
				}
			
				Singleton<OutGameManager>.I.Menu.ScreenOutTopMenu ();

				if (owner.MenuInnTop.PivotButtonDeckEdit != null) {
					owner.MenuInnTop.PivotButtonDeckEdit.transform.localPosition = new Vector3 (0, 0, 0);
					// The deck-edit pivot is reset to the origin and slides to x = -960, and the
					// weapon pivot slides to +960, both over 1.0 second.
					iTween.MoveTo (owner.MenuInnTop.PivotButtonDeckEdit, iTween.Hash (
						"x", -960,
						"islocal", true,
						"time", 1.0f,
						"easetype", iTween.EaseType.easeOutQuad
					));
				}
				
				if (owner.MenuInnTop.PivotButtonWeapon != null) {
					owner.MenuInnTop.PivotButtonWeapon.transform.localPosition = new Vector3 (0, 0, 0);
					iTween.MoveTo (owner.MenuInnTop.PivotButtonWeapon, iTween.Hash (
						"x", 960,
						"islocal", true,
						"time", 1.0f,
						"easetype", iTween.EaseType.easeOutQuad
					));
				}

				owner.m_PlaceInnTopUserInfo.transform.localPosition = new Vector3 (0, 0, 0);
				iTween.MoveTo (owner.m_PlaceInnTopUserInfo, iTween.Hash (
					"x", -960,
					"islocal", true,
					"time", 1.0f,
					"easetype", iTween.EaseType.easeOutQuad
				));

				foreach (var charaInfo in owner.m_InnCharacterInfos) {
					owner.WalkCharacter (charaInfo, CharacterInfo.PosTopCharaOut, 1);
				}

				// This wait matches the 1.0-second tweens, so Close runs after the slide-out has
				// finished.
				yield return new WaitForSeconds (1);
			}

			// Both kinds of tutorial finger and the talk are destroyed before the state closes, so
			// none of them carries over into the next state.
			foreach (var fingerObj in m_TutorialFingers) {
				GameObject.Destroy (fingerObj);
			}
			m_TutorialFingers.Clear ();

			if (m_TutorialFinger != null) {
				GameObject.Destroy (m_TutorialFinger);
				m_TutorialFinger = null;
			}

			DestroySimpleTalk ();
			
			Close (nextState, onComplete);
			yield break;
		}

		/// <summary>
		/// Turns the overall overlay off, the reverse of the SetOverAll(true) call made when the
		/// card-edit state opens.
		/// </summary>
		private void DisableOverAll ()
		{
			owner.SetOverAll (false);
		}
	}

	/// <summary>
	/// カード編成
	/// </summary>
	public partial class State_InnCardEdit : State_Base {
		private UI_SimpleTalk m_SimpleTalk;
		private System.Action m_ForceAction = null;

		private float m_BlurInTime = 0.5f;
		private float m_BlurOutTime = 0.3f;

		private List<GameObject> m_TutorialFingers = new List<GameObject> ();

		/// <summary>
		/// Closes the top menu, opens the bottom menu, and shows the inn and card-edit areas while
		/// hiding the player camera. It then turns the overall overlay on and runs OpenImp as a
		/// coroutine started through owner.
		/// </summary>
		public override void Open ()
		{
			Singleton<OutGameManager>.I.Menu.CloseTopMenu ();
			Singleton<OutGameManager>.I.Menu.OpenBottomMenu ();
			
			owner.m_PlaceInn.SetActive (true);
			owner.m_PlaceInnCardEdit.SetActive (true);
			owner.m_InnPlayerCamera.gameObject.SetActive (false);
			owner.SetOverAll (true);
			owner.StartCoroutine (OpenImp ());
		}
	}
}
