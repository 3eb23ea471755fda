/*
 * Runs a repeating area attack centred on this object for an owner character. A caller builds the
 * component with Builder and then calls Setup. Setup reads the burst interval, the collision count
 * and the stun rule from one attack-table hit entry, and the damage hit data from the entry after
 * it. Update advances a timer by the 3D delta time. Each time more than one interval has passed
 * since the last burst, OnBurst checks IsHitCheck, creates attack collisions and applies them to
 * each eligible character in range, then plays the burst effect on characters that were hit. Warp
 * callbacks re-parent or hide the effect, and OnDestroy releases it.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// 影分身が発生させる指定範囲内の攻撃オブジェクト
/// </summary>
public class ShadowCloneAttackInsideField : MonoBehaviour {

	/// <summary>
    /// ビルダークラス
    /// </summary>
    public class Builder<T> where T : ShadowCloneAttackInsideField
    {
        /// <summary>
        /// These are the values collected by the Set methods and copied into a new component by
        /// AddComponentTo. Each setter returns the builder, so calls can be chained.
        /// </summary>
        protected int id;
        protected Character owner;
        protected int burstEffectId;
        protected EffectController ec;
        protected float range;
        protected int skillId;
        protected bool autoDistribute;
        protected int orderIdNum = 1;
        protected bool isAffectFirst;
        

        //----------------------
        // 接続メソッド
        public Builder<T> SetId(int id)
        {
            this.id = id;
            return this;
        }

        public Builder<T> SetOwner(Character owner)
        {
            this.owner = owner;
            return this;
        }

        public Builder<T> SetBurstEffectId(int id)
        {
            this.burstEffectId = id;
            return this;
        }

        public Builder<T> SetEffectController(EffectController ec)
        {
            this.ec = ec;
            return this;
        }

        public Builder<T> SetRange(float range)
        {
            this.range = range;
            return this;
        }

        public Builder<T> SetSkillId(int id)
        {
            this.skillId = id;
            return this;
        }

        public Builder<T> SetAutoDistribute(bool flag)
        {
            this.autoDistribute = flag;
            return this;
        }

        public Builder<T> SetOrderIdNum(int num)
        {
            this.orderIdNum = num;
            return this;
        }

        public Builder<T> SetAffectFirst(bool flag)
        {
            this.isAffectFirst = flag;
            return this;
        }

        public T AddComponentTo(GameObject go)
        {
            // Copies every collected value before Setup runs. isAffectFirst must be set here
            // because Setup reads it, while an orderIdNum set here is overwritten by the base
            // Setup from the table's num0.
            T comp = go.AddComponent<T>();

            comp.id = this.id;
            comp.owner = this.owner;
            comp.burstEffectId = this.burstEffectId;
            comp.effectController = this.ec;
            comp.range = this.range;
            comp.skillId = this.skillId;
            comp.autoDistributeTarget = this.autoDistribute;
            comp.orderIdNum = this.orderIdNum;
            comp.isAffectFirst = this.isAffectFirst;
            return comp;
        }
    }


	
	public bool IsSendPacket
	{ get; set; }

	protected int id;
	protected int skillId;

	protected EffectController effectController = null;
	protected int burstEffectId;
	protected float range;
	protected float intervalTime = 1.0f;
	
	protected Character owner = null;			// 放ったキャラ
	protected bool autoDistributeTarget;		// 攻撃対象を自動分配するかどうか

	/// <summary>
	/// Damage hit data. Setup replaces it with the table entry that follows the parameter entry.
	/// </summary>
	protected AttackTable.HitData hit = new AttackTable.HitData();

	protected float timer = 0f;					// 影分身体表示からの時間
	protected float beforeAttackTime = 0f;		// 前の攻撃発射からの時間

	/// <summary>
	/// Number of attack collisions made per burst, with consecutive order ids starting at
	/// hit.orderId.
	/// </summary>
	protected int orderIdNum = 1;

	/// <summary>
	/// When positive, stunned characters are skipped during a burst.
	/// </summary>
	protected int ignoreAttack = 0;

    private bool isAffectFirst;
	

	/// <summary>
	/// Running count of BeHurt calls over the field's life. OnBurst compares it before and after
	/// each character to decide whether to play the burst effect.
	/// </summary>
	protected int HitNum
	{ get; private set; }



	/// <summary>
	///初期設定を行う
	/// </summary>
	public virtual void Setup(int atkId, int paramHitId)
	{
		this.IsSendPacket = true;
		this.HitNum = 0;
		
		InitTransform();
		
		AttackTable.Data data = AttackTable.Datas [atkId];

		AttackTable.HitData param = data.hitDatas [paramHitId];

		// The table value is in milliseconds, so 500 gives a 0.5 s interval.
		this.intervalTime = param.value / 1000.0f;

		this.orderIdNum = param.num0;

		this.ignoreAttack = param.num1;

        // beforeAttackTime starts at zero, so a timer preset to intervalTime exceeds the interval
        // on the first Update and bursts at once. A timer starting at zero waits until more than
        // intervalTime has passed.
        if (!isAffectFirst)
        {
            this.timer = 0f;
        }
        else
        {
            this.timer = intervalTime;
        }
        

		// paramHitId + 1 must be a valid index, since the damage entry is read from the slot right
		// after the parameter entry.
		this.hit = data.hitDatas [paramHitId + 1];
	}
	
	/// <summary>
	/// 更新
	/// </summary>
	protected virtual void Update ()
	{
		float deltaTime = Singleton<TimeManager>.I.DeltaTime3D;
		
		this.timer += deltaTime;
		
		// The test is strict and allows one burst per frame. beforeAttackTime jumps to the current
		// timer rather than adding the interval, so with interval 1.0 and 0.4 s frames, bursts
		// land at 1.2, 2.4 and so on.
		if (this.timer - this.beforeAttackTime > this.intervalTime)
		{
			this.beforeAttackTime = this.timer;
			
			OnBurst();
		}
	}
	
	/// <summary>
	/// バースト
	/// </summary>
	protected virtual void OnBurst()
	{
		if (!IsHitCheck ())
		{
			return;
		}
		
		AttackCollision[] attacks = CreateAttackColision (this.orderIdNum);

		OnBurst(attacks);
    }
    
    protected virtual void OnBurst(AttackCollision[] acList)
	{
		List<Character> charas = null;
		
		// With auto distribution, every character in range is a candidate and each collision's
		// relationship decides who is hit. Otherwise only the side opposing the owner's team is
		// collected.
		if (this.autoDistributeTarget)
		{
			charas = GetCharactersInside(this.range);
		}
		else
		{
			charas = GetEnemiesInside(this.owner.TeamID, this.range);
		}
		
		// 各キャラクターに対し
		if (charas != null)
		{
			foreach (Character chara in charas)
			{
				if (chara.GetStatus(Refer.Status.Stun) != null && this.ignoreAttack > 0)
				{
					continue;
				}
				
				if (! chara.IsHitMode())
				{
					continue;
				}
				
				// ヒットさせて水晶を折るGameObject
				GameObject hitObj = chara.gameObject;
				
				// When the target reports a weak point for this owner, the hit goes to that
				// transform's object instead of the character root.
				Transform t = chara.GetWeakPointTransform(this.owner);
				
				if (null != t)
				{
					hitObj = t.gameObject;
				}
				
                int prevHitNum = HitNum;
				
				// Each collision in the burst is applied separately, so one character can take
				// several hits and HitNum rises once per hit.
				foreach (AttackCollision atkCol in acList)
				{
                    if (autoDistributeTarget && !chara.IsValidAttackRelationship(atkCol))
					{
						continue;
					}

                    bool hit_is_myplayer = IsOriginalMyPlayerBuf(chara);

                    // A puppet owner only hurts characters that IsOriginalMyPlayerBuf accepts. An
                    // original owner skips exactly those characters, except itself.
                    if (IsPuppet())
                    {
                        if (!hit_is_myplayer)
                        {
                            continue;
                        }
                    }
                    else if (
                        IsOriginal() &&
                        this.owner != chara &&
                        hit_is_myplayer == true)
                    {
                        continue;
                    }

					// 着弾
					chara.BeHurt(hitObj, atkCol);
					
					// 当たった数を増やす
					HitNum++;
				}
				
				// エフェクト生成
				if (this.HitNum != prevHitNum)
				{
					// The effect plays once per character that took at least one hit, and only
					// when a burst effect id is configured.
					if (this.burstEffectId > 0)
					{				
						Singleton<EffectManager>.I.Create(this.burstEffectId, chara.transform);
					}
				}
			}
		}
	}
	
	/// <summary>
	/// バースト
	/// </summary>
	public virtual void OnBurstDestory()
	{
		Destroy(gameObject);
	}

	/// <summary>
	///攻撃コリジョンを生成する
	/// </summary>
	protected virtual AttackCollision[] CreateAttackColision(int num)
	{
		AttackCollision[] acList = new AttackCollision[num];
        
		int atkId = this.hit.attackId;
		
        int orderId = this.hit.orderId;

		AttackTable.Data data = AttackTable.Datas[atkId];
		
		for (int i = 0; i < num; i++)
		{
			// Each collision uses the damage entry's attack data with order ids hit.orderId,
			// hit.orderId + 1 and so on. Each one is tagged with this field's skill id.
			AttackCollision atkCol = AttackCollision.CreateAttackBoxCollision(
				this.owner, this.owner.gameObject,
				data, orderId + i,
				Vector3.zero,
				Vector3.zero,
				string.Empty,
				0.1f);
			
			atkCol.isForcedCutSpAdd = true;
			atkCol.skillId = this.skillId;
			
			acList[i] = atkCol;
		}

		return acList;
	}

	/// <summary>
	/// ワープ完了コールバック
	/// </summary>
	public virtual void OnCompleteWarpEffect()
	{
		InitTransform();
	}
	
	/// <summary>
	/// カノンワープ開始コールバック
	/// </summary>
	public virtual void OnStartCannonWarp()
	{
		// エフェクト消失
		if (this.effectController != null)
		{
			// The effect is disabled and deactivated rather than destroyed, so
			// OnCompleteCannonWarp can replay it.
			this.effectController.enabled = false;
			this.effectController.gameObject.SetActive(false);
		}
	}
	
	/// <summary>
	/// カノンワープ完了コールバック
	/// </summary>
	public virtual void OnCompleteCannonWarp()
	{
		if (this.effectController != null)
		{
			this.effectController.PlayDefault();
		}
		
		InitTransform();
	}
	
	//
	// Getter / Setter
	//
	
	/// <summary>
	/// マスター召喚配置物を取得する
	/// </summary>
	protected List<PlacementObject> GetPlacementObjectsInside()
	{		
		if (Singleton<StageManager>.IsValid())
		{
			List<PlacementObject> ret = new List<PlacementObject>();
			
			foreach (StageObject stageobj in Singleton<StageManager>.I.stageObjects)
			{
				PlacementObject plc = stageobj as PlacementObject;
				
				if (null == plc)
					continue;

				if (IsInside(plc, this.range))
				{
					ret.Add(plc);
				}
			}
			
			// No StageManager gives null here rather than an empty list.
			return ret;
		}
		
		return null;
	}
	
	/// <summary>
	/// 範囲内のキャラクターを取得する
	/// </summary>
	protected List<Character> GetCharactersInside(float searchRange)
	{
		List<Character> charas = Singleton<CharacterManager>.I.GetCharas();
		
		if (null == charas)
		{
			return null;
		}
		
		// This checks the field's own range, not searchRange. A zero range returns null, so the
		// burst hits nobody, while a negative range reaches IsInside, which then accepts every
		// live, active character.
		if (this.range != 0f)
		{
			// 影分身から一定距離
			charas = charas.FindAll(o => IsInside(o, searchRange));
			return charas;
		}
		
		return null;
	}
	
	/// <summary>
	/// 範囲内の敵キャラクターを取得する
	/// </summary>
	protected List<Character> GetEnemiesInside(int teamId, float searchRange)
	{
        List<Character> charas = null;

        // The owner's team picks the opposing list: the user team targets enemies, and any other
        // team targets user players.
        if (teamId == InGameManager.GetUserTeamId())
        {
            charas = Singleton<CharacterManager>.I.GetEnemies(false);
        }
        else
        {
            //敵チームからのユーザーチーム
            charas = Singleton<CharacterManager>.I.GetUserPlayers();
        }
        
        if (null == charas)
		{
			return null;
		}

		if (this.range != 0f)
		{
			// 影分身から一定距離
			charas = charas.FindAll(o => IsInside(o, searchRange));

			return charas;
		}

		return null;
	}
	
	
	//
	// Assist メソッド
	//
	
	/// <summary>
	/// 指定キャラクターが範囲内にいるかを調べる
	/// </summary>
	protected virtual bool IsInside(StageObject chara, float radius)
	{
		// キャラクターがいない、もしくは死んでいる
		if ((null == chara)
			|| chara.IsDead()
			|| (null == chara.gameObject) || (!chara.gameObject.activeInHierarchy))
		{
			return false;
		}

		// A negative radius means unlimited range.
		if (radius < 0)
		{
			return true;
		}
		
		// Distance is measured on the horizontal plane to the target's weak point, with the reach
		// widened by that point's radius. For radius 3, weak-point radius 1 and an offset of (3,
		// 0, 2), 13 < 16, so the target is inside.
		Vector3 vec = chara.GetWeakPointTransform(null).position - this.transform.position;
		vec.y = 0f;
		
		float rangeRadius = (radius + chara.GetWeakPointRadius());

		if (vec.sqrMagnitude < rangeRadius * rangeRadius)
		{
			return true;
		}

		return false;
	}

	/// <summary>
	/// 受けるダメージ可能な状態
	/// </summary>
	protected bool IsDamageableState(Character hitCharacter)
	{
		// Returns false for a character flagged no-damage, one with no current state, one in the
		// bounce state, or one in an action state marked no-damage.
		if (hitCharacter.IsNoDamage) return false;

		IStateContext stateContext = hitCharacter.StateContext;
		if (stateContext == null || stateContext.CurrentState == null) return false;

		//吹っ飛ばし中
		if (stateContext.CurrentState.GetID() == (int)CharacterState.Id.BOUNCE)
		{
			return false;
		}

		CharacterStateAction stateAction = stateContext.CurrentState as CharacterStateAction;
		if (stateAction != null && stateAction.IsNoDamage) return false;

		return true;
	}

	/// <summary>
	/// ヒット判定
	/// </summary>
	protected virtual bool IsHitCheck()
	{
		if (Singleton<StageManager>.IsValid() && !(Singleton<StageManager>.I.StateContext.CurrentState is StageManagerStatePlaying))
		{
			return false;
		}
		
		// 捕食されているか
		if (this.owner.IsPredation())
		{
			return false;
		}

		//　エフェクト生成前にダメージ判定すると、演出的に変なのでエフェクト生成済みかチェックする
		if (burstEffectId > 0 && effectController == null)
		{
			return false;
		}

		return true;
	}

    protected bool IsPuppet()
    {
        if (Singleton<CoopManager>.IsValid() && Singleton<CoopManager>.I.IsCoop && owner.IsPuppet)
        {
            return true;
        }

        return false;
    }


    protected bool IsOriginal()
    {
        if (Singleton<CoopManager>.IsValid() && Singleton<CoopManager>.I.IsCoop && owner.IsOriginal)
        {
            return true;
        }

        return false;
    }


    /// <summary>
    /// True only when the target is an original Player that the owner counts as a friend. OnBurst
    /// uses this to split hits between puppet and original owners in co-op.
    /// </summary>
    protected bool IsOriginalMyPlayerBuf(Character chara)
    {
        //-----------------------------
        // 攻撃対象は、オリジナルフラグ
        // owner　攻撃元は、オリジナルフラグ
        if (!chara.IsOriginal) return false;



        //-----------------------------
        // 対象キャラがPlayerControl
        Player hitChara = chara as Player;
        if (hitChara == null) return false;



        //-----------------------------
        // 自分のプレイヤー

        // 攻撃者が人に当てる時には、IsMatchedRerationShipを
        // 利用するべきです。
        // 現状では、攻撃者が自分のパペットの場合にも、味方扱いとなっているので
        // パッシブスキル押し戻しの時には暫定的に自分のパペットは除外されるよう変更いたしました。
        if (this.owner.IsMatchedRerationShip(chara,Relationship.Type.Friend))
        {
            return true;
        }


        return false;
    }


    protected virtual void InitTransform()
    {
        if (effectController != null)
        {
            // Parents the effect to the owner root with no local rotation, so it moves and turns
            // with the owner. The warp callbacks call this again.
            effectController.myTransform.parent = owner.transform;
            effectController.myTransform.localRotation = Quaternion.identity;
        }
    }

    //攻撃を受けても、影分身を破壊しない（発射物と重なるため拒否）
    protected virtual bool IsBreakebleObject(PlacementObject hitObj, AttackCollision ac)
    {
        return
            hitObj != null &&
            !hitObj.IsDead() &&//重複ヒット防止
            hitObj is BreakableObjectBase &&
            hitObj.IsValidAttackRelationship(ac);
    }

    void OnDestroy()
    {
        DestroyEffect();
    }

    protected virtual void DestroyEffect()
    {
        if (effectController != null)
        {
            // Prefers EffectManager's release and falls back to destroying the effect's
            // GameObject. The reference is cleared, so a second call does nothing.
            if (Singleton<EffectManager>.IsValid())
            {
                Singleton<EffectManager>.I.Destroy(effectController);
            }
            else
            {
                UnityEngine.Object.Destroy(effectController.gameObject);
            }
            effectController = null;
        }
    }
}
