/*
 * Drives the inn and weapon-shop screens of UI_Inn through nested state classes, each switched by
 * owner.m_StateContext.ChangeState. Each state's Open turns on its place objects and menus, often
 * starts a blur-in coroutine on the inn background camera, and hands callbacks to list, detail or
 * talk widgets; those callbacks later change the state again. The card-edit and weapon-edit Close
 * paths clear OutGameManager.I.m_OnChangeScene, tear down their widgets, blur out only when a real
 * next state follows, destroy the BlurEffect added on open, and then call base.Close. The
 * card-edit, weapon-top and weapon-enhance states also drive tutorial fingers and talk windows.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public partial class UI_Inn : UIController {

	public partial class State_InnCardEdit : State_Base
	{
		/// <summary>
		/// Blurs the background fully in before anything else, then wires the edit list's
		/// soul-tree, weapon and accessory callbacks and opens it with the current deck's units. A
		/// normal finish and a forced scene change both leave through the same Open close callback,
		/// which picks the next step.
		/// </summary>
		private IEnumerator OpenImp()
		{
			BlurEffect blur = owner.m_InnBGCamera.gameObject.AddComponent<BlurEffect>();
			yield return owner.StartCoroutine( owner.ExecuteBlurAndAlpha(blur, 
			                  new BlurConfig { time = m_BlurInTime, valueTo = 1.0f, doChangeAlpha = true }
			              ) );
			
			// Wraps the list's onclose so the edit list is told to close only after the enhance
			// tree reports that it has finished.
			System.Action<UnitModel.Param, System.Action> openSoulTree = delegate(UnitModel.Param unit, System.Action onclose) {
				System.Action onComplete = delegate {
					onclose();
				};
				owner.ShowEnhanceTree(unit, onComplete);
			};
			owner.m_InnUnitEditList.m_OpenSoulTree = openSoulTree;
			owner.m_InnUnitEditList.m_OpenWeaponEdit = owner.OpenWeaponEditInnCardEdit;
			owner.m_InnUnitEditList.m_OpenAccessoryEdit = owner.OpenAccessoryEditInnCardEdit;
			owner.m_InnUnitEditList.gameObject.SetActive (true);
			owner.m_InnUnitEditList.Open (
					GlobalDataManager.I.m_Player.CurrentDeck.units,
					delegate(UnitModel.Param based, UnitModel.Param[] units) { 
						// With no pending scene change this returns to InnTop; otherwise the
						// stored continuation runs instead, so the outer scene change can go on.
						if (m_ForceAction == null)
						{
							owner.m_StateContext.ChangeState( State.InnTop );
						}
						else
						{
							m_ForceAction();
						}
					}
			);
			// On a scene-change request the continuation is stored first and the list is then
			// cancelled, so the close callback above finds m_ForceAction set and calls it.
			OutGameManager.I.m_OnChangeScene = delegate(Action oncomplete) {
				m_ForceAction = oncomplete;
				owner.m_InnUnitEditList.m_isChangingSceneInParty = true;
				owner.m_InnUnitEditList.OnCancelEvent(false);
			};

			owner.SetOverAll(false);
			TutorialDeckEditDescription();
		}
		/// <summary>
		/// The scene-change hook is cleared at once, before the coroutine starts, so no request can
		/// reach the list while it is being torn down.
		/// </summary>
		public override void Close(State nextState, System.Action onComplete)
		{
			OutGameManager.I.m_OnChangeScene = null;
			owner.StartCoroutine(CloseImp(nextState, onComplete));
		}
		private IEnumerator CloseImp(State nextState, System.Action onComplete)
		{
			owner.SetOverAll(true);
			bool enable = true;
			// Polls at each end of frame until the favorite-update request calls back; nothing
			// else is torn down before that.
			OutGameManager.I.RequestCardUpdateFavorite( () => { enable = false; } );
			while( enable ) yield return new WaitForEndOfFrame();
			// Removes the tutorial fingers and talk window that TutorialDeckEditDescription may
			// have created.
			foreach(var obj in m_TutorialFingers)
			{
				GameObject.Destroy(obj);
			}
			m_TutorialFingers.Clear();
			if(m_SimpleTalk != null)
			{
				GameObject.Destroy(m_SimpleTalk.gameObject);
				m_SimpleTalk = null;
			}
			owner.m_InnUnitEditList.Clear();
			owner.m_InnUnitEditList.gameObject.SetActive (false);

			BlurEffect blur = owner.m_InnBGCamera.gameObject.GetComponent<BlurEffect>();
			// Blur-out runs only when moving to a real state; with State.None the animation is
			// skipped but the BlurEffect is still destroyed.
			if (nextState != State.None ) 
			{
				yield return owner.StartCoroutine( owner.ExecuteBlurAndAlpha(blur, 
				                         new BlurConfig { time = m_BlurOutTime, valueFrom = 1.0f, blurSpread = 1.0f, doChangeAlpha = true }
				                        ));
			}
			GameObject.Destroy(blur);

			owner.SetOverAll(false);
			// Turns the player camera and every loaded character back on for the inn view.
			owner.m_InnPlayerCamera.gameObject.SetActive(true);
			owner.m_InnCharacterInfos.ForEach(info =>
			{
				if(info.m_Character != null)
				{
					info.m_Character.gameObject.SetActive(true);
				}
			});
			base.Close (nextState, onComplete);
		}
		/// <summary>
		/// Reloads the inn characters only when the deck's hand units changed, then opens the unit
		/// bar for the unit at placement 0.
		/// </summary>
		private void UpdateChara()
		{
			var units = GlobalDataManager.I.m_Player.CurrentDeck.HandUnits;
			// Unequal counts force a reload; with equal counts each stored ueId is compared with
			// units at the same index. Example: stored [a, b] against hand [a, c] sets bUpdate at
			// index 1.
			bool bUpdate = !owner.m_LastHandUnitUeIds.Count.Equals(units.Count);
			if(bUpdate == false)
			{
				foreach (var p in owner.m_LastHandUnitUeIds.Select((v, i) => new { v, i }))
				{
					bUpdate |= units[p.i].ueId != p.v;
				}
			}
			if(bUpdate)
			{
				// After loading, each placed character walks to the stand position for its
				// placement index over 1.0.
				owner.LoadAsyncCharacter(units, () => {
					foreach (var info in owner.m_InnCharacterInfos)
					{
						if (info.m_Character != null)
						{
							owner.WalkCharacter(info, CharacterInfo.CharaStandPosTable[info.m_PlacementIndex], 1.0f);
						}
					}
				});
			}
			// GetCharacterInfoByPlacementIndex(0) is dereferenced without a null check, so a
			// placement 0 entry must exist.
			var unit = owner.GetCharacterInfoByPlacementIndex(0).m_Unit;
			if (unit != null)
			{
				owner.m_InnCurrentUnitUeId = unit.ueId;
				owner.m_InnUnitBar.Open(unit);
				owner.m_InnUnitBar.m_OnClickWeaponChange = (UI_UnitBar item) =>
				{
					owner.m_StateContext.ChangeState(State.InnWeaponEdit);
				};
				owner.m_InnUnitBar.m_OnClickShowEnhanceTree = (UI_UnitBar item) => 
				{
					owner.ShowEnhanceTree(owner.GetCharacterInfoByPlacementIndex(0).m_Character, item.m_Unit, null);
				};
			}
		}

		void TutorialDeckEditDescription()
		{
			// Runs only while the deck-select tutorial is active and "card_edit" is not yet
			// recorded as read.
			if (GlobalDataManager.I.m_Tutorial.IsDeckSelectTutorial() && !GlobalDataManager.I.m_CommonSaveData.read.IsTutorial("card_edit"))
			{
				GameObject fingerObj0 = Instantiate(Resources.Load("UI/Prefabs/UI_Finger")) as GameObject;
				fingerObj0.transform.parent = owner.m_InnUnitEditList.transform;
				fingerObj0.gameObject.layer = owner.m_InnUnitEditList.gameObject.layer;
				fingerObj0.transform.localScale = Vector3.one;
				// Both fingers start 1440 units below the list's origin and stay there until a
				// talk page gives them a target.
				fingerObj0.transform.localPosition = Vector3.down * 1440f;
				UI_Finger finger0 = fingerObj0.GetComponent<UI_Finger>();
				m_TutorialFingers.Add(fingerObj0);

				GameObject fingerObj1 = Instantiate(Resources.Load("UI/Prefabs/UI_Finger")) as GameObject;
				fingerObj1.transform.parent = owner.m_InnUnitEditList.transform;
				fingerObj1.gameObject.layer = owner.m_InnUnitEditList.gameObject.layer;
				fingerObj1.transform.localScale = Vector3.one;
				fingerObj1.transform.localPosition = Vector3.down * 1440f;
				m_TutorialFingers.Add(fingerObj1);

				GameObject obj = Instantiate(Resources.Load("UI/Prefabs/UI_SimpleTalk")) as GameObject;
				obj.transform.parent = Singleton<UIManager>.I.SystemGUICamera.transform;
				obj.transform.localScale = Vector3.one;
				m_SimpleTalk = obj.GetComponent<UI_SimpleTalk>();
				UI_SimpleTalk.OpenInfo info = new UI_SimpleTalk.OpenInfo();
				UI_SimpleTalk.PageInfo pageInfo0 = new UI_SimpleTalk.PageInfo();
				pageInfo0.m_Body = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.TUTO_TALK_DECK_STOCK);
				pageInfo0.SetCharacter(10400010);
				pageInfo0.m_OnStart = delegate()
				{
					// Index 1 is the second stock item, so the stock list needs at least two
					// entries when this page starts.
					finger0.m_ConstTarget = owner.m_InnUnitEditList.StockUnitListItems[1].gameObject;
				};
				info.m_PageInfos.Add(pageInfo0);
				UI_SimpleTalk.PageInfo pageInfo1 = new UI_SimpleTalk.PageInfo();
				pageInfo1.m_Body = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.TUTO_TALK_DECK_SELECT);
				pageInfo1.SetCharacter(10400010);
				// Flips the window's vertical position for this page.
				pageInfo1.m_WindowPos.y *= -1.0f;
				pageInfo1.m_OnStart = delegate()
				{
					finger0.m_ConstTarget = owner.m_InnUnitEditList.SelectUnitListItems[1].gameObject;
				};
				info.m_PageInfos.Add(pageInfo1);
				// When the first talk closes, the finger drops its fixed target and tweens from
				// stock item 1 to select item 1 every 1.5, looping, to show the drag.
				m_SimpleTalk.Open(info, delegate() {
					m_SimpleTalk.gameObject.SetActive(false);
					finger0.m_ConstTarget = null;
					fingerObj0.transform.position = owner.m_InnUnitEditList.StockUnitListItems[1].transform.position;
					iTween.MoveTo(fingerObj0, iTween.Hash("position", owner.m_InnUnitEditList.SelectUnitListItems[1].transform.position, "time", 1.5f, "looptype", iTween.LoopType.loop));
				}
				);

				// Runs on every selection but does nothing until at least two units are selected.
				owner.m_InnUnitEditList.m_OnSetSelectUnit = delegate(UI_UnitListItem item) {
					if (owner.m_InnUnitEditList.SelectUnits.Length < 2)
					{
						return;
					}
					iTween.Stop(fingerObj0);
					// Stops the looping tween and moves both fingers 1440 down in world space, no
					// longer relative to the list.
					fingerObj0.transform.position = Vector3.down * 1440f;
					fingerObj1.transform.position = Vector3.down * 1440f;
					UI_SimpleTalk.OpenInfo info2 = new UI_SimpleTalk.OpenInfo();
					UI_SimpleTalk.PageInfo pageInfo2 = new UI_SimpleTalk.PageInfo();
					pageInfo2.m_Body = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.TUTO_TALK_DECK_SUBMIT_0);
					pageInfo2.SetCharacter(10400010);
					info2.m_PageInfos.Add(pageInfo2);
					UI_SimpleTalk.PageInfo pageInfo3 = new UI_SimpleTalk.PageInfo();
					pageInfo3.m_Body = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.TUTO_TALK_DECK_SUBMIT_1);
					pageInfo3.SetCharacter(10400010);
					pageInfo3.m_OnStart = delegate()
					{
						// The last page points finger0 at the OK button.
						fingerObj0.transform.position = owner.m_InnUnitEditList.m_ButtonOK.transform.position;
					};
					info2.m_PageInfos.Add(pageInfo3);
					m_SimpleTalk.gameObject.SetActive(true);
					m_SimpleTalk.Open(info2, delegate() {
						m_SimpleTalk.gameObject.SetActive(false);
						// The tutorial is recorded as read only when this second talk closes;
						// leaving earlier means it shows again next time.
						Singleton<GlobalDataManager>.I.m_CommonSaveData.read.SetTutorial("card_edit");
					}
					);
					// Removing the handler makes the second talk open just once.
					owner.m_InnUnitEditList.m_OnSetSelectUnit = null;
				};
			}
		}
	}

	public class State_InnSoulTree : State_Base
	{
		public State_InnSoulTree()
		{
		}
		public override void Open()
		{
		}
		public override void Close(State nextState, System.Action onComplete)
		{
		}
	}

	// 宿屋-武器編集
	public class State_InnWeaponEdit : State_Base
	{
		public State_InnWeaponEdit()
		{
		}
		/// <summary>
		/// Swaps to the bottom menu and calls SetOverAll(true) until OpenImp finishes its blur and
		/// opens the equipment editor.
		/// </summary>
		public override void Open()
		{
			Singleton<OutGameManager>.I.Menu.CloseTopMenu();
			Singleton<OutGameManager>.I.Menu.OpenBottomMenu();
			owner.m_PlaceInn.SetActive(true);
			owner.m_PlaceInnWeaponEdit.SetActive(true);
			owner.SetOverAll(true);
			owner.StartCoroutine(OpenImp());
		}
		private IEnumerator OpenImp()
		{
			BlurEffect blur = owner.m_InnBGCamera.gameObject.AddComponent<BlurEffect>();
			const float kTime = 0.5f;
			yield return owner.StartCoroutine( owner.ExecuteBlurAndAlpha(blur, 
			                                                             new BlurConfig { time = kTime, valueTo = 1.0f, doChangeAlpha = true }
			                                                             ) );

			// 戻す
			foreach (var info in owner.m_InnCharacterInfos)
			{
				if (info.m_Character != null)
				{
					// Puts every loaded character's hierarchy back on the "Default" layer before
					// the equipment editor opens.
					Util.SetLayerInChildren(info.m_Character.transform, "Default");
				}
			}

			var unit = owner.m_InnCurrentUnit;
			System.Action onClose = ()=>{
				owner.m_StateContext.ChangeState(State.InnTop);
			};
			// Edits m_InnCurrentUnit; closing the editor returns to InnTop, which runs this
			// state's Close.
			owner.ShowEquipmentEdit(unit, new ShowEquipmentEditConfig(), onClose);

			owner.SetOverAll(false);
		}
		public override void Close(State nextState, System.Action onComplete)
		{
			OutGameManager.I.m_OnChangeScene = null;
			owner.StartCoroutine(Close_Impl (nextState, onComplete));
		}
		/// <summary>
		/// Clears and hides both the weapon and accessory lists, then handles the blur the same way
		/// card-edit does.
		/// </summary>
		private IEnumerator Close_Impl(State nextState, System.Action onComplete)
		{
			owner.SetOverAll(true);
			owner.m_InnWeaponEditList.ClearList();
			owner.m_InnWeaponEditList.gameObject.SetActive (false);
			owner.m_AccessoryEquipList.ClearList();
			owner.m_AccessoryEquipList.gameObject.SetActive (false);

			BlurEffect blur = owner.m_InnBGCamera.gameObject.GetComponent<BlurEffect>();
			if (nextState != State.None)
			{
				yield return owner.StartCoroutine(owner.ExecuteBlurAndAlpha(blur, 
				                 new BlurConfig { blurSpread = 1.0f, doChangeAlpha = true, valueFrom = 1.0f, time = 0.5f }
				                 ));
			}
			else
			{
				// With no next state, any tween still running on the camera object, such as an
				// unfinished blur-in, is stopped before the BlurEffect is destroyed.
				iTween.Stop(blur.gameObject);
			}
			GameObject.Destroy(blur);

			owner.SetOverAll(false);
			base.Close (nextState, onComplete);
		}
	}

	// 宿屋-出
	public class State_InnExit : State_Base
	{
		public State_InnExit()
		{
		}
		/// <summary>
		/// Hides both menus and keeps the inn shown while the scene changes to Area.
		/// </summary>
		public override void Open()
		{
			Singleton<OutGameManager>.I.Menu.CloseTopMenu();
			Singleton<OutGameManager>.I.Menu.CloseBottomMenu();
			owner.m_PlaceInn.SetActive(true);
			OutGameManager.I.ChangeScene(OutGameManager.Scene.Area, true);
		}
	}
	

	/***************************************************
	 * 武器屋
	 ***************************************************/
	
	// 武器屋-入場演出
	public class State_WeaponEnter : State_Base
	{
		public State_WeaponEnter()
		{
		}
		/// <summary>
		/// Hides the inn and its background camera, turns on the shop camera, and enters WeaponTop
		/// only after the In animation ends.
		/// </summary>
		public override void Open()
		{
			Singleton<OutGameManager>.I.Menu.CloseTopMenu();
			Singleton<OutGameManager>.I.Menu.CloseBottomMenu();
			owner.m_PlaceInn.SetActive(false);
			owner.m_PlaceWeapon.SetActive(true);
			owner.m_InnBGCamera.gameObject.SetActive(false);
			owner.m_WeaponShop.SetCameraActive(true);
			owner.m_WeaponShop.Play(UI_WeaponShop.Anim.In, () => {
				owner.m_StateContext.ChangeState(State.WeaponTop);
			});
		}
	}

	public class State_WeaponTop : State_Base
	{
		/// <summary>
		/// Action file played by OutGameManager for the trade-for-item tutorial.
		/// </summary>
		const string ACTION_FILE_WEAPON_TRADE_FOR_ITEM_OPEN = "act_01000045";

		List<GameObject> m_TutorialFingers = new List<GameObject>();

		public State_WeaponTop()
		{
		}
		public override void Open()
		{
			Singleton<OutGameManager>.I.Menu.OpenTopMenu();
			Singleton<OutGameManager>.I.Menu.OpenBottomMenu();

			owner.m_PlaceInn.SetActive(false);
			owner.m_PlaceWeapon.SetActive(true);
			owner.m_PlaceWeaponTop.SetActive(true);
			// Plays the exit animation of the sub-screen just left: Trade, TicketTrade, Custom and
			// Storage reuse Evolution_Out, and Combine reuses Enhance_Out. Any other previous
			// state, such as WeaponEnter, plays nothing.
			switch(owner.m_StateContext.m_OldState)
			{
			case State.WeaponEnhance:
				owner.m_WeaponShop.Play(UI_WeaponShop.Anim.Enhance_Out, null);
				break;
			case State.WeaponEvolution:
				owner.m_WeaponShop.Play(UI_WeaponShop.Anim.Evolution_Out, null);
				break;
			case State.WeaponSell:
				owner.m_WeaponShop.Play(UI_WeaponShop.Anim.Sell_Out, null);
				break;
			case State.WeaponTrade:
			case State.WeaponTicketTrade:
				owner.m_WeaponShop.Play(UI_WeaponShop.Anim.Evolution_Out, null);
				break;
			case State.WeaponCustom:
				owner.m_WeaponShop.Play(UI_WeaponShop.Anim.Evolution_Out, null);
				break;
			case State.WeaponCombine:
				owner.m_WeaponShop.Play(UI_WeaponShop.Anim.Enhance_Out, null);
				break;
			case State.WeaponStorage:
				owner.m_WeaponShop.Play(UI_WeaponShop.Anim.Evolution_Out, null);
				break;
			default:
				break;
			}
			SetupTutorial();
			if (owner.MenuWeaponTop != null)
			{
				owner.MenuWeaponTop.Setup(owner.m_DeckInfoModel, owner.m_Assets);
			}
		}
		public override void Close(State nextState, System.Action onComplete)
		{
			// Destroys the fingers created by the tutorial before the base close.
			foreach (var item in m_TutorialFingers)
			{
				GameObject.Destroy(item);
			}
			m_TutorialFingers.Clear();
			base.Close(nextState, onComplete);
		}
		// 武器屋トップのメニュー: 押したボタンの画面へ
		public override void OnButton(GameObject buttonObj)
		{
			UI_InnWeaponTop menu = owner.MenuWeaponTop;
			// The first button that matches wins; the ticket-trade button is found through
			// GetButtonTicketTradeObject. Any other button gives State.None and is ignored.
			State next = buttonObj == menu.ButtonEnhance.gameObject ? State.WeaponEnhance
				: buttonObj == menu.ButtonEvolve.gameObject ? State.WeaponEvolution
				: buttonObj == menu.ButtonSell.gameObject ? State.WeaponSell
				: buttonObj == menu.ButtonTrade.gameObject ? State.WeaponTrade
				: buttonObj == menu.GetButtonTicketTradeObject() ? State.WeaponTicketTrade
				: buttonObj == menu.ButtonCustom.gameObject ? State.WeaponCustom
				: buttonObj == menu.ButtonCombine.gameObject ? State.WeaponCombine
				: buttonObj == menu.ButtonStorage.gameObject ? State.WeaponStorage
				: State.None;
			if (next != State.None)
			{
				owner.m_StateContext.ChangeState(next);
			}
		}
		void SetupTutorial()
		{
			// The enhance tutorial takes priority; the trade-for-item tutorial is checked only
			// when it is inactive.
			if(GlobalDataManager.I.m_Tutorial.IsWeaponEnhanceTutorial())
			{
				m_TutorialFingers.Add(this.CreateFinger(owner.MenuWeaponTop.ButtonEnhance.gameObject));
			}
			else if (Singleton<GlobalDataManager>.I.IsTutorialWeaponTradeForItemValid())
			{
				this.StartTutorialForWeaponTradeForItem();
			}
		}
		GameObject CreateFinger(GameObject parent)
		{
			var finger = UI_Finger.Create();
			finger.transform.SetParentAndReset(parent.transform);
			return finger.gameObject;
		}

		void StartTutorialForWeaponTradeForItem()
		{
			// The tutorial is marked read before its action plays, so it starts once; the finger
			// on the ticket-trade button is added after the action completes.
			Singleton<GlobalDataManager>.I.SetReadTutorialWeaponTradeForItem();
			Singleton<OutGameManager>.I.PlayAction(ACTION_FILE_WEAPON_TRADE_FOR_ITEM_OPEN, () => {
				m_TutorialFingers.Add(this.CreateFinger(owner.MenuWeaponTop.GetButtonTicketTradeObject()));
			}, null, true, true);
		}
	}

	// 武器屋-強化
	public partial class State_WeaponEnhance : State_EvolEnhance
	{
		/// <summary>
		/// At most one detail panel is kept; any earlier one is destroyed before a new one is made.
		/// </summary>
		UI_WeaponEnhanceDetail	m_WeaponEnhanceDetail;

		UI_SimpleTalk m_SimpleTalk;

		public State_WeaponEnhance()
		{
		}
		public override void Open()
		{
			Singleton<OutGameManager>.I.Menu.CloseTopMenu();
			Singleton<OutGameManager>.I.Menu.OpenBottomMenu();
			owner.m_PlaceInn.SetActive(false);
			owner.m_PlaceWeapon.SetActive(true);
			owner.m_PlaceWeaponCreate.SetActive(true);
			owner.m_WeaponShop.Play(UI_WeaponShop.Anim.Enhance_In, null);
			owner.m_WeaponEnhanceList.gameObject.SetActive(true);
			
			// Reads and clears the last enhanced weapon so the evolution prompt appears only once
			// per enhancement. Example: wId 12, level 50 of levelMax 50, evolve 1 opens the
			// dialog; level 49 opens the list instead.
			WeaponModel.Param tryEvolWeapon = GlobalDataManager.I.m_LastEnhancedWeapon;
			GlobalDataManager.I.m_LastEnhancedWeapon = null;
				
			if(tryEvolWeapon != null 
			   && tryEvolWeapon.wId > 0
			   && tryEvolWeapon.level == tryEvolWeapon.levelMax
			   && tryEvolWeapon.evolve > 0)
			{
				OpenUrgeEvolutionDialog(tryEvolWeapon);
			}
			else
			{
				owner.m_WeaponEnhanceList.UpdateMoney(0);
				List<UnitModel.Param> equipments = new List<UnitModel.Param>();
				GlobalDataManager.I.m_Player.decks.ForEach(deck =>
				{
					// Units whose uwId is the string "0" are left out; the others from every deck
					// are passed with the stock weapons.
					var loadUnits = deck.units.Where(u => u.uwId != "0");
					equipments.AddRange(loadUnits);
				});
				owner.m_WeaponEnhanceList.Open(GlobalDataManager.I.m_Player.stockWeapons, Vector3.zero, equipments, null, false);
				// Closing the list with a weapon opens its detail; closing with null returns to
				// WeaponTop through OpenDetailProc.
				owner.m_WeaponEnhanceList.m_OnClose = (WeaponModel.Param weapon) =>
				{
					// 詳細表示リクエスト
					OpenDetailProc(weapon);
				};

				TutorialSimpleTalk();
			}

			// On a scene change the list is first allowed to push its weapon update when it is
			// active; otherwise the change goes on at once.
			OutGameManager.I.m_OnChangeScene = (System.Action oncomplete) => {
				if(owner.m_WeaponEnhanceList.isActiveAndEnabled) {
					owner.m_WeaponEnhanceList.menuButtonWeaponUpdate(oncomplete);
				} else {
					oncomplete();
				}
			};
		}
		
		/// <summary>
		/// Yes stores the weapon for evolution and fades into WeaponEvolution. No calls Open again,
		/// which shows the list because m_LastEnhancedWeapon was already cleared.
		/// </summary>
		private void OpenUrgeEvolutionDialog(WeaponModel.Param weapon)
		{
			if (weapon == null)
			{
				return;
			}
			owner.m_WeaponEnhanceList.SetWeaponStatus(weapon);

			// 最大LVまで育てた際、以降は進化する/しない選択を促すメッセージを表示し、選択に応じて
			// 進化シーンor強化武器のままのどちらかへ遷移します
			string message = string.Format(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.WEAPON_EVOL_AFTER_MAX_ENHANCE_CONFIRM), weapon.name);

			Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, message, (ans) =>
			{
				if (ans == Dialog.Result.Yes)
				{
					GlobalDataManager.I.m_LastEvolvedWeapon = weapon;
					GlobalDataManager.I.m_LastEnhancedWeapon = null;
					Singleton<TransitionManager>.I.FadeInAndOut(
						0.0f,
						0.8f,
						()=>{
						owner.m_StateContext.ChangeState(State.WeaponEvolution);
					});
				}
				else
				{
					Open();
				}
			}, false);
		}

		private void OpenDetailProc(WeaponModel.Param weapon)
		{
			// Asks the server for the weapon's leveled-up data first; a failed request or a null
			// weapon sends the player back to WeaponTop.
			if(weapon != null)
			{
				if(m_WeaponEnhanceDetail != null)
				{
					GameObject.Destroy(m_WeaponEnhanceDetail.gameObject);
					m_WeaponEnhanceDetail = null;
				}

				// 強化後データ問い合わせ
				PullWeaponCompoData(
					weapon, 
					// 結果通知ゲートウェイ
					(bool bSuccess, DeckGetCompoWeaponDataListModel.Param LeveledUpData) =>
					{
						if (bSuccess)
						{
							OpenDetail(
								weapon, 
								LeveledUpData, 
								() =>
								{
									// 強化後コールバック
									owner.m_WeaponEnhanceList.UpdateTutorialFinger();
								}
							);
						}
						else
						{
							owner.m_StateContext.ChangeState(State.WeaponTop);
						}
					}
				);
			}
			else
			{
				owner.m_StateContext.ChangeState(State.WeaponTop);
			}
		}

		/// <summary>
		/// Builds the detail panel under the enhance list and fills it with the weapon and, when
		/// present, its next-level data. Decide with enough cost asks for confirmation; otherwise a
		/// warning names the level limit first, then gold. Back destroys the panel and reopens the
		/// list through Open.
		/// </summary>
		private void OpenDetail(WeaponModel.Param weapon, DeckGetCompoWeaponDataListModel.Param leveledUpData, System.Action onEnhanced)
		{
			GameObject obj = Instantiate(Resources.Load("UI/Prefabs/UI_WeaponEnhanceDetail")) as GameObject;
			obj.transform.parent = owner.m_WeaponEnhanceList.transform;
			obj.transform.localScale = Vector3.one;
			obj.transform.position = Vector3.zero;
			m_WeaponEnhanceDetail = obj.GetComponent<UI_WeaponEnhanceDetail>();
			m_WeaponEnhanceDetail.m_Weapon = weapon;
			if(leveledUpData != null)
			{
				m_WeaponEnhanceDetail.mNextLevelDataList = leveledUpData.compoWeapons;
			}
			m_WeaponEnhanceDetail.m_OnButton = (UI_WeaponEnhanceDetail d, bool bDecide) => 
			{
				if(bDecide)
				{
					if(m_WeaponEnhanceDetail.mEnoughCost)
					{
						string message = string.Format(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.WEAPON_ENHANCE_CONFIRM), weapon.name);
						Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, message, (Dialog.Result ans) =>
						{
							if(ans == Dialog.Result.No)
							{
								return;
							}
							
							// Enhances by the count chosen on the detail panel at the time the
							// player answers Yes.
							RequestCompoProc(weapon, m_WeaponEnhanceDetail.m_LevelUpCount, onEnhanced);
						}, false);
					}
					else
					{
						string message = string.Empty;
							
						if(!m_WeaponEnhanceDetail.mEnoughLevel)
						{
							message += Singleton<MessageManager>.I.GetMessage(Message.Common_msg.WEAPON_ENHANCE_WARN_LIMIT);
						}
						else if(!m_WeaponEnhanceDetail.mEnoughGold)
						{
							message += Singleton<MessageManager>.I.GetMessage(Message.Common_msg.WEAPON_GOLD_SHORTAGE);
						}
						
						Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, message, null, false);
					}
				}
				else
				{
					if(m_WeaponEnhanceDetail!=null)
					{
						GameObject.Destroy(m_WeaponEnhanceDetail.gameObject);
						m_WeaponEnhanceDetail = null;
					}
					
					Open();
				}
			};
			m_WeaponEnhanceDetail.Open();
		}

		/// <summary>
		/// Sends the weapon's uwId and level-up count. On success the enhanced weapon is kept and
		/// an exec action is stored on the owner before switching to WeaponEnhanceExec: it plays
		/// the enhance animation and returns to WeaponEnhance, or repeats the same request on the
		/// new weapon through its second callback. On failure only the detail panel is removed.
		/// </summary>
		private void RequestCompoProc(WeaponModel.Param weapon, int levelUpCount = 1, System.Action onComplete = null)
		{
			DeckCompoWeaponSendParam param = new DeckCompoWeaponSendParam();
			param.uwId = weapon.uwId;
			param.up = levelUpCount;
			RequestWeaponCompo(param, (bool bSuccess, WeaponModel.Param weaponOld, WeaponModel.Param weaponNew) => 
			{
				if(bSuccess)
				{
					// When WeaponEnhance reopens, this weapon is checked against its max level to
					// decide on the evolution prompt.
					GlobalDataManager.I.m_LastEnhancedWeapon = weaponNew;
					owner.m_WeaponCreateExecAction = () => 
					{
						owner.m_WeaponShop.PlayEnhance(weaponOld, weaponNew, 
						                               () => 
						                               {
							owner.m_StateContext.ChangeState(State.WeaponEnhance);
						}, 
						                               (System.Action oncomp) =>
						                               {
							RequestCompoProc(weaponNew, levelUpCount, onComplete);
						}
						);
					};
					owner.m_StateContext.ChangeState(State.WeaponEnhanceExec);
					if(m_WeaponEnhanceDetail != null)
					{
						GameObject.Destroy(m_WeaponEnhanceDetail.gameObject);
						m_WeaponEnhanceDetail = null;
					}

					if(onComplete != null)
					{
						onComplete();
					}
				}
				else
				{
					if(m_WeaponEnhanceDetail != null)
					{
						GameObject.Destroy(m_WeaponEnhanceDetail.gameObject);
						m_WeaponEnhanceDetail = null;
					}
				}
			});
		}
	}
}
