/*
 * Runs a bell that rings when hit, and that can also take damage when its object name is in
 * breakableObjSet. Awake installs the state context and animator, and picks the sound by object
 * name. A hit, or a synced coop packet, sets the ringing state. Entering that state starts the
 * StartRinging coroutine, which plays the sound, drives the animator's Ringing flag for
 * ANIM_TIME_RINGING seconds and then puts the bell back to idle.
 */
using UnityEngine;
using System.Collections;

// フラワーベル
// 突撃を受けたらベルが鳴ります
public class FlowerBell : BreakableObjectBase {
    /// <summary>
    /// IDLE starts at 3, so RINGING is 4; GetID in the nested states returns these values.
    /// </summary>
    public enum StateID {
        IDLE = 3,
        RINGING,

        Max,
    }
    const string ANIM_PARAM_RINGING = "Ringing";
    const float ANIM_TIME_RINGING = 2.042f;  // 全アニメーションの長さ

    //  サウンドID
    private SoundManager.SE soundId = SoundManager.SE.spo_001;
    /// <summary>
    /// Keyed by gameObject.name, with values that are SoundManager.SE member names; the second
    /// group of eight names also appears in breakableObjSet.
    /// </summary>
    private readonly System.Collections.Generic.Dictionary
        <string, string> soundDic = new System.Collections.Generic.Dictionary
        <string, string>() {
        { "obj_00120010", "spo_001" },
        { "obj_00120011", "spo_002" },
        { "obj_00120012", "spo_003" },
        { "obj_00120013", "spo_004" },
        { "obj_00120014", "spo_005" },
        { "obj_00120015", "spo_006" },
        { "obj_00120016", "spo_007" },
        { "obj_00120017", "spo_008" },

        { "obj_00120028", "spo_001" },
        { "obj_00120029", "spo_002" },
        { "obj_00120030", "spo_003" },
        { "obj_00120031", "spo_004" },
        { "obj_00120032", "spo_005" },
        { "obj_00120033", "spo_006" },
        { "obj_00120034", "spo_007" },
        { "obj_00120035", "spo_008" }, };

    private System.Collections.Generic.HashSet
        <string> breakableObjSet = new System.Collections.Generic.HashSet
        <string>() {
		"obj_00120028",
        "obj_00120029",
        "obj_00120030",
        "obj_00120031",
        "obj_00120032",
        "obj_00120033",
        "obj_00120034",
        "obj_00120035",
    };

	protected override void Awake()
	{
		base.Awake();

		//  ステート初期化
		this.StateContext = new FlowerBellStateContext();
		animator = GetComponent<Animator>();

        SetupSoundId();
    }
	//	サウンドを初期化
	void SetupSoundId()
	{
		string name = gameObject.name;
		// A name with no entry keeps the default spo_001.
		if (soundDic.ContainsKey(name))
		{
			string seName = soundDic[name];
			soundId = System.Enum.Parse(typeof(SoundManager.SE), seName)
				as System.Nullable<SoundManager.SE> ??
				SoundManager.SE.spo_001;
		}
	}
	//	衝撃を与えられたら鳴る
	protected override void HitReaction(Collider collider)
	{
		// Every hit switches to the ringing state, whether or not the bell is breakable.
		var state = new FlowerBellRingingState(this);
		this.StateContext.SetState(state);
		if (breakableObjSet.Contains(name))
		{
			AttackCollision attackCollision
				= collider.gameObject.GetComponent<AttackCollision>();

			// Hits from the bell's own attack collision are ignored, so it cannot damage itself.
			if (attackCollision.Attacker == this)
			{
				return;
			}
			DamageData damageData = CreateDamageData(gameObject, attackCollision, false);
			Damage(damageData);
			OnDamageReaction(damageData);
		}
	}

	void Ring()
	{
		// The coroutine is started by its name string.
		StartCoroutine("StartRinging");
	}

	IEnumerator StartRinging()
    {
		//	鳴る
		Singleton<SoundManager>.I.Play(soundId);
        //  必ずアニメーションの切り替えは次のフレームで行う
        StopRing();
        yield return null;  //  次のフレームまで待つ
        // 鳴り終わるまで
	    StartRing();
		yield return new WaitForSeconds(ANIM_TIME_RINGING);
		StopRing();

		//  最後にアイドル状態をセット
		var fbs = new FlowerBellIdleState(this);
		// Returning to idle after the animation lets the next hit enter the ringing state afresh.
		this.StateContext.SetState(fbs);
	}
    //  鳴る
    void StartRing()
    {
        if (animator == null)
        {
            return;
        }
        animator.SetBool(ANIM_PARAM_RINGING, true);
    }
	//  鳴っているか
	bool IsRinging()
	{
		if (animator == null)
		{
			return false;
		}

		return animator.GetBool(ANIM_PARAM_RINGING);
	}
    //  ストップする
    void StopRing()
    {
        if (animator == null)
        {
            return;
        }
        animator.SetBool(ANIM_PARAM_RINGING, false);
    }

    //  衝突時に踏まれたエフェクトを表示させない
    public override void PlayBreakEffect(){
    }
    //  衝突時に踏まれたサウンドを再生させない
    public override void PlayBreakSE(){
    }

    //  同期ハンドル
    public override bool HandleCoopEvent( Coop_Model_Base model )
    {
		switch (model.packet_type)
		{
			case PACKET_TYPE.FLOWER_BELL_RINGING:
				{
					Coop_Model_FlowerBellRinging rm
                        = model as Coop_Model_FlowerBellRinging;
					IState state = rm.ToState();
					// The remote state is applied with false as the second argument, unlike the
					// local SetState calls.
					this.StateContext.SetState(state, false);
				}
				break;
		    default:
				// Packets other than the ringing packet go to the base handler; for the handled
				// packet, true is returned below.
				return base.HandleCoopEvent(model);
		}

		return true;
	}

	public class FlowerBellIdleState : PlacementObject.PlacementObjectStateIdle {
		public FlowerBellIdleState( FlowerBell p ) : base( p ) { }

		//  ステートIDを取得する
		public override int GetID() {
			return (int)StateID.IDLE;
		}
		//  ステート初期化
		public override void OnEnter( IState prev_state ) {
			base.OnEnter(prev_state);
		}
		//  更新
		public override IState Update() {
			IState nestState = base.Update();
			//  他のすてーとの遷移先が無ければ処理する
            return nestState;
		}
	}

	public class FlowerBellRingingState : PlacementObject.PlacementObjectStateIdle {
		public FlowerBellRingingState( FlowerBell p ) : base( p ) { }

		//  ステートIDを取得する
		public override int GetID() {
		    return (int)StateID.RINGING;
		}
		//  ステート初期化
		public override void OnEnter( IState prev_state ) {
			base.OnEnter(prev_state);
			FlowerBell owner = this.owner as FlowerBell;
			// Entering this state is what makes the bell ring, for local hits and synced packets
			// alike.
			owner.Ring();
		}
		//  更新
		public override IState Update() {
		    IState nestState = base.Update();
		    //  他のすてーとの遷移先が無ければ処理する
		    return nestState;
		}
	}
}
