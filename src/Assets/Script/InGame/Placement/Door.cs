/*
 * Runs a quest-placed door whose opening and closing are decided by condition codes in its
 * generate data. Once baseData holds that data, Update adds time to closingTimer and calls
 * JudgeOpen while the door is shut, or adds time to openingTimer and calls JudgeClose while it is
 * open. The judges read enemy groups, timers, stage events and switch lists that lazy properties
 * fetch from StageManager and cache. A met condition calls Open or Close, which hands a
 * DoorStateOpen or DoorStateClose to the state context; entering that state updates the animator,
 * the InGameManager.Door record, the timers and the bound switches, then refreshes pathfinding. On
 * a coop mirror, Open and Close do nothing and HandleCoopEvent applies received states.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// 扉
/// </summary>
public class Door : PlacementObject
{
	/// <summary>
	/// 扉のステートID
	/// </summary>
	public enum StateID
	{
		/// <summary>
		/// Numbering starts at 3, so OPEN is 4 and Max is 5; DoorStateClose and DoorStateOpen
		/// return CLOSE and OPEN from GetID.
		/// </summary>
		CLOSE = 3,
		OPEN,
		
		Max,
	}
	
	/// <summary>
	/// セーブデータ
	/// </summary>
	[System.Serializable]
	public class SaveData : PlacementObject.SaveData
	{
		/// <summary>
		/// デフォルトが開いているかどうか
		/// </summary>
		public bool isDefaultOpen;

		/// <summary>
		/// ユニークで扉Idを持つ
		/// </summary>
		public int doorId = -1;

		/// <summary>
		/// コンストラクタ
		/// </summary>
		public SaveData() {}
	}

	/// <summary>
	/// アニメーター
	/// </summary>
	private Animator animator;

	/// <summary>
	/// デフォルトで開いているかどうか
	/// </summary>
	public bool isDefaultOpen;

	/// <summary>
	/// 扉の開いているタイマー
	/// </summary>
	protected float openingTimer = 0f;

	/// <summary>
	/// 扉の閉まっているタイマー
	/// </summary>
	protected float closingTimer = 0f;

	//switch のon offによって発動するオブジェクトのプロパティ
	//外部イベント発生
	private List<StageEvent> __doorOpenEvents;
	/// <summary>
	/// Caches behind _doorOpenEvents and _doorCloseEvents; the getters store null when no
	/// StageEvent matches, so an empty result is searched for again on the next read.
	/// </summary>
	private List<StageEvent> __doorCloseEvents;

	// バインドされている通常のswitch
	private List<SwitchBase> __closeSwitches;
	/// <summary>
	/// Caches behind _closeSwitches and _openSwitches, filled on first read; a door without
	/// generate data caches an empty list instead.
	/// </summary>
	private List<SwitchBase> __openSwitches;
	//バインドされている謎解きのswitch
	private List<PuzzleSwitchBase> __closePuzzleSwitches;
	/// <summary>
	/// Caches behind the puzzle-switch properties; a door without generate data leaves these null
	/// and the getters return null.
	/// </summary>
	private List<PuzzleSwitchBase> __openPuzzleSwitches;
	
	//複数のswitch
	private List<SwitchBase> __multipleSwitches;
	/// <summary>
	/// Caches for the switches whose IDs fall in the open0_val1..open0_val2 range; this one range
	/// is used for both the opening and the closing group checks.
	/// </summary>
	private List<PuzzleSwitchBase> __multiplePuzzleSwitches;

	/// <summary>
	/// 扉に付いているDynamicGridObstacleのリスト
	/// </summary>
	public System.Collections.Generic.List<DynamicGridObstacle> dgos = new System.Collections.Generic.List<DynamicGridObstacle>();

	/// <summary>
	/// ユニークな扉Id
	/// </summary>
	public int doorId = -1;

	/// <summary>
	/// 扉の開閉判定種別
	/// </summary>
	private enum JudgeType
	{
		/// <summary>
		/// 複数の対象のうち、すべてが対象のswitchが全てon
		/// </summary>
		MULTIPLE_VALID_SWICTH = 6,
		/// <summary>
		/// 複数の対象のうち、すべてが対象のswitchが全てoff
		/// </summary>
		MULTIPLE_INVALID_SWITCH = 7,
		/// <summary>
		/// 複数の対象のうち、すべてがアルファのシンボルを持つswitchが全てon
		/// </summary>
		MULTIPLE_SYMBOL_ALPHA = 8,
		/// <summary>
		/// 複数の対象のうち、すべてがベータのシンボルを持つswitchが全てon
		/// </summary>
		MULTIPLE_SYMBOL_BETA = 9,
		/// <summary>
		/// 複数の対象のうち、すべてがガンマのシンボルを持つswitchが全てon
		/// </summary>
		MULTIPLE_SYMBOL_GAMMA = 10,
		/// <summary>
		/// 複数の対象のアルファ、ベータ、ガンマのシンボルを持つswitchが全てバラバラにon
		/// </summary>
		MULTIPLE_SYMBOL_NO_SET = 11,
		/// <summary>
		/// 複数の対象のうち、いずれのswitchがon
		/// </summary>
		MULTIPLE_ANY_VALID_SWICTH = 12,
		/// <summary>
		/// 複数の対象のうち、いずれのswitchがoff
		/// </summary>
		MULTIPLE_ANY_INVALID_SWITCH = 13,
	}

	/// <summary>
	/// Inclusive objectId range of the multiple-switch group, set as a side effect by the
	/// _multipleSwitches or _multiplePuzzleSwitches getter when both bounds are positive; it stays
	/// -1 until then, so the judge methods read one of those properties before looping over the
	/// range.
	/// </summary>
	private int _multipleSwitchesMinId = -1;
	private int _multipleSwitchesMaxId = -1;

	/// <summary>
	/// 外部イベントのプロパティ
	/// </summary>
	private List<StageEvent> _doorOpenEvents
	{
		// Collects every StageEvent in StageManager.I.stageObjects whose EventID equals
		// open0_val1, for open condition 5; returns null when there is no generate data or no
		// match.
		get
		{			
			// キャッシュがあるならそっちを返す
			if (__doorOpenEvents != null) {
				return __doorOpenEvents;
			}
			
			QuestGenerateModel.Stage.Door data = ((InGameManager.Door)baseData).generateData;
			
			if (data == null) {
				return null;
			}

			int targetID = data.open0_val1;
			// Only the list's starting capacity; more than 50 matches still get added.
			const int MAX_NUM = 50;

			// 探して入れる
			__doorOpenEvents = new List<StageEvent> (MAX_NUM);
			List<StageObject> objs = StageManager.I.stageObjects;
			for (int i=0; i<objs.Count; ++i) {			
				
				StageEvent e = (objs [i] as StageEvent);
				
				if (e == null) {
					continue;
				}
				
				if (e.EventID != targetID) {
					continue;
				}
				
				__doorOpenEvents.Add (e);
			}
			
			// 0個だったらnull入れておく
			if (__doorOpenEvents.Count < 1) {
				// Stores null rather than an empty list, so a door whose event is missing rescans
				// all stage objects on every read.
				__doorOpenEvents = null;
			}

			return __doorOpenEvents;
		}
	}

	/// <summary>
	/// 外部イベントのプロパティ
	/// </summary>
	private List<StageEvent> _doorCloseEvents
	{
		// Same search as _doorOpenEvents, but matching close0_val1, for close condition 5.
		get
		{			
			// キャッシュがあるならそっちを返す
			if (__doorCloseEvents != null) {
				return __doorCloseEvents;
			}
			
			QuestGenerateModel.Stage.Door data = ((InGameManager.Door)baseData).generateData;
			
			if (data == null) {
				return null;
			}

			int targetID = data.close0_val1;
			const int MAX_NUM = 50;

			// 探して入れる
			__doorCloseEvents = new List<StageEvent> (MAX_NUM);
			List<StageObject> objs = StageManager.I.stageObjects;
			for (int i=0; i<objs.Count; ++i) {			
				
				StageEvent e = (objs [i] as StageEvent);
				
				if (e == null) {
					continue;
				}
				
				if (e.EventID != targetID) {
					continue;
				}
				
				__doorCloseEvents.Add (e);
			}
			
			// 0個だったらnull入れておく
			if (__doorCloseEvents.Count < 1) {
				__doorCloseEvents = null;
			}

			return __doorCloseEvents;
		}
	}

	/// <summary>
	/// 通常のswitchプロパティ
	/// </summary>
	private List<SwitchBase> _closeSwitches
	{
		// Switches registered under close0_val1, used by close conditions 2 and 4 and notified
		// when the door closes.
		get
		{			
			// キャッシュがあるならそっちを返す
			if (__closeSwitches != null) {
				return __closeSwitches;
			}
			
			QuestGenerateModel.Stage.Door data = ((InGameManager.Door)baseData).generateData;
			
			if (data == null) {
				// Caching an empty list here means later reads return it without casting baseData
				// again.
				return __closeSwitches = new List<SwitchBase>();
			}

			__closeSwitches = StageManager.I.GetSwitchs (data.close0_val1);

			return __closeSwitches;
		}
	}

	/// <summary>
	/// 通常のswitchプロパティ
	/// </summary>
	private List<SwitchBase> _openSwitches
	{
		// Switches registered under open0_val1, used by open conditions 2 and 4, notified when the
		// door opens and asked for the opening sound.
		get
		{			
			// キャッシュがあるならそっちを返す
			if (__openSwitches != null) {
				return __openSwitches;
			}
			
			QuestGenerateModel.Stage.Door data = ((InGameManager.Door)baseData).generateData;
			
			if (data == null) {
				return __openSwitches = new List<SwitchBase>();
			}

			__openSwitches = StageManager.I.GetSwitchs (data.open0_val1);

			return __openSwitches;
		}
	}

	/// <summary>
	/// 謎解きswitchプロパティ
	/// </summary>
	private List<PuzzleSwitchBase> _closePuzzleSwitches
	{
		// Puzzle switches registered under close0_val1; unlike the plain switch properties,
		// missing generate data yields a null that is not cached.
		get
		{			
			// キャッシュがあるならそっちを返す
			if (__closePuzzleSwitches != null) {
				return __closePuzzleSwitches;
			}

			QuestGenerateModel.Stage.Door data = ((InGameManager.Door)baseData).generateData;

			if (data == null) {
				return null;
			}

			__closePuzzleSwitches = StageManager.I.GetPuzzleSwitches (data.close0_val1);

			return __closePuzzleSwitches;
		}
	}

	/// <summary>
	/// 謎解きswitchプロパティ
	/// </summary>
	private List<PuzzleSwitchBase> _openPuzzleSwitches
	{
		get
		{			
			// キャッシュがあるならそっちを返す
			if (__openPuzzleSwitches != null) {
				return __openPuzzleSwitches;
			}

			QuestGenerateModel.Stage.Door data = ((InGameManager.Door)baseData).generateData;

			if (data == null) {
				return null;
			}

			__openPuzzleSwitches = StageManager.I.GetPuzzleSwitches (data.open0_val1);

			return __openPuzzleSwitches;
		}
	}

	/// <summary>
	/// 通常のswitchプロパティ
	/// </summary>
	private List<SwitchBase> _multipleSwitches
	{
		// Plain switches with IDs between open0_val1 and open0_val2, as returned by
		// GetSwitchs(min, max). Example: open0_val1 = 3 and open0_val2 = 5 records the range 3..5
		// and caches the switches found in it.
		get
		{			
			// キャッシュがあるならそっちを返す
			if (__multipleSwitches != null) {
				return __multipleSwitches;
			}
			
			QuestGenerateModel.Stage.Door data = ((InGameManager.Door)baseData).generateData;
			
			if (data == null) {
				return __multipleSwitches = new List<SwitchBase>();
			}

			int tmpMinId = data.open0_val1;
			int tmpMaxId = data.open0_val2;

			// A bound of zero or below means no group; the empty list is cached and the ID range
			// stays at -1.
			if(tmpMinId <=0 || tmpMaxId <= 0){
				return __multipleSwitches = new List<SwitchBase>();
			}

			 _multipleSwitchesMinId = tmpMinId;
			_multipleSwitchesMaxId = tmpMaxId;

			__multipleSwitches = StageManager.I.GetSwitchs (tmpMinId,tmpMaxId);
			
			return __multipleSwitches;
		}
	}


	/// <summary>
	/// 謎解きswitchプロパティ
	/// </summary>
	private List<PuzzleSwitchBase> _multiplePuzzleSwitches
	{
		// Puzzle-switch counterpart of _multipleSwitches over the same range, read by the symbol
		// judges; it returns null, uncached, when generate data or a positive range is missing.
		get
		{			
			// キャッシュがあるならそっちを返す
			if (__multiplePuzzleSwitches != null) {
				return __multiplePuzzleSwitches;
			}

			QuestGenerateModel.Stage.Door data = ((InGameManager.Door)baseData).generateData;
			
			if (data == null) {
				return null;
			}

			int tmpMinId = data.open0_val1;
			int tmpMaxId = data.open0_val2;
			
			if(tmpMinId <=0 || tmpMaxId <= 0){
				return null;
			}
			
			_multipleSwitchesMinId = tmpMinId;
			_multipleSwitchesMaxId = tmpMaxId;
			
			__multiplePuzzleSwitches = StageManager.I.GetPuzzleSwitches (tmpMinId,tmpMaxId);
			
			return __multiplePuzzleSwitches;
		}
	}

	/// <summary>
	/// セーブデータの作成
	/// </summary>
	/// <returns>The save data.</returns>
	public SaveData CreateSaveData ()
	{
		// Copies the shared placement fields through SetParam, then the door's own ID and
		// default-open flag.
		SaveData res = new SaveData ();
		res.SetParam (this);
		res.doorId = doorId;
		res.isDefaultOpen = isDefaultOpen;
		return res;
	}

	protected override void Awake ()
	{

		base.Awake ();
		// The door state context must exist before Start, which may call Open and so SetState.
		this.StateContext = new DoorStateContext ();
		animator = GetComponent<Animator> ();

		// 2014/09/28：MIRROR対応
		bool is_coop = Singleton<CoopManager>.IsValid () && Singleton<CoopManager>.I.IsCoop;
		// In coop the room owner drives this door as ORIGINAL and every other client holds a
		// MIRROR, on which Open and Close return at once; outside coop CoopMode is left unchanged
		// here.
		if (is_coop) {
			if (Singleton<CoopManager>.I.IsRoomOwner ()) {
				// ROOMの持ち主なのでオリジナル
				CoopMode = CoopModeType.ORIGINAL;
			} else {
				// ROOMの持ち主では非オリジナル
				CoopMode = CoopModeType.MIRROR;
			}
		}
	}

	/// <summary>
	/// クエストで生成した配置オブジェクトデータをセットアップ.
	/// </summary>
	public void SetupQuestData (InGameManager.Door data)
	{
		// Every judge, the lazy properties and IsOpen read this record, and Update does nothing
		// until it is set.
		baseData = data;
	}


	/// <summary>
	/// 子のコライダーすべてにDynamicGridObstacleをアタッチする
	/// </summary>
	public virtual void SetupDynamicGridObstacle()
	{
		// Adds one DynamicGridObstacle per collider in this object and its children; Start later
		// gathers them into dgos, so this has to run before Start for the door to refresh
		// pathfinding.
		Collider[] cols = GetComponentsInChildren<Collider>();

		foreach (var item in cols) {
			item.gameObject.AddComponent<DynamicGridObstacle>();
		}
	}
	
	protected override void Start ()
	{
		base.Start ();

		// Gathers the obstacles on colliders into dgos; colliders without one are skipped.
		foreach (var item in GetComponentsInChildren<Collider>()) {

			var dgo = item.gameObject.GetComponent<DynamicGridObstacle>();
			if(dgo == null)
			{
				continue;
			}
			dgo.updateError = 0.01f;
			dgos.Add(dgo);
		}

		// A door whose record starts open is put straight into the open state without the dialog
		// or sound; a closed door gets no state here.
		if (IsOpen) {
			Open (false);
		}
	}

	/// <summary>
	/// Only the timer for the current state grows, and both are reset whenever a state is entered,
	/// so closingTimer measures time since the last close and openingTimer time since the last
	/// open.
	/// </summary>
	protected override void Update ()
	{
		base.Update ();

		if (baseData == null) {
			return;
		}
		
		InGameManager.Door dt = baseData as InGameManager.Door;
		
		if (dt == null) {			
			return;		
		}
		
		if (dt.generateData == null) {			
			return;	
		}
		
		if (IsOpen == false) {	// 閉まっているなら、閉まっている時間計測
			closingTimer += Singleton<TimeManager>.I.DeltaTime3D;
			JudgeOpen ();		// 開放状態を同フレームで判定
		} else {	// 開いているなら、開いている時間を計測
			openingTimer += Singleton<TimeManager>.I.DeltaTime3D;
			JudgeClose ();		// 閉塞状態を同フレームで判定
		}
	}

	/// <summary>
	/// DynamicGridObstacleによる経路グラフを更新
	/// </summary>
	public void DoUpdateDynamicGridObstacle ()
	{
		// Skips the graph update when A* pathfinding is not available; otherwise each gathered
		// obstacle rebuilds its part of the graph.
		if (!PathFindingManager.I.IsAstarValid) {
			return;
		}

		dgos.ForEach (dgo => {
			dgo.DoUpdateGraphs();
		});
	}


	/// <summary>
	/// AnyVaild AnyInVaild 共通処理
	/// </summary>
	private void JudgeAnyMultipleSwitch (bool isValidSwitch, bool isOpen)
	{
		// Acts when at least one switch in the ID range has IsValid equal to isValidSwitch.
		// Example: range 3..5 with switch 3 on and 4 off satisfies both the any-on and the any-off
		// codes. Reading _multipleSwitches first sets the range that the lambdas then read.
		if (_multipleSwitches.Where(sw =>_multipleSwitchesMinId <= sw.objectId && sw.objectId <= _multipleSwitchesMaxId)
		    .Any(sw => sw.IsValid == isValidSwitch))
		{
			if (isOpen) {
				Open (true);
			} else {
				Close (true);
			}
		}
	}

	/// <summary>
	/// Invalid ,Vaild判定の共通処理
	/// </summary>
	/// <param name="isVaildSwitch"><c>true</c> if is vaild switch; otherwise, <c>false</c>.</param>
	/// <param name="isOpen"><c>true</c> if is open; otherwise, <c>false</c>.</param>
	private void JudgeMultipleSwitch (bool isVaildSwitch, bool isOpen)
	{

		// Gathers the objectIds of switches whose IsValid matches the wanted state; the array is
		// sized to the whole list, and insertIndex counts the filled entries.
		int[] IDsInVaild = new int[_multipleSwitches.Count];

		int insertIndex =0;

		for (int i = 0; i < _multipleSwitches.Count; i++) {
			if (isVaildSwitch == _multipleSwitches [i].IsValid) {
				IDsInVaild [insertIndex] = _multipleSwitches [i].objectId;
				insertIndex++;
			}
		}
		// With no matching switch the inner loop below would never run and the group would pass by
		// default, so stop here.
		if (insertIndex == 0) {
			return;
		}

		bool isInVaildGroup = true;

		// Every ID from min to max must appear among the matching switches. Example: range 10..12
		// with switches 10 and 12 on but 11 off gives matches {10, 12}; ID 11 reaches the last j
		// without a match, so nothing happens. An ID in the range with no switch at all fails the
		// same way.
		for (int i = _multipleSwitchesMinId; i <= _multipleSwitchesMaxId; i++) {

			for (int j = 0; j < insertIndex; j++) {

				if (i == IDsInVaild [j]) {	
					break;
				}

				if (j == insertIndex - 1) {
					isInVaildGroup = false;
					break;
				}
			}
			if (!isInVaildGroup) {
				break;
			}
		}

		if (isInVaildGroup) {
			if (isOpen) {		
				Open (true);
			} else {
				Close (true);
			}
		}
	}

	/// <summary>
	/// Acts when the puzzle switches carry at least two symbols and no symbol repeats: Alpha, Beta,
	/// Gamma passes, while Alpha, Alpha, Beta or a lone switch does not. Only Symbol is compared
	/// here.
	/// </summary>
	private void JudgeMultipleSymbolNoSet (bool isOpen)
	{
		if (_multiplePuzzleSwitches.Count < 1) {
			return;
		}
		PuzzleSwitchBase.SymbolType targetSymbol = PuzzleSwitchBase.SymbolType.COUNT;
		bool isSameSymbol = false;
		// Sets isSameSymbol when any symbol differs from the first; this rules out a single
		// switch, which would otherwise pass the distinct-count test below.
		for (int i=0; i< _multiplePuzzleSwitches.Count; i++) {
			if (i == 0) {
				targetSymbol = _multiplePuzzleSwitches [i].Symbol;
			} else {
				if (targetSymbol != _multiplePuzzleSwitches[i].Symbol) {
					isSameSymbol = true;
					break;
				}
			} 
		}

		isSameSymbol = isSameSymbol && _multiplePuzzleSwitches.Select(sw => sw.Symbol).Distinct().Count() == _multiplePuzzleSwitches.Count;
		if (isSameSymbol) {
			if (isOpen) {
				Open (true);
			} else {
				Close (true);
			}
		}
		return;
	}

	/// <summary>
	/// シンボル指定判定の共通処理
	/// </summary>
	private void JudgeMultipleSymbolSwitch (PuzzleSwitchBase.SymbolType targetSymbol, bool isOpen)
	{

		if (_multiplePuzzleSwitches.Count < 1) {
			return;
		}
		
		// Gathers the IDs of puzzle switches bearing targetSymbol; the range check below then
		// needs every ID from min to max among them, as in JudgeMultipleSwitch.
		int[] IDsInVaild = new int[_multiplePuzzleSwitches.Count];
		int insertIndex = 0;

		for (int i=0; i< _multiplePuzzleSwitches.Count; i++) {

			if(targetSymbol == _multiplePuzzleSwitches[i].Symbol ){
				IDsInVaild [insertIndex] = _multiplePuzzleSwitches [i].objectId;
				insertIndex++;
			}
		}
		if (insertIndex == 0) {
			return;
		}
		
		bool isInVaildGroup = true;

		for (int i = _multipleSwitchesMinId; i <= _multipleSwitchesMaxId; i++) {
			
			for (int j = 0; j < insertIndex; j++) {
				
				if (i == IDsInVaild [j]) {	//同一を見つけたので次の数値へ
					break;
				}
				
				if (j == insertIndex - 1) {
					isInVaildGroup = false;
					break;
				}
			}
			if (!isInVaildGroup) {
				break;
			}
		}
		
		// Opening needs the full range to carry the symbol, while closing happens when it does
		// not; when no switch has the symbol, the early return above means neither happens.
		if (isInVaildGroup && isOpen) {	
			Open (true);
		} else if(!isInVaildGroup && !isOpen){
			Close (true);
		}
	}

	/// <summary>
	/// 閉塞状態から開放状態へ切り替えが発生するかチェック
	/// </summary>
	public void JudgeOpen ()
	{

		//クエストデータ が入っていなかったらNullを許容
		if (Singleton<InGameManager>.IsValid () == false) {
			return;
		}

		if (baseData == null) {
			return;
		}

		InGameManager.Door dt = (InGameManager.Door)baseData;
		
		if (dt.generateData == null) {			
			return;	
		}

		// Dispatches on open0: 0 never opens, 1 to 5 use open0_val1 and open0_val2 as each case
		// shows, and 6 to 13 are the JudgeType group checks; any other code does nothing.
		switch (dt.generateData.open0) {
		case 0 :
			//何もしない
			break;
		// Enemy group open0_val1 in the current stage, counted from InGameManager's initial enemy
		// data with appear type 6 left out.
		case 1 :
			//グループ化されている敵を全滅
			List<InGameManager.Enemy> enemyGroupInitialDatas  = InGameManager.I.GetEnemyDatasFromGroup (StageManager.I.CurrentStage.data.stageId,dt.generateData.open0_val1);

			//出現種別が6の敵を除く
			var enemyGroupInitialDatasExcept = enemyGroupInitialDatas.FindAll(o => 6 != o.data.appear);

			int countDie = 0;
			foreach (var enemy in enemyGroupInitialDatasExcept) {
				if (enemy.IsAlive == false) {
					countDie++;
				}
			}

			//撃破数の指定なしの場合
			if(dt.generateData.open0_val2 == -1){
				// With no count given, every remaining enemy must be dead, and an empty group
				// opens at once because 0 <= 0; otherwise open0_val2 deaths suffice, e.g. 3 of 5.
				if (enemyGroupInitialDatasExcept.Count <= countDie) {
					Open(true);
				}
			}else{
				if (dt.generateData.open0_val2 <= countDie) {
					Open(true);
				}
			}
			break;
		case 2 :
			//グループ化されているswitchが全てON
			int criterialNum = dt.generateData.open0_val2;

			// -1 means all switches in the group. The count must match exactly: with open0_val2 =
			// 2 and all 3 switches on, 3 != 2 and the door stays shut. An empty group with -1
			// opens at once.
			if(criterialNum == -1){
				criterialNum = _openSwitches.Count;
			}

			int countValid = 0;
			for (int i = 0; i < _openSwitches.Count; i++) {
				if (_openSwitches[i].IsValid) {
					countValid++;
				}
			}

			if (countValid == criterialNum) {
				Open(true);
			}
			break;
		// closingTimer grows by DeltaTime3D while closed, so open0_val1 is the delay in those time
		// units after the last close.
		case 3 :
			//閉じてからx秒後に変化
			if (this.closingTimer >= dt.generateData.open0_val1) {
				Open(true);
			}
			break;
		// Same exact-count rule as case 2, counting switches that are off.
		case 4 :

			int criterialInValidNum = dt.generateData.open0_val2;

			if(criterialInValidNum == -1){
				criterialInValidNum = _openSwitches.Count;
			}

			int countInValid = 0;
			for (int i = 0; i < _openSwitches.Count; i++) {
				if (!_openSwitches[i].IsValid) {
					countInValid++;
				}
			}
			
			if (countInValid == criterialInValidNum) {
				Open(true);
			}
			break;
		case 5 : 
			//一度開いたドアは外部イベントで再度開かない
			if (dt.openCount > 0) {
				// An openCount above zero means the door has opened before, so this event
				// condition fires only once.
				break;
			}
			// Opens if any matching StageEvent reports IsTouchTrigger; a null list means no
			// matching event.
			if(_doorOpenEvents != null){
				bool patern1 = false;
				for (int i = 0; i < _doorOpenEvents.Count; i++) {
					if(_doorOpenEvents[i].IsTouchTrigger){
						patern1 = true;
						break;
					}
				}
				if(patern1){
					Open(true);
				}
			}
			break;

		// Codes 6 to 13 share the group helpers; the range comes from open0_val1 and open0_val2.
		case (int)JudgeType.MULTIPLE_VALID_SWICTH:
			JudgeMultipleSwitch (true, true);
			break;

		case (int)JudgeType.MULTIPLE_INVALID_SWITCH:
			JudgeMultipleSwitch (false, true);
			break;

		case (int)JudgeType.MULTIPLE_ANY_VALID_SWICTH:
			JudgeAnyMultipleSwitch (true, true);
			break;
			
		case (int)JudgeType.MULTIPLE_ANY_INVALID_SWITCH:
			JudgeAnyMultipleSwitch (false, true);
			break;

		case (int)JudgeType.MULTIPLE_SYMBOL_ALPHA :
			JudgeMultipleSymbolSwitch (PuzzleSwitchBase.SymbolType.Alpha, true);

			break;
		case (int)JudgeType.MULTIPLE_SYMBOL_BETA :
			JudgeMultipleSymbolSwitch (PuzzleSwitchBase.SymbolType.Beta, true);

			break;
		case (int)JudgeType.MULTIPLE_SYMBOL_GAMMA :
			JudgeMultipleSymbolSwitch (PuzzleSwitchBase.SymbolType.Gamma, true);

			break;
		case (int)JudgeType.MULTIPLE_SYMBOL_NO_SET :
			JudgeMultipleSymbolNoSet (true);
			break;
		}
	}

	/// <summary>
	/// 開放状態から閉塞状態へ切り替えが発生するかチェック
	/// </summary>
	public void JudgeClose ()
	{
		// Casts without the guards JudgeOpen has; Update has already checked baseData, so any
		// other caller must set it first.
		InGameManager.Door dt = (InGameManager.Door)baseData;

		if (dt.generateData == null) {			
			return;	
		}

		switch (dt.generateData.close0) {
		case 0 :

			break;
		// Unlike open condition 1, this counts live Characters from CharacterManager for group
		// close0_val1 and leaves out no appear type; close0_val2 of -1 means the whole group, and
		// an empty group closes at once.
		case 1 :
			//グループ化されている敵を全滅
			List<Character> enemyGroup = CharacterManager.I.GetEnemiesFromGroup (dt.generateData.close0_val1);

			int countDie = 0;
			foreach (var enemy in enemyGroup) {
				if (enemy.IsAlive() == false) {
					countDie++;
				}
			}

			int criterialNum = dt.generateData.close0_val2 != -1 ? dt.generateData.close0_val2 : enemyGroup.Count;
			if (criterialNum <= countDie) {
				Close(true);
			}
			break;

		// Same exact-count rule as open condition 2, over the close0_val1 switches.
		case 2 :
			//グループ化されているswitchが全てON
			int criterialValidNum = dt.generateData.close0_val2;
			
			if(criterialValidNum == -1){
				criterialValidNum = _closeSwitches.Count;
			}

			int countValid = 0;
			for (int i = 0; i < _closeSwitches.Count; i++) {
				if (_closeSwitches[i].IsValid) {
					countValid++;
				}
			}
			if (countValid == criterialValidNum) {
				Close(true);
			}
			break;
		// openingTimer is reset on every state entry, so this closes close0_val1 time units after
		// the last open.
		case 3 :
			//開いてからx秒後に変化
			if (this.openingTimer >= dt.generateData.close0_val1) {
				Close(true);
			}
			break;
		case 4 :

			int criterialInValidNum = dt.generateData.close0_val2;
			
			if(criterialInValidNum == -1){
				criterialInValidNum = _closeSwitches.Count;
			}

			int countInValid = 0;
			for (int i = 0; i < _closeSwitches.Count; i++) {
				if (!_closeSwitches[i].IsValid) {
					countInValid++;
				}
			}
			
			if (countInValid == criterialInValidNum) {
				Close(true);
			}
			break;
		// Fires only before the first close, when any StageEvent with EventID close0_val1 is
		// touch-triggered.
		case 5 :
			//一度閉じたドアは外部イベントで再度閉じない
			if (dt.closeCount > 0) {
				break;
			}
			if(_doorCloseEvents != null){
				bool patern1 = false;
				for (int i = 0; i < _doorCloseEvents.Count; i++) {
					if(_doorCloseEvents[i].IsTouchTrigger){
						patern1 = true;
						break;
					}
				}
				if(patern1){
					Close(true);
				}
			}
			break;

		// The group checks run with isOpen false; their ID range still comes from the open0
		// values, not close0.
		case (int)JudgeType.MULTIPLE_VALID_SWICTH:
			JudgeMultipleSwitch (true, false);
			break;
		
		case (int)JudgeType.MULTIPLE_INVALID_SWITCH:
			JudgeMultipleSwitch (false, false);
			break;

		case (int)JudgeType.MULTIPLE_ANY_VALID_SWICTH:
			JudgeAnyMultipleSwitch (true, false);
			break;
			
		case (int)JudgeType.MULTIPLE_ANY_INVALID_SWITCH:
			JudgeAnyMultipleSwitch (false, false);
			break;

		case (int)JudgeType.MULTIPLE_SYMBOL_ALPHA :
			JudgeMultipleSymbolSwitch (PuzzleSwitchBase.SymbolType.Alpha, false);

			break;
		case (int)JudgeType.MULTIPLE_SYMBOL_BETA :
			JudgeMultipleSymbolSwitch (PuzzleSwitchBase.SymbolType.Beta, false);
			
			break;
		case (int)JudgeType.MULTIPLE_SYMBOL_GAMMA :
			JudgeMultipleSymbolSwitch (PuzzleSwitchBase.SymbolType.Gamma, false);

			break;
		case (int)JudgeType.MULTIPLE_SYMBOL_NO_SET :
			JudgeMultipleSymbolNoSet(false);
			break;

		}
	}

	/// <summary>
	/// 扉を開けます
	/// </summary>
	public virtual void Open (bool withMessage)
	{
		// 2014/09/30：MIRROR処理
		if(CoopMode == CoopModeType.MIRROR)
		{
			// ゲストでの扉オープンは行わない
			return;
		}

		// Each call builds a fresh DoorStateOpen; withMessage decides the dialog and the switch
		// sound on entry.
		DoorStateOpen openState = new DoorStateOpen (this);
		openState.WithMessage = withMessage;
		this.StateContext.SetState (openState);
	}

	/// <summary>
	/// 扉を閉じます
	/// </summary>
	public virtual void Close (bool withMessage)
	{

		// 2014/09/30：MIRROR処理
		if(CoopMode == CoopModeType.MIRROR)
		{
			// ゲストでの扉クローズは行わない
			return;
		}

		// Same pattern as Open, with a DoorStateClose.
		DoorStateClose closeState = new DoorStateClose (this);
		closeState.WithMessage = withMessage;
		this.StateContext.SetState (closeState);
	}

	/// <summary>
	/// 扉が開いているかどうか
	/// </summary>
	public virtual bool IsOpen
	{
		get
		{
			// The quest record decides when present; a door without one falls back to the
			// animator's isOpen flag, or false without an animator.
			if (baseData != null) {
				InGameManager.Door datum = baseData as InGameManager.Door;
				return datum.isOpen;
			}
			return animator != null && animator.GetBool ("isOpen");
		}
	}

	/// <summary>
	/// OnEnter applies the open, and Update then waits for the animation before refreshing the
	/// pathfinding graph.
	/// </summary>
	public class DoorStateOpen : PlacementObjectStateIdle
	{
		public bool WithMessage {
			get;
			set;
		}

		/// <summary>
		/// True until the animator reaches Opening; the graph update then runs once.
		/// </summary>
		bool isMoving = true;

		public DoorStateOpen (Door p) : base (p)
		{
		}

		public override int GetID ()
		{
			return (int)StateID.OPEN;
		}

		public override void OnEnter (IState prev_state)
		{
			base.OnEnter (prev_state);

			//開場処理はここ

			//開く処理
			Door d = owner as Door;
			if (d == null) {
				return;
			}

			if (WithMessage) {
				//メッセージを表示
				UIManager.I.CommonUI.OpenLineDialog (MessageManager.I.GetMessage(Message.Common_msg.DOOR_OPEN));
			}

			if(d.animator != null){
				d.animator.SetBool("isOpen", true);
			}

			// openCount feeds open condition 5, which stops firing once it is above zero.
			if (d.baseData != null) {
				InGameManager.Door datum = d.baseData as InGameManager.Door;				
				if (datum != null) {
					datum.isOpen = true;
					datum.openCount++;
				}
			}

			// Both timers restart so the timed conditions count from this change.
			d.openingTimer = 0f;
			d.closingTimer = 0f;

			// Astarの動的更新をしていく
			foreach (var item in d.dgos) {
				// Re-reads collider bounds now; the full graph update waits for Update.
				item.UpdateBounds();
			}

			// switch の判定処理を更新していく
			foreach (var switchBase in d._openSwitches) {
				// Notifies both the open0_val1 switches and the range group that the door opened.
				switchBase.OnSwitchEffected (true);
			}

			foreach (var switchBase in d._multipleSwitches) {
				switchBase.OnSwitchEffected (true);
			}

			// 開く音はここで鳴らす
			string sound = d._openSwitches
				.Concat (d._multipleSwitches)
				.Select ((sw => sw.GetOpenDoorSound ()))
				.FirstOrDefault ((s => s != null));

			// The sound is the first non-null GetOpenDoorSound from the open switches, then the
			// range group, and is skipped for opens without a message, such as the one in Start.
			if (sound != null && WithMessage == true) {
				SoundManager.I.PlaySplitSE (sound);
			}
		}

		public override IState Update ()
		{
			IState res = base.Update ();

			// Polls layer 0 each frame until its current state is named Opening, then rebuilds the
			// graph once.
			if (isMoving) {
				Door d = owner as Door;

				// 開場に入ったのでPreBaked情報を更新する
				if (d.animator.GetCurrentAnimatorStateInfo(0).IsName("Opening"))
				{
					d.DoUpdateDynamicGridObstacle ();
					isMoving = false;
				}
			}

			return res;
		}
	}

	/// <summary>
	/// Counterpart of DoorStateOpen; OnEnter also unloads unused assets at most once per
	/// forceUnloadOnOpenDoorInterval of playingTimer.
	/// </summary>
	public class DoorStateClose : PlacementObjectStateIdle
	{
		public bool WithMessage {
			get;
			set;
		}

		bool isMoving = true;

		public DoorStateClose (Door p) : base (p)
		{
		}

		public override int GetID ()
		{
			return (int)StateID.CLOSE;
		}

		public override void OnEnter (IState prev_state)
		{
			base.OnEnter (prev_state);

			Door d = owner as Door;

			if (d == null) {
				return;
			}

			if (WithMessage) {
				//メッセージを表示
				UIManager.I.CommonUI.OpenLineDialog (MessageManager.I.GetMessage(Message.Common_msg.DOOR_CLOSE));
			}

			if(d.animator != null){
				d.animator.SetBool("isOpen", false);
			}
			
			if (d.baseData != null) {
				InGameManager.Door datum = d.baseData as InGameManager.Door;
				if (datum != null) {
					datum.isOpen = false;
					datum.closeCount++;
				}
			}
			
			d.openingTimer = 0f;
			d.closingTimer = 0f;

			// Only the close0_val1 switches and the range group are told of the close.
			foreach (var switchBase in d._closeSwitches) {
				switchBase.OnSwitchEffected (false);
			}

			foreach (var switchBase in d._multipleSwitches) {
				switchBase.OnSwitchEffected (false);
			}


			//一定時間ごとに未使用アセットを強制的にアンロードする
			if(Singleton<InGameManager>.IsValid () && InGameManager.I.playingTimer > InGameManager.I.lastForceUnloadTime + InGameManager.forceUnloadOnOpenDoorInterval)
			{
				// Runs when playingTimer has passed the last unload by more than the interval,
				// then records the time so the next unload waits a full interval again.
				Resources.UnloadUnusedAssets ();
				InGameManager.I.lastForceUnloadTime = InGameManager.I.playingTimer;
			}

		}

		public override IState Update ()
		{
			IState res = base.Update ();

			// Same wait as the open state, here for the Closing state.
			if (isMoving) {
				Door d = owner as Door;

				// 閉場に入ったのでPreBaked情報を更新する
				// 名前で判断しているが、まあここしか参照しない仕様なのでいいでしょ
				if (d.animator.GetCurrentAnimatorStateInfo(0).IsName("Closing"))
				{
					d.DoUpdateDynamicGridObstacle ();
					isMoving = false;
				}
			}

			return res;
		}
	}


	/// <summary>
	/// Coop Event Handler
	/// </summary>
	/// <param name="model">Model.</param>
	public override bool HandleCoopEvent (Coop_Model_Base model)
	{
		// Open and close packets are turned into states by ToState and set directly, bypassing
		// Open and Close and their mirror check; any other packet goes to the base, and handled
		// ones return true.
		switch (model.packet_type) {
		case PACKET_TYPE.DOOR_OPEN: {
				//OPEN処理 ドアを開けた報告を受ける
				Coop_Model_DoorOpen parsed = model as Coop_Model_DoorOpen;
				//Open後の位置にする エフェクトは出さない
				IState state = parsed.ToState ();
				StateContext.SetState (state, false);
			}
			break;
		case PACKET_TYPE.DOOR_CLOSE:
		{
			//CLOSE処理 ドアを閉じた報告を受ける
			Coop_Model_DoorClose parsed = model as Coop_Model_DoorClose;
			//Close後の位置にすぐに動かす エフェクトは出さない
			IState state = parsed.ToState ();
			StateContext.SetState (state, false);
		}
			break;

		default:
			return base.HandleCoopEvent (model);
		}

		//ハンドルしたらここにくる
		return true;
	}
}
