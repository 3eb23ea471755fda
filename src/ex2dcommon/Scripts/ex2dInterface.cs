/// <summary>
/// A callback type that takes an ISkeletonAnimation, and a struct holding a weapon, a cost list and
/// a flag.
/// </summary>
public delegate void UpdateBonesDelegate( ISkeletonAnimation skeletonRenderer ) ;

public struct WeaponCustomContext
{
	public WeaponModel.Param							weapon;
	public System.Collections.Generic.List<WeaponCustomListModel.CustomCost> costs;
	public bool reachedMaxLockable;
}
