/*
 * Charges funnels while the player holds a touch and fires them all on release. Setup reads the
 * funnel cap, the skill restriction and the creation sound from digits of num1, and the interval
 * from the next hit data. It sizes the slot array to the cap and hooks the user controller's touch
 * events. Each UpdateTimer frame either adds a funnel per interval or, with no touch, shoots and
 * clears them. Update destroys the status once IsValid fails, and OnDestroy unhooks input and
 * removes effects and funnels.
 */
using UnityEngine;

public class CharacterStatusShadowCloneFunnelCharge : CharacterStatusShadowCloneFunnel
{
	public const int DEFAULT_FUUNEL_MAX = 5;
	private const int DEFAULT_BULLET_SPEED = 500;
	private const int DEFAULT_CREATE_FUNNEL_INTERVAL = 100;

	private int skillId = 0;

	private int funnelMax = 0;
	private float createFunnelInterval;
	private float tapTimer = 0.0f;
	private bool isTapping = false;

	private EffectController	effectController	= null;
	private int					chargeEffectId;
	private EffectController	chargeMaxEffectController	= null;
	private int					chargeMaxEffectId;

	bool	userInputHundling	= false;

	private int currentFunnelNum = 0;

	private bool isOnlyInSkill = true;
	private string createFunnelSE = string.Empty;

	public CharacterStatusShadowCloneFunnelCharge()
	{
	}

	protected override void CreateFunnelList()
	{
		// そのままだと、最大数が分からないので、NULL処理をしない
	}

	public override void Setup( Character owner, AttackTable.HitData hit )
	{
		funnelEffectId = (int)hit.Num0;
		finishEffectId = funnelEffectId + 1;

		effectTime = hit.num2;
		base.Setup(owner, hit, 0);

		statusId = (int)Refer.Status.ShadowCloneFunnelCharge;

		skillId = 0;
		// skillId stays 0 unless the owner is in an action state, and a zero skillId makes IsValid
		// fail on the first Update.
		if(owner.StateContext.CurrentState != null)
		{
			CharacterStateAction	state = owner.StateContext.CurrentState as CharacterStateAction;
			if(state != null)
			{
				skillId = state.SkillId;
			}
		}

		funnelMax = DEFAULT_FUUNEL_MAX;
		// num1 packs settings in decimal digits. For example, 1253 gives a cap of 3 and a nonzero
		// tens digit 5, so isOnlyInSkill is false, and its sound index is 1253/100 = 12. A ones
		// digit of 0 keeps the default cap of 5.
		if(0 < hit.num1)
		{
			funnelMax = GetFunnelMaxFromHitData(hit.num1);
			if(funnelMax <= 0)
			{
				funnelMax = DEFAULT_FUUNEL_MAX;
			}

			isOnlyInSkill = IsOnlyInSkillFromHitData(hit.num1);

			createFunnelSE = GetCreateFunnelSeIdFromHitData(hit.num1);
		}

		// 撃つ間隔
		createFunnelInterval = 1.0f;
		// The next hit data in the same attack sets the interval as num2 divided by 100: num2 150
		// gives 1.5. A missing entry or a non-positive value keeps 1.
		int	index = hit.orderId + 1;
		if(AttackTable.Datas[hit.attackId].hitDatas.Count > index)
		{
			AttackTable.HitData	hitData	= AttackTable.Datas[hit.attackId].hitDatas[index];
			if(0 < hitData.num2)
			{
				createFunnelInterval = hitData.num2/(float)DEFAULT_CREATE_FUNNEL_INTERVAL;
			}
		}

		// 配列
		shadowCloneFunnels = new ShadowCloneFunnel[funnelMax];

		// Effect ids sit around the funnel id: with Num0 100, charge is 99, funnel 100, finish 101
		// and charge-max 102.
		chargeEffectId	= funnelEffectId - 1;
		chargeMaxEffectId	= funnelEffectId + 2;

		tapTimer = 0.0f;
		isTapping = false;

		currentFunnelNum = 0;

		StartUserInput();
	}

	protected override void SetupFunnels()
	{
		// そのままだと、最大数が分からないので、NULL処理をしない
	}

	public override void Attack(int skillId, CharacterStateAction.SKILL_TYPE skillType)
	{
		// 通常攻撃しない
	}

	protected void StartUserInput()
	{
		// The flag keeps the handlers from being added twice. Only a UserController owner gets
		// them, so with any other controller isTapping is never set and no funnel is charged.
		if(userInputHundling)
		{
			return;
		}
		if(owner.controller != null)
		{
			UserController	controller	= owner.controller as UserController;
			if(controller != null)
			{
				controller.OnTouchDownDelegate	+= OnTouchDown;
				controller.OnTouchUpDelegate	+= OnTouchUp;
				controller.OnTouchDelegate	+= OnTouch;

				userInputHundling	= true;
			}
		}
	}

	protected void EndUserInput()
	{
		if(!userInputHundling)
		{
			return;
		}
		if(owner.controller != null)
		{
			UserController	controller	= owner.controller as UserController;
			if(controller != null)
			{
				controller.OnTouchDownDelegate	-= OnTouchDown;
				controller.OnTouchUpDelegate	-= OnTouchUp;
				controller.OnTouchDelegate	-= OnTouch;

				userInputHundling	= false;
			}
		}
	}

	protected void OnTouchDown(Vector2 pos)
	{
		isTapping = true;
		tapTimer = 0.0f;
	}

	protected void OnTouchUp(Vector2 pos)
	{
		isTapping = false;
		tapTimer = 0.0f;

	}

	protected void OnTouch(Vector2 pos)
	{
		// A held touch reported without a prior touch-down still starts charging, and tapTimer
		// keeps its value.
		if(!isTapping)
		{
			isTapping = true;
		}
	}

	protected override void UpdateTimer()
	{
		// The base countdown may finish the effect and request destruction, which Unity carries
		// out after this frame, so the charge logic below still runs once.
		base.UpdateTimer();

		if(isTapping)
		{
			// While the touch is held, the charge effect shows at the next slot, and each time
			// tapTimer reaches the interval one funnel is added and tapTimer restarts at 0.
			CreateChargeEffect();

			tapTimer += Singleton<TimeManager>.I.DeltaTime3D;
			if(createFunnelInterval <= tapTimer)
			{
				tapTimer = 0.0f;
				CreateFunnel();
			}
		}
		else
		{
			// After release this runs every frame, but ShotFunnels returns early while no funnel
			// is charged.
			ShotFunnels();
		}
	}

	protected override void OnEffectFinished()
	{
		ShotFunnels();
		Destroy(this);
	}

	protected override void OnDestroy()
	{
		// The base loop only clears slots 0 and 1, so DestroyFunnel below removes the rest of a
		// larger array.
		base.OnDestroy();

		EndUserInput();

		DestroyChargeEffect();
		DestroyChargeMaxEffect();
		DestroyFunnel();
	}

	// 攻撃中以外でも発動するので、戦闘エリアだけ制限する
	private bool IsValid()
	{
		if(skillId <= 0) { return false; }
		if(isOnlyInSkill)
		{
			// When limited to skills, the status ends as soon as the skill stops, or, if a
			// StageManager exists, when the stage leaves its Playing state.
			if(!owner.IsSkillPlaying) { return false; }

			if(Singleton<StageManager>.IsValid()
				&& (Singleton<StageManager>.I.StateContext.CurrentState.GetID() != (int)StageManager.StateID.Playing)
			){
				return false;
			}
		}

		return true;
	}

	#region Funnel Section
	private void CreateFunnel()
	{

		// Fills only the first empty slot on each call, and with all slots full nothing is added.
		// These funnels get no projectile weapon.
		for (int funnelLoop = 0; funnelLoop < shadowCloneFunnels.Length; funnelLoop++)
		{
			if (shadowCloneFunnels[funnelLoop] != null)
				continue;

			ShadowCloneFunnel shadowCloneFunnel = owner.gameObject.AddComponent< ShadowCloneFunnel >();
			shadowCloneFunnel.Setup(funnelLoop, funnelMax, owner, funnelEffectId, GetEffectPosition(funnelLoop), null, hit);
			shadowCloneFunnels[ funnelLoop ] = shadowCloneFunnel;

			if(!string.IsNullOrEmpty(createFunnelSE))
			{
				Singleton<SoundManager>.I.PlaySplitSE(createFunnelSE);
			}

			// Removing the charge effect lets the next frame recreate it at the following slot's
			// position.
			DestroyChargeEffect();

			currentFunnelNum++;
			if(funnelMax <= currentFunnelNum)
			{
				CreateChargeMaxEffect();
			}

			break;
		}
	}

	private Vector3 GetEffectPosition(int index)
	{
		Transform effectTransform = null;
		// Slot i uses the owner's child named Effect{i+1}, e.g. slot 0 reads Effect1. A missing
		// child places the funnel at local zero.
		string effectName = "Effect" + (index + 1).ToString();
		effectTransform	= owner.myTransform.Find(effectName);
		if (effectTransform == null)
		{
			return Vector3.zero;
		}

		// 位置だけ放しやすい
		return effectTransform.localPosition;
	}

	private bool ShotFunnels()
	{
		DestroyChargeEffect();
		DestroyChargeMaxEffect();

		if(skillId == 0) { return false; }

		if(currentFunnelNum <= 0) { return false; }

		// The hit data entry is picked by funnel count: orderId 0 with 3 funnels reads entry 3.
		// With only 3 entries it falls back to entry 2, and a fallback below 1 cancels the shot
		// and leaves the funnels in place.
		int attackOrder	= hit.orderId + currentFunnelNum;
		if(AttackTable.Datas[hit.attackId].hitDatas.Count <= attackOrder)
		{
			attackOrder	= AttackTable.Datas[hit.attackId].hitDatas.Count - 1;
			if(attackOrder < 1) { return false; }
		}

		// 速度
		float bulletSpeed	= DEFAULT_BULLET_SPEED/(float)DEFAULT_CREATE_FUNNEL_INTERVAL;
		AttackTable.HitData	hitData	= AttackTable.Datas[hit.attackId].hitDatas[attackOrder];
		if(0 < hitData.num1)
		{
			bulletSpeed	= (hitData.num1/(float)DEFAULT_CREATE_FUNNEL_INTERVAL);
		}

		for (int funnelLoop = 0; funnelLoop < shadowCloneFunnels.Length; funnelLoop++)
		{
			if (shadowCloneFunnels[funnelLoop] == null)
				continue;

			// 撃つ前にエフェクト
			Singleton<EffectManager>.I.Create(finishEffectId, shadowCloneFunnels[funnelLoop].effectController.myTransform.position, shadowCloneFunnels[funnelLoop].effectController.myTransform.rotation);

			// Yaw scales with the funnel's local x: x -0.5 gives -15 degrees, and x 0 gives none.
			Vector3	position	= shadowCloneFunnels[funnelLoop].effectController.transform.localPosition;
			position.y	= 0.0f;
			float rotDegY = 0.0f;
			float manualRotaDegY = 30.0f;		// 調整用
			if( ! Mathf.Approximately( position.x, 0 ) ) {
				rotDegY = manualRotaDegY * position.x;
			}
			shadowCloneFunnels[funnelLoop].ShootBullet(skillId, bulletSpeed, hitData.num0, position, rotDegY);

			// Each funnel is removed right after it shoots, and the count is reset so the next
			// charge starts at slot 0.
			Destroy(shadowCloneFunnels[funnelLoop]);
			shadowCloneFunnels[funnelLoop]	= null;
		}
		currentFunnelNum	= 0;

		return true;
	}

	private void DestroyFunnel()
	{
		for (int funnelLoop = 0; funnelLoop < shadowCloneFunnels.Length; funnelLoop++)
		{
			if (shadowCloneFunnels[funnelLoop] == null)
				continue;

			Destroy(shadowCloneFunnels[funnelLoop]);
			shadowCloneFunnels[funnelLoop]	= null;
		}
	}
	#endregion Funnel Section

	#region Effect
	private void CreateChargeEffect()
	{
		if( null != effectController )	{ return; }

		if(funnelMax <= currentFunnelNum)	{ return; }

		effectController	= Singleton<EffectManager>.I.Create( chargeEffectId, owner.transform );
		effectController.isManaged = false;
		effectController.myTransform.parent	= owner.transform;
		effectController.myTransform.localPosition	= GetEffectPosition(currentFunnelNum);
		effectController.myTransform.localRotation	= Quaternion.identity;
	}

	private void DestroyChargeEffect()
	{
		if( null == effectController )	{ return; }

		if(Singleton<EffectManager>.IsValid())
		{
			Singleton<EffectManager>.I.Destroy( effectController );
		}
		else
		{
			Destroy( effectController.gameObject );
		}

		effectController	= null;
	}

	// 撃てる最大数の解析
	// 下1桁を抽出
	private int GetFunnelMaxFromHitData(int num1)
	{
		return num1%10;
	}

	private bool IsOnlyInSkillFromHitData(int num1)
	{
		// A nonzero tens digit lifts the skill-only limit: 1253 gives false, 1203 gives true.
		return 0 < (num1/10)%10 ? false : true;
	}

	public static string GetCreateFunnelSeIdFromHitData(int num1)
	{
		// The hundreds and higher digits select the sound: 1253 gives 12, and values under 100
		// give no sound.
		int	createFunnelInterval = num1/DEFAULT_CREATE_FUNNEL_INTERVAL;
		if(createFunnelInterval <= 0)
		{
			return string.Empty;
		}

		return SoundManager.GetSeName(createFunnelInterval);
	}

	private Vector3 GetChargeMaxEffectPosition()
	{
		Transform effectTransform = null;
		string effectName = "Effect0";
		effectTransform	= owner.myTransform.Find(effectName);
		if (effectTransform == null)
		{
			return Vector3.zero;
		}

		// 位置だけ放しやすい
		return effectTransform.localPosition;
	}

	private void CreateChargeMaxEffect()
	{
		if( null != chargeMaxEffectController )	{ return; }

		if(currentFunnelNum < funnelMax)	{ return; }

		chargeMaxEffectController	= Singleton<EffectManager>.I.Create( chargeMaxEffectId, owner.transform );
		chargeMaxEffectController.isManaged = false;
		chargeMaxEffectController.myTransform.parent	= owner.transform;
		chargeMaxEffectController.myTransform.localPosition	= GetChargeMaxEffectPosition();
		chargeMaxEffectController.myTransform.localRotation	= Quaternion.identity;
	}

	private void DestroyChargeMaxEffect()
	{
		if( null == chargeMaxEffectController )	{ return; }

		if(Singleton<EffectManager>.IsValid())
		{
			Singleton<EffectManager>.I.Destroy( chargeMaxEffectController );
		}
		else
		{
			Destroy( chargeMaxEffectController.gameObject );
		}

		chargeMaxEffectController	= null;
	}
	#endregion Effect

	public override bool IsCancel()
	{
		// キャンセル不可
		return false;
	}

	protected override void Update()
	{
		// Validity is checked before the base update, so an invalid status does not tick its timer
		// or charge in that frame.
		if( ! IsValid() )
		{
			Destroy( this );
			return;
		}

		base.Update();
	}
} // class CharacterStatusShadowCloneFunnelCharge
