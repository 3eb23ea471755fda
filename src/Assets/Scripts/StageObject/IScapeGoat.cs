/// <summary>
/// キャラクターの身代わり（ダメージを肩代わりするもの）. Character.ScapeGoats に並べる.
/// </summary>
public interface IScapeGoat
{
	/// <summary> 本人へのダメージを受けた時（肩代わり分を受ける） </summary>
	void OnDamage(DamageData damage);
}
