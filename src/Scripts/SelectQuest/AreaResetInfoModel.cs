/*
 * Holds the area reset state. result has no initializer, so it is null until filled. IsOpen
 * depends only on info being present and Enable only on enable being 1. The end date stays as raw
 * strings.
 */
using System;

/// <summary>
/// エリアリセット情報を保持するModelクラス
/// </summary>
public class AreaResetInfoModel : BaseModel 
{
	public Param result;
	
	[Serializable]
	public class Param
	{
		public int enable;
		public Info info;
		
		/// <summary>エリアリセット開催中かどうか</summary>
		public bool IsOpen { get { return info != null; } }
		/// <summary>現在のエリアリセット情報有効かどうか</summary>
		public bool Enable { get { return enable == 1; } }
	}
	
	public class Info
	{
		public int id;
		public EndDate end;
		public int limit;
	}

	public class EndDate
	{
		public string date;
		public int timezone_type;
		public string timezone;
	}
}
