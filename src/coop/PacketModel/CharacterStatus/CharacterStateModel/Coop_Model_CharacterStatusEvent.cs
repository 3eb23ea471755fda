/// <summary>
/// キャラクターの状態変化(Status).
/// </summary>
public class Coop_Model_CharacterStatusEvent : Coop_Model_Base
{
	/// <summary>
	/// ステータスID.
	/// </summary>
	public int statusId;

	public Coop_Model_CharacterStatusEvent()
	{
	}

	/// <summary>
	/// 電文作成.
	/// </summary>
	/// <param name="owner">送信先BaseStage.</param>
	/// <param name="statusId">ステータスID.</param>
	public Coop_Model_CharacterStatusEvent(Character owner, int statusId)
	{
		// The owner is addressed by its stage object id, so the packet goes to that character's
		// object.
		this.dest_object_id = StageManager.I.GetStageObjectId(owner);
		this.statusId = statusId;
	}
}
