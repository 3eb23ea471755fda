/*
 * Judges a rapid-tap quick-time event in which each touch-up counts one tap. Success means
 * reaching a required count, which in coop grows with the number of other live players. Outside
 * coop, in a single-player room, or in ValidCoopMode, all counting and timing happen locally. In a
 * multi-player coop room, guests buffer their taps and send them to the host each sync period. The
 * host adds them to its own count, broadcasts the total back, runs the timer and success check
 * alone, and broadcasts the final result from EndJudge; guests apply that result through
 * HandleCoop.
 */
using UnityEngine;

public class QuickTimeEventMultyTap : QuickTimeEventBase {
	private int m_tapNum = 0;
	private int m_coopTapNum = 0;
	private int m_successTapNum = 10;
	private int m_activeUserNum = 0;
	private const float COOP_UPDATE_TIME = 0.3f;
	private float m_coopUpdateTime = 0f;
	
	public bool ValidCoopMode { get; set; }
	
	public override void StartJudge( QuestGenerateModel.CommandEventResourceInfo command ) {
		base.StartJudge( command );
		ResetCoopTime();
		Gesture.onTouchUpE += OnShortTap;
		// command must be non-null here. A requiredNum of zero or less falls back to 10 taps.
		m_successTapNum = command.requiredNum > 0 ? command.requiredNum : 10;
		
		if( ValidCoopMode == true ) { return; }
		
		if ( Singleton<CoopManager>.I.IsCoop ) {
			// 表示するために、最初にアクティブなやつ目標タップ回数に加算しておく
			int playing_user_num = Singleton<CharacterManager>.I.SearchAliveUserPlayers().Count;
			// Counts the other alive user players, excluding the local one. GetSuccessTapNum
			// scales the requirement by this number.
			m_activeUserNum = playing_user_num > 0 ? playing_user_num - 1 : 0;
		}
	}
	
	public override void EndJudge() {
		base.EndJudge();
		Gesture.onTouchUpE -= OnShortTap;
		if( ValidCoopMode == true ) { return; }
		
		// Only the host broadcasts the final result; guests end judging when that packet arrives.
		if ( Singleton<CoopManager>.I.IsCoop && Singleton<CoopManager>.I.IsRoomOwner() ) {
			Coop_Model_QuickTimeEventJudgeEnd model = new Coop_Model_QuickTimeEventJudgeEnd();
			model.qteId = m_commandInfo.id;
			model.qteType = m_commandInfo.type;
			model.isSuccess = IsSuccess();
			model.dest_object_id = 1000;
			Singleton<CoopManager>.I.SendInGameStatePacketBroadcast( model, true );
		}
	}
	
	protected override void OnShortTap( Vector2 pos ) {
		if ( !IsJudgeEnd() && m_IsExistValidPlayer ) {
			// A guest in a multi-player coop room holds its taps in m_coopTapNum until SendTapNum
			// forwards them. Its bar moves only when the host's total comes back.
			if( Singleton<CoopManager>.I.IsCoop && !Singleton<CoopManager>.I.IsRoomOwner() && !Singleton<CoopManager>.I.IsSinglePlayer() && !ValidCoopMode ) {
				m_coopTapNum ++;
			} else {
				m_tapNum ++;
				SetTapRate();
			}
		}
	}
	
	public override void UpdateJudge() {
		// Every client in a multi-player coop room, host included, sends once per sync period: the
		// host sends its total, and a guest sends its pending taps.
		if( IsJudgeEnd() == false && Singleton<CoopManager>.I.IsCoop && !Singleton<CoopManager>.I.IsSinglePlayer() && !ValidCoopMode ) {
			m_coopUpdateTime -= Singleton<TimeManager>.I.DeltaTime3D;
			if ( m_coopUpdateTime < 0 ) {
				SendTapNum();
			}
		}

		// Success is recomputed before the countdown step, so EndJudge broadcasts the value
		// computed in that same frame.
		if ( !Singleton<CoopManager>.I.IsCoop || Singleton<CoopManager>.I.IsSinglePlayer() || Singleton<CoopManager>.I.IsRoomOwner() || ValidCoopMode ) {
			m_IsSuccess = m_tapNum >= GetSuccessTapNum();
			base.UpdateJudge();
		}
	}
	
	public override void HandleCoop( Coop_Model_Base model ) {
		switch( model.packet_type ) {
			case PACKET_TYPE.QTE_JUDGE_UPDATE:
				Coop_Model_QuickTimeEventJudgeUpdate updateModel = model as Coop_Model_QuickTimeEventJudgeUpdate;
				if ( updateModel != null ) {
					RecieveCoopUpdate( updateModel );
				}
				break;
			case PACKET_TYPE.QTE_JUDGE_END:
				Coop_Model_QuickTimeEventJudgeEnd finishModel = model as Coop_Model_QuickTimeEventJudgeEnd;
				if ( finishModel != null ) {
					RecieveCoopEnd( finishModel );
				}
				break;
		}
	}
	
	public override bool IsAlwaysSendJudge() {
		if ( Singleton<CoopManager>.IsValid()
			&& Singleton<CoopManager>.I.IsCoop
			&& Singleton<CoopManager>.I.IsRoomOwner() 
			&& !ValidCoopMode ) {
			return true;
		}
		return false;
	}
	
	private void SendTapNum() {
		if ( !Singleton<CoopManager>.I.IsCoop || Singleton<CoopManager>.I.IsSinglePlayer() || ValidCoopMode ) { return; }
		
		Coop_Model_QuickTimeEventJudgeUpdate model = new Coop_Model_QuickTimeEventJudgeUpdate();
		model.qteId = GetId;
		model.qteType = Get_Type;
		model.dest_object_id = 1000;
		
		// A guest clears its pending count after sending, and the host adds what it receives. For
		// example, a guest tapping 3 times in a period raises the host's count by 3, and guests
		// then copy the host's total.
		if ( Singleton<CoopManager>.I.IsRoomOwner() ) {
			model.updateNum = m_tapNum;
			Singleton<CoopManager>.I.SendInGameStatePacketBroadcast( model, true );
		} else {
			model.updateNum = m_coopTapNum;
			m_coopTapNum = 0;
			Singleton<CoopManager>.I.SendInGameStatePacketToHost( model, true );
		}

		ResetCoopTime();
	}
	
	/// <summary>
	/// 共闘の同期用の時間をリセットする.
	/// </summary>
	private void	ResetCoopTime() {
		if ( m_commandInfo == null ) {
			return;
		}

		// Sync period is a tenth of the judge time, capped at 0.3 s: a 2 s judge gives 0.2 s and a
		// 5 s judge gives 0.3 s.
		float coopUpdatePeriodTime = m_commandInfo.Time * 0.1f;			///< 判定時間の10％
		
		m_coopUpdateTime = coopUpdatePeriodTime > COOP_UPDATE_TIME ? COOP_UPDATE_TIME : coopUpdatePeriodTime;
	}
	
	private void RecieveCoopUpdate( Coop_Model_QuickTimeEventJudgeUpdate model ) {
		if ( model == null ) { return; }
		if ( model.qteId != GetId || model.qteType != Get_Type ) { return; }
		
		if ( Singleton<CoopManager>.I.IsRoomOwner() ) {
			m_tapNum += model.updateNum;
		} else {
			m_tapNum = model.updateNum;
		}
		SetTapRate();
	}

	private void RecieveCoopEnd( Coop_Model_QuickTimeEventJudgeEnd model ) {
		// Ignored on the host, which produced this result itself.
		if ( model == null || Singleton<CoopManager>.I.IsRoomOwner() ) { return; }
		if ( model.qteId != GetId || model.qteType != Get_Type ) { return; }
		m_IsSuccess = model.isSuccess;
		// A success fills the bar to 100% even if the guest's last received count was lower.
		if ( m_IsSuccess && m_eventUI != null ){
			m_eventUI.SetTapRate( 1f );
		}
		EndJudge();
	}	
	
	private void SetTapRate() {
		// The rate can exceed 1 once taps pass the requirement, and it is passed to the UI
		// unclamped.
		float rate = (float)m_tapNum / (float)GetSuccessTapNum();
		if ( m_eventUI != null ) {
			m_eventUI.SetTapRate( rate );
		}
	}
	
	private int	GetSuccessTapNum() {
		if ( !Singleton<CoopManager>.I.IsCoop || ValidCoopMode ) {
			return m_successTapNum;
		}
		
		int connect_user_num = Singleton<CoopManager>.I.GetAccessUserNum();
		
		// currentAliveUserNumは減らないので、切断したらその分減らす
		if ( m_activeUserNum > connect_user_num ) { m_activeUserNum = connect_user_num; }

		// Requirement is the base plus base × other players × rate, converted by Util.Ftoi. For
		// example, a base of 10 with 2 others and a rate of 0.5 gives 10 + 10 = 20.
		int successTapNum = m_successTapNum + Util.Ftoi((float)m_successTapNum * (float)m_activeUserNum * Singleton<GlobalDataManager>.I.m_Player.info.coopQTECommandRequireNumRate);
		return successTapNum;
	}
	 
}
