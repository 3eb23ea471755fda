/*
 * Class-only attribute that stores one category name string, fixed at construction.
 */
namespace AISystem
{
	/// <summary>
	/// 条件・アクションの分類名（エディタでの並べ分け用）.
	/// </summary>
	[System.AttributeUsage(System.AttributeTargets.Class)]
	public class CategoryAttribute : System.Attribute
	{
		public readonly string category;

		public CategoryAttribute(string category)
		{
			this.category = category;
		}
	}
}
