/*
 * Numeric keypad view where the player types a five-digit room number and joins that room. Digit
 * buttons routed through OnButton append to m_InputText, and any other button clears it. The label
 * shows the typed digits padded with dashes, and the join button is enabled only when no dash
 * remains. Join sends a SelectJoinRoomViewEvent with the digits. A later CreateRoomStatus model
 * event either clears the input on success or opens an error dialog that clears it when closed.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using App.Network;

namespace CoopPortal
{
	/// <summary>
	/// 番号入力用ビュー.
	/// </summary>
	public class InputNumberView : StackableViewBase
	{
		public const string AssetPath = "UI/Prefabs/Coop/InputNumberView";
		private const string JoinButtonEnableSpriteName = "btn_common_yes";
		private const string JoinButtonDisableSpriteName = "btn_common2_disable";
		private const string JoinButtonTextEnableSpriteName = "txt_join";
		private const string JoinButtonTextDisableSpriteName = "txt_join_g";
		private const int MaxLength = 5;
		private const string EmptyChara = "-";

		[SerializeField] private UILabel m_Label = null;
		[SerializeField] private UIButton m_JoinButton = null;
		[SerializeField] private UISprite m_JoinButtonBaseSprite = null;
		[SerializeField] private UISprite m_JoinButtonTextSprite = null;
		[SerializeField] private GameObject m_NumberRoot = null;
		[SerializeField] private GameObject m_FooterRoot = null;
		[SerializeField] private GameObject m_JoinBtnAnimation = null;

		/// <summary>
		/// Digits typed so far, from 0 to MaxLength characters. m_Label holds this text plus dash
		/// padding.
		/// </summary>
		private string m_InputText = string.Empty;

		public override void RecvModelEvent(ModelEventBase evBase)
		{
			ModelEventId evId = evBase.GetEventId();
			switch (evId)
			{
				case (ModelEventId.CreateRoomStatus):
					{
						OnCreateRoomEvent(evBase);
						break;
					}
			}
		}

		private void OnCreateRoomEvent(ModelEventBase evBase)
		{
			CreateRoomStatusEvent ev = evBase as CreateRoomStatusEvent;

			// Begin only marks the start of the request, so the view waits for a later status that
			// carries the result.
			if (ev.Status == CreateRoomStatusEvent.StatusType.Begin)
				return;

			string message = string.Empty;

			switch (ev.Error)
			{
				case App.Network.Error.None:
				{
					// Success clears the input and leaves message empty, so the check below
					// returns without opening a dialog.
					ClearText();
					break;
				}
				case App.Network.Error.ERR_COOP_SEARCH_NOT_FOUND_LOBBY:
				{
					message = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.PORTAL_FAILED_SEARCH);
					break;
				}
				case App.Network.Error.ERR_COOP_APPLY_ERR_ALREADY_NO_SLOT:
				{
					message = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.PORTAL_FAILED_NO_SLOT);
					break;
				}
				// This restriction error has no message of its own and shares the generic
				// join-failure message with any unlisted error.
				case App.Network.Error.ERR_QUEST_RESTRICT_VIOLATE:
				default:
				{
					message = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.PORTAL_FAILED_JOIN);
					break;
				}
			}

			if (string.IsNullOrEmpty(message))
				return;

			Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, message,
				(retDialog) =>
				{
					ClearText();
				}
			);
		}

		public override IEnumerator Show(object param)
		{
			SetActiveUI(true);
			yield return StartCoroutine(_MoveInMenu());
		}

		public override IEnumerator Hide()
		{
			SetActiveUI(false);
			yield break;
		}

		public override IEnumerator Suspend()
		{
			SetActiveUI(false);
			yield break;
		}

		public override IEnumerator Resume()
		{
			SetActiveUI(true);
			yield break;
		}

		private void Awake()
		{
			ClearText();
		}

		private IEnumerator _MoveInMenu()
		{
			yield return StartCoroutine(TweenExecuter.ExecuteAll(gameObject));
		}

		private void SetActiveUI(bool isActive)
		{
			m_NumberRoot.SetActive(isActive);
			m_FooterRoot.SetActive(isActive);
		}

		private void OnButton(GameObject obj)
		{
			int tmp;
			// Buttons are told apart by object name. A name that parses as an int is appended as
			// typed, and anything else acts as backspace, which here clears all input rather than
			// one digit.
			if (int.TryParse(obj.name, out tmp))
			{
				// 0 ~ 9の入力
				UpdateText(obj.name);
			}
			else
			{
				// バックスペース
				ClearText();
			}
		}

		private void UpdateText(string text)
		{
			if (m_InputText.Length >= MaxLength)
				return;

			m_InputText += text;
			// Pads the label back to its previous width. After ClearText the label is five dashes,
			// so typing 1 then 2 gives diff 5-2=3 and the label "12---". A third digit gives
			// "123--".
			int diff = m_Label.text.Length - m_InputText.Length;
			m_Label.text = m_InputText;

			for (int i = 0; i < diff; ++i)
			{
				m_Label.text += "-";
			}

			UpdateJoinButton();
		}

		private void ClearText()
		{
			m_InputText = string.Empty;
			m_Label.text = string.Empty;

			for (int i = 0; i < MaxLength; ++i)
			{
				m_Label.text += "-";
			}

			UpdateJoinButton();
		}

		private void UpdateJoinButton()
		{
			bool isValidNum = IsValidNumber();

			m_JoinButton.isEnabled = isValidNum;

			if (isValidNum)
			{
				m_JoinButtonBaseSprite.spriteName = JoinButtonEnableSpriteName;
				m_JoinButtonTextSprite.spriteName = JoinButtonTextEnableSpriteName;
				m_JoinBtnAnimation.SetActive(true);
			}
			else
			{
				m_JoinButtonBaseSprite.spriteName = JoinButtonDisableSpriteName;
				m_JoinButtonTextSprite.spriteName = JoinButtonTextDisableSpriteName;
				m_JoinBtnAnimation.SetActive(false);
			}
		}

		private bool IsValidNumber()
		{
			// Validity is read from the label, not from m_InputText. Any remaining dash means
			// fewer than five digits were typed, so "1234-" keeps join disabled.
			if (m_Label.text.Contains(EmptyChara))
				return false;

			return true;
		}

		private void OnClickBack(GameObject obj)
		{
			m_Manager.SendViewEvent(new SelectJoinModeViewEvent(PortalModel.JoinMode.None), ControllerFilter.All);
		}

		private void OnClickJoin(GameObject obj)
		{
			if (!IsValidNumber())
				return;
			
			m_Manager.SendViewEvent(new SelectJoinRoomViewEvent(SelectJoinRoomViewEvent.SelectType.RoomNo, m_InputText), ControllerFilter.All);
		}
	}
}
