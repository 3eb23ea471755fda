// A stand-in for the game's server (not the server itself): the Town (ajax/city/...) and the masters it reads.
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.Json.Nodes;
using MessagePack;

public sealed partial class GameServer
{
	// The town master (TownManager.LoadTownMasterImpl: MsgPack ObjectPacker into TownMasterModel.Param) and each building's
	// master (Data/Building/<bId>.bytes: BuildingModel.Param) are MessagePack maps of the model's fields: written here as
	// JSON (Assets/Data/TownMaster_v2.json, its cityBuildingMasterArr the buildings) and sent in MessagePack.
	JsonObject TownMaster
	{
		get { return JsonNode.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Assets", "Data", "TownMaster_v2.json"))).AsObject(); }
	}

	static byte[] Packed(JsonNode json) { return MessagePackSerializer.ConvertFromJson(json.ToJsonString()); }

	[Asset("Data/TownMaster_v2.bytes")]
	byte[] TownMasterAsset(Call call) { return Packed(TownMaster); }

	[Asset("Data/Building/")]
	byte[] BuildingMaster(Call call)
	{
		int bId = int.Parse(Path.GetFileNameWithoutExtension(call.Path));
		JsonNode building = TownMaster["cityBuildingMasterArr"].AsArray().FirstOrDefault(b => (int)b["bId"] == bId);
		return building == null ? null : Packed(building);
	}

	// The town's art (models, skies, ships, fields) is missing: a blank placeholder. Its extend data (town_exd_*.json: BGM,
	// theme colours, environment effects) an empty object: the code's defaults (white, no effect).
	[Asset("Town/")]
	[Asset("Building/")]
	[Asset("Character/")]
	[Asset("Sound/")]
	byte[] TownArt(Call call) { return call.Path.EndsWith(".json") ? Encoding.UTF8.GetBytes("{}") : new byte[0]; }

	// TownModel (city/info): the account's town as it stands
	[Api("ajax/city/info")]
	JsonNode CityInfo(Call call)
	{
		if (call.Account == null) return Error(1004);
		return new JsonObject { ["error"] = 0, ["result"] = Copy(call.Account["state"]["town"]) };
	}

	// TownShopModel (city/shoplist): the buildings the master sells (shop != 0)
	[Api("ajax/city/shoplist")]
	JsonNode CityShopList(Call call)
	{
		JsonArray bIds = new JsonArray();
		foreach (JsonNode b in TownMaster["cityBuildingMasterArr"].AsArray())
			if ((int?)b["shop"] > 0) bIds.Add((int)b["bId"]);
		return new JsonObject { ["error"] = 0, ["result"] = new JsonObject { ["bIds"] = bIds } };
	}

	// A monster's motion table (GlobalDataManager.LoadMonsterMotions: int32 count, then each name as int32 length + UTF-8):
	// the town's carpenter (monster 80) has no motion files here, so none
	[Asset("Data/anim_00000080.bytes")]
	byte[] MonsterMotions(Call call) { return new byte[4]; }

	// TODO temporary: Data/Effect.bytes
	[Asset("Data/Effect.bytes")]
	byte[] EffectTable(Call call) { return new byte[0]; }
}
