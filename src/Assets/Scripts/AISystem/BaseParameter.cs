namespace AISystem
{
	using UnityEngine;

	/// <summary>
	/// AIのパラメータ（名前つきの値）の基底. AIController が持ち、名前で検索される.
	/// </summary>
	public abstract class BaseParameter : ScriptableObject
	{
	}
}
