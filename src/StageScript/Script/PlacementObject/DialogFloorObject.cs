/*
 * A one-shot floor trigger that shows a message dialog the first time the local player's pusher
 * collider enters it. The window style comes from the generation level, and the text comes from
 * the talk event, or a common message when there is none.
 */
using UnityEngine;

public class DialogFloorObject : PlacementObject
{
	/// <summary>
	/// Set once the dialog has opened and never reset here, so any later entry is ignored.
	/// </summary>
	private bool readFlag = false;
	private int windowType = 0;
	public string text = string.Empty;

	protected override void Start()
	{
		base.Start();
		//レベルと直結してしまっているので注意
		text = GetTalkEventName();
		if (text == null)
		{
			text = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.HARDCODE_PLACEOBJ_DIALOG_OBJ_SCHOOL_REGULATION);
		}
	}

	public override void SetupQuestData(InGameManager.PlacementObject data)
	{
		base.SetupQuestData(data);

		InGameManager.PlacementObject placementData = baseData as InGameManager.PlacementObject;
		if (placementData.generateData != null)
		{
			// Level 2 selects window type 1; level 1 and every other level select 0.
			switch (placementData.generateData.lv)
			{
				case 1:
					windowType = 0;
					break;
				case 2:
					windowType = 1;
					break;
				default:
					windowType = 0;
					break;
			}
		}
	}
	protected override void OnTriggerEnter(Collider collider)
	{
		ReadFromCollider(collider);
	}

	private void ReadFromCollider(Collider collider)
	{
		if (readFlag)
		{
			return;
		}

		GameObject target = collider.gameObject;
		int layer = target.layer;
		if (layer == LayerMask.NameToLayer("CharacterPusher"))
		{
			CharacterPushListener character = target.GetComponent<CharacterPushListener>();
			var parent = character.parentChara;
			Player player = parent as Player;
			if (player == null)
			{
				return;
			}
			if (player.IsEnemy())
			{
				return;
			}

			if (player.IsDead())
			{
				return;
			}

			// Slot 4 and plural-helper slots do not trigger the dialog.
			if (player.PlayerSlotNo == 4 || Singleton<InGameManager>.I.CheckPluralHelper(player.PlayerSlotNo))
			{
				return;
			}

			//戻り中・出現中は現在使用していないのですべて無視する
			if (player.IsReturning || player.IsAppearing)
			{
				return;
			}

			readFlag = true;
			Singleton<InGameManager>.I.SetDialogWindowType(windowType);
			Singleton<InGameManager>.I.ShowMessageDialogEvent(text);
		}
	}
}
