/*
 * Drives the slide-up panel for one ex board slot in the unit enhance tree. Setup reads the slot
 * through the tree, picks one of four button layouts and keeps the board for later removal. Open
 * and Close tween the panel's local y. The isOpened flag gates OnButton, so presses are ignored
 * until the slide-in finishes and from the moment Close starts. OnButton maps the pressed button's
 * object name to a ResultType and reports it through m_OnClick, asking for confirmation first for
 * removal.
 */
using UnityEngine;
using System;

public class UI_UnitEnhanceExBoardDetail : MonoBehaviour 
{

	[SerializeField]
	UISprite bg;	
	[SerializeField]
	UIButton m_ButtonBoardOpen;
	[SerializeField]
	UIButton m_ButtonBoardChange;
	[SerializeField]
	UIButton m_ButtonBoardEquip;
	[SerializeField]
	UIButton m_ButtonBoardRemove;

	[SerializeField]
	UILabel m_LabelBoardName;
	public GameObject backColliderObj;
	public UIPanel panel;

	/// <summary>
	/// X positions for the buttons: this pair serves two-button layouts, and the 2 pair serves the
	/// three-button layout, whose middle button sits at 0.
	/// </summary>
	float fLeftPos = -166;
	float fRightPos = 166;

	float fLeftPos2 = -230;
	float fRightPos2 = 230;

	/// <summary>
	/// Set only when the open tween finishes, and cleared as soon as Close starts.
	/// </summary>
	bool isOpened = false;
	UI_Finger m_Finger;

	UI_UnitEnhanceTree m_ParentMenu;

	/// <summary>
	/// Set by the owner to receive the chosen action; no action is reported while it is null.
	/// </summary>
	public Action<ResultType> m_OnClick;

	public UI_UnitEnhanceTreeItem treeItem;

	public enum ResultType
	{
		OpenSkill = 0,
		ChangeBoard,
		RemoveBoard
	}

	/// <summary>
	/// Board captured by Setup, null when the slot holds none; Remove uses its UfId and name.
	/// </summary>
	private ExBoardModel.Param m_ExBoard;

	public void Setup(UnitModel.Param unit,UI_UnitEnhanceTree tree, int slot)
	{
		string sLv = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.EX_SOUL_BOARD_LV);

		// exboard is null when the slot holds no board.
		ExBoardModel.Param exboard = tree.m_ExBoard.isExBoardInSlot(slot) ? tree.m_ExBoard.getExBoardInfo(slot).userFragment : null;

		// Four layouts. Unequipped shows only Equip, centred. Max level shows Remove at -166 and
		// Change at 166. A board below max level adds Open, with Remove, Change and Open at -230,
		// 0 and 230. Otherwise the no-set label shows with Remove and Change.
		if (!tree.isExBoardEquip(slot))
		{
			m_LabelBoardName.text=Singleton<MessageManager>.I.GetMessage(Message.Common_msg.EX_BOARD_NO_SET);
			m_ButtonBoardEquip.gameObject.SetActive(true);
			var p = m_ButtonBoardEquip.transform.localPosition;
			p.x = 0.0f;
			m_ButtonBoardEquip.transform.localPosition = p;

			m_ButtonBoardChange.gameObject.SetActive(false);
			m_ButtonBoardOpen.gameObject.SetActive(false);
			m_ButtonBoardRemove.gameObject.SetActive(false);
		} else if(tree.isExBoardMaxLv(slot))
		{
			//最大レベル
			m_LabelBoardName.text = sLv + exboard.lv.ToString() + " " + exboard.name;

			m_ButtonBoardChange.gameObject.SetActive(true);
			var p = m_ButtonBoardChange.transform.localPosition;
			p.x = fRightPos;
			m_ButtonBoardChange.transform.localPosition = p;

			m_ButtonBoardRemove.gameObject.SetActive(true);
			var p2 = m_ButtonBoardRemove.transform.localPosition;
			p2.x = fLeftPos;
			m_ButtonBoardRemove.transform.localPosition = p2;

			m_ButtonBoardEquip.gameObject.SetActive(false);
			m_ButtonBoardOpen.gameObject.SetActive(false);
		}else if (exboard != null)
		{
			m_LabelBoardName.text = sLv + exboard.lv.ToString() + " " + exboard.name;
			m_ButtonBoardChange.gameObject.SetActive(true);
			var p = m_ButtonBoardChange.transform.localPosition;
			p.x = 0.0f;
			m_ButtonBoardChange.transform.localPosition = p;
		
			m_ButtonBoardRemove.gameObject.SetActive(true);
			var p2 = m_ButtonBoardRemove.transform.localPosition;
			p2.x = fLeftPos2;
			m_ButtonBoardRemove.transform.localPosition = p2;

			m_ButtonBoardOpen.gameObject.SetActive(true);
			var p3 = m_ButtonBoardOpen.transform.localPosition;
			p3.x = fRightPos2;
			m_ButtonBoardOpen.transform.localPosition = p3;

			m_ButtonBoardEquip.gameObject.SetActive(false);
		}else{
			m_LabelBoardName.text=Singleton<MessageManager>.I.GetMessage(Message.Common_msg.EX_BOARD_NO_SET);
			m_ButtonBoardChange.gameObject.SetActive(true);
			var p = m_ButtonBoardChange.transform.localPosition;
			p.x = fRightPos;
			m_ButtonBoardChange.transform.localPosition = p;
			m_ButtonBoardRemove.gameObject.SetActive(true);
			var p2 = m_ButtonBoardRemove.transform.localPosition;
			p2.x = fLeftPos;
			m_ButtonBoardRemove.transform.localPosition = p2;

			m_ButtonBoardEquip.gameObject.SetActive(false);
			m_ButtonBoardOpen.gameObject.SetActive(false);

		}


		m_ExBoard = exboard;



	}

	public void Open()
	{
		if (isOpened) return;
		// The background takes the panel's width, then slides to a local y equal to its height
		// over 0.5 seconds; the open flag is set only in the tween's completion.
		bg.width = (int)panel.width;
		iTween.MoveTo(gameObject,
		              iTween.Hash("y",bg.height, "islocal", true, "time", 0.5f, "oncomplete", (Action)(() =>
		              {
			isOpened = true;
		})));
		
	}

	public void Close(Action onComplete = null,bool forceClose = false)
	{
		// forceClose slides the panel down even if it never finished opening.
		if (!isOpened && (!forceClose)) return;
		// Cleared before the tween, so buttons stop reacting while the panel slides down to y
		// -100.
		isOpened = false;
		iTween.MoveTo(gameObject,
		              iTween.Hash("y", -100f, "islocal", true, "time", 0.5f, "oncomplete", (Action)(() =>
		              {
			if (onComplete != null) onComplete();
			
		})));
		

	}

	void OnButton(GameObject buttonObj)
	{
		if (!isOpened) return;

		// Buttons are told apart by GameObject name, so an object whose name matches no case does
		// nothing.
		switch (buttonObj.name)
		{
			
			case "Button Board Change":


				if (m_OnClick != null) m_OnClick(ResultType.ChangeBoard);
			break;

			case "Button Board Equip":
				
				
				// Equip reports ChangeBoard, the same as Change.
				if (m_OnClick != null) m_OnClick(ResultType.ChangeBoard);
			break;

			case "Button Board Open":

				if (m_OnClick != null) m_OnClick(ResultType.OpenSkill);


				
				break;

			case "Button Board Remove":
			// Remove needs a callback and a stored board with a nonzero UfId. The owner hears
			// RemoveBoard only if the player answers Yes to a dialog that names the board.
			if (m_OnClick != null && m_ExBoard!=null && m_ExBoard.UfId!=0)
				Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo,
				                                        string.Format(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.EX_BOARD_REMOVE_QUESTION), m_ExBoard.name),
				                                        (sel) => { if (sel == Dialog.Result.Yes) { m_OnClick(ResultType.RemoveBoard); } }
				                                        );

				break;

			default:
				break;
		}
	}

	void Update()
	{
	}
}
