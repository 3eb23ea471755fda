// A stand-in for the game's server (not the server itself): the art and data files the Area's event screens download
// (dungeons, votes, bid game, jet travel, world map, monster book). The art is missing: blank placeholders (a bundle of
// any bytes gives a placeholder of the asked kind); a card's default data (Data/Player/def_*.json) has none of its own.
public sealed partial class GameServer
{
	[Asset("Character/")][Asset("Monster/")][Asset("Sound/")][Asset("TexturesDL/")][Asset("OutGame/")][Asset("CutScene/")]
	[Asset("Infinite/")][Asset("World/")][Asset("Logo/")][Asset("Location/")]
	byte[] EventArt(Call call) { return BlankArt(call); }

	// CardModel.Param.DefaultDataJson: the card's own defaults, none given (the model's initializers)
	[Asset("Data/Player/")]
	byte[] CardDefaultData(Call call) { return System.Text.Encoding.UTF8.GetBytes("{}"); }
}
