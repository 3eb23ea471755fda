/*
 * Rotates a placed object about y by a configured angle when its trigger condition fires: pressed
 * switches, a touched stage event, or elapsed time. SetupQuestData parses the configuration and
 * restores a saved rotation. Update then drives a state machine: Wait and End poll the condition,
 * RotateStart tweens toward a target stored in the shared RotatingObjectData, and Rotating pushes
 * riders until the tween has ended and nobody is on board. Completion snaps to the exact target,
 * re-enables colliders and rebuilds the pathfinding grid from the collected DynamicGridObstacle
 * components.
 */
using UnityEngine;
using System;
using System.Collections.Generic;


/// <summary>
/// 回転床. ルール4
/// </summary>
public class RotatingObject : PlacementObject
{
	protected enum ActionType : int
	{
		None = 0,	// 何もしない
		Switch,		// スイッチのオンオフで回転を行う
		EventTouch,	// 指定イベントに触れたときに回転を行う
		Time,		// 指定時間ごとに回転を行う
		TimeLoop,	// 指定時間毎に永続的に回転し続ける
		SwitchReturnable,	// スイッチのオンオフで回転を行う.ただし、ラップ時は逆回転する
	}

	public enum StateID
	{
		Idle = 3, // 待機状態　dynamicgridを更新する必要が無い場合
		Wait,     // 待機状態　dynamicgridを更新する必要がある場合
		Rotating, // 回転中
		End,      // 回転終了後、Wait状態になるまで
		Max
	};

	// インゲーム中を表すステートID
	private const int InGameStateID = 3;

	/// <summary>
	/// Starts in Wait; RotateStart only acts from Wait, and Idle is not polled by Update.
	/// </summary>
	protected StateID objectState = StateID.Wait;

	/// <summary>
	/// Tween duration in seconds, set in SetupQuestData from the first variable field divided by
	/// 100.
	/// </summary>
	protected float rotateTime;
	protected float defaultTime = 1f;

	protected string msg = string.Empty;

#region Source03
	/// <summary>
	/// Obstacles gathered in Start; their graphs are updated after each finished rotation.
	/// </summary>
	protected List<DynamicGridObstacle> dgos = new List<DynamicGridObstacle>(); 
#endregion

	/// <summary>
	/// Characters caught on the object while it rotates; while any remain, finishing the rotation
	/// is deferred.
	/// </summary>
	protected List<Character> charas = new List<Character>();

	/// <summary>
	/// Parsed from the variable string: actionType selects an ActionType, actionVal1 is the seconds
	/// threshold, switch group or event id, and actionVal2 is the required switch count, with -1
	/// meaning every switch in the group.
	/// </summary>
	private int actionType;
	private int actionVal1;
	private int actionVal2;

	// 既に回転状態だったら一瞬で回転させる
	private bool shouldRotateImmediately = false;

	// 排他的処理用
	private bool isRotateEnd = true;

	/// <summary>
	/// Seconds accumulated for the Time actions; reset when a rotation starts and when returning to
	/// Wait.
	/// </summary>
	protected float time;
	protected float waitTime;
	protected float rotateAngle;

	private List<SwitchBase> switches;
	private List<StageEvent> events;

	/// <summary>
	/// Null when baseData is of another type; the rotation flag and target rotation are kept here
	/// rather than on this component.
	/// </summary>
	protected InGameManager.RotatingObjectData RotatingObjectData
	{
		get { return baseData as InGameManager.RotatingObjectData; }
	}

	protected Vector3 DefaultRotation
	{
		get
		{
			InGameManager.RotatingObjectData data = RotatingObjectData;
			return data.mapData.rotation.eulerAngles;
		}
	}

	protected Vector3 CurrentRotation
	{
		get
		{
			InGameManager.RotatingObjectData data = RotatingObjectData;
			return data.currentRotation;
		}
		set
		{
			InGameManager.RotatingObjectData data = RotatingObjectData;
			data.currentRotation = value;
		}
	}

	/// <summary>
	/// Obstacles are added before base.Start so the scan below finds one on every non-trigger
	/// collider.
	/// </summary>
	protected override void Start()
	{
		// 非triggerのコライダーにdynamicGridObstacleがアタッチされていない場合アタッチする
		SetupDynamicGridObstacle();
		
		base.Start();

		// DynamicGridObstacleが付いているコライダーを登録する
		Collider[] cols = GetComponentsInChildren<Collider>();
		foreach (Collider col in cols)
		{
			DynamicGridObstacle dgo = col.gameObject.GetComponent<DynamicGridObstacle>();
			if (dgo == null) { 
				continue;
			}
			// 定期リスキャンの時間を長くする（重いから）（誤差は0.01秒）
			dgo.updateError = 0.01f;

			dgos.Add(dgo);
		}
	}

	/// <summary>
	/// The variable string has the form time:action:val1:val2, optionally followed by key|value
	/// entries. For example, 200:1:5:-1:notime|t gives a 2 second tween that notime|t then skips,
	/// triggered by switch group 5 with all of its switches required. With fewer than four fields
	/// every value stays zero, so actionType is None.
	/// </summary>
	public override void SetupQuestData(InGameManager.PlacementObject data)
	{
		base.SetupQuestData(data);

		InGameManager.PlacementObject po = baseData as InGameManager.PlacementObject;
		if (po == null)
		{
			return;
		}
		if (po.generateData == null)
		{
			return;
		}

		// ルール4 rotateObject
		// この値を角度とする
		rotateAngle = data.generateData.num;

		// typeが値をもっているが、下記は行わない
		int second = (int)0;

		// 下記の値がvariableに入っている。
		string variableText = po.generateData.variable;

		// 不正
		if (string.IsNullOrEmpty(variableText))
		{
		}
		else
		{
			// 変数の設定
			string[] variables = variableText.Split(':');
			if (variables.Length >= 4)
			{
				// 回転時間
				int.TryParse(variables[0], out second);

				// アクション
				int.TryParse(variables[1], out actionType);

				// アクション用変数１
				int.TryParse(variables[2], out actionVal1);

				// アクション用変数２
				int.TryParse(variables[3], out actionVal2);

				//　回転用の変数
				for (int i = 4; i < variables.Length; i++)
				{
					string[] str = variables[i].Split('|');
					ImportVariable(str[0], str[1]);
				}
			}
		}

		// 吹き出し名取得
		// placementpbjectに無いのでPlacementTableを参照して名前を引いてくる
		msg = GetTalkEventName();

		// 回転所要時間設定
		if (second <= 0)
		{
			rotateTime = defaultTime;
		}
		else
		{
			// For example, 150 becomes 1.5 seconds; zero, a negative value or unparsable input
			// falls back to defaultTime.
			rotateTime = second / (float)100;
		}

		// 回転済み状態かどうか
		if (RotatingObjectData.isRotate)
		{
			// Already rotated: snap straight to the stored target and enter the state that follows
			// a finished rotation.
			FinishRotate();
		}
		else
		{
			// 現状までの回転を反映させる
			transform.eulerAngles = DefaultRotation;

			// ステートを待機状態に変更しておく。
			objectState = StateID.Wait;
		}
	}
	/// <summary>
	/// 追加の変数情報を読み込む
	/// </summary>
	protected virtual void ImportVariable(string key, string val)
	{
		switch (key)
		{
			// 時間を無視して更新
			case "notime":
				// Only the exact value t enables instant rotation; any other value turns it off.
				shouldRotateImmediately = string.Equals(val, "t");
				break;
		}

	}

	/// <summary>
	/// All three trigger callbacks keep charas current, but additions are only accepted during
	/// Rotating.
	/// </summary>
	protected override void OnTriggerEnter(Collider collider)
	{
		AddCharaFromCollider(collider);
	}

	protected void OnTriggerStay( Collider collider )
	{
		AddCharaFromCollider(collider);
	}

	protected void OnTriggerExit( Collider collider )
	{
		RemoveCharaFromCollider(collider);
	}


	private void AddCharaFromCollider(Collider collider) {
		// 回転中でないなら何もしない
		if (objectState != StateID.Rotating) {
			return;
		}

		GameObject obj = collider.gameObject;
		int layer = obj.layer;

		// An accepted character must be alive, controlled and not already listed. A non-user
		// character on the Player layer is rejected, as is a player who is appearing or returning.
		if (layer == LayerMask.NameToLayer("Player") || layer == LayerMask.NameToLayer("Monster") || layer == LayerMask.NameToLayer("Friend")) {
			Character chara = obj.GetComponent<Character>();
			if (chara == null) {
				return;
			}
			if (chara.IsDead()) {
				return;
			}

			if (charas.Contains(chara)) {
				return;
			}

			if (chara.controller == null) {
				return;
			}
			if (!chara.controller.IsUser() && layer == LayerMask.NameToLayer("Player")) {
				return;
			}

			Player player = chara as Player;
			if (player != null) {
				if (player.IsAppearing || player.IsReturning) {
					return;
				}
			}



			charas.Add(chara);
		}

	}

	/// <summary>
	/// Removal works in any state, so characters leaving after the tween still clear the deferral
	/// in UpdateRotate.
	/// </summary>
	private void RemoveCharaFromCollider(Collider collider) {
		GameObject obj = collider.gameObject;
		int layer = obj.layer;

		if (layer == LayerMask.NameToLayer("Player") || layer == LayerMask.NameToLayer("Monster") || layer == LayerMask.NameToLayer("Friend")) {
			Character chara = obj.GetComponent<Character>();
			if (chara == null) {
				return;
			}
			if (!charas.Contains(chara)) {
				return;
			}
			charas.Remove(chara);
		}
	}

	protected override void Update()
	{
		base.Update();

		// ingamamnegaaretetara抜ける
		if( !Singleton<InGameManager>.IsValid() )
		{
			return;
		}

		// Idle has no case here, so Time and EventTouch objects, which finish in Idle, rotate only
		// once.
		switch( objectState )
		{
			case StateID.Wait:
				Judge();
				break;

			case StateID.Rotating : 
				UpdateRotate();
				break;


			case StateID.End :
				Judge();
				break;
		}
	}

	/// <summary>
	/// 変数パラメータを元に対象のスイッチオブジェクト一覧を取得する
	/// </summary>
	/// <value>The switches.</value>
	private List<SwitchBase> Switches
	{
		get
		{
			// キャッシュ利用
			if( switches != null )
			{
				return switches;
			}

			// 変数パラメータを元に対象のスイッチオブジェクト一覧を取得する
			switches = Singleton<StageManager>.I.GetSwitchs(actionVal1);

			return switches;
		}
	}

	/// <summary>
	/// 変数パラメータを元に対象のイベントオブジェクト一覧を取得する
	/// </summary>
	/// <value>The switches.</value>
	private List<StageEvent> Events
	{
		get
		{
			// キャッシュ利用
			if (events != null)
			{
				return events;
			}

			// 指定イベントを取得
			int event_id = actionVal1;
			events = new List<StageEvent>(50);
			List<StageObject> objList = Singleton<StageManager>.I.stageObjects;
			for (int i = 0; i < objList.Count; i++)
			{
				StageEvent s_event = objList[i] as StageEvent;
				if (s_event == null)
				{
					continue;
				}
				if (s_event.EventID != event_id)
				{
					continue;
				}

				events.Add(s_event);
			}

			// 指定イベントが0件だった場合はリセット
			if (events.Count <= 0)
			{
				// An empty result is stored as null, so the stage is scanned again on the next
				// access instead of caching no events.
				events = null;
			}

			return events;
		}
	}

	/// <summary>
	/// Polled in Wait and End; does nothing unless the stage state's id equals InGameStateID.
	/// </summary>
	private void Judge()
	{
		// ingamamnegaaretetara抜ける
		if( !Singleton<InGameManager>.IsValid() )
		{
			return;
		}

		// ingameが終わったら動かない
		if( Singleton<StageManager>.I.StateContext.CurrentState.GetID() != InGameStateID )
		{
			return;
		}

		// スイッチかタイムで動かしていいなら動かす
		switch ((ActionType)actionType)
		{
			case ActionType.Switch :
				SwitchRotateJudge();
				break;

			case ActionType.SwitchReturnable :
				// A returnable object that is already rotated waits for the switch condition to
				// fail and then turns back; otherwise it waits for the condition to hold.
				if (RotatingObjectData.isRotate)
				{
					SwitchReturnRotateJudge();
				}
				else
				{
					SwitchRotateJudge();
				}
				break;

			case ActionType.Time:
			case ActionType.TimeLoop:
				// For example, with actionVal1 of 5, rotation begins on the first frame the
				// accumulated time passes 5 seconds. TimeLoop returns to Wait after each rotation
				// and RotateStart resets time, so it repeats about every 5 seconds plus the tween
				// time.
				time += Singleton<TimeManager>.I.DeltaTime3D;
				// タイム回転
				if (time > actionVal1)
				{
					RotateStart(rotateAngle);
				}
				break;

			case ActionType.EventTouch:
				// 対象イベントが存在している場合
				if (Events != null)
				{
					// ひとつ以上のイベントに接触していれば回転
					bool isTouch = false;
					for (int i = 0; i < Events.Count; i++)
					{
						if (Events[i].IsTouchTrigger == true)
						{
							isTouch = true;
							break;
						}
					}
					// 必要数を満たしていれば回転する回転
					if (isTouch)
					{
						RotateStart(rotateAngle);
					}
				}
				break;

		}
	}

	/// <summary>
	/// 有効なスイッチ数を取得する
	/// </summary>
	/// <returns>有効なスイッチ数</returns>
	private int GetValidSwitchNum() {
		if (Switches == null) {
			return 0;
		}
		int validNum = 0;
		for (int i = 0; i < Switches.Count; i++) {
			if (Switches[i].IsValid) {
				validNum++;
			}
		}
		return validNum;
	}
	
	/// <summary>
	/// スイッチの条件判定
	/// </summary>
	private void SwitchRotateJudge() {
		// 規定数がセットされていない場合は接触しているスイッチ数を規定数として設定
		int requiredSwitchNum = actionVal2 == -1 ? Switches.Count : actionVal2;

		// 必要数を満たしている場合回転開始
		if (GetValidSwitchNum() == requiredSwitchNum) {
			// The count must match exactly: with actionVal2 of 2 and three valid switches, nothing
			// rotates. RotateStart is ignored outside Wait, so from End the object first needs
			// ChangeWait, which runs once the condition stops holding.
			RotateStart(rotateAngle);
			// 砂時計床なら、スイッチのonoffを無効にする
			if (actionType == (int)ActionType.SwitchReturnable) {
				ChangeHourGlassSwitchEnable(false);
			}
		}
		else {
			// 待機状態に戻す
			ChangeWait();
		}
	}

	/// <summary>
	/// スイッチの条件判定が満たしていない場合回転するタイプの回転床
	/// </summary>
	private void SwitchReturnRotateJudge() {
		// 規定数がセットされていない場合は接触しているスイッチ数を規定数として設定
		int requiredSwitchNum = actionVal2 == -1 ? Switches.Count : actionVal2;

		// 必要数を満たしていない場合回転開始
		if (GetValidSwitchNum() != requiredSwitchNum) {
			// Turns back by the negative angle and clears isRotate, which also reverses the push
			// direction in PushCharacter.
			RotateStart(-rotateAngle, false);
			// 砂時計床なら、スイッチのonoffを無効にする
			if (actionType == (int)ActionType.SwitchReturnable) {
				ChangeHourGlassSwitchEnable(false);
			}
		} else {
			// 待機状態に戻す
			ChangeWait();
		}
	}

	/// <summary>
	/// 指定したスイッチのEnableをセットする
	/// </summary>
	/// <param name="enable">セットする値</param>
	private void ChangeHourGlassSwitchEnable( bool enable )
	{
		if( Switches == null ){
			return;
		}

		for( int i = 0; i < Switches.Count; i++ )
		{
			// Only HourglassSwitch members are affected; other switch types are left as they are.
			HourglassSwitch hsg = Switches[i] as HourglassSwitch;
			if( hsg != null )
			{
				hsg.enableChangeValid = enable;
			}
		}
	}


	/// <summary>
	/// Ignored unless in Wait. The target yaw is the current yaw plus angle, wrapped once at 360:
	/// 300 plus 90 gives 30, while a result below zero is kept as it is.
	/// </summary>
	private void RotateStart(float angle, bool isRotate = true)
	{
		if (objectState == StateID.Wait)
		{
			objectState = StateID.Rotating;

			//目標の角度を算出
			Vector3 trans = transform.eulerAngles;
			trans.y += angle;
			if( trans.y >= 360f )
			{
				trans.y -= 360f;
			}
			// Stored in the shared data so FinishRotate, and a later SetupQuestData, can snap to
			// the exact target.
			CurrentRotation = trans;
			time = 0;

			RotatingObjectData.isRotate = isRotate;

			isRotateEnd = false;

			// セリフがある場合はセリフを表示
			if (string.IsNullOrEmpty(msg) == false)
			{
				Singleton<UIManager>.I.CommonUI.OpenLineDialog(msg);
			}

			if (shouldRotateImmediately)
			{
				RotateEnd();
			}
			else
			{
				// iTween calls RotateEnd by name on this gameObject when the tween completes, so
				// renaming that method stops completion.
				iTween.RotateAdd(gameObject, iTween.Hash(
							   "y", angle,
							   "time", rotateTime,
							   "oncomplete", "RotateEnd",
							   "oncompletetarget", gameObject));
			}
		}
	}

	/// <summary>
	/// Marks the tween as done. If characters are still aboard, non-trigger colliders are turned
	/// off so only the triggers remain, and UpdateRotate waits for the riders to leave.
	/// </summary>
	private void RotateEnd() {
		isRotateEnd = true;

		// 上にキャラがいたら終了し、離れた後に回転終了処理を行う
		if (charas.Count > 0) {
			Collider[] cols = GetComponentsInChildren<Collider>();
			foreach (Collider col in cols) {
				if (col.isTrigger) {
					continue;
				}
				col.enabled = false;
			}
		
		}
	}

	/// <summary>
	/// Runs each frame during Rotating: it pushes riders, then finishes once the tween is done and
	/// charas is empty. FinishRotate sets the exact stored rotation, so the tween's final pose is
	/// replaced by the target.
	/// </summary>
	private void UpdateRotate() {
		PushCharacter();
		if (isRotateEnd && charas.Count == 0) {
			FinishRotate();
			// 回転が終わったので、パス計算用のグリッドを更新する
			DoUpdateDynamicGridObstacle();

			Collider[] cols = GetComponentsInChildren<Collider>();
			foreach (Collider col in cols) {
				if (col.isTrigger) {
					continue;
				}
				col.enabled = true;
			}
		}
	}

	/// <summary>
	/// 待機状態に状態変更する
	/// </summary>
	private void ChangeWait()
	{
		// Only End returns to Wait; calls in any other state are ignored.
		if( objectState == StateID.End )
		{
			objectState = StateID.Wait;

			time = 0f;

			// 砂時計床の場合のみ、スイッチを操作可能にする
			if (actionType == (int)ActionType.SwitchReturnable) {
				ChangeHourGlassSwitchEnable(true);
			}
		}
	}

	protected void FinishRotate()
	{
		//回転後の角度をセットし、回転終了
		transform.eulerAngles = CurrentRotation;

		// Switch types go to End so they can re-arm, TimeLoop goes straight back to Wait, and
		// every other type, including Time and EventTouch, stops in Idle.
		switch ((ActionType)actionType) {
			case ActionType.Switch:
			case ActionType.SwitchReturnable:
				objectState = StateID.End;
				break;
			case ActionType.TimeLoop:
				objectState = StateID.Wait;
				break;
			default:
				objectState = StateID.Idle;
				break;
		}
	}

	protected void SetupDynamicGridObstacle()
	{
		Collider[] cols = GetComponentsInChildren<Collider>();
		foreach (Collider col in cols) {
			if (col.isTrigger) { 
				continue;
			}
			DynamicGridObstacle dgo = col.gameObject.GetComponent<DynamicGridObstacle>();
			if (dgo == null) {
				col.gameObject.AddComponent<DynamicGridObstacle>();
			}
		}
	}

	protected void DoUpdateDynamicGridObstacle()
	{
		// Skipped entirely while A* is not usable; otherwise every collected obstacle updates its
		// graph before a full rescan.
		if (!Singleton<PathFindingManager>.I.IsAstarValid) {
			return;
		}
		dgos.ForEach(delegate (DynamicGridObstacle dgo){
			dgo.DoUpdateGraphs();
		});
		// パス計算をし直す
		Singleton<PathFindingManager>.I.Scan();
	}

	private void PushCharacter() {
		if (objectState != StateID.Rotating) {
			return;
		}

		for (int i = 0; i < charas.Count; i++) {
			Character chara = charas[i];
			if (chara == null) {
				continue;
			}
			// Removing at i and stepping back keeps the next entry from being skipped; null
			// entries are left in the list.
			if (!chara.gameObject.activeInHierarchy || chara.IsDead()) {
				charas.RemoveAt(i);
				i--;
				continue;
			}

			Vector3 velocity = chara.MoveDirection * chara.MoveSpeed;


			//回転用のベクトル
			float distFromCenter;
			Vector3 vectorFromCenter;
			{
				//距離.足元からの距離に固定する
				Vector3 pos = chara.GetCenterPosition();
				pos.y = 0;
				distFromCenter = (pos - transform.position).sqrMagnitude;

				//方向を計算
				Vector3 tmp = pos - transform.position;
				tmp.y = 0;
				// The cross product of up with the center offset gives a tangent around the
				// center. The sign of rotateAngle and the isRotate flag, which is false on the way
				// back, each flip it, so the push follows the direction of the turn.
				vectorFromCenter = Vector3.Cross(RotatingObjectData.isRotate ? Vector3.up : Vector3.down, tmp) * Mathf.Sign(rotateAngle);
				vectorFromCenter.Normalize();
			}

			// Magnitude grows with squared distance: a rider 2 units out gets 4 added, and one 3
			// units out gets 9.
			velocity += distFromCenter * vectorFromCenter;

			chara.PushVelocity = velocity;
		}
	}
}
