/*
 * A floor switch that tracks which characters stand on it and turns valid while at least one
 * qualifying character is there. Trigger callbacks add or remove a character whenever its
 * "CharacterPusher" collider touches or leaves the switch. Each Update counts the listed
 * characters that pass the status white and black lists, then hands that count to
 * AddTotalUserCountOnSwitch. On a mirror copy in co-op, the count is sent to the host, whose
 * HandleCoopEvent applies it through the same method. UpdateSwitchState then validates or
 * invalidates from pushingCount and drops characters that should no longer count.
 */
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
		// Red only when the object name contains this text; every other name gives white.
		Color = ((!base.name.Contains("obj_00150026")) ? SwitchBase.ColorType.White : SwitchBase.ColorType.Red);
	}

	public override void SetupQuestData(InGameManager.PlacementObject data)
	{
		base.SetupQuestData(data);
		if (data != null && data.generateData != null && !string.IsNullOrEmpty(data.generateData.variable))
		{
			// Entries are "key:value" pairs separated by '|'. For example, "StatusW:3_5|StatusB:7"
			// gives white list [3, 5] and black list [7]. An entry without exactly one ':' is
			// skipped.
			string[] variableEntries = data.generateData.variable.Split('|');
			foreach (string variableEntry in variableEntries)
			{
				if (!string.IsNullOrEmpty(variableEntry))
				{
					string[] keyAndValue = variableEntry.Split(':');
					if (keyAndValue.Count() == 2)
					{
						SetParameter(keyAndValue[0], keyAndValue[1]);
					}
				}
			}
		}
	}

	private void SetParameter(string key, string value)
	{
		if (!string.IsNullOrEmpty(key) && !string.IsNullOrEmpty(value))
		{
			// Keys match case-insensitively and other keys are ignored. Ids that fail to parse are
			// skipped, and ids already in a list are not added again.
			bool isWhiteList = string.Equals("StatusW", key, StringComparison.OrdinalIgnoreCase);
			bool isBlackList = string.Equals("StatusB", key, StringComparison.OrdinalIgnoreCase);
			if (isWhiteList || isBlackList)
			{
				string[] statusIds = value.Split('_');
				foreach (string statusIdText in statusIds)
				{
					int result;
					if (int.TryParse(statusIdText, out result))
					{
						if (isWhiteList && !statusIdWhiteList.Contains(result))
						{
							statusIdWhiteList.Add(result);
						}
						else if (isBlackList && !statusIdBlackList.Contains(result))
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
		// The switch cannot be targeted or attacked.
		IsTargetable = false;
		IsAttackable = false;
		pushingCount = 0;
		usersOnMyself.Clear();
		reactionSE = SoundManager.SE.floor_switch_valid;
	}

	protected override void Update()
	{
		base.Update();
		// The count is rebuilt from scratch every frame. Null entries are skipped here but stay in
		// the list.
		int validUserCount = 0;
		using (List<Character>.Enumerator enumerator = usersOnMyself.GetEnumerator())
		{
			while (enumerator.MoveNext())
			{
				Character user = enumerator.Current;
				if (!(user == null))
				{
					CharacterStatus[] statusList = user.GetStatusList();
					// Each status id is an index into the character's status array, and a non-null
					// slot means the character has that status.
					if (CheckList(statusIdWhiteList, statusIdBlackList, (int sId) => statusList[sId] != null))
					{
						validUserCount++;
					}
				}
			}
		}
		// This must run before UpdateSwitchState, which reads pushingCount.
		AddTotalUserCountOnSwitch(validUserCount);
		UpdateSwitchState();
	}

	protected virtual void OnTriggerStay(Collider collider)
	{
		// Characters are added only while the stage is playing. Removal on exit has no such check.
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

	/// <summary>
	/// Only a Player can be removed here. It is removed while appearing, while returning, at 0 HP,
	/// or in two-player co-op during its weapon-change return or appear action.
	/// </summary>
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

	/// <summary>
	/// Characters skipped entirely: null, enemies, those without a controller, those on the
	/// "Friend" layer, and any that are flying, dead or inactive.
	/// </summary>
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
		// Only non-mirror copies keep a user list. A mirror copy instead reports the touch through
		// SendOnTouchEventPacket.
		if (CoopMode != StageObject.CoopModeType.MIRROR)
		{
			GameObject gameObject = collider.gameObject;
			if (gameObject.layer == LayerMask.NameToLayer("CharacterPusher"))
			{
				CharacterPushListener pushListener = gameObject.GetComponent<CharacterPushListener>();
				Character parentChara = pushListener.parentChara;
				if (!IgnoreChara(parentChara))
				{
					bool isUserOnSwitch = usersOnMyself.Contains(parentChara);
					// A listed character that has become removable is taken off the list. A new
					// valid character is added once and then triggers the OnAddUserValidList hook,
					// which is empty by default.
					if (IsRemoveCharacter(parentChara))
					{
						if (isUserOnSwitch)
						{
							RemoveCharaFromCollider(collider);
						}
					}
					else if (!isUserOnSwitch)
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
			if (gameObject.layer == LayerMask.NameToLayer("CharacterPusher"))
			{
				CharacterPushListener pushListener = gameObject.GetComponent<CharacterPushListener>();
				Character parentChara = pushListener.parentChara;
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

	/// <summary>
	/// The black list is checked first, and any blacklisted status present gives false. An empty
	/// white list then gives true; otherwise at least one whitelisted status is needed. Example
	/// with white [3] and black [7]: statuses {3, 7} give false, {3} gives true, and {} gives
	/// false.
	/// </summary>
	protected bool CheckList(List<int> whiteList, List<int> blackList, Func<int, bool> onCheck)
	{
		bool result = false;
		foreach (int black in blackList)
		{
			if (onCheck(black))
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
				if (onCheck(white))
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
		// IsValid is checked before the base call, so the sound plays only when the switch was not
		// already valid.
		if (!IsValid)
		{
			ValidateSE();
		}
		base.Validate();
	}

	protected override void Invalidate()
	{
		// The sound plays only when the switch was valid before this call.
		if (IsValid)
		{
			InvalidateSE();
		}
		base.Invalidate();
	}

	protected virtual void AddTotalUserCountOnSwitch(int count)
	{
		// An unchanged count does nothing. A mirror copy forwards the count to the host instead of
		// storing it.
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
		// A valid switch turns invalid when the count falls to 0. An invalid switch turns valid
		// once the count reaches 1 or more.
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
		// The loop runs backwards because RemoveCharaFromCollider can remove the current entry.
		// Each character's HitForOtherChara capsule collider stands in for its trigger collider,
		// and only a collider on the "CharacterPusher" layer leads to removal.
		for (int i = usersOnMyself.Count - 1; i >= 0; i--)
		{
			Character character = usersOnMyself[i];
			if (!(character.HitForOtherChara == null))
			{
				CapsuleCollider hitCollider = character.HitForOtherChara.GetComponent<CapsuleCollider>();
				if (!(hitCollider == null) && (IgnoreChara(character) || IsRemoveCharacter(character)))
				{
					RemoveCharaFromCollider(hitCollider);
				}
			}
		}
	}

	public override bool HandleCoopEvent(Coop_Model_Base model)
	{
		PACKET_TYPE packet_type = model.packet_type;
		// An INTEGER packet carries a user count from a mirror copy and is applied like a local
		// count.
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
		// Sent only by a co-op client that is not the room owner while the socket is connected. It
		// is sent only for a collider whose StageObject is the local character, broadcasting its
		// position and yaw. Any exception from sending is swallowed.
		if (Singleton<CoopManager>.I.IsCoop && !Singleton<CoopManager>.I.IsRoomOwner() && Singleton<ValnetixWebSocket>.I.IsConnected())
		{
			StageObject stageObject = collider.gameObject.GetComponent<StageObject>();
			if (!(stageObject == null) && !(Singleton<CharacterManager>.I.myChara != stageObject))
			{
				Coop_Model_Position coop_Model_Position = new Coop_Model_Position();
				coop_Model_Position.position = stageObject.myTransform.position;
				coop_Model_Position.direction = stageObject.myTransform.rotation.eulerAngles.y;
				coop_Model_Position.dest_object_id = Singleton<StageManager>.I.GetStageObjectId(stageObject);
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
