/*
 * A carrying status that also switches the player's combat style. Setup stores the style id from
 * num0. When setCarryableObject is called, the style is applied: a RiderLance weapon uses the id
 * offset by 1000, the combo count is set to the style's maximum and the weapon is hidden.
 * OnDestroy runs the base cleanup first, then restores the saved combo count if the style started,
 * and shows the weapon.
 */
using UnityEngine;

public class CharacterStatusCarryingStyleChange : CharacterStatusCarrying
{
	private Player player;

	private int styleId;

	public override void Setup(Character owner, AttackTable.HitData hit)
	{
		statusId = (int)Refer.Status.CarryingStyleChange;
		carryingStyleId = hit.num0;

		int effectId = 0;
		if (hit.num2 > 0)
		{
			effectId = hit.num2;
		}
		player = owner as Player;
		base.Setup(owner, hit, effectId);
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
		this.EndStyleChange();
	}

	public override void setCarryableObject(int objectId)
	{
		base.setCarryableObject(objectId);

		owner.CarryingStyleId = carryingStyleId;

		if (player != null && player.EquipWeapon.type == Refer.WeaponType.RiderLance)
		{
			// For example, style 5 becomes 1005 with a RiderLance.
			this.styleId = this.carryingStyleId + 1000;
		}
		else
		{
			this.styleId = this.carryingStyleId;
		}
		this.StartStyleChange();
	}

	public override int GetStyleType()
	{
		return this.styleId;
	}

	protected virtual void StartStyleChange()
	{
		if (this.player != null)
		{
			// Saved so that EndStyleChange can restore it; styleStarted guards that restore.
			this.beforeMaxCombo = this.player.ComboNum;
			this.styleStarted = true;
			this.player.ComboNum = this.player.GetMaxNormalCombo(this.styleId);
			this.player.HideWeapon();
		}
	}

	protected virtual void EndStyleChange()
	{
		if (this.player != null)
		{
			if (this.styleStarted)
			{
				this.player.ComboNum = this.beforeMaxCombo;
			}
			this.player.ShowWeapon();
		}
	}

	private int carryingStyleId;
	private int beforeMaxCombo;
	private bool styleStarted;
}
