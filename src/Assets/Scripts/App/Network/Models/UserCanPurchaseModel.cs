
// 購入可能チェック
public class UserCanPurchaseModel : BaseModel
{
    public static string URL = "ajax/gold/canpurchase";


    // リクエストパラメータ
    public class Param
    {
    }
    /// <summary>
    /// Param declares no fields, so result carries no data of its own.
    /// </summary>
    public Param result = new Param();
}
