// A stand-in for the game's server (not the server itself): the art files the Area's event screens download (dungeons,
// votes, bid game, jet travel, world map, monster book) besides the characters, sounds and locations the other screens'
// blanks answer. The art is missing: blank placeholders (a bundle of any bytes gives a placeholder of the asked kind).
public sealed partial class GameServer
{
	[Asset("Monster/")][Asset("OutGame/")][Asset("CutScene/")][Asset("Infinite/")][Asset("World/")][Asset("Logo/")]
	byte[] EventArt(Call call) { return BlankArt(call); }
}
