/*
 * Marks a string field as naming an AIController parameter and lists the parameter types that may
 * be chosen; when onlyParameter is false, defaultName may be used instead.
 */
namespace AISystem
{
	/// <summary>
	/// string フィールドが AIController のパラメータ名を持つことを示す.
	/// onlyParameter が false の時は、パラメータ名の代わりに defaultName（"Owner" など）も使える.
	/// </summary>
	[System.AttributeUsage(System.AttributeTargets.Field)]
	public class StoreParameterAttribute : System.Attribute
	{
		public readonly bool onlyParameter;
		public readonly string defaultName;
		/// <summary>入れてよいパラメータの型</summary>
		public readonly System.Type[] parameterTypes;

		/// <summary>
		/// Shorter form with no defaultName; it passes null on to the full constructor.
		/// </summary>
		public StoreParameterAttribute(bool onlyParameter, params System.Type[] parameterTypes) : this(onlyParameter, null, parameterTypes)
		{
		}

		public StoreParameterAttribute(bool onlyParameter, string defaultName, params System.Type[] parameterTypes)
		{
			this.onlyParameter = onlyParameter;
			this.defaultName = defaultName;
			this.parameterTypes = parameterTypes;
		}
	}
}
