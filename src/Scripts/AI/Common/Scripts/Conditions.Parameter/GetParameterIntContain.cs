/*
 * Tests whether the stored int parameter equals any number in a comma-separated list. OnEnter
 * parses value into CheckIntParam, and Validate scans that array on each call.
 */
namespace AISystem
{
	[System.Serializable]
	[Category("Parameter")]
	public class IsParameterIntContain : BaseCondition
	{
		[StoreParameter(true,typeof(IntParameter))]
		public string		parameterName;
		public string		value;

		private IntParameter mTarget;
		private int[] CheckIntParam;

		public override void OnEnter ()
		{
			mTarget = (IntParameter)owner.GetParameter(parameterName);
			var strIndex = value.Split(',');
			CheckIntParam = new int[strIndex.Length];
			var intBuffer = default(int);
			for(var i =0 ;i < strIndex.Length;i++)
			{
				// Entries that fail to parse stay 0, so "3,x" yields {3,0}, and a parameter value
				// of 0 then matches.
				if(int.TryParse(strIndex[i], out intBuffer) == true)
				{
					CheckIntParam[i] = intBuffer;
				}
			}
		}

		public override bool Validate()
		{
			for(var i = 0;i < CheckIntParam.Length;i++)
			{
				if(mTarget.Value == CheckIntParam[i])
				{
					return true;
				}
			}
			return false;
		}
	}
}
