// A stand-in for iTween's path component iTweenPath (not its code): a named list of points that
// a scene object holds; iTween.MoveTo's "path" takes them through iTweenPath.GetPath(name).
using System.Collections.Generic;
using UnityEngine;

public class iTweenPath : MonoBehaviour
{
	public string pathName = "";
	public List<Vector3> nodes = new List<Vector3>();

	static readonly Dictionary<string, iTweenPath> s_paths = new Dictionary<string, iTweenPath>();

	void OnEnable()
	{
		if (!string.IsNullOrEmpty(pathName)) s_paths[pathName.ToLowerInvariant()] = this;
	}

	void OnDisable()
	{
		if (!string.IsNullOrEmpty(pathName) && s_paths.TryGetValue(pathName.ToLowerInvariant(), out iTweenPath p) && p == this)
			s_paths.Remove(pathName.ToLowerInvariant());
	}

	public static Vector3[] GetPath(string requestedName)
	{
		if (requestedName != null && s_paths.TryGetValue(requestedName.ToLowerInvariant(), out iTweenPath p) && p != null)
			return p.nodes.ToArray();
		Debug.Log("No path with that name (" + requestedName + ") exists! Are you sure you wrote it correctly?");
		return null;
	}
}
