/*
 * Sets the Majin base's absorbed element to fire, plus its skin effect and skin skill count.
 */
using UnityEngine;

public class Monster_1014 : Monster_MajinBase
{
	//コンストラクタ
	public Monster_1014()
		: base()
	{
	}
	
	//魔人情報設定処理
	protected override void SetupMajinInfo ()
	{
		absorbElement			= Refer.ElementType.Fire;
		skinEffectId			= 2598;
		enemySkinSkillNum		= 6;
	}
}
