/// <summary>
/// 暗闇状態.
/// </summary>
public class CharacterStatusDarkness : CharacterStatus
{
	/// <summary>
	/// Fallback duration, used when the hit gives none or the computed time is below 1.
	/// </summary>
	private const float			effectTimeDefault	= 15.0f;

	private DarknessScreenEffect screenEffect = null;
	private float				effectTime		= 0.0f;

	/// <summary>
	/// Sets the attacker-based time-up rate before the shared setup, so the private Setup scales by
	/// it. The override below does not set it and uses whatever rate is already held.
	/// </summary>
	public void Setup(Character owner, AttackTable.HitData hit, StageObject attacker)
	{
		SetBadStatusTimeUpRate(owner, attacker);
		this.Setup(owner, hit);
	}
	/// <summary>
	/// ステータス設定
	/// </summary>
	/// <param name="owner">対象キャラ.</param>
	/// <param name="hit">被ダメージ情報.</param>
	public override void Setup(Character owner, AttackTable.HitData hit)
	{
		float time = CharacterStatusDarkness.effectTimeDefault;

		if (hit != null)
		{
			// Num1 takes priority over statVal2. When neither is positive the default of 15 is
			// kept.
			if ( hit.Num1 > 0.0f )
			{
				time	= (float)hit.Num1;
			}
			else if( hit.statVal2 > 0	)
			{
				time	= hit.statVal2;
			} 
		}
		
		this.Setup(owner, time);
	}

	public void Setup(Character owner, AttackTable.HitData hit, int weaponParamStatVal1 , int weaponParamStatVal2 , StageObject attacker)
	{
		float time = CharacterStatusDarkness.effectTimeDefault;

		// Only weaponParamStatVal2 can change the time here; the hit's own numbers are not
		// consulted for it.
		if( weaponParamStatVal2 > 0	)
		{
			time	= weaponParamStatVal2;
		}

		SetBadStatusTimeUpRate(owner, attacker);
		this.Setup(owner, time);
	}

	private void Setup(Character owner, float time)
	{
		// The duration is scaled by the time-up rate: time 10 with a rate of 0.5 gives 15.
		this.effectTime		= time * ( 1.0f + badStatusTimeUpRate );
		// No hit parameter is in scope here, so this passes the inherited hit field.
		base.Setup(owner, hit, 232);

        this.statusId = 17;

		// Tints the owner black; OnDestroy removes the tint.
		owner.SetStatusColor( this, UnityEngine.Color.black );
		this.SetupScreenEffect();

	}

	protected override float GetDefaultTime()
	{
		// Computed times under 1 fall back to the default: an effectTime of 0.5 yields 15.
		return ( this.effectTime < 1.0f ) ? effectTimeDefault : this.effectTime ;
	}

	protected override float GetEffectTime()
	{
		return ( this.effectTime < 1.0f ) ? effectTimeDefault : this.effectTime ;
	}

	private void SetupScreenEffect()
	{
		if (!this.CanCreateScreenEffect ())
		{
			return;
		}

		// Keeps to one overlay per status instance.
		if (this.screenEffect != null)
		{
			return;
		}

		this.screenEffect = ((UnityEngine.GameObject)UnityEngine.Object.Instantiate(UnityEngine.Resources.Load("Common/Prefabs/DarknessScreenEffect"))).GetComponent<DarknessScreenEffect>();

		this.screenEffect.transform.parent = Singleton<UIManager>.I.UIScreenEffect.transform;
		this.screenEffect.transform.localPosition = new UnityEngine.Vector3(0.0f, 0.0f , 2.0f );
		this.screenEffect.transform.localRotation = UnityEngine.Quaternion.identity;
		this.screenEffect.transform.localScale = UnityEngine.Vector3.one;

		this.screenEffect.parentPanel = Singleton<InGameManager>.I.InGameUI.panel;
		this.screenEffect.owner = this.owner;

		// Tweens from 30 down to 1.5, calling OnUpdateDarkness on the overlay each step to fade
		// the darkness in. CleanupScreenEffect runs the reverse tween.
		iTween.ValueTo(
			this.screenEffect.gameObject,
			iTween.Hash(
				new object[] {
					"from", 30.0f,
					"to", 1.5f,
					"easetype", iTween.EaseType.easeOutQuad,
					"onupdate", "OnUpdateDarkness",
					"onupdatetarget", this.screenEffect.gameObject }));

		// Applies the all-AI visibility rule at once, without waiting for the next Update.
		this.UpdateScreenEffectActive ();
	}

	/// <summary>
	/// An overlay is created only for a non-enemy owner with a controller. That controller must be
	/// user-driven, unless every playable character is AI-driven.
	/// </summary>
	private bool CanCreateScreenEffect()
	{
		if (this.owner == null)
		{
			return false;
		}

		if (this.owner.controller == null)
		{
			return false;
		}

		if (this.owner.IsEnemy ())
		{
			return false;
		}

		bool forceFlag = false;

		if( Singleton<InGameManager>.IsValid () && Singleton<InGameManager>.I.IsAllPlayableModeAI())
		{
			forceFlag = true;
		}

		if (!this.owner.controller.IsUser () && forceFlag==false )
		{
			return false;
		}

		return true;
	}

	private void CleanupScreenEffect()
	{
		if (this.screenEffect != null)
		{
			iTween.ValueTo(
				this.screenEffect.gameObject,
				iTween.Hash(
					new object[] {
						"from", 1.5f,
						"to", 30.0f,
						"easetype", iTween.EaseType.easeOutQuad,
						"onupdate", "OnUpdateDarkness",
						"onupdatetarget", this.screenEffect.gameObject,
						"oncomplete", "OnCompleteRemove",
						"oncompletetarget", this.screenEffect.gameObject }));

			// The field is cleared at once while the tweened object removes itself through
			// OnCompleteRemove, so a later setup can build a fresh overlay.
			this.screenEffect = null;
		}
	}

	/// <summary>
	/// スクリーンエフェクトの有効を管理.
	/// </summary>
	private void UpdateScreenEffectActive()
	{
		// Only in all-AI mode is the overlay forced on for myChara and off for everyone else.
		// Outside that mode its active state is left alone.
		if( Singleton<InGameManager>.IsValid() && Singleton<InGameManager>.I.IsAllPlayableModeAI() )
		{
			if( Singleton<CharacterManager>.IsValid() && Singleton<CharacterManager>.I.myChara != owner )
			{
				if (this.screenEffect != null)
				{
					this.screenEffect.gameObject.TrySetActive(false);
				}
				return;
			}else
			{
				if (this.screenEffect != null)
				{
					this.screenEffect.gameObject.TrySetActive(true);
				}
				return;
			}
		}
	}

	protected override void Update()
	{
		// Visibility is re-checked every frame, before the base update.
		this.UpdateScreenEffectActive();
		base.Update();
	}

	/// <summary>
	/// 初期化時.
	/// </summary>
	protected override void OnEnable()
	{
		base.OnEnable();

		// スクリーンエフェクトの有効化
		if (this.screenEffect != null && this.CanCreateScreenEffect())
		{
			this.screenEffect.gameObject.SetActive(true);
		}
		else
		{
			// With no overlay, or an owner that no longer qualifies, this tries to create one.
			// SetupScreenEffect repeats the checks and returns early if an overlay already exists.
			this.SetupScreenEffect();
		}
	}
	
	/// <summary>
	/// 開放時.
	/// </summary>
	protected override void OnDisable()
	{
		base.OnDisable();
		
		// スクリーンエフェクトの無効化
		if (this.screenEffect != null)
		{
			this.screenEffect.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// ステータス終了時.
	/// </summary>
	protected override void OnDestroy()
	{
		base.OnDestroy();

		this.owner.RemoveStatusColor( this );

		// The overlay fades out rather than being destroyed immediately.
		this.CleanupScreenEffect();
	}

	public override void OnCompleteCharaChangeApper()
	{
		// Re-runs the enable logic after the character changes appearance, so the overlay is
		// restored.
		this.OnEnable();
	}
}
