/// <summary>
/// デッキリストアイテムに渡す表示情報 (DeckListItemInfo など). 受け取る側が具体的な型へキャストして使う
/// </summary>
public interface IDeckListItemInfo
{
}
