using System.Collections.Generic;
using System;

/// <summary>
/// 拡張メソッドを置くとこ。
/// 拡張メソッドの配置先を作っておくと後から見返すときに楽なので。
/// </summary>
public static class DictionaryUtils
{

	/// <summary>
	/// 辞書にキーがあれば値を取得し、なければデフォルト値を追加してそれを返す
	/// </summary>
	/// <typeparam name="TKey"></typeparam>
	/// <typeparam name="TValue"></typeparam>
	/// <param name="dict"></param>
	/// <param name="key"></param>
	/// <returns></returns>
	public static TValue GetValueOrAddDefault<TKey, TValue>(this Dictionary<TKey, TValue> dict, TKey key, Func<TKey, TValue> defaultValue)
	{
		TValue ret;
		if(dict.TryGetValue(key, out ret) == true)
		{
			return ret;
		}

		// The factory runs only on a miss and receives the key. Its result is stored, so later
		// calls return that same value without calling it again.
		ret = defaultValue.Invoke(key);
		dict.Add(key, ret);

		return ret;
	}

	/// <summary>
	/// 辞書内にキーがあれば値を取得し、なければ引数なしのコンストラクタを呼び出してnewして追加し、それを返す
	/// </summary>
	/// <typeparam name="TKey"></typeparam>
	/// <typeparam name="TValue"></typeparam>
	/// <param name="dict"></param>
	/// <param name="key"></param>
	/// <returns></returns>
	public static TValue GetValueOrAddNew<TKey, TValue>(this Dictionary<TKey, TValue> dict, TKey key) where TValue : new()
	{
		// The key is ignored; each missing key gets its own new instance.
		return GetValueOrAddDefault(dict, key, k => new TValue());
	}


	/// <summary>
	/// 辞書にキーが存在する場合は値を返し、なければ型の規定値を返す
	/// </summary>
	/// <typeparam name="TKey"></typeparam>
	/// <typeparam name="TValue"></typeparam>
	/// <param name="dict"></param>
	/// <param name="key"></param>
	/// <returns></returns>
	public static TValue GetValueOrDefault<TKey, TValue>(this Dictionary<TKey, TValue> dict, TKey key)
	{
		TValue ret;
		if(dict.TryGetValue(key, out ret) == true)
		{
			return ret;
		}

		// A miss adds nothing to the dictionary. The result is null for reference types and 0 for
		// numbers.
		return default(TValue);
	}
}
