/*
 * Shows and selects up to four gacha category tabs. Awake fixes the button order as chara, weapon,
 * revival, ticket. That index is also the TabState value and the bit position in TabFlag, so all
 * three must stay in step.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;



public class UI_GachaTab : MonoBehaviour
{
	[System.Flags]
	public enum TabFlag
	{
		Chara = 0x0001,
		Weapon = 0x0002,
		Revival = 0x0004,
		Ticket = 0x0008,
	}

	public enum TabState
	{
		Chara,

		Weapon,

		Revival,

		Ticket,
	}


	[SerializeField]
	private UI_GachaTabButton m_charaButton;

	[SerializeField]
	private UI_GachaTabButton m_weaponButton;

	[SerializeField]
	private UI_GachaTabButton m_revivalButton;

	[SerializeField]
	private UI_GachaTabButton m_ticketButton;

	private UI_GachaTabButton[] m_buttons;



	private void Awake() {
		m_buttons = new UI_GachaTabButton[] { m_charaButton, m_weaponButton, m_revivalButton, m_ticketButton };
	}

	public void SetVisibleTab(TabFlag visibleTab) {
		for ( int i = 0, end = m_buttons.Length; i < end; i++ ) {
			if ( m_buttons[i] == null ) continue;

			// Button i is shown when bit 1<<i is set: Chara|Ticket (0x9) shows buttons 0 and 3.
			m_buttons[i].gameObject.SetActive( ( visibleTab & (TabFlag)(1<<i) ) != 0 );
		}
	}


	public void SetTab(TabState state) {
		for ( int i = 0, end = m_buttons.Length; i < end; i++ ) {
			// Visibility comes from isActiveAndEnabled, so SetVisibleTab must run first; hidden
			// tabs keep their previous selection.
			if ( !IsVisible( (TabState)i ) ) continue;

			m_buttons[i].SetSelected( i == (int)state );
		}
	}

	public bool IsVisible(TabState state) {
		int i = (int)state;
		return m_buttons[i] != null && m_buttons[i].isActiveAndEnabled;
	}

	public TabState GetDefaultTab() {
		for (int i = 0, end = m_buttons.Length; i < end; ++i ) {
			if (IsVisible( (TabState)i ) ) {
				return (TabState)i;
			}
		}
		// With no visible tab the result is -1, which is outside the enum, so callers must check
		// it before using it as an index.
		return (TabState)(-1);
	}

	public void RefreshTicketLimitAlert(TabState targetTab, IEnumerable<int> iIds) {
		var button = m_buttons[(int)targetTab];
		if (button == null) return;

		button.RefreshTicketLimitAlert(iIds);
	}

	public void ChangeRevivalButtonImage( TabState targetTab, bool isPromotion ) {
		var button = m_buttons[(int)targetTab];
		if ( button == null ) return;

		button.ChangeRevivalButtonImage( isPromotion );
	}
}
