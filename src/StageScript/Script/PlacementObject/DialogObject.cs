/*
 * An object that opens a message dialog when hit, then waits out a cooldown during which it cannot
 * be targeted. The window style comes from the level, or from the object's name when the level is
 * not 1 to 3.
 */
using UnityEngine;

public class DialogObject : PlacementObject
{
	protected int windowType = 0;
	protected float timer = 0f;

	public string text = string.Empty;

	
	/// <summary>
	/// Cooldown length in seconds, copied into timer after each dialog.
	/// </summary>
	protected float restTime = 5.0f;

	protected override void Start()
	{
		base.Start();
		//レベルと直結してしまっているので注意
		text = GetTalkEventName();
		if(text == null)
		{
			text = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.HARDCODE_PLACEOBJ_DIALOG_OBJ_SCHOOL_REGULATION);
		}
	}

	protected override void Update()
	{
		base.Update();
		if (timer > 0)
		{
			// For example, after a hit timer is 5.0 and counts down by the 3D delta time; the
			// object stays untargetable until it reaches zero.
			timer -= Singleton<TimeManager>.I.DeltaTime3D;
			IsTargetable = false;
		}
		else
		{
			IsTargetable = true;
		}
	}

	public override void SetupQuestData(InGameManager.PlacementObject data)
	{
		base.SetupQuestData(data);

		InGameManager.PlacementObject placementData = baseData as InGameManager.PlacementObject;
		if (placementData.generateData != null)
		{
			switch (placementData.generateData.lv)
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
				// For levels outside 1 to 3, the object name decides the window type, and unlisted
				// names get 0.
				default:
					{
						if (name == "obj_00170018")
						{
							windowType = 2;
						}
						else if (name == "obj_00160023")
						{
							windowType = 1;
						}
						else if (name == "obj_00160024")
						{
							windowType = 0;
						}
						else
						{
							windowType = 0;
						}
					}
					break;
			}
		}
	}

	protected override void HitReaction(Collider collider)
	{
		if (timer <= 0)
		{
			// The animation plays even for a dead object; the dead check returns before the dialog
			// opens and before the cooldown restarts.
			if (anime != null)
			{
				anime.Play();
			}
			//すでに壊れていたらスルー
			if (IsDead())
			{
				return;
			}
			openTalkEvent();
			timer = restTime;
		}
	}
	private void openTalkEvent()
	{
		Singleton<InGameManager>.I.SetDialogWindowType(windowType);
		Singleton<InGameManager>.I.ShowMessageDialogEvent(text);
	}
}
