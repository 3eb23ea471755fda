/// <summary>
/// Monster_1003, except that the empty SetSpeedUpAnimation skips its speed-up animation setup.
/// </summary>
public class Monster_1067 : Monster_1003
{
	protected override void SetSpeedUpAnimation() { }
}
