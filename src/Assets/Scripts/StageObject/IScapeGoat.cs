/// <summary>
/// キャラクターの身代わり（ダメージを肩代わりするもの）. Character.ScapeGoats に並べる.
/// </summary>
public interface IScapeGoat
{
}
