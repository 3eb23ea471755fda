/////////////////////////////////////////////////
/// <summary>
/// ステータス効果:シールドガード
/////////////////////////////////////////////////
public class CharacterStatusShieldGuard : CharacterStatus
{
	/// <summary>
	/// Null when the owner is not a Player.
	/// </summary>
	Player ownerPlayer = null;

	public CharacterStatusShieldGuard():
		base()
	{

	}

	public void Setup(Character owner, AttackTable.HitData hit, StageObject attacker)
	{
		Setup(owner, hit);
		ownerPlayer = owner as Player;

		// A num1 of -1 or lower keeps the current shield level. Otherwise the level changes only
		// when it differs.
		if (hit.num1 > -1 && hit.num1 != ownerPlayer.GetShieldLevel())
		{
			ownerPlayer.ChangeShieldLevel(hit.num1);
		}

		// Only a self-applied guard adds the player to the InGameManager list, and End removes it
		// again.
		if(attacker == owner)
		{
			AddOwnerPlayerToGuardPlayer();
		}
	}

	/////////////////////////////////////////////////
	/// <summary>
	///
	/// Setup
	///
	/// </summary>
	public override void Setup(Character owner, AttackTable.HitData hit)
	{
		base.Setup(owner, hit, -1);
		statusId = (int)Refer.Status.ShieldGuard;

	}

	public override void End()
	{
		RemoveOwnerPlayerFromGuardPlayer();
		base.End();
	}

	public override bool IsBad()
	{
		return false;
	}

	public override bool IsCancel()
	{
		return false;
	}

	protected override void PlayEffect(int id)
	{

	}

	/// <summary>
	/// The empty timer update and zero effect time mean nothing here ends the status by time.
	/// </summary>
	protected override void UpdateTimer()
	{
	}

	protected override float GetEffectTime()
	{
		return 0.0f;
	}

	protected void AddOwnerPlayerToGuardPlayer()
	{
		if (ownerPlayer == null)
		{
			return;
		}

		// The Contains check keeps each player in the list at most once.
		if (!InGameManager.I.HasShieldGuardPlayers.Contains(ownerPlayer))
		{
			InGameManager.I.HasShieldGuardPlayers.Add(ownerPlayer);
		}
	}

	protected void RemoveOwnerPlayerFromGuardPlayer()
	{
		if (ownerPlayer == null)
		{
			return;
		}

		InGameManager.I.HasShieldGuardPlayers.Remove(ownerPlayer);
	}
}
