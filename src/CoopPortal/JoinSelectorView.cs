/*
 * View where the player, having chosen a quest, picks how to join: create a room, search public
 * rooms, random match, enter a room number or join a follower's room. Show takes the QuestModel
 * and fills QuestInfo. It may then play a raid boss destruction sequence followed by a raid reward
 * dialog, and the back key binding is disabled while each one runs. Every button sends a
 * SelectJoinModeViewEvent, or a SelectQuestViewEvent for back. CreateRoomStatus model events drive
 * a wait dialog and the frontal collider, and m_IsRecvEvent makes a hidden or suspended view
 * ignore them.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using CoopPortal;
using Message;

namespace CoopPortal
{
	/// <summary>
	/// ルーム選択用ビュー.
	/// </summary>
	public class JoinSelectorView : StackableViewBase
	{
		public const string AssetPath = "UI/Prefabs/Coop/JoinSelectorView";

		[SerializeField] private QuestInfo m_QuestInfo = null;
		[SerializeField] private GameObject m_HeaderRoot = null;
		[SerializeField] private GameObject m_FooterRoot = null;
		[SerializeField] private GameObject m_ButtonRoot = null;
		[SerializeField] private GameObject m_RandomButton = null;
		[SerializeField] private GameObject m_BackButton = null;

		private bool m_IsRecvEvent = true;

		public override void RecvModelEvent(ModelEventBase evBase)
		{
			if (m_IsRecvEvent == false)
				return;

			ModelEventId evId = evBase.GetEventId();
			switch (evId)
			{
				case (ModelEventId.CreateRoomStatus):
				{
					OnCreateRoomEvent(evBase);
					break;
				}
			}
		}

		public override IEnumerator Show(object param)
		{
			QuestModel quest = param as QuestModel;

			// A param that is not a QuestModel ends Show early, which leaves the UI unchanged and
			// skips the tween.
			if (null == quest)
				yield break;

			SetActiveUI(false);

			yield return StartCoroutine(ShowImpl(quest));

			yield return StartCoroutine(_MoveInMenu());
		}

		protected virtual IEnumerator ShowImpl(QuestModel quest)
		{
			m_IsRecvEvent = true;

			SetActiveUI(true);

			Setup(quest);

			// Held in a delegate so the reward dialog can run either at once or after the raid
			// boss sequence ends. It does nothing when the event holds no raid reward, and it
			// clears the stored reward after the dialog closes.
			System.Action onShowRewardItemsDialog = () => {

				if (quest.Event.HasRaidReward() == true)
				{
					SetBackButtonKeuBindingEnable(false);

					UI_RewardItemsDialog.LoadAndShow(
						this.transform.parent,
						quest.Event.GetRaidRewardData(), 
						() => {

							quest.Event.ClearRaidReward();
							SetBackButtonKeuBindingEnable(true);
						}
					);
				}
			};

			// The destruction sequence comes first and the reward dialog second. The dialog is
			// chained through onComplete so the two never overlap, and the back key stays disabled
			// during each.
			if (quest.Event.HasRaidBoss && quest.Event.RaidBoss.IsValidDestroyActData() == true)
			{
				SetBackButtonKeuBindingEnable(false);

				ShowRaidBossDestroyAct(
					raidBoss: quest.Event.RaidBoss, 
					onComplete: () => {

						SetBackButtonKeuBindingEnable(true);
						Util.SafeInvoke( onShowRewardItemsDialog );
					}
				);
			}
			else
			{
				Util.SafeInvoke( onShowRewardItemsDialog );
			}

			yield break;
		}

		public override IEnumerator Hide()
		{
			UI_WaitStatusDialog.CloseWaitStatusDialog();

			m_IsRecvEvent = false;
			SetActiveUI(false);

			yield break;
		}

		public override IEnumerator Suspend()
		{
			m_IsRecvEvent = false;
			SetActiveUI(false);

			yield break;
		}

		public override IEnumerator Resume()
		{
			m_IsRecvEvent = true;
			SetActiveUI(true);

			m_QuestInfo.UpdateRestrict();
			yield break;
		}
		
		protected virtual void SetActiveUI(bool isActive)
		{
			m_HeaderRoot.gameObject.SetActive(isActive);
			m_FooterRoot.gameObject.SetActive(isActive);
			m_ButtonRoot.gameObject.SetActive(isActive);

			// The random match button also requires CoopManager.isAutoMatchingOpen, so it can stay
			// hidden while the rest of the UI shows.
			m_RandomButton.SetActive(isActive && Singleton<CoopManager>.I.isAutoMatchingOpen);
		}

		private void Setup(QuestModel quest)
		{
			m_QuestInfo.Setup(quest);
		}

		private IEnumerator _MoveInMenu()
		{
			yield return StartCoroutine(TweenExecuter.ExecuteAll(gameObject));
		}

		private void OnButtonCreateRoom(GameObject button)
		{
			if (Singleton<TimeManager>.IsValid())
			{
				Singleton<TimeManager>.I.StartMeasurement(TimeMeasurementLogModel.TypeId.CoopRoom);
			}

			// The collider is raised before the event is sent, and OnCreateRoomEvent lowers it on
			// End or Failed.
			m_Manager.SetFrontalCollider(true);
			m_Manager.SendViewEvent(new SelectJoinModeViewEvent(PortalModel.JoinMode.CreateRoom), ControllerFilter.All);
		}
		
		private void OnButtonSearchRoom(GameObject button)
		{
			m_Manager.SendViewEvent(new SelectJoinModeViewEvent(PortalModel.JoinMode.PublicRoom), ControllerFilter.All);
		}

		private void OnButtonRandomMatch(GameObject button)
		{
			m_Manager.SendViewEvent(new SelectJoinModeViewEvent(PortalModel.JoinMode.RandomRoom), ControllerFilter.All);
		}

		private void OnButtonInputNumber(GameObject button)
		{
			m_Manager.SendViewEvent(new SelectJoinModeViewEvent(PortalModel.JoinMode.SpecificRoom), ControllerFilter.All);
		}

		private void OnButtonFollowerRoom(GameObject button)
		{
			m_Manager.SendViewEvent(new SelectJoinModeViewEvent(PortalModel.JoinMode.FollowerRoom), ControllerFilter.All);
		}

		private void OnButtonBack(GameObject button)
		{
			// Back sends -1 as the quest id instead of a real quest choice.
			m_Manager.SendViewEvent(new SelectQuestViewEvent(-1), ControllerFilter.All);
		}

		private void OnCreateRoomEvent(ModelEventBase evBase)
		{
			// Random matching statuses are ignored below, so this view shows no wait dialog,
			// collider change or failure dialog for them.
			CreateRoomStatusEvent ev = evBase as CreateRoomStatusEvent;

			// ランダムマッチングは特別扱い
			if( ev.JoinMode == PortalModel.JoinMode.RandomRoom )
				return;

			switch (ev.Status)
			{
				case (CreateRoomStatusEvent.StatusType.Begin):
				{
					m_Manager.SetFrontalCollider(true);
					UI_WaitStatusDialog.OpenWaitStatusDialog(UI_WaitStatusDialog.WaitStatus.CREATE_PARTY);
					break;
				}
				case (CreateRoomStatusEvent.StatusType.End):
				{
					UI_WaitStatusDialog.CloseWaitStatusDialog();
					m_Manager.SetFrontalCollider(false);
					break;
				}
				case (CreateRoomStatusEvent.StatusType.Failed):
				{
					UI_WaitStatusDialog.CloseWaitStatusDialog();
					m_Manager.SetFrontalCollider(false);

					Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, Singleton<MessageManager>.I.GetMessage(Common_msg.PORTAL_FAILED_CREATE_PARTY), null);
					break;
				}
			}
		}

		private const string RAID_BOSS_DESTROY_PREFAB_PATH = "UI/Prefabs/Coop/RaidBossDestroyActView";

		void ShowRaidBossDestroyAct(EventRaidBossData raidBoss, System.Action onComplete)
		{
			GameObject destroyActViewPrefab = Resources.Load(RAID_BOSS_DESTROY_PREFAB_PATH) as GameObject;

			// If the prefab or its RaidBossDestroyActView component is missing, onComplete runs at
			// once. The back key is then re-enabled and the reward dialog still follows.
			if (destroyActViewPrefab == null)
			{
				Util.SafeInvoke(onComplete);
				return;
			}

			GameObject destroyActViewInstance = Object.Instantiate(destroyActViewPrefab) as GameObject;

			RaidBossDestroyActView destroyActView = destroyActViewInstance.GetComponent<RaidBossDestroyActView>();

			if (destroyActView == null)
			{
				Util.SafeInvoke(onComplete);
				return;
			}

			destroyActView.transform.SetParent(this.transform);
			destroyActView.transform.localScale = Vector3.one;

			CoopQuestModel.RaidBoss.DestroyAct confData = raidBoss.Data.destroyAct as CoopQuestModel.RaidBoss.DestroyAct;

			// Once the asset is set up, CompleteShowRaidDestroyActEvent is sent before the
			// sequence starts. onComplete runs only when StartDestroyAct reports completion.
			destroyActView.SetupAsset(confData, () => {

				m_Manager.SendViewEvent(new CompleteShowRaidDestroyActEvent(), ControllerFilter.All);

				destroyActView.StartDestroyAct(() => {

					Util.SafeInvoke(onComplete);
				});

			});
		}

		protected void SetBackButtonKeuBindingEnable(bool bEnable)
		{
			// A back button without a UIKeyBinding is left untouched, and enabling or disabling it
			// is skipped without error.
			UIKeyBinding binding = m_BackButton.GetComponent<UIKeyBinding>();

			if (binding != null)
			{
				binding.enabled = bEnable;
			}
		}

	}
}
