/*
 * Limits how many bullets of the same weapon one shooter can have placed. The limit starts at 3
 * and Setup replaces it with the weapon's hitCount. On Start, unless a body id was already given,
 * the bullet scans the shooter's bullets. If enough same-weapon siblings are already placed, it
 * takes the first one's slot and destroys it; otherwise it claims the lowest free slot.
 */
using UnityEngine;
using System.Collections.Generic;

public class SprinklingLiquidLimitExtendController : SprinklingLiquidController
{
	public int PlacementMax { get { return m_placementMax; } }

	protected int		m_id				= -1;
	protected bool		IsCheckBulletCount	= false;
	protected int		m_placementMax		= INIT_PLACEMENT_MAX;

	protected const int	INIT_PLACEMENT_MAX 	= 3;		// 配置許可数の初期値


	public int	Id
	{
		get
		{
			// Id adds SkillId*10 to the slot number, and the setter subtracts it again. With
			// SkillId 2, setting Id to 23 stores slot 3.
			return m_id + Mathf.Min(SkillId*10, int.MaxValue);
		}

		protected set
		{
			m_id = value - Mathf.Min(SkillId*10, int.MaxValue);
		}
	}

	// 開始処理
	protected override void Start()
	{
		// 弾数をチェック
		if(!IsCheckBulletCount)	{ CheckBulletCount() ; }

		base.Start();
	}

	// 初期化
	public override void Setup(GlobalDataManager.ProjectileWeapon weaponData, Transform startTransform)
	{
		base.Setup(weaponData, startTransform);

		m_placementMax = weaponData.hitCount;
	}

	// 弾数をチェック
	// bodyId is <0 old params
	public int CheckBulletCount(int bodyId = -1)
	{
		int mySetId	= -1;
		if(bodyId < 0)
		{
			// 現在存在する扇石の配置番号を調べる
			mySetId = CheckBulletCount<SprinklingLiquidLimitExtendController>();
		}
		else
		{
			Id = bodyId;
		}

		IsCheckBulletCount = true;
		return mySetId;
	}

	protected int CheckBulletCount<T>() where T : SprinklingLiquidLimitExtendController
	{
		T firstBullet = null;
		List<int>		myId = new List<int>();

		// 現在存在する扇石の配置番号を調べる
		for(int i=0; i<shooter.bullets.Count; ++i)
		{
			// 存在チェック
			GameObject bulletObject = shooter.bullets[i];
			if(bulletObject == null)
				continue;

			// スプリンクリングライキッドを所有していたか
			T			component = bulletObject.GetComponent<T>();
			if(component != null && component.weaponData.burretId == weaponData.burretId)
			{
				if(firstBullet == null)
				{
					firstBullet = component;
				}
					
				// 自身のIDなら
				if(component != this)
				{
					// The bullet's own entry is left out, so only the others are compared against
					// PlacementMax.
					myId.Add(component.m_id);
				}
			}
		}
			
		// 配置されている弾丸が許可数以上かチェック
		if (myId.Count >= PlacementMax)
		{
			// 新しく出現した扇石を削除
			DeleteBullet(firstBullet);

			return (-1);
		}
		else
		{
			if(myId.Count > 0)	// 同じ弾種が配置されているか。
			{
				// 自身の配置番号を算出
				for(int i=0; i<PlacementMax; ++i)
				{
					// Picks the lowest unused slot, so with siblings in slots 0 and 2 this bullet
					// takes 1.
					if(myId.Contains(i) == false)
					{
						m_id = i;
						break;
					}
				}
			}
			else
			{
				m_id = 0;
			}
			
			return -1;
		}
	}

	// 弾削除
	protected virtual void DeleteBullet(SprinklingLiquidLimitExtendController firstBullet)
	{
		// 弾を作る前に存在した扇石の配置番号を設定する。
		m_id = firstBullet.m_id;

		// 既存の弾を削除
		shooter.bullets.Remove(firstBullet.gameObject);
		GameObject.Destroy(firstBullet.gameObject);
	}
}
