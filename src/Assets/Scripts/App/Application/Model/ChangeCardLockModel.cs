/*
 * Response model for the card lock text change endpoint. Its result carries only the lock caption
 * string.
 */
using System;

//======================================================================
// NAME : カードロックのキャプション変更リクエスト情報モデル
// CNAME: ChangeCardLock
//======================================================================

//----------------------------------------------------------------------
// SUMMARY: モデル本体.
public class ChangeCardLockModel : BaseModel
{
	// アクセスするエンドポイント
	public static string URL = "ajax/deck/change-card-lock-text";

	/// <summary>
	/// Unlike most sibling models, result has no initializer and stays null until it is filled in.
	/// </summary>
	public Param result;

	//----------------------------------------------------------------------
	// SUMMARY: レスポンスするパラメータ.
	[Serializable]
	public class Param
	{
		public string lockText;
	}
}
