/*
 * Funnel buff that hides the player's option node for its duration. It builds one or two
 * ShadowCloneFunnelRevise components, configured from the hit data entries that follow in the same
 * attack. OnDestroy removes the funnels through the base and shows the option node again.
 */
using System.Collections.Generic;
using UnityEngine;

public class CharacterStatusShadowCloneFunnelRevise : CharacterStatusShadowCloneFunnel
{
	private const float DEFAULT_TIME				= 30.0f;	// 30秒
	private const float DEFAULT_SHOOT_SPEED			= 10.0f;
	private const float DEFAULT_SHOOT_INTERVAL		= 0.5f;

	int funnelNum;
	bool IsAutoMode;

	public CharacterStatusShadowCloneFunnelRevise()
	{
	}

	public override void Setup(Character owner, AttackTable.HitData hit)
	{
		funnelEffectId = hit.num0;
		finishEffectId = funnelEffectId + 1;

		// value sets the duration, 30 when non-positive. num1 is clamped, so 0 gives one funnel
		// and 5 gives two, which fits the two-slot array from Awake. num2 above 0 turns on auto
		// mode.
		effectTime = hit.value <= 0 ? DEFAULT_TIME : hit.value;
		funnelNum = Mathf.Clamp( hit.num1, 1, 2 );
		IsAutoMode = hit.num2 > 0;

		base.Setup(owner, hit, 0);

		statusId = (int)Refer.Status.ShadowCloneFunnelRevise;

		List<AttackTable.HitData> hitDatas = AttackTable.Datas[hit.attackId].hitDatas;

		int position = (int)FunnelType.Max;
		for (int funnelLoop = 0; funnelLoop < funnelNum; funnelLoop++ )
		{
			if (shadowCloneFunnels[funnelLoop] != null)
				continue;

			// Funnel i reads the entry with orderId hit.orderId+1+i. Its value is the speed
			// (default 10), num2/100 the interval (25 gives 0.25, default 0.5), num0 the weapon id
			// and num1 the orderId of the event hit data.
			int targetOrderId = hit.orderId + 1 + funnelLoop;
			AttackTable.HitData funnelInfoHitData  = hitDatas.Find(v => v.orderId == targetOrderId);

			float shootSpeed				= funnelInfoHitData.value <= 0 ? DEFAULT_SHOOT_SPEED : funnelInfoHitData.value;
			float shootInterval				= funnelInfoHitData.num2 <= 0 ? DEFAULT_SHOOT_INTERVAL : funnelInfoHitData.num2 / 100.0f;
			ShadowCloneFunnelRevise shadowCloneFunnel = owner.gameObject.AddComponent< ShadowCloneFunnelRevise >();
			GlobalDataManager.ProjectileWeapon projectileWeapon = Singleton<ProjectileWeaponManager>.I.GetProjectileWeapon(funnelInfoHitData.num0);
			AttackTable.HitData eventHitData = hitDatas.Find(v => v.orderId == funnelInfoHitData.num1);
			Vector3 funnelPosition = GetEffectPosition(funnelLoop);
			// The second argument is always FunnelType.Max (2), whatever funnelNum is.
			shadowCloneFunnel.Setup(funnelLoop, position, owner, funnelEffectId - funnelLoop, funnelPosition, projectileWeapon, eventHitData, shootSpeed, shootInterval, IsAutoMode);
			shadowCloneFunnels[ funnelLoop ] = shadowCloneFunnel;
		}

		// 攻撃できなくする
		EnableOption( false );
	}

	private Vector3 GetEffectPosition(int index)
	{
		Transform effectTransform = null;
		// Only indexes 0 and 1 map to children Effect1 and Effect2; any other index places the
		// funnel at local zero.
		if (index == 0)
		{
			effectTransform = owner.myTransform.FindChild("Effect1");
		}
		else if (index == 1)
		{
			effectTransform = owner.myTransform.FindChild("Effect2");
		}
		if (effectTransform == null)
		{
			return Vector3.zero;
		}

		// 位置だけ放しやすい
		return effectTransform.localPosition;
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();

		// 攻撃できるようにする
		EnableOption( true );
	}
	private void EnableOption( bool enable )
	{
		Player owner = this.owner as Player;
		if( owner != null && owner.OptionNode != null )
		{
			owner.OptionNode.gameObject.SetActive( enable );
		}
	}
} // class CharacterStatusShadowCloneFunnelRevise
