/*
 * Holds the race name list loaded from the asset at AssetPath and looks names up by race id.
 */
using System.Collections.Generic;

public class RaceNameMasterModel
{
	/// @brief マスタデータパス
	public static readonly string AssetPath = "Data/RaceNameMaster.bytes";

	public Param result = new Param();

	public class Param
	{
		public bool initilaized = false;

		public List<RaceNameData> raceNameDataArr = new List<RaceNameData>();

		/// <summary>
		/// Scans in order and returns the first matching race's name; when none matches, it falls
		/// back to the common MONSTER_RACE_000 message.
		/// </summary>
		public string GetRaceName(int race)
		{
			//レースデータがない場合は既定の種族名を返す
			var raceName = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.MONSTER_RACE_000);
			for( int i = 0, length = raceNameDataArr.Count; i < length; ++i )
			{
				if( raceNameDataArr[i].race == race )
				{
					raceName = raceNameDataArr[i].raceName; 
					break;
				}
			}
			return raceName;
		}
	}

	public class RaceNameData
	{
		public int race;
		public string raceName;
	}
}
