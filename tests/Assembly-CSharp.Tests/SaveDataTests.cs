using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using Xunit;

// SaveData over JSONSerializer and CryptoPrefs: models kept as JSON, values kept hashed and encrypted.
public class SaveDataTests
{
	[Fact]
	public void ModelComesBackFromSaveData()
	{
		SaveData.DeleteKey(SaveData.Key.Test);
		Assert.Empty(SaveData.GetData<GachaStampModel>(SaveData.Key.Test).stamps);	// nothing saved yet

		GachaStampModel m = new GachaStampModel { gachaId = 12, countPerPage = 5 };
		m.stamps.Add(new GachaStampSection { id = 1, isComp = 1, img = "s1" });
		SaveData.SetData(SaveData.Key.Test, m);
		GachaStampModel back = SaveData.GetData<GachaStampModel>(SaveData.Key.Test);
		Assert.Equal(12, back.gachaId);
		Assert.Equal(5, back.countPerPage);
		Assert.True(back.stamps[0].IsComplete);

		SaveData.SetData(SaveData.Key.Test, "not a model");
		Assert.Equal(10, SaveData.GetData<GachaStampModel>(SaveData.Key.Test).countPerPage);	// unreadable: a new model
		SaveData.DeleteKey(SaveData.Key.Test);
	}

	[Fact]
	public void CryptoPrefsHidesValuesAndDropsBrokenOnes()
	{
		PlayerPrefs.DeleteAll();
		CryptoPrefs.SetInt("Sound", 7);
		CryptoPrefs.SetFloat("Volume", 0.25f);
		CryptoPrefs.SetString("Name", "ゆうしゃ");
		Assert.Equal(7, CryptoPrefs.GetInt("Sound"));
		Assert.Equal(0.25f, CryptoPrefs.GetFloat("Volume"));
		Assert.Equal("ゆうしゃ", CryptoPrefs.GetString("Name"));
		Assert.False(PlayerPrefs.HasKey("Sound"));	// the key is not stored in plain
		Assert.Equal(3, CryptoPrefs.GetInt("Missing", 3));

		PlayerPrefs.DeleteAll();
		CryptoPrefs.SetInt("Sound", 7);
		string stored = StoredKeys()[0];
		Assert.NotEqual("7", PlayerPrefs.GetString(stored));
		PlayerPrefs.SetString(stored, "#broken#");
		Assert.Equal(-1, CryptoPrefs.GetInt("Sound", -1));
		PlayerPrefs.DeleteAll();
	}

	// a device that saved its account but whose config and common save data can no longer be read: the start keeps the account and its token, those two begin anew
	[Fact]
	public void StartWithUnreadableConfigKeepsTheSavedAccount()
	{
		PlayerPrefs.DeleteAll();
		SaveData.DeleteKey(SaveData.Key.Config);
		SaveData.DeleteKey(SaveData.Key.CommonSaveData);
		CryptoPrefs.SetString(SaveData.Key.Config.ToString(), "{}");
		CryptoPrefs.SetString(SaveData.Key.CommonSaveData.ToString(), "{}");
		foreach (string stored in StoredKeys()) PlayerPrefs.SetString(stored, "#broken#");
		SaveData.SetData(SaveData.Key.Account, new GlobalDataManager.Account { token = "saved-token" });
		GameObject system = new GameObject("System");
		try
		{
			NetworkManager network = system.AddComponent<NetworkManager>();
			GlobalDataManager data = system.AddComponent<GlobalDataManager>();	// Awake: the device's save read
			Assert.Equal("saved-token", network.m_Token);
			Assert.Equal(0.7f, data.m_Config.volumeSe);
			Assert.NotNull(data.m_CommonSaveData);
		}
		finally
		{
			Object.DestroyImmediate(system);
			SaveData.DeleteKey(SaveData.Key.Account);
			SaveData.DeleteKey(SaveData.Key.Config);
			SaveData.DeleteKey(SaveData.Key.CommonSaveData);
			PlayerPrefs.DeleteAll();
		}
	}

	// the login bonus clock saved in one locale's form (17.12.2026) and read in another's (month first): the check is due, no crash
	[Fact]
	public void LoginBonusClockSavedInAnotherLocaleIsDue()
	{
		System.Globalization.CultureInfo culture = System.Globalization.CultureInfo.CurrentCulture;
		System.Globalization.CultureInfo.CurrentCulture = System.Globalization.CultureInfo.InvariantCulture;
		SaveData.SetData(SaveData.Key.CommonSaveData, new GlobalDataManager.CommonSaveData { lastCheckLoginBonusClock = "17.12.2026 08:00:00" });
		SaveData.SetData(SaveData.Key.Account, new GlobalDataManager.Account { token = "saved-token" });
		GameObject system = new GameObject("System");
		try
		{
			system.AddComponent<NetworkManager>();
			GlobalDataManager data = system.AddComponent<GlobalDataManager>();	// Awake: the device's save read
			Assert.True(data.m_CommonSaveData.IsCheckLoginBonusClock());
		}
		finally
		{
			System.Globalization.CultureInfo.CurrentCulture = culture;
			Object.DestroyImmediate(system);
			SaveData.DeleteKey(SaveData.Key.Account);
			SaveData.DeleteKey(SaveData.Key.CommonSaveData);
		}
	}

	// the keys the engine stand-in holds
	static List<string> StoredKeys()
	{
		foreach (FieldInfo f in typeof(PlayerPrefs).GetFields(BindingFlags.NonPublic | BindingFlags.Static))
		{
			if (f.GetValue(null) is Dictionary<string, string> d) return new List<string>(d.Keys);
		}
		return new List<string>();
	}
}
