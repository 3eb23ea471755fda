/*
 * Zone whose strength level rises with the hits the shooter lands while it is active.
 * SetupBulletController builds LevelDataList from the attack table: num0 levels, each with the
 * extra hits needed for the next level, plus the running total needed to reach it. Setup attaches
 * bursts to levels by index and sets the lifetime. BurstProc then runs every frame until the
 * lifetime ends. At each interval it recomputes the level from hits gained since it began, shows
 * the matching level child and flashes on a change, and fires that level's attacks. It keeps the
 * end flash on during the last 0.3 seconds.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ZoneHealBulletControllerHitCountRange : ZoneHealBulletController
{
	
	//ベースレベルの情報
	class LevelData
	{
		public int LevelIndex;//レベル　インデックス
		public int NextLevelNeedHitNum;//次のレベルに必要ヒット数
		public int HitNumTotal;//前のレベルにて合計　次レベル必要ヒット数
		public GlobalDataManager.ProjectileWeapon.Burst Burst;
		
		/// <summary>
		/// Interval between attack rounds at this level; falls back to 1 second when there is no
		/// burst or when the configured interval is zero or negative.
		/// </summary>
		public float BurstInterval
		{
			get
			{
				float interval = 1.0f;
				if(Burst != null)
				{
					interval = Burst.Interval;
				}
				
				if(interval > 0.0f)
				{
					return interval;
				}
				
				return 1.0f;
			}
		}
	}
	
	//ヒット数依存にレベルを上げるタイプです
	
		
	float BulletRemainTime;//バレットが消えるまでの時間、ヒット数必要数を満たされるまでは消えません
	int OwnerTotalHitNumStart = 0;//バレット発射時点でのヒット数
	
	int CurrentLevelIndex = 0;//現在レベル　のインデックスです
	
	/// <summary>
	/// Starts at 0, so the first loop pass fires immediately.
	/// </summary>
	float IntervalRemainTime = 0.0f;//バレットが炸裂する間隔時間（0 = 連続発射）
	
	float FlushRemainTime = 0.0f;//点滅時間（危険を知らせるため、バレットの終盤　点滅で警告知らせる)
	
	/// <summary>
	/// Index i holds level i; filled in SetupBulletController and read on every burst round.
	/// </summary>
	List<LevelData> LevelDataList = new List<LevelData>();
	
	public override void SetupBulletController(StageObject shooter, float speed, int nowAttackValue, AttackTable.HitData hitData, float distanceDamageRate = 0f, float choiceRadius = 10f)
	{
		base.SetupBulletController(shooter, speed, nowAttackValue, hitData, distanceDamageRate, choiceRadius);
		
		int levelMax = hitData.num0;//ATKテーブル設定　引用
		
		// For example, hitData.orderId 10 with num0 3 gives three levels: table rows 11 and 12 set
		// the requirements for levels 0 and 1, and row 13 gives baseLevel 2, which is rejected, so
		// the top level needs nothing further.
		int baseLevelMax = levelMax - 1;//数を０ベースに変換する際「－１」処理
		int orderIDBaseDiff = hitData.orderId;//OrderID0ベースに変換する際「差分取得」の処理
		
		int attackId = hitData.attackId;
		
		// Cleared so a repeated setup does not append a second set of levels.
		LevelDataList.Clear();
		CurrentLevelIndex = 0;
		
		for (int i = 0; i< levelMax; ++i)
		{
			LevelData data = new LevelData();
			data.LevelIndex = i;
			LevelDataList.Add(data);
		}
		
		var atackTableData = AttackTable.Datas[attackId];
		
		for (int i = 0; i < atackTableData.hitDatas.Count; ++i)
		{
			AttackTable.HitData attackTableHitData = atackTableData.hitDatas[i];
			if (attackTableHitData.orderId > orderIDBaseDiff)
			{
				int baseLevel = attackTableHitData.orderId - orderIDBaseDiff - 1;
				if (baseLevel < baseLevelMax)
				{
					LevelDataList[baseLevel].NextLevelNeedHitNum = attackTableHitData.num0;
				}
			}
		}
		
		int HitNumTotal = 0;
		
		// Running totals: requirements [5, 8, 0] give thresholds [0, 5, 13].
		for (int i = 0; i < LevelDataList.Count; ++i)
		{
			LevelDataList[i].HitNumTotal = HitNumTotal;
			HitNumTotal += LevelDataList[i].NextLevelNeedHitNum;
		}
	}
	
	public override void Setup (GlobalDataManager.ProjectileWeapon weaponData, Transform startTransform)
	{
		base.Setup (weaponData, startTransform);
		
		// 各重ね度数の3つ値を基本情報から設定する
		for(int i=0; i<weaponData.Bursts.Count; ++i)
		{
			var burst = weaponData.Bursts[i];
			// Bursts beyond the level count are ignored, and levels beyond the burst count keep a
			// null Burst.
			if (i < LevelDataList.Count)
			{
				LevelDataList[i].Burst = burst;
			}
		}
		
		// The zone lasts exactly this long, counted down inside BurstProc.
		BulletRemainTime = weaponData.lifeTime;
	}
	
	//開始時処理
	protected override void Start()
	{
		base.Start();
		
		//レベルルートをアクティブ
		SetActiveLevelRoot(true);
	}
	
	//重ね
	protected override IEnumerator BurstProc()
	{
		// Marked as bursted, and the zone stops moving unless isBurstedMove is set.
		isBursted = true;
		if( !isBurstedMove ) {
			speed = 0;
		}
		
		//最初のヒット数　記録
		if (shooter != null)
		{
			// Baseline hit count; levels are computed from hits gained after this point.
			OwnerTotalHitNumStart = shooter.TotalAttackHitCount;
		}
		
		bool blinkFlushOn = false;
		
		while(BulletRemainTime > 0.0f)
		{
			// Counted down with Time.deltaTime, not the TimeManager delta used by other zones.
			BulletRemainTime -= Time.deltaTime;
			//重ね発動処理
			IntervalRemainTime -= Time.deltaTime;
			
			//点灯タイマー取得----------------------------
			if (blinkFlushOn)
			{
				FlushRemainTime -= Time.deltaTime;
				
				if (FlushRemainTime <= 0.0f)
				{
					SetActiveFlushEffect(false);
					
					blinkFlushOn = false;
				}
			}
			
			//--------------------------------------------
			if (IntervalRemainTime <= 0.0f)
			{
				int CurrentHitNum = 0;
				
				if( shooter != null ) {
					CurrentHitNum = shooter.TotalAttackHitCount;
				}
				
				
				//このバレット開始時点でのヒット数と、現時点での入手ヒット数を取得してレベルを思案する
				
				int beforeLevel = CurrentLevelIndex;
				
				CurrentLevelIndex = 0;
				
				
				// Keeps the last level whose threshold is met: with thresholds [0, 5, 13] and 9
				// hits gained, the level is 1.
				for (int i = 0; i < LevelDataList.Count; ++i)
				{
					if (LevelDataList[i].HitNumTotal <= CurrentHitNum - OwnerTotalHitNumStart)
							{
							CurrentLevelIndex = i;
					}
				}
				
				// On a level change, the matching level child is shown and the end effect flashes
				// for 1 second.
				if(beforeLevel != CurrentLevelIndex)
				{
					SetActiveLevelRoot(true);
					
					SetActiveFlushEffect(true);
					FlushRemainTime = 1.0f;
					
					blinkFlushOn = true;
				}
				
				LevelData CurrentData = LevelDataList[CurrentLevelIndex];
				
				// The next round waits for the new level's interval.
				IntervalRemainTime = CurrentData.BurstInterval;
				
				
				burstProc(CurrentLevelIndex, CurrentData.Burst);
			}
				//コントローラ消滅時点が近づいたらエフェクトで「点滅」しだす（任意
			if (BulletRemainTime < 0.3f)
			{
				SetActiveFlushEffect(true);
			}
			yield return null;
		}
		
	}
	
	//アタック生成		
	void burstProc(int burstNo, GlobalDataManager.ProjectileWeapon.Burst burst)
	{
		// The sub-bullet is chosen by level index, and BurstNo is compared with the level.
		var subBullet = subBulletInfos.Find( (o) => o.bullet.BurstNo == burstNo );
		
		if (subBullet != null) {
			ShootSubBullet(subBullet);
		}
		
		//アタック発生
		var data = AttackTable.Datas[AttackId];
		AttackTable.HitData hitData = data.hitDatas[burst.OrderId];
		
		for(int i=0; i<hitData.num0; ++i) {
			int orderId = burst.OrderId + (i + 1);
			// Rows past the table end are skipped without a warning.
			if (data.hitDatas.Count <= orderId) {
				continue;
			}
			var hittableData = data.hitDatas[orderId];
			var col = AttackCollision.CreateAttackBoxCollision(shooter, gameObject, data, hittableData.orderId, Vector3.zero, Vector3.one, string.Empty, burst.LifeTime);
			col.SetupAttacker(owner);
			col.skillId = SkillId;
			col.hit.target = hittableData.target;
			col.collider.enabled = false;
			col.isStatusKnockBack = false;
			
			col.FromIgnorableFieldBullet = IsIgnorableFieldBullet();
			
			if (col.attack != null) {
				col.attack.IsFlying = true;
				col.attack.ActionUpRateToTheEnd = ActionUpRateToTheEnd;
			}
			
			// レイヤーを変更する
			if (gameObject.layer == LayerMask.NameToLayer(LayerName.MonsterAction)) {
				col.gameObject.layer = LayerMask.NameToLayer(LayerName.MonsterAction);
			} else if (gameObject.layer == LayerMask.NameToLayer(LayerName.PlayerAction)) {
				col.gameObject.layer = LayerMask.NameToLayer(LayerName.PlayerAction);
			}
			
			ApplyCollistion(col, burst.Range);
			// Effect and sound sit inside the row loop here, so they play once per attack row
			// rather than once per burst.
			if (burst.EffectId != -1 && !Singleton<GlobalDataManager>.I.m_Config.isLowMemoryMode && !Singleton<InGameManager>.I.IsLowMultiMode(shooter)) {
				Singleton<EffectManager>.I.Create(burst.EffectId, transform.position, Quaternion.identity);
			}
			if (!string.IsNullOrEmpty(burst.SE))
				Singleton<SoundManager>.I.PlaySplitSE(burst.SE);
		}
		
	}
	
	
	protected override void CheckBulletNum()
	{
		CheckBulletCount<ZoneHealBulletControllerHitCountRange>();
	}
	
	protected override void OnBurst()
	{
		OnBursted();
		RemoveBullet();
	}
	
	//エフェクト
	void SetActiveLevelRoot(bool _active = true)
	{
		// Expects children named level1 to levelN for N bursts; missing children are skipped.
		int burstMax = weaponData.Bursts.Count;
		
		for (int i = 0; i < burstMax; ++i)
		{
			int levelID = i + 1;
			
			Transform levelRoot = transform.FindChild("level" + levelID);
			
			if (levelRoot)
			{
				if (_active)
				{
					// Only level CurrentLevelIndex + 1 stays active, and every other level child
					// is hidden.
					levelRoot.gameObject.SetActive(levelID == CurrentLevelIndex + 1);
				}
				else
				{
					//非表示
					levelRoot.gameObject.SetActive(false);
				}
			}
		}
		
	}
	
	void SetActiveFlushEffect(bool active)
	{
		// The child named end is the warning or level-change flash; without it, the call does
		// nothing.
		Transform levelRoot = transform.FindChild("end");
		if (levelRoot)
		{
			levelRoot.gameObject.SetActive(active);
		}
	}
}
