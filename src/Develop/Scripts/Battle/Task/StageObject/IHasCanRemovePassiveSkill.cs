/// <summary>
/// パッシブスキルを消してよいか判定するもの（Character.CanRemovePassiveSkillList に並べる）
/// </summary>
public interface IHasCanRemovePassiveSkill
{
    bool CanRemovePassiveSkill(Character chara);
}
