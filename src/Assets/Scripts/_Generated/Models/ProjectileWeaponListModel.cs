/*
 * Model holding a list of projectile weapon entries, which starts out empty.
 */
using System.Collections.Generic;

public class ProjectileWeaponListModel : BaseModel
{
	public List<GlobalDataManager.ProjectileWeapon> pw = new List<GlobalDataManager.ProjectileWeapon>();
}
