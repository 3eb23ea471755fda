/*
 * A falling-stalactite trap that stays pinned at its default position until an appearance
 * condition, read from the placement data's variable string, is met. After that it runs the
 * inherited fall cycle and shows a red circular ground marker during the fall step. Start reads
 * the values SetupQuestData fills in (appearType, attackData), so that setup has to happen first
 * for them to take effect. While the trap waits, Update polls JudgeAppear each frame. Ready ends
 * the trap once fallNum falls have completed, and OnCompleteFall counts each fall.
 */
using UnityEngine;
using System.Collections.Generic;


/// <summary>
/// 天井フレアイベント演出クラス
/// 
/// </summary>
public class CeilingTrap : FallingStalactite {
	/// <summary>
	/// ヒットデータ
	/// </summary>
	AttackTable.Data attackData = null;

	/// <summary>
	/// 出現判定のフラグ
	/// </summary>
	bool appearFlag = false;
	
	/// <summary>
	/// 出現パターン
	/// </summary>
	public enum AppearType
	{
		None					= 0,//出現には制限無し常に動作
		EnemyGroupCrush			= 1,//敵部隊が全滅したら
		SwitchValid				= 2,//指定のスイッチが指定数以上ONになったら
		Time					= 3,//指定時間毎に突然出現
		SwitchInvalid			= 4,//指定のスイッチが指定数以下になったら（すべてOFFにすると簡単）
		Event					= 5,//イベント発生時に出現
	}

	int appearType = (int)AppearType.None;
	int appearVal1 = 0;
	int appearVal2 = 0;
	List<InGameManager.Enemy> checkEnemyList = null;
	float timer = 0.0f;

	bool monsterTargetFlag = false;
	public int StageObjectLv{get{ return this.stageObjectLv; }}

	AngleArea effectArea = null;

	int fallCount = 0;

	string msg = string.Empty;
	int fallNum = -1;
	int stageObjectLv = 0;

	protected override void Start()
	{
		base.Start();
		if( attackData != null && attackCollision != null ){
			// Only the first hit entry of the attack data is used. If atkId was unknown,
			// attackData is null and the collision keeps its existing hit.
			attackCollision.hit = attackData.hitDatas[0];
		}
		// 出現フラグ
		appearFlag = ((int)AppearType.None == appearType);
		// 出現イベントメッセージ
		msg = GetTalkEventName();
		// 注意を促す予測表示
		effectArea = ((GameObject)GameObject.Instantiate(Resources.Load("Common/Prefabs/AngleArea"))).GetComponent<AngleArea>();
		effectArea.owner = this;
		effectArea.color = Color.red;
		effectArea.transform.parent = this.myTransform;
		effectArea.transform.localRotation = Quaternion.identity;
		effectArea.radius = GetRadius();
		effectArea.degree = 360;
		effectArea.endValue = 360;
		// The marker is a full circle scaled to the trap's diameter; for example, radius 1.5 gives
		// a local scale of 3.
		effectArea.transform.localScale = Vector3.one * effectArea.radius * 2;
		effectArea.renderer.material.color = Color.red;
		effectArea.renderer.material.SetFloat( "_Angle", effectArea.degree );
		// The marker sits just above ground level, under the trap's x/z position.
		effectArea.transform.position = new Vector3(this.transform.position.x, 0.005f, this.transform.position.z);
		//待機時は非表示
		effectArea.gameObject.SetActive(appearFlag);
	}

	// クエスト用パラメータ設定
	public override void SetupQuestData(InGameManager.PlacementObject data){
		base.SetupQuestData(data);
		var d = this.baseData as InGameManager.PlacementObject;
		if (d == null) {
			return;
		}
		if (d.generateData == null) {
			return;
		}
		string variable = d.generateData.variable;
		if(!string.IsNullOrEmpty(variable)){
			// The format is "type:val1:val2". For example, "1:3:-1" means EnemyGroupCrush on group
			// 3 with every tracked enemy required. Strings with more than three parts are ignored,
			// and a part that fails to parse sets its field to 0.
			string[] split = variable.Split(':');
			if(split.Length > 0 && split.Length <= 3){
				int.TryParse(split[0], out appearType);
				if(split.Length > 1){ int.TryParse(split[1], out appearVal1); }
				if(split.Length > 2){ int.TryParse(split[2], out appearVal2); }
			}
		}
		// A level of 1 or more lets the trap hit monsters, and the level is returned as the
		// special attack value.
		this.monsterTargetFlag = d.generateData.lv >= 1;
		this.stageObjectLv = d.generateData.lv;

		// fallNum stays -1 when num is 0 or less, which means Ready never stops the falls.
		if (d.generateData.num > 0) { fallNum = d.generateData.num; }
		int id = d.generateData.atkId;
		if (AttackTable.Datas.ContainsKey(id) == false) {
			return;
		}
		attackData = AttackTable.Datas[id];

	}

	protected override void Update()
	{
		if(this.appearFlag){
			base.Update();
			if(effectArea != null){
				effectArea.gameObject.SetActive( (this.step == Step.Fall) );
			}
		}else{
			// まだ
			if(InGameManager.IsValid()){
				// Base Update is skipped, and Reset snaps the trap back to its default position
				// every waiting frame.
				JudgeAppear();
				this.Reset();
			}
		}
	}

	/// <summary>
	/// 出現タイミングの状態を見る
	/// </summary>
	private void JudgeAppear(){
		if(!InGameManager.IsValid()){ return; }
		switch( (AppearType)this.appearType ){
			case AppearType.None:
				break;
			case AppearType.EnemyGroupCrush:
				// 敵部隊の全滅を見る
				if(checkEnemyList == null){
					List<InGameManager.Enemy> datas = InGameManager.I.GetEnemyDatasFromGroup( StageManager.I.CurrentStage.data.stageId, appearVal1 );
					// The list is built once and cached. Entries whose appear value is 6 are not
					// counted.
					checkEnemyList = datas.FindAll((o) => { return ( 6 != o.data.appear ); });
				}
				if(checkEnemyList != null){
					int deathCount = 0;
					foreach( InGameManager.Enemy enemy in checkEnemyList ){
						if(!enemy.IsAlive){
							deathCount++;
						}
					}
					// With -1 every tracked enemy must be dead, and an empty list appears at once
					// (0 <= 0). Otherwise appearVal2 is a threshold: with 2, the second death
					// triggers it.
					if(appearVal2 == -1){
						// 満たない時は比較して無理そうなら-1が代入される
						if( checkEnemyList.Count <= deathCount ){
							Appear();
						}
					}else
					if(appearVal2 <= deathCount){
						Appear();
					}
				}
				break;
			case AppearType.SwitchValid:
                if(this.Switches == null){ return; }
				{
					// The count must match exactly. With 3 switches and appearVal2 = 2, the trap
					// appears only while exactly two are on. A value of -1 means all of them.
					int flagCount = this.appearVal2;
					if(flagCount == -1){ flagCount = Switches.Count; }
					int count = 0;
					for(int i = 0; i < this.Switches.Count; i++){
						if(this.Switches[i].IsValid){
							count++;
						}
					}
					if(count == flagCount){
						// 条件を満たしたら
						Appear();
					}
				}
				break;
			case AppearType.Time:
				timer += TimeManager.I.DeltaTime3D;
				// The timer only grows and the test is strict. With appearVal1 = 5, the trap
				// appears on the first frame the accumulated 3D delta time exceeds 5.
				if(this.appearVal1 < timer){
					// 条件を満たしたら
					this.Appear();
				}
				break;
			case AppearType.SwitchInvalid:
				if(this.Switches == null){ return; }
				{
					// This mirrors SwitchValid but counts the switches that are off.
					int flagCount = this.appearVal2;
					if(flagCount == -1){ flagCount = Switches.Count; }
					int count = 0;
					for(int i = 0; i < this.Switches.Count; i++){
						if(!this.Switches[i].IsValid){
							count++;
						}
					}
					if(count == flagCount){
						// 条件を満たしたら
						this.Appear();
					}
				}
				break;
			case AppearType.Event:
				if(this.Events != null){
					bool chk = false;
					for(int i = 0; i < this.Events.Count; i++){
						// One touched event in the group is enough.
						if(this.Events[i].IsTouchTrigger){
							chk = true;
							break;
						}
					}
					if(chk){
						// 条件を満たしたら
						Appear();
					}
				}
				break;
		}
	}
	List<SwitchBase> switches = null;
	List<SwitchBase> Switches{
		get{
			// A found list is cached, while a null lookup is retried on the next access.
			if(this.switches != null){ return this.switches; }
			this.switches = StageManager.I.GetSwitchs(this.appearVal1);
			return this.switches;
		}
	}
	List<StageEvent> events = null;
	List<StageEvent> Events{
		get{
			if(this.events != null){ return this.events; }
			int id = this.appearVal1;
			this.events = new List<StageEvent>(50);
			List<StageObject> stageObjects = StageManager.I.stageObjects;
			for(int i = 0; i < stageObjects.Count; i++){
				StageEvent ev = stageObjects[i] as StageEvent;
				if(ev == null){ continue; }
				if(ev.EventID != id){ continue; }
				this.events.Add(ev);
			}
			// An empty match becomes null, so the scan runs again on the next frame until an event
			// with this id exists.
			if(this.events.Count < 1){ 
				this.events = null;
			}
			return this.events;
		}
	}

	private void Appear(){
		// Setting the flag stops JudgeAppear, so the dialog opens once per appearance.
		this.appearFlag = true;
		if(this.msg != null){
            Singleton<UIManager>.I.CommonUI.OpenLineDialog(this.msg, null);
		}
	}

	protected virtual void Reset()
	{
		myTransform.position = defaultPosition;
	}
	
	public override bool IsAttackableToMonster(){
		return this.monsterTargetFlag;
	}
	public override bool IsSpecialMonsterAttack(){
		return this.monsterTargetFlag;
	}
	public override int GetSpecialMonsterAttackValue(){
		return this.StageObjectLv;
	}
	protected override void Ready()
	{
		// For example, with fallNum = 2, after the second completed fall the next Ready sets Hp to
		// 0, destroys the AngleArea component and skips base Ready.
		if( 0 < fallNum && fallNum <= fallCount )
		{
			Hp = 0;
			Destroy(effectArea);
			return;
		}

		base.Ready();
	}


	protected override void OnCompleteFall()
	{
		base.OnCompleteFall();
		// This is counted after the base completion has run, so Ready sees the updated total
		// before the next fall.
		++fallCount;
	}

}
