/*
 * True when the owner's Monster bool parameter equals value; a missing parameter reads as false
 * and so matches value false.
 */
namespace AISystem
{
	[System.Serializable]
	[Category("Parameter")]
	public class GetParameterBoolWithEnemyParameter : GetParameterBaseWithEnemyParameter
	{
		public bool value;

		public override bool Validate()
		{
			return this.CheckParameter<bool>();
		}

		protected override bool CheckParameter(object value)
		{
			var p = (bool)value;
			var v = this.value;
			return p == v;
		}
	}
}
