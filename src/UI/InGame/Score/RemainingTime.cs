/*
 * Adds countdown warnings to the time display. Each Update pops the digit root when time crosses a
 * beat boundary, redraws the digits, fades the green and red extension levels, and tints the
 * digits and the optional red edge wave by how near time is to zero. CreateAlertWave must receive
 * all four sprites before the wave is toggled, since SetAlertWaveActive dereferences each one.
 */
using UnityEngine;

public class RemainingTime : InGameTime
{
	static readonly float WARNING_TIME = 5f;
	
	UISprite m_spriteWaveTop;
	UISprite m_spriteWaveLeft;
	UISprite m_spriteWaveRight;
	UISprite m_spriteWaveBottom;

	/// <summary>
	/// Countdown seconds; while positive, the matching level rises 4 per second, otherwise it
	/// falls, clamped to 0..1, so a full fade takes 0.25 s.
	/// </summary>
	float m_extendTimerAdd = 0;
	float m_extendTimerSub = 0;
	float m_extendGreenLevel = 0;
	float m_extendRedLevel = 0;

	bool m_isDispWave;
	bool m_isWaveActive;

	#region Create Wave
	public void CreateAlertWave(UISprite spriteWaveTop,
		UISprite spriteWaveLeft, UISprite spriteWaveRight, UISprite spriteWaveBottom
	) {
		m_isDispWave = true;
		m_spriteWaveTop = spriteWaveTop;
		m_spriteWaveLeft = spriteWaveLeft;
		m_spriteWaveRight = spriteWaveRight;
		m_spriteWaveBottom = spriteWaveBottom;
		SetAlertWaveActive( false );
	}
	#endregion

	#region Update
	public override void Update() {
		BeatTimeRoot();
		base.Update();
		UpdateExtendTimer();
		// Computed once per frame and shared by the digit tint and the wave.
		float waveLevel = GetAlertWaveLevel();
		UpdateTimeColor( waveLevel );
		UpdateAlertWave( waveLevel );
	}

	void UpdateExtendTimer() {
		if( m_extendTimerAdd > 0 ) {
			m_extendTimerAdd -= 1f * Singleton<TimeManager>.I.DeltaTimeUI;
			m_extendGreenLevel += 4f * Singleton<TimeManager>.I.DeltaTimeUI;
		} else {
			m_extendTimerAdd = 0;
			m_extendGreenLevel -= 4f * Singleton<TimeManager>.I.DeltaTimeUI;
		}
		m_extendGreenLevel = Mathf.Clamp( m_extendGreenLevel, 0f, 1f );

		if( m_extendTimerSub > 0 ) {
			m_extendTimerSub -= 1f * Singleton<TimeManager>.I.DeltaTimeUI;
			m_extendRedLevel += 4f * Singleton<TimeManager>.I.DeltaTimeUI;
		} else {
			m_extendTimerSub = 0;
			m_extendRedLevel -= 4f * Singleton<TimeManager>.I.DeltaTimeUI;
		}
		m_extendRedLevel = Mathf.Clamp( m_extendRedLevel, 0f, 1f );
	}

	float GetAlertWaveLevel() {
		// 0 or less gives 0 (no tint, wave hidden), 2.5 s gives 0.5 and 5 s or more gives -1.
		if( m_leastTime <= 0 ) {
			return 0f;
		} else if( m_leastTime < WARNING_TIME ) {
			return 1f - ( m_leastTime / WARNING_TIME );
		}
		return -1f;
	}

	void UpdateTimeColor( float waveLevel ) {
		Color color = new Color( 1f, 1f,1f, 1f );
        
		// Green extension wins over red, and red wins over the warning tint; a waveLevel of 0.5
		// gives (1, 0.5, 0.5).
		if( m_extendGreenLevel > 0 ) {
			color.r = color.b = 1f - m_extendGreenLevel;
		} else if( m_extendRedLevel > 0 ) {
			color.g = color.b = 1f - m_extendRedLevel;
		} else if( waveLevel > 0 ) {
			color.b = color.g = 1f - waveLevel;
		}

		foreach( var num in m_timeNums) {
			num.SetColor( color );
		}
		m_spriteNumColon.color = color;
		m_spriteNumPeriod.color = color;
	}

	void UpdateAlertWave(float waveLevel) {
		if( !m_isDispWave ) {
			return;
		}

		if( waveLevel > 0 ) {
			if( !m_isWaveActive ) {
				SetAlertWaveActive( true );
			}

			float panelWidth = Singleton<InGameManager>.I.InGameUI.panelWidth;
			float panelHeight = Singleton<InGameManager>.I.InGameUI.panelHeight;
			Color color = new Color( 1f, 0f, 0f, 1f );
			// Equals waveLevel, because this branch only runs while time is between 0 and
			// WARNING_TIME.
			color.a = 1f - ( m_leastTime / WARNING_TIME );

			if( m_spriteWaveTop != null ) {
				m_spriteWaveTop.color = color;
			}
			if( m_spriteWaveBottom != null ) {
				Vector3 localPos = m_spriteWaveBottom.transform.localPosition;
				// The bottom wave moves to a full panel height below center, and the top wave
				// keeps its position.
				localPos.y = panelHeight * -1f;
				m_spriteWaveBottom.transform.localPosition = localPos;
				m_spriteWaveBottom.color = color;
			}
			if( m_spriteWaveLeft != null ) {
				m_spriteWaveLeft.height = (int)panelHeight;
				Vector3 localPos = m_spriteWaveLeft.transform.localPosition;
				localPos.x = (int)( panelWidth * -0.5f );
				m_spriteWaveLeft.transform.localPosition = localPos;
				m_spriteWaveLeft.color = color;
			}
			if( m_spriteWaveRight != null ) {
				m_spriteWaveRight.height = (int)panelHeight;
				Vector3 localPos = m_spriteWaveRight.transform.localPosition;
				localPos.x = (int)( panelWidth * 0.5f );
				m_spriteWaveRight.transform.localPosition = localPos;
				m_spriteWaveRight.color = color;
			}
		} else if( m_isWaveActive ) {
			SetAlertWaveActive( false );
		}
	}

	void SetAlertWaveActive( bool flg ) {
		m_isWaveActive = flg;
		m_spriteWaveTop.gameObject.SetActive( flg );
		m_spriteWaveLeft.gameObject.SetActive( flg );
		m_spriteWaveRight.gameObject.SetActive( flg );
		m_spriteWaveBottom.gameObject.SetActive( flg );
	}

	void BeatTimeRoot() {
		// No pop happens while a green extension is counting down.
		if( m_extendTimerAdd > 0 ) {
			return;
		}
		// At 3 s or less, IsBeatTimer(5) fires at each 0.2 s step: from 2.41 to 2.39, (int)12.05 =
		// 12 differs from (int)11.95 = 11. Up to 5 s it fires every third of a second, and
		// otherwise every whole second.
		if( m_leastTime <= 3f ) {
			if( IsBeatTimer( 5f ) ) {
				StartBeatTime( 1.1f );
			}
		} else if( m_leastTime <= WARNING_TIME ) {
			if( IsBeatTimer( 3f )) {
				StartBeatTime( 1.05f );
			}
		} else if( IsBeatTimer() ) {
			StartBeatTime( 1.05f );
		}
	}

	bool IsBeatTimer( float scale = 1f ) {
		return (int)( m_prevRemainingTimeF * scale ) != (int)( m_leastTime * scale );
	}

	void StartBeatTime( float scale ) {
		// Stopping the named tween first lets a new pop restart from the larger scale instead of
		// fighting the running one.
		iTween.StopByName( m_timeObjRoot, "RemainingScale" );
		m_timeObjRoot.transform.localScale = Vector3.one * scale;

		iTween.ScaleTo( m_timeObjRoot.gameObject,
			iTween.Hash(
				"name", "RemainingScale",
				"scale", Vector3.one,
				"time", 0.5f
			) );
	}
	#endregion
}
