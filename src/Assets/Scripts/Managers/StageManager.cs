/*
 * Partial StageManager code that answers queries over the stage's placed objects and keeps the id
 * map that links network ids to those objects. Positive ids are handed out counting up from
 * maxStageObjextsId, standalone ids counting down from maxStandaloneStageObjectId, and
 * ForceFixStageObjectIds can trim or pad the map to a given maximum. The query methods all scan
 * stageObjects and filter by type and flags; the icon setup methods feed their results to
 * SetupIcon. It also unloads quest resources over several frames, wraps BGM stop requests and
 * collects every asset path a generated quest may load.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;


//! ステージの管理用クラス
public partial class StageManager : Singleton<StageManager>
{
	/*!
	 *	\brief 指定された座標から、破壊可能なPlacementObjectのみを確認して、最も近くにあるそれを返す
	 * PlacementObjectは、レイヤーがBreakableStageObjectであるものにのみ適応される
	 * これは、not kinematicの場合、Raycastの当たり判定が確認されなくなる為である
	 * したがって、Maskによる当たり判定の抑制を行った
	 * つまり、キネマティックで回転するオブジェクトが加わった場合、この条件の対象から外すべきである
	 * @param pos 座標値
	 * @out nearest_sqr_distance PlacementObjectから計測された目標地点への距離（距離平方で算出されているから送信!）
	 */
	public PlacementObject GetNearestBreakablePlacementObject(Vector3 pos, out float nearest_sqr_distance)
	{
		// Starting at infinity means any object found wins the first comparison; if none
		// qualifies, the method returns null and the out value stays at infinity.
		nearest_sqr_distance = float.PositiveInfinity;
		PlacementObject ret = null;

		// The layer check runs before the type cast, so only objects on this layer are measured at
		// all.
		int layerBreakableStageObject = LayerMask.NameToLayer("BreakableStageObject");
		foreach (StageObject stageObject in stageObjects)
		{
			if (stageObject.gameObject.layer != layerBreakableStageObject)
				continue;

			PlacementObject placementObject = stageObject as PlacementObject;
			if (placementObject == null)
				continue;
			// Squared distance avoids a square root, and the ordering is the same. With ties the
			// earlier object in stageObjects is kept, because the test is strictly less than.
			float dist = (pos - placementObject.myTransform.position).sqrMagnitude;
			if (dist < nearest_sqr_distance)
			{
				nearest_sqr_distance = dist;
				ret = placementObject;
			}
		}
		return ret;
	}
	
	/*!
	 *	\brief ステージに配置されたオブジェクトに新しくIDを発行して、割り当てられたIDを返す
	 * @param obj ステージに配置されたオブジェクト
	 */
	int AddStageObjectToIdMap(StageObject obj)
	{
		// During a stage change in coop, no id is issued and the caller receives -1 instead of an
		// id.
		if (Singleton<CoopManager>.I.IsCoop && Singleton<StageManager>.I.GetStageStateId() == StageManager.StateID.StageChange)
		{// マッチング中にオブジェクトのIDが加算されるとバグるので、バグ中の追加は無効とする
			return -1;
		}
		else if (!this.IdMapForStageObjects.ContainsValue(obj))
		{// 無ければ、新規に発行したIDを割り当てる
			// Pre-increment means the new id is one past the current maximum: with
			// maxStageObjextsId at 5 the object gets 6 and the maximum becomes 6.
			this.maxStageObjextsId++;
			this.IdMapForStageObjects.Add(this.maxStageObjextsId, obj);
		}


		// For an object that was already mapped this returns its existing id, so repeated calls do
		// not issue new ids. The lookup is a linear scan of the map.
		return this.GetStageObjectId(obj);
	}
	
	/*!
	 *	\brief 破壊出来ないオブジェクトに新しくIDを発行して、割り当てられたIDを返す
	 * @param obj 破壊出来ないオブジェクト
	 */
	int AddStandaloneStageObjectToIdMap(StageObject obj)
	{
		if (Singleton<CoopManager>.I.IsCoop && Singleton<StageManager>.I.GetStageStateId() == StageManager.StateID.StageChange)
		{// マッチング中にオブジェクトのIDが加算されるとバグるので、バグ中の追加は無効とする
			return -1;
		}
		else if (!this.IdMapForStageObjects.ContainsValue(obj))
		{// 無ければ、新規に発行したIDを割り当てる
			// Standalone ids count downward, so they stay apart from the ids issued above as long
			// as maxStandaloneStageObjectId stays below them.
			this.maxStandaloneStageObjectId--;
			this.IdMapForStageObjects.Add(this.maxStandaloneStageObjectId, obj);
		}
		
		return this.GetStageObjectId(obj);
	}
	
	/*!
	 *	\brief ステージに配置されたオブジェクトにIDを割り当てる
	 * @param obj ステージに配置されたオブジェクト
	 * @param id 割り当てる予定のID
	 */
	void SetStageObjectToIdMap(StageObject obj, int id)
	{
		// Negative ids and ids already in use are ignored without any signal, so an existing
		// mapping is never overwritten.
		if (!this.IdMapForStageObjects.ContainsKey(id) && id >= 0)
		{// 指定されたidがなければ、割り当てる
			// The maximum is raised to the received id so later AddStageObjectToIdMap calls cannot
			// reuse it: with maximum 5 and id 9, the maximum becomes 9 and the next issued id is
			// 10.
			this.maxStageObjextsId = (id <= this.maxStageObjextsId) ? this.maxStageObjextsId : id;
			this.IdMapForStageObjects.Add(id, obj);
		}
	}
	
	/*!
	 *	\brief ステージに配置されたオブジェクトをidで検索して、一致したものを返す
	 * @param objectId ステージに配置されたオブジェクトに割り当てられている id
	 */
	public StageObject GetStageObject(int ObjectId)
	{
		StageObject stageObject;
		// Also returns null for ids that ForceFixStageObjectIds filled with null placeholders.
		if (this.IdMapForStageObjects.TryGetValue(ObjectId, out stageObject))
			return stageObject;

		return null; 
	}
	
	/*!
	 *	\brief ステージに配置されたオブジェクトを検索して、一致したものに割り当てられている idを返す
	 * @param obj ステージに配置されたオブジェクト
	 */
	public int GetStageObjectId(StageObject obj)
	{
		// Scans every entry and returns the key of the first value equal to obj; an unmapped
		// object gives -1.
		foreach (var pair in this.IdMapForStageObjects)
		{
			if (pair.Value == obj)
			{
				return pair.Key;
			}
		}
		
		//nothing.
		return -1;
	}
	
	/*!
	 *	\brief 防衛目標になるオブジェクトのうち、生存しているもののリストを返す。
	 * 配置されているオブジェクトの中で、PlacementObject かつ IsTarget と IsDefenceTarget が true ならば、それは防衛目標になるオブジェクトである。
	 */
	public List<StageObject> GetAliveDefenceTargetObject()
	{
		List<StageObject> retStageObjects = new List<StageObject>();

		for (int i_so = 0; i_so < this.stageObjects.Count; i_so++)
		{
			// Non-PlacementObject entries are skipped by the cast; the remaining checks drop dead
			// objects, objects without InGameManager.PlacementObject base data and objects not
			// flagged as targets.
			PlacementObject po = this.stageObjects[i_so] as PlacementObject;

			if (po == null)
				continue;

			if (po.Hp <= 0)
				continue;

			if ((po.baseData as InGameManager.PlacementObject) == null)
				continue;

			if (po.IsTarget == false)
				continue;

			if (po.IsDefenceTarget == false)
				continue;

			retStageObjects.Add(po);
		}
		return retStageObjects;
	}
	
	/*!
	 *	\brief 破壊目標になるオブジェクトのうち、生存しているもののリストを返す。
	 * 配置されているオブジェクトの中で、PlacementObject かつ IsTarget と IsBreakTarget が true ならば、それは破壊目標になるオブジェクトである。
	 */
	public List<StageObject> GetAliveBreakTargetObject()
	{
		List<StageObject> retStageObjects = new List<StageObject>();
		
		// Same filters as the defence list, except that the final flag is IsBreakTarget.
		foreach (var so in this.stageObjects)
		{
			PlacementObject po = so as PlacementObject;
			if (po == null)
				continue;
			if (po.Hp <= 0)
				continue;

			if ((po.baseData as InGameManager.PlacementObject) == null)
				continue;

			if (po.IsTarget == false)
				continue;
			
			if (po.IsBreakTarget == false)
				continue;
			
			retStageObjects.Add(po);
		}
		return retStageObjects;
	}

	public List<FlagSwitch> GetInvalidFlagSwitchObject()
	{
		List<FlagSwitch> retStageObjects = new List<FlagSwitch>();
		
		foreach (var so in this.stageObjects)
		{
			FlagSwitch po = so as FlagSwitch;
			if (po == null)
				continue;
			
			// Only switches whose IsValid is false are collected.
			if (po.IsValid)
				continue;
			
			retStageObjects.Add(po);
		}
		return retStageObjects;
	}

	public List<FookShotTarget> GetFookShotTargetObject()
	{
		List<FookShotTarget> retStageObjects = new List<FookShotTarget>();
		
		foreach (var so in this.stageObjects)
		{
			FookShotTarget po = so as FookShotTarget;
			if (po == null)
				continue;
			
			retStageObjects.Add(po);
		}
		return retStageObjects;
	}

	public StageEvent GetStageEvent(int eventId)
	{
		StageEvent retObj = null;
		foreach (var so in this.stageObjects)
		{
			var statageEvent = so as StageEvent;
			if (statageEvent == null)
				continue;

			// Returns the first StageEvent with this id in stageObjects order, or null if none
			// matches.
			if (statageEvent.EventID == eventId)
			{
				retObj = statageEvent;
				break;
			}
		}

		return retObj;
	}

	/*!
	 *	\brief 防衛目標になるオブジェクトの生存数
	 * @return 防衛目標オブジェクトの生存数。
	 */
	public int GetAliveDefenceTargetObjectNum()
	{
		// Builds the full list only to count it.
		return this.GetAliveDefenceTargetObject().Count;
	}
	
	/*!
	 *	\brief 破壊目標になるオブジェクトの生存数
	 * @return 破壊目標オブジェクトの生存数。
	 */
	public int GetAliveBreakTargetObjectNum()
	{
		return this.GetAliveBreakTargetObject().Count;
	}
	
	/*!
	 *	\brief 対象圏のStageObjectの数を返す
	 * @return 指定チームにいる対象オブジェクトの数
	 */
	public int GetTeamTargetObjectNum(int teamId)
	{
		int ret = 0;
		foreach (var so in this.stageObjects)
		{
			PlacementObject po = so as PlacementObject;
			// Non-PlacementObject entries become null here, and IsTeamTargetObject rejects them.
			if (IsTeamTargetObject(po, teamId))
				ret++;
		}
		return ret;
	}

	public bool IsTeamTargetObject(PlacementObject po, int teamId)
	{
		if (po == null)
			return false;
		
		if (po.Hp <= 0)
			return false;

		if ((po.baseData as InGameManager.PlacementObject) == null)
			return false;

		if (po.IsTarget == false)
			return false;

		// Unlike the two target lists, neither the defence flag nor the break flag is checked
		// here; only the team has to match.
		if (po.TeamID != teamId) // IsHideForHumanは判定に含めない。このフラグから除外されていても防衛対象に含める必要がある
			return false;

		return true;
	}
	
	/*!
	 *	\brief 現在のステージの状態を返す
	 * @return 現在のステージの状態：StageManager.StateID
	 */
	public StageManager.StateID GetStageStateId()
	{
		// Reads the id from the state machine's current state and casts it to StateID.
		var state = this.StateContext.CurrentState as StateBase<StageManager>;
		StageManager.StateID currentStateID = (StageManager.StateID)(state.GetID());
		return currentStateID;
	}

	public bool IsUserControlable()
	{
		var state = StateContext.CurrentState as StageManagerStateBase;
		// False when the current state is not a StageManagerStateBase, so states of other types
		// block input.
		return state != null && state.IsInputEnable();
	}
	
	/*!
	 *	\brief コインクエストでのアイコン表示の一部：ボス
	 * ２．上部の残り人数（ボスやオブジェクト）
	 *   ボスの場合、ボス以外を倒しても数は減らないです。
	 *   オブジェクトは倒すと順次減っていくのですけど、人数表示なのでオブジェクト1つずつ減っていくのではなく、「撃破数3/3」と表示だったのを倒して「1/2」になった段階でまとめて減らします。
	 *   「人数表示」なので、画面左側にちいさく表示しているのは「撃破数」ではなく「残り（敵）人数」になります。
	 */
	public void SetupBossIcon()
	{
		List<Character> enemies = CharacterManager.I.GetEnemies(false);
		foreach(var enemy in enemies)
		{
			// Enemies without stage data are skipped before their boss flag is read.
			if (enemy.stageEnemyData == null)
				continue;

			if (enemy.stageEnemyData.data.IsStageAIBoss() == false)
				continue;

			enemy.SetupIcon(UI_Life.IconType.Boss);
		}
		// The counter is set up after the per-enemy boss icons.
		InGameManager.I.InGameUI.SetupBossCounter(UI_InGame.CounterType.Boss);		// 小さいアイコンのセットアップはプレイヤー位置依存
	}
	
	/*!
	 *	\brief オブジェクト防衛クエストでのアイコン表示の一部
	 * ２．上部の残り人数（ボスやオブジェクト）
	 *   ボスの場合、ボス以外を倒しても数は減らないです。
	 *   オブジェクトは倒すと順次減っていくのですけど、人数表示なのでオブジェクト1つずつ減っていくのではなく、「撃破数3/3」と表示だったのを倒して「1/2」になった段階でまとめて減らします。
	 *   「人数表示」なので、画面左側にちいさく表示しているのは「撃破数」ではなく「残り（敵）人数」になります。
	 */
	public void SetupDefenceCarryingObjectIcon(bool isShow)
	{
		var list = GetAliveDefenceTargetObject();
		foreach(var it in list)
		{
			// Passing false clears the icon by setting IconType.None, and only objects still alive
			// are touched.
			it.SetupIcon(isShow ? UI_Life.IconType.Transport : UI_Life.IconType.None);
		}
	}
	
	/*!
	 *	\brief オブジェクト防衛クエストでのアイコン表示の一部
	 * ２．上部の残り人数（ボスやオブジェクト）
	 *   ボスの場合、ボス以外を倒しても数は減らないです。
	 *   オブジェクトは倒すと順次減っていくのですけど、人数表示なのでオブジェクト1つずつ減っていくのではなく、「撃破数3/3」と表示だったのを倒して「1/2」になった段階でまとめて減らします。
	 *   「人数表示」なので、画面左側にちいさく表示しているのは「撃破数」ではなく「残り（敵）人数」になります。
	 */
	public void SetupDefenceObjectIcon(bool isShow)
	{
		var list = GetAliveDefenceTargetObject();
		foreach(var it in list)
		{
			it.SetupIcon(isShow ? UI_Life.IconType.DeffenceObject : UI_Life.IconType.None);
		}
	}

	/*!
	 *	\brief オブジェクト破壊クエストでのアイコン表示の一部
	 * ２．上部の残り人数（ボスやオブジェクト）
	 *   ボスの場合、ボス以外を倒しても数は減らないです。
	 *   オブジェクトは倒すと順次減っていくのですけど、人数表示なのでオブジェクト1つずつ減っていくのではなく、「撃破数3/3」と表示だったのを倒して「1/2」になった段階でまとめて減らします。
	 *   「人数表示」なので、画面左側にちいさく表示しているのは「撃破数」ではなく「残り（敵）人数」になります。
	 */
	public void SetupDestroyObjectIcon(bool isShow)
	{
		var list = GetAliveBreakTargetObject();
		foreach(var it in list)
		{
			it.SetupIcon(isShow ? UI_Life.IconType.DestroyObject : UI_Life.IconType.None);
		}
	}

	public void SetupFlagSwitchIcon(bool isShow)
	{
		var list = GetInvalidFlagSwitchObject();
		foreach (var it in list)
		{
			it.SetupIcon(isShow ? UI_Life.IconType.Flag : UI_Life.IconType.None);
		}

		// After the icons are set on the switches that are not yet valid, the shared counter is
		// switched to flag mode.
		InGameManager.I.InGameUI.SetupBossCounter(UI_InGame.CounterType.Flag);		// 小さいアイコンのセットアップはプレイヤー位置依存
	}

	public void ChangeEventListener(string listenerName, string eventArgs)
	{
		// The old listener's GameObject is destroyed before the new one is created, so at most one
		// listener is held in stageEventListener.
		if (stageEventListener != null)
		{
			GameObject.Destroy(stageEventListener.gameObject);
			stageEventListener = null;
		}

		stageEventListener = InstantiateEventListener(listenerName, eventArgs);
	}
	
	public void ForcedDestroyBullet(int shooterId, int bulletId, Coop_Model_PumpkinBomCrush packet)
	{
		StageObject stageObject = null;
		// An unknown shooter id makes the call do nothing.
		if (this.IdMapForStageObjects.TryGetValue(shooterId, out stageObject))
		{
			Vector3 hitPoint = new Vector3(packet.hitX, packet.hitY, packet.hitZ);
			
			for (int i = 0; i < stageObject.bullets.Count; i++)
			{
				GameObject bullet = stageObject.bullets[i];
				if (bullet == null)
					continue;
				
				BulletController controller = bullet.GetComponent<BulletController>();
				if (controller == null)
					continue;
				
				PumpkinBomb bomb = controller as PumpkinBomb;
				if (bomb == null)
					continue;

				if (bomb.Id == bulletId)
				{
					// A bomb whose Id matches but whose weapon bullet id differs from the packet
					// does not stop the loop; the search moves on to later bullets.
					if (bomb.weaponData.burretId != packet.bulletId)
						continue;
					
					// Only the first bomb matching both ids is destroyed, at the hit point taken
					// from the packet.
					bomb.ForceDestroy(hitPoint);
					break;
				}
			}
		}
	}

	//! ステージデータ整合性チェック
	public void ForceFixStageObjectIds(int maxStageObjectsId)
	{
		// Brings the local id map into line with an external maximum; when the two values are
		// equal nothing changes.
		if (maxStageObjectsId != this.maxStageObjextsId)
		{
			if (maxStageObjectsId < this.maxStageObjextsId)
			{
				// Keys are collected first and removed afterwards, because the dictionary cannot
				// be changed while it is being enumerated.
				List<int> removeIds = new List<int>();

				foreach (var tmp in this.idMapForStageObjects)
				{
					// Only keys above the new maximum are dropped; negative standalone keys are
					// always below it and stay.
					if (tmp.Key > maxStageObjectsId)
					{
						removeIds.Add(tmp.Key);
					}
				}

				foreach (int removeId in removeIds)
				{
					this.idMapForStageObjects.Remove(removeId);
				}
			}
			else if (maxStageObjectsId > this.maxStageObjextsId)
			{
				// Keys 0 up to maxStageObjectsId minus one that are not yet present get null
				// entries: with a local maximum of 3 and an input of 6, missing keys 0 to 5 are
				// filled and the next issued id is 7.
				for (int i = 0; i < maxStageObjectsId; ++i)
				{
					if (this.idMapForStageObjects.ContainsKey(i) == false)
					{
						this.idMapForStageObjects.Add(i, null);
					}
				}
			}

			this.maxStageObjextsId = maxStageObjectsId;
		}
	}

	public bool IsEndTalking()
	{
		// False when the current state is not the talking state.
		var state = this.StateContext.CurrentState as StageManagerStateTalking;
		if (state == null)
			return false;

		return state.IsEndTalking;
	}

	public bool IsPlaying()
	{
		var state = this.StateContext.CurrentState as StageManagerStatePlaying;
		return state != null;
	}

	//! クエストこ終了処理（ステージから戻ってくる時に必要なリソースのみを解放する）
	public void UnloadResourcesForPreResult(System.Action onComplete)
	{
		StartCoroutine(_UnloadResources(onComplete));
	}

	IEnumerator _UnloadResources(System.Action onComplete)
	{
		// A collection runs first, and the end of the frame is awaited before any manager releases
		// its resources.
		System.GC.Collect();
		yield return new WaitForEndOfFrame();

		ResourceManager.I.Unload(StageManager.I);
		// Each manager other than StageManager is unloaded only when IsValid reports that its
		// instance exists.
		if (InGameManager.IsValid())
		{
			ResourceManager.I.Unload(InGameManager.I);
		}
		if (CharacterManager.IsValid())
		{
			ResourceManager.I.Unload(CharacterManager.I);
		}

		if (SoundManager.IsValid())
		{
			SoundManager.I.ClearAudioCache();
			SoundManager.I.UnloadImmediate();
		}

		EffectManager.I.ClearEffectCache();
		// Runs after the effect cache is cleared; EffectManager and ProjectileWeaponManager are
		// used here without a validity check.
		ResourceManager.I.CheckRemoveAllAsset(false);
		EffectManager.I.CleanUpQuestEffects();

		ProjectileWeaponManager.I.Unload();

		// Three end-of-frame waits, a second collection and three more waits come before
		// onComplete, so the callback always runs at least four frames after the call.
		yield return new WaitForEndOfFrame();
		yield return new WaitForEndOfFrame();
		yield return new WaitForEndOfFrame();
		
		Util.GCCollect();
		
		yield return new WaitForEndOfFrame();
		yield return new WaitForEndOfFrame();
		yield return new WaitForEndOfFrame();
		

		Util.SafeInvoke(onComplete);
	}

	#region BGM Control Interfaces
	[System.Obsolete("ChangeBGM(\"None\")を推奨")]
	public void RequestToStopBGM()
	{
		m_BGMRequestCoordinator.RequestToStop();
	}

	//! BGMを止める要求が下げられる（多分使わないのでは…？）
	[System.Obsolete()]
	public void RequestToResumeBGM()
	{
		m_BGMRequestCoordinator.RequestToResume();
	}

	//! BGM停止要求を初期状態に戻す
	public void ResetBGMRequests()
	{
		m_BGMRequestCoordinator.Reset();
	}

	public void CheckBGMStopRequest()
	{
		// Stops the BGM immediately, with 0 as the argument, only while a stop request is active
		// and music is playing.
		if (m_BGMRequestCoordinator.IsActive() && SoundManager.IsValid() && SoundManager.I.IsPlayingBGM())
		{
			SoundManager.I.StopBGM(0);
		}
	}
	#endregion

	//! ステージ上のカンパリストーンを全て受け取る
	private List<EncampmentBattleStone> GetEncampmentBattleStoneList()
	{
		List<EncampmentBattleStone> retStageObjects = new List<EncampmentBattleStone>();

		foreach (var so in this.stageObjects)
		{
			EncampmentBattleStone ebs = so as EncampmentBattleStone;

			if (ebs == null)
				continue;

			retStageObjects.Add(ebs);
		}
		return retStageObjects;
	}

	//! 防衛のカンパリストーンの数を受け取る
	public int GetDefenceEncampmentBattleStoneNum()
	{
		List<EncampmentBattleStone> retStageObjects = GetEncampmentBattleStoneList();
		// Works on a fresh list from GetEncampmentBattleStoneList, so RemoveAll does not touch
		// stageObjects.
		retStageObjects.RemoveAll(v => v.IsDefence() == false);
		return retStageObjects.Count;
	}

	//! 攻撃用のカンパリストーンの数を受け取る
	public int GetTargetEncampmentBattleStoneNum()
	{
		List<EncampmentBattleStone> retStageObjects = GetEncampmentBattleStoneList();
		retStageObjects.RemoveAll(v => v.IsDefence() == true);
		return retStageObjects.Count;
	}

	private void OpenCutScene(UI_Talk.OpenCutSceneRequest request)
	{
		// The fog setting is captured when the first callback runs, not at call time, and the
		// second callback restores that captured value through the shared local.
		bool fogEnabled = false;
		Util.SimplePlayCutScene(request, this
		   , () =>
		   {
			   fogEnabled = RenderSettings.fog;
			   RenderSettings.fog = false;
		   }
		   , () =>
		   {
			   RenderSettings.fog = fogEnabled;
		   }
		   );
	}

	public static List<string> GetStageDataAssetsList(List<StageData> stageDatas)
	{
		List<string> referenceList = new List<string>();

		// Enemies, map chips and drops come from the current generated quest's stage data, not
		// from the stageDatas argument, which is used only for placed objects and doors further
		// below.
		var generatedQuest = GlobalDataManager.I.m_CurrentGeneratedQuest;
		for (int i = 0; i < generatedQuest.stageDatas.Count; i++)
		{
			var stageData = generatedQuest.stageDatas[i];
			var chips = LoadStageMap(stageData.mapId);
			// A stage whose map chips fail to load is skipped entirely, including its enemies and
			// drops.
			if (chips == null)
				continue;

			int weaponId;

			for (int j = 0; j < stageData.stageEnemyParams.Count; j++)
			{
				var stageEnemyParam = stageData.stageEnemyParams[j];
				int modelId = MonsterTable.Datas[stageEnemyParam.monsterId].modelId;
				if (stageEnemyParam.IsHuman)
				{
					string muscleModelPath = CardModel.Param.GetModelPath(modelId
												   , CardModel.Param.JobStyleScene.InGame);
					// Voice paths are added only the first time a model path is seen, so enemies
					// that share a model do not add them twice.
					if (!referenceList.Contains(muscleModelPath))
					{
						referenceList.Add(muscleModelPath);
						referenceList.AddRange(SoundManager.GetAssetVoicePaths(modelId));
					}

					weaponId = stageEnemyParam.weaponId;
					// Weapon id 0 falls back to the default weapon of the generated monster's
					// weapon class; when no generated monster matches, 0 is kept and used as the
					// id.
					if (weaponId == 0)
					{
						QuestGenerateModel.Monster generatedMonster = null;
						for (int k = 0; k < generatedQuest.monsters.Count; k++)
						{
							var monster = generatedQuest.monsters[k];
							if (monster.id == stageEnemyParam.monsterId)
							{
								generatedMonster = monster;
								break;
							}
						}

						if (generatedMonster != null)
						{
							weaponId = WeaponModel.GetDefaultWeapon((Refer.WeaponType)generatedMonster.weaponClass).wId;
						}
					}

					string paletteModelPath = WeaponModel.GetModelPath(weaponId, false);
					if (!referenceList.Contains(paletteModelPath))
					{
						referenceList.Add(paletteModelPath);
					}

					// The weapon class is the id divided by 10000: 20005 gives class 2. Double
					// swords also get the model path from the second flag value.
					Refer.WeaponType weaponClassId = (Refer.WeaponType)(weaponId / 10000);
					if (weaponClassId == Refer.WeaponType.DoubleSword)
					{
						paletteModelPath = WeaponModel.GetModelPath(weaponId, true);
						if (!referenceList.Contains(paletteModelPath))
						{
							referenceList.Add(paletteModelPath);
						}
					}
				}
				else // 汎用
				{
					// Monsters for which IsCreateModel is false add no assets at all, not even
					// motions.
					if (!Monster.IsCreateModel(stageEnemyParam.monsterId))
					{
						continue;
					}

					string assetPath = AssetModel.Monster.GetAssetPath(modelId);
					if (!referenceList.Contains(assetPath))
					{
						referenceList.Add(assetPath);
					}

					if (Singleton<GlobalDataManager>.I.monsterMotions.ContainsKey(stageEnemyParam.monsterId))
					{
						foreach (var it in Singleton<GlobalDataManager>.I.monsterMotions[stageEnemyParam.monsterId])
						{
							// Each motion name gets the "anm_" prefix before its path is looked
							// up.
							assetPath = AssetModel.Monster.GetMotionAssetPath(stageEnemyParam.monsterId, "anm_" + it);
							if (!referenceList.Contains(assetPath))
							{
								referenceList.Add(assetPath);
							}
						}
					}
				}
			}

			foreach (var chip in chips)
			{
				string path = string.Empty;
				if (NetworkManager.UseAssetBundle)
				{
					// The common chip asset, keyed by the chip id divided by 10000, is added only
					// when asset bundles are in use; the four paths below are always added.
					path = AssetModel.MapChip.GetCommonAssetName(chip / 10000);
					if (!referenceList.Contains(path))
					{
						referenceList.Add(path);
					}
				}

				path = AssetModel.MapChip.GetPrefabAssetPath(chip);
				if (!referenceList.Contains(path))
				{
					referenceList.Add(path);
				}

				path = AssetModel.MapChip.GetAttributeTextureAssetPath(chip);
				if (!referenceList.Contains(path))
				{
					referenceList.Add(path);
				}

				path = AssetModel.MapChip.GetMiniMapTextureAssetPath(chip);
				if (!referenceList.Contains(path))
				{
					referenceList.Add(path);
				}

				path = AssetModel.MapChip.GetMiniMapLineTextureAssetPath(chip);
				if (!referenceList.Contains(path))
				{
					referenceList.Add(path);
				}
			}

			foreach (var wId in stageData.DropWeaponIds())
			{
				string path = WeaponModel.GetModelPath(wId, false);
				if (!referenceList.Contains(path))
				{
					referenceList.Add(path);
				}

				Refer.WeaponType weaponClassId = (Refer.WeaponType)(wId / 10000);
				if (weaponClassId == Refer.WeaponType.DoubleSword)
				{
					path = WeaponModel.GetModelPath(wId, true);
					if (!referenceList.Contains(path))
					{
						referenceList.Add(path);
					}
				}
			}

			foreach (var wId in stageData.DropItemIds())
			{
				string path = ItemModel.GetModelPath(wId);
				if (!referenceList.Contains(path))
				{
					referenceList.Add(path);
				}
			}

			foreach (var wId in stageData.DropPassiveItemIds())
			{
				string path = PassiveItemModel.GetModelPath(wId);
				if (!referenceList.Contains(path))
				{
					referenceList.Add(path);
				}
			}

			foreach (var wId in stageData.DropSpItemIds())
			{
				string path = ItemModel.GetSpItemModelPath(wId);
				if (!referenceList.Contains(path))
				{
					referenceList.Add(path);
				}
			}

			foreach (var wId in stageData.DropOrnamentIds())
			{
				// Ornament ids are padded to four digits: 12 becomes "deco_0012".
				string path = BuildingModel.BuildingInfo.GetModelPath("deco_" + wId.ToString("0000"));
				if (!referenceList.Contains(path))
				{
					referenceList.Add(path);
				}
			}
		}

		for (int j = 0; j < stageDatas.Count; j++)
		{
			StageData stageData = stageDatas[j];
			for (int i = 0; i < stageData.Objects.Count; i++)
			{
				PlacementObject.SaveData placementSaveData = stageData.Objects[i];
				// Characters 4 through 11 of the save name are parsed as the prefab id, so the
				// name must be at least 12 characters long and numeric in that range, or int.Parse
				// and Substring throw.
				string path = AssetModel.PlacementObject.GetPrefabAssetPath(int.Parse(placementSaveData.name.Substring(4, 8)));
				if (!referenceList.Contains(path))
				{
					referenceList.Add(path);
				}
			}
			for (int i = 0; i < stageData.Doors.Count; i++)
			{
				Door.SaveData placementSaveData = stageData.Doors[i];
				string path = AssetModel.PlacementObject.GetPrefabAssetPath(int.Parse(placementSaveData.name.Substring(4, 8)));
				if (!referenceList.Contains(path))
				{
					referenceList.Add(path);
				}
			}
		}

		foreach (var it in AttackTable.Datas.Values)
		{
			for (int i = 0; i < it.hitDatas.Count; i++)
			{
				AttackTable.HitData hitData = it.hitDatas[i];
				// Hit data without a placement object id is skipped; the others are parsed the
				// same way as the save names above.
				if (string.IsNullOrEmpty(hitData.placementObjectId))
				{
					continue;
				}

				string path = AssetModel.PlacementObject.GetPrefabAssetPath(int.Parse(hitData.placementObjectId.Substring(4, 8)));
				if (!referenceList.Contains(path))
				{
					referenceList.Add(path);
				}
			}
		}

		int count = 0;
		// The index in the first placementObjectDatas array serves as the prefab id; count always
		// equals i, so every non-null slot adds the path for its own index.
		for (int i = 0, size = Singleton<GlobalDataManager>.I.placementObjectDatas[0].Length; i < size; i++)
		{
			var placementObjectData = Singleton<GlobalDataManager>.I.placementObjectDatas[0][i];
			if (placementObjectData != null)
			{
				string path = AssetModel.PlacementObject.GetPrefabAssetPath(count);
				if (!referenceList.Contains(path))
				{
					referenceList.Add(path);
				}
			}
			count++;
		}

		// クエスト内で参照される可能性のあるリソースパスを返す
		return referenceList;
	}


	public void LoadAsyncStageDataRequest(System.Action onComplete = null)
	{
		StartCoroutine(LoadAsyncStageData(onComplete));
	}
}
