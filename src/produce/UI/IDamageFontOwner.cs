/// <summary>
/// ダメージフォントを使っている側. フォントがプールへ返った時に知らされる.
/// </summary>
public interface IDamageFontOwner
{
    void NotifyRelease();
}
