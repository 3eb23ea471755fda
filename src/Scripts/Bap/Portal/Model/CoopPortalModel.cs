/*
 * Portal state ids start with None at -1 and Error at 0, so Start is 1, LoadData is 2, and each
 * later name counts upward by one.
 */
namespace CoopPortal
{
	public enum CoopStateId
	{
		None = -1,
		Error,
		Start,
		LoadData,
		LoadAsset,
		SelectSkip,
		SelectLocation,
		SelectChildLocation,
		SelectPublicRoom,
		SelectFollowerRoom,
		SelectDifficulty,
		SelectQuest,
		SelectJoinMode,
		CreateRoom,
		SelectRondomRoom,
		SelectSpecificRoom,
		SelectInviteRoom,
		JoinRoom,
		Room,
		DeckEditRestrict,
		RematchApplyRoom,
		BootMainState,
		PlayEffect
	}
}
