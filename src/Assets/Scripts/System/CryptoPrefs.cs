/*
 * Stores ints, floats and strings in PlayerPrefs under a hashed key, with the value XORed against
 * a SHA-256 keystream and saved as Base64. Typed setters write invariant-culture text and typed
 * getters parse it back, returning the default when the entry is absent or unreadable.
 */
using System;
using System.Globalization;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

/// <summary>
/// 暗号化して保存する PlayerPrefs（キーはハッシュ、値は鍵ストリームとの XOR を Base64 で保存）
/// </summary>
public static class CryptoPrefs
{
	private const string SECRET = "CryptoPrefs";

	private static string HashKey(string key)
	{
		using (SHA256 sha = SHA256.Create()) {
			// The stored key is cp_ plus the first 16 hash bytes written as 32 hex characters.
			byte[] h = sha.ComputeHash(Encoding.UTF8.GetBytes(SECRET + key));
			return "cp_" + Convert.ToHexString(h, 0, 16);
		}
	}

	// 同じキーなら同じ鍵ストリームなので、暗号化と復号は同じ処理
	private static byte[] Xor(string key, byte[] data)
	{
		byte[] ret = new byte[data.Length];
		using (SHA256 sha = SHA256.Create()) {
			byte[] block = null;
			for (int i = 0; i < data.Length; i++) {
				// A new 32-byte block is hashed at every 32nd byte from the key, the constant and
				// the block number, so byte 40 uses block 1 at position 8; empty data returns an
				// empty array.
				if (i % 32 == 0) block = sha.ComputeHash(Encoding.UTF8.GetBytes(key + SECRET + (i / 32)));
				ret[i] = (byte)(data[i] ^ block[i % 32]);
			}
		}
		return ret;
	}

	private static void Set(string key, string value)
	{
		PlayerPrefs.SetString(HashKey(key), Convert.ToBase64String(Xor(key, Encoding.UTF8.GetBytes(value))));
	}

	private static string Get(string key)
	{
		string hashed = HashKey(key);
		if (!PlayerPrefs.HasKey(hashed)) return null;
		try {
			// A missing entry gives null, and bad Base64 is caught and also gives null, which the
			// typed getters turn into their defaults.
			return Encoding.UTF8.GetString(Xor(key, Convert.FromBase64String(PlayerPrefs.GetString(hashed))));
		} catch (FormatException) {
			return null;	// 壊れた値は無いものとする
		}
	}

	public static void SetInt(string key, int value) { Set(key, value.ToString(CultureInfo.InvariantCulture)); }
	public static void SetFloat(string key, float value) { Set(key, value.ToString("R", CultureInfo.InvariantCulture)); }
	public static void SetString(string key, string value) { Set(key, value ?? string.Empty); }

	public static int GetInt(string key, int defaultValue = 0)
	{
		int ret;
		return int.TryParse(Get(key), NumberStyles.Integer, CultureInfo.InvariantCulture, out ret) ? ret : defaultValue;
	}

	public static float GetFloat(string key, float defaultValue = 0f)
	{
		float ret;
		return float.TryParse(Get(key), NumberStyles.Float, CultureInfo.InvariantCulture, out ret) ? ret : defaultValue;
	}

	public static string GetString(string key, string defaultValue = "")
	{
		return Get(key) ?? defaultValue;
	}

	public static bool HasKey(string key) { return PlayerPrefs.HasKey(HashKey(key)); }
	public static void DeleteKey(string key) { PlayerPrefs.DeleteKey(HashKey(key)); }
	/// <summary>
	/// Clears every PlayerPrefs entry, not only the ones written here.
	/// </summary>
	public static void DeleteAll() { PlayerPrefs.DeleteAll(); }
	public static void Save() { PlayerPrefs.Save(); }
}
