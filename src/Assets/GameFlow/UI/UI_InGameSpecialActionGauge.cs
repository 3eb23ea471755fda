/*
 * Drives two gauge objects: a charge gauge shown while the rate is below 1 and not in action mode,
 * and an action gauge shown otherwise, each fed through its material's _Rate and _Color. Callers
 * push the current rate into SetGaugeRate. When the gauge first fills outside action mode during
 * the Playing stage state, it spawns an effect on the player's icon, optionally plays the charge
 * sound and starts a follow effect on the player. Later calls replay, move off-screen or destroy
 * that effect. Update pulses the action gauge's alpha while full or in action, and SetActiveGauge
 * toggles action mode and then always destroys the effect.
 */
using UnityEngine;

public class UI_InGameSpecialActionGauge :
	MonoBehaviour
{
	[SerializeField]
	GameObject m_chargeGauge;
	[SerializeField]
	GameObject m_actionGauge;
	/// <summary>
	/// White colour whose alpha Update rewrites every frame; it is only ever applied to the action
	/// gauge.
	/// </summary>
	Color m_activeColor = Color.white;

	bool m_IsAction = false;
	bool m_IsGaugeFull = false;
	float m_gaugeRate = 0.0f;
	/// <summary>
	/// Pulse phase in radians; it is reset to 0 whenever the effect is played, so the pulse
	/// restarts at alpha 0.75.
	/// </summary>
	float m_activeGaugeTime = 0.0f;
	EffectController m_gaugeFullEffect = null;

	void Destroy()
	{
		DestroyEffect();
	}

	void Update()
	{
		if (m_IsAction || m_IsGaugeFull)
		{
			// Adds 2π per second of DeltaTime3D, so the alpha runs 0.5–1.0 once per second; after
			// 0.25 s the phase is π/2 and alpha is 1.0.
			m_activeGaugeTime += Singleton<TimeManager>.I.DeltaTime3D * Mathf.PI * 2.0f;
			float a = 0.75f + 0.25f * Mathf.Sin(m_activeGaugeTime);
			m_activeColor.a = a;
			if (m_actionGauge.renderer != null)
			{
				m_actionGauge.renderer.material.SetColor( "_Color", m_activeColor );
			}
		}
	}

	public void SetGaugeRate( float rate, bool isPlayChargeSE, bool isGaugeView=true )
	{
		m_gaugeRate = rate;
		// Exactly 1.0 and anything above it count as full.
		m_IsGaugeFull = rate >= 1.0f;

		// The action gauge is shown exactly when the charge gauge is not, and both stay hidden
		// when isGaugeView is false.
		m_chargeGauge.gameObject.SetActive( (!m_IsAction && !m_IsGaugeFull)?( isGaugeView ):( false ) );
		m_actionGauge.gameObject.SetActive( (!m_chargeGauge.gameObject.activeSelf)?( isGaugeView ):( false ) );

		if (m_IsAction || m_IsGaugeFull)
		{
			if ( m_actionGauge.renderer != null )
			{
				m_actionGauge.renderer.material.SetFloat( "_Rate", rate );
				// Colour is reset to opaque white here, and Update applies the pulsing alpha again
				// on the next frame.
				m_actionGauge.renderer.material.SetColor( "_Color", Color.white );
			}
		}
		else
		if ( m_chargeGauge.renderer != null )
		{
			m_chargeGauge.renderer.material.SetFloat( "_Rate", rate );
			Color c = (m_IsGaugeFull)?( Color.white ):( Color.gray );
			m_chargeGauge.renderer.material.SetColor( "_Color", c );
		}

		// The effect is only created while the field is null; once it exists, the else branch
		// manages it on each later call.
		if ( m_gaugeFullEffect == null && m_IsGaugeFull && !m_IsAction )
		{
			bool canPlayGaugeFullEffect = false;
			if ( Singleton<StageManager>.IsValid() && Singleton<StageManager>.I.GetStageStateId() == StageManager.StateID.Playing )
			{
				canPlayGaugeFullEffect = true;
			}

			Player player = Singleton<CharacterManager>.I.myChara as Player;
			if ( player != null && Singleton<InGameManager>.I.IsValidLayoutChange() )
			{
				if ( canPlayGaugeFullEffect == true )
				{
					DestroyEffect();
					m_gaugeFullEffect = Singleton<EffectManager>.I.Create( QuestGenerateModel.ActionSkill.SpecialActionGaugeEffectId );
					if ( m_gaugeFullEffect != null )
					{
						m_gaugeFullEffect.Parent = Singleton<InGameManager>.I.InGameUI.myCharaIcon.transform;
						m_gaugeFullEffect.LocalScale = Vector3.one;
						// The effect is turned 180° about Y when the minimap is on the left, the
						// same rule ResetPosition applies.
						m_gaugeFullEffect.LocalRotation = ( !Singleton<GlobalDataManager>.I.m_Config.IsMiniMapLeft )?( Quaternion.identity ):( Quaternion.AngleAxis( 180.0f, Vector3.up ) );
						m_gaugeFullEffect.LocalPosition = new Vector3( 0.0f, 0.0f, Singleton<InGameManager>.I.InGameUI.myCharaIcon.transform.localPosition.z - 10.0f );
						m_gaugeFullEffect.PlayDefault();

						if ( isPlayChargeSE )
						{
							Singleton<SoundManager>.I.PlaySplitSE(QuestGenerateModel.ActionSkill.SpecialSkillChargeSE);
						}

						player.PlayEffectFollow( QuestGenerateModel.ActionSkill.SpecialActionGaugePlayerEffectId );
						m_activeGaugeTime = 0.0f;
					}
				}
			}
		}
		else
		if ( m_gaugeFullEffect != null )
		{
			Player player = Singleton<CharacterManager>.I.myChara as Player;
			// Returning, appearing or dead players lose the effect, and the early return stops it
			// being replayed in the same call.
			if ( player != null && (player.IsReturning || player.IsAppearing || player.IsDead()) )
			{
				// 帰還・最初の出現の演出が始まったなら破棄する
				DestroyEffect();
				return;
			}

			if ( m_IsGaugeFull == false )
			{
				// ゲージが足りないなら破棄する
				DestroyEffect();
			}
			else
			if ( m_gaugeFullEffect.gameObject.activeSelf == false )
			{
				// ゲージが足りているなら表示する
				m_gaugeFullEffect.PlayDefault();
				m_activeGaugeTime = 0.0f;
			}
			else
			{
				// ゲージが足りているなら表示状態にする
				m_gaugeFullEffect.LocalPosition = new Vector3(
					((!isGaugeView)?( Singleton<UIManager>.I.ScreenWidth * -2.0f ):( 0.0f )),
					0.0f,
					Singleton<InGameManager>.I.InGameUI.myCharaIcon.transform.localPosition.z - 10.0f
				);
			}
		}
	}

	public void SetActiveGauge( bool isActive, bool isPlayChargeSE )
	{
		// Repeated calls with the same value do nothing, so they neither re-evaluate the gauge nor
		// destroy the effect.
		if ( m_IsAction == isActive )
		{
			return;
		}

		m_IsAction = isActive;
		SetGaugeRate( m_gaugeRate, isPlayChargeSE );

		// Runs after SetGaugeRate, so an effect that call just created is removed at once; the
		// next SetGaugeRate with a full gauge recreates it.
		DestroyEffect();
	}

	public void ResetPosition()
	{
		// Only the z sign depends on the minimap side; x and y are fixed.
		if ( Singleton<GlobalDataManager>.I.m_Config.IsMiniMapLeft )
		{
			m_chargeGauge.transform.localPosition = new Vector3( -2.0f, -0.5f, 1.0f );
			m_actionGauge.transform.localPosition = new Vector3( -2.0f, -0.5f, 1.0f );
		}
		else
		{
			m_chargeGauge.transform.localPosition = new Vector3( -2.0f, -0.5f, -1.0f );
			m_actionGauge.transform.localPosition = new Vector3( -2.0f, -0.5f, -1.0f );
		}

		if ( m_gaugeFullEffect != null )
		{
			m_gaugeFullEffect.LocalRotation = ( !Singleton<GlobalDataManager>.I.m_Config.IsMiniMapLeft )?( Quaternion.identity ):( Quaternion.AngleAxis( 180.0f, Vector3.up ) );
		}
	}

	public void DestroyEffect()
	{
		// If EffectManager is no longer valid, the reference is kept rather than cleared.
		if ( m_gaugeFullEffect != null && Singleton<EffectManager>.IsValid() )
		{
			Singleton<EffectManager>.I.Destroy( m_gaugeFullEffect, true );
			m_gaugeFullEffect = null;
		}
	}
}
