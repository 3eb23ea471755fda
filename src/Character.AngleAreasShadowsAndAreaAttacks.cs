/*
 * Turns the character toward its target, builds fan or circle area markers, uses those markers to
 * resolve area attacks, and sets up blob shadows. A single marker is held in effectArea. The
 * object[]-driven CreateAngleArea* commands replace it, and the AttackInsideArea* methods consume
 * it. Each attack adds an AttackCollision to the marker, hurts what lies inside it, then fades it
 * and clears the field, so a marker must be created before each area attack. GetAttackValue
 * combines the base attack with status and per-hit bonuses for those collisions. Status
 * notifications are relayed to the character's statuses.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

// キャラクター情報.
public partial class Character : StageObject
{
	/// <summary>
	/// Eases the transform toward TargetRotate. It faces the flat direction to TargetObject instead
	/// when IsLookTargetMove is set or a status in UpdateRotationStatus allows rotation. A
	/// controller that disables look-target skips both overrides.
	/// </summary>
	protected virtual void UpdateRotation()
	{
		float dt = DeltaTime3D;
		Quaternion target = TargetRotate;
		bool isCheckStatus = true; //ステータス判定を使用するかどうか

		if (controller != null && controller.IsEnableLookTarget() == false)
		{
			isCheckStatus = false;
		}

		if (isCheckStatus == true)
		{
			//ステータス判定
			bool isRotationLinkStatus = false;
			// The first status that allows rotation ends the search, since one is enough.
			for (int i = 0; i < Character.UpdateRotationStatus.Length; i++)
			{
				CharacterStatus charaStatus = GetStatus(Character.UpdateRotationStatus[i]);
				if (charaStatus != null && charaStatus.CanUpdateRotation())
				{
					isRotationLinkStatus = true;
					break;
				}
			}

			// ターゲット追従.
			if (TargetObject != null)
			{
				if (IsLookTargetMove || isRotationLinkStatus)
				{
					Vector3 forward = TargetObject.myTransform.position - myTransform.position;
					// Zeroing y keeps the turn horizontal, so a target above or below does not
					// tilt the character.
					forward.y = 0;
					target = Util.LookRotation(forward);
				}
			}
		}

		// Quaternion.Lerp clamps its factor. With RotateSpeed 10 and dt 0.016, each call covers
		// 16% of the remaining gap, and a factor of 1 or more snaps straight to the target.
		myTransform.rotation = Quaternion.Lerp(myTransform.rotation, target, RotateSpeed * dt);
	}

	//! ターゲットの方に向くかどうかを設定する
	public void SetLookTargetMoveFlag(bool isEnabled)
	{
		IsLookTargetMove = isEnabled;
	}
	//! ターゲットの方に常に向く
	protected virtual void OnLookTargetMoveFlag_ON()
	{
		SetLookTargetMoveFlag(true);
	}
	//! ターゲットの方に常には向かない
	protected virtual void OnLookTargetMoveFlag_OFF()
	{
		SetLookTargetMoveFlag(false);
	}

	// 現在実行しているアクション中であれば、即時終了する処理。
	public virtual void ForceCancelAction()
	{
	}

	/// <summary>
	/// Reads degree, radius and time as floats and color as a Vector3 of RGB, in that order; a
	/// wrong type throws on the cast. Only one effectArea is kept, so an older one is destroyed
	/// first. When an InGameManager exists the area is built with its renderer disabled but is
	/// still returned.
	/// </summary>
	public AngleArea CreateAngleArea(object[] args)
	{
		float degree = (float)args[0];
		float radius = (float)args[1];
		float time = (float)args[2];
		Vector3 color = (Vector3)args[3];

		// 吸出しようにすでに生成されているエフェクトがあるなら消してから生成する
		if (null != effectArea)
		{
			GameObject.Destroy(effectArea.gameObject);
		}

		effectArea = CreateAngleArea(degree, radius, time, new Color(color.x, color.y, color.z, 1f));

		if (Singleton<InGameManager>.IsValid())
		{
			effectArea.renderer.enabled = false;
		}

		return effectArea;
	}

	/// <summary>
	/// Same layout with a fifth entry, an offset local to the character; its y is replaced by a
	/// fixed height when the area is built.
	/// </summary>
	public AngleArea CreateAngleAreaWithOffset(object[] args)
	{
		float degree = (float)args[0];
		float radius = (float)args[1];
		float time = (float)args[2];
		Vector3 color = (Vector3)args[3];
		Vector3 offset = (Vector3)args[4];

		// 吸出しようにすでに生成されているエフェクトがあるなら消してから生成する
		if (null != effectArea)
		{
			GameObject.Destroy(effectArea.gameObject);
		}

		effectArea = CreateAngleAreaWithOffset(degree, radius, time, new Color(color.x, color.y, color.z, 1f), offset);
		
		if (Singleton<InGameManager>.IsValid())
		{
			effectArea.renderer.enabled = false;
		}

		return effectArea;
	}
	
	/// <summary>
	/// args[4] names an external transform. The area is attached to it at zero offset, and the
	/// transform is moved to the target's ground position, or the character's own when there is no
	/// target. That transform sits under EffectManager, so the area stays put instead of following
	/// the character.
	/// </summary>
	public void CreateAngleAreaToTarget(object[] args)
	{
		float degree = (float)args[0];
		float radius = (float)args[1];
		float time = (float)args[2];
		Vector3 color = (Vector3)args[3];
		string transformName = (string)args[4];

		// 吸出しようにすでに生成されているエフェクトがあるなら消してから生成する
		if (null != effectArea)
		{
			GameObject.Destroy(effectArea.gameObject);
		}

		Transform parent = CreateExternalTransform(transformName);

		effectArea = CreateAngleAreaWithOffset(parent, degree, radius, time, new Color(color.x, color.y, color.z, 1f), new Vector3(0,0,0));

		Vector3 pos = (targetObject != null) ? targetObject.myTransform.position : myTransform.position;
		pos.y = 0f;
		parent.position = pos;

		if (Singleton<InGameManager>.IsValid())
		{
			effectArea.renderer.enabled = false;
		}
	}
	
	/// <summary>
	/// Places a named external transform at the character's ground position and optionally copies
	/// its rotation, giving effects a fixed anchor.
	/// </summary>
	public void CreateEffectParentObject(object[] args)
	{
		string transformName = (string)args[0];
		bool isSetRotation = (bool)args[1];
		Transform parent = CreateExternalTransform(transformName);

		Vector3 pos = myTransform.position;
		pos.y = 0f;
		parent.position = pos;

		if ( isSetRotation )
		{
			parent.rotation = myTransform.rotation;
		}
	}

	/// <summary>
	/// Returns the transform cached under name, creating it only once. The first SetParent with
	/// worldPositionStays false zeroes its local pose under the character. The second moves it
	/// under EffectManager with those zero local values, so a new one starts at EffectManager's
	/// origin until the caller positions it. A reused name returns the same object, which later
	/// callers move.
	/// </summary>
	private Transform CreateExternalTransform(string name)
	{
		Transform parent;

		if (externalTransforms.ContainsKey(name))
		{
			parent = externalTransforms[name];
		}
		else
		{
			GameObject newParent = new GameObject();
			newParent.transform.SetParent(myTransform, false);
			newParent.name = name;
			parent = newParent.transform;

			parent.SetParent(Singleton<EffectManager>.I.transform, false);

			externalTransforms.Add(name, parent);
		}

		return parent;
	}
	
	/// <summary>
	/// Subclasses return true to make CreateAngleArea use the scalable prefab.
	/// </summary>
	protected virtual bool IsNewAngleArea()
	{
		return false;
	}
	
	public virtual AngleArea CreateAngleArea()
	{
		if(IsNewAngleArea())
		{
			return ((GameObject)GameObject.Instantiate(Resources.Load("Common/Prefabs/ScalableRotateAngleArea"))).GetComponent<ScalableRotateAngleArea>();
		}
		else
		{
			return ((GameObject)GameObject.Instantiate(Resources.Load("Common/Prefabs/AngleArea"))).GetComponent<AngleArea>();
		}
	}

	public AngleArea CreateAngleArea(float degree, float radius, float time, Color color)
	{
		return CreateAngleAreaWithOffset(degree, radius, time, color, Vector3.zero);
	}

	public AngleArea CreateAngleAreaWithOffset(float degree, float radius, float time, Color color, Vector3 offset)
	{
		return CreateAngleAreaWithOffset(myTransform, degree, radius, time, color, offset);
	}

	/// <summary>
	/// Every create path ends here. The area is lifted to y 0.05 regardless of offset.y and given
	/// identity rotation. There are three cases. When time is 0 or less, the final shape shows at
	/// once. A partial fan (degree &lt; 360) shows at full size with endValue = degree. A full
	/// circle with time &gt; 0 starts at radius 0 with endValue holding the final radius, and
	/// iTween drives OnUpdateCreateRadius on the area from 0 to 1 over time with easeOutQuad.
	/// </summary>
	public AngleArea CreateAngleAreaWithOffset(Transform parent, float degree, float radius, float time, Color color, Vector3 offset)
	{
		AngleArea target = CreateAngleArea();
		target.owner = this;
		target.color = color;
		target.renderer.enabled = true;
		target.transform.parent = parent;
		offset.y = 0.05f;
		target.transform.localPosition = offset;
		target.transform.localRotation = Quaternion.identity;

		if (time <= 0f)
		{
			target.radius = radius;
			target.degree = degree;
		}
		else if (degree < 360)
		{
			target.radius = radius;
			target.degree = degree;
			target.endValue = degree;
		}
		else
		{
			target.radius = 0;
			target.degree = 360;
			target.endValue = radius;

			iTween.ValueTo(target.gameObject, iTween.Hash(
					"from", 0f,
					"to", 1f,
					"time", time,
					"easetype", iTween.EaseType.easeOutQuad,
					"onupdate", "OnUpdateCreateRadius"
				));
		}

		// Scale follows the radius set above, so a growing circle starts at scale zero. The
		// shader's _Angle receives the fan width.
		target.transform.localScale = Vector3.one * target.radius;
		target.renderer.material.color = color;
		target.renderer.material.SetFloat("_Angle", target.degree);

		return target;
	}

	/// <summary>
	/// A null target does nothing, and time of 0 or less destroys at once. Otherwise iTween calls
	/// OnUpdateErase on each update and OnCompleteErase at the end, both on the area's object.
	/// </summary>
	protected void EraseAngleArea(AngleArea target, float time)
	{
		if (null == target)
		{
			return;
		}

		if (time <= 0f)
		{
			GameObject.Destroy(target.gameObject);
		}
		else
		{
			iTween.ValueTo(target.gameObject, iTween.Hash(
					"from", 0f,
					"to", 1f,
					"time", time,
					"onupdate", "OnUpdateErase",
					"oncomplete", "OnCompleteErase"
				));
		}
	}

	/// <summary>
	/// The args layout is degree, radius, time, color, offset, transformName, ignoreRadius, height,
	/// offsetDegree. A null or empty transformName attaches the area to the character; a named one
	/// attaches it to that external transform, placed at the target's or the character's own ground
	/// position.
	/// </summary>
	public void CreateAngleAreaWithIgnoreOffset(object[] args)
	{
		float degree = (float)args[0];
		float radius = (float)args[1];
		float time = (float)args[2];
		Vector3 color = (Vector3)args[3];
		Vector3 offset = (Vector3)args[4];
		string transformName = (string)args[5];
		float ignoreRadius = (float)args[6];
		float height = (float)args[7];
		float offsetDegree = (float)args[8];
		

		// 吸出しようにすでに生成されているエフェクトがあるなら消してから生成する
		if (null != effectArea)
		{
			GameObject.Destroy(effectArea.gameObject);
		}

		AngleArea area = null;
		if (string.IsNullOrEmpty(transformName))
		{
			area = CreateAngleAreaWithOffset(degree, radius, time, new Color(color.x, color.y, color.z, 1f), offset);
		}
		else
		{
			Transform parent = CreateExternalTransform(transformName);

			Vector3 pos = (targetObject != null) ? targetObject.myTransform.position : myTransform.position;
			pos.y = 0f;
			parent.position = pos;

			area = CreateAngleAreaWithOffset(parent, degree, radius, time, new Color(color.x, color.y, color.z, 1f), offset);
		}

		if (area == null)
		{
			return;
		}

		// These shape values are assigned after the area is built, so CreateAngleAreaWithOffset
		// never sees them.
		area.ignoreRadius = ignoreRadius;
		area.height = height;
		area.offsetDegree = offsetDegree;

		effectArea = area;

		if (Singleton<InGameManager>.IsValid())
		{
			effectArea.renderer.enabled = false;
		}
	}

	public virtual void SetupSensorArea()
	{
	}

	/// <summary>
	/// The sensor is created once with time 0 and reused. Each call reapplies its size, re-parents
	/// it at the character's origin, hides its renderer and sets its alpha to 0.25.
	/// </summary>
	protected void SetupSensorArea(Color color, float degree, float radius)
	{
		if (SensorArea == null)
		{
			SensorArea = CreateAngleArea(degree, radius, 0, color);
		}

		if (SensorArea != null)
		{
			SensorArea.gameObject.SetActive(true);
			SensorArea.renderer.enabled = false;
			SensorArea.degree = degree;
			SensorArea.radius = radius;
			SensorArea.transform.parent = myTransform;
			SensorArea.transform.localPosition = Vector3.zero;
			SensorArea.renderer.material.color = new Color(color.r, color.g, color.b, 0.25f);
		}
	}

	public virtual void CleanupSensorArea()
	{
		if (SensorArea != null)
		{
			SensorArea.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// ShadowRoot is created once, but each call adds a new shadow for every object in shadows, so
	/// repeated calls stack extra shadows instead of replacing them.
	/// </summary>
	public override GameObject SetupShadow(float radius, bool isLocal = false, bool isHeight = false)
	{
		if (ShadowRoot == null)
		{
			ShadowRoot = new GameObject("ShadowRoot");
			ShadowRoot.transform.parent = myTransform;
			ShadowRoot.transform.localScale = Vector3.one;
			ShadowRoot.transform.localRotation = Quaternion.identity;
			ShadowRoot.transform.localPosition = Vector3.zero;
			ShadowRoot.layer = this.gameObject.layer;
		}

		foreach (GameObject go in shadows)
		{
			SetupShadow(ShadowRoot, go, radius, isLocal, isHeight);
		}

		return ShadowRoot;
	}

	//! サブシャドウの作成.
	public GameObject SetupShadowSub(float radius)
	{
		if (ShadowRootSub == null)
		{
			ShadowRootSub = new GameObject("ShadowRootSub");
			ShadowRootSub.transform.parent = myTransform;
			ShadowRootSub.transform.localScale = Vector3.one;
			ShadowRootSub.transform.localRotation = Quaternion.identity;
			ShadowRootSub.transform.localPosition = Vector3.zero;
			ShadowRootSub.layer = this.gameObject.layer;
		}
		
		foreach (GameObject go in shadowsSub)
		{
			SetupShadow(ShadowRootSub, go, radius, false, false);
		}
		
		return ShadowRootSub;
	}

	/// <summary>
	/// The new Shadow follows go. Its scale is the diameter, so radius 0.5 gives scale 1. BaseY
	/// records go's world height at this moment, and LocalRoot is pGo only when isLocal is set.
	/// </summary>
	public GameObject SetupShadow(GameObject pGo, GameObject go, float radius, bool isLocal = false, bool isHeight = false)
	{
		GameObject Shadow = (GameObject)GameObject.Instantiate(Resources.Load("Common/Prefabs/Shadow"));
		Shadow.transform.parent = pGo.transform;
		CircleShadow script = Shadow.GetComponent<CircleShadow>();
		script.Parent = go.transform;
		script.IsHeight = isHeight;
		script.BaseY = go.transform.position.y;
		script.IsLocal = isLocal;
		script.LocalRoot = isLocal ? pGo.transform : null;
		Shadow.transform.localScale = Vector3.one * radius * 2f;
		Shadow.layer = this.gameObject.layer;
		
		return Shadow;
	}

	/// <summary>
	/// Only shadows under ShadowRoot change; those under ShadowRootSub are left alone.
	/// </summary>
	public void SetupShadowHeight(bool isHeight)
	{
		if (ShadowRoot != null)
		{
			CircleShadow[] scripts = ShadowRoot.GetComponentsInChildren<CircleShadow>();

			foreach(CircleShadow script in scripts)
			{
				script.IsHeight = isHeight;
			}
		}
	}

	/// <summary>
	/// Collects the descendants of parent whose names appear in targets. GetComponentsInChildren
	/// already returns the descendants, and each of them is searched again recursively, so objects
	/// are met more than once. The Contains check keeps duplicates out, and list must not be null.
	/// </summary>
	protected void SearchShadows(string[] targets, Transform parent, ref List<GameObject> list)
	{
		Transform[] transforms = parent.GetComponentsInChildren<Transform>();

		foreach (Transform t in transforms)
		{
			if (t == parent)
			{
				continue;
			}

			if (Array.IndexOf(targets, t.name) != -1)
			{
				if (list.Contains(t.gameObject))
				{
					continue;
				}

				list.Add(t.gameObject);
			}

			SearchShadows(targets, t, ref list);
		}
	}

	public virtual void SetupWeapon(int id, int appearanceId = -1)
	{
	}
	// ステート系
	public virtual void OnStartWarpEffect()
	{
		// Warp, cannon-move, predation and stage-change notifications are passed to the
		// character's statuses through ForEachStatus.
		ForEachStatus((CharacterStatus s) => { s.OnStartWarpEffect(); });
	}

	public virtual void OnCompleteWarpEffect()
	{
		ForEachStatus((CharacterStatus s) => { s.OnCompleteWarpEffect(); });
	}

	public void OnStartMoveWarp()
	{
		ForEachStatus((CharacterStatus s) => { s.OnStartCannonWarp(); });
	}

	public void OnCompleteMoveWarp()
	{
		ForEachStatus((CharacterStatus s) => { s.OnCompleteCannonWarp(); });
	}

	public void OnStartPredation()
	{
		ForEachStatus((CharacterStatus s) => { s.OnStartPredation(); });
	}

	public void OnEndPredation()
	{
		ForEachStatus((CharacterStatus s) => { s.OnEndPredation(); });
	}

	public void OnStartStageChange()
	{
		ForEachStatus((CharacterStatus s) => { s.OnStartStageChange(); });
	}

	public void OnEndStageChange()
	{
		ForEachStatus((CharacterStatus s) => { s.OnEndStageChange(); });
	}

	/// <summary>
	/// Starts from AttackValue and adds the AtkUpTimes bonus, then one term chosen by hit.effect.
	/// DefPlusAtk adds defence scaled by 1 + num1/100, capped at num0 when num0 &gt; 0. With
	/// defence 200, num1 50 and num0 250, the 300 computed is capped to 250. JobNumPlusAtk applies
	/// to players only and adds num1 times the party job count, under the same cap.
	/// </summary>
	public virtual int GetAttackValue(AttackTable.HitData hit)
	{
		int returnValue = AttackValue;

		returnValue += GetAttackValueAtkUpTimes(hit);

		// ENDSYS_ATK_BASED
		if (hit.effect == (int)Refer.Status.DefPlusAtk)
		{
			float rate = 1f;

			if (0 < hit.num1)
			{
				rate += hit.num1/100f;
			}

			int extraAtk = Util.Ftoi((defence.DefenseValue) * rate);

			if (0 < hit.num0)
			{
				//上限が定義されている場合、上限を超えているかを判定
				if (hit.num0 < extraAtk)
				{
					extraAtk = hit.num0;
				}
			}

			returnValue += extraAtk;
		}

		// ジョブ数依存追加大ダメージ(敵)
		if (hit.effect == (int)Refer.Status.JobNumPlusAtk)
		{
			Player player = this as Player;
			if(player != null)
			{
				// num2 packs two flags. A ones digit of 1 sets isLastOrigin, and isFriend is set
				// only for values 10 to 19. So 11 sets both, 10 sets only isFriend, and 21 sets
				// only isLastOrigin.
				bool isLastOrigin = hit.num2 % 10 == 1;
				bool isFriend = (hit.num2/10) == 1;

				int jobExtraAtk = (hit.num1 * InGameSkillUtillty.GetPartyJobNum(player, isLastOrigin, isFriend));

				if ( 0 < hit.num0 )
				{
					//上限が定義されている場合、上限を超えているかを判定
					if ( hit.num0 < jobExtraAtk )
					{
						jobExtraAtk = hit.num0;
					}
				}

				returnValue += jobExtraAtk;
			}
		}
		
		return returnValue;
	}
	
    /// <summary>
    /// 味方補助アクションかどうか.
    /// </summary>
    protected bool IsSupportAttackCollision(AttackTable.HitData hit)
	{
	    // True when the hit heals, reinforces, recovers status or restores SP.
	    if (IsHealAttackCollision(hit.effect)
	        || IsReinforcementAttackCollision(hit.effect, hit.value)
	        || IsStatusRecoveryAttackCollision(hit.effect)
	        || IsSpHealAttackCollision(hit.effect))
	    {
	        return true;
	    }

		return false;
	}

	/// <summary>
	/// 複合効果アクションによる味方補助アクションかどうか.
	/// </summary>
	protected bool IsSupportAttackCollisionInMultiStatus(AttackTable.HitData hit)
	{
		// A multi-status hit counts as support only when the num0 hits following it in the same
		// skill are all support hits.
		if (IsMultiStatusAffectAttackCollision(hit.effect) == false)
		{
			return false;
		}

		// 同じDynamicSkill内の効果１つずつが
		// 味方補助行動になっているかどうかを確認する.
		int tableId = hit.attackId;
		// The range runs from orderId+1 up to, but not including, that value plus num0; orderId 2
		// with num0 3 checks entries 3, 4 and 5. Reaching the list end or a null entry stops the
		// scan without failing, so checking no entries yields true.
		int startOrderId = hit.orderId + 1;
		int lastOrderId = startOrderId + hit.num0;
		
		AttackTable.Data skillData = AttackTable.Datas[tableId];
		if (skillData == null)
		{
			return false;
		}
		
		// アクティブスキル上に配置された効果をすべてチェックする.
		for (int orderId = startOrderId; orderId < lastOrderId; orderId++)
		{
			// アクティブスキルの範囲外の効果.
			if ((orderId >= skillData.hitDatas.Count) || (skillData.hitDatas[orderId] == null))
			{
				break;
			}
			
			if (IsSupportAttackCollision(skillData.hitDatas[orderId]) == false)
			{
				return false;
			}
		}

		return true;
	}

	/// <summary>
	/// A hit targets enemies unless it is null, a support hit, a multi-status bundle of support
	/// hits, or ForceTarget.
	/// </summary>
	protected bool IsAttackEnemyHitData(AttackTable.HitData hit)
	{
		if (hit == null)
		{
			return false;
		}

		if (IsSupportAttackCollision(hit))
		{
			return false;
		}

		if (IsSupportAttackCollisionInMultiStatus(hit))
		{
			return false;
		}
		
		// ロック率アップ効果1桁目は、かばう効果
		if (hit.effect == (int)Refer.Status.ForceTarget)
		{
			return false;
		}
		
		return true;
	}

	/// <summary>
	/// The bonus applies only to enemy-directed hits. It also needs a negative category, no action
	/// skill running, or a running skill in that category. Each applied bonus calls
	/// status.OnAttack, so every qualifying GetAttackValue call notifies the status.
	/// </summary>
	private int GetAttackValueAtkUpTimes(AttackTable.HitData hit)
	{
		if (IsAttackEnemyHitData(hit) == false)
		{
			return 0;
		}
		
		int additionalValue = 0;
		CharacterStatusAtkUpTimes status = GetStatus(Refer.Status.AtkUpTimes) as CharacterStatusAtkUpTimes;
		if (status != null)
		{
			int categoty = status.GetCategoty();
			bool isNotSkill = (IsDuringActionSkill() == false);
			bool isSkillCategory = IsDuringActionSkillCategory(categoty);
			
			if ((categoty < 0) || isNotSkill || isSkillCategory)
			{
				additionalValue = GetStatusUpValue(baseAttackValue, Refer.Status.AtkUpTimes);
				status.OnAttack();
			}
		}
		
		return additionalValue;
	}

	/// <summary>
	/// Returns 0 for non-enemy hits or outside an action skill; otherwise the status rate plus
	/// BuffBoostRate.
	/// </summary>
	public virtual float GetSkillAtkUpTimesRate(AttackTable.HitData hit)
	{
		if (IsAttackEnemyHitData(hit) == false)
		{
			return 0.0f;
		}
		
		float rate = 0.0f;
		CharacterStatusSkillAtkUpTimes status = GetStatus(Refer.Status.SkillAtkUpTimes) as CharacterStatusSkillAtkUpTimes;
		if ((status != null) && IsDuringActionSkill())
		{
		    rate = status.GetRate() + this.BuffBoostRate;
		}

		return rate;
	}

	public virtual int GetGuardValue(Refer.WeaponAttribute weaponAttribute)
	{
		return 0;
	}

	/// <summary>
	/// DamageType用：攻撃範囲内にいる味方にランダムに攻撃
	/// </summary>
	private void AttackInsideArea(string orderNos)
	{
		// Picks one comma-separated entry at random. Random.Range's integer maximum is exclusive,
		// so any entry can be chosen, and an entry that fails to parse becomes 0.
		string[] noes = orderNos.Split(',');
		int rand = UnityEngine.Random.Range(0, noes.Length);
		int orderNo = 0;
		int.TryParse(noes[rand], out orderNo);

		AttackInsideArea(orderNo);
	}

	public void AttackInsideArea(int attackId)
	{
		AttackInsideArea_Impl(attackId, false);
	}

	/// <summary>
	/// args are attackId and a comma list of races parsed with int.Parse, which throws on
	/// non-numbers. Only characters sharing at least one race are hit.
	/// </summary>
	public void AttackInsideAreaOnlyRaceType(object[] args)
	{
		int attackId = (int)args[0];
		string raceTypes = (string)args[1];

		string[] raceArray = raceTypes.Split(',');
		int[] raceTypeArray = raceArray.Select(r => int.Parse(r)).ToArray();

		AttackInsideArea_Impl(attackId, false, raceTypeArray);
	}

	public void AttackInsideAreaWithPlacement(int attackId)
	{
		AttackInsideArea_Impl(attackId, true);
	}

	public void AttackInsideAreaLimitCount(object[] args)
	{
		int attackId = (int)args[0];
		int limitCount = (int)args[1];

		AttackInsideArea_Impl(attackId, false, null, null, limitCount);
	}

	/// <summary>
	/// args are attackId, conditionType, conditionValue, compareType, advancedLv and isNewKind.
	/// With isNewKind the condition is tested on this character now, and a failure skips the attack
	/// and leaves effectArea in place. Otherwise the condition is handed to the collision.
	/// </summary>
	public void AttackInsideAreaWithSetCondition(object[] args)
	{
		int attackId = (int)args[0];
		AttackCollision.ConditionParam conditionParam = new AttackCollision.ConditionParam();
		conditionParam.conditionType = (int)args[1];
		conditionParam.conditionValue = (float)args[2];
		conditionParam.compareType = (int)args[3];
		conditionParam.advancedLv = (int)args[4];
		bool isNewKind = (bool)args[5];

		if (isNewKind && !conditionParam.IsEnableCondition(this))
		{
			return;
		}

		AttackInsideArea_Impl(attackId, false, null, conditionParam);
	}

	/// <summary>
	/// Consumes effectArea. It adds an AttackCollision filled from currentAttack.hitDatas[attackId]
	/// and GetAttackValue, gathers the characters inside, filters them, and hurts them and their
	/// extra weak points. Afterwards it fades the area over 0.5 s and clears effectArea. Without a
	/// current attack the area is still erased.
	/// </summary>
	public void AttackInsideArea_Impl(int attackId, bool hasIncludePlacementObject, int[] targetRaces = null, AttackCollision.ConditionParam conditionParam = null, int limitCount = 0)
	{
		bool includePlacementObject = hasIncludePlacementObject;

		if (effectArea == null)
		{
			return;
		}
		
		if (currentAttack != null)
		{
			AttackCollision collision = effectArea.gameObject.AddComponent<AttackCollision>();
			collision.SetupAttacker(this);

			// An out-of-range or null entry returns here, before the erase at the end.
			if (currentAttack.hitDatas.Count > attackId && currentAttack.hitDatas[attackId] != null)
			{
				collision.hit = currentAttack.hitDatas[attackId];
			}
			else
			{
				return;
			}

			int attackValue = GetAttackValue(collision.hit);
			collision.SetCollisionData(1f, attackValue, Hit);
			collision.conditionParam = conditionParam;

			if (StateContext.CurrentState != null)
			{
				CharacterStateAction actionState = StateContext.CurrentState as CharacterStateAction;
				if (actionState != null)
				{
					collision.skillId = actionState.SkillId;
				}
			}

			// A forced skill id, when not -1, overrides the id taken from the action state.
			if (this.ForceExecActionSkillId > -1)
			{
				collision.skillId = this.ForceExecActionSkillId;
			}

			// Target values 3 and 4 pass the area's FilterOwner to the inside test; other values
			// pass no filter.
			bool isAll = collision.hit.target == 4 || collision.hit.target == 3;

			cacheCharaList.Clear();
			if (!isAll)
			{
				effectArea.GetCharactersInside(ref cacheCharaList, null);
			}
			else
			{
				effectArea.GetCharactersInside(ref cacheCharaList, effectArea.FilterOwner);
			}

			if (targetRaces != null)
			{
				cacheCharaList = cacheCharaList.Where( c => c.Races.Any( r => targetRaces.Any( tr => r == tr ) ) ).ToList();
			}

			// Applies only when more characters than limitCount are inside. They are ordered by
			// squared distance to the area's centre, those without a valid attack relationship are
			// dropped, and the nearest limitCount remain. With limit 2 and squared distances 9, 1
			// and 4, where the one at 1 is invalid, the ones at 4 and 9 are kept.
			if ( limitCount > 0 && cacheCharaList.Count > limitCount )
			{
				Func<Character, float> calcDistance = new Func<Character, float> ((Character chara) => (chara.myTransform.position - effectArea.transform.position).sqrMagnitude);

				cacheCharaList = cacheCharaList.Select( c => new {distance = calcDistance( c ) , value = c} ).OrderBy( cv => cv.distance ).Select( cv => cv.value ).Where( cv => cv.IsValidAttackRelationship( collision ) ).Take( limitCount ).ToList();
			}

			cachePlacementObjectList.Clear();
			// These two effects gather placement objects whatever the caller requested.
			if (collision.hit.effect == (int)Refer.Status.Divergence ||
			    collision.hit.effect == (int)Refer.Status.SimultaneousAtkDamage)
			{
				includePlacementObject = true;
			}
			if(includePlacementObject)
			{
				effectArea.GetPlacementObjectsInside(ref cachePlacementObjectList);
			}

			// Both counters start at 1 and are replaced by the count of qualifying targets, which
			// may be 0. Divergence also counts placement objects when no character is inside;
			// SimultaneousAtkDamage needs at least one character.
			collision.SetDivergenceNumber(1);
			if ( collision.hit.effect == (int)Refer.Status.Divergence )
			{
				if ( 0 < cacheCharaList.Count || 0 < cachePlacementObjectList.Count )
				{
					int divergence = CountTargetInAngleArea( cacheCharaList, cachePlacementObjectList, collision );
					collision.SetDivergenceNumber( divergence );
				}
			}

			collision.SetSimultaneousAtkNumber(1);
			if (collision.hit.effect == (int)Refer.Status.SimultaneousAtkDamage)
			{
				if (0 < cacheCharaList.Count)
				{
					int divergence = CountTargetInAngleArea(cacheCharaList, cachePlacementObjectList, collision);
					collision.SetSimultaneousAtkNumber(divergence);
				}
			}

			for (int i = 0; i < cacheCharaList.Count; i++)
			{
				// Each character is hurt at its main weak point and again at every extra weak
				// point inside the area, so one collision can land several times on the same
				// character.
				cacheCharaList[i].BeHurt(cacheCharaList[i].GetWeakPointTransform().gameObject, collision);

				List<ExtWeakPointInfo> infos = cacheCharaList[i].GetExtWeakPointsTransform(this);
				if (null != infos)
				{
					foreach (ExtWeakPointInfo info in infos)
					{
						if (effectArea.IsInside(info))
						{
							cacheCharaList[i].BeHurt(info.transform.gameObject, collision);
						}
					}
				}
			}

			if ( includePlacementObject )
			{
				foreach ( var p in cachePlacementObjectList )
				{
					if ( null != p )
					{
						p.BeHurt( collision );
					}
				}
			}
		}

		EraseAngleArea(effectArea, 0.5f);
		effectArea = null;
	}

	protected void AttackInsideArea(int attackId, int skillId)
	{
		AttackInsideArea(attackId, skillId, false);
	}

	/// <summary>
	/// A lighter variant where skill id and forcedCutSpAdd come from the arguments. Race, limit,
	/// condition, placement and divergence handling are absent.
	/// </summary>
	public void AttackInsideArea(int attackId, int skillId, bool forcedCutSpAdd)
	{
		if (effectArea == null)
		{
			return;
		}
		
		if (currentAttack != null)
		{
			AttackCollision collision = effectArea.gameObject.AddComponent<AttackCollision>();
			collision.SetupAttacker(this);

			if (currentAttack.hitDatas.Count > attackId && currentAttack.hitDatas[attackId] != null)
			{
				collision.hit = currentAttack.hitDatas[attackId];
			}
			else
			{
				return;
			}

			collision.skillId = skillId;
			collision.isForcedCutSpAdd = forcedCutSpAdd;

			bool isAll = collision.hit.target == 4 || collision.hit.target == 3;

			cacheCharaList.Clear();
			if (!isAll)
			{
				effectArea.GetCharactersInside(ref cacheCharaList, null);
			}
			else
			{
				effectArea.GetCharactersInside(ref cacheCharaList, effectArea.FilterOwner);
			}

			for (int i = 0; i < cacheCharaList.Count; ++i)
			{
				cacheCharaList[i].BeHurt(cacheCharaList[i].GetWeakPointTransform().gameObject, collision);

				List<ExtWeakPointInfo> infos = cacheCharaList[i].GetExtWeakPointsTransform(this);
				if (null != infos)
				{
					foreach (ExtWeakPointInfo info in infos)
					{
						if (effectArea.IsInside(info))
						{
							cacheCharaList[i].BeHurt(info.transform.gameObject, collision);
						}
					}
				}
			}
		}

		EraseAngleArea(effectArea, 0.5f);
		effectArea = null;
	}

	/// <summary>
	/// Characters count when non-null, alive, in a valid attack relationship, off the
	/// CharacterIgnore layer, above 0 Hp and not non-targets. Placement objects count only when
	/// breakable, alive, valid and with MaxHp above 1.
	/// </summary>
	protected int CountTargetInAngleArea( List<Character> charaList, List<PlacementObject> poList, AttackCollision ac )
	{
		int ret = 0;

		foreach ( var c in charaList )
		{
			if ( null != c && !c.IsDead() && c.IsValidAttackRelationship(ac) && c.gameObject.layer != LayerMask.NameToLayer( "CharacterIgnore" ) && 0 < c.Hp && !c.IsNonTarget )
			{
				ret++;
			}
		}

		foreach ( var o in poList )
		{
			if ( null != o && !o.IsDead() && 1 < o.MaxHp && o is BreakableObjectBase && o.IsValidAttackRelationship(ac) )
			{
				ret++;
			}
		}

		return ret;
	}

	/// <summary>
	/// Without a target, returns the stored TargetPosition; with one, returns the target's weak
	/// point at the character's own height.
	/// </summary>
	public virtual Vector3 GetTargetPosition()
	{
		if (TargetObject == null)
		{
			return TargetPosition;
		}
		Vector3 position = TargetObject.GetWeakPointTransform().position;
		position.y = myTransform.position.y;
		
		return position;
	}

	public virtual StageObject GetHandlingTargetObject()
	{
		return OwnerHandlingTargetObject;
	}
}
