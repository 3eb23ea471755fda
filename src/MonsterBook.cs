/*
 * Request and response shapes for the picture-book endpoints: a paged monster list, a monster
 * detail, the reward mission list, receiving one reward and receiving every reward. Each model
 * pairs a static URL with a result Param and, where a request needs arguments, a SendParam.
 * MonsterInfo extends the quest monster type with viewer and model settings. The mission list and
 * both receive models share MissionModel.Mission as the row type, so a received reward and a
 * listed one carry the same fields.
 */
using System.Collections.Generic;

public class MonsterBook
{
	public class MonsterListModel : BaseModel
	{
		public Param result = new Param();

		public static string URL = "ajax/picture-book/monster-list";

		public class Param
		{
			public int page;			//ページ番号
			public int maxPage;			//ページ最大数
			/// <summary>
			/// Has no initializer, so it stays null until a value is assigned, unlike the mission
			/// lists further down.
			/// </summary>
			public List<MonsterInfo> monsterList;       //モンスター一覧
			public int total;			//モンスター総数
			public int collectionNum;   //モンスター図鑑コンプ数
		}

		public class SendParam
		{
			public int page;			//ページ番号
			public List<int> filterList = new List<int>();	//フィルター情報
			public int sortType;		//ソートタイプ
			public int sortDesc;		//ソート方針	降順:1/昇順:2
		}
	}

	public class DetailModel : BaseModel
	{
		public Param result = new Param();

		public static string URL = "ajax/picture-book/monster-detail";

		public class Param
		{
		}

		public class SendParam
		{
			public int id;				//モンスターID
		}
	}

	//====================================================================
	/// <summary>
	/// モンスター詳細情報
	/// </summary>
	public class MonsterInfo : QuestModel.Param.MonsterInfo
	{
		public string description;   //説明文
		public int destroyNum;		//討伐回数
		public int cameraMode;
		public string joint;
		public int weaponId;
		public float scale;
		public int pictureBookWeaponId;	//図鑑武器ID
		public bool hasPictureBookModel;
		public float y;
		public int rotation;
		/// <summary>
		/// Entries are MonsterInfo themselves, so each part can hold its own parts list. The list
		/// starts empty rather than null.
		/// </summary>
		public List<MonsterInfo> partsList = new List<MonsterInfo>();       //パーツリスト
		public List<InfoState> infoStateList = new List<InfoState>();
		public int modelId = 0;		//モデルID
		public int styleId = 0;		//style ID
		public int weaponClass;
		public int weaponSubId;
		public int motionSubType;

		/// <summary>
		/// One unlockable text entry. The state field is a plain int that is meant to match the
		/// State values 0 to 2.
		/// </summary>
		public class InfoState
		{
			public enum State
			{
				Lock = 0,
				Unread = 1,
				Readed = 2,
			}
			public int state;         //ロック解除状態
			public string text;         //表示文字列
		}
	}

	/// <summary>
	/// ミッションリスト取得
	/// </summary>
	public class MissionModel : BaseModel
	{
		public Param result = new Param();

		public static string URL = "ajax/picture-book/reward-list";

		public class Param
		{
			public int maxPage;			//受取り報酬ページ最大数
			public List<Mission> missionList = new List<Mission>();	//ミッションリスト
		}

		public class SendParam
		{
			public int page;			//ページ番号
			public int isReceived;		//受取り報酬確認　0:未受取報酬一覧 / 1:受取り済み報酬一覧
			/// <summary>
			/// Defaults to 1 for each new SendParam unless the caller changes it.
			/// </summary>
			public int group = 1;
		}

		public class Mission
		{
			/// <summary>
			/// None, Clear and Archive take the implicit values 0, 1 and 2.
			/// </summary>
			public enum State
			{
				None = 0,         //受取り未実施
				Clear,			//受取り済み
				Archive,		//アーカイブ
			}
			public int id;		//報酬ID（ミッションID）
			public int type;	//カテゴリ区分
			public string text;	//ミッション概要文
			public string val;	//ミッション概要で利用する文字列、上記結合指定でUI表示文字列を生成
			public int progress;//進捗状況（進捗度）
			public int total;	//進捗状況（進捗度）の最大値
			public int state;	//進捗状況（進捗度）が最大値に到達後の進捗度固定の有り無し状態 0:なし 1:あり(固定)
		}
	}

	//====================================================================
	/// <summary>
	/// ボタン　受け取り
	/// </summary>
	public class AcceptModel : BaseModel
	{
		public Param result = new Param();

		public static string URL = "ajax/picture-book/receive-reward";

		public class Param
		{
			public int page;			//ページ番号
			public int maxPage;			//受取り報酬ページ最大数
			public string text;			//報酬受け取り時、完了文動的変更 ex. XX個受け取りました
			public bool hasReward;
			public int receivedNum;		//受け取った報酬数
			public int presentNum;		//プレゼント送信数　
			/// <summary>
			/// Has no initializer, so it is null until assigned, unlike
			/// MissionModel.Param.missionList.
			/// </summary>
			public List<MissionModel.Mission> missionList;	//受け取った報酬
		}

		public class SendParam
		{
			public int id;				//受け取り報酬ID
		}
	}
	//====================================================================
	/// <summary>
	/// ボタン　全て受け取る
	/// </summary>
	public class AcceptAllModel : BaseModel
	{
		/// <summary>
		/// Typed as AcceptModel.Param, so code that handles a single receive can read the
		/// receive-all result the same way.
		/// </summary>
		public AcceptModel.Param result = new AcceptModel.Param();

		public static string URL = "ajax/picture-book/receive-all-reward";

		public class SendParam
		{
			public int page;			//ページ番号
			public int group = 1;	//固定の1をだすためにパラメータとして連携
		}
	}
}
