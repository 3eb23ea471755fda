namespace AISystem
{
	/// <summary>
	/// 文字列フィールドをAI属性名の選択にする（エディタ表示用）.
	/// </summary>
	public class AttributePopupAttribute : UnityEngine.PropertyAttribute
	{
	}
}
