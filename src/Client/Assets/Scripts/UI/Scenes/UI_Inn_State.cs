/*
 * Runs the inn and weapon-shop screen as a state machine. StateContext.ChangeState lets the
 * current State_Base finish through its CloseImp coroutine, which runs on the owning UI_Inn. Only
 * in the completion callback does it build the next state by reflection from the State enum name,
 * record the previous kind and call Open. Every state gets the same owner, and through it
 * RequestStorageInfo caches the warehouse list so later states skip the network request.
 */
using System;
using System.Collections;
using UnityEngine;

public partial class UI_Inn : UIController
{
	/// <summary>
	/// 宿屋/武器屋の画面ステート. 値ごとに State_<名前> クラスが処理を受け持つ
	/// </summary>
	public enum State
	{
		None,
		InnEnter,
		InnTop,
		InnCardEdit,
		InnWeaponEdit,
		InnSoulTree,
		InnExit,
		CostumeChange,
		EquipmentSet,
		CardTrade,
		WeaponEnter,
		WeaponTop,
		WeaponEnhance,
		WeaponEnhanceExec,
		WeaponEvolution,
		WeaponEvolutionExec,
		WeaponSell,
		WeaponTrade,
		WeaponTicketTrade,
		WeaponTicketTradeExec,
		WeaponCustom,
		WeaponCustomExec,
		WeaponCombine,
		WeaponCombineExec,
		WeaponStorage,
		WeaponExit,
	}

	/// <summary>
	/// ステートの基底
	/// </summary>
	public class State_Base
	{
		public UI_Inn owner;

		/// <summary>ステート開始</summary>
		public virtual void Open()
		{
		}

		/// <summary>ステート終了の流れ (演出を待つなど). 最後に Close を呼ぶ</summary>
		public virtual IEnumerator CloseImp(State nextState, Action onComplete)
		{
			// Overrides may yield for effects first, but they must still end in Close; otherwise
			// onComplete never runs and the next state never opens.
			Close(nextState, onComplete);
			yield break;
		}

		/// <summary>ステート終了. 終わったら onComplete を呼ぶ</summary>
		public virtual void Close(State nextState, Action onComplete)
		{
			if (onComplete != null)
			{
				onComplete();
			}
		}

		/// <summary>ボタン (UI_Inn から現在のステートへ渡される)</summary>
		public virtual void OnButton(GameObject buttonObj)
		{
		}

		public virtual void OnButtonRelease(GameObject buttonObj)
		{
		}

		/// <summary>倉庫の武器・装飾品を取得 (取得済みならそのまま onComplete)</summary>
		protected void RequestStorageInfo(Action onComplete)
		{
			// The flag lives on the owner, so once any state has loaded storage, every later
			// caller gets its callback at once with no request.
			if (owner.IsCashedStorage)
			{
				if (onComplete != null)
				{
					onComplete();
				}
				return;
			}

			var send = new WarehouseListSendParam();
			send.warehouseId = 1;
			send.dataType = WarehouseListSendParam.DetailDataType;

			// Blocks input for the request. Success clears it, and so does declining the retry; a
			// Yes keeps it on across the repeated request.
			Singleton<UIManager>.I.CommonUI.FrontalCollider = true;
			Singleton<NetworkManager>.I.Request<WarehouseListSendParam, WarehouseListModel>(WarehouseListModel.URL, send, (ret) =>
			{
				if (ret.Error != App.Network.Error.None)
				{
					Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, ret.Error, (sel) =>
					{
						if (sel == Dialog.Result.Yes)
						{
							RequestStorageInfo(onComplete);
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

				// Storage lists go into the shared player data and the decks are rebuilt before
				// the cache flag is set and onComplete runs.
				Singleton<GlobalDataManager>.I.m_Player.storageWeapons = ret.result.weaponList;
				Singleton<GlobalDataManager>.I.m_Player.storageAccessories = ret.result.accessoryList;
				Singleton<GlobalDataManager>.I.m_Player.RefreshDecks();
				owner.IsCashedStorage = true;

				if (onComplete != null)
				{
					onComplete();
				}
			});
		}
	}

	/// <summary>
	/// ステートの切り替え
	/// </summary>
	public class StateContext
	{
		public UI_Inn owner;

		// 現在のステート
		public State_Base State;

		// 現在/ひとつ前のステートの種類
		public UI_Inn.State m_CurrentState = UI_Inn.State.None;
		public UI_Inn.State m_OldState = UI_Inn.State.None;

		/// <summary>
		/// 現在のステートを閉じてから next のステートを開く
		/// </summary>
		public void ChangeState(UI_Inn.State next)
		{
			State_Base prev = this.State;
			if (prev == null)
			{
				this.OpenState(next);
				return;
			}
			// While the old state closes, State stays null, so anything that reads it during the
			// close sees no current state.
			this.State = null;
			this.owner.StartCoroutine(prev.CloseImp(next, () => this.OpenState(next)));
		}

		private void OpenState(UI_Inn.State next)
		{
			// m_OldState changes only when the new state actually opens, after the close has
			// finished.
			this.m_OldState = this.m_CurrentState;
			this.m_CurrentState = next;
			this.State = CreateState(next);
			if (this.State != null)
			{
				this.State.owner = this.owner;
				this.State.Open();
			}
		}

		// UI_Inn.State の値に対応する State_<名前> を生成 (None や担当クラスのないものは null)
		private static State_Base CreateState(UI_Inn.State state)
		{
			if (state == UI_Inn.State.None)
			{
				return null;
			}
			// For example, State.WeaponSell looks up the nested class UI_Inn.State_WeaponSell. An
			// enum value with no such class gives null, and then State stays null while
			// m_CurrentState still changes.
			Type type = typeof(UI_Inn).GetNestedType("State_" + state.ToString());
			if (type == null || !typeof(State_Base).IsAssignableFrom(type) || type.IsAbstract)
			{
				return null;
			}
			return (State_Base)Activator.CreateInstance(type);
		}
	}
}
