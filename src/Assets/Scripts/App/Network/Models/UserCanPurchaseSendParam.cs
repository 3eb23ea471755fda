
// 購入可能チェック
public class UserCanPurchaseSendParam
{
	/// <summary>
	/// Both fields are null until they are assigned.
	/// </summary>
	public string productId;					// 商品ID
	public string safetyLockPassword;	// 安心ロック
}
