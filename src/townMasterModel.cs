/*
 * Holds town master data: field size limits, carpenter limits, a skip rate, and region and
 * position lists for each of four basement types, plus buildables, buildings, union recipes,
 * bonuses and trade shops. Lookups pick the list that matches a TownModel.BasementType and return
 * the first match or null, so callers must handle null. RegionInfo stores up to five carpenter
 * positions as flat fields, and GetCarpenterPos maps them from a zero-based index.
 */
using System;
using UnityEngine;
using System.Collections.Generic;


/** モデル */
public class TownMasterModel : BaseModel {

	public class Param {
		public static string path = "ajax/city/master";

		public int fieldXMax;
		public int fieldZMax;

		public int carpenterNumMax;
		public int useCarpenterNumMax;
		public int skipCrystalPerSecond;

        public List<Buildable> cityBuildableMasterArr = new List<Buildable>();
        public List<BuildingModel.Param> cityBuildingMasterArr = new List<BuildingModel.Param>();
		public List<RegionInfo> cityRegionMasterArr = new List<RegionInfo> ();
		public List<RegionInfo> cityRegionBasementMasterArr = new List<RegionInfo> ();
		public List<RegionInfo> cityRegionMuseumMasterArr = new List<RegionInfo> ();
		public List<RegionInfo> cityRegionGalleryMasterArr = new List<RegionInfo>();
        public List<RegionPos> cityPosMasterArr = new List<RegionPos>();
        public List<RegionPos> cityPosBasementMasterArr = new List<RegionPos>();
		public List<RegionPos> cityPosMuseumMasterArr = new List<RegionPos>();
		public List<RegionPos> cityPosGalleryMasterArr = new List<RegionPos>();
		public List<UnionInfo> cityBuildingUnionMasterArr = new List<UnionInfo>(); 
		public List<BuildingBonus> cityBuildingBonusMasterArr = new List<BuildingBonus>();
		public List<TradeShopInfo> cityTradeShopBuildingMasterArr = new List<TradeShopInfo>();

		/// <summary>
		/// Fails only when cityBuildableMasterArr or cityPosMasterArr is empty, so every other list
		/// may be empty and still pass.
		/// </summary>
		public bool IsValid ()
		{
			if (this.cityBuildableMasterArr.Count == 0) {
				return false;	
			}
			
			if (this.cityPosMasterArr.Count == 0) {
				return false;	
			}
			return true;
		}


		/// <summary>
		/// Matches on material ids, not on the union's own bId. It returns the first UnionInfo
		/// whose build list holds an entry with id equal to bId, scanning in list order. When
		/// several recipes use the same building, only the earliest is returned, and the result is
		/// null when nothing matches.
		/// </summary>
		public UnionInfo GetUnionData (int bId) {
			foreach( UnionInfo unionInfo in cityBuildingUnionMasterArr )
			{
				foreach( UnionMaterial material in unionInfo.build )
				{
					if( material.id == bId )
					{
						return unionInfo;	
					}
				}
			}
			return null;
		}

		/// <summary>
		/// Chooses the position list for the basement type and returns the first entry with
		/// matching posX and posZ. For example, (3, 5) with Basement searches only
		/// cityPosBasementMasterArr. An unmatched coordinate or an enum value without a case gives
		/// null.
		/// </summary>
		public RegionPos GetCityPos (int x, int z, TownModel.BasementType basement)
		{
			switch (basement)
			{
			case TownModel.BasementType.Floor:
				return cityPosMasterArr.Find(o => o.posX == x && o.posZ == z );
			case TownModel.BasementType.Basement:
				return cityPosBasementMasterArr.Find(o => o.posX == x && o.posZ == z );
			case TownModel.BasementType.MuseumPortal:
				return cityPosMuseumMasterArr.Find(o => o.posX == x && o.posZ == z );
			case TownModel.BasementType.Gallery:
				return cityPosGalleryMasterArr.Find(o => o.posX == x && o.posZ == z );
			default:
				return null;
			}
		}
		
		/// <summary>
		/// Uses the same dispatch as GetCityPos, but matches RegionInfo.id in the region list for
		/// that basement type.
		/// </summary>
		public RegionInfo GetRegionInfo (int regionId, TownModel.BasementType basement)
		{
			switch(basement)
			{
			case TownModel.BasementType.Floor:
				return cityRegionMasterArr.Find(o => o.id == regionId );
			case TownModel.BasementType.Basement:
				return cityRegionBasementMasterArr.Find(o => o.id == regionId );
			case TownModel.BasementType.MuseumPortal:
				return cityRegionMuseumMasterArr.Find(o => o.id == regionId );
			case TownModel.BasementType.Gallery:
				return cityRegionGalleryMasterArr.Find(o => o.id == regionId );
			default:
				return null;
			}
		}
	}
	public Param result = new Param();

	public class Buildable {
		public int level;
		public int bId;
		public int bLevel;
		public int bNum;
	}

	public class RegionInfo {
		public int id;
		public int carpenterNum;
		public int carpenter1PosX;
		public int carpenter1PosZ;
		public int carpenter2PosX;
		public int carpenter2PosZ;
		public int carpenter3PosX;
		public int carpenter3PosZ;
		public int carpenter4PosX;
		public int carpenter4PosZ;
		public int carpenter5PosX;
		public int carpenter5PosZ;

		/// <summary>
		/// The index is zero-based, so 0 reads carpenter1PosX/Z and 4 reads carpenter5PosX/Z. Any
		/// other index gives (-1, -1) instead of throwing. carpenterNum is not consulted.
		/// </summary>
		public void GetCarpenterPos (int index, out int posX, out int posZ)
		{
			switch (index)
			{
			case 0:
				posX = carpenter1PosX;
				posZ = carpenter1PosZ;
				break;
			case 1:
				posX = carpenter2PosX;
				posZ = carpenter2PosZ;
				break;
			case 2:
				posX = carpenter3PosX;
				posZ = carpenter3PosZ;
				break;
			case 3:
				posX = carpenter4PosX;
				posZ = carpenter4PosZ;
				break;
			case 4:
				posX = carpenter5PosX;
				posZ = carpenter5PosZ;
				break;
			default:
				posX = -1;
				posZ = -1;
				break;
			}
		}
	}
	
	public class RegionPos {
		public int regionId;
		public int posX;
		public int posZ;
		public int status;
		
		public enum Status {
			Valid = 0,
			Road
		}
	}

	public class UnionInfo
	{
		public int bId;
		// 生成にかかる資金
		public int money;
		// 必要な建物の一覧
		public List<UnionMaterial> build;
		// 必要なアイテムの一覧
		public List<UnionMaterial> item;
		
		/// <summary>
		/// Copies each build entry's id in order, keeping duplicates.
		/// </summary>
		public List<int> GetMaterialBuildingIds()
		{
			List<int> ret = new List<int>(build.Count);
			for(int i=0; i<build.Count; i++)
			{
				ret.Add(build[i].id);	
			}
			return ret;
		}
	}

	public class UnionMaterial
	{
		public int id;
		public int num;
	}
	
	public class BuildingBonus {
		public int bonusId;
		public string name;
		public string description;
		public string iconName;
		public float hpUp;
		public float spUp;
		public float atkUp;
		public float defUp;
		public float hitUp;
		public float agiUp;
		
		public List<BuildingTarget> targetBuildingIds = new List<BuildingTarget>();
		
		/// <summary>
		/// Concatenates folder, name and extension, so iconName "shop01" gives
		/// "Building/ThumbnailTextures/shop01.png".
		/// </summary>
		public string GetImagePath()
		{
			return "Building/ThumbnailTextures/" + this.iconName + ".png";
		}
		
	}
	
	public class BuildingTarget {
		public int buildingId;
		public int value1;
	}

	public class TradeShopInfo
	{
		public int bId;
		public string assetName;
		/** 開催期間の開始時間 */
		public WcatDateTime tradeStartTime = new WcatDateTime ();
		/** 開催期間の終了時間 */
		public WcatDateTime tradeEndTime = new WcatDateTime ();
		/** 交換のヘルプURL(web view) */
		public string helpWebView;

		/// <summary>
		/// Parses each date string with DateTime.Parse, ignoring timezone fields, and returns true
		/// only when nowTime falls inclusively between start and end. If tradeStartTime is null,
		/// start stays MinValue and leaves the window open-ended. If tradeEndTime is null, end
		/// stays MinValue and closes the window for any later time. For example, start 10:00, end
		/// 12:00 and now 12:00 gives true. Parse throws on a null or unparseable string.
		/// </summary>
		public bool EnableOpenTrade(System.DateTime nowTime)
		{
			System.DateTime startTime = System.DateTime.MinValue;
			System.DateTime endTime = System.DateTime.MinValue;
			
			if(this.tradeStartTime != null) startTime = System.DateTime.Parse(this.tradeStartTime.date);
			if(this.tradeEndTime != null) endTime = System.DateTime.Parse(this.tradeEndTime.date);
			
			if(startTime <= nowTime && nowTime <= endTime) return true;
			return false;
		}
		
		/** ヘルプのURL */
		public string GetHelpWebViewUrl() {
			// Appends helpWebView directly to APP_HOST with no separator, so the stored value must
			// supply any slash.
			return NetworkManager.APP_HOST + this.helpWebView;
		}
		
		public class WcatDateTime {
			public string date;
			public int timezone_type;
			public string timezone;
		}
	}

}
