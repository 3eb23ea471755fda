namespace SNS
{
	/// <summary>
	/// 招待の種類
	/// </summary>
	public enum INVITATION_MODE
	{
		NORMAL,	// 通常の招待
		COOP,	// 協力プレイへの招待
	}
}
