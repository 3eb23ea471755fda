// A stand-in for the game's server (not the server itself): a new player's tutorial. The account keeps its step
// (Tutorual.Step) as "tutorial" beside its token (Dream.cs makes it at the name entry, 20); the game moves its step only by
// the "tutorial" field of an answer (BaseModel.Apply). Each step waits for the request its guide leads the player to (the
// Area's, Inn's, Gacha's and Town's guides): that request's answer, when it succeeds, moves the step on and carries the new
// one; a quest's step waits until the tutorial's quest of that step is cleared. The register check (and the take-over
// login) carries the step, so a second start goes on from it. A step of 230 (Complete) or none is no tutorial. The hook
// works on any part's answer: the soul board's, the weapon gacha's, the weapon change's and enhance's and the Town shop's
// build requests carry the step once their parts answer them.
using System.Linq;
using System.Text.Json.Nodes;

public sealed partial class GameServer
{
	const int TutorialComplete = 230;	// Tutorual.Step.Complete

	// the step, the request its guide waits for, the tutorial's quest that must then be cleared (0: none), the next step
	static readonly (int Step, string Url, int Quest, int Next)[] s_TutorialSteps =
	{
		(20, "ajax/user/updatename", 0, 30),			// UpdateUserName: the name entry of quest 1's talk before it
		(30, "ajax/quest/complete", 2, 80),			// Quest2nd: quest 1 (the helper's page), Kyle's talk after it, quest 2
		(80, "ajax/skilltree/learnskill", 0, 100),	// UnitEnhance: Rune's talk after quest 2, the Inn's soul board
		(80, "ajax/skilltree/learnskills", 0, 100),
		(100, "ajax/quest/complete", 3, 120),			// Quest3rd
		(120, "ajax/gacha/weaponexe", 0, 130),		// GachaWeapon: Baron's talk after quest 3, the weapon gacha
		(130, "ajax/deck/updateequipment", 0, 140),	// WeaponEquip: the Inn's weapon change
		(140, "ajax/deck/compoweapon", 0, 150),		// WeaponEnhance: the Inn's weapon shop, its enhance
		(150, "ajax/quest/complete", 4, 155),			// Quest5th
		(155, "ajax/gacha/exe", 0, 160),				// GachaChara: the character gacha
		(160, "ajax/deck/updatedeck", 0, 165),		// DeckEdit: the Inn's party edit
		(165, "ajax/quest/complete", 5, 170),			// Portal: the Deck's two units in quest 5
		(170, "ajax/quest/complete", 109, 190),		// AirisFirstMeet, Quest6th: Airis's talk after quest 5, quest 109
		(190, "ajax/city/info", 0, 200),				// Town: Kyle's talk after quest 109, the area's clear, the Town opened
		(200, "ajax/city/build", 0, 210),				// TownBuildStart: a building from the Town's shop
		(210, "ajax/city/complete", 0, 220),			// TownBuildWait: the gold mine's construction completed
		(220, "ajax/world/list", 0, TutorialComplete),	// World: the World opened from the Quest footer; Complete
	};

	// The tutorial's island (Accounts.json "dream".area, area 1: its quests, their talks, the area's clear) is the Area of an
	// account while it plays the tutorial (the device asks for area -1 until the World opens another); null otherwise
	JsonNode TutorialArea(JsonObject account, int aid)
	{
		int step = (int?)account?["tutorial"] ?? -1;
		return step >= 0 && step < TutorialComplete && aid <= 1 ? m_Data["dream"]["area"] : null;
	}

	// Called with each API answer: a successful one to the request the account's step waits for moves the step on and
	// carries it; the register check and the take-over login carry the account's step
	void TutorialAnswer(Call call, JsonNode answer)
	{
		JsonObject account = call.Account ?? AccountOf(call.SetToken);	// a login's: the account it gives the device
		if (account?["tutorial"] == null || !(answer is JsonObject json) || ((int?)json["error"] ?? 0) != 0) return;
		int step = (int)account["tutorial"];
		foreach (var row in s_TutorialSteps)
			if (row.Step == step && row.Url == call.Path && (row.Quest == 0 || ((int?)OwnQuest(account, row.Quest, false)["questStatus"] ?? 0) >= 3))
			{
				account["tutorial"] = step = row.Next;
				Carry(json, step);
				break;
			}
		if (call.Path == "ajax/regist/checkregister" || call.Path == "ajax/regist/authwcat") Carry(json, step);
	}

	// the answer's "tutorial", first (the server's log shows an answer's start)
	static void Carry(JsonObject answer, int step)
	{
		answer.Remove("tutorial");
		answer.Insert(0, "tutorial", step);
	}
}
