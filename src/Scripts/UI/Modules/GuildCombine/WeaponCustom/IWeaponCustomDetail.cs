/// <summary>
/// 武器カスタムの詳細表示 (詳細パネル / 結果画面) 共通
/// </summary>
public interface IWeaponCustomDetail
{
	WeaponCustomContext context { get; }

	void Refresh(WeaponCustomContext context);
}
