/*
 * Runs a flower that blooms when hit and then drops SP recovery items. The bud or bloom state id
 * is stored in the placement data (flowerSpRecoveryData), so Start restores whichever state was
 * saved. A hit reads the attacking player's MaxSp and switches to FlowerStateBlooming. Entering
 * that state sets the animator's Blooming flag and drops items worth a share of that MaxSp, with
 * the share and the target taken from generateData atk and def. Coop packets set the state
 * remotely and write its id back to the data.
 */
using UnityEngine;

// SP回復の花
// 「突進」で花を咲かせます
public class FlowerSpRecovery : PlacementObject {
    public enum StateID {
        BUDDING = 3,
        BLOOMING,

        Max,
    }
    const string ANIM_PARAM_BLOOMING = "Blooming";

    //　攻撃を受けない ※範囲攻撃で触れたら花が咲いてしまうので
    public override bool IsEnabledAvoidAttack { get { return false; } }

    [SerializeField] protected Animator animator;

    //  現在の状態
    StateID CurrentStateId
    {
        get
        {
            var data = flowerSpRecoveryData;
            if (data == null)
            {
                return StateID.BUDDING;
            }
            return (StateID)data.stateId;
        }
        set
        {
            var data = flowerSpRecoveryData;
            if (data == null)
            {
                return;
            }
            data.stateId = (int)value;
        }
    }

    /// <summary>
    /// True only when the stored state id equals BLOOMING.
    /// </summary>
    private bool bloomed
    {
        get
        {
            var data = flowerSpRecoveryData;
            if (data == null)
            {
                return false;
            }
            if (data.stateId == (int)FlowerSpRecovery.StateID.BLOOMING)
            {
                return true;
            }
            return false;
        }
    }

    protected bool IsAlreadyRecovered() { return bloomed; }

    /// <summary>
    /// MaxSp of the last player who hit the flower; it stays 0 if no player has hit it.
    /// </summary>
    private int maxSp = 0;
    // 花ごとのSP回復レート
    int spRecoveryWeight
    {
        get
        {
            var data = this.flowerSpRecoveryData;
            var defaultWeight = 200;
            if (data == null)
            {
                return defaultWeight;
            }
            if (data.generateData == null)
            {
                return defaultWeight;
            }
            return data.generateData.atk;
        }
    }

    // 回復対象
    Refer.AttackTarget spTarget
    {
        get
        {
            var data = this.flowerSpRecoveryData;
            var defaultTarget = Refer.AttackTarget.Friend;
            if (data == null)
            {
                return defaultTarget;
            }
            if (data.generateData == null)
            {
                return defaultTarget;
            }
            // generateData.def is cast directly to Refer.AttackTarget; with no data it falls back
            // to Friend.
            var target = (Refer.AttackTarget)data.generateData.def;
            return target;
        }
    }

    private InGameManager.FlowerSpRecoveryData flowerSpRecoveryData { get { return this.baseData as InGameManager.FlowerSpRecoveryData; } }
	//	花
	protected override void Awake()
	{
		base.Awake();

		//  ステート初期化
		this.StateContext = new FlowerSpRecoveryStateContext();
		animator = GetComponent<Animator>();
	}

	protected override void Start() {
		base.Start();
		// Rebuilds the state saved in the placement data, so a flower stored as blooming starts
		// blooming.
		ChangeState( CurrentStateId );
	}

	void ChangeState( StateID stateId) {
		switch( stateId ) {
			case StateID.BUDDING: {
				var state = new FlowerStateBud( this );
				this.StateContext.SetState( state );
				// The id is written only after SetState, so code that runs on entering the state
				// still sees the earlier stored id.
				CurrentStateId = stateId;
			}
			break;
			case StateID.BLOOMING: {
				var state = new FlowerStateBlooming( this );
				// The attacker's MaxSp is handed to the state before it is entered, because
				// entering it drops the items.
				state.MaxSp = maxSp;
				this.StateContext.SetState( state );
				CurrentStateId = stateId;
			}
			break;
		}
	}

	protected override void Update () {
        base.Update();
	}

	protected override void HitReaction(Collider collider)
	{
        base.HitReaction( collider );

        // 咲いている状態なら、それ以上は攻撃を受けない
        if (this.StateContext.CurrentState is FlowerSpRecovery.FlowerStateBlooming)
        {
            return;
        }

		AttackCollision attackCollision
			= collider.gameObject.GetComponent<AttackCollision>();
        HitReaction_Impl(attackCollision);
    }
    protected override void HitReaction(AttackCollision ac)
    {
        base.HitReaction(ac);

        // 咲いている状態なら、それ以上は攻撃を受けない
        if (this.StateContext.CurrentState is FlowerSpRecovery.FlowerStateBlooming)
        {
            return;
        }
        HitReaction_Impl(ac);
    }

    void HitReaction_Impl(AttackCollision ac)
    {
        if (ac.Attacker == this)
        {
            return;
        }

        Player plr = ac.Attacker as Player;
        if (null != plr)
        {
            // Non-player attackers leave maxSp as it was.
            maxSp = (int)plr.MaxSp;
        }

        //  他は攻撃後位置に影響を受けないようにする
        IsAttackable = false;
        //  遷移テーブル追加するの面倒だからここで咲かせちゃえ
        ChangeState(StateID.BLOOMING);
    }

    public void Budding()
    {
        if (animator == null)
        {
            return;
        }
        PlayAnimIdle();
    }

    /// <summary>
    /// 花をアイドル状態でアニメーション再生
    /// </summary>
    protected virtual void PlayAnimIdle()
    {
        animator.SetBool(ANIM_PARAM_BLOOMING, false);
    }

    public void Bloom( int maxSp ) {
        if (animator == null) {
            return;
        }
        PlayAnimSpRecover( maxSp );
    }

    //  SP回復の花の再生
    protected virtual void PlayAnimSpRecover( int maxSp ) {
        animator.SetBool(ANIM_PARAM_BLOOMING, true);
		DropSpItems( maxSp );
    }

    //  SPの付いたボールを落とす
    protected void DropSpItems( int maxSp ) {
        //  落とし終わり
        IsTargetable = false;
        // Skips the drop when the stored id already says BLOOMING, for example a flower restored
        // as bloomed in Start.
        if (bloomed)
        {
            return;
        }
        // 自分が所持しているキャラクターのSPを回復する
        Player player = Singleton<CharacterManager>.I.myChara as Player;
        // Items are dropped only when the local character is a Player.
        if (player == null)
        {
            return;
        }
        // Geneobjectのatk,defを使う、変数に定義するのもそれだけの為に面倒なので
        int dropSp = maxSp * this.spRecoveryWeight / 10000;
        if (dropSp <= 0)
        {
            dropSp = 1;
        }
        // The drop is passed 5 and spTarget as well as the SP amount.
        System.Collections.Generic.List<Item> items = CreateSpDropItems(dropSp, 5, spTarget);
        DropItems(items.ToArray());
    }

    //  同期ハンドル
    public override bool HandleCoopEvent( Coop_Model_Base model ) {
		switch ( model.packet_type ) {
			case PACKET_TYPE.FLOWER_SP_RECOVERY_BUD: {
				Coop_Model_FlowerSpRecoveryBud bm
					= model as Coop_Model_FlowerSpRecoveryBud;
				IState state = bm.ToState();
				this.StateContext.SetState( state, false );
                // Keeps the stored state id in line with the synced state, so bloomed and Start
                // see it.
                CurrentStateId = (StateID)state.GetID();
            }
            break;
			case PACKET_TYPE.FLOWER_SP_RECOVERY_BLOOMING: {
				Coop_Model_FlowerSpRecoveryBlooming bm
					= model as Coop_Model_FlowerSpRecoveryBlooming;
				IState state = bm.ToState();
				this.StateContext.SetState( state, false );
                CurrentStateId = (StateID)state.GetID();
    		}
			break;
			default:
				// Packets other than the bud and bloom packets go to the base handler; for those
				// two, true is returned below.
				return base.HandleCoopEvent( model );
		}

		return true;
	}

	public class FlowerStateBud : PlacementObject.PlacementObjectStateIdle {
		public FlowerStateBud( FlowerSpRecovery p ) : base( p ) { }

		//  ステートIDを取得する
		public override int GetID() {
			return (int)StateID.BUDDING;
		}
		//  ステート初期化
		public override void OnEnter( IState prev_state ) {
			base.OnEnter(prev_state);
			FlowerSpRecovery owner = this.owner as FlowerSpRecovery;
			// Entering the bud state clears the Blooming animator flag, if there is an animator.
			owner.Budding();
		}
		//  更新
		public override IState Update() {
			IState nestState = base.Update();
			//  他のすてーとの遷移先が無ければ処理する
            return nestState;
		}
	}

	public class FlowerStateBlooming : PlacementObject.PlacementObjectStateIdle {
		/// <summary>
		/// Set by ChangeState before the state is entered; a state built from a coop packet keeps
		/// whatever ToState gave it.
		/// </summary>
		public int MaxSp;
		public FlowerStateBlooming( FlowerSpRecovery p ) : base( p ) { }

		//  ステートIDを取得する
		public override int GetID() {
		    return (int)StateID.BLOOMING;
		}
		//  ステート初期化
		public override void OnEnter( IState prev_state ) {
			base.OnEnter(prev_state);
			FlowerSpRecovery owner = this.owner as FlowerSpRecovery;
			// Bloom returns at once without an animator, so such a flower neither animates nor
			// drops items.
			owner.Bloom( MaxSp );
		}
		//  更新
		public override IState Update() {
		    IState nestState = base.Update();
		    //  他のすてーとの遷移先が無ければ処理する
		    return nestState;
		}
	}
}
