/*
 * A pressure switch that stays valid while any non-puppet friendly character stands within 0.5
 * units of it. Each frame Update measures distances and adds or removes characters from this
 * switch's own list. It also moves a user count shared by every switch with the same objectId,
 * then validates or invalidates from that shared count. Static dictionaries keyed by objectId hold
 * the count and the number of live switches in the group. In mirror co-op each change is sent to
 * the host, and received INTEGER packets add their delta to the count.
 */
using UnityEngine;
using System.Collections.Generic;

public class StepOnSwitch : SwitchBase
{
	private List<Character> usersOnMyself = new List<Character>();
	
	#region static
	// 静的メンバ
	private static Dictionary<int, int> switchCountOnGroupHash = new Dictionary<int, int>();
	private static Dictionary<int, int> userCountOnGroupHash   = new Dictionary<int, int>();
	
	// guid毎の、スイッチの個数
	private int SwitchCountOnGroup
	{
		// Reading or writing first adds a zero entry for this objectId, so a group's count always
		// starts from 0.
		get { if(!switchCountOnGroupHash.ContainsKey(objectId)){ switchCountOnGroupHash.Add(objectId, 0); } return switchCountOnGroupHash[objectId]; }
		set { if(!switchCountOnGroupHash.ContainsKey(objectId)){ switchCountOnGroupHash.Add(objectId, 0); } switchCountOnGroupHash[objectId] = value; }
	}
	
	// guid毎の、スイッチに乗っているユーザーの数
	private int UserCountOnGroup
	{
		get { if(!userCountOnGroupHash.ContainsKey(objectId)){ userCountOnGroupHash.Add(objectId , 0); } return userCountOnGroupHash[objectId]; }
		set { if(!userCountOnGroupHash.ContainsKey(objectId)){ userCountOnGroupHash.Add(objectId , 0); } userCountOnGroupHash[objectId] = value; }
	}
	
	// 自分自身の登録
	private void RegisterMyself()
	{
		SwitchCountOnGroup += 1;
	}
	
	// 自分自身の登録解除
	private void UnregisterMyself()
	{
		SwitchCountOnGroup -= 1;
		// When the last switch of a group is destroyed, both entries are removed, so a later group
		// with the same id starts fresh.
		if(SwitchCountOnGroup == 0){switchCountOnGroupHash.Remove(objectId); userCountOnGroupHash.Remove(objectId);}
	}
	#endregion
	
	protected override void Awake()
	{
		base.Awake();
		// The color comes from the object's name: names containing this asset id give Blue, all
		// others Red.
		Color = (name.Contains("obj_00020009") ? ColorType.Blue : ColorType.Red);
		
		// 自分自身の登録
		RegisterMyself();
	}
	
	protected override void Start()
	{
		base.Start();
	}
	
	protected override void Update()
	{
		base.Update();
		List<Character> friends = Singleton<CharacterManager>.I.SearchValidFriends();
		
		foreach(Character chara in friends)
		{
			if(chara.IsPuppet)continue;
			
			// Comparing squared distance with 0.25 avoids a square root. A character 0.4 away
			// gives 0.16 and is on the switch; one 0.6 away gives 0.36 and steps out.
			if((myTransform.position - chara.myTransform.position).sqrMagnitude < 0.5f * 0.5f)
			{
				StepOn(chara);
			}
			else
			{
				StepOut(chara);
			}
		}
		
		UpdateSwitchState();
	}
	
	protected override void OnDestroy()
	{
		// 自分自身の登録解除
		UnregisterMyself();
		
		base.OnDestroy();
	}
	
	private void StepOn(Character chara)
	{
		// The list guard counts each character once per switch, so standing still for many frames
		// adds 1 only on the first.
		if (!usersOnMyself.Contains(chara))
		{
			AddTotalUserCountOnSwitch(1);
			usersOnMyself.Add(chara);
		}
	}
	
	private void StepOut(Character chara)
	{
		if (usersOnMyself.Contains(chara))
		{
			AddTotalUserCountOnSwitch(-1);
			usersOnMyself.Remove(chara);
		}
	}
	
	private	void AddTotalUserCountOnSwitch(int count)
	{
		UserCountOnGroup += count;
		// In mirror mode only the delta is forwarded; Validate and Invalidate return early there,
		// so a mirror's state changes only through the SwitchBase packets.
		if(CoopMode == CoopModeType.MIRROR)
		{
			// 変更通知の送信
			Coop_Model_Integer send_model = new Coop_Model_Integer();
			send_model.IntegerValue = count;
			send_model.dest_object_id = Singleton<StageManager>.I.GetStageObjectId(this);
			Singleton<CoopManager>.I.SendInGameEventPacketToHost(send_model);
		}
	}
	
	private void UpdateSwitchState()
	{
		// State changes only on a transition: valid with nobody in the group invalidates, and
		// invalid with at least one user validates.
		if (IsValid && 0 == UserCountOnGroup)
		{
			Invalidate();
		}
		else if (!IsValid && 0 < UserCountOnGroup)
		{
			Validate();
		}
	}
	
	/*
     * CO-OP関連
     * 
     * 	ミラーモードで動作している場合
     * 	他のユーザーの挙動を受信できるようにする
     * */
	public override bool HandleCoopEvent(Coop_Model_Base model)
	{
		switch(model.packet_type)
		{
			case PACKET_TYPE.INTEGER:
			{
				Coop_Model_Integer pacet = model as Coop_Model_Integer;
				int count = pacet.IntegerValue;
				AddTotalUserCountOnSwitch(count);
				break;
			}
			default:
			{
				return base.HandleCoopEvent(model);
			}
		}
		
		return true;
	}
}
