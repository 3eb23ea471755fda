using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using Xunit;

// Town: the shop's level-up list of built buildings, the material check before a level-up, and the build-state rules
// (construction in the gallery rooms, build-time shortening tickets).
public class TownTests : IDisposable
{
	readonly OutGameFixture m_Game = new OutGameFixture();
	readonly TownManager m_Town;
	readonly TownModel.Param m_Data;

	public TownTests()
	{
		m_Game.Data.m_Player = JSONSerializer.Deserialize<PlayerModel.Param>(
			"{\"status\":{\"crystal\":10,\"money\":1000},\"stockItems\":[{\"iId\":7,\"num\":1}]}");
		string levels = "{\"bLevel\":1},{\"bLevel\":2,\"money\":500,\"itemInfo\":[{\"iId\":7,\"num\":2}]},{\"bLevel\":3,\"money\":800,\"crystal\":20}";
		List<BuildingModel.Param> master = JSONSerializer.Deserialize<List<BuildingModel.Param>>("["
			+ "{\"bId\":1,\"name\":\"宿屋\",\"category\":2,\"cityBuildlingLevelMasterArr\":[" + levels + "]},"
			+ "{\"bId\":2,\"name\":\"工房\",\"category\":2,\"cityBuildlingLevelMasterArr\":[{\"bLevel\":1},{\"bLevel\":2}]},"
			+ "{\"bId\":3,\"name\":\"噴水\",\"category\":2,\"cityBuildlingLevelMasterArr\":[{\"bLevel\":1}]},"
			+ "{\"bId\":4,\"name\":\"記念館\",\"category\":2,\"levelup\":0,\"cityBuildlingLevelMasterArr\":[{\"bLevel\":1},{\"bLevel\":2}]},"
			+ "{\"bId\":5,\"name\":\"研究所\",\"category\":1,\"cityBuildlingLevelMasterArr\":[{\"bLevel\":1},{\"bLevel\":2}]}]");
		master.ForEach(b => m_Game.Data.buildingMaster[b.bId] = b);
		m_Data = JSONSerializer.Deserialize<TownModel.Param>("{\"roomMaxNo\":2,\"userCityBuildingArr\":["
			+ "{\"ubId\":11,\"bId\":1,\"bLevel\":1,\"status\":1},{\"ubId\":12,\"bId\":2,\"bLevel\":2,\"status\":1},"
			+ "{\"ubId\":13,\"bId\":3,\"bLevel\":1,\"status\":1},{\"ubId\":14,\"bId\":4,\"bLevel\":1,\"status\":1},"
			+ "{\"ubId\":15,\"bId\":5,\"bLevel\":1,\"status\":1},{\"ubId\":16,\"bId\":1,\"bLevel\":1,\"status\":0}]}");
		m_Town = m_Game.Make<TownManager>();
		m_Town.enabled = false;	// the town itself is not set up: only its rules are asked
		typeof(TownManager).GetProperty("Data").SetValue(m_Town, m_Data);
	}

	public void Dispose() { m_Game.Dispose(); }

	ShopTownBuildingList LevelUpList()
	{
		ShopTownBuildingList list = m_Game.Screen<ShopTownBuildingList>();
		OutGameFixture.Set(list, "m_Pager", null);
		Get<UIPanel>(list, "listPanel").gameObject.AddComponent<UIScrollView>();	// the list scrolls
		OutGameFixture.Set(list, "listItemPrefab", m_Game.Screen<ShopLevelUpListItem>().gameObject);
		list.CreateShopBuildingList(null, ShopMenu.Category.House, m_Data.userCityBuildingArr, ShopTownBuildingList.Mode.LevelUp, null, "EMPTY");
		return list;
	}

	static T Get<T>(object o, string field)
	{
		for (Type t = o.GetType(); ; t = t.BaseType)
		{
			FieldInfo f = t.GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.DeclaredOnly);
			if (f != null) return (T)f.GetValue(o);
		}
	}

	[Fact]
	public void LevelUpListShowsTheHousesThatCanGrow()
	{
		ShopTownBuildingList list = LevelUpList();
		// not: 工房 at its top level, 噴水 with one level, 記念館 not to be levelled, 研究所 no house, the inn being built
		ShopTownBuildingList.BuildingData only = Assert.Single(list.CurrentBuildingDataList);
		Assert.Equal(11, only.info.ubId);
		ShopLevelUpListItem item = (ShopLevelUpListItem)Assert.Single(list.ItemList);
		Assert.Equal("宿屋", Get<UILabel>(item, "itemTitle").text);
		Assert.Equal("1", Get<UILabel>(item, "prevLevelLabel").text);
		Assert.Equal("2", Get<UILabel>(item, "nextLevelLabel").text);
		Assert.Equal("TOWN_BUILD_MAX_LEVEL3", Get<UILabel>(item, "buildLabel").text);
		Assert.True(Get<GameObject>(item, "disableSprite").activeSelf);	// one of the two items it needs
		Assert.False(Get<UILabel>(list, "labelMessage").gameObject.activeSelf);

		m_Game.Data.m_Config.showEnableLevelUpBuildingOnly = true;	// "only what I can level up now"
		ShopTownBuildingList filtered = LevelUpList();
		Assert.Empty(filtered.ItemList);
		Assert.Equal("EMPTY", Get<UILabel>(filtered, "labelMessage").text);
	}

	[Fact]
	public void LevelUpNeedsEveryMaterial()
	{
		BuildingModel.Param inn = m_Game.Data.buildingMaster[1];
		Assert.False(m_Town.CheckBuildingMaterial(inn, 4));	// no such level: refused without a word
		Assert.Equal(0, m_Game.Shown.count);

		Assert.False(m_Town.CheckBuildingMaterial(inn, 2));
		Assert.Equal("TOWN_ITEM_SHORTAGE", m_Game.Shown.body);
		Assert.False(inn.HasEnoughLevelUpResource(2));
		m_Game.Data.m_Player.stockItems[0].num = 2;
		Assert.True(m_Town.CheckBuildingMaterial(inn, 2));
		Assert.True(inn.HasEnoughLevelUpResource(2));

		Assert.False(m_Town.CheckBuildingMaterial(inn, 3));
		Assert.Equal("TOWN_CRYSTAL_SHORTAGE", m_Game.Shown.body);
		m_Game.Data.m_Player.status.crystal = 20;
		m_Game.Data.m_Player.status.gold = 799;
		Assert.False(m_Town.CheckBuildingMaterial(inn, 3));
		Assert.Equal("TOWN_GOLD_SHORTAGE", m_Game.Shown.body);
		Assert.Equal(Dialog.Type.OK, m_Game.Shown.type);
		Assert.Equal(3, m_Game.Shown.count);
	}

	// the buildable counts by the base's (brigade's) level: a building in the row of each level keeps every level's count
	[Fact]
	public void BuildableTableKeepsTheRowOfEachBrigadeLevel()
	{
		const string path = "Table/BuildableTableTest";
		TextAsset csv = new TextAsset("buildable\n#\nbrigadeLv,buildId_0,buildLv_0,buildNum_0\n1,10,1,1\n2,10,2,2\n3,10,3,4\n");
		var loaded = (Dictionary<string, UnityEngine.Object>)typeof(Resources).GetField("s_loaded", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
		loaded[typeof(UnityEngine.Object).FullName + ":" + path] = csv;	// the table's text asset, as the build's Resources holds it
		try
		{
			BuildableTable table = new BuildableTable();
			table.Load(path);
			Assert.Equal(3, table.Datas.Count);
			Assert.Equal(4, table.Datas[3].buildNum);
			Assert.Equal(10, table.Datas[3].buildId);
		}
		finally
		{
			Resources.UnloadAsset(csv);
		}
	}

	[Fact]
	public void BuildStatesAndShorteningTickets()
	{
		// rooms of the gallery: 30 + 2 * room is under construction, the odd one after it built
		Assert.Equal(34, BuiltBuildingModel.GetStatusInteger(BuiltBuildingModel.Status.Construct, 3, 2));
		Assert.True(BuiltBuildingModel.IsConstruct((BuiltBuildingModel.Status)34, m_Data.roomMaxNo));
		Assert.False(BuiltBuildingModel.IsConstruct((BuiltBuildingModel.Status)36, m_Data.roomMaxNo));	// no room 3
		Assert.True(BuiltBuildingModel.IsBuilt((BuiltBuildingModel.Status)35, m_Data.roomMaxNo));
		Assert.Equal(10, BuiltBuildingModel.GetStatusInteger(BuiltBuildingModel.Status.Construct, 1, 0));
		Assert.Equal(2, BuiltBuildingModel.GetStatusInteger(BuiltBuildingModel.Status.Storage, 3, 2));

		BuildingModel.Param inn = m_Game.Data.buildingMaster[1];
		TownModel.BuiltBuildingInfo built = m_Data.userCityBuildingArr[0];
		Assert.False(inn.IsEnableUseBuildTimeShortenTicket(built));	// this building takes no tickets
		inn.sTicketMaxUseCount = 2;
		Assert.False(inn.IsEnableUseBuildTimeShortenTicket(built));	// not at level 1
		built.bLevel = 2;
		built.sTicketUseCount = 1;
		Assert.True(inn.IsEnableUseBuildTimeShortenTicket(built));
		built.sTicketUseCount = 2;
		Assert.False(inn.IsEnableUseBuildTimeShortenTicket(built));
	}
}
