// A stand-in for the Unity engine (not Unity itself): see README.md.
namespace UnityEngine
{
	public class Object
	{
	}
}
