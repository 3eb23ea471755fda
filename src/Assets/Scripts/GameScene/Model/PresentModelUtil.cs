/*
 * Computes a quantity for a present from its type and value string. The seven one-of-a-kind types
 * always count as 1. Item and AdvancedJobItem read the number after the first comma. Every other
 * type parses the whole string. Any value that fails to parse also falls back to 1.
 */
using System;

public static class PresentModelUtil
{
	public static int GetNum(PresentModel.Param.TypeIndex type, string val)
	{
		switch (type)
		{
		case PresentModel.Param.TypeIndex.Card:
		case PresentModel.Param.TypeIndex.Weapon:
		case PresentModel.Param.TypeIndex.Building:
		case PresentModel.Param.TypeIndex.Accessory:
		case PresentModel.Param.TypeIndex.Emblem:
		case PresentModel.Param.TypeIndex.ExBoard:
		case PresentModel.Param.TypeIndex.Stamp:
			return 1;
		case PresentModel.Param.TypeIndex.Item:
		case PresentModel.Param.TypeIndex.AdvancedJobItem:
		{
			string[] array = val.Split(new char[]
			{
				','
			});
			int result = 0;
			// For example, "12,5" splits into "12" and "5" and returns 5, while "12" alone or
			// "12,x" breaks out to the final return of 1.
			if (array.Length > 1 && int.TryParse(array[1], out result))
			{
				return result;
			}
			break;
		}
		default:
		{
			int result2 = 0;
			if (int.TryParse(val, out result2))
			{
				return result2;
			}
			break;
		}
		}
		return 1;
	}
}
