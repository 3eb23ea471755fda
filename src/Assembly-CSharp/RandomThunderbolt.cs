/*
 * Places a set of lightning bolts that strike at or near players inside a horizontal sensor
 * radius. SetupQuestData parses the placement's variable string into the radius and one
 * Thunderbolt.InitParam per bolt entry. LoadResources then instantiates one prefab per entry and
 * initializes a Thunderbolt on each. Each Update gathers the players within the radius, and every
 * bolt waiting for a target gets either a random nearby player's position or a random point in the
 * area. If coop is already active at Awake, both setup and updates are skipped.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

using Random = UnityEngine.Random;

public class RandomThunderbolt : PlacementObject
{
	//------------------------------------------------------------
	// 固定値
	//------------------------------------------------------------
	// エフェクトID
	private static readonly int THUNDERBOLT_EFFECT_ID = 14659;
	// SE名
	private static readonly string THUNDERBOLT_SE_NAME = "dl_obj_thunder";
	// JSONキー(センサー範囲)
	private static readonly string SENSOR_RADIUS_KEY = "rad";
	// JSONキー(落雷設定)
	private static readonly string THUNDERBOLT_PARAM_KEY = "thPm";
	// READPREFABパス
	private static readonly string THUNDERBOLT_PREFAB_PATH = "StagePlacementObject/0042/Prefabs/obj_00420049.prefab";

	//------------------------------------------------------------
	//
	//------------------------------------------------------------

	private float m_sensorAreaRadius;			// 落雷範囲
	/// <summary>
	/// Squared so that SerchPlayer can compare against sqrMagnitude without a square root; a radius
	/// of 10 gives 100.
	/// </summary>
	private float m_sensorAreaSqrRadius;		// 落雷範囲の二乗(距離チェック用

	/// <summary>
	/// Starts as the object's forward direction flattened onto the ground plane, and is rotated
	/// each time no player is in range.
	/// </summary>
	private Vector3 m_randomOffsetVec = Vector3.zero;	// ターゲットを探さない時のランダム方向

	private Thunderbolt[] m_thunderbolts = null;// 雷制御クラス
	private List<GameObject> m_thunderboltObjectList = new List<GameObject>();	// 雷オブジェクトリスト
	private List<Character> m_serchPlayrList = new List<Character>();			// プレイヤー検索リスト

	private bool m_isStartOnline = false;		// 最初からオンラインか(最初からオンラインの場合はここで雷を生成しない)

	//------------------------------------------------------------
	// function
	//------------------------------------------------------------
	/**
	 * Awake
	 */
	protected override void Awake()
	{
		base.Awake();

		m_randomOffsetVec = myTransform.transform.forward;
		m_randomOffsetVec.y = 0.0f;
		m_randomOffsetVec.Normalize();
		m_isStartOnline = Singleton<CoopManager>.IsValid() && Singleton<CoopManager>.I.IsCoop;
	}

	/**
	 * 削除破棄(念のため)
	 */
	protected override void OnDestroy()
	{
		base.OnDestroy();

		DestroyThunderbolt();
	}

	/**
	 * Update
	 */
	protected override void Update()
	{
		base.Update();

		UpdateThunderbolts();
	}

	/**
	 * 落雷オブジェクトの更新
	 */
	protected void UpdateThunderbolts()
	{
		// m_thunderbolts stays null until LoadResources finishes, so updates do nothing before
		// then.
		if (m_isStartOnline == true || m_thunderbolts == null) {
			return;
		}

		int thunderboltNum = m_thunderbolts.Length;
		if (thunderboltNum == 0) {
			return;
		}

		SerchPlayer();

		for (int i = 0; i < thunderboltNum; ++i) {
			if (m_thunderbolts[i].IsSetTargetWait() == false) {
				continue;
			}
			m_thunderbolts[i].SetTarget(GetNextTargetPos());
		}
	}

	/**
	 * プレイヤー検索
	 */
	protected void SerchPlayer()
	{
		m_serchPlayrList.Clear();
		List<Character> players = Singleton<CharacterManager>.I.GetPlayers();
		Vector3 distVector = Vector3.zero;
		foreach (Character chara in players) {
			distVector = chara.myTransform.transform.position - myTransform.transform.position;
			distVector.y = 0.0f;
			// Height is dropped before measuring. A player at offset (6, 0, 8) with a radius of 10
			// gives 100 and is included, because the test is inclusive.
			if (distVector.sqrMagnitude <= m_sensorAreaSqrRadius) {
				m_serchPlayrList.Add(chara);
			}
		}
	}

	/**
	 * 雷オブジェクトのターゲット座標取得
	 */
	protected Vector3 GetNextTargetPos()
	{
		if (m_serchPlayrList.Count > 0) {
			// 発見したプレイヤーからランダムで決定
			return m_serchPlayrList[UnityEngine.Random.Range(0, m_serchPlayrList.Count)].myTransform.transform.position;
		}

		// しらみつぶしでプレイヤーをランダムで探す
		m_randomOffsetVec = Quaternion.Euler(0.0f, UnityEngine.Random.Range(30.0f, 330.0f), 0.0f) * m_randomOffsetVec;
		return myTransform.transform.position + m_randomOffsetVec * Random.Range(0.0f, m_sensorAreaRadius);
	}

	/**
	 * クエスト時のデータセットアップ
	 */
	public override void SetupQuestData(InGameManager.PlacementObject data)
	{
		base.SetupQuestData(data);

		if (m_isStartOnline == true) {
			return;
		}

		// データ取得
		if (data == null || data.generateData == null) {
			return;
		}

		// Setup stops without creating any bolt when atkId is not in AttackTable or when the
		// variable string is empty.
		int defaultAtack = GetAttackValueFromGenerateData(data.generateData.atk);
		int athackId = -1;
		if (AttackTable.Datas.ContainsKey(data.generateData.atkId)) {
			athackId = data.generateData.atkId;
		} else {
			return;
		}

		string variables = data.generateData.variable;
		if (string.IsNullOrEmpty(variables)) {
			return;
		}

		Thunderbolt.InitParam initParam = new Thunderbolt.InitParam();
		List<Thunderbolt.InitParam> thunderboltInitParamList = new List<Thunderbolt.InitParam>();

		float tempFloat = 0.0f;
		// Entries are split by '|' and fields by ':'. rad:<radius> sets the sensor radius, and
		// thPm followed by six numbers (generate time, fall time and fall area, each given as min
		// then max) adds one bolt. A field that fails to parse keeps the value it already had.
		string[] variableStr = variables.Split('|');
		foreach (string s in variableStr) {
			string[] keyValue = s.Split(':');
			if (keyValue[0] == SENSOR_RADIUS_KEY) {
				if (float.TryParse(keyValue[1], out tempFloat)) {
					m_sensorAreaRadius    = tempFloat;
					m_sensorAreaSqrRadius = m_sensorAreaRadius * m_sensorAreaRadius;
				}
			}
			else if (keyValue[0] == THUNDERBOLT_PARAM_KEY) {
				if (float.TryParse(keyValue[1], out tempFloat)) { initParam.generateTimeMin = tempFloat; }
				if (float.TryParse(keyValue[2], out tempFloat)) { initParam.generateTimeMax = tempFloat; }
				if (float.TryParse(keyValue[3], out tempFloat)) { initParam.fallTimeMin    = tempFloat; }
				if (float.TryParse(keyValue[4], out tempFloat)) { initParam.fallTimeMax    = tempFloat; }
				if (float.TryParse(keyValue[5], out tempFloat)) { initParam.fallAreaMin    = tempFloat; }
				if (float.TryParse(keyValue[6], out tempFloat)) { initParam.fallAreaMax    = tempFloat; }
				initParam.defaultAtk = defaultAtack;
				initParam.atkId      = athackId;
				initParam.effectId   = THUNDERBOLT_EFFECT_ID;
				initParam.teamId     = TeamID;
				initParam.seName     = THUNDERBOLT_SE_NAME;
				thunderboltInitParamList.Add(initParam);
			}
		}
		if (thunderboltInitParamList.Count > 0) {
			StartCoroutine(LoadResources(thunderboltInitParamList));
		}
	}

	/**
	 * リソースの非同期ロード
	 */
	private IEnumerator LoadResources(List<Thunderbolt.InitParam> thunderboltInitParamList)
	{
		// 破棄
		DestroyThunderbolt();
		
		// リスト作成
		List<Thunderbolt> _thunderbolts = new List<Thunderbolt>();
		
		// ロード
		int searcNum = thunderboltInitParamList.Count;
		int loadCount = 0;
		bool isLoad = false;
		GameObject newObj = null;
		for (int i = 0; i < searcNum; ++i) {
			// One async request is issued per bolt, and each callback increments loadCount whether
			// or not it succeeded; the wait loop below counts on that.
			Singleton<ResourceManager>.I.LoadAsyncRequest(THUNDERBOLT_PREFAB_PATH, this,
			                                              delegate(AssetModel asset) {
				// isLoad marks a failure here: a null asset or a failed instantiation sets it, and
				// every later callback then skips instantiating.
				if (isLoad || asset == null) {
					isLoad = true;
				}
				else {
					newObj = Instantiate(asset.asset) as GameObject;
					if (newObj == null) {
						isLoad = true;
					}
					else {
						newObj.transform.position = Vector3.zero;
						newObj.transform.rotation = Quaternion.identity;
						newObj.transform.localScale = Vector3.one;
						m_thunderboltObjectList.Add(newObj);
					}
				}
				++loadCount;
			});
		}
		while (loadCount != searcNum) {
			yield return null;
		}

		// Any failure destroys every object loaded so far, so the bolts are set up either all
		// together or not at all.
		if (isLoad) {
			// データ生成失敗
			DestroyThunderbolt();
		}
		else {
			Thunderbolt tempBolt = null;
			for (int i = 0; i < searcNum; ++i) {
				tempBolt = m_thunderboltObjectList[i].GetComponent<Thunderbolt>();
				if (tempBolt == null) {
					DestroyThunderbolt();
					yield break;
				}

				// Loaded objects are paired with the init params by index and parented to this
				// placement.
				m_thunderboltObjectList[i].transform.SetParent(transform);
				tempBolt.Initialize(thunderboltInitParamList[i]);
				_thunderbolts.Add(tempBolt);
			}
			m_thunderbolts = _thunderbolts.ToArray();
		}
	}

	/**
	 * 破棄
	 */
	private void DestroyThunderbolt()
	{
		if (m_thunderbolts != null && m_thunderbolts.Length > 0) {
			Array.Clear(m_thunderbolts, 0, m_thunderbolts.Length);
		}

		if (m_thunderboltObjectList.Count > 0) {
			for (int i = 0, iNum = m_thunderboltObjectList.Count; i < iNum; ++i) {
				Destroy(m_thunderboltObjectList[i]);
			}
			m_thunderboltObjectList.Clear();
		}
	}

	/**
	 * PreLoad用のリスト取得
	 */
	public static void GetPreLoadAllPaths(ref List<string> pathList)
	{
		// エフェクト
		string path = AssetModel.Effect.GetAssetPath(THUNDERBOLT_EFFECT_ID);
		// Paths are added only when absent, so repeated calls do not create duplicates; the sound
		// path is added only when SoundManager's exclusion regex matches the SE name.
		if (!pathList.Contains(path)) {
			pathList.Add(path);
		}

		// サウンド
		if (Singleton<SoundManager>.I.GetExclusionRegex.IsMatch(THUNDERBOLT_SE_NAME)) {
			string sePath = AssetModel.Sound.GetAssetPath(THUNDERBOLT_SE_NAME);
			if (!pathList.Contains(sePath)) {
				pathList.Add(sePath);
			}
		}
	}
}
