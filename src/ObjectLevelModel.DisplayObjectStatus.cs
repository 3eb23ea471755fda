/*
 * Request and response for the object-level status display of an area event. SendParam names the
 * event, status type, difficulty and location, and carries the endpoint URL. ReceiveParam.result
 * returns per-level object values, the trade recipes per level, the levels at which buildings
 * change, the user's event level, a location dialog, obtainable items and a supplement for a modal
 * dialog. result has no initializer, so it is null until assigned.
 */
using System;
using System.Collections.Generic;

namespace ObjectLevelModel.DisplayObjectStatus
{
	public class SendParam
	{
		/// <summary>
		/// The values run from None = 0 to Max = 4. The statusType field below stores them as a
		/// plain int.
		/// </summary>
		public enum StatusType
		{
			None,
			ObjectHpUp,
			ObjectAtkUp,

			ObjectAdd,

			Max,
		}

		public int eventId;
		public int statusType;
		public int hard;
		public int locationId;

		/// <summary>
		/// The parameterless constructor leaves every field at 0. The second constructor fills all
		/// four fields in one call.
		/// </summary>
		public SendParam() { }
		public SendParam(int eventId, int statusType, int hard, int locationId)
		{
			this.eventId = eventId;
			this.statusType = statusType;
			this.hard = hard;
			this.locationId = locationId;
		}

		public static string URL = "ajax/object-level/displayobjectstatus";
	}

	public class ReceiveParam : BaseModel
	{
		public Param result;

		[Serializable]
		public class Param
		{   //エリアで利用しているクラス
			public List<StageObjectStatusList> stageObjectStatusList = new List<StageObjectStatusList>();

			public int maxValue;

			public List<EnhanceRecipe> shopTradeSourceList = new List<EnhanceRecipe>();

			public List<int> nextChangeBuildingLvList = new List<int>();

			public int userEventStatusLv;

			public LocationModel.Param.LocationDialogParam locationDialogParam = new LocationModel.Param.LocationDialogParam();

			public List<EnhanceRecipe.SourceItem> userEventSourceList = new List<EnhanceRecipe.SourceItem>();      //エリアのオブジェクト状態で見るもらえるアイテム取得

			public Supplement supplement = new Supplement();

			/// <summary>
			/// One level and its value, one entry per listed level.
			/// </summary>
			public class StageObjectStatusList
			{
				public int lv;
				public int val;
			}

			/// <summary>
			/// Items needed at level lv, split into normal sources and event sources. Both lists
			/// start empty.
			/// </summary>
			public class EnhanceRecipe
			{
				public class SourceItem
				{
					public int type;
					public int id;
					public int num;
					public string name;
				}
				public int lv;
				public List<SourceItem> sourceList = new List<SourceItem>();
				public List<SourceItem> eventSourceList = new List<SourceItem>();
			}

			/// <summary>
			/// Text and image settings for a modal dialog. displayParam may hold several
			/// newline-separated entries.
			/// </summary>
			public class Supplement
			{
				/// <summary>
				/// モーダルダイアログのタイトル
				/// </summary>
				public string title;
				/// <summary>
				/// モーダルダイアログの本文
				/// </summary>
				public string popUpText;
				/// <summary>
				/// 画像表示パラメータ。csvのdisplayParamとして改行区切りで入っている。
				/// </summary>
				/// <example>
				/// [@id.jpg]
				/// [@id.png|0.50|-0.50]
				/// </example>
				public string displayParam;
			}
		}
	}
}
