using UnityEngine;
using System;
using System.Linq;

public class AttachObject : PlacementObject
{
	private const int PCT_INT_DETACH = -10;

	protected Vector3 first_pos = new Vector3(0.0f, 0.0f, 0.0f);
	protected Quaternion first_rot = Quaternion.identity;
	protected Vector3 attach_offset_pos = new Vector3(0.0f, 0.0f, 0.0f);
	protected Vector3 attach_offset_rot = new Vector3(0.0f, 0.0f, 0.0f);
	protected float attach_offset_scale = 1.0F;

	protected string attach_target_name = "Head";	// オブジェクトの位置を決定するジョイント名
	protected Player attach_target_player = null;	// 追従しているプレイヤー
	protected Transform attach_target_joint = null; // 追従のターゲットにしているトランスフォーム
	protected Vector3 attach_target_chara_last_position = new Vector3(0, 0, 0);

	protected float dettach_target_timer = 0.0f;
	protected Vector3 dettach_target_position = new Vector3(0.0f, 0.0f, 0.0f);
	
	protected string offset_joint_name = "model";
	protected Transform offset_joint = null; // オフセットの基点にしているジョイント

	protected override void Awake()
	{
		base.Awake();
		updateCoopMode();
	}
	public override void SetupQuestData(InGameManager.PlacementObject data)
	{
		base.SetupQuestData(data);
		setParam();
	}
	void setParam()
	{
		InGameManager.PlacementObject placementObject = baseData as InGameManager.PlacementObject;
		if (placementObject == null) return;
		if (placementObject.generateData == null) return;

		string variable = placementObject.generateData.variable;
		if (string.IsNullOrEmpty(variable)) return;

		string[] vars = variable.Split('|');
		foreach (var item in vars)
		{
			if (string.IsNullOrEmpty(item)) continue;
			string[] param = item.Split(':');
			if (param.Count() == 2)
			{
				int valueInt = 0;
				string key = param[0];

				switch ( key )
				{
				case "jntTrg":
					attach_target_name = param[1];
					break;
				case "jntOfs":
					offset_joint_name = param[1];
					break;
				default:
					{
						if (int.TryParse(param[ 1 ], out valueInt))
						{
							switch (key)
							{
							case "ofsX": attach_offset_pos.x = (valueInt * 0.001f); break;
							case "ofsY": attach_offset_pos.y = (valueInt * 0.001f); break;
							case "ofsZ": attach_offset_pos.z = (valueInt * 0.001f); break;
							case "rotX": attach_offset_rot.x = (valueInt); break;
							case "rotY": attach_offset_rot.y = (valueInt); break;
							case "rotZ": attach_offset_rot.z = (valueInt); break;
							case "scl": attach_offset_scale = (valueInt * 0.001f); break;
							}
						}
					}
					break;
				}
			}
		}
	}
	protected override void Start()
    {
        base.Start();
		first_pos = transform.localPosition;
		first_rot = transform.localRotation;

		if (!string.IsNullOrEmpty(offset_joint_name)) offset_joint = SearchTransform(offset_joint_name);
	}

	protected override void LateUpdate()
	{
		base.LateUpdate();

		updateCoopMode();

		updateAttach();

		if (dettach_target_timer > 0)
		{
			dettach_target_timer -= Singleton<TimeManager>.I.DeltaTime3D;
			dettach_target_position.y = transform.position.y;
			transform.position = Vector3.Lerp(transform.position, dettach_target_position, 5.0F * Singleton<TimeManager>.I.DeltaTime3D);
		}
	}

	protected override void OnFallDown()
	{
		transform.position = first_pos;
		transform.rotation = first_rot;
		if (null != rigidbody)
		{
			transform.position += (Vector3.up * 0.5F);
		}
	}

	protected override void OnTriggerEnter(Collider collider)
    {
		AttachCharaFromCollider(collider);
	}

	protected void OnTriggerStay(Collider collider)
	{
		AttachCharaFromCollider(collider);
	}

    protected void updateAttach()
    {
		//トランスフォームのターゲットが存在しない場合の処理
		if (attach_target_player == null || attach_target_joint == null)
        {
            resetAttach();
            return;
        }
		
		//トランスフォームのターゲットが存在する場合の処理
		Player player = attach_target_player;
		if (null == player || player.IsDead() || player.IsAppearing || player.IsReturning || player.IsRolling() || player.isDamage || player.IsChangingChanger())
		{
			resetAttach();
			return;
		}
#if true
        // コラボレーションでの担当外は離す
		if(Singleton<CoopManager>.I.IsCoop && player.IsStandalone) {
			resetAttach();
			return;
		}
#endif

		attach_target_chara_last_position = attach_target_player.transform.position;
		transform.position = dettach_target_position = attach_target_joint.position;
		transform.rotation = attach_target_joint.rotation;
	}

	protected void AttachCharaFromCollider(Collider collider)
    {
		if (dettach_target_timer > 0)
		{
			return;
		}

		if (null != attach_target_player)
		{
			return;
		}


		if (collider.gameObject.layer == LayerMask.NameToLayer("Player"))
        {
			StageObject stageObject = collider.gameObject.GetComponent<StageObject>();
			if (stageObject == null)
				return;
			Player player = stageObject as Player;
			if (null == player || player.IsMirror || player.IsPuppet)
			{
				return;
			}
			AttachCharaFromPlayer(player);
        }
    }

	protected void AttachCharaFromPlayer(Player player, bool isSendPacket = true)
    {
		if (null == player || player.IsDead() || player.IsAppearing || player.IsReturning || player.IsRolling() || player.isDamage || player.IsChangingChanger())
		{
			return;
		}

		if (string.IsNullOrEmpty(attach_target_name))
        {
            return;
        }
    
        Transform joint = player.SearchTransform(attach_target_name);
        if (joint != null)
        {
			attach_target_joint = joint;
			attach_target_player = player;

			Collider[] colliders = GetComponents<Collider>();
			for (int i = 0; i < colliders.Count(); i++)
			{
				colliders[i].enabled = false;
			}

			if (null != rigidbody)
			{
				rigidbody.isKinematic = true;
			}

			if (null != offset_joint) {
				offset_joint.localPosition = attach_offset_pos;
				offset_joint.localRotation = Quaternion.Euler(attach_offset_rot);
				offset_joint.localScale = Vector3.one * attach_offset_scale;
			}

#if true
			// 対象をコラボメンバーにも反映
			if (isSendPacket) {
				if (CoopMode == CoopModeType.MIRROR || CoopMode == CoopModeType.ORIGINAL) {
					Coop_Model_Target send_data = new Coop_Model_Target();
					send_data.dest_object_id = Singleton<StageManager>.I.GetStageObjectId(this);
					send_data.TargetObjectId = Singleton<StageManager>.I.GetStageObjectId(attach_target_player);
					
					Singleton<CoopManager>.I.SendInGameEventPacketBroadcast<Coop_Model_Target>(send_data);
				}
			}
#endif
		}


    }

    protected void resetAttach(bool isSendPacket = true)
    {
		if (attach_target_player != null || attach_target_joint != null)
        {
            transform.position = new Vector3(transform.position.x, 0, transform.position.z);
            transform.rotation = first_rot;

			if (null != offset_joint) {
				offset_joint.localRotation = Quaternion.identity;
				offset_joint.localPosition = Vector3.zero;
				offset_joint.localScale = Vector3.one;
			}

            attach_target_player = null;
            attach_target_joint = null;

			Collider[] colliders = GetComponents<Collider>();
			for (int i = 0; i < colliders.Count(); i++)
			{
				colliders[i].enabled = true;
			}

			if (null != rigidbody)
			{
				rigidbody.isKinematic = false;
				Vector3 throwDir = myTransform.position - attach_target_chara_last_position;
				throwDir.y = 0;
				rigidbody.velocity = throwDir.normalized * 5.0f + Vector3.up * 1.0f;
			}
			else
			{
				// 落下地点を探して移動させる
				int groundLayer = 0;
				groundLayer |= 1 << (LayerMask.NameToLayer("Stage") & 31);
				groundLayer |= 1 << (LayerMask.NameToLayer("StageAction") & 31);
				groundLayer |= 1 << (LayerMask.NameToLayer("StageObject") & 31);
				groundLayer |= 1 << (LayerMask.NameToLayer("BreakableStageObject") & 31);
				groundLayer |= 1 << (LayerMask.NameToLayer("StageCharaHit") & 31);
				groundLayer |= 1 << (LayerMask.NameToLayer("HitStageOnly") & 31);

				Vector3 throwDir = myTransform.position - attach_target_chara_last_position;
				throwDir.y = 0;
				throwDir = throwDir.normalized * 2.0f;
				dettach_target_position = myTransform.position + throwDir;
				Ray checkRay = new Ray(myTransform.position, throwDir);
				RaycastHit hitInfo = new RaycastHit();
				if (Physics.Raycast(checkRay, out hitInfo, throwDir.magnitude, groundLayer))
				{
					dettach_target_position = hitInfo.point;
				}
				dettach_target_timer = 1.0f;
				transform.position = attach_target_chara_last_position;
			}

#if true // 今のところキックで飛ばす・踵落としで飛ばすはMIRRORでのみ発生してる
			// 対象離れ(踵落とし・蹴飛ばされた)をコラボメンバーにも反映
			if (isSendPacket) {
				if (CoopMode == CoopModeType.MIRROR || CoopMode == CoopModeType.ORIGINAL) {
					Coop_Model_Integer send_data = new Coop_Model_Integer();
					send_data.IntegerValue = PCT_INT_DETACH;
					send_data.dest_object_id = Singleton<StageManager>.I.GetStageObjectId(this);
					
					Singleton<CoopManager>.I.SendInGameEventPacketBroadcast<Coop_Model_Integer>(send_data);
				}
			}
#endif
		}
    }

	public override bool IsDispInMiniMap()
    {
		return false;
	}

	public override bool IsDisableFlying()
	{
		return true;
	}

	//CoopModeの更新
	private void updateCoopMode()
	{
		bool isCoop = (Singleton<CoopManager>.IsValid() && Singleton<CoopManager>.I.IsCoop);
		if(isCoop) {
			if(Singleton<CoopManager>.I.IsRoomOwner())
				CoopMode = CoopModeType.ORIGINAL;
			else
				CoopMode = CoopModeType.MIRROR;
		} else {
			CoopMode = CoopModeType.STANDALONE;
		}
	}

	public override bool HandleCoopEvent(Coop_Model_Base model)
	{
		switch(model.packet_type) {
		case PACKET_TYPE.TARGET:
			Coop_Model_Target target_model = (Coop_Model_Target)model;
			Player player_temp = Singleton<StageManager>.I.GetStageObject(target_model.TargetObjectId) as Player;
			if (null != player_temp)
			{
				if (attach_target_player == null)
				{
					AttachCharaFromPlayer(player_temp, false);
				}
				else if (attach_target_player != player_temp)
				{ 
					resetAttach();
				}
			}
			break;

		case PACKET_TYPE.INTEGER:
			Coop_Model_Integer target_model_i = model as Coop_Model_Integer;
			switch (target_model_i.IntegerValue)
			{
				case PCT_INT_DETACH:
					resetAttach();
					break;
				default:
					break;
			}
			break;
		default:
			return base.HandleCoopEvent(model);
		}
		
		return true;
	}
}
