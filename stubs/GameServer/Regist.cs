// A stand-in for the game's server (not the server itself): the boot's register check and the masters it loads.
using System.Text.Json.Nodes;

public sealed partial class GameServer
{
	// CheckRegisterModel: a device without the token of an account here is not registered (Error.ERR_AUTH_FAILED = 1004);
	// RegisterManager then takes the player as new and goes on to the asset version
	[Api("ajax/regist/checkregister")]
	JsonNode CheckRegister(Call call)
	{
		if (call.Account == null) return Error(1004);
		return new JsonObject { ["error"] = 0, ["result"] = Copy(call.Account["state"]) };
	}

	// The masters are MessagePack maps of the model's fields (GlobalDataManager: MsgPack ObjectPacker); an empty map (0x80)
	// is a master with no rows (PassiveSkillModel.Param: no skill groups, RaceNameMasterModel.Param: no race names).
	[Asset("Data/PassiveSkillGroup.bytes")]
	[Asset("Data/RaceNameMaster.bytes")]
	byte[] EmptyMaster(Call call) { return new byte[] { 0x80 }; }
}
