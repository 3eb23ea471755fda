// 武器スキル詳細
public class WeaponSkillDetailSendParam
{
	/// <summary>
	/// Weapon id posted as the body; included because the JSON options serialize fields.
	/// </summary>
	public int wId;
}
