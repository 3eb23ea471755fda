/*
 * Removes one set of placement objects and reveals another once a trigger condition holds.
 * SetupQuestData parses a '|'-separated list of bare keys and key:value options from the generate
 * data. On the first Update the listed placement ids are mapped to stage object ids, appear
 * targets are hidden unless dfon is set, and the enemy group to watch is gathered. Later Updates
 * combine a switch, a timer and an enemy-group check, and a non-enemy player touching the trigger
 * also fires it. DestroyApper plays the sound, removes or hides the destroy targets and shows the
 * appear targets with their effects. Unless active control is on, it then destroys this
 * controller.
 */
using UnityEngine;
using System.Collections.Generic;

public class DestroyAppearController : PlacementObject {

	private int trgPlcObjId = -1;
	private int trgStgObjId = -1;
	private bool hasInvocationTimer = false;
	private float invocation_timer = 10f;
	private int dstEffectId = -1;
	private List<int> dstPlcObjIds = new List<int>();
	private List<int> dstStgObjIds = new List<int>();
	private int aprEffectId = -1;
	private List<int> aprPlcObjIds = new List<int>();
	private List<int> aprStgObjIds = new List<int>();
	private bool isDestroy = false;
	private bool isStartActive = false;
	private bool isActiveControll = false;
	private bool isResetTransformCarryObj = false;
	private int enemyGroupId = -1;
	private List<InGameManager.Enemy> checkEnemyList = null;
	private string se_name;
	private bool eventEnableLast = false;
	private bool isFirstUpdate = true;

	/// <summary>
	/// Returns the distinct positive effect ids named by d_ef and a_ef entries; for
	/// 'd_ef:12|a_ef:12|se:x' it returns just [12].
	/// </summary>
	public static List<int> GetPreLoadEffectIds(InGameManager.PlacementObject placementObject)
	{
		List<int> rt = new List<int>();
		if (placementObject != null && placementObject.generateData != null && !string.IsNullOrEmpty(placementObject.generateData.variable))
		{
			/* d_ef:エフェクトid
			   a_ef:エフェクトid */
			string val = placementObject.generateData.variable;
			string[] caches = val.Split('|');
			foreach (string cache in caches)
			{
				string[] data = cache.Split (':');
				// Only two-part key:value entries count here; other entries and non-numeric values
				// are skipped.
				if (data.Length == 2)
				{
					int i = 0;
					if (int.TryParse (data [1], out i))
					{
						switch (data[0])
						{
						case "d_ef":	// エフェクトID
							if (0 < i && !rt.Contains (i)) { rt.Add(i); }
							break;
						case "a_ef":	// エフェクトID
							if (0 < i && !rt.Contains (i)) { rt.Add(i); }
							break;
						default:
							break;
						}
					}
				}
			}
		}
		return rt;
	}
	public override void SetupQuestData(InGameManager.PlacementObject data)
	{
		base.SetupQuestData(data);
		setParam ();
	}

	/// <summary>
	/// Later entries overwrite earlier single-value settings, while d_trg and a_trg lists
	/// accumulate across entries.
	/// </summary>
	private void setParam()
	{
		var generatedData = this.baseData as InGameManager.PlacementObject;
		if(generatedData == null)return;
		if(generatedData.generateData == null)return;
		string val = generatedData.generateData.variable;
		if ( string.IsNullOrEmpty(val) ) { return; }

		/* d_trg:d_plcObjId..
		   a_trg:a_plcObjId..
		   d_ef:エフェクトid
		   a_ef:エフェクトid
		   enGp:グループid
		   se:サウンドファイルパス/名
		   tmInvc:ミリ秒で遅延時間
		   destroy:情報
		   active:情報
		   dfon:情報 エリア外からgoした場合など、存在しないオブジェクトのイベント発行で、startActiveを使う想定外の動作をした場合用*/
		string[] caches = val.Split('|');
		foreach( string cache in caches )
		{
			if ( string.IsNullOrEmpty(cache) ) { continue; }
			string[] data = cache.Split (':');
			if (data.Length == 1)
			{
				// 引数なし
				switch (data[0])
				{
				case "destroy":	// 非アクティブ時に破壊
					this.isDestroy = true;
					break;
				case "active":	// アクティブ状態の制御オン
					this.isActiveControll = true;
					break;
				case "dfon":	// アクティブ状態でスタート
					this.isStartActive = true;
					break;
				case "rstTrsfCrry":	// 運搬オブジェクトのトランスフォームをリセット
					this.isResetTransformCarryObj = true;
					break;
				}
			}
			else if (data.Length == 2)
			{
				int i = 0;
				// 引数1つ
				switch (data[0])
				{
				case "trg":	// トリガーステージオブジェクトのid
					if (int.TryParse (data [1], out i)) { this.trgPlcObjId = i; }
					break;
				case "se":	// SE名
					this.se_name = data [1];
					break;
				case "tmInvc":	// 時間での発動
					if (int.TryParse (data [1], out i))
					{
						this.hasInvocationTimer = true;
						// tmInvc is given in milliseconds: tmInvc:1500 becomes 1.5 seconds;
						// without it the timer is never consulted.
						this.invocation_timer = (float)i * 0.001f;
					}
					break;
				case "d_ef":	// エフェクトID
					if (int.TryParse (data [1], out i)) { this.dstEffectId = i; }
					break;
				case "a_ef":	// エフェクトID
					if (int.TryParse (data [1], out i)) { this.aprEffectId = i; }
					break;
				case "enGp":	// 敵グループid
					if (int.TryParse (data [1], out i)) { this.enemyGroupId = i; }
					break;
				default:
					break;
				}
			}
			// This is not an else branch, so a two-part entry reaches both switches. Only d_trg
			// and a_trg match here, each taking every numeric field after the key: 'd_trg:3:7'
			// adds 3 and 7.
			if (data.Length >= 2)
			{
				// 引数複数
				int i = 0;
				switch (data[0])
				{
				case "d_trg":	// アクションステージオブジェクトのid
					for (int j = 1; j < data.Length; j++)
					{
						if (int.TryParse (data [j], out i)) { this.dstPlcObjIds.Add(i); }
					}
					break;
				case "a_trg":	// アクションステージオブジェクトのid
					for (int j = 1; j < data.Length; j++)
					{
						if (int.TryParse (data [j], out i)) { this.aprPlcObjIds.Add(i); }
					}
					break;
				default:
					break;
				}
			}
		}
	}

	protected override void Start () {
		base.Start ();
	}

	// Update is called once per frame
	protected override void Update () {

		base.Update ();
		// Placement ids are resolved into stage object ids on the first Update, and the trigger is
		// first evaluated on the frame after.
		if (this.isFirstUpdate)
		{
			this.isFirstUpdate = false;
			foreach (StageObject so in Singleton<StageManager>.I.stageObjects)
			{
				PlacementObject po = so as PlacementObject;
				if (po == null) { continue; }

				// trgPlcObjId must be positive to match, so the default -1 never resolves.
				if (0 < this.trgPlcObjId && this.trgPlcObjId == po.objectId)
				{
					this.trgStgObjId = Singleton<StageManager>.I.GetStageObjectId (so);
				}
				if (this.dstPlcObjIds.Contains(po.objectId) == true)
				{
					this.dstStgObjIds.Add (Singleton<StageManager>.I.GetStageObjectId (so));
				}

				if (this.aprPlcObjIds.Contains(po.objectId))
				{
					this.aprStgObjIds.Add (Singleton<StageManager>.I.GetStageObjectId (so));
					if (this.isStartActive) { }
					else { (so as Component).gameObject.SetActive (false); }
				}
			}
			if (null == this.checkEnemyList && this.enemyGroupId > 0)
			{
				List<InGameManager.Enemy> L = Singleton<InGameManager>.I.GetEnemyDatasFromGroup(Singleton<StageManager>.I.CurrentStage.data.stageId, this.enemyGroupId);
				// Enemies whose appear value is 6 are left out of the defeat check.
				this.checkEnemyList = L.FindAll(o => 6 != o.data.appear);
			}
		}
		else
		{
			bool flag = false;
			if (this.IsValidStageState())
			{
				// A resolved trigger passes once its SwitchBase reports IsValid, or if the object
				// is gone. If trg was given but never resolved, it passes at once.
				if (0 <= this.trgStgObjId)
				{
					StageObject so = Singleton<StageManager>.I.GetStageObject (this.trgStgObjId);
					if (null != so)
					{
						SwitchBase sw = so as SwitchBase;
						if (null != sw && sw.IsValid) { flag = true; }	// 通過済み
					}
					else { flag = true; }	// 指定したオブジェクトがない場合は
				}
				else if (0 < this.trgPlcObjId)
				{	// 直接指定
					flag = true;
				}
				if (this.hasInvocationTimer)
				{
					// The timer counts down with DeltaTime3D; once it is at or below zero it sets
					// the flag on every later frame.
					this.invocation_timer -= Singleton<TimeManager>.I.DeltaTime3D;
					if (this.invocation_timer <= 0f)
					{	// ゼロになったら発行 最少経過時間
						flag = true;
					}
				}
				// The enemy check can override the others: while any listed enemy is not yet
				// marked dead, the flag is false even if the switch or timer passed.
				if (0 < this.enemyGroupId && this.checkEnemyList != null && 0 < this.checkEnemyList.Count)
				{
					flag = true;
					for (int i = 0; i < this.checkEnemyList.Count; i++)
					{
						InGameManager.Enemy enemy_data = this.checkEnemyList[i];
						if (enemy_data != null && !enemy_data.isOnceDead )
						{	// 未撃破の敵がいる場合は未通過
							flag = false;
							break;
						}
					}
				}
			}
			// With active control, DestroyApper runs only on the frame the flag turns from false
			// to true; otherwise it runs whenever the flag holds.
			bool f = false;
			if (flag == true)
			{
				if ( this.isActiveControll )
				{
					if (flag != this.eventEnableLast)
					{
						f = true;
					}
				}
				else
				{	// 動作し終わったら削除
					f = true;
				}
			}
			if (f)
			{
				this.DestroyApper ();
			}
			this.eventEnableLast = flag;
		}
	}

	protected override void OnTriggerEnter(Collider collider)
	{
		// A non-enemy Player entering the trigger fires it at once, without the switch, timer or
		// enemy checks.
		if (!IsPlayerCollider(collider))
		{
			return;
		}

		this.DestroyApper();
	}

	protected void OnTriggerStay(Collider collider)
	{
		// Without active control, a player who stays inside keeps firing it until a call gets past
		// the stage-state check; with active control, only entering counts.
		if (this.isActiveControll || !IsPlayerCollider(collider))
		{
			return;
		}

		this.DestroyApper();
	}

	private bool IsPlayerCollider(Collider collider)
	{
		var player = collider.gameObject.GetComponent<Player>();
		if (player == null)
		{
			return false;
		}
		return !player.IsEnemy();
	}

	protected void DestroyApper()
	{
		// Calls made during first setting, setting, stage-in or stage-change are dropped, not
		// queued.
		if (!this.IsValidStageState())
		{
			return ;
		}
		if ( !string.IsNullOrEmpty(this.se_name) )
		{
			Singleton<SoundManager>.I.PlaySE( this.se_name, false, 0f );
		}
		for (int i = 0; i < this.dstStgObjIds.Count; i++)
		{
			StageObject so = Singleton<StageManager>.I.GetStageObject (this.dstStgObjIds [i]);
			if (null != so)
			{
				PlacementObject po = so as PlacementObject;
				if (null != po)
				{
					if (0 < this.dstEffectId)
					{
						Singleton<EffectManager>.I.Create (this.dstEffectId, po.transform);
					}
					// With active control, destroy targets are only hidden: carryable ones through
					// Disappear, with an optional transform reset. Otherwise the destroy flag
					// chooses between removal by StageManager and Death.
					if (this.isActiveControll)
					{
						CarryableObjectBase cob = po as CarryableObjectBase;
						if (cob != null)
						{
							cob.Disappear (this.isResetTransformCarryObj);
						}
						else
						{
							po.gameObject.SetActive (false);
						}
					}
					else if (this.isDestroy )
					{
						po.Hp = 0;
						Singleton<StageManager>.I.DestroyObject(po);
					}
					else
					{
						po.Hp = 0;
						po.Death ();
					}
				}
			}
		}
		for (int i = 0; i < this.aprStgObjIds.Count; i++)
		{
			StageObject so = Singleton<StageManager>.I.GetStageObject (this.aprStgObjIds [i]);
			if (null != so)
			{
				PlacementObject po = so as PlacementObject;
				if (null != po)
				{
					// Only under active control are carryable appear targets returned to their
					// reset position before being shown.
					if (this.isActiveControll)
					{
						CarryableObjectBase cob = po as CarryableObjectBase;
						if (cob != null)
						{
							cob.ResetPosRotScale();
						}
					}
					po.gameObject.SetActive (true);
					if (0 < this.aprEffectId)
					{
						Singleton<EffectManager>.I.Create (this.aprEffectId, po.transform);
					}
					po.gameObject.SetActive (true);// 途中からでもいけるように
				}
			}
		}
		// Without active control the controller zeroes its own Hp and removes itself, so it fires
		// at most once.
		if (!this.isActiveControll)
		{
			// active制御をしていたらいきていると思うので防止
			this.Hp = 0;
			Singleton<StageManager>.I.DestroyObject(this);
		}
	}

	private bool IsValidStageState()
	{
		if (!Singleton<StageManager>.IsValid())
		{
			return false;
		}

		// Any stage state other than the four setup and transition states below allows firing.
		var stateId = Singleton<StageManager>.I.GetStageStateId();
		switch (stateId)
		{
		case StageManager.StateID.FirstSetting:
		case StageManager.StateID.Setting:
		case StageManager.StateID.StageIn:
		case StageManager.StateID.StageChange:
			return false;
		}

		return true;
	}
}
