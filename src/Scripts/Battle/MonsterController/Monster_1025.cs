/*
 * Controls a monster that breathes fire over an angle area and summons four minions from its own
 * stage data. Start caches four Summon_pos child transforms and finds the minion entry in the
 * current stage: same group, appear 6 and the next cluster id. It also resets the AI's PopCount
 * and IsValidPop parameters. Each Update recounts the living minions and allows a new pop only
 * when none remain and the cooldown timer has run out. PopEnemy spawns the minions, places each
 * one at a summon point after a raycast check, and restarts the timer. Fire drawing and repeated
 * fire damage both depend on the shared fireBreathArea.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Enemy = InGameManager.Enemy;

//==================================================
// スーパー光化けネズミ
//==================================================
public class Monster_1025 : MiddleMonster
{
	//--------------------------------------------------
	// 定数

	const float WaitPopMonsterTime = 20.0f;	//雑魚モンスターを生み出す間隔
	//--------------------------------------------------
	// メンバ変数

	//AI
	AIRuntimeController				aiRuntimeController = null;	// AI情報

	AISystem.BoolParameter			isValidPopParameter = null;			// スライムの出現判定情報
	AISystem.IntParameter			popCountParameter = null;			// 増やせる数

	/// <summary>
	/// Starts at 10, so no pop is allowed during the first 10 seconds; PopEnemy resets it to
	/// WaitPopMonsterTime.
	/// </summary>
	float							popMonsterTimer = 10.0f;			// 発生するタイマー
	Enemy							popMonsterData = null;				// 発生するデータ
	/// <summary>
	/// Indexed by spawn order: the first four spawned minions use these four points.
	/// </summary>
	Transform[]						popPosTransform = new Transform[4];	// 生成地点オブジェクト

	AngleArea						fireBreathArea = null;		// 火炎範囲

	//--------------------------------------------------
	// 通常系関数

	//初期化
	protected override void Awake()
	{
		base.Awake();
	}

	//--------------------------------------------------
	// 開始時からModel表示までの間に呼ばれるコールバック関数

	protected override void Start()
	{
		base.Start();

		{
			popPosTransform[0] = StageObject.FindTransformInChildren (myTransform, "Summon_pos1");
			popPosTransform[1] = StageObject.FindTransformInChildren (myTransform, "Summon_pos2");
			popPosTransform[2] = StageObject.FindTransformInChildren (myTransform, "Summon_pos3");
			popPosTransform[3] = StageObject.FindTransformInChildren (myTransform, "Summon_pos4");
		}

		//発生させるモンスターデータの取得
		if( Singleton<InGameManager>.I.stages.ContainsKey( Singleton<InGameManager>.I.currentStageId ) )
		{
			var stage = Singleton<InGameManager>.I.stages [Singleton<InGameManager>.I.currentStageId];
			if (stage != null) {
				// Example: for a monster in group 3, cluster 2, the minion entry is the group 3
				// entry with appear 6 and cluster 3. Without a match, popMonsterData stays null
				// and UpdatePopMonster does nothing.
				popMonsterData = stage.enemies.Find (o => 
				          o.data.group == stageEnemyData.data.group &&
				          o.data.appear == 6 &&
				          o.data.clusterId == stageEnemyData.data.clusterId + 1);
			}
		}

		EnemyAIController ec = controller as EnemyAIController;
		if( ec != null )
		{
			aiRuntimeController = ec.aiRuntimeController;
			if( aiRuntimeController != null )
			{
				//スライムの数
				popCountParameter = aiRuntimeController.controller.GetParameter("PopCount") as AISystem.IntParameter;
				if( popCountParameter != null )
				{
					popCountParameter.Value = 0;
				}
				//スライムの判定
				isValidPopParameter = aiRuntimeController.controller.GetParameter("IsValidPop") as AISystem.BoolParameter;
				if( isValidPopParameter != null )
				{
					isValidPopParameter.Value = false;
				}
				//誰も攻撃していない時間
				aiRuntimeController.timeCounters.Add("AttackLessTime", 0.0f);
			}
		}
	}

	//--------------------------------------------------
	// 影の設定

	protected override void SetupShadow()
	{
		// 足回りに影を追加
		if( shadows.Count == 0 )
		{
			string[] boneNames = new string[] { "Spin", "tail_center" };
			SearchShadows(boneNames, myTransform, ref shadows);
		}

		base.SetupShadow(0.9f, false);		//半径ちょっとだけ可変
	}

	//--------------------------------------------------
	//更新

	protected override void Update()
	{
		base.Update();

		//パラメータないのでとってくる
		{
			if( aiRuntimeController == null )
			{
				EnemyAIController ec = controller as EnemyAIController;
				if( ec != null )
				{
					aiRuntimeController = ec.aiRuntimeController;
					if( aiRuntimeController != null )
					{
						//スライムの数
						popCountParameter = aiRuntimeController.controller.GetParameter("PopCount") as AISystem.IntParameter;
						if( popCountParameter != null )
						{
							popCountParameter.Value = 0;
						}
						//スライムの判定
						isValidPopParameter = aiRuntimeController.controller.GetParameter("IsValidPop") as AISystem.BoolParameter;
						if( isValidPopParameter != null )
						{
							isValidPopParameter.Value = false;
						}

						// The first pickup of the AI also releases held characters and restores
						// rendering and hit checks before idling.
						ReleaseAllCatchCharacter(false);
						SetShowRender(true);
						SetHitMode(true);
						Idle(false);
					}
				}
			}
		}

		//発生判定
		UpdatePopMonster();
	}

	//--------------------------------------------------
	// モーション

	public override void PlayMotionWalk()
	{
		PlayMotionRun();
	}

	public override void OnActionEnd(ActionSkillTable.Data skill)
	{
		base.OnActionEnd(skill);

		//--火炎放射時に出していた範囲を消す
		if (null != fireBreathArea) {
			EraseAngleArea(fireBreathArea, 0.0f);
			fireBreathArea = null;
		}
	}

	//--------------------------------------------------
	//雑魚モンスター発生関連

	//雑魚モンスター(スライム)数を調べる
	protected void UpdatePopMonster()
	{
		if( popMonsterData == null ||
			null == isValidPopParameter )
		{
			return;
		}

		List<Character> popMonster = new List<Character>();
		// Counts enemies that match the minion entry's group, appear and cluster id, so minions
		// from every earlier pop are included.
		popMonster = Singleton<CharacterManager>.I.GetEnemies(false).FindAll(o =>
		          o.stageEnemyData.data.group == popMonsterData.data.group &&
		          o.stageEnemyData.data.appear == popMonsterData.data.appear &&
		          o.stageEnemyData.data.clusterId == popMonsterData.data.clusterId);
		popCountParameter.Value = popMonster.Count;
		// IsValidPop is true only when no minions are alive, and the timer branch below forces it
		// to false until the cooldown ends. Example: with 3 seconds left and no minions alive, it
		// is false this frame.
		isValidPopParameter.Value = ( 0 == popMonster.Count );

		if( 0.0f < popMonsterTimer )
		{
			isValidPopParameter.Value = false;
			popMonsterTimer -= Singleton<TimeManager>.I.DeltaTime3D;
			// Clamped at zero so the timer branch stays off until PopEnemy sets the timer again.
			if( popMonsterTimer <= 0.0f )
			{
				popMonsterTimer = 0.0f;
			}
		}
	}

	//スライム発生
	private void PopEnemy()
	{
		const int num_pop = 4;//スポーンさせる数

		//--オンラインの設定
		bool coop = CoopManager.IsSynchronize;
		bool is_coop_host = coop && Singleton<CoopManager>.I.IsRoomOwner();
		// In coop, only the room owner spawns minions, and the owner broadcasts their final
		// positions.
		if (coop && !is_coop_host) {
			//--クライアントの場合はオーナーに任せる(移動メッセージが送られるから)
			return;
		}
		Enemy     base_enemyData  = baseData as Enemy;
		if (null == base_enemyData) {
			return;
		}
		QuestGenerateModel.Stage.Enemy      base_enemyGenerateData = base_enemyData.data;
		if (null == base_enemyGenerateData) {
			return;
		}
		EnemySpawnPoint spawnPoint = Singleton<StageManager>.I.GetEnemySpawnPoint(base_enemyGenerateData.spawnId);
		if( spawnPoint == null )
		{
			return;
		}

		//ポップするモンスター分を生成
		Dictionary<int, List<Enemy>> monsterliteralList = new Dictionary<int, List<Enemy>>();

		// All four copies share the minion's spawnId, so the dictionary holds one list of four.
		if (!monsterliteralList.ContainsKey (popMonsterData.data.spawnId)) {
			monsterliteralList.Add (popMonsterData.data.spawnId, new List<Enemy> ());
		}

		for ( int i = 0 ; i < num_pop ; ++i ){
			Enemy enemyData = new Enemy(popMonsterData.param, popMonsterData.data);
			enemyData.isItemDroped = true;
			monsterliteralList[enemyData.data.spawnId].Add (enemyData);
		}
			
		//--モンスター生成
		foreach (var literal in monsterliteralList) {
			// 生成後にMaster以外のスポーンポイントを検索する
			//生成
			var spawnList = Singleton<StageManager>.I.SpawnEnemies(literal, false);
			if (spawnList == null) {
				continue;
			}
				
			// 送られたIDのスポーンポイント分だけ待機させる
			var id_channel_list = spawnList.Select( (v, i) => new {v, i} );
			foreach( var a in id_channel_list ){
					
				Character generatechara = Singleton<StageManager>.I.GetStageObject(a.v) as Character;
				if (null == generatechara) {
					continue;
				}
					
				//座標反映
				if (null == characterController) {
					continue;
				}
				//spawnposが、スポーン地点なので生成位置するときはスポーン地点を参照
				if(popPosTransform.Length<=a.i){
					continue;
				}
					
				Vector3	newPos = popPosTransform[a.i].position;
				newPos = CharacterUtility.CorrectPosition( newPos , myTransform.position , generatechara);

					
				//壁抜け対策 2014/03/18
				//モンスター同士で重なりあって生成されていると格子状の判定が判定できず
				//下からのレイしか判定が引っかからなく壁とすり抜けてしまう
				//最初にyのレイで下にキャラクターがいるか見て
				//その後、下の方向にいればxとzのレイで壁抜けしてないか判定計算をする
				int calcLayerMask = 0;
				//--ステージレイヤーとモンスターが当たるレイヤー
				calcLayerMask |= 1 << (LayerMask.NameToLayer("Stage") & 31);
				// Mask of the Stage and StageCharaHit layers; the & 31 keeps each shift inside 32
				// bits.
				calcLayerMask |= 1 << (LayerMask.NameToLayer("StageCharaHit") & 31);

				//２つ重なってる場合
				//真下にステージが存在しないかもしれない(落下モーションを希望されるのではずしておく)
				//下にレイをやってあたったら、x,zのレイやってこっちは矢印間のキャラクターを一致判定
				if(Physics.Raycast(new Ray(newPos,Vector3.down),Mathf.Infinity,calcLayerMask) == false )
				{
					newPos = myTransform.position;
				}
				else if( Physics.Raycast(new Ray(newPos,Vector3.forward),Mathf.Infinity,calcLayerMask) == false ||
				         Physics.Raycast(new Ray(newPos,Vector3.back),Mathf.Infinity,calcLayerMask) == false ||
				         Physics.Raycast(new Ray(newPos,Vector3.right),Mathf.Infinity,calcLayerMask) == false ||
				         Physics.Raycast(new Ray(newPos,Vector3.left),Mathf.Infinity,calcLayerMask) == false )
				{
					newPos = myTransform.position;
				}
					

				//--設定された処理をする
				generatechara.myTransform.position = newPos;
				generatechara.myTransform.rotation = myTransform.rotation;

				//ヘイトを発生させる
				if (null != TargetObject) {
					// Each minion starts with hate toward the current target.
					generatechara.AddHate (TargetObject, 0f, 1f);
				}

				//--オンラインか判定
				if (is_coop_host) {
					// The host sends the final position and yaw so that clients place the minion
					// the same way.
					Coop_Model_Position send_position = new Coop_Model_Position ();
					send_position.position = generatechara.myTransform.position;
					send_position.direction = generatechara.myTransform.rotation.eulerAngles.y;
					send_position.dest_object_id = Singleton<StageManager>.I.GetStageObjectId (generatechara);
					Singleton<CoopManager>.I.SendInGameEventPacketBroadcast<Coop_Model_Position >(send_position);
				}
			}
		}

		//時間をリセットして次の発生に
		popMonsterTimer = Monster_1025.WaitPopMonsterTime;
	}

	//--------------------------------------------------
	// 火炎関係
	void CreateFireBreath(object[] args)
	{
		bool enable = (bool)args [0];

		if (enable) {
			// args[1] to args[3] are passed to CreateAngleArea. On disable, args[3] is the erase
			// time, whereas OnActionEnd erases with a time of 0.
			fireBreathArea = CreateAngleArea ((float)args [1], (float)args [2], (float)args [3], Color.red);
		} else {
			if (null != fireBreathArea) {
				EraseAngleArea (fireBreathArea, (float)args [3]);
				fireBreathArea = null;
			}
		}

		return;
	}

	void FireDamage(object[] args)
	{
		int attackID = (int)args [0];
		float spaceTime = (float)args [1];

		// Example: a spaceTime of 1.0 deals a hit at 0.5 s and then one every 1.0 s while the area
		// exists; clearing fireBreathArea ends the chain at its next check.
		StartCoroutine (FireDamageImp (attackID, spaceTime));

		return;
	}
	IEnumerator FireDamageImp( int attackID, float spaceTime )
	{
		//--少しずらしたタイミングにする
		yield return new WaitForSeconds (spaceTime * 0.5f);

		if (null != fireBreathArea) {
			List<Character> charas = fireBreathArea.GetCharactersInside( fireBreathArea.FilterOwner );

			//--ダメージのオブジェクトデータ
			AttackCollision ac = fireBreathArea.gameObject.AddComponent<AttackCollision>();
			ac.SetupAttacker(this);
			ac.attack.IsFlying = true;
			// Damage uses AttackValue, and when an attack is active, its hit data comes from the
			// current attack's entry at attackID.
			ac.SetCollisionData(1.0f, AttackValue, Hit);

			if(currentAttack!=null)
			{
				ac.hit = currentAttack.hitDatas[attackID];
			}

			foreach (Character chara in charas) {
                chara.BeHurt(chara.gameObject, ac);
			}
			
			// After the second half-interval, the coroutine starts itself again, so each tick
			// first checks that the area still exists.
			yield return new WaitForSeconds (spaceTime * 0.5f);

			//--次の炎演出のために繰り返し
			StartCoroutine (FireDamageImp( attackID, spaceTime));
		}
	}

	//--------------------------------------------------
	//攻撃の地震モーションの送り込み方の変更

	// 攻撃アクション
	void Step(object[] args)
	{
		float turnY = (float)args[0];
		float speed = (float)args[1];

		// 攻撃
		CharacterStateAction action = StateContext.CurrentState as CharacterStateAction;
		// Ignored outside an action state; otherwise it sets the action's move direction to turnY
		// degrees of yaw and sets its move speed.
		if (action == null)
		{
			return;
		}
		
		action.moveRotation = Quaternion.Euler(0.0f, turnY, 0.0f);
		action.moveSpeed = speed;
	}
}
