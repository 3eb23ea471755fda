public partial class Coop_Model_Base {
	/// <summary>送り主が無い（サーバ発信など）ときの ユーザーID.</summary>
	public const string EMPTY_USER_ID = "";

	/// <summary>クライアント以外の送り先（アクセスID）.</summary>
	public static class DestinationId {
		public const string Suspend = "suspend";		// 中断・再開の通知先
	}

	/// <summary>受け取り側の種別（dest_object_id）.</summary>
	public enum ReciveType {
		/// <summary>
		/// The explicit value is what travels as dest_object_id, so it must stay fixed.
		/// </summary>
		Common = 1000,	// 特定のオブジェクト宛てでない（CoopManager が自分で受ける共通のパケット: CoopManager.Update）
	}
}
