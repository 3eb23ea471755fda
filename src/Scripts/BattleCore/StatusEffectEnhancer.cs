/*
 * Raises or lowers status effect values per status id and slot, capped by configured maxima.
 * ApplyParam merges each Param into a per-status record of three slots, and GetEnhancedValue
 * applies that record to an original value.
 */
using UnityEngine;
using System.Collections.Generic;

public class StatusEffectEnhancer
{
	private Dictionary<int, InternalParam> paramDic = new Dictionary<int, InternalParam>();

    public class Param
    {
		public int status;
		public int index;
		public int addValue;
		public int maxValue;
    }
    
	private class InternalParam
	{
		public struct Values{
			public int add;
			public int max;
			public bool isValid;
		}

		public Values[] values = new Values[3];

		public void Update(int index, int addValue, int maxValue)
		{
			if (values.Length <= index)
			{
				return;
			}
			values[index].add += addValue;
			// Additions accumulate while the cap keeps the smallest max seen, e.g. maxima of 10
			// then 8 leave 8.
			if (values[index].isValid == false || values[index].max > maxValue)
			{
				values[index].max = maxValue;
			}
			values[index].isValid = true;
		}

	}


    public StatusEffectEnhancer()
    {
    }

	public void ApplyParam(Param param)
	{
		InternalParam internalParam = (paramDic.ContainsKey(param.status))?paramDic[param.status]:new InternalParam();
		internalParam.Update(param.index, param.addValue, param.maxValue);
		paramDic[param.status] = internalParam;
	}

	/// <summary>
	/// Returns originalValue plus the summed addition, clamped to 0 and the max, e.g. 5 plus 3 with
	/// a max of 7 gives 7. The index must be below 3.
	/// </summary>
	public int GetEnhancedValue(int status, int originalValue, int index)
	{
		if (paramDic.ContainsKey(status) == false || paramDic[status].values[index].isValid == false)
		{
			return originalValue;
		}
		
		InternalParam internalParam = paramDic[status];
		int current = originalValue + internalParam.values[index].add;
		if (current < 0)
		{
			return 0;
		}
		if (current >= internalParam.values[index].max)
		{
			return internalParam.values[index].max;
		}

		return current;
	}

	/// <summary>
	/// True even when only an out-of-range slot was applied, since ApplyParam stores the record
	/// either way.
	/// </summary>
	public bool HasEnhancementValue(int status)
	{
		return paramDic.ContainsKey(status);
	}	
}
