/*
 * Once per Update, this compares the owning RoomSlotModel's current slot status, client, character
 * card, weapon, unit validation, client status and resonance effect against values remembered from
 * the previous poll. For each kind of change it sends one view event and stores the new value. The
 * constructor seeds the client, character, weapon and client status values from the current state,
 * so a client already seated at construction raises no client, character or weapon event on the
 * first Update. Slot status, edit status, unit validation and resonance start from fixed defaults
 * instead. Sentinel constants stand for "nothing here", so a client leaving also counts as a
 * change.
 */
using UnityEngine;

namespace CoopPortal
{
	/// <summary>
	/// スロット情報の変更を追跡して、変更があったらViewに送る役割の機能クラス。
	/// </summary>
	public class RoomSlotEventReporter
	{
		private RoomSlotModel m_Owner;
		/// <summary>
		/// Sentinel meaning no client, unit or card. It is the initial value and what GetCurrentCid
		/// returns when any link in Client.UnitParam.Card is null. IsChangeCharacter compares
		/// against it.
		/// </summary>
		private const int	DefaultCId = int.MinValue;
		/// <summary>
		/// Sentinel for no weapon. An actual UwId of 0 compares equal to it, so it counts as no
		/// weapon.
		/// </summary>
		private const ulong DefaultUwid = 0;
		private const int DefaultAppearanceId = int.MinValue;
		private const int DefaultResonanceEffectId = int.MinValue;


		/// <summary>
		/// Set only by the constructor and by SendCharacterChangeEventIfNeed. When there is no
		/// card, GetCurrentModelId stores -1 here.
		/// </summary>
		private int	m_PrevModelId;
		private int m_PrevCid = DefaultCId;
		private ulong m_PrevUwid = DefaultUwid;
		private int m_PrevAppearanceId = DefaultAppearanceId;
		private string m_PrevClientAccessId = string.Empty;
		/// <summary>
		/// Starts at WAITING, so a slot whose status already differs sends a status event on the
		/// first Update.
		/// </summary>
		private global::RoomModel.SlotInfo.Status	m_PrevSlotStatus = global::RoomModel.SlotInfo.Status.WAITING;
		private CoopManager.ClientStatus m_PrevClientStatus;
		/// <summary>
		/// The constructor does not seed this, so it starts at the enum's default value. A client
		/// whose edit status differs from that value raises a client status event on the first
		/// Update.
		/// </summary>
		private Coop_Model_ClientEditStatus.StatusType m_PrevClientEditStatus;
		/// <summary>
		/// Only one callback is held.
		/// </summary>
		private System.Action		m_OnChangeClient;
		private int m_PrevResonanceEffectId = DefaultResonanceEffectId;

		/// <summary>
		/// Also unseeded. The first SendValidQuestRestrictIfNeed with a deck present sends an event
		/// unless the current status equals the enum default.
		/// </summary>
		private ChangeSlotUnitValidateStatus.ValidStatus m_PrevUnitValid;

		/// <summary>
		/// コンストラクタ
		/// </summary>
		/// <param name="owner">この機能クラスがくっついてるモデルクラスのインスタンス</param>
		public RoomSlotEventReporter(RoomSlotModel owner)
		{
			this.m_Owner = owner;
			// An empty access id means "no previous client", which is exactly what
			// SendClientChangeEventIfNeed tests for.
			this.m_PrevClientAccessId = (this.m_Owner.Client == null) ? string.Empty : this.m_Owner.Client.accessId;
			this.m_PrevCid = this.GetCurrentCid();
			this.m_PrevModelId = this.GetCurrentModelId();
			this.m_PrevUwid = GetCurrentUwid();
			this.m_PrevAppearanceId = this.GetCurrentWeaponAppearanceId();
			this.m_PrevClientStatus = this.m_Owner.Client == null ? CoopManager.ClientStatus.NONE : this.m_Owner.Client.status;
			// m_PrevResonanceEffectId はデフォルト値をセットするので、コンストラクタ内には書かない
		}

		/// <summary>
		/// Assigns rather than appends, so a second call replaces the first listener.
		/// </summary>
		public void AddListener(System.Action onChangeClient)
		{
			this.m_OnChangeClient = onChangeClient;
		}

		/// <summary>
		/// このクラスの更新
		/// </summary>
		public void Update()
		{
			// Each check is independent, so one Update can send several events. For example, a
			// newly seated client raises client, character and weapon events in that order. The
			// validation check runs before the client status check, so a status forced by
			// ChangePrepared is reported within the same Update.
			this.SendStatusChangeEventIfNeed();
			this.SendClientChangeEventIfNeed();
			this.SendCharacterChangeEventIfNeed();
			this.SendWeaponChangeEventIfNeed();
			this.SendValidQuestRestrictIfNeed();
			this.SendChangeClientStatusEventIfNeed();
			this.SendChangeResonanceEventIfNeed();
		}

		/// <summary>
		/// スロットのステータスが変わってたら変更イベントを送る
		/// </summary>
		private void SendStatusChangeEventIfNeed()
		{
			if (this.m_PrevSlotStatus != this.m_Owner.Param.status)
			{
				m_Owner.SendEventToView(new ChangeRoomSlotStatusEvent(this.m_Owner));
				this.m_PrevSlotStatus = this.m_Owner.Param.status;
			}
		}

		/// <summary>
		/// スロットのクライアントが変わってたら変更イベントを送る
		/// </summary>
		private void SendClientChangeEventIfNeed()
		{
			// クライアントがいなくなるケース
			if (this.m_Owner.Client == null && !string.IsNullOrEmpty(this.m_PrevClientAccessId))
			{
				// Cleared before notifying, so a departed client is reported only once and the
				// next Update returns early.
				this.m_PrevClientAccessId = string.Empty;
				Util.SafeInvoke(this.m_OnChangeClient);
				this.m_Owner.SendEventToView(new ChangeRoomSlotClient(this.m_Owner));
				return;
			}

			// 以下、クライアントがいるケース

			if (this.m_Owner.Client == null)
			{
				return;
			}

			// クライアントのIDが変わってたら
			if (this.m_Owner.Client.accessId != this.m_PrevClientAccessId)
			{
				this.m_PrevClientAccessId = this.m_Owner.Client.accessId;
				Util.SafeInvoke(this.m_OnChangeClient);
				this.m_Owner.SendEventToView(new ChangeRoomSlotClient(this.m_Owner));
			}
		}

		/// <summary>
		/// スロットのキャラクター情報が変更した場合は、変更イベントを送る
		/// </summary>
		private void SendCharacterChangeEventIfNeed()
		{
			// Cid and model id are refreshed together, so the next comparison uses this frame's
			// pair.
			if (this.IsChangeCharacter())
			{
				this.m_PrevCid = this.GetCurrentCid();
				this.m_PrevModelId = this.GetCurrentModelId();

				m_Owner.SendEventToView(new ChangeRoomCharacterEvent(this.m_Owner));
			}
		}

		/// <summary>
		/// 現在のキャラクター情報が、直前と比較して変わっているかどうか
		/// </summary>
		/// <returns>
		/// true:変更あり
		/// false:変更なし
		/// </returns>
		private bool IsChangeCharacter()
		{
			// With no client, unit or card, it counts as a change only if a real cid was recorded.
			// For example, if the previous cid was 1001 this returns true and the cid is reset to
			// the sentinel; the next Update returns false.
			if (this.m_Owner.Client == null)
			{
				return this.m_PrevCid != DefaultCId;
			}

			if (this.m_Owner.Client.UnitParam == null)
			{
				return this.m_PrevCid != DefaultCId;
			}

			if (this.m_Owner.Client.UnitParam.Card == null)
			{
				return this.m_PrevCid != DefaultCId;
			}

			if (this.m_Owner.Client.UnitParam.Card.cId != this.m_PrevCid)
			{
				return true;
			}

			// The same cid with a different model id still counts as a character change.
			if (this.m_Owner.Client.UnitParam.Card.GetModelId() != this.m_PrevModelId)
			{
				return true;
			}

			return false;
		}

		/// <summary>
		/// 現在のCIDを取得
		/// </summary>
		/// <returns>CID</returns>
		public int GetCurrentCid()
		{
			if (this.m_Owner.Client == null)
			{
				return DefaultCId;
			}

			if (this.m_Owner.Client.UnitParam == null)
			{
				return DefaultCId;
			}

			if (this.m_Owner.Client.UnitParam.Card == null)
			{
				return DefaultCId;
			}

			return this.m_Owner.Client.UnitParam.Card.cId;
		}

		public int GetCurrentModelId()
		{
			if (this.m_Owner.Client == null)
			{
				return -1;
			}

			if (this.m_Owner.Client.UnitParam == null)
			{
				return -1;
			}

			if (this.m_Owner.Client.UnitParam.Card == null)
			{
				return -1;
			}

			return this.m_Owner.Client.UnitParam.Card.GetModelId();
		}

		/// <summary>
		/// スロットのセットしている武器が変更した場合は、変更イベントを送る
		/// </summary>
		private void SendWeaponChangeEventIfNeed()
		{
			// Either a weapon id change or an appearance id change refreshes both stored values
			// and sends one weapon event.
			if (this.IsChangeWeapon() || this.IsChangeWeaponAppearance())
			{
				this.m_PrevUwid = this.GetCurrentUwid();
				this.m_PrevAppearanceId = this.GetCurrentWeaponAppearanceId();

				m_Owner.SendEventToView(new ChangeRoomCharacterWeaponEvent(this.m_Owner));
			}
		}

		/// <summary>
		/// 現在のセットしている武器情報が、直前と比較して変わっているかどうか
		/// </summary>
		/// <returns>
		/// true:変更あり
		/// false:変更なし
		/// </returns>
		private bool IsChangeWeapon()
		{
			if (this.m_Owner.Client == null)
			{
				return this.m_PrevUwid != DefaultUwid;
			}

			if (this.m_Owner.Client.UnitParam == null)
			{
				return this.m_PrevUwid != DefaultUwid;
			}

			// UwId is compared even when Weapon is null. Appearance is checked separately in
			// IsChangeWeaponAppearance.
			if (this.m_Owner.Client.UnitParam.UwId != this.m_PrevUwid)
			{
				return true;
			}

			return false;
		}

		/// <summary>
		/// 現在のセットしている武器の武器アピアランス情報が、直前と比較して変わっているかどうか
		/// </summary>
		/// <returns>
		/// true:変更あり
		/// false:変更なし
		/// </returns>
		private bool IsChangeWeaponAppearance()
		{
			if (this.m_Owner.Client == null)
			{
				return this.m_PrevAppearanceId != DefaultAppearanceId;
			}

			if (this.m_Owner.Client.UnitParam == null)
			{
				return this.m_PrevAppearanceId != DefaultAppearanceId;
			}

			if (this.m_Owner.Client.UnitParam.Weapon == null)
			{
				return this.m_PrevAppearanceId != DefaultAppearanceId;
			}

			if (this.m_Owner.Client.UnitParam.Weapon.appearanceId != this.m_PrevAppearanceId)
			{
				return true;
			}

			return false;
		}

		/// <summary>
		/// 現在のスロットにセットしている武器IDを取得する
		/// </summary>
		/// <returns>スロットにセットしている武器ID</returns>
		private ulong GetCurrentUwid()
		{
			if (this.m_Owner.Client == null)
			{
				return DefaultUwid;
			}

			if (this.m_Owner.Client.UnitParam == null)
			{
				return DefaultUwid;
			}

			return this.m_Owner.Client.UnitParam.UwId;
		}

		/// <summary>
		/// 現在のスロットにセットしている武器の武器アピアランスIDを取得する
		/// </summary>
		/// <returns>スロットにセットしている武器の武器アピアランスID</returns>
		private int GetCurrentWeaponAppearanceId()
		{
			if (this.m_Owner.Client == null)
			{
				return DefaultAppearanceId;
			}

			if (this.m_Owner.Client.UnitParam == null)
			{
				return DefaultAppearanceId;
			}

			if (this.m_Owner.Client.UnitParam.Weapon == null)
			{
				return DefaultAppearanceId;
			}

			return this.m_Owner.Client.UnitParam.Weapon.appearanceId;
		}

		/// <summary>
		/// クライアントのステータスが変わっているなら、ステータスが変わった事を通知します。
		/// </summary>
		private void SendChangeClientStatusEventIfNeed()
		{
			// The IsEmpty guard makes the Client dereferences below possible.
			if (this.m_Owner.IsEmpty)
			{
				return;
			}

			// クライアント自体が変わっていたら
			if (this.m_PrevClientStatus != this.m_Owner.Client.status)
			{
				this.m_PrevClientStatus = this.m_Owner.Client.status;

				m_Owner.SendEventToView(new ChangeRoomSlotClientStatus(this.m_Owner));
				return;
			}

			// エディット中かどうか
			if (this.m_PrevClientEditStatus != this.m_Owner.Client.editStatus)
			{
				this.m_PrevClientEditStatus = this.m_Owner.Client.editStatus;

				m_Owner.SendEventToView(new ChangeRoomSlotClientStatus(this.m_Owner));
				return;
			}
		}

		/// <summary>
		/// スロットの共鳴スキル情報が変更した場合は、それを通知するのです。
		/// </summary>
		private void SendChangeResonanceEventIfNeed()
		{
			// The stored id becomes the sentinel when the effect is cleared, so clearing is
			// reported once. The event carries the current effect, which is null in that case.
			if( this.IsChangeResonance() )
			{
				// 状態更新しておくのです。
				this.m_PrevResonanceEffectId = (this.m_Owner.ResonanceEffect == null) ? DefaultResonanceEffectId : this.m_Owner.ResonanceEffect.EffectId;

				// 共鳴スキルの変更イベントを送信するのです。null を指定することで、発動してない状態、になるのです。
				this.m_Owner.SendEventToView(new ChangeSlotResonanceSkillEvent(this.m_Owner, this.m_Owner.ResonanceEffect));
			}
		}

		/// <summary>
		/// 現在の共鳴スキル情報が、直前と比較して変わっているかどうか
		/// </summary>
		/// <returns>
		/// true:変更あり
		/// false:変更なし
		/// </returns>
		private bool IsChangeResonance()
		{
			// ResonanceEffect がなし
			if( this.m_Owner.ResonanceEffect == null )
			{
				// A missing effect is a change only when a real effect id was stored before.
				return ( this.m_PrevResonanceEffectId != DefaultResonanceEffectId );
			}
			else
			{
				// 共鳴スキルの情報が取れているなら、一致しているかスキルIDで判定
				return ( this.m_Owner.ResonanceEffect.EffectId != this.m_PrevResonanceEffectId );
			}
		}

		/// <summary>
		/// スロットバリデーションのリストリクトステータスが変わっているなら、ステータスが変わった事を通知する。
		/// </summary>
		public void SendValidQuestRestrictIfNeed()
		{
			// With no deck, the status is neither compared nor stored, so the check happens later,
			// once a deck exists.
			if (this.m_Owner.CurrentDeck == null)
			{
				return;
			}

			// UnitValidStatus is recomputed on every read through
			// RoomSlotModel.GetSlotUnitValidateStatus.
			if (this.m_Owner.UnitValidStatus == this.m_PrevUnitValid)
			{
				return;
			}

			this.m_PrevUnitValid = this.m_Owner.UnitValidStatus;

			// A restricted slot is forced to WAIT. When the leader slot (index 0) becomes
			// unrestricted it is set to READY, while other slots keep their status. ChangePrepared
			// also broadcasts the new status and does nothing on an empty slot.
			if (this.m_Owner.UnitValidStatus == ChangeSlotUnitValidateStatus.ValidStatus.Restricted)
			{
				this.m_Owner.ChangePrepared(false);
			}
			else if( this.m_Owner.IsLeader)
			{
				this.m_Owner.ChangePrepared(true);
			}
			m_Owner.SendEventToView(new ChangeSlotUnitValidateStatus(this.m_Owner, this.m_Owner.UnitValidStatus));

			return;
		}
	}
}
