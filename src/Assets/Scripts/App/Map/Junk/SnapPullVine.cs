/*
 * A vine obstacle that senses a player inside a fan-shaped area, turns toward them, stretches a
 * chain of joints out to grab them, then drags them toward its base until a fatigue timer runs
 * out. Update runs a state machine, but only while the stage is in its playing state: Idle,
 * Attack_Start, Attack_snap, Attack_pull, Attack_End, then back to Idle. A weapon hit from the
 * local player's character switches it to Damage, which eases the joints back and then returns to
 * Idle. Parameters come from the placement's variable string, parsed in SetupQuestData. Start
 * reads the parsed values and records joint rest positions, so SetupQuestData must run before
 * Start. Start also attaches a trigger to the weak-point joint, and that trigger stretches the
 * root BoxCollider to reach the joint every frame.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// くっついてくる蔦
/// </summary>
public class SnapPullVine : BreakableObjectBase
{
	/// <summary>
	/// Attack_snap and Attack_pull share one Update case and one loop timer; only the tip movement
	/// differs.
	/// </summary>
	public enum State : int
	{
		Idle = 0,
		Attack_Start,
		Attack_snap,
		Attack_pull,
		Attack_End,
		Damage,
		Dead,
	}

	/// <summary>
	/// Starts as Idle, the enum's zero value.
	/// </summary>
	State state;

	#region インスペクタ編集可能なprotected
	/// <summary>
	/// Joint that carries the hit effect and gets the child trigger; it can be overridden by the
	/// "jntW" key.
	/// </summary>
	protected string			joint_name_weak			= "joint4";
	protected float				search_degree				= 210f;			// アンテナ的なエリアの広さ（度/片方）
	protected float				search_radius				= 5f;			// アンテナ的なエリアの長さ（Ｍ）
	protected float				attack_rotate				= 10f;			// 標的に向ける旋回速度
	protected float				attack_offset_y				= 0.5f;			// 標的に対する方向の高さオフセット
	protected float				attack_offset_z				= 0.75f;		// 標的に対する距離のオフセット長
	protected float				attack_snap					= 3f;			// 標的にくっつく範囲
	protected float				attack_pull					= 2.75f;		// 標的を引っ張る範囲
	protected float				attack_tired				= 10f;			// くっついたり引っ張ったりする度に疲労時間を消費する倍率
	protected float				attack_pull_power			= 30f;			// 吸引力倍率
	protected float				attack_pull_speed			= 40f;			// 吸引移動速度
	protected float				attack_acc_max				= 10f;			// 吸引加速度の最大値
	protected float				attack_start_time			= 1f;			// 攻撃開始時間
	/// <summary>
	/// The start, loop and wait timers are all reloaded from their *_time values when Idle begins
	/// an attack, so these initial values are never read.
	/// </summary>
	protected float				attack_start_timer			= 1f;			// 攻撃開始時間タイマー
	protected float				attack_loop_time			= 4f;			// 攻撃ループ時間
	protected float				attack_loop_timer			= 1f;			// 攻撃ループ時間タイマー
	protected float				attack_wait_time			= 2f;			// 攻撃終了時間
	protected float				attack_wait_timer			= 1f;			// 攻撃終了時間タイマー
	protected float				damage_wait_time			= 5f;			// 被ダメージ時間
	/// <summary>
	/// Reloaded from damage_wait_time in HitReaction_Impl before Damage reads it.
	/// </summary>
	protected float				damage_wait_timer			= 1f;			// 被ダメージ時間タイマー
	/// <summary>
	/// A value of zero or less turns off the interval check, so SearchTarget scans on every call.
	/// </summary>
	protected float				target_search_time			= 0.25f;		// 標的選択間隔
	protected string			joint_name_noLookAt			= "noLookAt";	// 相殺する関節名
	#endregion

	protected Transform			trnsWeakPoint				= null;			// 弱点方向
	protected float				target_search_timer			= 0f;			// 標的選択時間タイマー
	protected Character			target_chara				= null;			// 標的にしているプレイヤー
	protected float				target_chara_radius			= 0f;			// 標的にしている対象の安全半径
	protected AngleArea			sensor						= null;			// センサー
	protected Transform			joint_noLookAt				= null;			// 相殺する関節

	/// <summary>
	/// Element 0 is the tip joint that moves toward the target; later elements are placed by
	/// interpolation. setParam fills it with the defaults joint3 and joint2.
	/// </summary>
	protected List<string>		joint_names					= new List<string>();	// 稼働する関節リスト
	/// <summary>
	/// World rest positions, indexed like joint_names, used by Attack_End to pull the joints back.
	/// </summary>
	protected List<Vector3>		joint_pos0					= new List<Vector3>();	// 関節初期位置
	/// <summary>
	/// Local rest positions, used by Damage to ease the joints back.
	/// </summary>
	protected List<Vector3>		joint_posLcl0				= new List<Vector3>();	// 関節初期位置ローカル
	/// <summary>
	/// Center of the last character whose weapon hit the vine; Damage turns toward it.
	/// </summary>
	protected Vector3			posAttacker					= new Vector3(0f,0f,0f);

    /// <summary>
    /// Offscreen updating is switched on when an attack begins and switched off again on return to
    /// Idle or on death.
    /// </summary>
    protected SkinnedMeshRenderer mesh_renderer;


	/**
		Unity側のパラメタより 文字/数値で取ってこれるようにした
	 */
	public override void SetupQuestData(InGameManager.PlacementObject data)
	{
		// setParam reads baseData after this call.
		base.SetupQuestData(data);
		setParam();
	}

	/// <summary>
	/// Parses the variable string: entries are split on '|' and each key is split from its value on
	/// ':'. Values are integers, and most are scaled by 0.001, so "rad:5000" gives a search_radius
	/// of 5. The deg, rot and tired values are not scaled. An unparsable value keeps the default,
	/// and unknown keys are ignored.
	/// </summary>
	private void setParam()
	{
		// 基本設定
		joint_names.Add("joint3");
		joint_names.Add("joint2");

		// パラメタ解析
		var po = baseData as InGameManager.PlacementObject;
		// Each early return keeps the default joints and values.
		if( po == null ) return;
		if( po.generateData == null ) return;
		string str = po.generateData.variable;
		if( string.IsNullOrEmpty(str) ) return;

		// variable文字列 → 解析
		string[] pairs = str.Split('|');
		foreach( string pair in pairs )
		{
			if( string.IsNullOrEmpty(pair) ) continue;
			string[] kv = pair.Split(':');
			// Only key:value pairs reach the switch.
			if( kv.Length == 2 )
			{
				int n;

				switch( kv[0] )
				{
				case "jntW": joint_name_weak = kv[1]; break;
				case "jntNL"	: joint_name_noLookAt = kv[1]; break;

				// Unscaled, so "deg:90" gives 90.
				case "deg"	: if( int.TryParse(kv[1],out n ) ) search_degree = (float)n; break;
				case "rad"	: if( int.TryParse(kv[1],out n ) ) search_radius = (float)n * 0.001f; break;
				case "rot"	: if( int.TryParse(kv[1],out n ) ) attack_rotate = (float)n; break;
				case "ofsY"	: if( int.TryParse(kv[1],out n ) ) attack_offset_y = (float)n * 0.001f; break;
				case "ofsZ"	: if( int.TryParse(kv[1],out n ) ) attack_offset_z = (float)n * 0.001f; break;
				case "snap"	: if( int.TryParse(kv[1],out n ) ) attack_snap = (float)n * 0.001f; break;
				case "pullL": if( int.TryParse(kv[1],out n ) ) attack_pull = (float)n * 0.001f; break;
				case "pullP": if( int.TryParse(kv[1],out n ) ) attack_pull_power = (float)n * 0.001f; break;
				case "pullS": if( int.TryParse(kv[1],out n ) ) attack_pull_speed = (float)n * 0.001f; break;
				case "accMax": if( int.TryParse(kv[1],out n ) ) attack_acc_max = (float)n * 0.001f; break;
				case "tired": if( int.TryParse(kv[1],out n ) ) attack_tired = (float)n; break;
				case "tmAtkS": if( int.TryParse(kv[1],out n ) ) attack_start_time = (float)n * 0.001f; break;
				case "tmAtkL": if( int.TryParse(kv[1],out n ) ) attack_loop_time = (float)n * 0.001f; break;
				case "tmAtkW": if( int.TryParse(kv[1],out n ) ) attack_wait_time = (float)n * 0.001f; break;
				case "tmDmg": if( int.TryParse(kv[1],out n ) ) damage_wait_time = (float)n * 0.001f; break;
				case "tmSrch": if( int.TryParse(kv[1],out n ) ) target_search_time = (float)n * 0.001f; break;
				}
			}
			else if( kv[0] == "jnt" )
			{
				// 稼働関節は指定数分上書きする
				joint_names.Clear();
				// This branch runs only when the entry does not split into exactly two parts. For
				// example, "jnt:jA:jB:jC" gives four parts, so the list becomes jA, jB, jC, and jA
				// becomes the tip.
				for( int i = 1; i < kv.Length; i++ )
				{
					joint_names.Add(kv[i]);
				}
			}
		}
	}

	protected override void Start()
	{
		base.Start();

		// ゲージ暗黙有効
		Hp = MaxHp = 1;

		// アンテナ：扇状に探索する
		sensor = myTransform.FindChild("AngleArea").gameObject.AddComponent<AngleArea>();
		// The sensor gets a reference to this vine; SearchTarget then passes sensor.FilterOwner as
		// the filter.
		sensor.owner = this;

		// Takes the parsed values, which is why setParam must have run first.
		sensor.degree = search_degree;
		sensor.radius = search_radius;
		sensor.color = Color.red;

		// 関節初期位置
		if( !string.IsNullOrEmpty(joint_name_noLookAt) )
		{
			// look_at counter-rotates this joint every time it turns the vine.
			joint_noLookAt = SearchTransform(joint_name_noLookAt,false);
		}
		// Joints that cannot be found are skipped, so the rest lists hold entries only for joints
		// that exist.
		for( int i = 0; i < joint_names.Count(); i++ )
		{
			Transform t = SearchTransform(joint_names[i],false);
			if( t != null )
			{
				var p = t.position;
				joint_pos0.Add(new Vector3(p.x,p.y,p.z));
				joint_posLcl0.Add(new Vector3(t.localPosition.x,t.localPosition.y,t.localPosition.z));
			}
		}

		mesh_renderer = GetComponentInChildren<SkinnedMeshRenderer>();

		// 判定
		trnsWeakPoint = this.transform;
		if( !string.IsNullOrEmpty(joint_name_weak) )
		{
			trnsWeakPoint = SearchTransform(joint_name_weak,false);
			if( null != trnsWeakPoint )
			{
				// 掴める距離は親のボックスコライダに依存するので、
				// 子のコライダはこの子と連動
				var ch = trnsWeakPoint.gameObject.AddComponent<SnapPullVineChildColliderTrigger>();
				// Gives the trigger the root BoxCollider so it can stretch that collider out to
				// this joint.
				ch.SetParent(this);
			}
		}
	}


	//--------------------------
	// miniSensor
	//--------------------------
	protected void SearchTarget()
	{
		// Throttles scanning: the timer counts down and a scan runs only when it reaches zero,
		// then it reloads.
		if( target_search_time > 0f && target_search_timer > 0f )
		{
			// 判定間隔
			target_search_timer -= Singleton<TimeManager>.I.DeltaTime3D;
			if( target_search_timer > 0f ) return;
			target_search_timer = target_search_time;
		}

		// A candidate must be targetable, alive, not in stealth, and have Hp above zero. With
		// none, the target is cleared; otherwise the nearest one is chosen.
		List<Character> targets = new List<Character>();

		// 扇状に向いてるエリアを探す
		var found_chara = sensor.GetCharactersInside(sensor.FilterOwner);

		// 対象者をリスト化＆ターゲット不能を除外（ターゲット中不能になる場合がある）
		List<Character> cs = found_chara.Where( (c)=>{ return c.IsTargetable; } ).ToList();

		// 対象者のうちNONステルスをターゲット可能リストに入れる
		for( int i = 0; i < cs.Count(); i++ )
		{
			if( cs[ i ].IsDead() ) continue;
			if( cs[ i ].IsStealth() ) continue;
			if( cs[ i ].Hp <= 0 ) continue;

			targets.Add(cs[i]);
		}

		if( targets.Count == 0 )
		{
			// No targets
			target_chara = null;
			target_chara_radius = 0f;
		}
		else if( targets.Count == 1 )
		{
			// 1 target
			target_chara = targets[0];
			target_chara_radius = targets[ 0 ].GetRadius();
		}
		else
		{
			// Targets
			targets.Sort((Character a, Character b) =>
			{
				// Sorts by squared distance in the horizontal plane, ascending. For example,
				// (3,0,4) gives 25 and sorts before (0,10,6), which gives 36, even though the
				// second is higher.
				var av = a.myTransform.position - this.transform.position; av.y = 0f;
				var bv = b.myTransform.position - this.transform.position; bv.y = 0f;
				float av_sqr = av.sqrMagnitude;
				float bv_sqr = bv.sqrMagnitude;
				if (av_sqr < bv_sqr) return -1;
				if (av_sqr > bv_sqr) return 1;
				return (0);
			});
			target_chara = targets[0];
			target_chara_radius = targets[ 0 ].GetRadius();
		}
	}


	/**
		標的チェック（ターゲット可能なプレイヤーかどうか）
	 */
	protected bool isTargetTargetable()
	{
		// Only Player targets qualify. Players who are appearing, returning, a mirror or a puppet
		// are rejected, and any other character type returns false even if it is targetable.
		if( null != target_chara )
		{
			var p = target_chara as Player;
			if( null != p )
			{
				if( p.IsAppearing || p.IsReturning || p.IsMirror || p.IsPuppet )
				{
					return false;
				}
			}
			else
			{
				return false;
			}
			if( target_chara.IsTargetable ) return true;
		}
		return false;
	}

	/// <summary>
	/// Does nothing without a valid target, so the vine holds its heading.
	/// </summary>
	protected void look_target()
	{
		if( isTargetTargetable() )
		{
			look_at( target_chara.GetCenterPosition(), attack_rotate );
        }
	}
	/**
		標的を見る
	 */
	protected void look_at( Vector3 posLookAt, float rate )
	{
		// Turns in proportion to the remaining unsigned angle, using the sign of the cross
		// product's y. For example, at 90 degrees off, with rate 10 and a delta of 0.016, it turns
		// 14.4 degrees this frame, so the turn slows as it lines up.
		posLookAt.y = transform.position.y;
		var dir = posLookAt - base.transform.position; dir.y = 0f;
		var eulerY = Vector3.Angle(base.transform.forward, dir.normalized);
		var side = Vector3.Cross(base.transform.forward, dir.normalized);
		var eulerAddY = eulerY * Singleton<TimeManager>.I.DeltaTime3D * rate * (side.y > 0 ? 1f : -1f);
		// Skips the rotation when the step is negligible.
		if( Mathf.Abs(eulerAddY) > 0.0000001f )
		{
			base.transform.Rotate( 0f, eulerAddY, 0f );
		}

		// 相殺対象関節
		if( null != joint_noLookAt )
		{
			// Sets this joint's local yaw to the negative of the root's local yaw so the joint
			// does not swing with the vine.
			joint_noLookAt.localEulerAngles = new Vector3( 0, - base.transform.localEulerAngles.y, 0 );
		}
	}


	/**
		Update
	 */
	protected override void Update()
	{
		base.Update();

		// 非戦闘状態なら何もしない
		if (!(Singleton<StageManager>.I.StateContext.CurrentState is StageManagerStatePlaying)) return;

		// 状態別処理
		switch( state )
		{
		// When a valid target appears, Idle turns on offscreen updating, reloads all three attack
		// timers, queues "attack", "attack" and "standby", clears any effect and starts the
		// wind-up.
		case State.Idle:
			SearchTarget();
			if( isTargetTargetable() )
			{
				// 標的出現したら、攻撃モードに入る
                if ((bool)mesh_renderer)
                {
                    mesh_renderer.updateWhenOffscreen = true;
                }

                attack_start_timer	= attack_start_time;
				attack_loop_timer	= attack_loop_time;
				attack_wait_timer	= attack_wait_time;

				playAnimCrossFade( "attack" );
				playAnimCrossFadeQue( "attack" );
				playAnimCrossFadeQue( "standby" );

				finishEffect();

				state = State.Attack_Start;					
			}
			break;
		// Wind-up phase: the vine turns toward the target for attack_start_time. It then snaps if
		// the target is still valid, otherwise it ends the attack.
		case State.Attack_Start:
			if( !isTargetTargetable() ) SearchTarget();		// ターゲット確定だったらスキャンしない
			look_target();
			attack_start_timer -= Singleton<TimeManager>.I.DeltaTime3D;
			if( attack_start_timer < 0f )
			{
				if( isTargetTargetable() ) state = State.Attack_snap;
				else state = State.Attack_End;
			}
			break;
		// Either phase ends when the loop timer drops below zero or the target stops qualifying.
		case State.Attack_snap:
		case State.Attack_pull:
			if( !isTargetTargetable() ) SearchTarget();						// ターゲット確定だったらスキャンしない
			attack_loop_timer -= Singleton<TimeManager>.I.DeltaTime3D;
			if( attack_loop_timer < 0f || !isTargetTargetable() )
			{
				state = State.Attack_End;
			}
			else
			{
				if( joint_names.Count() > 0 )
				{
					// Looked up by name every frame; this is the tip.
					Transform t = SearchTransform(joint_names[0],false);					// 手前に操作対象の関節が入っている前提
					// The aim point takes its y from attack_offset_y as an absolute height, not
					// relative to the target. It is then pulled back toward the vine by
					// attack_offset_z. For a target at (0,1,5) and the vine at the origin, the aim
					// point is (0,0.5,4.25).
					Vector3 side = target_chara.GetCenterPosition(); side.y = attack_offset_y;	// 標的方向ベクトル
					Vector3 front = side - this.transform.position; front.y = 0f;				// 標的前方向ベクトル
					// Avoids normalizing a near-zero vector when the target is directly above the
					// root.
					if( front.sqrMagnitude > 0.0001f )
					{
						side -= front.normalized * attack_offset_z;								// 前後オフセット
					}
					Vector3 offVec = side - t.position;				// 標的 - 関節
					// This is the horizontal reach of the tip from the root, which is checked
					// against attack_snap or attack_pull.
					Vector3 pkrVec = t.position - this.transform.position; pkrVec.y = 0f;		// くっつく範囲チェック用
					if( state == State.Attack_snap )
					{
						// snap: くっつく
						float attack_snap_speed = 5f * Singleton<TimeManager>.I.DeltaTime3D;	// くっつく速度
						Vector3 pos = t.position + offVec.normalized * attack_snap_speed;
						// Beyond the snap reach, the loop timer drains an extra attack_tired times
						// the delta, 11 times the normal rate with the default. The tip is also
						// blended 10 percent toward the snap circle.
						if( pkrVec.sqrMagnitude > attack_snap * attack_snap )
						{
							// くっつく範囲外では疲労時間を消費し、範囲内へ寄せる
							attack_loop_timer -= Singleton<TimeManager>.I.DeltaTime3D * attack_tired;

							Vector3 ppos = base.transform.position + pkrVec.normalized * attack_snap;
							ppos.y = pos.y;
							pos = pos * 0.9f + ppos * 0.1f;
						}
						// The height eases 10 percent per frame toward the aim height.
						pos.y = pos.y * 0.9f + side.y * 0.1f;
						t.position = pos;

						// 標的が十分に接近したら……
						float dist_sqr = offVec.sqrMagnitude;
						// Uses the distance measured before this frame's move. The vine switches
						// to pull once the tip is within 0.1, or within one frame's step, of the
						// aim point.
						if( dist_sqr < 0.01f || dist_sqr < attack_snap_speed*attack_snap_speed )
						{
							if( state == State.Attack_snap )
							{
								state = State.Attack_pull;
							}
						}
					}
					else
					{
						// pull: 引っ張る

						t.position = side;

						// 引っ張る力
						if( pkrVec.sqrMagnitude > 0.04f )
						{
							// The pull grows with squared reach and is capped at attack_acc_max.
							// It runs only beyond a reach of 0.2. For example, a reach of 2 gives
							// (4*30 + 40*1) * 0.016 = 2.56, pushing the target toward the root.
							float acc = (pkrVec.sqrMagnitude * attack_pull_power + attack_pull_speed * target_chara.MoveSpeedCoefficient) * Singleton<TimeManager>.I.DeltaTime3D;
							if( acc > attack_acc_max ) acc = attack_acc_max;
							target_chara.PushVelocity -= acc * pkrVec.normalized;
						}

						// くっついていられるか判定する
						// ・引っ張り中・数値・標的の挙動次第
						if( pkrVec.sqrMagnitude > attack_pull * attack_pull || offVec.sqrMagnitude > 1f )
						{
							// Holding the target tires the vine when the reach exceeds attack_pull
							// or the tip is more than 1 from the aim point.
							attack_loop_timer -= Singleton<TimeManager>.I.DeltaTime3D * attack_tired;
						}
					}

					// 他の関節も連動する
					for( int i = 1; i < joint_names.Count(); i++ )
					{
						Transform tj = SearchTransform(joint_names[i],false);

						// Joint i is placed at fraction i/count of the way from its rest position
						// to the tip. With three joints, joint 1 sits a third of the way and joint
						// 2 two thirds of the way.
						Vector3 jntVec = t.position - joint_pos0[i];					// 関節初期位置と対象関節の距離を
						tj.position = joint_pos0[i] + jntVec * ( (float)i / (float)joint_names.Count() );				// 関節初期位置から按分して位置を出す
					}
				}
				look_target();
			}
			break;
		// Attack_End waits attack_wait_time while moving the joints back to their world rest
		// positions at 10 units per second, then returns to Idle.
		case State.Attack_End:
			attack_wait_timer -= Singleton<TimeManager>.I.DeltaTime3D;
			if( attack_wait_timer < 0f ) {
                if ((bool)mesh_renderer)
                {
                    mesh_renderer.updateWhenOffscreen = false;
                }
                state = State.Idle;
            }
			else
			{
				// 関節を元の位置に戻す
				for( int i = 0; i < joint_names.Count(); i++ )
				{
					Transform t = SearchTransform(joint_names[i],false);
					Vector3 offVec = joint_pos0[ i ] - t.position;		// 関節初期位置 - 関節
					float dist_sqr = offVec.sqrMagnitude;
					// The value is one frame's step length; squaring it below gives a snap when
					// the joint is within one step.
					float move_sqr = Singleton<TimeManager>.I.DeltaTime3D * 10f;
					if( dist_sqr < 0.01f || dist_sqr < move_sqr * move_sqr )
					{
						t.position = joint_pos0[ i ];
					}
					else
					{
						t.position += offVec.normalized * Singleton<TimeManager>.I.DeltaTime3D * 10f;
					}
				}
			}
			break;
		// Damage turns toward the attacker at a quarter of the normal rate and eases the joints
		// back in local space at 5 units per second. When damage_wait_time runs out, it restores
		// standby and returns to Idle.
		case State.Damage:
			look_at( posAttacker, attack_rotate * 0.25f );
			damage_wait_timer -= Singleton<TimeManager>.I.DeltaTime3D;
			if( damage_wait_timer < 0f )
			{
                if ((bool)mesh_renderer)
                {
                    mesh_renderer.updateWhenOffscreen = false;
                }
                // 挙動再開
                if( !isAnimPlaying("standby") )
				{
					playAnimCrossFade("standby");
				}

				finishEffect();

				state = State.Idle;
			}
			else
			{
				// 関節を元の位置に戻す
				for( int i = 0; i < joint_names.Count(); i++ )
				{
					Transform t = SearchTransform(joint_names[i],false);
					Vector3 offVec = joint_posLcl0[ i ] - t.localPosition;		// 関節初期位置 - 関節
					float dist_sqr = offVec.sqrMagnitude;
					// Snaps into place once within 0.1.
					if( dist_sqr < 0.01f )
					{
						t.localPosition = joint_posLcl0[ i ];
					}
					else
					{
						t.localPosition += offVec.normalized * Singleton<TimeManager>.I.DeltaTime3D * 5f;
					}
				}
			}
			break;
		case State.Dead:
			// Waits until no animation is playing before calling Death.
			if( !isAnimPlaying() )
			{
                if ((bool)mesh_renderer)
                {
                    mesh_renderer.updateWhenOffscreen = false;
                }

				Death();
			}
			break;
		}
	}


	protected bool isAnimPlaying()
	{
		// Returns false when there is no legacy Animation component.
		return ( null != animation && animation.isPlaying );
	}

	protected bool isAnimPlaying( string name )
	{
		return ( null != animation && animation.IsPlaying( name ) );
	}

	protected void playAnim( string name )
	{
		// The animation wrappers do nothing when there is no Animation component.
		if( null != animation )
		{
			animation.Play( name );
		}
	}

	protected void playAnimCrossFade( string name )
	{
		if( null != animation )
		{
			animation.CrossFade( name );
		}
	}
	
	protected void playAnimCrossFadeQue( string name )
	{
		if( null != animation )
		{
			// Plays after the current clip ends instead of interrupting it.
			animation.CrossFadeQueued( name );
		}
	}

	// ダメージ処理 ＠子から呼ばれます
	public void OnTriggerEnterByChild( Collider collider )
	{
		// Hits on the weak-joint trigger take the same OnTriggerEnter path as hits on the root
		// collider.
		OnTriggerEnter( collider );
	}


	protected override bool IsValidDamage(Collider collider)
	{
		if( !base.IsValidDamage(collider) ) return false;

		AttackCollision ac = collider.gameObject.GetComponent<AttackCollision>();
		if( null == ac ) return false;

		// オーナーチェック
		if( null == ac.Attacker || null == Singleton<CharacterManager>.I.myChara ) return false;
		// Only attacks owned by the local player's character can damage the vine.
		return ( ac.Attacker == Singleton<CharacterManager>.I.myChara );
	}

	protected override void HitReaction(Collider collider)
	{
		AttackCollision ac = collider.GetComponent<AttackCollision>();
		HitReaction_Impl(ac);
	}


	/**
		ヒットリアクション
	 */
	protected override void HitReaction(AttackCollision ac)
	{
		HitReaction_Impl(ac);
	}

	/**
		implements
	 */
	private void HitReaction_Impl(AttackCollision ac)
	{
		// Requires a Character attacker with an equipped weapon. It enters Damage, plays the
		// "death" clip with standby queued, shows effect id 25 at the weak point, records the
		// attacker's position and ends the attacker's stealth.
		if( null == ac ) return;
		if( null == ac.Attacker ) return;

		Character c = ac.Attacker as Character;
		if( null == c ) return;
		if( c.EquipWeapon == null ) return;

		damage_wait_timer = damage_wait_time;
		playAnim("death");
		playAnimCrossFadeQue("standby");
		state = State.Damage;

		playEffect(25);

		posAttacker = c.GetCenterPosition();

		// ステルス解除
		c.EndStealth();
	}


	
	/*===============================================================================
	// エフェクト制御
	===============================================================================*/
	private EffectController effect = null;
	
	public virtual void playEffect( int effectId )
	{
		// Any previous effect is removed first; an id of zero or less only clears it.
		finishEffect();

		if( effectId > 0 )
		{
			effect = Singleton<EffectManager>.I.Create(effectId, trnsWeakPoint );

			if( null != effect )
			{
				// The effect is parented to the weak point, 0.3 above it, and does not follow its
				// rotation.
				effect.Parent			= trnsWeakPoint;
				effect.LocalScale		= Vector3.one;
				effect.LocalPosition	= Vector3.up * 0.3f;
				effect.isDependRotation = false;
			}
		}
	}
	
	public virtual void finishEffect()
	{
		if( effect != null )
		{
			Singleton<EffectManager>.I.Destroy(effect, true);
			effect = null;
		}
	}

	void OnCompleteScale()
	{
		// Hands this object to StageManager.DestroyObject.
		Singleton<StageManager>.I.DestroyObject(this);
	}

	public override bool IsDead()
	{
		// Only the Dead state counts.
		return (state == State.Dead);
	}

	//--------------------------
	// onDestroy
	//--------------------------
	protected override void OnDestroy()
	{
		// Removes the effect before the base teardown.
		finishEffect();
		base.OnDestroy();
	}


	//--------------------------
	// Dummy
	//--------------------------
	protected override void SetupItems() { }
	/// <summary>
	/// These empty overrides suppress the base break effect and break sound.
	/// </summary>
	public override void PlayBreakEffect() { }
	public override void PlayBreakSE() { }





	/*-----------------------------------
		現在位置更新用子コライダトリガ
	 */
	public class SnapPullVineChildColliderTrigger : MonoBehaviour
	{
		/// <summary>
		/// Set by SetParent from SnapPullVine.Start. Update does nothing until then, or at all if
		/// the root has no BoxCollider.
		/// </summary>
		private SnapPullVine parent;
		private BoxCollider parent_collider;

		/**
			Update
		 */
		public void Update()
		{
			// あたり判定位置と距離から、掴める距離を更新する
			if( null != parent_collider )
			{
				// Converts this joint into the root's local space, centers the box halfway to it
				// along z and sizes it 1.25 longer. A joint at local z 4 gives a center of 2 and a
				// size of 5.25.
				Vector3 pos = parent.transform.InverseTransformPoint(transform.position);

				Vector3 c = parent_collider.center;
				c.z = pos.z * 0.5f;
				parent_collider.center = c;

				Vector3 s = parent_collider.size;
				s.z = pos.z + 1.25f;
				parent_collider.size = s;
			}
		}

		/**
			set me on parent
		 */
		public void SetParent( SnapPullVine in_parent )
		{
			parent = in_parent;
			parent_collider = parent.GetComponent<BoxCollider>();
		}
	}
}
