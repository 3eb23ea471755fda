/*
 * Gives a carryable human-shaped stage object its voice: placement data supplies sound names for
 * each event plus tuning numbers, and Unity callbacks decide when to play them. SetupQuestData
 * passes the placement's variable string to SetParameter, which fills playSEs and the interval and
 * range fields. Update counts down the idle timer, checks player and enemy distances every fifth
 * frame, and plays Idle or Carry chatter when the timer runs out. All sounds go through PlaySE,
 * and every caller of PlaySE also resets idleTimeCount, so chatter waits a full interval after any
 * other voice.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// 《人型》運べる運べないオブジェ 共通
/// </summary>
public class PushableCarryableObjectHuman : PushableCarryableObjectBase
{
	#region 宣言 & 列挙型

	/// <summary> 再生SEの区分 </summary>
	private enum eSEType
	{
		None,
		Near,
		Idle,
		Hold,
		Carry,
		Damage,
		Dead,
	};
	
	#endregion

	/// <summary>
	/// Maps each event to every sound name registered for it; a key may repeat in the data, so one
	/// event can hold several names and PlaySE picks among them.
	/// </summary>
	private Dictionary<eSEType, List<string>> playSEs = new Dictionary<eSEType, List<string>>();

	/// <summary>
	/// 待機SEを再生する時間
	/// </summary>
	private float idleTimeCountMax = (15f);

	/// <summary>
	/// 待機SEを再生する残り時間
	/// </summary>
	private float idleTimeCount = (15f);

	/// <summary>
	/// Damageを再生する間隔
	/// </summary>
	private int damageCountMax = 5;
	/// <summary>
	/// Damageを再生するカウント
	/// </summary>
	private int damageCount;

	/// <summary>
	/// 自分近いかSE再生範囲
	/// </summary>
	private float myCharaNearLange = -1;
	/// <summary>
	/// SE再生済みか
	/// </summary>
	private bool isNearSE;

	/// <summary>
	/// 敵が近いか判定する範囲
	/// </summary>
	private float enemyNearLange = -1.0f;

    /// <summary>
    /// クエスト時の配置設定
    /// </summary>
    /// <param name="data">配置情報</param>
    public override void SetupQuestData(InGameManager.PlacementObject data)
    {
        base.SetupQuestData(data);

        // Placement data may lack generateData, in which case the defaults declared above stay in
        // effect.
        InGameManager.PlacementObject questObj = data;
        if (questObj == null) return;
        if (questObj.generateData == null) return;
        SetParameter(questObj.generateData.variable);
    }

    protected override void Start()
    {
        base.Start();


        this.IsStageClearDestory = false;
        // The Near sound is armed only when SetParameter has set a positive range before Start
        // runs; with the default of -1 it never plays.
        if (0.0f < this.myCharaNearLange)
        {
            this.isNearSE = true;
        }
    }

    protected virtual void SetParameter(string csv)
    {
        if(string.IsNullOrEmpty(csv)) return;

        // Entries are separated by '|' and written as key:value, e.g. "Near:a|Near:b|TimeCnt:10"
        // registers two Near sounds and an idle interval of 10; an entry with no colon or more
        // than one colon is skipped.
        string[] strs = csv.Split('|');
        foreach (string pair in strs)
        {
            if (string.IsNullOrEmpty(pair)) continue;

            string[] keyValue = pair.Split(':');
            if (keyValue.Count() != 2) continue;

            this.SetParameter(keyValue[0], keyValue[1]);
        }
    }

    /// <summary>
    /// Returns null when key or value is empty, true when the pair was used, and false when the key
    /// is unknown or its number does not parse, so an overriding class can tell whether to handle
    /// the pair itself.
    /// </summary>
    protected virtual bool? SetParameter(string key, string value)
    {
        if (string.IsNullOrEmpty(key)) return null;
        if (string.IsNullOrEmpty(value)) return null;

        // SE名取得
        eSEType type = eSEType.None;
        // A key that is not an event name throws ArgumentException here, leaving type as None so
        // the pair falls through to the numeric keys below.
        try
        {
            type = (eSEType)Enum.Parse(typeof(eSEType), key);
        }
        catch (ArgumentException)
        {
        }

        if (type != eSEType.None)
        {
            if (!this.playSEs.ContainsKey(type))
            {
                this.playSEs.Add(type, new List<string>());
            }
            this.playSEs[type].Add(value);
            return true;
        }

        // 数値登録
        int num = 0;
        if (int.TryParse(value, out num))
        {
            switch (key)
            {
                // Only whole integers are accepted, so TimeCnt:10 sets an idle interval of 10
                // while TimeCnt:2.5 is ignored.
                case "TimeCnt": // 環境音
                    this.idleTimeCountMax = num;
                    return true;
                case "DamageCnt": // ダメージ
                    this.damageCountMax = num;
                    return true;
                case "PNearLange": // 自分が近い範囲
                    this.myCharaNearLange = num;
                    return true;
                case "ENearLange": // 敵が近い範囲
                    this.enemyNearLange = num;
                    return true;
            }
        }

        return false;
    }

	protected override void Update()
	{
        base.Update();

        // 時間経過
        if (0.0f < this.idleTimeCount)
        {
            // The countdown stops once it reaches zero and stays there until something resets it;
            // entering Idle or Carryed through ChangeState resets it, so chatter never fires right
            // on arrival in those states.
            this.idleTimeCount -= TimeManager.I.DeltaTime3D;
        }
		
		// その他
		if (Time.frameCount % 5 == 0)
        {
            // 自分
            if (this.isNearSE && CharacterManager.IsValid()){
                // Near plays once per object lifetime: isNearSE is cleared the first time a player
                // who is not dead, returning or appearing comes within range while the object is
                // not being carried.
                Player myChara = CharacterManager.I.myChara as Player;
                if (myChara != null
                    && !myChara.IsDead() && !myChara.IsReturning && !myChara.IsAppearing
                    && this.CurrentStateId != CarryableObjectBase.StateID.Carryed)
                {
                    Vector3 rangeVec = (myChara.myTransform.position - this.myTransform.position);
                    float range = rangeVec.magnitude;
                    if(range < this.myCharaNearLange){
                        this.PlaySE(eSEType.Near);
                        this.isNearSE = false;
                        this.idleTimeCount = this.idleTimeCountMax;
                    }
                }
            }
			
			// 敵
			if(0.0f < this.enemyNearLange && this.animator != null && CharacterManager.IsValid()){
				// isScared is rewritten every fifth frame, so it goes back to false once no enemy
				// is closer than enemyNearLange.
				bool isScared = false;
	            List<Character> characters = CharacterManager.I.GetEnemies(false);
	            foreach (var character in characters)
	            {
	                float range = (character.myTransform.position - this.myTransform.position).magnitude;
	                if (range < this.enemyNearLange)
	                {
	                    isScared = true;
	                    break;
	                }
	            }
				this.animator.SetBool("isScared", isScared);
			}
		}

        // 時間経過による発声
        if (this.idleTimeCount <= 0.0f)
        {
            // 待機中
            if (this.CurrentStateId == CarryableObjectBase.StateID.Idle){
                this.PlaySE(eSEType.Idle);
				this.idleTimeCount = this.idleTimeCountMax;
            // 持ち上げられてる
            }else if (this.CurrentStateId == CarryableObjectBase.StateID.Carryed) {
                this.PlaySE(eSEType.Carry);
				this.idleTimeCount = this.idleTimeCountMax;
            }
        }
	}
	
	protected override void ChangeState(CarryableObjectBase.StateID nextStateId)
	{
		base.ChangeState(nextStateId);
		switch (nextStateId) {
		case CarryableObjectBase.StateID.Idle:
		case CarryableObjectBase.StateID.Carryed:
			// Entering Idle or Carryed restarts the idle countdown, so the first chatter in a new
			// state comes a full interval later.
			this.idleTimeCount = this.idleTimeCountMax;
			break;
		}
	}

	protected override void OnPlayerEnter()
    {
        base.OnPlayerEnter();

        // 持ち上げ
        StageObject playerObject = this.myTransform.parent.GetComponent<StageObject>();
        // Hold plays only when the new parent is the character held in CharacterManager.I.myChara,
        // not any other carrier.
        if (playerObject != null && playerObject == CharacterManager.I.myChara)
        {
            this.PlaySE(eSEType.Hold);
            this.idleTimeCount = this.idleTimeCountMax;
        }
    }

    protected override void OnDamageReaction(DamageData damage)
    {
        base.OnDamageReaction(damage);
        // A hit that leaves Hp at zero or below gets no damage animation or sound here.
        if(this.Hp <= 0){
            return;
        }

        if (this.animator != null)
        {
            this.animator.SetTrigger("onDamage");
        }

        // ダメージによる発声
        this.damageCount--;
        if (this.damageCount <= 0)
        {
            this.PlaySE(eSEType.Damage);
            this.damageCount = this.damageCountMax;
            this.idleTimeCount = this.idleTimeCountMax;
        }
    }

	/// <summary>
	/// 破壊SE
	/// </summary>
	public override void PlayBreakSE()
    {
		this.PlaySE(eSEType.Dead);
        this.idleTimeCount = this.idleTimeCountMax;
    }
	
	private void PlaySE(eSEType type)
    {
		if (!this.playSEs.ContainsKey(type))
        {
            return;
        }
		
		List<string> list = this.playSEs[type];
		if (list.Count <= 0)
        {
            return;
        }
		
		// Random.Range with int bounds excludes the upper bound, so each registered name has an
		// equal chance; an event with no registered names plays nothing.
		int index = UnityEngine.Random.Range(0, list.Count);
		string seKey = list[index];
		if (string.IsNullOrEmpty(seKey))
        {
            return;
        }
		
		SoundManager.I.PlaySE(seKey);
    }
}
