/*
 * A single placed bomb that triggers a friendship ghost's skill. After an arming delay, a friendly
 * character other than the shooter or its ghost owner touches it. In coop, a crush packet is
 * broadcast, the ghost performs the skill at the touch point, and the bomb destroys itself.
 * ForceDestroy also fires the skill, while bursting only destroys the bomb. SetupBulletController
 * snapshots the shooting player's attack stats into a PlayerParam, and PlaySkill applies that
 * snapshot to the ghost, so the ghost hits with the shooter's numbers from placement time.
 */
using System.Linq;
using UnityEngine;

/// <summary>
/// かぼちゃ爆弾 友情コンボ用
/// 友情コンボのスキルボムパッシブ用
/// </summary>
public class PumpkinBombFriendshipCombo : PumpkinBomb
{
	/// <summary>
	/// Skill to play; 0 means the shooter card's asId1 is used.
	/// </summary>
	private int m_skillId;
    /// <summary>
    /// Bullet count handed to the ghost for its own bombs.
    /// </summary>
    private int m_bulletCount;
	/// <summary>
	/// Absolute time from which touches are accepted.
	/// </summary>
	private float m_hitWait;
	private FriendshipGhostPlayer.PlayerParam m_param;

	/// <summary>
	/// 最大配置個数
	/// </summary>
	public override int PlacementMax
	{
		get
		{
			// 1つしか出さない
			return 1;
		}
	}

	/// <summary>
	/// 攻撃コリジョンが有効か
	/// </summary>
	public override bool IsValidAttackCollision
	{
		get
		{
            // attackCollision使ってないからfalseでいい
            return false;
		}
	}

    protected override void Start()
    {
		if( shooter.IsFriendshipGhost )
		{
			if( shooter.FriendshipBulletCount > 0 )
			{
				// A bomb fired by a ghost uses up one of its bullets: with a count of 3, this bomb
				// passes 2 on. At 0 it is destroyed before base.Start.
				m_bulletCount = shooter.FriendshipBulletCount - 1;
			}
			else
			{
				Destroy( gameObject );
				return;
			}
		}
        base.Start();
    }

	/// <summary>
	/// 初期化
	/// </summary>
	public override void SetupBulletController(
		StageObject shooter,
        float speed,
		int nowAttackValue,
        AttackTable.HitData hitData,
        float distanceDamageRate = 0,
        float choiceRadius = 10
        ) {
        var player = shooter as Player;

        if( player != null )
        {
            // The stat snapshot is only taken for a Player shooter.
            m_param = FriendshipGhostPlayer.GetParam( player, hitData );
        }

        m_skillId = hitData.num0;
        m_bulletCount = hitData.num1;		// スキルに渡すバレット数
        // For example, at Time.time 12 with num2 2, touches count from 15 seconds on.
        m_hitWait = Time.time + hitData.num2 + 1f;
        base.SetupBulletController(shooter, speed, nowAttackValue, hitData, distanceDamageRate, choiceRadius);
	}

	/// <summary>
	/// ヒット時
	/// </summary>
	protected override void OnHit(Collider colliHitOther)
    {
		if (colliHitOther == null)
		{
			return;
		}

		var character = colliHitOther.GetComponent<Character>();
		if (character == null)
		{
			return;
		}

		var hitPos = character.GetCenterPosition();

		// coop
		if ( CoopManager.IsSynchronize)
		{
			var eventPacket = new Coop_Model_PumpkinBomCrush()
			{
				bodyId = Id,
				dest_object_id = 1001,
				shooterId = StageManager.I.GetStageObjectId( shooter ),
				bulletId = this.weaponData.burretId,
				hitX = hitPos.x,
				hitY = hitPos.y,
				hitZ = hitPos.z,
			};

			CoopManager.I.SendInGameEventPacketBroadcast( eventPacket, true, null );
		}

		PlaySkill( hitPos );

		// Destroyed right after the skill, so a touch triggers at most once.
		Destroy( gameObject );
	}

	/// <summary>
	/// ダメージが有効なコリジョンか
	/// </summary>
	protected override bool IsValidCollision(Collider col)
	{
		// 設置待機中
		if( Time.time < m_hitWait)
		{
			return false;
		}

        var character = col.GetComponent<Character>();
        if (character == null)
        {
            return false;
        }

		// 友情ゴーストとかの不具合が出るのでプレイヤー限定にする
		var player = character as Player;
		if( player != null )
		{
			if( player.IsAppearing ||
			    player.IsReturning )
			{
				// 出現中/帰還中はダメージ値なし判定
				return false;
			}
			// 大砲ワープ中のキャラには当たらない
			else if( player.StateContext.CurrentState is CharacterStateCannonWarp	)
			{
				return false;
			}
		}

		// In coop, puppet characters never trigger the bomb.
		if( CoopManager.IsValid() &&
		    CoopManager.I.IsCoop &&
		    character.IsPuppet )
		{
			return false;
		}

		// 味方以外は対象外
		if( !shooter.IsMatchedRerationShip( character, Relationship.Type.Friend ) )
		{
			return false;
		}

        // 自身やゴーストのオーナーは対象外
        if( shooter == character ||
			( shooter.IsFriendshipGhost &&
			  shooter.FriendshipOwner == character ) )
        {
            return false;
        }	

		return true;
	}

	/// <summary>
	/// 必殺技発動
	/// </summary>
	protected void PlaySkill( Vector3 hitPos )
	{
		// A ghost shooter uses itself; otherwise the ghost whose FriendshipOwner is the shooter is
		// looked up.
		var ghost =
			 ( shooter.IsFriendshipGhost )?
				shooter as FriendshipGhostPlayer
			:
				CharacterManager.I.ghosts.Find( f => f.FriendshipOwner == shooter ) as FriendshipGhostPlayer;

		if ( ghost == null )
		{
			return;
		}

		// A ghost already in an action state is not restarted.
		if ( ghost.StateContext.CurrentState is CharacterStateAction )
		{
			return;
		}

		var player = shooter as Player;

		if ( player == null )
		{
			return;
		}

		// Passing the count on lets the ghost's own bombs decrement it in Start, which limits the
		// chain.
		ghost.FriendshipBulletCount = m_bulletCount;
		ghost.transform.position = hitPos;
		ghost.transform.rotation = transform.rotation;
		ghost.gameObject.SetActive( true );
		var skillId = m_skillId == 0 ? ( int )player.unit.Card.asId1 : m_skillId;
		ghost.PlaySkill( skillId, CharacterStateAction.SKILL_TYPE.NONE, false, true );
		// Stats are applied after PlaySkill and before completion is hooked, so they come from the
		// snapshot and not from the ghost's own values.
		ghost.Apply( m_param );
		var state = ghost.StateContext.CurrentState as CharacterStateAction;
		if ( state != null )
		{
			state.isPlayingSkillWithoutUserController = true;
			// The ghost is hidden again when its action completes.
			state.onCompleteAction =
				() => ghost.gameObject.SetActive( false );
		}
	}

	/// <summary>
	/// バーストしたら削除
	/// </summary>
	protected override void OnBurst()
	{
		Destroy(gameObject);
	}

	/// <summary>
	/// 爆発処理
	/// </summary>
	public override void Burst()
	{
		Destroy(gameObject);
	}

	/// <summary>
	/// 強制削除
	/// </summary>
	public override void ForceDestroy(Vector3 hitObj)
	{
		// Unlike Burst and OnBurst, a forced removal still plays the skill at the given position.
		PlaySkill( hitObj );

		Destroy(gameObject);
	}
}

/// <summary>
/// A Player whose stats are set from outside through Apply. UpdateParameter is left empty, color
/// tints are ignored, and heal text is never drawn.
/// </summary>
public class FriendshipGhostPlayer : Player
{
	public float SkillAtkUpTimesRate;
	public int UsedSpBySkillValue;

    protected override void UpdateParameter() { }

	/// <summary>
	/// スキルダメージ増加率
	/// </summary>
	public override float GetSkillAtkUpTimesRate( AttackTable.HitData hit )
	{
		return SkillAtkUpTimesRate;
	}

	/// <summary>
	/// スキル使用時増加SPに関するパラメータ
	/// </summary>
	public override int UsedSpBySkill
	{
		get
		{
			return UsedSpBySkillValue;
		}
	}

	/// <summary>
	/// The element rate arrays are copied with ToArray, so the snapshot does not share arrays with
	/// the player.
	/// </summary>
	public static PlayerParam GetParam( Player chara, AttackTable.HitData hit )
	{
		return	new PlayerParam
		{
			m_attackValue                 = chara.AttackValue,
			m_hit                         = chara.Hit,
			m_attackNormalDamageUpRate    = chara.AttackNormalDamageUpRate,
			m_attackDamageUpRate          = chara.AttackDamageUpRate,
			m_actionUpRate                = chara.ActionUpRate,
			m_actionUpRateToTheEnd        = chara.ActionUpRateToTheEnd,
			m_actionSkillDamageRate       = chara.ActionSkillDamageRate,
			m_criticalActionDamageUpRate  = chara.CriticalActionDamageUpRate,
			m_criticalNormalDamageUpRate  = chara.CriticalNormalDamageUpRate,
			m_skillAtkUpTimesRate         = chara.GetSkillAtkUpTimesRate( hit ),
			m_usedSpBySkill               = chara.UsedSpBySkill,
			m_updateParamSpecialElementUpRate = chara.UpdateParamSpecialElementalUpRate.ToArray(),
			m_updateParamNormalElementUpRate  = chara.UpdateParamNormalElementalUpRate.ToArray(),
		};
	}

	public void Apply( PlayerParam param )
	{
		AttackValue                   = param.m_attackValue;
		Hit                           = param.m_hit;
		AttackDamageUpRate            = param.m_attackDamageUpRate;
		AttackNormalDamageUpRate      = param.m_attackNormalDamageUpRate;
		ActionUpRate                  = param.m_actionUpRate;
		ActionUpRateToTheEnd          = param.m_actionUpRateToTheEnd;
		ActionSkillDamageRate         = param.m_actionSkillDamageRate;
		// status.criticalDamageUpRateForStatusAilmentCondition は0
		criticalDamageUpRateForStatusAilmentCondition = 0.0f;
		criticalActionDamageUpRate    = param.m_criticalActionDamageUpRate;
		criticalNormalDamageUpRate    = param.m_criticalNormalDamageUpRate;

		SkillAtkUpTimesRate           = param.m_skillAtkUpTimesRate;
		UsedSpBySkillValue            = param.m_usedSpBySkill;
		// Copied again, so the ghost and the stored snapshot do not share arrays.
		UpdateParamSpecialElementalUpRate = param.m_updateParamSpecialElementUpRate.ToArray();
		UpdateParamNormalElementalUpRate  = param.m_updateParamNormalElementUpRate.ToArray();
	}

	public override void SetMulColor( Color color ) { }

	public override void SetAddColor( Color color ) { }

	protected override bool IsAbleDrawHealText() { return false; }

	protected override bool IsAbleDrawSpHealText() { return false; }

	public struct PlayerParam
	{
		public int   m_attackValue;
		public int   m_hit;
		public float m_attackNormalDamageUpRate;
		public float m_attackDamageUpRate;
		public float m_actionUpRate;
		public float m_actionUpRateToTheEnd;
		public float m_actionSkillDamageRate;
		public float m_criticalDamageUpRate;
		public float m_criticalActionDamageUpRate;
		public float m_criticalNormalDamageUpRate;
		public float m_skillAtkUpTimesRate;
		public int m_usedSpBySkill;
		public float[] m_updateParamSpecialElementUpRate;
		public float[] m_updateParamNormalElementUpRate;
	}
}
