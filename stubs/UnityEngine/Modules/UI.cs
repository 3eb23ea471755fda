// A stand-in for the Unity engine (not Unity itself): the uGUI namespace, which the game's UI files import
// while they draw with NGUI.
namespace UnityEngine.UI
{
	public abstract class Graphic : Behaviour
	{
		public Color color { get; set; } = Color.white;
	}
}
