/*
 * Opens as the weapon enhance execution state, then also hides the inn area.
 */
using UnityEngine;

public partial class UI_Inn
{
	public class State_WeaponTicketTradeExec : State_WeaponEnhanceExec
	{
		public override void Open()
		{
			base.Open();

			owner.m_PlaceInn.SetActive(false);
		}
	}
}
