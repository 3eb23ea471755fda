/*
 * Boss monster with two weak-point colliders, a stomach and a head, whose hits reach it through
 * HitListener components. Damage reported in a frame is not applied at once: DamageProcess queues
 * it, and Update applies one queued hit every few frames, preferring weak-point hits. Stomach hits
 * outside knock-down are counted, and Update copies that count into the AI parameter
 * StomachDamageCount each frame. SetupKnockDown and RecoverStandUp bracket the knock-down state,
 * which also moves the targeted weak point from stomach to head. Handlers taking object[]
 * arguments run the attacks and share howlingArea, the caught-character list and the stomach
 * collider's enabled flag.
 */
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// モンスター2001
/// </summary>
public class Monster_2001 : BossMonster
{
    //! ダメージ情報
    protected class DamageInfo
    {
        public GameObject		hitObj;		//!< 当たったゲームオブジェクト
        public StageObject		attacker;	//!< 攻撃者
        public AttackTable.HitData	hit;		//!< (数値)ヒット属性データ
        public StatusData		status;		//!< 変化するステータス
        public DamageData		damage;		//!< ダメージデータ
		
        /// <summary>
        /// Stores the references as given; an entry lives only until the next processing tick in
        /// Update clears the list.
        /// </summary>
        public DamageInfo(GameObject hitObj, StageObject attacker, AttackTable.HitData hit, StatusData status, DamageData damage)
        {
		this.hitObj	= hitObj;
		this.attacker	= attacker;
		this.hit	= hit;
		this.status	= status;
		this.damage	= damage;
        }
    }

	//! モンスター一生成用のID
	public enum StateID
	{
		/// <summary>
		/// The following members count on from here, so GetAngry is 46 and Max is 47;
		/// GetWeakPointTransform compares the current state's ID against KnockDown.
		/// </summary>
		KnockDown   = 45,	//!< ダウン
        	GetAngry,										//!< 激おこ
            	Max,											//!< 最大
	}

    /// <summary>
    /// Raised by stomach hits only while not knocked down, reset to zero by SetupKnockDown and
    /// RecoverStandUp, and pushed into the AI parameter on each Update once that parameter is
    /// found.
    /// </summary>
    private int stmachDamageCount = 0;									//!< お腹のダメージ回数
    private Transform weakTransformBody = null;							//!< お腹の弱点座標
    private Transform weakTransformHead = null;							//!< 頭の弱点座標
	private SphereCollider weakCollisionBody = null;						//!< お腹の弱点コリジョン
	private SphereCollider weakCollisionHead = null;						//!< 頭の弱点コリジョン
	private bool isKnockDown = false;										//!< ダウンしているかどうか
    /// <summary>
    /// Filled by DamageProcess and drained by Update, so several hits landing in the same few
    /// frames collapse into a single applied hit.
    /// </summary>
    protected List<DamageInfo> damageInfos = new List<DamageInfo>();		//!< ダメージ情報のリスト
	/// <summary>
	/// Frame counter for the damage tick; it runs from 0 and resets once it passes 5.
	/// </summary>
	protected int damageProcessCount = 0;									//!< ダメージ計算を行うカウント

	/// <summary>
	/// Created by CreateAreaFan, read by Howling, and destroyed or erased by CreateAreaFan,
	/// SetupKnockDown, OnActionEnd and the AI reset in Update.
	/// </summary>
	private AngleArea howlingArea = null;									//!< 咆哮の範囲判定(ビューのデバッグ表示用)
	private AISystem.IntParameter stomachDamageCountParam = null;			//!< AI側のお腹のダメージ回数パラメーター

    /// <summary>
    /// Awake this instance.
    /// </summary>
    protected override void Awake()
    {
        base.Awake();

        //旋回速度を変更(通常は6)
        RotateSpeed = 0.5f;

        //弱点のコリジョンの初期化
        {
            // Each weak point gets its own sphere collider of radius 0.25 on the named transform;
            // the stomach sphere is moved 0.2 back along local z, the head sphere stays centred.
            this.weakTransformBody = SearchTransform("WeakPoint_Stomach", false);
            this.weakCollisionBody = this.weakTransformBody.gameObject.AddComponent<SphereCollider>();
            this.weakCollisionBody.radius = 0.25f;
            this.weakCollisionBody.center = new Vector3(0.0f,0.0f,-0.2f);

            //ヒット通知用コンポーネントを追加
            HitListener hitListener = this.weakTransformBody.gameObject.AddComponent<HitListener>();
            // The listener forwards hits on this child object to the monster, so the hit object's
            // name ("WeakPoint_Stomach" or "WeakPoint_Head") later selects the weak-point defence
            // in CreateDamageData.
            hitListener.SetSendCharacter(this);
        }

        {
            this.weakTransformHead = SearchTransform("WeakPoint_Head", false);
            this.weakCollisionHead = this.weakTransformHead.gameObject.AddComponent<SphereCollider>();
            this.weakCollisionHead.radius = 0.25f;

            //ヒット通知用コンポーネントを追加
            HitListener hitListener = this.weakTransformHead.gameObject.AddComponent<HitListener>();
            hitListener.SetSendCharacter(this);
        }

	    // ダメージ画面は抑制
	    isLookDamage = false;
	}

	//! 開始
	protected override void Start()
	{
		base.Start();
		
		//ステートの値を初期化
		{
			EnemyAIController enemyAIController = this.controller as EnemyAIController;
			if( null != enemyAIController && null != enemyAIController.aiRuntimeController )
			{
				// The AI runtime may not be ready yet, in which case the parameter stays null and
				// Update keeps retrying the lookup.
				this.stomachDamageCountParam = enemyAIController.aiRuntimeController.controller.GetParameter("StomachDamageCount") as AISystem.IntParameter;
				if(null != this.stomachDamageCountParam)
				{
					this.stomachDamageCountParam.Value = this.stmachDamageCount;
				}
			}
		}
	}

	/// <summary>
	/// Update this instance.
	/// </summary>
	protected override void Update()
    {
        base.Update();

        //ダメージ処理
        ++this.damageProcessCount;
        // With the counter starting at 0, this becomes true when it reaches 6, so a buffered hit
        // is applied on every sixth Update.
        if(5  < this.damageProcessCount)
        {
            this.damageProcessCount = 0;
            if(0 < this.damageInfos.Count)
            {
                DamageInfo damageInfo = null;
                // The first entry in list order that hit either weak point wins; head and stomach
                // are not ranked against each other, only above ordinary hits.
                foreach(DamageInfo info in this.damageInfos)
                {
                    //弱点ダメージ優先
                    if("WeakPoint_Head" == info.hitObj.name)
                    {
                        damageInfo = info;
                        break;
                    }
                    else if("WeakPoint_Stomach" == info.hitObj.name)
                    {
                        damageInfo = info;
                        break;
                    }
                }
                // No weak-point hit in the batch, so the earliest queued hit is used instead.
                if(damageInfo == null)
                    damageInfo = this.damageInfos[0];
                base.DamageProcess(damageInfo.hitObj, damageInfo.attacker, damageInfo.hit, damageInfo.status, damageInfo.damage);
                // Every other queued hit from this window is dropped, not carried over.
                this.damageInfos.Clear();
            }
        }
		
		//現在の実装だと起き上がり直後にidleに強制遷移してしまう
		//ステート実行後はステートの変化したパラメーターの値をAI側のパラメーターに反映する仕様の形にすれば回避できる
		if(null == this.stomachDamageCountParam)
		{
			// Runs only until the parameter is found; on the frame the AI controller is available,
			// the monster is reset to a neutral idle: caught characters released, the pull
			// stopped, the stomach effect stopped and the fan area erased. While the lookup still
			// yields null, this block runs again on each frame.
			EnemyAIController enemyAIController = this.controller as EnemyAIController;
			if( null != enemyAIController && null != enemyAIController.aiRuntimeController )
			{
				this.stomachDamageCountParam = enemyAIController.aiRuntimeController.controller.GetParameter("StomachDamageCount") as AISystem.IntParameter;
				if(null != this.stomachDamageCountParam)
				{
					this.stomachDamageCountParam.Value = this.stmachDamageCount;
				}
				this.ReleaseChara();
				this.StopForceMoveWithPlayer();
				this.StopEffect(Monster.Effect.StomachDamage);
				if(null != this.howlingArea)
				{
					this.EraseAngleArea(this.howlingArea, 0f);
					this.howlingArea = null;
				}
				this.ReleaseAllCatchCharacter();
				this.Idle(false);
			}
		}
		else
		{
			// Keeps the AI side in step with the count after every change made by
			// OnDamageReaction, SetupKnockDown or RecoverStandUp.
			this.stomachDamageCountParam.Value = this.stmachDamageCount;
		}
	}

	/// <summary>
	/// Releases the chara.
	/// </summary>
	private void ReleaseChara()
	{
	    ReleaseAllCatchCharacter();
	}

    /// <summary>
    /// 死んだ時
    /// </summary>
    public override void Death()
    {
		base.Death();

		this.ReleaseChara();
    }

	/// <summary>
	/// The weax point Transform
	/// </summary>
	/// <returns>The weax point Transform.</returns>
	/// <param name="attacker">Attacker.</param>
	public override Transform GetWeakPointTransform(StageObject attacker)
	{
		// During the knock-down state the head becomes the target; in every other state, or with
		// no state, the stomach is returned.
		if(null != this.StateContext && null != this.StateContext.CurrentState && this.StateContext.CurrentState.GetID()==(int)StateID.KnockDown)
		{
			return (this.weakTransformHead);
		}
		return (this.weakTransformBody);
	}

	//! 待機モーションの再生 ※スタン時
	public override void PlayMotionIdleStun()
	{
		// Stun uses the ordinary idle motion.
		PlayMotionIdle();	//!< リダイレクト
	}

	/// <summary>
	/// ダウンモーションの再生
	/// </summary>
	public void PlayMotionKnockDown()
	{
	    // Stopping first discards whatever is playing so the two queued clips play back to back
	    // from a clean start.
	    animation.Stop();
	       
	    animation.CrossFadeQueued("anm_12001203");
	    animation.CrossFadeQueued("anm_12001204");
	}

	/// <summary>
	/// ダウン復帰モーションの再生
	/// </summary>
	public void PlayMotionKnockDownRecovery()
	{
	    Animation anim = GetAnimation();
	    if( null != anim )
	    {
		    anim.CrossFade("anm_12001205");
	    }
	}

	/// <summary>
	/// ダウン中ダメージ反応モーションの再生
	/// </summary>
	public void PlayMotionKnockDownDamageReaction()
	{
	    Animation anim = GetAnimation();
	    if( null != anim )
	    {
		    anim.CrossFade("anm_12001206");
	    }
	}

	/// <summary>気絶の有効化</summary>
	/// <param name="hit">ヒットデータ</param>
	/// <param name="attacker">攻撃してきたオフェンス</param>
	public override CharacterStatusStun Stun(AttackTable.HitData hit, StageObject attacker)
	{
	    // The base stun status is kept, and only the motion is replaced with this monster's stun
	    // clip.
	    CharacterStatusStun stun = base.Stun(hit, attacker);
	       
	    animation.Stop();
	    animation.CrossFade("anm_12001003");
	    return stun;
	}

	//! ヒット待機可能か？
	protected override bool CanKnockBack()
	{
		// Knock-back is never allowed for this monster.
		return false;
	}

	//! ダメージリアクション
	protected override void OnDamageReaction(DamageData damage)
	{
		base.OnDamageReaction(damage);

		// A killing hit gets no reaction: neither the knock-down state is notified nor the stomach
		// count raised.
		if( IsDead() )
		{
			return;
		}

		if( isKnockDown )
		{
			//ステートにダメージを食らったことを通知
			StoneGolemStateKnockDown stateKnockDown = this.StateContext.CurrentState as StoneGolemStateKnockDown;
			if(null != stateKnockDown)
			{
				// While down, hits go to the knock-down state instead of the counter, so stomach
				// hits in that time do not build toward the next knock-down.
				stateKnockDown.OnDamageReaction();
			}
		}
		else if(damage.HitObjName == "WeakPoint_Stomach")
			this.stmachDamageCount++;
	}

	/// <summary>
	/// ダメージ処理
	/// </summary>
    //ダメージ計算が重すぎて誤動作を起こすので、
    //何段にも渡ると同時にダメージ計算を行って
    //誤動作を起こすのでこいつで確保
    protected override void DamageProcess(GameObject hitObj, StageObject attacker, AttackTable.HitData hit, StatusData status, DamageData damage)
    {
        // Only queues the hit; the real base.DamageProcess call happens later from Update's tick.
        this.damageInfos.Add(new DamageInfo(hitObj, attacker, hit, status, damage));
    }

#region Attack

	//! ダメージデータの作成
	/// <param name="hitObj">ヒットしたオブジェクト</param>
	/// <param name="ac">アタックコリジョン</param>
	/// <param name="isBackAttack">`true`なら背後からの攻撃</param>
	protected override DamageData CreateDamageData(GameObject hitObj, AttackCollision ac, bool isBackAttack)
	{
		//弱点の場合、MDTからデータを取得する
		Defence ndefence = defence;

		MonsterTable.Data wdata = null;

        // The weak-point table entries sit at fixed offsets from the monster's id; for an id of
        // 100 the stomach reads entry 9100 and the head entry 9200.
        if(hitObj.name == "WeakPoint_Stomach")
            wdata = MonsterTable.Datas[monsterData.monsterId + 9000];
        else if(hitObj.name == "WeakPoint_Head")
            wdata = MonsterTable.Datas[monsterData.monsterId + 9000 + 100];

		if(wdata != null) 
		{
			// A fresh Defence keeps the defender, defence value and element-invalid flags of the
			// normal defence, but takes every block rate and resistance from the weak-point entry
			// and turns critical hits off.
			ndefence = new Defence();
			ndefence.defencer = defence.defencer;
			ndefence.IsInvalidCritical	= true;
			ndefence.DefenseValue	    = defence.DefenseValue;
			// 武器属性
			ndefence.WeaponAttributeBlock.SlashBlock	= wdata.slashBlock;		//!< 斬属性ブロック[%]
			ndefence.WeaponAttributeBlock.BeatBlock		= wdata.beatBlock;		//!< 打属性ブロック[%]
			ndefence.WeaponAttributeBlock.StabBlock		= wdata.stabBlock;		//!< 突属性ブロック[%]
			ndefence.WeaponAttributeBlock.MagicBlock	= wdata.magicBlock;		//!< 魔属性ブロック[%]
			ndefence.WeaponAttributeBlock.MonsterBlock	= wdata.monsterBlock;	//!< 獣属性ブロック[%]

			// (数値)属性
			ndefence.AttributeBlock.FireBlock		= wdata.fireBlock;		//!< 火属性ブロック[%]
			ndefence.AttributeBlock.WaterBlock		= wdata.waterBlock;		//!< 水属性ブロック[%]
			ndefence.AttributeBlock.ThunderBlock	= wdata.thunderBlock;	//!< 雷属性ブロック[%]
			ndefence.AttributeBlock.DarkBlock		= wdata.darkBlock;		//!< 闇属性ブロック[%]
			ndefence.AttributeBlock.LightBlock		= wdata.lightBlock;		//!< 光属性ブロック[%]
			ndefence.ElementInvalid.IsFireInvalid	= defence.ElementInvalid.IsFireInvalid;			//!< 火属性に対する防御力の無効状態フラグ
			ndefence.ElementInvalid.IsWaterInvalid	= defence.ElementInvalid.IsWaterInvalid;		//!< 水属性に対する防御力の無効状態フラグ
			ndefence.ElementInvalid.IsThunderInvalid= defence.ElementInvalid.IsThunderInvalid;		//!< 雷属性に対する防御力の無効状態フラグ

			// 状態異常への耐性
			ndefence.StatusAilmentsBlock.Copy(wdata);

			// ステータスダウンへの耐性
			ndefence.StatusDebuffBlock.atkDown				 = wdata.atkDown;			//!< 攻撃力ダウンへの耐性値
			ndefence.StatusDebuffBlock.defDown				 = wdata.defDown;			//!< 防御力ダウンへの耐性値
			ndefence.StatusDebuffBlock.allElementDown		 = wdata.elementDown;		//!< 全属性耐性ダウンへの耐性値
			ndefence.StatusDebuffBlock.sprDown				 = wdata.sprDown;			//!< 声援回復力ダウンへの耐性値
			ndefence.StatusDebuffBlock.allStatusDown		 = wdata.statusDown;		//!< 状態異常の発生率アップへの耐性値
			ndefence.StatusDebuffBlock.paramDown			 = wdata.paramDown;			//!< 能力効果時間ダウンへの耐性値
			ndefence.StatusDebuffBlock.weakBlockDown		 = wdata.weakDown;			//!< 弱点ブロックダウンへの耐性値
        }

		// Hits on any other object use the monster's normal defence unchanged.
		var damage = ac.CreateDamageData(ndefence, isBackAttack);
        // The name is stored so OnDamageReaction can tell stomach hits apart later.
        damage.HitObjName = hitObj.name;
		return damage;
	}

	/// <summary>
	/// ダメージマネージャを経由してダメージエフェクトを再生
	/// </summary>
	/// <param name="hitObj">ダメージを受けたオブジェクト</param>
	/// <param name="damage">ダメージデータ</param>
	/// <param name="damageValue">最終的に対象に与えられるダメージ</param>
	/// <param name="elementDamageValue">属性ダメージ</param>
	/// <param name="attackerPosition">攻撃の位置</param>
	protected override DamageFont PlayDamageEffect(StageObject hitObj, DamageData damage, int damageValue, int elementDamageValue, Vector3 attackerPosition)
	{
		// The effect is placed at this monster's centre, not at the weak point that was hit.
		return damage.PlayHitEffect(damageValue, elementDamageValue, GetCenterPosition(), attackerPosition, hitObj, !damage.IsRollOver, PopDamageEffectInfo());
	}
#endregion

	/// <summary>
	/// ダウン開始
	/// </summary>
	private void KnockDown()
	{
	    this.StateContext.SetState(new StoneGolemStateKnockDown(this),true);
	}

	/// <summary>
	/// ダウン用セットアップ
	/// </summary>
	public void SetupKnockDown()
	{
	    // The stomach cannot be hit while down; RecoverStandUp turns it back on and both reset the
	    // stomach counter.
	    this.weakCollisionBody.enabled = false;
	    this.stmachDamageCount = 0;
	    this.StopForceMoveWithPlayer();
	    this.StopEffect(Monster.Effect.StomachDamage);
	    this.StopEffect(Monster.Effect.PreKnockDown);
		if(null != this.howlingArea)
		{
		    UnityEngine.GameObject.Destroy(this.howlingArea.gameObject);
		    this.howlingArea = null;
		}
	    this.isKnockDown = true;
	}

	//! ダウンからの復帰
	public void RecoverStandUp()
	{
	    this.weakCollisionBody.enabled = true;
	    this.stmachDamageCount = 0;
	    this.isKnockDown = false;
	}

	/// <summary>
	/// 目的の角度が決定したのちの旋回速度を返す
	/// </summary>
	/// <returns>旋回速度</returns>
	public override float GetMoveToActionRotationSpeed()
	{
		// Fixed turn speed once the target angle is chosen, separate from the RotateSpeed of 0.5
		// set in Awake.
		return 1.0f;
	}

	/// <summary>
	/// 揺れる
	/// </summary>
	private void Shake()
	{
	    FieldCamera camera = Singleton<CameraManager>.I.root3D.GetComponent<FieldCamera>();
	    camera.Shake(new Vector3(0.0f,0.1f,0),0.5f,true);
	}

	/// <summary>
	/// 岩を落とす
	/// </summary>
	private void Falling()
	{
	    // Rocks are aimed at the target, so nothing is spawned without one.
	    if(null == TargetObject)
	        return;
	    FieldCamera camera = Singleton<CameraManager>.I.root3D.GetComponent<FieldCamera>();
	    camera.Shake(new Vector3(0.0f,0.1f,0),3.0f,true);

	    //落下岩の設置
	    float height = 8.0f;
	    // Int Random.Range excludes its upper bound, so this picks one index from 0 to 4 whose
	    // rock lands straight above the target's weak point.
	    int targetCreate = UnityEngine.Random.Range(0,5);
	    for(int i = 0;i < 5;i++)
	    {
		//オブジェクトの生成
		GameObject rock = ((GameObject)GameObject.Instantiate(Resources.Load("Weapon/Prefabs/Bullet/wep_blt_00000003")));
		rock.transform.parent = Singleton<StageManager>.I.fieldRoot.transform;

		//攻撃コリジョンの初期化
		AttackCollision collision = rock.AddComponent<AttackCollision>();
		BoxCollider box = (BoxCollider)rock.GetComponent(typeof(BoxCollider));
		// The first argument grows by 0.25 per rock, 2.5, 2.75 up to 3.5, matching the 0.25 s fall
		// delay given to iTween below.
		collision.SetCollisionData(2.5f + (i * 0.25f),box.center,box.size,100,this.Hit);
		collision.SetupAttacker(this);

		//位置の修正
		Vector3 pos =  TargetObject.GetWeakPointTransform(null).position;
		pos.y = height;
		if(i == targetCreate)
		{
		    rock.transform.position = pos;
		}
		else
		{
		    // The other four rocks are scattered 2 to 4 units away in a random direction around
		    // the target point.
		    rock.transform.localPosition = pos + Quaternion.Euler(0,UnityEngine.Random.Range(0.0f,360.0f),0) * (Vector3.forward * UnityEngine.Random.Range(2.0f,4.0f));
		}
		rock.transform.localRotation = Quaternion.Euler(0,UnityEngine.Random.Range(0.0f,360.0f),0);
		rock.transform.localScale = Vector3.one * 4;
		// Each rock falls from height 8 to 0 over 2 seconds, starting 0.25 s after the previous
		// one, with an ease-in curve so it speeds up as it drops.
		iTween.MoveTo(rock,iTween.Hash("y",0.0f,"time",2.0f,"delay",i * 0.25f,"easetype",iTween.EaseType.easeInQuart,"oncomplete",string.Empty));
	    }
	}

	/// <summary>
	/// 引力を有効にする
	/// </summary>
	private void Attracted(bool isValid)
	{
	    // True starts pulling players with a strength of -5; false stops the pull.
	    if(isValid)
	        this.StartForceMoveWithPlayer(-5.0f);
	    else
	        this.StopForceMoveWithPlayer();
	}
	
	/// <summary>
	/// 咆哮
	/// </summary>
	private void Howling(int attackID)
	{
	    // Without a fan area from CreateAreaFan nothing is hit, but the pull is still stopped
	    // below.
	    if(null != this.howlingArea)
	    {
	
			// Targets are taken from the fan at the moment of the roar; no collider contact is
			// involved.
			List<Character> hitChars = howlingArea.GetCharactersInside(this.howlingArea.FilterOwner);

			AttackCollision collision = this.howlingArea.gameObject.AddComponent<AttackCollision>();
			collision.SetupAttacker(this);
			collision.attack.IsFlying = true;						//攻撃が地に足つかないらしい
			collision.SetCollisionData(1.0f, this.AttackValue, this.Hit);

			// When an attack is running, the hit data at attackID replaces whatever
			// SetCollisionData set.
			if(null != this.currentAttack)
				collision.hit = this.currentAttack.hitDatas[attackID];

			foreach(Character target in hitChars)
			{
		    	// Each target is hurt on its own weak point, so the roar cannot miss a character
		    	// inside the area.
		    	target.BeHurt(target.GetWeakPointTransform(this).gameObject, collision);
			}

	 	Singleton<CameraManager>.I.root3D.GetComponent<FieldCamera>().Shake(new Vector3(0.0f,0.1f,0),1.5f,true);
	    }
	
	    // Ends any pull started by Attracted, whether or not the roar hit anyone.
	    StopForceMoveWithPlayer();
	}

	//! ターゲット用のカーソルの位置
	public override Transform GetTargetCursorTransform()
	{
		// The cursor follows the same stomach/head switch as knock-down.
		return GetWeakPointTransform(null);
	}

	private void CreateAreaFan(object[] args)
	{
	    // Unboxing needs exact types: args[0] must be a boxed bool and args[1] and args[2] boxed
	    // floats, or an InvalidCastException is thrown.
	    bool enable = (bool)args[0];

	    if(enable)
	    {
		if(null != this.howlingArea)
		{
			UnityEngine.GameObject.Destroy(this.howlingArea.gameObject);
			this.howlingArea = null;
		}
		// Any earlier area is destroyed first, so at most one fan area exists.
		this.howlingArea = CreateAngleArea((float)args[1],(float)args[2],0,Color.red);
	    }
	    else
	    {
		if(null != this.howlingArea)
		{
		    UnityEngine.GameObject.Destroy(this.howlingArea.gameObject);
		    this.howlingArea = null;
		}
	    }
	}

	private void CatchChara(object[] args)
	{
		string boneName = (string)args[0];
		float findRadius = (float)args[1];

		// The stomach collider stays off until Stump turns it back on, including when the bone is
		// not found and the method returns early.
		this.weakCollisionBody.enabled = false;

		Transform catchBone = SearchTransform(boneName, false);
		if(null == catchBone)
			return;
		SetCatchTransform(catchBone);

		// Characters are searched around the point halfway between the monster's root and the
		// catch bone.
		Vector3 center = (myTransform.position + CatchTransform.position) * 0.5f;

		List<Character> charas = Singleton<CharacterManager>.I.SearchValidFriends();
		foreach(Character c in charas)
		{
			// Characters that are neither original nor standalone are skipped.
			if(false == c.IsOriginal && false == c.IsStandalone)
				continue;

			// Comparing squared distances avoids a square root; a radius of 2 catches characters
			// closer than 2 units, since 4 is compared with the squared distance.
			if((c.GetCenterPosition() - center).sqrMagnitude < findRadius * findRadius)
			{
				this.CatchCharacter(c);
			}
		}
	}

	/// 岩が潰れる(薙ぎ払いに統合するよ)
	private void Stump(object[] args)
	{

		int attackID = (int)args[0];
		string boneName = (string)args[1];
		float checkRadius = (float)args[2];

		Transform weak = SearchTransform(boneName, false);
		Vector3 center = (myTransform.position + weak.position) * 0.5f;

		
		{
			List<Character> damageTargetCharacters = new List<Character>();
			if(null != weak)
			{
				Character[] catchCharactes = GetCatchCharacters();

				List<Character> charas = Singleton<CharacterManager>.I.SearchValidFriends();
				foreach(Character c in charas)
				{
					if(false == c.IsOriginal && false == c.IsStandalone)
						continue;

					// Caught characters are always damaged, wherever they are, before the radius
					// check.
					if(catchCharactes.Contains(c) == true)
					{
						damageTargetCharacters.Add(c);
						continue;
					}

					if((c.GetCenterPosition() - center).sqrMagnitude < checkRadius * checkRadius)
					{
						damageTargetCharacters.Add(c);
					}
				}
			}

			{
				//ダメージ処理
				var collision = AttackCollision.CreateAttackBoxCollision(this, this.gameObject, currentAttack, attackID, Vector3.zero, Vector3.one, string.Empty, 0.1f);

				foreach(Character target in damageTargetCharacters)
				{
					target.BeHurt(target.GetWeakPointTransform(this).gameObject, collision);
				}

				// After the slam every caught character is released and the stomach becomes
				// hittable again, ending what CatchChara started.
				this.ReleaseAllCatchCharacter(true);
				this.weakCollisionBody.enabled = true;
			}
		}
	}

    public void CreatePile(object[] args)
    {
        if(null == this.TargetObject)
            return;

        //WaitStart:ピラーが上がる前の待機
        //HoldTime:ピラーを上げた後の同一状態での待機時間
		float waitStart = (float)args[0];
        float holdTime = (float)args[1];
        
        // The target's position is captured now, so the pillar rises where the target stood, not
        // where it is after the wait.
        StartCoroutine(ProcessPilie(this.TargetObject.myTransform.position,waitStart,holdTime));

    }

    /// <summary>
    /// ピラーを上げる
    /// </summary>
    /// <param name="endWait">止まっているの時間</param>
    private IEnumerator ProcessPilie(Vector3 pos,float startWait,float endWait)
    {
        yield return new WaitForSeconds(startWait);
        //音楽の再生
        Singleton<SoundManager>.I.PlaySplitSE(SoundManager.DirectActionSe.se_as_12001101_2);
        
        // The placed object is cast to RisingRock and given the owner, the hold time and its hit
        // data from the attack table.
        RisingRock rockObject = Singleton<StageManager>.I.PopPlacementObject(30013,pos,Quaternion.identity,Vector3.one,-1,-1,true) as RisingRock;
        rockObject.Owner = this;
        rockObject.Wait = endWait;
        rockObject.HitData = AttackTable.Datas[12001005].hitDatas[0];
        yield break;
    }

   	/// <summary>
	/// 激怒状態を始める
	/// </summary>
	protected override void Angry(float time)
	{
	    // The override only enters the anger state; BaseAngry gives access to the base anger
	    // behaviour that this override bypasses.
	    StoneGolemStateGetAngry state = new StoneGolemStateGetAngry(this);
	    state.Setup(time,"act_12001011");
	    this.StateContext.SetState(state,true);
	}

	/// <summary>
	/// 元々の激怒を開始するコール
	/// </summary>
	public void BaseAngry(float time)
	{
	    base.Angry(time);
	}

	/// <summary>
	/// キャラを掴んだ
	/// </summary>
	protected override void OnCatchCharacter(Character target)
	{
		base.OnCatchCharacter(target);

		// 掴んだキャラを見えなくする
		target.myTransform.localScale = Vector3.zero;
	}

	/// <summary>
	/// アクション終了通知
	/// </summary>
	/// <param name="skill">Skill.</param>
	public override void OnActionEnd(ActionSkillTable.Data skill)
	{
		base.OnActionEnd(skill);

		// Clears the effect and fan area an action may leave behind when it ends.
		this.StopEffect(Monster.Effect.StomachDamage);
		if(null != this.howlingArea)
		{
		    this.EraseAngleArea(this.howlingArea, 0f);
		    this.howlingArea = null;
		}
	}
}
