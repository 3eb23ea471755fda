/*
 * Reply for the weapon skill detail call; weaponDetail carries wsDesc1 and wsSp1 and is null when
 * the reply omits it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

// 武器スキル詳細
public class WeaponSkillDetailModel : BaseModel
{
	public static string URL = "ajax/weapon/skilldetail";

	public Param result = new Param();

	[Serializable]
	public class Param
	{
		public WeaponDetail weaponDetail;
	}
	public class WeaponDetail
	{
		public string wsDesc1;
		public int wsSp1;
	}
}
