/// <summary>
/// 協力プレイ管理（ピースが使うが、どのピースにも無かったメンバー）
/// </summary>
public partial class CoopManager
{
	/// <summary> 枠は空きで始まる（ClearSlotInfo が作る）: ルームに入る前にも枠を読む（プロフィールの IsInLobby など） </summary>
	protected override void Awake()
	{
		base.Awake();
		ClearAllSlotInfo();
	}

	/// <summary> 部屋主（ホスト）のアクセスID（いなければ空） </summary>
	private string strUserIdHost
	{
		get
		{
			foreach (SlotInfo info in slotList)
			{
				if (info.clientInfo != null && info.clientInfo.isOwner)
				{
					return info.clientInfo.accessId;
				}
			}
			return string.Empty;
		}
	}
}
