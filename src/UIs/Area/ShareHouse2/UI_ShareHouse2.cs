/*
 * Extends the share-house SNS screen so the Status2 and VisitorList footer tabs each load their
 * own panel from Resources, attach it under the UI root, open it with the shared close handler and
 * record it as the current panel. Every other tab falls through to the base implementation, and
 * the footer is moved to the origin afterwards in every case.
 */
using System;
using UnityEngine;
using Message;

public class UI_ShareHouse2Sns : UI_ShareHouseSns
{
#region Protected Method
	protected override void OpenUI(UI_ShareHouseSnsFooterButton.Type type, Action onOpenComplete)
	{
		switch (type)
		{
			case UI_ShareHouseSnsFooterButton.Type.Status2:
			{
				var sharehouse2 = Resources.Load("UI/Prefabs/Area/ShareHouse2/UI_ShareHouseStatus");
				var instance = (GameObject)Instantiate(sharehouse2);
				instance.transform.SetParent(m_UIRoot, false);
				var ui = instance.GetComponent<UI_ShareHouse2Status>();
				ui.Open(OnClose, onOpenComplete);
				m_CurrentUIComponent = ui;
			}
			break;

			case UI_ShareHouseSnsFooterButton.Type.VisitorList:
			{
				var sharehouse2 = Resources.Load("UI/Prefabs/Area/ShareHouse2/UI_ShareHouseVisitorList");
				var instance = (GameObject)Instantiate(sharehouse2);
				instance.transform.SetParent(m_UIRoot,false);
				var ui = instance.GetComponent<UI_ShareHouse2VisitorList>();
				ui.Open(OnClose, onOpenComplete);

				m_CurrentUIComponent = ui;
			}
			break;

			default:
			{
				base.OpenUI(type, onOpenComplete);
			}
			break;
		}

		OnMoveFooter(Vector3.zero);
	}
#endregion
}
