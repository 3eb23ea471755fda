using System;

/// <summary>
/// 回数無効
/// </summary>
[Serializable]
public class InvalidCounter
{
	public int	hpSpControl;		// HP/SP吸収.
}
