using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class PushSwitch : SwitchBase
{
	protected int pushingCount;

	protected SoundManager.SE reactionSE;

	protected List<Character> usersOnMyself = new List<Character>();

	protected List<int> statusIdWhiteList = new List<int>();

	protected List<int> statusIdBlackList = new List<int>();

	protected override void Awake()
	{
		base.Awake();
		Color = ((!base.name.Contains("obj_00150026")) ? SwitchBase.ColorType.White : SwitchBase.ColorType.Red);
	}

	public override void SetupQuestData(InGameManager.PlacementObject data)
	{
		base.SetupQuestData(data);
		if (data != null && data.generateData != null && !string.IsNullOrEmpty(data.generateData.variable))
		{
			string text = data.generateData.variable;
			string[] array = text.Split('|');
			string[] array2 = array;
			foreach (string text2 in array2)
			{
				if (!string.IsNullOrEmpty(text2))
				{
					string[] array3 = text2.Split(':');
					if (array3.Count() == 2)
					{
						SetParameter(array3[0], array3[1]);
					}
				}
			}
		}
	}

	private void SetParameter(string key, string value)
	{
		if (!string.IsNullOrEmpty(key) && !string.IsNullOrEmpty(value))
		{
			bool flag = string.Equals("StatusW", key, StringComparison.OrdinalIgnoreCase);
			bool flag2 = string.Equals("StatusB", key, StringComparison.OrdinalIgnoreCase);
			if (flag || flag2)
			{
				string[] array = value.Split('_');
				string[] array2 = array;
				foreach (string text in array2)
				{
					int result;
					if (int.TryParse(text, out result))
					{
						if (flag && !statusIdWhiteList.Contains(result))
						{
							statusIdWhiteList.Add(result);
						}
						else if (flag2 && !statusIdBlackList.Contains(result))
						{
							statusIdBlackList.Add(result);
						}
					}
				}
			}
		}
	}

	protected override void Start()
	{
		base.Start();
		IsTargetable = false;
		IsAttackable = false;
		pushingCount = 0;
		usersOnMyself.Clear();
		reactionSE = SoundManager.SE.floor_switch_valid;
	}

	protected override void Update()
	{
		base.Update();
		int num = 0;
		using (List<Character>.Enumerator enumerator = usersOnMyself.GetEnumerator())
		{
			while (enumerator.MoveNext())
			{
				Character current = enumerator.Current;
				if (!(current == null))
				{
					CharacterStatus[] statusList = current.GetStatusList();
					bool flag = CheckList(statusIdWhiteList, statusIdBlackList, (int sId) => statusList[sId] != null);
					if (flag)
					{
						num++;
					}
				}
			}
		}
		AddTotalUserCountOnSwitch(num);
		UpdateSwitchState();
	}

	protected virtual void OnTriggerStay(Collider collider)
	{
		if (Singleton<StageManager>.I.IsPlaying())
		{
			AddCharaFromCollider(collider);
		}
	}

	protected virtual void OnTriggerExit(Collider collider)
	{
		RemoveCharaFromCollider(collider);
	}

	protected virtual void OnAddUserValidList()
	{
	}

	protected bool IsRemoveCharacter(Character chara)
	{
		Player player = chara as Player;
		if (player != null)
		{
			if (player.IsAppearing || player.IsReturning || player.Hp == 0)
			{
				return true;
			}
			if (Singleton<CoopManager>.IsValid() && Singleton<CoopManager>.I.IsCoop2p && IsRemoveCharaAction(player))
			{
				return true;
			}
		}
		return false;
	}

	protected bool IsRemoveCharaAction(Player p)
	{
		CharacterStateAction characterStateAction = p.StateContext.CurrentState as CharacterStateAction;
		if (characterStateAction == null)
		{
			return false;
		}
		if (p.unit == null)
		{
			return false;
		}
		return characterStateAction.SkillPath == p.unit.GetChangeReturnActionName(p.CurrentWeaponSubType, p.jobStyleScene) || characterStateAction.SkillPath == p.unit.GetChangeAppearActionName(p.CurrentWeaponSubType, p.jobStyleScene);
	}

	protected virtual bool IgnoreChara(Character chara)
	{
		if (chara == null)
		{
			return true;
		}
		if (chara.IsEnemy())
		{
			return true;
		}
		if (chara.controller == null)
		{
			return true;
		}
		if (chara.gameObject.layer == LayerMask.NameToLayer("Friend"))
		{
			return true;
		}
		if (chara.IsFlying())
		{
			return true;
		}
		if (chara.IsDead())
		{
			return true;
		}
		if (!chara.gameObject.activeSelf)
		{
			return true;
		}
		return false;
	}

	protected virtual void AddCharaFromCollider(Collider collider)
	{
		if (CoopMode != StageObject.CoopModeType.MIRROR)
		{
			GameObject gameObject = collider.gameObject;
			int num = gameObject.layer;
			if (num == LayerMask.NameToLayer("CharacterPusher"))
			{
				CharacterPushListener component = gameObject.GetComponent<CharacterPushListener>();
				Character parentChara = component.parentChara;
				if (!IgnoreChara(parentChara))
				{
					bool flag = usersOnMyself.Contains(parentChara);
					if (IsRemoveCharacter(parentChara))
					{
						if (flag)
						{
							RemoveCharaFromCollider(collider);
						}
					}
					else if (!flag)
					{
						usersOnMyself.Add(parentChara);
						OnAddUserValidList();
					}
				}
			}
		}
		else
		{
			SendOnTouchEventPacket(collider);
		}
	}

	protected virtual void RemoveCharaFromCollider(Collider collider)
	{
		if (CoopMode != StageObject.CoopModeType.MIRROR)
		{
			GameObject gameObject = collider.gameObject;
			int num = gameObject.layer;
			if (num == LayerMask.NameToLayer("CharacterPusher"))
			{
				CharacterPushListener component = gameObject.GetComponent<CharacterPushListener>();
				Character parentChara = component.parentChara;
				if (!(parentChara == null) && usersOnMyself.Contains(parentChara))
				{
					usersOnMyself.Remove(parentChara);
				}
			}
		}
		else
		{
			SendOnTouchEventPacket(collider);
		}
	}

	protected bool CheckList(List<int> whiteList, List<int> blackList, Func<int, bool> onCheck)
	{
		bool result = false;
		foreach (int black in blackList)
		{
			bool flag = onCheck(black);
			if (flag)
			{
				return result;
			}
		}
		if (whiteList.Count <= 0)
		{
			result = true;
		}
		else
		{
			foreach (int white in whiteList)
			{
				bool flag2 = onCheck(white);
				if (flag2)
				{
					result = true;
					break;
				}
			}
		}
		return result;
	}

	protected virtual void ValidateSE()
	{
		Singleton<SoundManager>.I.Play(reactionSE, false, 0f);
	}

	protected virtual void InvalidateSE()
	{
		Singleton<SoundManager>.I.Play(reactionSE, false, 0f);
	}

	protected override void Validate()
	{
		if (!IsValid)
		{
			ValidateSE();
		}
		base.Validate();
	}

	protected override void Invalidate()
	{
		if (IsValid)
		{
			InvalidateSE();
		}
		base.Invalidate();
	}

	protected virtual void AddTotalUserCountOnSwitch(int count)
	{
		if (pushingCount == count)
		{
			return;
		}
		if (CoopMode == StageObject.CoopModeType.MIRROR)
		{
			Coop_Model_Integer coop_Model_Integer = new Coop_Model_Integer();
			coop_Model_Integer.IntegerValue = count;
			coop_Model_Integer.dest_object_id = Singleton<StageManager>.I.GetStageObjectId(this);
			Singleton<CoopManager>.I.SendInGameEventPacketToHost(coop_Model_Integer, true, null);
		}
		else
		{
			pushingCount = count;
		}
	}

	protected virtual void UpdateSwitchState()
	{
		if (IsValid)
		{
			if (pushingCount == 0)
			{
				Invalidate();
			}
		}
		else if (0 < pushingCount)
		{
			Validate();
		}
		RemoveUserListFromIgnoreCharacter();
	}

	protected void RemoveUserListFromIgnoreCharacter()
	{
		for (int num = usersOnMyself.Count - 1; num >= 0; num--)
		{
			Character character = usersOnMyself[num];
			if (!(character.HitForOtherChara == null))
			{
				CapsuleCollider component = character.HitForOtherChara.GetComponent<CapsuleCollider>();
				if (!(component == null) && (IgnoreChara(character) || IsRemoveCharacter(character)))
				{
					RemoveCharaFromCollider(component);
				}
			}
		}
	}

	public override bool HandleCoopEvent(Coop_Model_Base model)
	{
		PACKET_TYPE packet_type = model.packet_type;
		if (packet_type == PACKET_TYPE.INTEGER)
		{
			Coop_Model_Integer coop_Model_Integer = model as Coop_Model_Integer;
			int integerValue = coop_Model_Integer.IntegerValue;
			AddTotalUserCountOnSwitch(integerValue);
			return true;
		}
		return base.HandleCoopEvent(model);
	}

	protected void SendOnTouchEventPacket(Collider collider)
	{
		if (Singleton<CoopManager>.I.IsCoop && !Singleton<CoopManager>.I.IsRoomOwner() && Singleton<ValnetixWebSocket>.I.IsConnected())
		{
			StageObject component = collider.gameObject.GetComponent<StageObject>();
			if (!(component == null) && !(Singleton<CharacterManager>.I.myChara != component))
			{
				Coop_Model_Position coop_Model_Position = new Coop_Model_Position();
				coop_Model_Position.position = component.myTransform.position;
				coop_Model_Position.direction = component.myTransform.rotation.eulerAngles.y;
				coop_Model_Position.dest_object_id = Singleton<StageManager>.I.GetStageObjectId(component);
				try
				{
					Singleton<CoopManager>.I.SendInGameEventPacketBroadcast(coop_Model_Position, coop_Model_Position.GetType(), true, null);
				}
				catch (Exception)
				{
				}
			}
		}
	}
}
