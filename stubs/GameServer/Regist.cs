// A stand-in for the game's server (not the server itself): the boot's register check, the take-over login, the terms,
// the default weapons and the masters the boot loads.
using System.Linq;
using System.Text.Json.Nodes;

public sealed partial class GameServer
{
	// CheckRegisterModel: a device without the token of an account here is not registered (Error.ERR_AUTH_FAILED = 1004);
	// RegisterManager then takes the player as new and goes on to the asset version. With an account's token: the account
	// (CheckRegisterModel.Param: userInfo, userStatus, cards, weapons, items, decks, tos ...)
	[Api("ajax/regist/checkregister")]
	JsonNode CheckRegister(Call call)
	{
		if (call.Account == null) return Error(1004);
		return new JsonObject { ["error"] = 0, ["result"] = Copy(call.Account["state"]) };
	}

	// RegistAuthWcatModel (RegistAuthWcatSendParam: email, password): the account of the email and password, as checkregister
	// answers it, and its session token as the cookie. No email: ERR_WCAT_ACCOUNT_NOT_INPUT_EMAIL (3201), no password:
	// ERR_WCAT_ACCOUNT_NOT_INPUT_PASSWORD (3202), no such account: ERR_WCAT_ACCOUNT_LOGIN_DIFFERENT_EMAIL_OR_PASSWORD (3203)
	[Api("ajax/regist/authwcat")]
	JsonNode AuthWcat(Call call)
	{
		string email = (string)call.Body["email"], password = (string)call.Body["password"];
		if (string.IsNullOrEmpty(email)) return Error(3201);
		if (string.IsNullOrEmpty(password)) return Error(3202);
		JsonObject account = Accounts.FirstOrDefault(a => (string)a["email"] == email && (string)a["password"] == password);
		if (account == null) return Error(3203);
		call.SetToken = (string)account["token"];
		return new JsonObject { ["error"] = 0, ["result"] = Copy(account["state"]) };
	}

	// RegistAuthWcatModel from RegistAuthGoolgeModel.URL (RegistAuthGoolgeSendParam: account, password): there is no Google
	// here, so no account is known by a Google account: ERR_REGISTER_GOOGLE_VALIDATION_FALSE (3101), the game's own dialog
	[Api("ajax/regist/authgoogle")]
	JsonNode AuthGoogle(Call call) { return Error(3101); }

	// UpdateTosVersionModel (PostParameter: tosVersion): the account has agreed to that version of the terms; the next login
	// does not ask again (tos.showDialog false)
	[Api("ajax/user/update-tos-version")]
	JsonNode UpdateTosVersion(Call call)
	{
		if (call.Account == null) return Error(1004);
		JsonObject tos = call.Account["state"]["tos"].AsObject();
		tos["version"] = (int)call.Body["tosVersion"];
		tos["showDialog"] = false;
		return new JsonObject { ["error"] = 0, ["result"] = new JsonObject { ["success"] = 1 } };
	}

	// DefaultWeaponModel: the weapon a card holds when it holds none, one a weapon type (WeaponModel.GetDefaultWeapon)
	[Api("ajax/deck/defaultweapon")]
	JsonNode DefaultWeapon(Call call)
	{
		return new JsonObject { ["error"] = 0, ["result"] = new JsonObject { ["weapons"] = Copy(m_Data["defaultWeapons"]) } };
	}

	// GraphicOptionLogModel (GraphicOptionLogSendParam: the device's graphic settings): a log the server keeps; the stand-in
	// keeps none and answers that it was taken (the device then sends it no more)
	[Api("ajax/optionlog/graphicoptionlog")]
	JsonNode GraphicOptionLog(Call call) { return new JsonObject { ["error"] = 0 }; }

	// The masters are MessagePack maps of the model's fields (GlobalDataManager: MsgPack ObjectPacker); an empty map (0x80)
	// is a master with no rows (PassiveSkillModel.Param: no skill groups, RaceNameMasterModel.Param: no race names).
	[Asset("Data/PassiveSkillGroup.bytes")]
	[Asset("Data/RaceNameMaster.bytes")]
	byte[] EmptyMaster(Call call) { return new byte[] { 0x80 }; }
}
