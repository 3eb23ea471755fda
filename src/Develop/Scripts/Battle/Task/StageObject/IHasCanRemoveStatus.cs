/// <summary>
/// 状態を消してよいか判定するもの（Character.CanRemoveStatusList に並べる）
/// </summary>
public interface IHasCanRemoveStatus
{
    bool CanRemoveStatus(CharacterStatus status);
}
