/*
 * Caches settings, keyed by the Key enum's names, in three in-memory dictionaries, and writes them
 * to CryptoPrefs only when Save is called. Getters read through to CryptoPrefs on a cache miss and
 * keep the result, while setters touch only the cache, so changes are not persisted until Save
 * runs. SetData and GetData store objects as JSON strings through the string cache.
 */
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

public static class SaveData
{
    public enum Key
    {
        Language,
        Sound,
        Test,

        Test_PlayerParam,
        Test_Environment,

        Test_UID,
        Account,
        Config,
        CommonSaveData,
        DevelopSaveData,

        InGame,
    }

    private static Dictionary<string, int> m_SaveDataInt = new Dictionary<string, int>();
    private static Dictionary<string, float> m_SaveDataFloat = new Dictionary<string, float>();
    private static Dictionary<string, string> m_SaveDataString = new Dictionary<string, string>();

    private static void SetInt(Key key, int val)
    {
        // The member's name, not its numeric value, forms the storage key, so renaming an enum
        // member changes where its data lives.
        m_SaveDataInt[key.ToString()] = val;
    }

    private static int GetInt(Key key, int defaultValue = 0)
    {
        if (m_SaveDataInt.ContainsKey(key.ToString()))
        {
            return m_SaveDataInt[key.ToString()];
        }
        else
        {
            // On a miss, the stored value, or defaultValue when none is stored, is cached. A later
            // call with a different default still returns the first cached value.
            int ret = CryptoPrefs.GetInt(key.ToString(), defaultValue);
            m_SaveDataInt[key.ToString()] = ret;
            return ret;
        }
    }

    private static void SetFloat(Key key, float val)
    {
        m_SaveDataFloat[key.ToString()] = val;
    }

    private static float GetFloat(Key key, float defaultValue = 0.0f)
    {
        if (m_SaveDataFloat.ContainsKey(key.ToString()))
        {
            return m_SaveDataFloat[key.ToString()];
        }
        else
        {
            float ret = CryptoPrefs.GetFloat(key.ToString(), defaultValue);
            m_SaveDataFloat[key.ToString()] = ret;
            return ret;
        }
    }

    private static void SetString(Key key, string val)
    {
        m_SaveDataString[key.ToString()] = val;
    }

    private static string GetString(Key key, string defaultValue = "")
    {
        if (m_SaveDataString.ContainsKey(key.ToString()))
        {
            return m_SaveDataString[key.ToString()];
        }
        else
        {
            string ret = CryptoPrefs.GetString(key.ToString(), defaultValue);
			m_SaveDataString[key.ToString()] = ret;
            return ret;
        }
    }

    public static void SetData<T>(Key key, T data)
    {
        string jsonData = JSONSerializer.Serialize<T>(data);
        SetString(key, jsonData);
    }

    public static T GetData<T>(Key key) where T : new()
    {
        try
        {
            if (!HasKey(key))
            {
                // For a missing key or a failed read, value types get default(T) and reference
                // types get a fresh new T(), so these paths never return null.
                return default(T) != null ? default(T) : new T();
            }

            string serializedData = GetString(key, string.Empty);
            return JSONSerializer.Deserialize<T>(serializedData);
        }
        catch (Exception)
        {
            return default(T) != null ? default(T) : new T();
        }
    }

    public static bool HasKey(Key key)
    {
        // A key counts as present if any cache holds it, or if either CryptoPrefs or PlayerPrefs
        // has it.
        return m_SaveDataInt.ContainsKey(key.ToString())
            || m_SaveDataFloat.ContainsKey(key.ToString())
            || m_SaveDataString.ContainsKey(key.ToString())
            || CryptoPrefs.HasKey(key.ToString())
            || PlayerPrefs.HasKey(key.ToString());
    }

    public static void DeleteKey(Key key)
    {
        m_SaveDataInt.Remove(key.ToString());
        m_SaveDataFloat.Remove(key.ToString());
        m_SaveDataString.Remove(key.ToString());
        CryptoPrefs.DeleteKey(key.ToString());
        PlayerPrefs.DeleteKey(key.ToString());
    }

	public static void DeleteAll() {
		m_SaveDataInt.Clear ();
		m_SaveDataFloat.Clear ();
		m_SaveDataString.Clear ();
		CryptoPrefs.DeleteAll ();
	}

    public static void Save() {
        // Every cached entry is written, including entries that were only read, before
        // CryptoPrefs.Save is called.
        foreach( var pair in m_SaveDataInt )
            CryptoPrefs.SetInt( pair.Key, pair.Value );

        foreach( var pair in m_SaveDataFloat )
            CryptoPrefs.SetFloat( pair.Key, pair.Value );

        foreach( var pair in m_SaveDataString )
            CryptoPrefs.SetString( pair.Key, pair.Value );

        CryptoPrefs.Save();
    }
}
