/*
 * Extension methods that test whether an enum value matches any of the candidates. Enum candidates
 * are compared with Equals, which also requires the same enum type. Int candidates are compared
 * against Convert.ToInt32 of the value. The overloads with one to three arguments repeat the same
 * checks without building a params array.
 */
using System;

/// <summary>
/// enum 用拡張メソッド
/// </summary>
public static class EnumExtension
{

	/// <summary>
	/// 引数を調べる
	/// </summary>
	/// <param name="args"></param>
	public static bool In(this Enum self, params Enum[] args)
	{
		bool ret = false;
		// The match check sits in the increment clause, so the loop stops right after the first
		// match; an empty args array gives false.
		for(int i = 0, size = args.Length; i < size && !ret; ret = self.Equals(args[i]), i++ );
		return ret;
	}

	/// <summary>
	/// 引数を調べる
	/// </summary>
	/// <param name="args"></param>
	public static bool In(this Enum self, params int[] args)
	{
		bool ret = false;
		// Convert.ToInt32 throws OverflowException for an enum value that does not fit in an int.
		int value = Convert.ToInt32(self);
		for(int i = 0, size = args.Length; i < size && !ret; i++ )
		{
			ret = (value == args[i] );
		}
		return ret;
	}

	public static bool In(this Enum self, Enum arg_1)
	{
		return self.Equals(arg_1);
	}

	public static bool In(this Enum self, Enum arg_1, Enum arg_2)
	{
		return self.Equals(arg_1) || self.Equals(arg_2);
	}

	public static bool In(this Enum self, Enum arg_1, Enum arg_2, Enum arg_3)
	{
		return self.Equals(arg_1) || self.Equals(arg_2) || self.Equals(arg_3);
	}

	public static bool In(this Enum self, Int32 arg_1)
	{
		int value = Convert.ToInt32(self);
		return (value == arg_1);
	}

	public static bool In(this Enum self, Int32 arg_1, Int32 arg_2)
	{
		int value = Convert.ToInt32(self);
		return (value == arg_1 || value == arg_2);
	}

	public static bool In(this Enum self, Int32 arg_1, Int32 arg_2, Int32 arg_3)
	{
		int value = Convert.ToInt32(self);
		return (value == arg_1 || value == arg_2 || value == arg_3);
	}


}
