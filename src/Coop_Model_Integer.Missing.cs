public partial class Coop_Model_Integer
{
	// 送り先（dest_object_id）
	public static class Dest_Object
	{
		/// <summary>
		/// GENERIC reuses the STAGE_QUEST_TYPE_EVENT_ID destination value as a general-purpose
		/// target.
		/// </summary>
		public const int GENERIC = (int)DEST_OBJECT_ID.STAGE_QUEST_TYPE_EVENT_ID;	// クエスト種別ごとの汎用の値
	}
}
