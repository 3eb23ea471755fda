// A stand-in for the Unity engine (not Unity itself): SystemInfo, read from the machine that runs the stand-in.
namespace UnityEngine
{
	public sealed class SystemInfo
	{
		public static int processorCount { get { return System.Environment.ProcessorCount; } }
		public static string operatingSystem { get { return System.Runtime.InteropServices.RuntimeInformation.OSDescription; } }
	}
}
