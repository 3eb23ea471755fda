/*
 * Damage trigger placed on the stage that hurts characters inside it and can be bound to one
 * enemy, chosen by the smonId in the placement's variable string. SetupQuestData parses that
 * "key:value|key:value" string into fields. Start relies on those fields: it finds the "root"
 * child and the collider, builds a sure-hit AttackCollision from the attack table, and turns
 * itself on at once unless an owner id was set. With an owner, Update keeps finding the matching
 * live enemy, can follow it, and switches the trigger on while that enemy exists (possibly after a
 * delay timer) and off when it is gone.
 */
using UnityEngine;
using System.Collections.Generic;

public class EnemyTriggerObject : AffectingObject
{
	#region 固定値
	private const string OBJECT_NAME = "root";
	#endregion

	#region プロパティ
	protected override bool IsIgnoreCharacter { get { return false; } }
	#endregion

	#region パラメータ json key
	/// <summary>
	/// Entries in generateData.variable are separated by '|' and each is "key:value"; for
	/// "smonId:12|onDelay:1.5" SetStageParam sets m_TargetSmonId to 12 and m_OnDelay to 1.5.
	/// </summary>
	private const string PARAM_EFFECT_ENEMY = "efIdOwner";
	private const string PARAM_EFFECT_ON_IGNORE_DELAY = "efIdOn";
	private const string PARAM_EFFECT_OFF = "efIdTurnOff";
	private const string PARAM_ENEMY_SMONID = "smonId";
	private const string PARAM_DAMAGE_INTERVAL = "interval";
	private const string PARAM_TRAIL_TYPE = "trail";
	private const string PARAM_DELAY_ON = "onDelay";
	private const string PARAM_ATTACKER = "atkr";
	private const string PARAM_BLOCK_PSV_CATEGORY = "blkPsvCtgy";
	private const string PARAM_BLOCK_STATUS_ID = "blkStts";
	private const string PARAM_REMOVE_AXE_BUNISH = "rmAxeBunish";
	#endregion

    #region クラス
    /// <summary>
    /// One-shot countdown lowered by TimeManager's 3D delta time that runs its callback on reaching
    /// zero; with time 1.5 and 0.5 per frame the callback runs on the third Update, and End(true)
    /// runs it at once.
    /// </summary>
    private class ObjectEnableTimer
    {
        #region メンバ変数
        private  bool m_IsCountDown = false;
        private float m_Counter = -1;
        private float m_Time = -1;
        private System.Action m_OnComplete = null;
        #endregion

        #region プロパティ
        public bool IsCount { get { return m_IsCountDown; } }
        #endregion

        #region 公開メソッド
        public ObjectEnableTimer(float time, System.Action onComplete)
        {
            m_Time = time;
            m_Counter = m_Time;
            m_OnComplete = onComplete;
            m_IsCountDown = true;
        }

        public void Update()
        {
            // Stopped, finished or non-positive timers do nothing here; a timer made with time 0
            // still reports IsCount true until End is called.
            if (!m_IsCountDown || m_Time <= 0 || m_Counter <= 0)
            {
                return;
            }
            m_Counter -= Singleton<TimeManager>.I.DeltaTime3D;
            if (m_Counter <= 0)
            {
                End();
            }
        }

        /// <summary>
        /// Callers pass false to cancel a pending enable without firing it; either way IsCount
        /// turns false.
        /// </summary>
        public void End(bool isDoingOnComplete = true)
        {
            if (isDoingOnComplete)
            {
                Util.SafeInvoke(m_OnComplete);
            }
            m_Counter = 0;
            m_IsCountDown = false;
        }
        #endregion
    }
	#endregion

	#region メンバ変数

    /// <summary>
    /// The default -1 turns the passive skill check off; the Dodge category also has its own
    /// bullet-ignore handling.
    /// </summary>
    private int m_BlockedPsvCategory = -1;
    /// <summary>
    /// Only values above 0 and below Refer.Status.Invalid are checked.
    /// </summary>
    private int m_BlockedStatusId = -1;

    /// <summary>
    /// A positive value switches on owner mode through m_IsCheckOwner.
    /// </summary>
    private int m_TargetSmonId = -1;
    private int m_OnEnableEffectIdIgnoreDelay = -1;
    private int m_OnDisenableEffectId = -1;
	private int m_TargetEffectId = -1;

	private Transform m_Root = null;
    private bool m_IsActive = false;
    /// <summary>
    /// Set when an axe hit removes the trigger; UpdateEnable then keeps it off until UpdateTarget
    /// drops the current owner and clears this flag.
    /// </summary>
    private bool m_IsEndCurrentOwner = false;
    private bool m_IsAttackerOwner = false;
    private bool m_IsTrail = false;
    private bool m_RemovedAxeBunish = false;

    private float m_OnDelay = 0;
    private ObjectEnableTimer m_OnDelayTimer = null;

    private Character m_Target = null;
    /// <summary>
    /// CreateEffect stores each effect it makes here, so the next OnEnableProcess or
    /// OnDisableProcess destroys whichever was made last.
    /// </summary>
    private EffectController m_TargetEffect = null;
	private AttackCollision m_AtkCollision = null;
    private Collider m_DamageCollider = null;

    /// <summary>
    /// True only after a positive smonId is parsed; without it Update stops before owner tracking
    /// and the trigger stays as Start left it.
    /// </summary>
    private bool m_IsCheckOwner = false;
	#endregion

	#region 生成メソッド
	protected override void Start()
	{
		base.Start();

        // SetAttackCollision adds its component onto this child, so the lookup comes first.
        m_Root = myTransform.FindChild(OBJECT_NAME);
		m_DamageCollider = myTransform.GetComponent<Collider>();
        SetAttackCollision(baseData as InGameManager.PlacementObject);

		// m_IsActive starts false, so in owner mode SetEnable(false) only hides the collider and
		// root and plays no off effect.
		SetEnable(!m_IsCheckOwner);
	}
	#endregion

	#region 公開メソッド
	/// <summary>
	/// Parses the same format as SetStageParam but keeps only the three effect keys with positive
	/// values, in string order and with duplicates; null data gives an empty list, and
	/// "efIdOwner:5|efIdOn:0|x" gives [5].
	/// </summary>
	public static List<int> GetPreLoadEffectIds(InGameManager.PlacementObject data)
	{
		List<int> ids = new List<int>();
		int effectId = -1;

		if ( data == null || data.generateData == null )
		{
			return ids;
		}

		string variable = data.generateData.variable;

		if ( !string.IsNullOrEmpty(variable) )
		{
			string[] variables = variable.Split('|');

			foreach( var v in variables )
			{
				if ( string.IsNullOrEmpty(v) )
				{
					continue;
				}

				string[] values = v.Split(':');
				if ( Util.Size(values) < 2 )
				{
					continue;
				}

				string key = values[ 0 ];
				switch ( key )
				{
					case PARAM_EFFECT_ENEMY:      // 敵に付与するエフェクトパラメータ
					{
						// A failed parse writes 0 to effectId, so a bad value is skipped instead
						// of reusing the previous id.
						int.TryParse(values[ 1 ], out effectId);
						if ( 0 < effectId )
						{
							ids.Add(effectId);
						}
					}
					break;
					case PARAM_EFFECT_OFF:       // エフェクトパラメータ (無効時)
					{
						int.TryParse(values[ 1 ], out effectId);
						if ( 0 < effectId )
						{
							ids.Add(effectId);
						}
					}
					break;
					case PARAM_EFFECT_ON_IGNORE_DELAY: // ターンオン時エフェクト (ディレイを無視して再生)
					{
						int.TryParse(values[ 1 ], out effectId);
						if ( 0 < effectId )
						{
							ids.Add(effectId);
						}
					}
					break;
				}
			}
		}
		return ids;
	}

	public override void SetupQuestData(InGameManager.PlacementObject data)
	{
		base.SetupQuestData(data);
		// Start reads these fields, so this has to run before Start for owner mode to apply.
		SetStageParam(data);
	}

    /// <summary>
    /// An id below 1 or a null target returns null and leaves m_TargetEffect unchanged; otherwise
    /// the effect follows the target's transform at its lossyScale.
    /// </summary>
    protected EffectController CreateEffect(int id, StageObject target)
	{
        if ( id < 1 || target == null )
		{
            return null;
		}
        Transform parent = target.myTransform;

        m_TargetEffect = Singleton<EffectManager>.I.Create(id, parent);
        if( m_TargetEffect != null ) 
		{
    		m_TargetEffect.LocalScale = parent.lossyScale;
            m_TargetEffect.Parent     = parent;
        }
        return m_TargetEffect;
    }

    /// <summary>
    /// The attack id must be positive, present in AttackTable and have a non-null first hit data;
    /// otherwise nothing is built and m_AtkCollision keeps its old value.
    /// </summary>
    private void SetAttackCollision( InGameManager.PlacementObject data )
    {
        if ( data == null || data.generateData == null || data.generateData.atkId <= 0 || ! AttackTable.Datas.ContainsKey(data.generateData.atkId) )
        {
            return;
        }
        AttackTable.Data attackData = AttackTable.Datas[ data.generateData.atkId ];
        if ( attackData == null || Util.Size(attackData.hitDatas) < 1 || attackData.hitDatas[ 0 ] == null )
        {
            return;
        }

        AttackTable.HitData hitData = attackData.hitDatas[0];
        int knockback = hitData.value;                      // 吹き飛ばし値

        int attackvalue = GetAttackValueFromGenerateData( 100 );        // 攻撃力の取得
        if ( m_AtkCollision != null )
        {
            Destroy( m_AtkCollision );
        }

        m_AtkCollision = m_Root.gameObject.AddComponent<AttackCollision>();

		// The infinite lifetime keeps this one collision for the object's whole life, and every
		// BeHurt call reuses it.
		m_AtkCollision.SetCollisionData( float.PositiveInfinity, attackvalue, knockback );
		m_AtkCollision.attack.IsSurehit = true;
        m_AtkCollision.hit = hitData;
        m_AtkCollision.SetupAttacker( this  );
    }

    protected override void Affect(TargetParam tParam)
	{
        if ( tParam == null || tParam.chara == null )
        {
            return;
        }
        AffectChara(tParam.chara);
    }

    private void AffectChara(Character chara)
    {
        chara.BeHurt(chara.GetWeakPointTransform().gameObject, m_AtkCollision );
    }

	protected override bool IsAffectTarget(TargetParam tParam)
	{
		if ( tParam == null )
		{
			return false;
		}

        return IsAffectTarget( tParam.chara, tParam.player );
	}

    /// <summary>
    /// Character checks run first, and the player check can only turn an accepting result into a
    /// rejection.
    /// </summary>
    private bool IsAffectTarget( Character chara, Player player )
    {
        bool isAffect = IsAffectTargetAsChara(chara);
        isAffect = IsAffectTargetAsPlayer(chara as Player, isAffect);
		return isAffect;
    }

    private bool IsAffectTargetAsChara(Character chara)
    {
        if ( chara == null || chara.IsDead() )
        {
            return false;
        }

        // バリアに弾かれたら当たり判定できない	
		if ( 0 <= m_BlockedPsvCategory )
        {
			// With the Dodge category, a character whose IsDeleteFieldBullet is true is told
			// through OnIgnoreBulletDamage and rejected; otherwise any passive skill in the
			// blocked category rejects it.
			if ( m_BlockedPsvCategory == (int)Refer.PassiveSkillCategory.Dodge &&
		        chara.IsDeleteFieldBullet())
			{
        	    chara.OnIgnoreBulletDamage();
				return false;
			}
			if ( chara != null )
        	{
			    if ( chara.GetPassiveSkill((Refer.PassiveSkillCategory)m_BlockedPsvCategory) != null )
			    {
			        return false;
			    }
        	}
		}

		// A blocked status counts when held directly or inside the MultiBuff container; for
		// DownCount, IsDownStatusBlock also rejects.
		if ( 0 < m_BlockedStatusId && m_BlockedStatusId < (int)Refer.Status.Invalid )
		{
        	if ( chara.GetStatus( (Refer.Status)m_BlockedStatusId ) != null )
			{
        		return false;
			}
        	CharacterStatus charaStatus = chara.GetStatus( Refer.Status.MultiBuff );
        	if ( charaStatus != null )
			{
        		CharacterStatusMultiBuff multiBuff = charaStatus as CharacterStatusMultiBuff;
        		if ( multiBuff.GetStatus( (Refer.Status)m_BlockedStatusId ) != null )
        		{
        		    return false;
        		}
			}
            if ( m_BlockedStatusId == (int)Refer.Status.DownCount && chara.IsDownStatusBlock )
            {
                return false;
            }
		}

        return true;
    }

    /// <summary>
    /// Only players get this check, and only when DownCount is blocked: a player with an
    /// HpConditionParamUp passive and an effective all-debuff-block condition is rejected.
    /// </summary>
    private bool IsAffectTargetAsPlayer(Player player, bool isAffect)
    {
        bool retValue = isAffect;

        if ( player == null )
        {
            return retValue;
        }

        if ( m_BlockedStatusId == (int)Refer.Status.DownCount )
        {
            PassiveSkill ps = player.GetPassiveSkill( Refer.PassiveSkillCategory.HpConditionParamUp );
            if ( CheckBlockDebuff(player, ps) )
            {
                retValue = false;
            }
        }
        return retValue;
    }

    private bool CheckBlockDebuff(Player player, PassiveSkill ps)
    {
        if ( ps == null || player == null )
        {
            return false;
        }

        List<PassiveSkillStatusRateCondition> conditions = player.passiveSkillStatusRateConditions;

        for ( int i = 0 ; i < Util.Size(conditions); i ++ )
        {
            if ( conditions[ i ] == null )
            {
                continue;
            }
            PassiveSkillStatusRateCondition c = conditions[ i ];
            // The first non-null condition that blocks all debuff statuses and is effective for
            // this player decides the result.
            if ( c.isAllBlockDebuffStatus && c.IsEffective(player))
            {
                return true;
            }
        }
        return false;
    }

	protected override void OnTriggerEnter(Collider collider)
	{
        // An accepted axe hit turns the trigger off and marks the owner as ended, so UpdateEnable
        // will not turn it back on; other colliders go to the base handling.
        if ( IsDeleteCollider(collider) )
        {
            m_IsEndCurrentOwner = true;
            SetEnable(false);
        }
        else
        {
            base.OnTriggerEnter(collider);
        }
	}

    protected override bool AddAttackPlayer(Character chara)
    {
        bool retValue = base.AddAttackPlayer(chara);
        // A character newly accepted by the base class is hurt at once if it passes the filters;
        // the base result is returned either way.
        if ( retValue && IsAffectTarget(chara, chara as Player) )
        {
            AffectChara(chara);
        }
        return retValue;
    }

    /// <summary>
    /// Accepts only when rmAxeBunish was 1, the collider has an AttackCollision with an attacker,
    /// an owner exists, the attacker's team differs from both the owner's and this object's, and
    /// the hit has effect AxeInvalid with statVal1 exactly 1.
    /// </summary>
    private bool IsDeleteCollider(Collider col)
    {
        if (! m_RemovedAxeBunish )
        {
            return false;
        }
        AttackCollision attack = col.gameObject.GetComponent<AttackCollision>();
        if ( attack == null )
        {
            return false;
        }

        if ( attack.Attacker == null )
        {
            return false;
        }
        if ( m_Target == null || m_Target.TeamID == attack.Attacker.TeamID || TeamID == attack.Attacker.TeamID )
        {
            return false;
        }

        AttackTable.HitData hit = attack.hit;
        if (hit == null)
        {
            return false;
        }
        if ( hit.effect != (int)Refer.Status.AxeInvalid )
        {
            return false;
        }
        if ( hit.statVal1 != 1 )
        {
            return false;
        }

        return true;
    }

    // エネーブルON・OFF設定
	private void SetEnable(bool _enable)
	{
        if ( m_OnDelayTimer != null )
        {
            m_OnDelayTimer.End(false);
        }
        // The process hooks run only on a real change, while the collider and root are set on
        // every call.
        if ( m_IsActive != _enable )
        {
            if ( _enable )                  // 有効化するタイミング
            {
                OnEnableProcess();
            }
            else                           // 無効化するタイミング
            {
                OnDisableProcess();
            }
        }
        m_IsActive = _enable;

       	if ( m_DamageCollider != null ) 
        {
			m_DamageCollider.enabled = m_IsActive;
        }

        if ( m_Root != null && m_Root.gameObject != null )
        {
   			m_Root.gameObject.SetActive(m_IsActive);
        }
    }

    private void SetOnEnableWithDelay(float delay)
    {
        if ( m_OnDelayTimer != null )
        {
            m_OnDelayTimer.End(false);
        }
        // The turn-on effect plays on this object at once; enabling waits for the timer that
        // Update advances.
        CreateEffect(m_OnEnableEffectIdIgnoreDelay, this);

        if (0 < delay)
        {
            m_OnDelayTimer = new ObjectEnableTimer(delay, () => SetEnable(true));
            return;
        }
    }

    // enableがtrueになった時に行われる
    protected virtual void OnEnableProcess()
	{
        if ( m_TargetEffect != null )
        {
            Singleton<EffectManager>.I.Destroy( m_TargetEffect, true );
            m_TargetEffect = null;
        }
        if ( m_Target != null )
        {
            CreateEffect( m_TargetEffectId, m_Target );
        }
	}

    // enableがfalseになった時に行われる
    protected void OnDisableProcess()
	{
        if ( m_TargetEffect != null )
        {
            Singleton<EffectManager>.I.Destroy( m_TargetEffect, true );
            m_TargetEffect = null;
        }
       
        CreateEffect( m_OnDisenableEffectId, this );

        // The index stays 0, so each RemoveAttackPlayer call has to shrink m_TargetParams for the
        // loop to end.
        for (int i = 0; i < m_TargetParams.Count;)
        {
            RemoveAttackPlayer(i);
        }
	}

	protected override void Update()
	{
		base.Update();
		if( !Singleton<InGameManager>.IsValid() ||
			!Singleton<CharacterManager>.IsValid() ||
			!Singleton<StageManager>.IsValid() )
		{
			return;
		}

		if ( !Singleton<StageManager>.I.IsPlaying() )
		{
			return;
		}

        if (! m_IsCheckOwner)
        {
            return;
        }

        if ( m_OnDelayTimer != null )
        {
            m_OnDelayTimer.Update();
        }
        UpdateTarget();
        UpdateEnable();
    }

    private void UpdateTarget()
    {
        // A held target is kept while its object is active or it is not dead; only an inactive,
        // dead target is dropped, which also clears m_IsEndCurrentOwner.
        if ( m_Target != null )
        {
            if ( m_Target.gameObject.activeInHierarchy )
            {
                return;
            }
            if (! m_Target.IsDead() )
            {
                return ;
            }
        }
        m_Target = null;
        m_IsEndCurrentOwner = false;

        // Accepts an active, living character whose stage enemy smonId equals m_TargetSmonId and
        // stores it in m_Target; with no match m_Target stays null.
        Singleton<CharacterManager>.I.GetOneValidChara( (chara) => {
            if ( chara == null )
            {
                return false;
            }
            if ( chara.stageEnemyData == null || chara.stageEnemyData.param == null )
            {
                return false;
            }
            if ( (int)chara.stageEnemyData.param.smonId != m_TargetSmonId )
            {
                return false;
            }

            if ( ! chara.gameObject.activeInHierarchy || chara.IsDead() )
            {
                return false;
            }
            
            m_Target = chara;

            return true;
        });

        // The attacker becomes the owner enemy only when atkr is 1 and one was found; otherwise it
        // is this object.
        StageObject attacker = this;
        if ( m_IsAttackerOwner && m_Target != null )
        {
            attacker = m_Target;
        }
        m_AtkCollision.SetupAttacker( attacker );
    }

    private void UpdateEnable()
    {
        if ( m_IsEndCurrentOwner )
        {
            return;
        }

        bool isTarget = m_Target != null;
        // The state changes when on/off differs from whether an owner exists, except while a delay
        // timer is counting; with onDelay 2 the first frame starts the timer, later frames wait,
        // and after 2 seconds the callback turns the trigger on.
        bool isUpdateActive = m_IsActive != isTarget && ! ( isTarget && IsEnableTurnOnTimer());
        // With trail set, the object jumps to the owner's position every frame, whether or not the
        // state changes.
        if ( isTarget && m_IsTrail )
        {
            myTransform.position = m_Target.myTransform.position;
        }

        if ( ! isUpdateActive )
        {
            return;
        }
        if (isTarget)
        {
            if ( 0 < m_OnDelay )
            {
                SetOnEnableWithDelay(m_OnDelay);
            }
            else
            {
                SetEnable(true);
            }
        }
        else
        {
            SetEnable(false);
        }
    }

    private bool IsEnableTurnOnTimer()
    {
        return m_OnDelayTimer != null && m_OnDelayTimer.IsCount;
    }

	/// <summary>
	/// Entries without ':' and unknown keys are skipped, and text after a second ':' is ignored; a
	/// failed int.TryParse writes 0, so "smonId:abc" leaves owner mode off.
	/// </summary>
	private void SetStageParam( InGameManager.PlacementObject data)
	{
		if ( data == null || data.generateData == null )
		{
			return;
		}
		string variable = data.generateData.variable;

		if ( !string.IsNullOrEmpty(variable) )
		{
			string[] variables = variable.Split('|');

			foreach( var v in variables )
			{
				if ( string.IsNullOrEmpty(v) )
				{
					continue;
				}

				string[] values = v.Split(':');
				if ( Util.Size(values) < 2 )
				{
					continue;
				}

				string key = values[ 0 ];
				switch ( key )
				{
					case PARAM_EFFECT_ENEMY:      // 追従するエフェクトパラメータ
					{
                        int.TryParse( values[ 1 ], out m_TargetEffectId );
					}
					break;
					case PARAM_EFFECT_OFF:       // エフェクトパラメータ (無効時)
					{
                        int.TryParse( values[ 1 ], out m_OnDisenableEffectId );
					}
					break;
					case PARAM_EFFECT_ON_IGNORE_DELAY: // ターンオン時エフェクト (ディレイを無視して再生)
					{
                        int.TryParse( values[ 1 ], out m_OnEnableEffectIdIgnoreDelay );
					}
					break;
					case PARAM_ENEMY_SMONID:        // 追従する敵のsmonId
					{
						int.TryParse( values[ 1 ], out m_TargetSmonId );
                        m_IsCheckOwner = 0 < m_TargetSmonId;
					}
					break;
					case PARAM_DAMAGE_INTERVAL:      // ダメージ間隔(秒)
					{
						float.TryParse( values[ 1 ], out m_IntervalTime );
                        // The inherited interval becomes 1 second when zero, negative or
                        // unparsable.
                        if (m_IntervalTime <= 0 )
                        {
                            m_IntervalTime = 1;
                        }
					}
					break;
					case PARAM_TRAIL_TYPE:          // 本体の位置を対象キャラに追従させ続ける
					{
                        int value = 0 ;
						int.TryParse( values[ 1 ], out value );
                        // Flag keys such as trail, atkr and rmAxeBunish turn on only for exactly
                        // 1.
                        m_IsTrail = value == 1;
					}
					break;
                    case PARAM_ATTACKER:          // 攻撃者を対象キャラにする
					{
                        int value = 0 ;
						int.TryParse( values[ 1 ], out value );
                        m_IsAttackerOwner = value == 1;
					}
					break;
                    case PARAM_BLOCK_PSV_CATEGORY:
					{
                        int.TryParse( values[ 1 ], out m_BlockedPsvCategory );
					}
					break;
                    case PARAM_BLOCK_STATUS_ID:
					{
                        int.TryParse( values[ 1 ], out m_BlockedStatusId );
					}
					break;
                    case PARAM_REMOVE_AXE_BUNISH:
					{
                        int value = 0 ;
						int.TryParse( values[ 1 ], out value );
                        m_RemovedAxeBunish = value == 1;
					}
					break;

                    case PARAM_DELAY_ON:       // ターゲットが出現してから、有効化までの待機時間(秒)
					{
						float.TryParse( values[ 1 ], out m_OnDelay );
					}
					break;
				}
			}
		}
	}
	#endregion
}
