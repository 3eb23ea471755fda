public partial class SeriesEventModel : BaseModel
{
    /// <summary>
    /// リストアイテムに渡す情報 (WebViewInfo / EventInfo). 受け取る側が具体的な型へキャストする.
    /// </summary>
    public interface IInfo
    {
    }
}
