/*
 * A push switch that opens a message dialog once a character has stayed on it for waitTime
 * seconds. It keeps its own on/off flag, isOnSwith, which follows the size of usersOnMyself rather
 * than pushingCount or IsValid. Toggling the flag plays the reaction sound and sets the Animator's
 * "isValid" bool. Placement data picks the dialog window type and the wait, and the message comes
 * from GetTalkEventName, with fixed text as the fallback when that is null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class PushSwitchDialog : PushSwitch
{
	private bool dialogOpen;

	private int windowType;

	private string msg = string.Empty;

	private float timer;

	private float waitTime = 0.5f;

	private bool isOnSwith;

	protected override void Start()
	{
		base.Start();
		// The fixed text below is used only when no talk event name is returned.
		msg = GetTalkEventName();
		if (msg == null)
		{
			msg = "茶熊学園校則第1条";
		}
		timer = 0f;
		fwk = base.GetComponent<Animator>();
	}

	protected override void Update()
	{
		// The base Update runs UpdateSwitchState first, so isOnSwith is current for this frame.
		base.Update();
		if (isOnSwith && !dialogOpen)
		{
			// Time builds up only while someone is on the switch and the dialog has not opened.
			// After opening, the dialog stays flagged until everyone leaves, so it opens once per
			// visit. Every other case resets the timer.
			timer += Singleton<TimeManager>.I.DeltaTime3D;
			if (timer > waitTime)
			{
				OpenTalkEvent();
				dialogOpen = true;
			}
		}
		else if (!isOnSwith && dialogOpen)
		{
			dialogOpen = false;
			timer = 0f;
		}
		else
		{
			timer = 0f;
		}
	}

	public override void SetupQuestData(InGameManager.PlacementObject data)
	{
		base.SetupQuestData(data);
		InGameManager.PlacementObject placementObject = baseData as InGameManager.PlacementObject;
		if (placementObject.generateData != null)
		{
			// Level 1, 2 or 3 gives window type 0, 1 or 2, and any other level gives 0.
			switch (placementObject.generateData.lv)
			{
			case 1:
				windowType = 0;
				break;
			case 2:
				windowType = 1;
				break;
			case 3:
				windowType = 2;
				break;
			default:
				windowType = 0;
				break;
			}
			if (placementObject.generateData.num > 0)
			{
				// num is read as hundredths of a second; for example, 150 gives 1.5 s. A num of 0
				// or less keeps the 0.5 s default.
				waitTime = (float)placementObject.generateData.num * 0.01f;
			}
		}
	}

	protected override void UpdateSwitchState()
	{
		if (isOnSwith)
		{
			if (usersOnMyself.Count <= 0)
			{
				Invalidate();
			}
		}
		else if (0 < usersOnMyself.Count)
		{
			Validate();
		}
		RemoveUserListFromIgnoreCharacter();
	}

	protected override void Validate()
	{
		if (!isOnSwith)
		{
			Singleton<SoundManager>.I.Play(reactionSE, false, 0f);
			if (fwk != null)
			{
				fwk.SetBool("isValid", true);
			}
		}
		isOnSwith = true;
	}

	protected override void Invalidate()
	{
		if (isOnSwith)
		{
			Singleton<SoundManager>.I.Play(reactionSE, false, 0f);
			if (fwk != null)
			{
				fwk.SetBool("isValid", false);
			}
		}
		isOnSwith = false;
	}

	/// <summary>
	/// Unlike the base version, there is no mirror branch and no OnAddUserValidList call.
	/// </summary>
	protected override void AddCharaFromCollider(Collider collider)
	{
		GameObject gameObject = collider.gameObject;
		int num = gameObject.layer;
		if (num == LayerMask.NameToLayer("CharacterPusher"))
		{
			CharacterPushListener component = gameObject.GetComponent<CharacterPushListener>();
			Character parentChara = component.parentChara;
			if (IgnoreChara(parentChara))
			{
				return;
			}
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
			}
		}
	}

	protected override void RemoveCharaFromCollider(Collider collider)
	{
		GameObject gameObject = collider.gameObject;
		int num = gameObject.layer;
		if (num == LayerMask.NameToLayer("CharacterPusher"))
		{
			CharacterPushListener component = gameObject.GetComponent<CharacterPushListener>();
			Character parentChara = component.parentChara;
			// Removal requires a non-null character that has a controller, is not on the "Friend"
			// layer and is listed. There is no mirror branch.
			if (!(parentChara == null) && !(parentChara.controller == null) && !(parentChara.gameObject.layer == LayerMask.NameToLayer("Friend")) && usersOnMyself.Contains(parentChara))
			{
				usersOnMyself.Remove(parentChara);
			}
		}
	}

	private void OpenTalkEvent()
	{
		Singleton<InGameManager>.I.SetDialogWindowType(windowType);
		Singleton<InGameManager>.I.ShowMessageDialogEvent(msg);
	}
}
