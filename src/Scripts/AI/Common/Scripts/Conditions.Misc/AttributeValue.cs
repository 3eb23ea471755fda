/*
 * Compares the current value of the owner's named attribute with a threshold using the chosen
 * comparer. A missing attribute, or a comparer value that is not handled, yields false.
 */
namespace AISystem
{
	[System.Serializable]
	[Category("Misc")]
	public class AttributeValue : BaseCondition
	{
		[AttributePopup]
		public string 			attribute;
		public FloatComparer	comparer;
		public float			value = 0.0f;

		public override bool Validate()
		{
			var attr = owner.GetAttribute( attribute );
			if( null != attr )
			{
				switch( comparer )
				{
				case FloatComparer.Greater:		return attr.CurValue > value;
				case FloatComparer.Less:		return attr.CurValue < value;
				case FloatComparer.GreaterEqual:return attr.CurValue >= value;
				case FloatComparer.LessEqual:	return attr.CurValue <= value;
				}
			}
			return false;
		}
	}
}
