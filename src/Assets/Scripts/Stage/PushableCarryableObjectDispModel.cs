/*
 * A carryable object that is attached to a named transform on the carrying player with
 * configurable offsets, and that scales the player's carrying speed. Setup reads a speed from the
 * attack table and then overrides it from the placement variable string. Pickup parents the object
 * to the named transform and applies the offsets. LateUpdate keeps the scale independent of the
 * parent's local scale, or restores defaults once the object has been detached.
 */
using System;
using System.Linq;
using UnityEngine;

public class PushableCarryableObjectDispModel : PushableCarryableObjectBase
{
	protected float paramSpeedScale = 1f;

	protected Vector3 attach_offset_pos = new Vector3(0f, 0f, 0f);

	protected Vector3 attach_offset_rot = new Vector3(0f, 0f, 0f);

	protected float attach_offset_scale = 1f;

	protected string attach_target_name = "WepPos_R";

	protected Transform attach_parent_last;

	protected Collider colliderMyWeekpoint;

	public override void SetupQuestData(InGameManager.PlacementObject data)
	{
		base.SetupQuestData(data);
		setParam();
	}

	private void setParam()
	{
		InGameManager.PlacementObject placementObject = baseData as InGameManager.PlacementObject;
		if (placementObject == null || placementObject.generateData == null)
		{
			return;
		}
		int num = placementObject.generateData.atkId;
		if (AttackTable.Datas.ContainsKey(num))
		{
			AttackTable.Data data = AttackTable.Datas[num];
			if (data != null && 0 < data.hitDatas.Count)
			{
				// The first hit value is read in hundredths; for example, 80 gives 0.8.
				paramSpeedScale = (float)data.hitDatas[0].value * 0.01f;
			}
		}
		string variable = placementObject.generateData.variable;
		if (string.IsNullOrEmpty(variable))
		{
			return;
		}
		// Example: "jntTrg:Hand|ofsX:250|rotY:90|scl:1500|spd:700" gives target "Hand", x offset
		// 0.25, y rotation 90 degrees, scale 1.5 and speed 0.7. Offsets, scale and speed are in
		// thousandths, and spd replaces the attack table value. Values other than jntTrg must
		// parse as integers, and unknown keys are ignored.
		string[] entries = variable.Split('|');
		foreach (string entry in entries)
		{
			if (!string.IsNullOrEmpty(entry))
			{
				string[] keyValue = entry.Split(':');
				if (keyValue.Count() == 2)
				{
					if (keyValue[0] == "jntTrg")
					{
						attach_target_name = keyValue[1];
						continue;
					}
					int result = 0;
					if (int.TryParse(keyValue[1], out result))
					{
						switch (keyValue[0])
						{
						case "ofsX":
							attach_offset_pos.x = (float)result * 0.001f;
							break;
						case "ofsY":
							attach_offset_pos.y = (float)result * 0.001f;
							break;
						case "ofsZ":
							attach_offset_pos.z = (float)result * 0.001f;
							break;
						case "rotX":
							attach_offset_rot.x = result;
							break;
						case "rotY":
							attach_offset_rot.y = result;
							break;
						case "rotZ":
							attach_offset_rot.z = result;
							break;
						case "scl":
							attach_offset_scale = (float)result * 0.001f;
							break;
						case "spd":
							paramSpeedScale = (float)result * 0.001f;
							break;
						}
					}
				}
			}
		}
	}

	protected override void Start()
	{
		base.Start();
		IsPickUpCheckDirection = false;
		// The cached own collider supplies the weak point position.
		colliderMyWeekpoint = base.GetComponent<Collider>();
	}

	protected override void OnTriggerEnter(Collider collider)
	{
	}

	protected override void OnTriggerStay(Collider collider)
	{
		base.OnTriggerStay(collider);
		// After the base may disable the collider, it is re-enabled whenever it is a trigger.
		if (base.collider.isTrigger)
		{
			base.collider.enabled = true;
		}
	}

	public override void OnPickedUpObject()
	{
		base.OnPickedUpObject();
		MoveTransformPosition = base.transform.position;
		if (CurrentStateId != StateID.Carryed)
		{
			ChangeState(StateID.Carryed);
		}
		SetRendererEnable(true);
		base.collider.enabled = true;
		// With an empty target name, the object is neither attached nor given a speed change. If
		// the named transform is not found, only the speed coefficient is applied.
		if (!string.IsNullOrEmpty(attach_target_name))
		{
			Player player = (Player)Singleton<StageManager>.I.GetStageObject(m_carryPlayerId);
			if (null != player)
			{
				Transform attachTarget = player.SearchTransform(attach_target_name, false);
				if (attachTarget != null)
				{
					// The parent is remembered so LateUpdate can tell when the object has been
					// detached.
					myTransform.parent = (attach_parent_last = attachTarget);
					myTransform.localPosition = attach_offset_pos;
					myTransform.localRotation = Quaternion.Euler(attach_offset_rot);
					myTransform.localScale = defaultScale * attach_offset_scale;
				}
				player.CarryingSpeedCoefficient = paramSpeedScale;
			}
		}
	}

	public override void OnLoseObjectImpl()
	{
		if (CurrentStateId == StateID.Carryed)
		{
			base.OnLoseObjectImpl();
			// Only the yaw is kept, so the dropped object stands level.
			myTransform.localEulerAngles = new Vector3(0f, myTransform.localEulerAngles.y, 0f);
			attach_parent_last = null;
		}
	}

	public override void SetRemovedPosRot(Vector3 in_pos, Quaternion in_rot)
	{
		// The removed position and rotation are applied only while the object is carried.
		if (CurrentStateId == StateID.Carryed)
		{
			base.SetRemovedPosRot(in_pos, in_rot);
		}
	}

	public override Vector3 GetWeakPointPosition(StageObject attacker)
	{
		if (colliderMyWeekpoint != null)
		{
			return colliderMyWeekpoint.bounds.center;
		}
		return base.GetWeakPointPosition(attacker);
	}

	protected override void LateUpdate()
	{
		base.LateUpdate();
		if (!(attach_parent_last != null))
		{
			return;
		}
		// Dividing by the parent's own local scale keeps the result at defaultScale ×
		// attach_offset_scale. For example, a parent scale of 2 gives a local factor of 0.5. While
		// carried, the move position follows the attach point.
		if (myTransform.parent == attach_parent_last)
		{
			Vector3 inverseParentScale = Vector3.one;
			inverseParentScale.x = 1f / attach_parent_last.localScale.x;
			inverseParentScale.y = 1f / attach_parent_last.localScale.y;
			inverseParentScale.z = 1f / attach_parent_last.localScale.z;
			myTransform.localScale = Vector3.Scale(inverseParentScale, defaultScale) * attach_offset_scale;
			if (CurrentStateId == StateID.Carryed)
			{
				MoveTransformPosition = attach_parent_last.position;
			}
		}
		else
		{
			// The object is no longer under the remembered parent, so default scale and level
			// rotation are restored and the reference is cleared.
			myTransform.localScale = defaultScale;
			myTransform.localEulerAngles = new Vector3(0f, myTransform.localEulerAngles.y, 0f);
			attach_parent_last = null;
		}
	}
}
