// A stand-in for the Unity engine (not Unity itself): HostData, a game session as the legacy master server lists it.
namespace UnityEngine
{
	public sealed class HostData
	{
		public string gameName { get; set; } = "";
		public int connectedPlayers { get; set; }
		public int playerLimit { get; set; }
		public string comment { get; set; } = "";
	}
}
