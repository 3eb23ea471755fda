/*
 * Wires an accessory list UI's close and update callbacks to one save routine. The routine
 * compares the chosen accessories with the edited unit's current ones and, only when they differ,
 * sends a deck attachment update to the server. Both hook methods pass the same Argument, whose
 * callbacks report each outcome: atFirst always runs first, onKeep when nothing changed,
 * onComplete after the player's decks are replaced, and onFailed after a card or weapon error
 * dialog. Any other error offers a retry with the same parameters, and declining it moves to the
 * fatal scene.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// おもにアクセサリーの選択・入替からのコールバックにて
/// 一連の確認・通信を連結して処理する
/// </summary>
public static class AccessoryEditHelper
{
	/// <summary>
	/// Holds the list UI, the unit being edited and the outcome callbacks. The delegates set below
	/// capture this object, so they read its fields at call time, not at hook time.
	/// </summary>
	public class Argument
	{
		public UI_AccessoryListBase ui;

		public UnitModel.Param editUnit;

		public Action atFirst;

		public Action onComplete;

		public Action onFailed;

		public Action onKeep;
	}

	public static void SetOnClose(Argument arg)
	{
		arg.ui.m_OnClose = delegate(List<AccessoryModel.Param> accessories)
		{
			AccessoryEditHelper.Execute(arg, accessories);
		};
	}

	public static void SetOnUpdate(Argument arg)
	{
		arg.ui.m_OnUpdateAccessory = delegate(List<AccessoryModel.Param> accessories)
		{
			AccessoryEditHelper.Execute(arg, accessories);
		};
	}

	// アクセサリの装備を編集して保存
	private static void Execute(Argument arg, List<AccessoryModel.Param> accessories)
	{
		Util.SafeInvoke(arg.atFirst);

		// An unchanged selection makes no request at all, so atFirst and onKeep are the only
		// callbacks that run in that case.
		if (AccessoryModel.IsSame(arg.editUnit.Accessories, accessories))
		{
			Util.SafeInvoke(arg.onKeep);
			return;
		}

		// The attachment parameters are built and sent only inside this request's callback, so the
		// attachment update always follows RequestCardUpdateFavorite.
		Singleton<OutGameManager>.I.RequestCardUpdateFavorite(delegate
		{
			DeckUpdateAttachmentSendParam sendParam = DeckUpdateAttachmentSendParam.Create(arg.editUnit, accessories);

			RequestAttachmentUpdate(sendParam, arg.onComplete, arg.onFailed);
		});
	}

	private static void RequestAttachmentUpdate(DeckUpdateAttachmentSendParam sendParam, Action onComplete, Action onFailed)
	{
		// Input is blocked while the request is in flight. Every response branch clears the block
		// first, and a retry sets it again.
		Singleton<UIManager>.I.CommonUI.FrontalCollider = true;

		Singleton<NetworkManager>.I.Request<DeckUpdateAttachmentSendParam, DeckUpdateAttachmentModel>(DeckUpdateAttachmentModel.URL, sendParam, delegate(DeckUpdateAttachmentModel ret)
		{
			Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
			switch (ret.Error)
			{
			case App.Network.Error.ERR_DECK_NO_SET_CARD:
			case App.Network.Error.ERR_DECK_NO_SET_WEAPON:
				Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, ret.Error, delegate(Dialog.Result r)
				{
					Util.SafeInvoke(onFailed);
				});
				break;
			case App.Network.Error.SUCCESS:
				// The returned decks are stored and refreshed before onComplete, so its listeners
				// see the new equipment.
				Singleton<GlobalDataManager>.I.m_Player.SetDecks(ret.result.decks);
				Singleton<GlobalDataManager>.I.m_Player.RefreshDecks();
				Util.SafeInvoke(onComplete);
				break;
			default:
				// Yes resends the same sendParam with the same callbacks, and this can repeat any
				// number of times. No changes scene without calling onComplete or onFailed.
				Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, ret.Error, delegate(Dialog.Result s)
				{
					if (s == Dialog.Result.Yes)
					{
						RequestAttachmentUpdate(sendParam, onComplete, onFailed);
					}
					else
					{
						SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
					}
				});
				break;
			}
		});
	}
}
