/// <summary>
/// 助っ人リストアイテムの Setup に渡す情報. 各アイテムが自分の型へキャストして使う
/// </summary>
public interface IFriendListItemSetupInfo
{
}
