namespace AISystem
{
	/// <summary>
	/// AIの属性値（名前つきの現在値）. AIRuntimeController.GetAttribute で引く.
	/// </summary>
	[System.Serializable]
	public class AIAttribute
	{
		public string name;
		public float CurValue;
	}
}
