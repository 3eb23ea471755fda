/// <summary>
/// ルーンドライブで装備したルーンの同期 (-1 は装備なし)
/// </summary>
public class Coop_Model_RuneDriveSet : Coop_Model_Base
{
	/// <summary>
	/// A freshly built packet reports no rune until runeId is assigned.
	/// </summary>
	public int runeId = -1;

	public Coop_Model_RuneDriveSet()
	{
		packet_type = PACKET_TYPE.RUNE_DRIVE_SET;
	}
}
